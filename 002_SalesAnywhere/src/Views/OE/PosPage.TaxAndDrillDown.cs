/*
 * Handles the POS page's document tax, customer switching, stock drill-down popups and the
 * customer detail popup. CalcDocTax builds a one-row header table from the selected customer and
 * the static Sale state. It sends that table with the sale items to WS.CalcDocTax and stores the
 * result in Sale.tax, reporting progress through Getting_tax_status and Tax_phone.
 * AfterChangeCustomer reprices the items; when that call returns true it sets Sale.hasEdit, which
 * makes a later CalcDocTax recalculate even an existing document. CustomerInfo_Tapped unhooks its
 * own tap handler while it loads, then hooks it back in finally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using SalesAnywhere.ViewModel;
using System.Threading.Tasks;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Entry = Xamarin.Forms.Entry;
using ImageButton = Xamarin.Forms.ImageButton;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        #region Default Value Calculation


        public async Task CalcDocTax(bool NeedToCalc = false)
        {
            // Tax is calculated only when the web service version is at least
            // minVerforTaxAndOffline and the call is forced or auto-calculation is on; if either
            // check fails, control falls through and Sale.tax is set to 0.
            if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline) >= 0)
            {
                if (NeedToCalc || PropertyHelper.GetAutoCalcTaxProperties())
                {
                    try
                    {
                        // 检查所有订单中是否含有需要取KitNo的子件
                        bool needGetKitNo = false;
                        // The scan stops at the first kitting item whose KittingNo is empty; one
                        // such item is enough to block the calculation.
                        foreach (SaleItem itemInSaleItems in Utility.saleItemCollection)
                        {
                            if (itemInSaleItems.IsKittingItem && string.IsNullOrEmpty(itemInSaleItems.KittingNo))
                            {
                                needGetKitNo = true;
                                break;
                            }
                        }

                        // Returning here leaves Sale.tax at its previous value; the red "no kit
                        // number" status is shown only when online.
                        if (needGetKitNo)
                        {
                            if (!GetofflineOrOnlineData.getoffline())
                            {
                                Tax_phone.TextColor = Color.Red;
                                Getting_tax_status.Text = StringResources.lbl_NoKitNo;
                                Getting_tax_status.TextColor = Color.Red;
                                Getting_tax_status.IsVisible = true;
                            }
                            return;
                        }
                        // Offline, nothing is sent and Sale.tax keeps its previous value.
                        if (!GetofflineOrOnlineData.getoffline())
                        {
                            // Only an edited sale or a new document (DocType.Unkonw) is
                            // recalculated. Any other unedited document keeps its stored tax.
                            if (Sale.hasEdit || Sale.currentDocType == Sale.DocType.Unkonw)
                            {
                                // Values are positional: each Add must stay in the order of
                                // PostConfig.oeHeadersCols and oeHeadersTypes, and adding or
                                // removing one shifts every later column.
                                DataTable dt = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);
                                List<string> row = new List<string>();
                                row.Add(Utility.selectedCustomer.customerId);
                                row.Add(Utility.selectedCustomer.getPriceList());
                                row.Add(Utility.selectedCustomer.shipmentName);
                                row.Add(Utility.selectedCustomer.shipmentAddress1);
                                row.Add(Utility.selectedCustomer.shipmentAddress2);
                                row.Add(Utility.selectedCustomer.shipmentAddress3);
                                row.Add(Utility.selectedCustomer.shipmentAddress4);
                                row.Add(Utility.selectedCustomer.shipmentCity);
                                row.Add(Utility.selectedCustomer.shipmentState);
                                row.Add(Utility.selectedCustomer.shipmentPostal);
                                row.Add(Utility.selectedCustomer.shipmentCountry);
                                row.Add(Utility.selectedCustomer.comment);
                                // Dates are sent as a four-digit year, month and day with no
                                // separators.
                                row.Add(Sale.expectedShipDate.ToString("yyyyMMdd"));
                                row.Add(Sale.reference);
                                row.Add(Sale.poNumber);
                                row.Add(Sale.shipVia);
                                // Booleans are sent as the strings "1" and "0".
                                row.Add(Sale.disAmtOver ? "1" : "0");
                                row.Add(Sale.docDiscIncludedMisc ? "1" : "0");
                                row.Add(Sale.docDiscPer.ToString());
                                // rounding for the docDiscAmt according to the digital of customers' currency
                                row.Add((Math.Round(Sale.docDiscAmt, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero)).ToString());
                                row.Add(Sale.docShipDate.ToString("yyyyMMdd"));
                                // With no ship locations an empty string is sent; otherwise the
                                // entry at lastLocPos supplies the location code.
                                row.Add(Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode);
                                // These fixed empty and "0" values keep the row's column count
                                // matching the header definition.
                                row.Add(string.Empty);
                                row.Add("0");
                                row.Add(Utility.selectedCustomer.shipmentContact);
                                row.Add(Utility.selectedCustomer.shipmentPhone);
                                row.Add(Utility.selectedCustomer.shipmentFax);
                                row.Add(Utility.selectedCustomer.shipmentEmail);
                                row.Add(Utility.selectedCustomer.shipmentContactPhone);
                                row.Add(Utility.selectedCustomer.shipmentContactFax);
                                row.Add(Utility.selectedCustomer.shipmentContactEmail);
                                row.Add("0");
                                row.Add(string.Empty);
                                row.Add(string.Empty);
                                row.Add(string.Empty);
                                row.Add(string.Empty);
                                row.Add(string.Empty);
                                row.Add(string.Empty);
                                row.Add(string.Empty);
                                row.Add(string.Empty);
                                row.Add(string.Empty);
                                row.Add(string.Empty);
                                // AddRowToTable returns the table, which replaces dt before it is
                                // sent.
                                dt = DataTableHelper.AddRowToTable(dt, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes, row);
                                try
                                {
                                    // The loading status is set before the await, so it stays
                                    // visible for the whole service call.
                                    Tax_phone.TextColor = Color.Black;
                                    Getting_tax_status.Text = StringResources.lbl_Load;
                                    Getting_tax_status.TextColor = Color.Black;
                                    Getting_tax_status.IsVisible = true;
                                    // Sale.tax is assigned only when the call succeeds; the status
                                    // label is then hidden.
                                    Sale.tax = (decimal)await WS.CalcDocTax(dt, Utility.saleItemCollection,
                                    WS.currentCompanyName, WS.currentUser, WS.currentDBID);
                                    Getting_tax_status.IsVisible = false;
                                }
                                catch
                                {
                                    // A failed service call leaves Sale.tax unchanged and shows
                                    // the error status in red.
                                    Tax_phone.TextColor = Color.Red;
                                    Getting_tax_status.Text = StringResources.lbl_Error;
                                    Getting_tax_status.TextColor = Color.Red;
                                    Getting_tax_status.IsVisible = true;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Returning here keeps the calculation path from reaching the Sale.tax = 0
                    // reset below.
                    return;
                }
            }
            // Reached when the service version is too old, or when auto-calculation is off and the
            // call was not forced.
            Sale.tax = 0;
            return;
        }
        #endregion

        #region Event

        /// <summary>
        /// On Android and iOS, focusing an entry selects its whole text. The selection is set after
        /// a 10 ms delay instead of directly inside the focus event.
        /// </summary>
        private async void EntryFocussed(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform.Equals("Android") || Device.RuntimePlatform.Equals("iOS"))
            {
                // A null Text is skipped because Text.Length would throw.
                if (((Entry)sender).Text != null)
                {
                    await Task.Delay(10);
                    ((Entry)sender).CursorPosition = 0;
                    ((Entry)sender).SelectionLength = ((Entry)sender).Text.Length;
                }
            }
        }

        // 切换客户
        private async void ChangeCustomer_Clicked(object sender, System.EventArgs e)
        {
            // The button is disabled during the push, so a quick second tap cannot push a second
            // ChangeCustomer popup before the first push completes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                ChangeCustomerButton.IsEnabled = false;
                await PopupNavigation.Instance.PushAsync(new ChangeCustomer(), true);
                ChangeCustomerButton.IsEnabled = true;
            });
        }

        // 切换客户完成后调用
        public async Task<bool> AfterChangeCustomer()
        {
            // success is never set to false, so the method returns true or throws.
            var success = true;
            try
            {
                // A new document (DocType.Unkonw) refreshes the customer without recalculation.
                // Every other type recalculates.
                bool needCalculation = Sale.currentDocType != Sale.DocType.Unkonw;
                // RefreshCustomer is awaited before ReloadLeftPane, so the left pane is rebuilt
                // from the refreshed customer.
                await RefreshCustomer(needCalculation);
                ReloadLeftPane();
                // Search, miscellaneous and group lists are replaced with new empty collections,
                // so results built for the previous customer are discarded.
                searchItemList = new ObservableCollection<SelectItem<SaleItem>>();
                searchMiscellaneousItemList = new ObservableCollection<SelectItem<SaleItem>>();
                itemGroupList = new ObservableCollection<SelectItemGroup<SaleItemGroup>>();
                resetLoctaionInfo();
                // SetAutoCalcTaxTapped and OnAppearing run only when
                // UpdateUtilityCollectionPrice(true) returns true.
                if (await Utility.UpdateUtilityCollectionPrice(true))
                {
                    // Setting hasEdit lets CalcDocTax pass its edited-or-new check for an existing
                    // document.
                    Sale.hasEdit = true;
                    SetAutoCalcTaxTapped();
                    OnAppearing();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return success;
        }



        private async void AddCustButtonClicked(object sender, EventArgs e)
        {
            // The progress indicator stays on until the AddCustomer page push completes.
            progress.On();
            await Navigation.PushAsync(new AddCustomer(9));
            progress.Off();
        }


        private async void SalesHistoryPopupClicked(object sender, EventArgs e)
        {
            // Same disable-push-enable pattern as ChangeCustomer_Clicked, applied to
            // SalesHistoryButton.
            Device.BeginInvokeOnMainThread(async () =>
            {
                SalesHistoryButton.IsEnabled = false;
                await PopupNavigation.Instance.PushAsync(new SalesHistoryPopup(), true);
                SalesHistoryButton.IsEnabled = true;
            });
        }


        #endregion

        #region StockDrillDown
        /// <summary>
        /// Does nothing when LocationItem is null. The Cur... handlers pass LocationLabel.Text as
        /// the location; the All... handlers pass none, so the popup gets an empty string.
        /// </summary>
        private async Task StockDrillDown(string drillDownItem, string location = "")
        {
            if (LocationItem != null)
            {
                await PopupNavigation.Instance.PushAsync(new POSStockInfoDrillDownPopUp(LocationItem.itemNo, location, drillDownItem), true);
            }
        }


        /// <summary>
        /// Each drill-down handler sets IsQtyDrillDown and disables the tapped image button while
        /// the popup is pushed. It waits 100 ms after the push, then re-enables the button and
        /// clears the flag.
        /// </summary>
        private async void CurQtySalesOrderDrillDown(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // IsQtyDrillDown stays true from before the push until after the 100 ms delay.
                IsQtyDrillDown = true;
                ((ImageButton)sender).IsEnabled = false;
                await StockDrillDown(StringResources.lbl_QtySalesOrder, LocationLabel.Text);
                await Task.Delay(100);
                ((ImageButton)sender).IsEnabled = true;
                IsQtyDrillDown = false;
            });
        }
        /// <summary>
        /// Same pattern, with the purchase-order label and the current location.
        /// </summary>
        private async void CurQtyPurchaseOrderDrillDown(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsQtyDrillDown = true;
                ((ImageButton)sender).IsEnabled = false;
                await StockDrillDown(StringResources.lbl_QtyPurchaseOrder, LocationLabel.Text);
                await Task.Delay(100);
                ((ImageButton)sender).IsEnabled = true;
                IsQtyDrillDown = false;
            });
        }
        /// <summary>
        /// Same pattern, with the committed-quantity label and the current location.
        /// </summary>
        private async void CurQtyCommittedDrillDown(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsQtyDrillDown = true;
                ((ImageButton)sender).IsEnabled = false;
                await StockDrillDown(StringResources.lbl_QtyCommitted, LocationLabel.Text);
                await Task.Delay(100);
                ((ImageButton)sender).IsEnabled = true;
                IsQtyDrillDown = false;
            });
        }
        /// <summary>
        /// Same pattern with the sales-order label, but no location is passed.
        /// </summary>
        private async void AllQtySalesOrderDrillDown(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsQtyDrillDown = true;
                ((ImageButton)sender).IsEnabled = false;
                await StockDrillDown(StringResources.lbl_QtySalesOrder);
                await Task.Delay(100);
                ((ImageButton)sender).IsEnabled = true;
                IsQtyDrillDown = false;
            });
        }
        /// <summary>
        /// Same pattern with the purchase-order label, but no location is passed.
        /// </summary>
        private async void AllQtyPurchaseOrderDrillDown(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsQtyDrillDown = true;
                ((ImageButton)sender).IsEnabled = false;
                await StockDrillDown(StringResources.lbl_QtyPurchaseOrder);
                await Task.Delay(100);
                ((ImageButton)sender).IsEnabled = true;
                IsQtyDrillDown = false;
            });
        }
        /// <summary>
        /// Same pattern with the committed-quantity label, but no location is passed.
        /// </summary>
        private async void AllQtyCommittedDrillDown(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsQtyDrillDown = true;
                ((ImageButton)sender).IsEnabled = false;
                await StockDrillDown(StringResources.lbl_QtyCommitted);
                await Task.Delay(100);
                ((ImageButton)sender).IsEnabled = true;
                IsQtyDrillDown = false;
            });
        }
        #endregion

        private async void CustomerInfo_Tapped(object sender, EventArgs e)
        {
            // Unless the customizations contain "CREATIVE" or the service version is at least
            // Ver6900, the tap is ignored.
            if (!WS.customizations.Contains("CREATIVE") && Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) < 0)
                return;
            // A tap made while any popup is open is ignored.
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                return;
            }
            // The first gesture recognizer is cast to TapGestureRecognizer and unhooked, so taps
            // during the awaits below cannot start a second load. The finally block hooks it back
            // on every path.
            IGestureRecognizer gestureRecognizer = ((StackLayout)sender).GestureRecognizers[0];
            ((TapGestureRecognizer)gestureRecognizer).Tapped -= CustomerInfo_Tapped;
            var customer = Utility.selectedCustomer;
            // dt starts as an empty table, so offline the detail popup gets a table with no rows.
            DataTable dt = new DataTable("CustARDocs");
            try
            {
                // This repeats the entry check, so it always holds here.
                if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                {
                    if (!GetofflineOrOnlineData.getoffline())
                    {
                        // The request is a one-row parameter table for this customer;
                        // includedFullyPaid is sent as "0".
                        DataTable param = new DataTable("parameters");
                        param.Columns.Add("custID", typeof(string));
                        param.Columns.Add("includedFullyPaid", typeof(string));
                        DataRow row = param.NewRow();
                        row["custID"] = customer.customerId;
                        row["includedFullyPaid"] = "0";
                        param.Rows.Add(row);
                        dt = await WS.GetCustARDocs(param, WS.currentDBID, WS.currentCompanyName);
                        // Salesperson codes, names and splits are taken from row 0 only, and only
                        // when the CODESLSP1 column is present.
                        if (dt.Columns.Contains("CODESLSP1"))
                        {
                            customer.salesPersonCode1 = dt.Rows[0]["CODESLSP1"].ToString().Trim();
                            customer.salesPersonCode2 = dt.Rows[0]["CODESLSP2"].ToString().Trim();
                            customer.salesPersonCode3 = dt.Rows[0]["CODESLSP3"].ToString().Trim();
                            customer.salesPersonCode4 = dt.Rows[0]["CODESLSP4"].ToString().Trim();
                            customer.salesPersonCode5 = dt.Rows[0]["CODESLSP5"].ToString().Trim();
                            customer.salesPersonName1 = dt.Rows[0]["NAMESLSP1"].ToString().Trim();
                            customer.salesPersonName2 = dt.Rows[0]["NAMESLSP2"].ToString().Trim();
                            customer.salesPersonName3 = dt.Rows[0]["NAMESLSP3"].ToString().Trim();
                            customer.salesPersonName4 = dt.Rows[0]["NAMESLSP4"].ToString().Trim();
                            customer.salesPersonName5 = dt.Rows[0]["NAMESLSP5"].ToString().Trim();
                            if (!string.IsNullOrEmpty(dt.Rows[0]["PCTSASPLT1"].ToString()))
                            {
                                customer.salesPersonPCT1 = Convert.ToDouble(dt.Rows[0]["PCTSASPLT1"].ToString());
                            }
                            if (!string.IsNullOrEmpty(dt.Rows[0]["PCTSASPLT2"].ToString()))
                            {
                                customer.salesPersonPCT2 = Convert.ToDouble(dt.Rows[0]["PCTSASPLT2"].ToString());
                            }
                            if (!string.IsNullOrEmpty(dt.Rows[0]["PCTSASPLT3"].ToString()))
                            {
                                customer.salesPersonPCT3 = Convert.ToDouble(dt.Rows[0]["PCTSASPLT3"].ToString());
                            }
                            if (!string.IsNullOrEmpty(dt.Rows[0]["PCTSASPLT4"].ToString()))
                            {
                                customer.salesPersonPCT4 = Convert.ToDouble(dt.Rows[0]["PCTSASPLT4"].ToString());
                            }
                            if (!string.IsNullOrEmpty(dt.Rows[0]["PCTSASPLT5"].ToString()))
                            {
                                customer.salesPersonPCT5 = Convert.ToDouble(dt.Rows[0]["PCTSASPLT5"].ToString());
                            }
                        }
                        // When row 0 has a blank TRXTYPETXT it is removed, so the popup receives
                        // only the rows after it.
                        if (string.IsNullOrEmpty(dt.Rows[0]["TRXTYPETXT"].ToString().Trim()))
                        {
                            dt.Rows.RemoveAt(0);
                        }
                    }
                }
                // The popup gets the customer object, including any salesperson fields updated
                // above, and the returned table.
                await PopupNavigation.Instance.PushAsync(new PosCustDtlPage(customer, dt), true);
            }
            catch (Exception ex)
            {
                // Any exception from the load or the push is shown in an alert, and no popup
                // opens.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                ((TapGestureRecognizer)gestureRecognizer).Tapped += CustomerInfo_Tapped;
            }
        }
    }
}
