/*
 * Adds the entries picked on the item search page to the shared sale line list,
 * Utility.saleItemCollection, then leaves the page. When the type label reads the
 * miscellaneous-charge label, the method handles tempSelectList as stock items. It loads their
 * info and kit definitions, builds a priced line for each one and checks stock when the document
 * is headed for shipment or invoice. It then either raises the quantity of a matching line,
 * inserts the new line beside InsertBasedOnItem, or appends it, and finally reports lines with no
 * price or no kit number. When the label reads the item label, the entries in tempSelectMiscList
 * are added directly as type "2" lines. Errors inside the try block become an alert, and the
 * progress indicator is turned off on every path that try covers.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SalesAnywhere.Object;

namespace SalesAnywhere.Views.OE
{
    public partial class SearchItem : CustContentPage
    {
        /// <summary>
        /// Runs as an async void event handler, so callers never await it; its failures reach the
        /// user only through the catch blocks below.
        /// </summary>
        async void MutiSelected_Button_Clicked(object sender, EventArgs e)
        {
            progress.On();
            var loadList = new List<string>();
            var newAddindex = new List<int>();
            // Holds the quantity of each item already on the document. The stock checks add it to
            // the new demand. It stays empty unless the condition below holds, and then every
            // lookup into it counts as 0.
            List<itemSameLocation> QtyAndCommitQtyinSalesCollection = new List<itemSameLocation>();


            // True for a new document (currentDocType -1) posting straight to shipment or invoice,
            // or for a quotation or order moving to a ship stage. Because && binds tighter than
            // ||, the Sale.isEdit == false test applies only to the quotation/order clause. The
            // same test guards the stock check further down.
            if (
                (Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT || Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE)) ||
                ((Sale.currentDocType == Utility.SALE_STAGE_QUOTATION || Sale.currentDocType == Utility.SALE_STAGE_ORDER) && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE)) && Sale.isEdit == false)

            {
                QtyAndCommitQtyinSalesCollection = await GetSaleCollectionQtyAndCommitQty();

            }

            try
            {
                if (ItemType.Text == StringResources.lbl_miscellaneousCharge)
                {
                    foreach (SaleItem x in tempSelectList)
                    {
                        loadList.Add(x.itemNo);
                    }
                    // Replaces the shared WS.OEItems with info for exactly the selected item
                    // numbers. Later lookups that use First on it depend on this, and kit
                    // components are appended to it further down.
                    WS.OEItems = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, loadList);

                    var icount = 0;

                    foreach (string s in loadList)
                    {

                        // Fetches a kit definition only for a kitting item that is not yet cached
                        // in tempKittingItems, so a repeated selection costs no second call.
                        if (tempSelectList.Where(x => x.itemNo == s).First().IsKittingItem && tempKittingItems.Where(x => x.ItemNo == s).Count() == 0)
                        {
                            var thisKittingItem = await WS.GetKittingItem(s, WS.currentDBID, WS.currentCompanyName);

                            if (thisKittingItem.Kits != null)
                            {
                                tempKittingItems.Add(thisKittingItem);
                            }

                            try
                            {
                                // Reads Kits.Count only to force a failure when no cached entry or
                                // kit list exists. The failure is rewrapped with the
                                // prompt_NoKitNumber message and reaches the generic catch, which
                                // stops the whole batch before any line is added.
                                var x = tempKittingItems.Where(y => y.ItemNo == s).First().Kits.Count;
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(string.Format(StringResources.prompt_NoKitNumber, s), ex);
                            }
                        }
                    }
                    foreach (string z in loadList)
                    {

                        // Builds a fresh line from GetOESaleItem, then copies the pricing UOM and
                        // tax status chosen on the search page onto it. The selling UOM is set
                        // equal to the pricing UOM.
                        var tempItem = await WS.GetOESaleItem(z);
                        tempItem.puom = tempSelectList.Where(x => x.itemNo == z).FirstOrDefault().puom;
                        tempItem.uom = tempItem.puom;

                        var taxstatus = tempSelectList.Where(x => x.itemNo == z).FirstOrDefault().taxStatus;
                        tempItem.taxStatus = taxstatus;

                        //set first item index Currentcols chosen index
                        int QtyIndex = -1;


                        // Set the price display by customization.
                        if (WS.customizations.Contains("SYVOBEX") && !GetofflineOrOnlineData.getoffline())
                        {

                            // These flag changes apply only online. Offline, or with neither
                            // customization code present, the line keeps the flags that
                            // GetOESaleItem gave it.
                            tempItem.StandardPosUnitPrice = false;
                            tempItem.StandardPosUnitPricewithTaxStatus = false;
                            tempItem.SYVOBEXPosBasePriceCus = true;
                        }
                        else if (WS.customizations.Contains("CREATIVE") && !GetofflineOrOnlineData.getoffline())
                        {

                            tempItem.StandardPosUnitPrice = false;
                            tempItem.StandardPosUnitPricewithTaxStatus = true;
                            tempItem.SYVOBEXPosBasePriceCus = false;
                        }
                        // If the Misc selected are Normal Item ,Then just Add it as usual.

                        if (tempItem.IsKittingItem == false)
                        {

                            // Finds an existing line for the same item number. FirstOrDefault
                            // yields null when nothing matches, and IndexOf then gives -1, which
                            // forces a new line later.
                            QtyIndex = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo == tempItem.itemNo).FirstOrDefault());

                        }
                        else
                        {
                            // If the Misc selected are KittingItem ,Then we need to set ItemNo and component

                            if (string.IsNullOrEmpty(tempItem.KittingNo))
                            {
                                // 1 set default Kitting Number.
                                if (!string.IsNullOrEmpty(WS.OEItems.First(x => x.itemNo == tempItem.itemNo).DefaultKittingNo))
                                {
                                    // Kit number resolution: the item's DefaultKittingNo wins.
                                    // Failing that, the kit is used only if the definition holds
                                    // exactly one kit; otherwise KittingNo stays empty and the
                                    // line is reported at the end.
                                    tempItem.KittingNo = WS.OEItems.First(x => x.itemNo == tempItem.itemNo).DefaultKittingNo;
                                }
                                else if (tempKittingItems.First(x => x.ItemNo == tempItem.itemNo).Kits.Count == 1)
                                {
                                    tempItem.KittingNo = tempKittingItems.First(x => x.ItemNo == tempItem.itemNo).Kits.First().KittingNo;
                                }
                            }

                            //set Qtyindex position.
                            QtyIndex = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo == tempItem.itemNo && x.KittingNo == tempItem.KittingNo).FirstOrDefault());
                        }

                        // Check stock when the document will be shipped or invoiced
                        bool canAddItem = true;
                        // Same condition as the fetch at the top of the method, so
                        // QtyAndCommitQtyinSalesCollection is filled whenever this check uses it.
                        if ((Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT || Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE)) ||
                       ((Sale.currentDocType == Utility.SALE_STAGE_QUOTATION || Sale.currentDocType == Utility.SALE_STAGE_ORDER) && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE)) && Sale.isEdit == false)
                        {
                            if (tempItem.IsKittingItem == false)
                            {
                                //Get available stock info for selected item
                                if (Utility.GetStockInfo(tempItem.itemNo).Count == 0)
                                {
                                    // Stock info is cached per item number and loaded only on
                                    // first use.
                                    await Utility.AddStockInfo(tempItem.itemNo);
                                }


                                // Stock check for a plain item: available quantity at the OE
                                // default location must cover one unit of the chosen UOM (its
                                // conversion rate) plus what the document already holds for this
                                // item. Example: convertRate 12, 5 already on the document,
                                // available 16 gives 16 < 17, so the warning or error shows.
                                if (Convert.ToDouble(Utility.GetStockInfo(tempItem.itemNo).Where(x => x.location == Utility.defaultLocation).First().available_quantity) < 1.0 * (WS.OEItems.First(x => x.itemNo == tempItem.itemNo).uomListConv.Where(x => x.unit == tempItem.uom).First().convertRate + (QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == tempItem.itemNo).ToList().Count == 0 ? 0 : QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == tempItem.itemNo).First().quantity)))
                                {
                                    // A shortfall is only a warning for items that allow negative
                                    // stock, and Cancel there drops the item. Otherwise an error
                                    // is shown and the item is always dropped.
                                    if (WS.OEItems.First(x => x.itemNo == tempItem.itemNo).allowNegative)
                                    {
                                        if (!await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_ShipItemWithNoQtyBelowZero, tempItem.itemNo), StringResources.prompt_ok, StringResources.prompt_cancel))
                                        {
                                            canAddItem = false;
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_ShipItemWithNoNotEnoughStock, tempItem.itemNo), StringResources.prompt_ok);
                                        canAddItem = false;
                                    }
                                }
                            }
                            else
                            {
                                if (tempKittingItems.Where(x => x.ItemNo == tempItem.itemNo).Count() == 0)
                                {


                                    // The kit definition may be missing from the cache when the
                                    // first loop skipped this item, so it is fetched here if
                                    // needed.
                                    var thisKittingItem = await WS.GetKittingItem(tempItem.itemNo, WS.currentDBID, WS.currentCompanyName);
                                    if (thisKittingItem.Kits != null)
                                    {
                                        tempKittingItems.Add(thisKittingItem);
                                    }
                                }



                                // First check component in stock
                                List<Tuple<string, decimal>> componentNotEnoughStock = new List<Tuple<string, decimal>>();
                                // With no kit number, no component is checked and the kit passes
                                // the stock check unchanged.
                                if (!string.IsNullOrEmpty(tempItem.KittingNo))
                                {
                                    var components = tempKittingItems.Where(x => x.ItemNo == (tempItem.itemNo)).First().Kits.Where(x => x.KittingNo == tempItem.KittingNo).First().Component.ToList();
                                    var newNeedItem = new List<string>();
                                    foreach (var component in components)
                                    {
                                        // Collects components unknown to WS.OEItems and loads them
                                        // in one batch call, because the quantity formula below
                                        // reads their UOM conversions with First.
                                        if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                                        {
                                            newNeedItem.Add(component.ItemNo);
                                        }
                                    }
                                    foreach (var newOeItem in await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, newNeedItem))
                                    {
                                        WS.OEItems.Add(newOeItem);
                                    }
                                    foreach (var component in components)
                                    {
                                        var availStockInfo = Utility.GetStockInfo(component.ItemNo);
                                        if (availStockInfo.Count == 0)
                                        {
                                            // Loads missing stock info and reads it again, because
                                            // the first read returned an empty list.
                                            await Utility.AddStockInfo(component.ItemNo);
                                            availStockInfo = Utility.GetStockInfo(component.ItemNo);
                                        }

                                        // Component stock is read at the kit line's location,
                                        // not the component's.
                                        decimal availQty = Decimal.Parse(availStockInfo.Where(x => x.location == tempItem.location).FirstOrDefault().available_quantity);
                                        // Need = component Qty × rate of the component's OE price
                                        // UOM × rate of the kit line's UOM + quantity already on
                                        // the document. Example: Qty 2, price-UOM rate 1, kit UOM
                                        // rate 6 and 3 already held give 15, so 14 available marks
                                        // the component short.
                                        if (availQty < Convert.ToDecimal(component.Qty) * (decimal)WS.OEItems.First(x => x.itemNo == component.ItemNo).uomListConv.Where(x => x.unit == WS.OEItems.First(y => y.itemNo == component.ItemNo).oEPriceUom).First().convertRate * (decimal)WS.OEItems.First(x => x.itemNo == tempItem.itemNo).uomListConv.Where(x => x.unit == tempItem.uom).First().convertRate + (decimal)(QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == component.ItemNo).ToList().Count == 0 ? 0 : QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == component.ItemNo).First().quantity))
                                        {
                                            // Keeps the available quantity so the message can show
                                            // it per short component.
                                            componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, availQty));
                                        }
                                    }
                                }

                                // Some component not enough stock
                                if (componentNotEnoughStock.Count > 0)
                                {
                                    var warnning = string.Format(StringResources.msg_componentNotEnoughStock, tempItem.itemNo);

                                    foreach (var componentFail in componentNotEnoughStock)
                                    {
                                        // Each short component adds one line showing its available
                                        // quantity followed by the unit name of its OE price UOM.
                                        warnning += Environment.NewLine +
                                            string.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.First(y => y.itemNo == componentFail.Item1).uomListConv.Where(x => x.unit == WS.OEItems.First(y => y.itemNo == componentFail.Item1).oEPriceUom).First().unit, componentFail.Item1);
                                    }

                                    // This branch reads AllowNegative from the sale line itself,
                                    // while the plain-item branch reads allowNegative from
                                    // WS.OEItems.
                                    if (tempItem.AllowNegative == false)
                                    {
                                        await DisplayAlert(StringResources.prompt_error, warnning, StringResources.prompt_ok);
                                        canAddItem = false;
                                    }
                                    else
                                    {
                                        warnning += Environment.NewLine + StringResources.msg_itemsStockWillBeNegative;
                                        if (!await DisplayAlert(StringResources.prompt_warn, warnning, StringResources.prompt_ok, StringResources.prompt_cancel))
                                        {
                                            canAddItem = false;
                                        }
                                    }
                                }
                            }
                        }

                        // A dropped item adds no line and does not advance icount.
                        if (canAddItem)
                        {

                            //If Exists item in SaleCollection and add, then don't new line ,just Quantity add. 
                            if (QtyIndex >= 0 && InsertBasedOnItem == null && !Utility.NewLineSwitch)
                            {

                                //add quantity
                                Utility.saleItemCollection[QtyIndex].quantity += 1;

                                // Re-runs LoadPrice on the merged line after its quantity changes.
                                await Utility.saleItemCollection[QtyIndex].LoadPrice(Utility.currentType, Utility.selectedCustomer, false);


                                //Add item index .
                                newAddindex.Add(QtyIndex);

                                // Set it back to false, otherwise can't add miscellaneous charge items.
                                Utility.saleItemCollection[QtyIndex].lineDisAmtOver = false;
                                // Marks the document as changed, here and on every other add path.
                                Sale.hasEdit = true;

                            }

                            else
                            {
                                // Insert mode places the line relative to InsertBasedOnItem,
                                // looking up its current index for each item.
                                if (InsertBasedOnItem != null)
                                {
                                    // Insert the new line next to the chosen item.
                                    await tempItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, false);

                                    // With position 0 each line goes at the base item's current
                                    // index, just before it. The base item moves down each time,
                                    // so lines stay in pick order: base at 3, the first goes to 3,
                                    // the second to 4. With another position, icount offsets each
                                    // line past the ones already inserted: base at 3 and position
                                    // 1 give 4, then 5.
                                    if (InsertPosition == 0)
                                    {
                                        Utility.saleItemCollection.Insert(Utility.saleItemCollection.IndexOf(InsertBasedOnItem) + InsertPosition, tempItem);
                                    }
                                    else
                                    {
                                        Utility.saleItemCollection.Insert(Utility.saleItemCollection.IndexOf(InsertBasedOnItem) + InsertPosition + icount, tempItem);
                                    }
                                }
                                else
                                {
                                    //If it's kitting item without default kit and has only one kit, use that kit.
                                    if (tempItem.IsKittingItem && string.IsNullOrWhiteSpace(tempItem.DefaultKittingNo))
                                    {
                                        // Fetches the kit definition again and assigns its single
                                        // kit when there is exactly one. This test reads the
                                        // line's own DefaultKittingNo, not the value in WS.OEItems
                                        // used earlier.
                                        var thisKittingItem = await WS.GetKittingItem(tempItem.itemNo, WS.currentDBID, WS.currentCompanyName);
                                        if (thisKittingItem.Kits.Count == 1)
                                        {
                                            tempItem.KittingNo = thisKittingItem.Kits.First().KittingNo;
                                        }
                                    }

                                    //NEW LINE   
                                    await tempItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, false);

                                    //Add item to SaleItemCollection
                                    Utility.saleItemCollection.Add(tempItem);
                                }

                                //Add index with Newly added item to Array which used to check item price and Kit.
                                newAddindex.Add(Utility.saleItemCollection.IndexOf(tempItem));

                                if (Sale.currentDocType == -1)
                                {
                                    // For a new document, stock info is loaded for each newly
                                    // added line.
                                    await Utility.AddStockInfo(tempItem.itemNo);
                                }

                                Sale.hasEdit = true;
                            }
                            // Counts the items added in this loop; only the insert offset above
                            // uses it.
                            icount++;
                        }



                    }

                    string warnningItemNo = string.Empty;
                    string strKitNoKitNo = string.Empty;
                    // Reports happen after all lines are added, so one alert lists every unpriced
                    // item and another lists every kit still lacking a kit number.
                    foreach (var nIndex in newAddindex)
                    {
                        var newItem = Utility.saleItemCollection[nIndex];

                        if (newItem != null && newItem.isPriced == false)
                        {
                            warnningItemNo += newItem.itemNo + Environment.NewLine;
                        }

                        if (newItem.IsKittingItem && string.IsNullOrEmpty(newItem.KittingNo))
                        {
                            strKitNoKitNo += newItem.itemNo + Environment.NewLine;
                        }
                    }

                    if (!string.IsNullOrEmpty(warnningItemNo))
                    {
                        // The warning names the customer's price list and currency, then lists the
                        // item numbers, one per line.
                        var missingPriceItemWarning = string.Format(StringResources.warn_cantFindPriceListInCurrencyForItems, Utility.selectedCustomer.getPriceList(), Utility.selectedCustomer.currency) + Environment.NewLine + Environment.NewLine + warnningItemNo;
                        await DisplayAlert(StringResources.prompt_warn, missingPriceItemWarning, StringResources.prompt_ok);
                    }

                    if (!string.IsNullOrEmpty(strKitNoKitNo))
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.msg_newAddedItemNoDefKitNo + Environment.NewLine + strKitNoKitNo, StringResources.prompt_ok);
                    }
                }
                //if Itemtype is item, then convert to sale item and put to saleCollection
                else if (ItemType.Text == StringResources.lbl_item)
                {
                    // These entries become type "2" lines with amount equal to unit price and a
                    // conversion factor of 1. No stock check or price loading runs for them.
                    foreach (SaleItem x in tempSelectMiscList)
                    {
                        x.itemType = "2";
                        x.amount = x.unitPrice;
                        x.convertFactor = 1;

                        // if it is new added item
                        if (Sale.currentDocType != -1)
                        {
                            // When editing an existing document, new lines are also recorded in
                            // addedItemCollection and flagged isNew.
                            x.isNew = true;
                            Utility.addedItemCollection.Add(x);
                        }

                        // if insert mode
                        if (InsertBasedOnItem != null)
                        {
                            // No offset is applied here. With position 1 each entry lands right
                            // after the base item, so base at 3 puts the first at 4, and the
                            // second then takes 4 and pushes the first to 5.
                            Utility.saleItemCollection.Insert(Utility.saleItemCollection.IndexOf(InsertBasedOnItem) + InsertPosition, x);
                        }
                        else
                        {
                            Utility.saleItemCollection.Add(x);
                        }

                        Sale.hasEdit = true;
                    }
                }

                // if it is quotaion, then just return to customer page and delete search page stackpage from nav stack.
                if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
                {

                    // Reads the page just below this one. Quotes must end on CustomerItem, so the
                    // method pops back to it if it is there, or pushes a new one otherwise.
                    if (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 2] is CustomerItem)
                    {
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await Navigation.PushAsync(new CustomerItem());
                    }

                    //Pop Search items Page ,Make customerItem Page Top of the nav stack.
                    progress.Off();
                    // Drops this page from the stack after the push, so CustomerItem sits where
                    // the search page was.
                    Navigation.RemovePage(this);



                }
                else
                {
                    // Other sale types simply return to the previous page.
                    await Navigation.PopAsync();
                    progress.Off();
                }



            }

            catch (NullReferenceException)
            {
                // Catches the null reads from lookups such as the FirstOrDefault calls above and
                // shows a generic null-result message.
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, StringResources.Localreturnnull_0_error, StringResources.prompt_ok);
            }
            catch (Exception ex)
            {
                progress.Off();
                // Also catches the rewrapped kit exception and First failures on missing rows;
                // Utility.ParseError builds the text shown.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
        }
    }
}
