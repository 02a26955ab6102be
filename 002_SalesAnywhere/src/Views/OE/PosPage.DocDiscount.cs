/*
 * Point-of-sale page code that edits the open sale (the shared Sale object and
 * Utility.saleItemCollection) from UI events: deleting and commenting on order lines, validating
 * and applying a document-level discount entered as a percentage or an amount, switching tabs and
 * between list and grid item views, paging search results, and rebuilding the toolbar for the
 * current document stage. Discount and line rules are driven by WS settings (OENOCONST,
 * OEDOCDISTM, customizations, location rights). Many async handlers detach themselves before
 * awaiting and reattach on every exit, so the same event cannot start a second run while an alert,
 * popup or load is pending. After a discount changes, tax is recalculated before the summary is
 * refreshed on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using ListView = Xamarin.Forms.ListView;
using String = System.String;
using SalesAnywhere.Model.Class;
using Rg.Plugins.Popup.Services;
using System.Web.Services.Protocols;
using SalesAnywhere.Control;
using ZXing.Net.Mobile.Forms;
using SalesAnywhere.Object;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Cleared at the start of each right-tap and set true only when the user confirms the
        /// warning that deleting the line removes the document discount; it tells the confirm step
        /// whether to zero the discount.
        /// </summary>
        private bool resetDocDiscount;
        /// <summary>
        /// Runs three blocking checks, each showing an error and returning, then asks for
        /// confirmation and hands the line to DeleteItemLine. A line whose lineNo is "-1" passes
        /// the first two checks whatever the document state.
        /// </summary>
        private async void RightTapOnOrderItem(object sender, ItemRightTappedEventArgs e)
        {
            var currentItem = (SaleItem)e.ItemData;
            // When CanLineDelete returns false, only lines with lineNo "-1" may be deleted.
            if(!CanLineDelete())
            {
                if (currentItem.lineNo != "-1")
                {
                    //only Order , Order to Ship , Order to Ship & Inv can delete item not yet shipped
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_cantDeleteItemForOrderToShipAndShipToInvAndPayOnly, StringResources.prompt_ok);
                    return;
                }
            }
            // Once the invoice carries a non-empty shipNo, lines other than "-1" are locked as
            // well.
            if (Sale.invoice != null && !string.IsNullOrEmpty(Sale.invoice.shipNo)) 
            {
                if (currentItem.lineNo != "-1")
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_cantDeleteItemForOrderShippedSomeItem, StringResources.prompt_ok);
                    return;
                }
            }
            // Stock lines (itemType "1") need the user to have access to their location; the
            // location is trimmed so trailing spaces do not prevent a match in
            // WS.CanAccessLocation.
            if (currentItem.itemType == "1" && !WS.CanAccessLocation.Contains(currentItem.location.Trim()))
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_cantDeleteLineNoLocationAccessRight, StringResources.prompt_ok);
                return;
            }
            bool confirm = true;
            resetDocDiscount = false;
            // The discount warning replaces the plain confirmation only when all four conditions
            // hold; e.g. with OEDOCDISTM 10 and docDiscPer 15 on a stock line the warning appears,
            // and Cancel keeps both the line and the discount.
            if (Sale.currentDocType != -1 && currentItem.itemType=="1" && !WS.OENOCONST && Convert.ToDouble(Sale.docDiscPer) >WS.OEDOCDISTM) //Reset or not
            {
                confirm = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_Deleteitemwillremovediscount, StringResources.prompt_ok, StringResources.prompt_cancel);
                resetDocDiscount = confirm;
            }
            else
            {
                confirm = await DisplayAlert(StringResources.prompt_message, String.Format(StringResources.msg_DeleteItemLine, ((SaleItem)e.ItemData).itemNo), StringResources.prompt_ok, StringResources.prompt_cancel);
            }
            if (confirm)
            {
                // The discount is zeroed before DeleteItemLine runs, and disAmtOver is cleared the
                // same way a percentage entry clears it.
                if (resetDocDiscount)
                {
                    Sale.docDiscPer = 0M;
                    Sale.disAmtOver = false;
                }
                DeleteItemLine((SaleItem)e.ItemData);

            }
        }
        /// <summary>
        /// The handler is detached while the comment popup is pushed, so a second tap during the
        /// await cannot open another popup.
        /// </summary>
        private async void AddLineCommentClicked(object sender, EventArgs e)
        {
            var commentbtn = ((Button)sender);
            commentbtn.Clicked -= AddLineCommentClicked;
            // The button's CommandParameter carries the SaleItem the comment belongs to; any other
            // value reaches the popup as null.
            var itemNoCommentPopup = new POSCommentPopup(commentbtn.CommandParameter as SaleItem);
            await PopupNavigation.Instance.PushAsync(itemNoCommentPopup, true);
            commentbtn.Clicked += AddLineCommentClicked;
            ((Button)sender).Unfocus();
        }

        public void EnabledPostButton()
        {
            PostButton.IsEnabled = true;
        }
        /// <summary>
        /// Loads the next page of search results when the last row of searchItemList scrolls into
        /// view, unless that row already has a POSInputQty typed in. The Count check keeps the
        /// last-index lookup from running on an empty list.
        /// </summary>
        private async void Item_Listview_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (searchItemList.Count > 0 && e.Item == searchItemList[searchItemList.Count - 1] && string.IsNullOrEmpty(((SelectItem<SaleItem>)e.Item).AnItem.POSInputQty))
                await RefreshSearchListview(true, scanneddata);

        }
        /// <summary>
        /// Validates the typed document discount percentage in order (line-discount conflict, upper
        /// limit, negative) and applies it only if it differs from the current one. Every rejection
        /// reattaches the handler and calls refreshsummary so the field shows the stored value
        /// again.
        /// </summary>
        private async void DocDiscPerUnfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            Doc_Disc_Per_phone.Unfocused -= DocDiscPerUnfocused;
            decimal newDocDiscPer = 0.0M;
            // A failed parse leaves 0, so an empty or non-numeric entry is treated as 0% and
            // clears an existing discount.
            decimal.TryParse(Doc_Disc_Per_phone.Text, out newDocDiscPer);
            if (!WS.OENOCONST)
            {
                if (WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE"))
                {
                    var lineno = string.Empty;
                    var l = 1;
                    foreach (var item in Utility.saleItemCollection)
                    {
                        if (item.pricelistDisper > 0 || Convert.ToDouble(item.discount) > 0)
                        {
                            lineno += "Line " + l.ToString() + " - " + item.itemNo + Environment.NewLine;
                        }
                        ++l;
                    }
                    if (!string.IsNullOrEmpty(lineno))
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_itemLineHaveDiscount + Environment.NewLine + lineno, StringResources.prompt_ok);
                        Doc_Disc_Per_phone.Unfocused += DocDiscPerUnfocused;
                        refreshsummary();
                        return;
                    }
                }
                // The percentage cannot exceed OEDOCDISTM; with OEDOCDISTM 20, an entry of 25 is
                // rejected and the limit is shown in the message.
                if (newDocDiscPer > Convert.ToDecimal(WS.OEDOCDISTM))
                {
                    await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_disPerOverMax, WS.OEDOCDISTM), StringResources.prompt_ok);
                    Doc_Disc_Per_phone.Unfocused += DocDiscPerUnfocused;
                    refreshsummary();
                    return;
                }

            }
            else
            {
                // When OENOCONST is set, the only upper limit is 100%.
                if (newDocDiscPer > 100)
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_disPerOver, StringResources.prompt_ok);
                    Doc_Disc_Per_phone.Unfocused += DocDiscPerUnfocused;
                    refreshsummary();
                    return;
                }
            }
            if (newDocDiscPer < 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_negativeEntry, StringResources.prompt_ok);
                Doc_Disc_Per_phone.Unfocused += DocDiscPerUnfocused;
                refreshsummary();
                return;
            }
            // disAmtOver is set false so the percentage, not a typed amount, now governs the
            // discount; tax is recalculated before the totals are redrawn.
            if (newDocDiscPer != Sale.docDiscPer)
            {
                Sale.hasEdit = true;
                Sale.disAmtOver = false;
                Sale.docDiscPer = newDocDiscPer;
                await(CalcDocTax(false));
                SetAutoCalcTaxTapped();
                // updateInfo and refreshsummary run on the main thread once CalcDocTax has
                // finished.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Sale.updateInfo();
                    refreshsummary();
                });
            }
            // Normal exit: reattach so the next focus loss is handled.
            Doc_Disc_Per_phone.Unfocused += DocDiscPerUnfocused;
        }
        /// <summary>
        /// Amount counterpart of DocDiscPerUnfocused: the same conflict and negative checks, but
        /// the upper limit is a money value derived from the subtotal. On success disAmtOver is set
        /// true, marking the amount as the governing value.
        /// </summary>
        private async void DocDiscAmtUnfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            Doc_Disc_Amt_phone.Unfocused -= DocDiscAmtUnfocused;
            decimal newDocDiscAmt = 0.0M;
            // As with the percentage, unparseable text becomes 0.
            decimal.TryParse(Doc_Disc_Amt_phone.Text, out newDocDiscAmt);

            // The comparison is made on formatted text, so an entry that formats the same as the
            // current amount skips validation and recalculation entirely.
            if (Utility.GetFormatedNumber(newDocDiscAmt)!=Sale.docDiscAmtFMT)
            {
                if (!WS.OENOCONST)
                {
                    if (WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE"))
                    {
                        var lineno = string.Empty;
                        var l = 1;
                        foreach (var item in Utility.saleItemCollection)
                        {
                            if (item.pricelistDisper > 0 || Convert.ToDouble(item.discount) > 0)
                            {
                                lineno += "Line " + l.ToString() +" - "+item.itemNo+ Environment.NewLine;
                            }
                            ++l;
                        }
                        if(!string.IsNullOrEmpty(lineno))
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_itemLineHaveDiscount + Environment.NewLine + lineno, StringResources.prompt_ok);
                            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                            refreshsummary();
                            return;
                        }
                    }
                    // docDiscIncludedMisc decides whether misc charges count toward the limit
                    // base. For example, subTotalBeforeDisc 200, MiscTotalAmt 50 and OEDOCDISTM 10
                    // give a limit of 20 when included and 15 when excluded.
                    if (Sale.docDiscIncludedMisc)
                    {
                        if (newDocDiscAmt > Sale.subTotalBeforeDisc * Convert.ToDecimal(WS.OEDOCDISTM) / 100)
                        {
                            await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_disPerOverMax, WS.OEDOCDISTM), StringResources.prompt_ok);
                            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                            refreshsummary();
                            return;
                        }
                    }
                    else
                    {
                        if (newDocDiscAmt > (Sale.subTotalBeforeDisc - Sale.MiscTotalAmt) * Convert.ToDecimal(WS.OEDOCDISTM) / 100)
                        {
                            await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_disPerOverMax, WS.OEDOCDISTM), StringResources.prompt_ok);
                            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                            refreshsummary();
                            return;
                        }
                    }
                }
                else
                {
                    // With OENOCONST set, the amount may not exceed the base itself: the whole
                    // subtotal, or the subtotal less misc charges.
                    if (Sale.docDiscIncludedMisc)
                    {
                        if (newDocDiscAmt > Sale.subTotalBeforeDisc)
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_disPerOver, StringResources.prompt_ok);
                            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                            refreshsummary();
                            return;
                        }
                    }
                    else
                    {
                        if (newDocDiscAmt > (Sale.subTotalBeforeDisc - Sale.MiscTotalAmt))
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_disPerOver, StringResources.prompt_ok);
                            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                            refreshsummary();
                            return;
                        }
                    }

                }

                // Negative amounts are checked only after the upper limits have passed.
                if (newDocDiscAmt < 0)
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_negativeEntry, StringResources.prompt_ok);
                    Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                    refreshsummary();
                    return;
                }
                // The amount is stored and tax recalculated; the matching percentage comes from
                // the recalculation rather than from this handler.
                Sale.hasEdit = true;
                Sale.disAmtOver = true;
                Sale.docDiscAmt = newDocDiscAmt;
                await(CalcDocTax(false));
                SetAutoCalcTaxTapped();
                Device.BeginInvokeOnMainThread(() =>
                {
                    Sale.updateInfo();
                    refreshsummary();
                });
            }
            // Reattach on the normal path, including when the formatted value was unchanged.
            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
        }
        /// <summary>
        /// Setting ItemsSource to null and then back to saleItemCollection makes the list rebuild
        /// its rows whenever the item-total tab is reopened.
        /// </summary>
        private void ItemTotalTabClicked(object sender, EventArgs e)
        {
            SaleItemList_phone.ItemsSource = null;
            ItemTotalStack.IsVisible = true;
            SaleItemList_phone.ItemsSource = Utility.saleItemCollection;
            DocDetailStack.IsVisible = false;
            ItemTotalTabLine.IsVisible = true;
            DocDetailTabLine.IsVisible = false;
        }
        /// <summary>
        /// Only toggles visibility; the document-detail view is not rebound.
        /// </summary>
        private void DocDetailTabClicked(object sender, EventArgs e)
        {
            ItemTotalStack.IsVisible = false;
            DocDetailStack.IsVisible = true;
            ItemTotalTabLine.IsVisible = false;
            DocDetailTabLine.IsVisible = true;
        }
        /// <summary>
        /// The comment is stored on Utility.selectedCustomer, not on Sale, each time the editor
        /// loses focus.
        /// </summary>
        private void CommentEditor_Unfocused(object sender, FocusEventArgs e)
        {
            Utility.selectedCustomer.comment = CommentEditor.Text;
        }
        /// <summary>
        /// Toggles between the item list and the item-group grid. The button is detached and
        /// disabled for the whole run, and the finally block restores it, hides progress and resets
        /// location info even when loading groups throws.
        /// </summary>
        private async void GridViewButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                ((CustButton)sender).Clicked -= GridViewButton_Clicked;
                ((CustButton)sender).IsEnabled = false;
                // Returning to the list re-enables ItemMiscSwitch, clears both list selections and
                // recomputes the commit buttons.
                if (GridViewStack.IsVisible)
                {
                    ListViewStack.IsVisible = true;
                    GridViewStack.IsVisible = false;
                    ItemMiscSwitch.IsEnabled = true;
                    ((Button)sender).Text = StringResources.lbl_gridView;
                    Item_Listview.SelectedItem = null;
                    Misc_Listview.SelectedItem = null;
                    CommitAllButton.IsEnabled = IsLeftCommitEnable();
                    UnCommitAllButton.IsEnabled = CommitAllButton.IsEnabled;
                }
                else
                {
                    // A fresh group collection is built on each switch to the grid, using the
                    // selected customer's id.
                    itemGroupList = new ObservableCollection<SelectItemGroup<SaleItemGroup>>();
                    progress.On();
                    var Groups = await SearchActivity.GetItemGroups(Utility.selectedCustomer.customerId);
                    foreach (var c in Groups)
                    {
                        itemGroupList.Add(new SelectItemGroup<SaleItemGroup>() { ItemGroup = c });
					}
                    // With no groups the page stays in list view and only an error is shown.
                    if (Groups.Count == 0)
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.prompt_noItemGroup, StringResources.prompt_ok);
                    }
                    else
                    {
                        GridViewItemGroup.ItemsSource = itemGroupList;
                        ListViewStack.IsVisible = false;
                        GridViewStack.IsVisible = true;
                        ItemMiscSwitch.IsEnabled = false;
                        ((Button)sender).Text = StringResources.lbl_listView;
                        CommitAllButton.IsEnabled = IsLeftCommitEnable();
                        UnCommitAllButton.IsEnabled = CommitAllButton.IsEnabled;
                    }
                    // Runs on both grid outcomes so no group starts out selected.
                    GridViewItemGroup.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                progress.Off();
                resetLoctaionInfo();
                ((CustButton)sender).Clicked += GridViewButton_Clicked;
                ((CustButton)sender).IsEnabled = true;
            }
        }

        /// <summary>
        /// Infinite scroll for the image view: when the bottom is reached (e.g. content 2000 high
        /// and viewport 800 means ScrollY of at least 1200), the next batch loads unless
        /// AllItemsLoadedforImageView is set. The handler is detached while loading so scroll
        /// events cannot start overlapping loads.
        /// </summary>
        private async void ImageView_Scrolled(object sender, Xamarin.Forms.ScrolledEventArgs e)
        {
            var scrollView = (ScrollView)sender;
            scrollView.Scrolled -= ImageView_Scrolled;
            if (scrollView.ScrollY >= scrollView.ContentSize.Height - scrollView.Height && !AllItemsLoadedforImageView)
                await SearchInImageView("", "", false, true);
            scrollView.Scrolled += ImageView_Scrolled;
        }

        /// <summary>
        /// Copies the picked date straight into Sale.expectedShipDate.
        /// </summary>
        private void expectedShipDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            Sale.expectedShipDate = expectedShipDate.Date;
        }
        /// <summary>
        /// Rebuilds the toolbar from scratch, clearing first so repeated calls do not duplicate
        /// items. addItemButton is always added, loadDocButton needs OEORDINQ, and addCustButton
        /// needs the customization or a service version of at least Ver6900, plus ADDCUST, plus
        /// online mode.
        /// </summary>
        private void ResetToolBarItems()
        {
            // Scanning stays enabled only for a new document (-1), a quotation, or an order being
            // edited, and then only while not posted; every other case disables the scan entry and
            // camera and shows the overlay.
            if ((Sale.currentDocType == -1) || (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION) || ((Sale.currentDocType == Utility.SALE_STAGE_ORDER) && Sale.isEdit))
            {
                if (!isPosted) //stage(s) 0,1      SALE_STAGE_QUOTATION,SALE_STAGE_ORDER
                {
                    ToolbarItems.Clear();
                    ToolbarItems.Add(addItemButton);
                    entScan.Text = "";
                    entScan.IsEnabled = true;
                    cameraButton.IsEnabled = true;
                    entScanOverlay.IsVisible = false;
                    if (WS.OEORDINQ)
                        ToolbarItems.Add(loadDocButton);
                    if ((WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0) && WS.ADDCUST && !GetofflineOrOnlineData.getoffline())
                        ToolbarItems.Add(addCustButton);
                }
                else
                {
                    ToolbarItems.Clear();
                    ToolbarItems.Add(addItemButton);
                    entScan.Text = "";
                    entScan.IsEnabled = false;
                    cameraButton.IsEnabled = false;
                    entScanOverlay.IsVisible = true;
                    if (WS.OEORDINQ)
                        ToolbarItems.Add(loadDocButton);
                    if ((WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0) && WS.ADDCUST && !GetofflineOrOnlineData.getoffline())
                        ToolbarItems.Add(addCustButton);
                }
            }
            else
            {
                ToolbarItems.Clear();
                ToolbarItems.Add(addItemButton);
                entScan.Text = "";
                entScan.IsEnabled = false;
                cameraButton.IsEnabled = false;
                entScanOverlay.IsVisible = true;
                if (WS.OEORDINQ)
                    ToolbarItems.Add(loadDocButton);
                if ((WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0) && WS.ADDCUST && !GetofflineOrOnlineData.getoffline())
                    ToolbarItems.Add(addCustButton);
            }
        }

        /// <summary>
        /// Copies the picked date straight into Sale.docShipDate.
        /// </summary>
        private void docShipDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            Sale.docShipDate = docShipDate.Date;
        }
        /// <summary>
        /// On iOS and Android, a tap toggles selection: tapping the selected line deselects it, and
        /// tapping another stock line selects it and loads its stock info. A line with itemType "2"
        /// only resets location info and leaves DocSelectedItem as it was.
        /// </summary>
        private async void SingleTapOnOrderItem(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                Item_Listview.SelectedItem = null;
                var tapedItem = (((StackLayout)(sender)).BindingContext as SaleItem);
                if (tapedItem != DocSelectedItem)
                {
                    if (tapedItem.itemType == "2")
                    {
                        resetLoctaionInfo();
                        return;
                    }
                    DocSelectedItem = tapedItem;
                    SaleItemList_phone.SelectedItem = tapedItem;
                    await GetStockInfo(tapedItem);
                }
                else
                {
                    DocSelectedItem = null;
                    SaleItemList_phone.SelectedItem = null;
                    resetLoctaionInfo();
                    return;
                }
            }
        }
        /// <summary>
        /// For this customization, if no ship-via is chosen yet, picks the first entry whose name,
        /// upper-cased, contains "CUSTOMER WAITING". It expects the picker's ItemsSource to hold a
        /// List&lt;ShipVia&gt;.
        /// </summary>
        public void SetCustomDefaultShipVia()
        {
            if (WS.customizations.Contains("SYVOBEX") && shipViaPicker.SelectedItem == null)
            {

                var shipVias = (shipViaPicker.ItemsSource as List<ShipVia>).Where(a => a.Name.ToUpper().Contains("CUSTOMER WAITING")); 
                if (shipVias.Any())
                {
                    shipViaPicker.SelectedItem = shipVias.First();
                }
            }
        }

        /// <summary>
        /// Manual tax recalculation: runs only when the auto-calc-tax property is off and the app
        /// is online, then refreshes the order totals.
        /// </summary>
        private async void AutoCalcTax_Tapped(object sender, EventArgs e)
        {
            if (!PropertyHelper.GetAutoCalcTaxProperties() && (!GetofflineOrOnlineData.getoffline()))
            {
                await (CalcDocTax(true));
                UpdateOrderTotals();
            }
        }

    }
}
