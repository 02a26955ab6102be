/*
 * Adds barcode-scanned items to the sale lines of an order-entry page, and handles voiding,
 * payment, signature checks, the totals summary, orientation changes, back navigation and several
 * small UI events. A scanned string is resolved through WS to an item number, a unit of measure
 * and an access flag. The item's details are cached in WS.OEItems, and a SaleItem is then either
 * merged into a matching line of Utility.saleItemCollection or added as a new line. The handlers
 * share state through the static Sale, Utility and WS members. Many handlers end by calling
 * OnAppearing to redraw the page, and the progress ring is switched on around remote calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SalesAnywhere.Control;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE {
	public partial class CustomerItem : CustContentPage {
        
        /// <summary>
        /// The resolved tuple holds the item number (Item1), the unit of measure (Item2) and
        /// whether the item is accessible (Item3). Example: scanning an item that already has a
        /// line with the same location, uom and promotion state, with NewLineSwitch off, raises
        /// that line's quantity from 2 to 3 and reloads its price instead of adding a line.
        /// </summary>
        public async Task LoadScanningItem(string itemString, bool isPromotion) {
            //barcode scan item load logic wrapping..
            Tuple<string, string, bool> itemAndUom = null;
            progress.On(); //activate progress ring while checking item number
            try {
                itemAndUom = await WS.ResolveIfMfgItemWithUom(itemString, Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, "");

            } catch (Exception ex) {
                // The ring is turned off before the alert so it does not spin behind the error,
                // and the method exits without touching the sale lines.
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                return;
            }
            progress.Off(); //deactivate progress ring after check

            // An empty item number means the scan matched nothing, so the raw scanned text is
            // appended to the error message.
            if (string.IsNullOrEmpty(itemAndUom.Item1)) {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_scanFailed_itemNo + itemString, StringResources.prompt_ok);
                return;
            }


            // The item exists but is not accessible, so the resolved item number is shown in the
            // message.
            if (!itemAndUom.Item3) {
                await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_itemNotAccessable, itemAndUom.Item1), StringResources.prompt_ok);
                return;
            }

            try {
                progress.On();
                // Only items missing from the shared cache are fetched. The null-conditional makes
                // a null cache compare as not greater than zero, so the fetch still runs and the
                // cache is created below.
                if (!(WS.OEItems?.Count(x => x.itemNo == itemAndUom.Item1) > 0)) {
                    List<OEItemInfo> tempResult = await WS.GetICItemNoInfoList(
                       Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID,
                       new List<string>() { itemAndUom.Item1 }
                       );
                    if (WS.OEItems == null)
                        WS.OEItems = new List<OEItemInfo>();

                    // Fetched items are appended to the shared cache, so a later scan of the same
                    // item skips this service call.
                    foreach (OEItemInfo item in tempResult) {
                        WS.OEItems.Add(item);
                    }
                }

                // If the cache is still empty after the fetch, the item details could not be
                // loaded and the alert below is shown instead.
                if (WS.OEItems != null && WS.OEItems.Count > 0) {
                    // The credit check uses a quantity of 1, matching the single unit a scan adds.
                    // If it fails, the method returns early: the finally block still turns the
                    // ring off, but the OnAppearing refresh at the end is skipped.
                    SaleItem tempItem = await WS.GetOESaleItem(itemAndUom.Item1, isPromotion);

                    //check credit
                    if (!await CheckCanAddItem(tempItem, 1))
                        return;

                    // The sale item arrives with its own uom. When the barcode resolved to a
                    // different one, that uom replaces it and editedUom records that the price
                    // must be reloaded for it.
                    bool editedUom = false;
                    if (!tempItem.uom.Equals(itemAndUom.Item2)) {
                        tempItem.uom = itemAndUom.Item2;
                        editedUom = true;
                    }

                    
                    // IndexOf on the FirstOrDefault result gives -1 when no line matches, which
                    // sends the item down the new-line branch.
                    int i;
                    // Promotion scans match only lines carrying a promotion of type "I", and
                    // normal scans match only lines without one, so promoted and regular lines of
                    // the same item stay separate.
                    if (isPromotion) {
                        i = Utility.saleItemCollection.IndexOf(
                          Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo)
                          && x.location.Equals(tempItem.location)
                          && x.uom.Equals(tempItem.uom)
                          && x.UsedPromotion != null && tempItem.UsedPromotion != null && x.UsedPromotion.Type == "I").FirstOrDefault());
                    } else {
                        i = Utility.saleItemCollection.IndexOf(
                          Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo)
                          && x.location.Equals(tempItem.location)
                          && x.uom.Equals(tempItem.uom)
                          && x.UsedPromotion == null).FirstOrDefault());
                    }

                    //check if the item is already in list
                    if (i >= 0 && !Utility.NewLineSwitch) { //new line off
                        // The price is reloaded after the quantity change so the line's pricing is
                        // recalculated with the new quantity.
                        Utility.saleItemCollection[i].quantity += 1;
                        await Utility.saleItemCollection[i].LoadPrice(Utility.currentType, Utility.selectedCustomer, isPromotion);

                        // When currentDocType is -1 the edit flag is left alone; for any other
                        // document type the document is marked as edited.
                        if (Sale.currentDocType == -1) {
                            //do nothing
                        } else {
                            Sale.hasEdit = true;
                            //update tax
                            if (GetofflineOrOnlineData.getoffline()) {
                                Sale.tax = 0;
                                Tax_phone.Text = Sale.taxFMT;
                            }
                        }
                    } else {
                        // The price only needs reloading when the uom was replaced; otherwise the
                        // price loaded by GetOESaleItem is kept.
                        if (editedUom)
                            await tempItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, isPromotion);
                        if (Sale.currentDocType != -1) {
                            // For an existing document, the new line is also flagged isNew and
                            // tracked in addedItemCollection, separately from the displayed lines.
                            tempItem.isNew = true;
                            Utility.addedItemCollection.Add(tempItem);
                            Sale.hasEdit = true; //item added
                            //update tax
                            if (GetofflineOrOnlineData.getoffline()) {
                                Sale.tax = 0;
                                Tax_phone.Text = Sale.taxFMT;
                            }
                        }
                        // The line is added to the displayed collection whatever the document
                        // type.
                        Utility.saleItemCollection.Add(tempItem);

                        await Utility.AddStockInfo(tempItem.itemNo);

                    }


                } else {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_scanFailed_itemInfo, StringResources.prompt_ok);
                }
            } catch (Exception ex) {
                // Errors from the fetch or the add are shown here, and the finally block turns the
                // ring off on both success and failure.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            } finally {
                progress.Off();
            }
             // Reached after a completed add or a caught error, but not after the early returns
             // above.
             OnAppearing();
        }

        /// <summary>
        /// The ring is turned on before the confirmation prompt and is turned off at the end
        /// whether or not the user confirms.
        /// </summary>
        async void VoidButtonClicked(object sender, EventArgs e) {
            progress.On();
            if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_voidInv, StringResources.prompt_ok, StringResources.prompt_no)) {
                string returnString = null;
                try {
                    returnString = await WS.VoidOEInvoice(Sale.invoice.invoiceNo, WS.currentCompanyName);
                } catch (Exception ex) {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
                // If the void call threw, returnString stays null, so after the exception alert
                // the errMsg alert can also appear when that page field is set.
                if (returnString != null) {
                    await DisplayAlert(StringResources.prompt_message, StringResources.msg_voidSucc + returnString, StringResources.prompt_confirm);
                    // A non-null result counts as success: the returned text is appended to the
                    // success message and the invoice is flagged with creditNoteFlag.
                    Sale.invInfo.creditNoteFlag = true;
                } else if (!string.IsNullOrEmpty(errMsg)) {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(errMsg), StringResources.prompt_ok);
                }

            }
            progress.Off();
            OnAppearing();
        }

        async void PaymentButtonClicked(object sender, EventArgs e) {
//              On Android, generic PopupPages block to mimic modal dialog. Payment page requires a Modal page to ensure Printing works.
//              Work around is to instead present as a true Modal if Tablet or UWP
            progress.On();

            // On tablets and UWP the button is disabled while the modal page is pushed, so
            // repeated taps cannot open a second payment page, and it is re-enabled once PushAsync
            // returns.
            if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform.Equals("UWP")) {
                PaymentButton.IsEnabled = false;

                await PopupHelper.PushAsync(this, new PaymentPage(), true);
                PaymentButton.IsEnabled = true;
            } else {
                await PopupHelper.PushAsync(this, new PaymentPage(), false);
            }
            progress.Off();
        }

        /// <summary>
        /// Returns true when it has shown a popup (the signature page or an error) and false when
        /// no signature is required. A new document (type -1) needs a signature only when the next
        /// stage is shipment or invoice; an existing document needs one unless the next stage is
        /// INQ_STAGE_ORDER.
        /// </summary>
        async Task<bool> CheckSign() {
            try {
                bool reqSignType1 = Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT || Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE);
                bool reqSignType2 = Sale.currentDocType != -1 && Utility.nextPostDocType != Utility.INQ_STAGE_ORDER;
                bool reqSign = reqSignType1 || reqSignType2;


                // The signature page is shown only when the sale is not yet signed and WS.REQSIGN
                // is on. Its skip button is made visible and given a star width.
                if (!Utility.IsSigned && WS.REQSIGN && reqSign) {
                    SignaturePage pg = new SignaturePage(this);
                    pg.IsSkipButtonVisible = true;
                    pg.SkipButtonWidth = new GridLength(1, GridUnitType.Star);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(pg);
                    return true;
                }
                return false;
            } catch (Exception e) {
                await DisplayAlert(StringResources.prompt_error, e.Message, StringResources.prompt_ok);
                // An exception also returns true, the same result as showing the signature page.
                return true;
            }
        }

        /// <summary>
        /// Copies Sale's formatted totals into both the phone and the tablet labels, so whichever
        /// layout is visible stays current.
        /// </summary>
        public void refreshsummary() {
            Total_Qty_phone.Text = Sale.totalQtyFMT;
            Total_Qty_phone_Item_Tab.Text = Sale.totalQtyFMT;
            Total_Qty_tablet.Text = Sale.totalQtyFMT;

            Sub_Total_phone.Text = Sale.subtotalFMT;
            Sub_Total_tablet.Text = Sale.subtotalFMT;

            Sub_Total_BeforeDisc_phone.Text = Sale.subTotalBeforeDiscFMT;
            Sub_Total_BeforeDisc_phone_Item_Tab.Text = Sale.subTotalBeforeDiscFMT;
            Sub_Total_BeforeDisc_tablet.Text = Sale.subTotalBeforeDiscFMT;

            Tax_phone.Text = Sale.taxFMT;
            Tax_tablet.Text = Sale.taxFMT;

            Total_phone.Text = Sale.totalFMT;
            Total_tablet.Text = Sale.totalFMT;

            Balance_phone.Text = Sale.balanceFMT;
            Balance_tablet.Text = Sale.balanceFMT;

            // The handler is detached while IsChecked is set from Sale, so this programmatic
            // change does not fire DiscIncludedOnChecked, and it is reattached afterwards.
            DiscIncludedMiscCheckBox_phone.CheckedChanged -= DiscIncludedOnChecked;
            DiscIncludedMiscCheckBox_tablet.CheckedChanged -= DiscIncludedOnChecked;

            DiscIncludedMiscCheckBox_phone.IsChecked = Sale.docDiscIncludedMisc;
            DiscIncludedMiscCheckBox_tablet.IsChecked = Sale.docDiscIncludedMisc;

            DiscIncludedMiscCheckBox_phone.CheckedChanged += DiscIncludedOnChecked;
            DiscIncludedMiscCheckBox_tablet.CheckedChanged += DiscIncludedOnChecked;

            Doc_Disc_Per_phone.Text = Sale.docDiscPer.ToString();
            Doc_Disc_Per_tablet.Text = Sale.docDiscPer.ToString();

            Doc_Disc_Amt_phone.Text = Sale.docDiscAmtFMT;
            Doc_Disc_Amt_tablet.Text = Sale.docDiscAmtFMT;
        }

        /// <summary>
        /// Clears the selection in whichever list is currently shown, so a tapped row does not stay
        /// highlighted.
        /// </summary>
        void DummyEvent(object sender, EventArgs ev) {
            if (Utility.IsPhoneOrPortrait())
                SaleItemList_phone.SelectedItem = null;
            else SaleItemList_tablet.SelectedItem = null;
        }

        /// <summary>
        /// The stored width and height let the layout logic run only when the size actually
        /// changes, since this override can be called repeatedly. Example: 1280x800 is landscape,
        /// so the tablet totals and button grid are shown, the quote grid being used for quotes;
        /// portrait shows the totals tab instead and hides the grids.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            if (Device.Idiom == TargetIdiom.Phone) { //no change when phone
                    return;
            } else if (width != this.width || height != this.height) {
                this.width = width;
                this.height = height;

                if (width > height) {
                    tablet_totals.IsVisible = true;
                    phone_item_tab_total.IsVisible = false;
                    TotalTabHeader.IsVisible = false;

                    if (Utility.currentType == Utility.SALE_TYPE_QUOTE) {
                        Tablet_Quo_ButtonGrid.IsVisible = true;
                        OnAppearing();
                    } else {
                        Tablet_ButtonGrid.IsVisible = true;
                        OnAppearing();

                    }
                } else {
                    phone_item_tab_total.IsVisible = true;
                    tablet_totals.IsVisible = false;
                    TotalTabHeader.IsVisible = true;

                    if (Utility.currentType == Utility.SALE_TYPE_QUOTE) {
                        Tablet_Quo_ButtonGrid.IsVisible = false;
                        OnAppearing();
                    }
                    else {
                        Tablet_ButtonGrid.IsVisible = false;
                        OnAppearing();

                    }
                }
            }
        }

        /* --------------------Coming Back Button--------------------*/
        protected override bool OnBackButtonPressed() {
            // Returning true consumes the back press on every platform; only UWP goes on to show
            // the exit warning.
            if (Device.RuntimePlatform == "UWP") OnClosePageRequested();
            return true; //mark event as handled, so it is not processed further
        }

        async void OnClosePageRequested() {
            await GoBackWarning();
        }

        private async Task GoBackWarning() {
            bool flg = false;
            // && binds before ||, so the warning appears when posting is possible with lines
            // present, or whenever the document has been edited.
            if (PostButton.IsEnabled && Utility.saleItemCollection.Count > 0 || Sale.hasEdit) {
                flg = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_exitwithoutpost, StringResources.prompt_yes, StringResources.prompt_no);
            } else {
                flg = true;
            }
            if (flg){
                while (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                // The tax flags and amount are reset so they do not carry over into the next
                // document.
                Sale.TaxEdited = false;
                Sale.noTaxNeeded = false;
                Sale.tax = 0;
                await Navigation.PopToRootAsync();
            }
                
        }

        async void expectedShipDate_DateSelected(object sender, DateChangedEventArgs e) {
            // Stores the picked date on Sale.
            Sale.expectedShipDate = expectedShipDate.Date;
        }

        /* ------------------context menu events ---------------------*/
        async void OnInsertBefore(object sender, EventArgs e) {
            // CommandParameter holds the row's SaleItem. The SearchItem argument is 0 here and 1
            // in OnInsertAfter, placing the new item before or after that row.
            MenuItem mi = (MenuItem)sender;
            
            if (!isPaymentOnly && !isViewOnly) {

                // Prices are shown unless there is no invoice, the document is a quotation, or an
                // order is being edited.
                bool showPrice = !(Sale.invoice == null || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && isEdit));
                await Navigation.PushAsync(new SearchItem((SaleItem)mi.CommandParameter, 0, showPrice));
            } else {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_cantInsertAnything, StringResources.prompt_ok);
            }
        }
        async void OnInsertAfter(object sender, EventArgs e) {
            MenuItem mi = (MenuItem)sender;
            
            if (!isPaymentOnly && !isViewOnly) {

                bool showPrice = !(Sale.invoice == null || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && isEdit));
                await Navigation.PushAsync(new SearchItem((SaleItem)mi.CommandParameter, 1, showPrice));
            } else {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_cantInsertAnything, StringResources.prompt_ok);
            }
        }


        private async void ReferenceButton_Clicked(object sender, EventArgs e) {
            // The popup receives ReferenceText to display or edit.
            await PopupHelper.PushAsync(this, new ReferencePopup(ReferenceText), true);
        }

        /* -----------------NEW LINE SWITCH */
        void NewLineSwitch_Toggled(object sender, ToggledEventArgs e) {
            // Scans read this shared flag to decide between adding a new line and merging into an
            // existing one.
            Utility.NewLineSwitch = NewLineSwitch.IsToggled;
        }

        //------------------for shipvia reset
        void initSetShipVia() {
            // For a new document with no ship-via set, the customer's default is selected if it
            // has one, and SetCustomDefaultShipVia then runs; otherwise the picker follows
            // Sale.shipVia.
            if (Sale.currentDocType == -1 && string.IsNullOrEmpty((Sale.shipVia))) {
                if (!string.IsNullOrEmpty(Utility.selectedCustomer.defShipVia))
                    shipViaPicker.SelectedItem = (shipViaPicker.ItemsSource as List<ShipVia>).Where(a => a.Code == Utility.selectedCustomer.defShipVia).First();
                else shipViaPicker.SelectedItem = null;
                SetCustomDefaultShipVia();
            } else {
                if (!string.IsNullOrEmpty((Sale.shipVia)))
                    shipViaPicker.SelectedItem = (shipViaPicker.ItemsSource as List<ShipVia>).Where(a => a.Code == Sale.shipVia).First();
                else shipViaPicker.SelectedItem = null;
            }
        }

        /// <summary>
        /// The handler is detached while the popup is being pushed, so repeated taps do not open a
        /// second comment popup, and it is reattached afterwards.
        /// </summary>
        async void DocComment_Clicked(object sender, EventArgs e) {
            ((Button)sender).Clicked -= DocComment_Clicked;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new POSCommentPopup(Utility.selectedCustomer.comment));
            ((Button)sender).Clicked += DocComment_Clicked;


            ((Button)sender).Unfocus();
        }

        void UpdateDisplayDocNo(string docNo) {
            // Shows the given document number in the page header label.
            CurrentDocNo.Text = docNo;
        }
    }
}
