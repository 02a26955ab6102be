/*
 * Keeps the order-entry page's stock totals, ship defaults, tax figure and order totals in step
 * with the cart in Utility.saleItemCollection and the shared Sale state.
 * GetQtyAndCommitQtyinSalesCollection builds and caches per item-and-location totals of ordered
 * and committed quantity, and it breaks kitting lines into their components using kit definitions
 * and unit conversions fetched through WS. CalcDocTax packs the selected customer and Sale header
 * fields into a one-row table and sends it with the cart to WS.CalcDocTax. It shows loading or
 * error text on paired phone and tablet labels and stores the result in Sale.tax.
 * UpdateOrderTotals then redraws tax, total and balance on the main thread. AfterChangeCustomer
 * chains these steps: reload, reprice, mark edited, recalculate tax, refresh totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using SalesAnywhere.Control;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using Xamarin.Forms;

using Device = Xamarin.Forms.Device;
using gradientColor = Xamarin.Forms.Color;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        #region Methods

        /// <summary>
        /// Builds the list in two passes over the cart, and only when the cached field is null;
        /// after that the same list is returned even if the cart changes. Pass one registers each
        /// distinct (itemNo, location) pair with zero quantities, expanding kitting lines into
        /// component item numbers. Pass two adds quantities in base units to those entries, so pass
        /// two must run after pass one has created every key it looks up.
        /// </summary>
        private async Task<List<itemSameLocation>> GetQtyAndCommitQtyinSalesCollection()
        {
            // The field doubles as the cache; it has to be set back to null elsewhere for the
            // totals to be rebuilt.
            if (this.QtyAndCommitQtyinSalesCollection == null)
            {
                this.QtyAndCommitQtyinSalesCollection = new List<itemSameLocation>();

                // First pass: only registers keys. It does not sum anything yet, because a key may
                // appear on several cart lines.
                for (int i = 0; i < Utility.saleItemCollection.Count; i++)
                {
                    // Only lines with itemType "1" are counted, in both passes; every other line
                    // type adds nothing to any entry.
                    if (Utility.saleItemCollection[i].itemType == "1")
                    {
                        //Real item, need to check if they have multiple items in the cart
                        if (!Utility.saleItemCollection[i].IsKittingItem && QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location == Utility.saleItemCollection[i].location).ToList().Count <= 0)
                        {
                            // A new entry starts with zero quantity and zero commit; pass two
                            // fills them in.
                            var temp = new itemSameLocation() { itemNo = Utility.saleItemCollection[i].itemNo, location = Utility.saleItemCollection[i].location };
                            this.QtyAndCommitQtyinSalesCollection.Add(temp);
                        }
                        else
                        {
                            //Kitting Item,Need to get the component out
                            if (tempKittingItems.Where(x => x.ItemNo == Utility.saleItemCollection[i].itemNo).Count() == 0)
                            {
                                // Each kit definition is fetched from the web service once per
                                // itemNo and kept in tempKittingItems, so repeated lines for the
                                // same kit make no extra calls. A definition whose Kits is null is
                                // not kept.
                                KittingItem tempKit = await WS.GetKittingItem(Utility.saleItemCollection[i].itemNo, WS.currentDBID, WS.currentCompanyName);

                                if (tempKit.Kits != null)
                                    tempKittingItems.Add(tempKit);

                            }
                            // A kitting line with no KittingNo has no chosen kit, so it adds no
                            // component keys here and no quantities in pass two.
                            if (!string.IsNullOrEmpty(Utility.saleItemCollection[i].KittingNo))
                            {
                                // Picks the kit whose KittingNo matches the line from the cached
                                // definition for the line's itemNo, and takes that kit's component
                                // list.
                                List<KitComponent> components = tempKittingItems.Where(x => x.ItemNo == Utility.saleItemCollection[i].itemNo).First().Kits.Where(b => b.KittingNo == Utility.saleItemCollection[i].KittingNo).First().Component.ToList();

                                foreach (KitComponent component in components)
                                {
                                    //The list might intorduce itemduplicate, so we need to separate it into different line.
                                    if (this.QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == component.ItemNo && x.location == Utility.saleItemCollection[i].location).ToList().Count <= 0)
                                    {
                                        // Components take the parent line's location, so one
                                        // component used by kits at two locations gets two
                                        // separate entries.
                                        var temp = new itemSameLocation() { itemNo = component.ItemNo, location = Utility.saleItemCollection[i].location };
                                        this.QtyAndCommitQtyinSalesCollection.Add(temp);
                                    }
                                }
                            }
                        }
                    }
                }

                //get the total qty of this item, perform this step when saleItemCollection completed
                for (int i = 0; i < Utility.saleItemCollection.Count; i++)
                {
                    // Second pass: adds quantities to the keys made in pass one, matching location
                    // after trimming.
                    if (Utility.saleItemCollection[i].itemType == "1")
                    {
                        // A plain line adds quantity times convertFactor. For example, 3 units of
                        // an order UOM with factor 12 add 36 to quantity; quantityCommit is
                        // converted the same way.
                        if (!Utility.saleItemCollection[i].IsKittingItem)
                        {
                            this.QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location.Trim() == Utility.saleItemCollection[i].location.Trim()).First().quantity +=
                                    (Utility.saleItemCollection[i].quantity * Utility.saleItemCollection[i].convertFactor);
                            //commit
                            this.QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == Utility.saleItemCollection[i].itemNo && x.location.Trim() == Utility.saleItemCollection[i].location.Trim()).First().quantityCommit +=
                                    (Utility.saleItemCollection[i].quantityCommit * Utility.saleItemCollection[i].convertFactor);
                        }
                        else if (!string.IsNullOrEmpty(Utility.saleItemCollection[i].KittingNo))
                        {
                            //can't plus it in a line. the ciaItemNo maybe separate.
                            //It should use the ItemNo to count.
                            List<KitComponent> kitList = tempKittingItems.Where(x => x.ItemNo == Utility.saleItemCollection[i].itemNo).First().Kits.Where(b => b.KittingNo == Utility.saleItemCollection[i].KittingNo).First().Component.ToList();

                            // Collects component item numbers that have no entry in WS.OEItems
                            // yet, so their unit conversions can be loaded in one request before
                            // they are used below.
                            List<string> itemList = new List<string>();

                            foreach (KitComponent component in kitList)
                            {
                                //Kitting items doesn't contain in this.OEItems, so we need to get its UOM information from DB
                                //Adding the information needed(UOM) into this.OEItems
                                if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                                {
                                    itemList.Add(component.ItemNo);
                                }
                            }
                            if (itemList.Count > 0)
                            {
                                // Fetched item info is appended to the shared WS.OEItems list.
                                // Later lines and later calls then find these components there and
                                // skip the request.
                                foreach (OEItemInfo a in await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, itemList))
                                {
                                    WS.OEItems.Add(a);
                                }
                            }
                            // Each component adds line quantity × component Qty × the convertRate
                            // of the component's UoM. For example, 2 kits needing 3 of a component
                            // in a unit with rate 6 add 2 × 3 × 6 = 36; the commit total uses
                            // quantityCommit the same way.
                            foreach (KitComponent component in kitList)
                            {
                                this.QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == component.ItemNo && x.location == Utility.saleItemCollection[i].location).First().quantity +=
                                   Utility.saleItemCollection[i].quantity * Convert.ToDouble(component.Qty) *
                                   WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate;
                                //commit
                                this.QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == component.ItemNo && x.location == Utility.saleItemCollection[i].location).First().quantityCommit +=
                                    Utility.saleItemCollection[i].quantityCommit * Convert.ToDouble(component.Qty) *
                                    WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate;

                            }
                        }

                    }

                }
            }
            return this.QtyAndCommitQtyinSalesCollection;
        }

        void docShipDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The picked date goes into Sale.docShipDate, which CalcDocTax sends as header column
            // 20 in yyyyMMdd form.
            SalesAnywhere.Model.Functional.Sale.docShipDate = docShipDate.Date;
        }

        /// <summary>
        /// Automatically set the default values
        /// </summary>
        public void SetCustomDefaultShipVia()
        {
            //set default shipvia for this customization, even if customCombine setting is off, it should work
            if (WS.customizations.Contains("SYVOBEX") && shipViaPicker.SelectedItem == null)
            {
                // Only runs when the SYVOBEX customization is present and nothing is picked yet.
                // The match ignores case through ToUpper, and the first ship via whose name
                // contains the phrase is selected; if none matches, the picker stays empty.
                IEnumerable<ShipVia> v = (shipViaPicker.ItemsSource as List<ShipVia>).Where(a => a.Name.ToUpper().Contains("CUSTOMER WAITING"));
                if (v.Any())
                    shipViaPicker.SelectedItem = v.First();
            }
        }

        /// <summary>
        /// A manual tap does something only when auto tax calculation is off and the app is online.
        /// It forces the calculation with NeedToCalc true and then redraws the totals.
        /// </summary>
        private async void AutoCalcTax_Tapped(object sender, EventArgs e)
        {
            if (PropertyHelper.GetAutoCalcTaxProperties() == false && GetofflineOrOnlineData.getoffline() == false)
            {
                await CalcDocTax(true);
                UpdateOrderTotals();
            }
        }

        /// <summary>
        /// Sets Sale.tax from the web service, or resets it to zero; any exception inside the
        /// calculation is swallowed, leaving Sale.tax as it was.
        /// </summary>
        public async Task CalcDocTax(bool NeedToCalc = false)
        {
            // On a web service older than WS.minVerforTaxAndOffline, or when offline, no request
            // is made. Tax is set to zero unless the user edited it by hand.
            if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline) >= 0 && GetofflineOrOnlineData.getoffline() == false)//v50
            {
                if (NeedToCalc || PropertyHelper.GetAutoCalcTaxProperties())
                {
                    try
                    {
                        // If any kitting line still has no KittingNo, the tax request is not sent
                        // at all, because its kit components are not known.
                        bool IsKitnoEmpty = false;
                        foreach (SaleItem a in Utility.saleItemCollection)
                        {
                            //KittingNull means the info about the item is null. It could be that the item doesn't has kit, so SAS set "None".
                            //KittingNo means the item doesn't has a kitID. For example, the item user selected is A and A contains A-1. User must select A-1
                            //After systerm add A-1 and B into from page. A-1 with KittingNum and B with KittingNull. 
                            //A,A-1 and B would all show on OE
                            if (a.IsKittingItem && string.IsNullOrEmpty(a.KittingNo))
                            {
                                IsKitnoEmpty = true;
                            }
                        }
                        if (IsKitnoEmpty)
                        {
                            // The error text is shown only when online; in both cases the method
                            // returns without touching Sale.tax.
                            if (GetofflineOrOnlineData.getoffline() == false)//v37.0.11:fixedbug1039:Show the Message Error When calculate tax will Supper Cover
                            {
                                Tax_phone.TextColor = Color.Red;
                                Tax_tablet.TextColor = Color.Red;
                                Getting_tax_status_phone.Text = StringResources.lbl_NoKitNo;
                                Getting_tax_status_tablet.Text = StringResources.lbl_NoKitNo;
                                Getting_tax_status_phone.TextColor = Color.Red;
                                Getting_tax_status_tablet.TextColor = Color.Red;
                                Getting_tax_status_phone.IsVisible = true;
                                Getting_tax_status_tablet.IsVisible = true;
                            }
                                return;
                        }
                        else
                        {
                            if (GetofflineOrOnlineData.getoffline() == false)//v37.0.11:fixedbug1039:Show the Message Error When calculate tax will Supper Cover
                            {
                                #region if (Sale.hasEdit || Sale.currentDocType == -1)
                                // A header is sent only for an edited document or a new one
                                // (currentDocType -1); otherwise control falls through and
                                // Sale.tax stays unchanged.
                                if (Sale.hasEdit || Sale.currentDocType == -1)
                                {
                                    // The values below are positional. Their order and count must
                                    // match PostConfig.oeHeadersCols and oeHeadersTypes, which
                                    // AddRowToTable uses to build the single header row.
                                    var rqList = DataTableHelper.CreateTable("HeaderList",
                                      PostConfig.oeHeadersCols,
                                      PostConfig.oeHeadersTypes);
                                    var headerListValues = new List<string>();
                                    headerListValues.Add(Utility.selectedCustomer.customerId);//customerID -- 0
                                    headerListValues.Add(Utility.selectedCustomer.getPriceList());//priceCode -- 1
                                    headerListValues.Add(Utility.selectedCustomer.shipmentName);//shipToName  -- 2
                                    headerListValues.Add(Utility.selectedCustomer.shipmentAddress1);//shipToAddr1  -- 3
                                    headerListValues.Add(Utility.selectedCustomer.shipmentAddress2);//shipToAddr2  -- 4
                                    headerListValues.Add(Utility.selectedCustomer.shipmentAddress3);//shipToAddr3  -- 5
                                    headerListValues.Add(Utility.selectedCustomer.shipmentAddress4);//shipToAddr4  -- 6
                                    headerListValues.Add(Utility.selectedCustomer.shipmentCity);//shipToCity  -- 7
                                    headerListValues.Add(Utility.selectedCustomer.shipmentState);//shipToState  -- 8
                                    headerListValues.Add(Utility.selectedCustomer.shipmentPostal);//shipToPostal  -- 9
                                    headerListValues.Add(Utility.selectedCustomer.shipmentCountry);//shipToCountry  -- 10
                                    headerListValues.Add(Utility.selectedCustomer.comment);//shipToAttention  -- 11
                                    headerListValues.Add(Sale.expectedShipDate.ToString("yyyyMMdd")); // -- 12
                                    headerListValues.Add(Sale.reference); //Poreference -- 13
                                    headerListValues.Add(Sale.poNumber);//PoNumber  -- 14
                                    headerListValues.Add(Sale.shipVia); //shipviacode -- 15
                                    headerListValues.Add(Sale.disAmtOver ? "1" : "0");// 16
                                    headerListValues.Add(Sale.docDiscIncludedMisc ? "1" : "0");//discAmtOver -- 17
                                    headerListValues.Add(Sale.docDiscPer.ToString());//discPer -- 18
                                    // The discount amount is rounded to the customer's decimals
                                    // with halves going away from zero. For example, 10.125 at 2
                                    // decimals becomes 10.13.
                                    headerListValues.Add(Math.Round(Sale.docDiscAmt, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero).ToString());//discAmt -- 19
                                    headerListValues.Add(Sale.docShipDate.ToString("yyyyMMdd"));//shipDate -- 20
                                    // Uses the ship location at lastLocPos, or an empty code when
                                    // the customer has no ship locations.
                                    headerListValues.Add(Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode);//locationCode  -- 21
                                    headerListValues.Add(string.Empty);
                                    headerListValues.Add("0");//shipCode
                                    headerListValues.Add(Utility.selectedCustomer.shipmentContact);//shipName
                                    headerListValues.Add(Utility.selectedCustomer.shipmentPhone);//shipPhone
                                    headerListValues.Add(Utility.selectedCustomer.shipmentFax);//shipFax
                                    headerListValues.Add(Utility.selectedCustomer.shipmentEmail);//shipEmail
                                    headerListValues.Add(Utility.selectedCustomer.shipmentContactPhone);//sconPhone
                                    headerListValues.Add(Utility.selectedCustomer.shipmentContactFax);//sconFax
                                    headerListValues.Add(Utility.selectedCustomer.shipmentContactEmail);//sconEmail
                                    headerListValues.Add("0");
                                    headerListValues.Add(string.Empty);
                                    headerListValues.Add(string.Empty);
                                    headerListValues.Add(string.Empty);
                                    headerListValues.Add(string.Empty);
                                    headerListValues.Add(string.Empty);
                                    headerListValues.Add(string.Empty);
                                    headerListValues.Add(string.Empty);
                                    headerListValues.Add(string.Empty);
                                    headerListValues.Add(string.Empty);
                                    headerListValues.Add(string.Empty);
                                    rqList = DataTableHelper.AddRowToTable(
                                        rqList,
                                        PostConfig.oeHeadersCols,
                                        PostConfig.oeHeadersTypes,
                                        headerListValues);
                                    try
                                    {
                                        // Shows the loading text in black on both layouts while
                                        // the request runs; the error branch below switches the
                                        // same labels to red.
                                        Tax_phone.TextColor = Color.Black;
                                        Tax_tablet.TextColor = Color.Black;
                                        Getting_tax_status_phone.Text = StringResources.lbl_Load;
                                        Getting_tax_status_tablet.Text = StringResources.lbl_Load;
                                        Getting_tax_status_phone.TextColor = Color.Black;
                                        Getting_tax_status_tablet.TextColor = Color.Black;
                                        Getting_tax_status_phone.IsVisible = true;
                                        Getting_tax_status_tablet.IsVisible = true;
                                        // The service result is cast to decimal and becomes the
                                        // document tax that UpdateOrderTotals formats.
                                        Sale.tax =
                                         (decimal)await WS.CalcDocTax(rqList, Utility.saleItemCollection, WS.currentCompanyName, WS.currentUser, WS.currentDBID);
                                    }
                                    catch
                                    {
                                        // On a failed request the error text stays visible and
                                        // Sale.tax keeps its previous value.
                                        Tax_phone.TextColor = Color.Red;
                                        Tax_tablet.TextColor = Color.Red;
                                        Getting_tax_status_phone.Text = StringResources.lbl_Error;
                                        Getting_tax_status_tablet.Text = StringResources.lbl_Error;
                                        Getting_tax_status_phone.TextColor = Color.Red;
                                        Getting_tax_status_tablet.TextColor = Color.Red;
                                        Getting_tax_status_phone.IsVisible = true;
                                        Getting_tax_status_tablet.IsVisible = true;
                                        return;
                                    }
                                    // The status labels are hidden only after a successful
                                    // request.
                                    Getting_tax_status_phone.IsVisible = false;
                                    Getting_tax_status_tablet.IsVisible = false;
                                    return;
                                }
                            }
                                #endregion
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (!Sale.TaxEdited)
                {
                    // Auto calculation is off and the caller did not force it, so tax resets to
                    // zero unless the user entered it by hand.
                    Sale.tax = decimal.Zero;
                }
            }
            else//v50-
            {
                //SO NO TAX EDITING BEFOREHAND
                if (!Sale.TaxEdited)
                {
                    Sale.tax = decimal.Zero;
                }
            }

            return;
        }

        async void EntryFocussed(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform.Equals(Device.Android) || Device.RuntimePlatform.Equals(Device.iOS))
            {
                // After the short delay the whole text is selected from position 0, so typing
                // replaces the value. A null Text gives a selection length of 0.
                await Task.Delay(10);
                (sender as Entry).CursorPosition = 0;
                (sender as Entry).SelectionLength = (sender as Entry).Text?.Length ?? 0;
            }
        }        

        private async void ChangeCustomer_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled until PushAsync's task completes, so repeated taps cannot
            // push several popups.
            ChangeCustomerButton_phone.IsEnabled = false;
            // Tablets and UWP get the ChangeCustomer popup; every other device gets
            // ChangeCustomerPhone.
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform.Equals("UWP"))
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ChangeCustomer(), true);
            }
            else
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ChangeCustomerPhone(), true);
            }
            ChangeCustomerButton_phone.IsEnabled = true;
        }

        public void UpdateOrderTotals()
        {
            // Label updates are queued to the main thread, so this can be called from async
            // continuations. Any exception in Sale.updateInfo or refreshsummary is swallowed and
            // leaves the labels as they were.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Sale.updateInfo();
                    refreshsummary();
                    // Figures are shown for a new order on a new enough service, or for an invoice
                    // with no error message or with an error while on hold. In every other case
                    // tax, total and balance are blanked.
                    if ((Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline) >= 0 && Sale.currentDocType == -1)//new order
                        || (Sale.invoice != null && (string.IsNullOrEmpty(Sale.invoice.errorMsg)
                                                        || (!string.IsNullOrEmpty(Sale.invoice.errorMsg) && Sale.invoice.onHold))))
                    {
                        Tax_phone.Text = Sale.taxFMT;
                        Tax_tablet.Text = Sale.taxFMT;
                        Total_phone.Text = Sale.totalFMT;
                        Total_tablet.Text = Sale.totalFMT;
                        Balance_phone.Text = Sale.balanceFMT;
                        Balance_tablet.Text = Sale.balanceFMT;
                    }
                    else
                    {
                        Tax_phone.Text = Total_phone.Text = Balance_phone.Text = string.Empty;
                        Tax_tablet.Text = Total_tablet.Text = Balance_tablet.Text = string.Empty;
                    }
                }
                catch (Exception) { }
            });
        }
        /// <summary>
        /// Returns true whenever it finishes; failures come out as exceptions, not as false. Tax
        /// and totals are recalculated only when repricing reports true.
        /// </summary>
        public async Task<bool> AfterChangeCustomer()
        {
            bool success = true;
            try
            {
                ReloadCustDisplay();
                //if the user changes customer the price is recalculated
                if (await Utility.UpdateUtilityCollectionPrice(true))// skipIfZero gets wiped out on changeCustomer
                {
                    // Setting hasEdit first matters: CalcDocTax builds and sends the header only
                    // for edited or new documents.
                    Sale.hasEdit = true;
                    SetAutoCalcTaxTapped();
                    //CustomerItem.CalcDocTax() has isOffline==false && Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline)>=0 check
                    await CalcDocTax();

                    UpdateOrderTotals();
                }
            }
            catch (Exception e)
            {
                // Rethrown with throw e, so the caller sees the exception with its stack trace
                // restarting here.
                throw e;
            }
            return success;
        }

        #endregion
    }
}
