/*
 * Turns barcode scans, typed scan codes, and list or grid selections into order lines in
 * Utility.saleItemCollection, and handles leaving the POS page. Scanner_ScanResult and
 * entScan_Completed resolve a code through ProcessScannedItem, which builds one SaleItem and then
 * calls AddItem. OKButton_Clicked goes through AddItemsFromList to AddItem, which reads the list
 * view or the visible grid tiles instead. The shared scanProcessing flag tells AddItem which
 * source to use. WS.OEItems, tempKittingItems and tempSaleItemList are filled along the way so
 * that each item's information and kit data are available before AddItemToOrder runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using SalesAnywhere.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Returning true stops Xamarin.Forms from doing its default back navigation on every
        /// platform. Only on UWP is the exit warning shown, which may then pop the page itself.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == Device.UWP)
                OnClosePageRequested();
            
            return true;
        }

        /// <summary>
        /// An async void wrapper, so the synchronous back-button override can start the awaited
        /// warning without waiting for it.
        /// </summary>
        private async void OnClosePageRequested()
        {
            await GoBackWarning();
        }
        
       
        /// <summary>
        /// While SearchingItem is true, confirmLeave stays false and the page is not left.
        /// Otherwise the user is asked only when posting is still possible and the order has lines,
        /// and an empty or already posted order is left without a prompt.
        /// </summary>
        private async Task GoBackWarning()
        {
            bool confirmLeave = false;
            
            if (!SearchingItem)
            {
                if (PostButton.IsEnabled && Utility.saleItemCollection.Count > 0)
                    confirmLeave = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_exitwithoutpost, StringResources.prompt_yes, StringResources.prompt_no);
                else
                    confirmLeave = true;
            }

            if (confirmLeave)
            {
                Utility.IsPosMode = false;
                // Every open popup is closed before the page is popped, so none stay on screen
                // above the previous page.
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync(true);
                }
                await Navigation.PopAsync(true);
                // Resets the document type to -1, the same value that other methods here test to
                // mean no loaded document.
                Sale.currentDocType = -1;
            }
        }
        
        private void btn_clearSearch_Clicked(object sender, EventArgs e)
        {
            // The search is cleared on the main thread because the handler may be raised off it.
            Device.BeginInvokeOnMainThread(ClearSearchItem);
        }
        
        private async void Scanner_ScanResult(object sender, ScannerEventArgs e)
        {
            var scanned = new ScannedData(e.Result);

            // Set before processing so that AddItem builds a single line from the scanned item
            // rather than reading the list or grid. Both routing flags can be set, in which case
            // the right-side add runs before the left-side search.
            scanProcessing = true;

            if (scanItemtoRight)
            {
                try
                {
                    await ProcessScannedItem(scanned.Data);
                }
                finally
                {
                    // Cleared in finally, so the next scan is not routed to the right side again
                    // even if processing throws.
                    scanItemtoRight = false;
                }
            }
            if (scanItemtoSearch)
            {
                try
                {
                    // Sets needRenew and scanneddata before the left-side search reads them, then
                    // clears scanneddata and the search flag so a later search or scan does not
                    // reuse them.
                    needRenew = true;
                    scanneddata = scanned.Data;
                    await searchLeftItem();
                }
                finally
                {
                    scanneddata = "";
                    scanItemtoSearch = false;
                }     
            }
            
            scanProcessing = false;
        }

        private async void entScan_Completed(object sender, EventArgs e)
        {
            try
            {
                // Unsubscribing stops a second Completed event from starting another add while
                // this one is awaited, and the overlay blocks input meanwhile.
                entScan.Completed -= entScan_Completed;
                entScanOverlay.IsVisible = true;
                
                // For null text nothing is processed, but the finally block still re-subscribes
                // the handler and restores focus.
                if (entScan.Text != null)
                {
                    await Task.Delay(30);

                    scanProcessing = true;
                
                    var scanned = new ScannedData(entScan.Text);
                
                    entScan.Unfocus();
                
                    await ProcessScannedItem(scanned.Data);

                    entScan.Text = string.Empty;

                    scanProcessing = false;
                }
            }
            finally
            {
                // Re-subscribed in finally, so the entry keeps working after a failed scan. Focus
                // then returns to the entry, ready for the next code.
                entScan.Completed += entScan_Completed;
                RightQtyAndCommitQty = null;
                entScanOverlay.IsVisible = false;
                await VEHelper.SetFocus(entScan);
            }
        }

        /// <summary>
        /// The code is resolved by WS.ResolveIfMfgItemWithUom into a tuple of item number, unit of
        /// measure and access flag. The item must also be found by SearchSaleItem for the current
        /// customer before a sale item is built. Only a prepared item that passes CheckCanAddItem
        /// with quantity 1 reaches AddItem. An empty code, or a post that has already been made,
        /// returns without adding anything.
        /// </summary>
        private async Task ProcessScannedItem(string searchNo)
        {
            if (IsAfterPost())
            {
                return;
            }

            progress.On();

            var tempItem = new SaleItem();

            if (!String.IsNullOrEmpty(searchNo))
            {
                try
                {
                    var itemAndUomAndCanAccess =
                        await WS.ResolveIfMfgItemWithUom(searchNo, Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, "");
                    // Both a non-blank item number and access are required. The else branch shows
                    // a different message for each of these two failures.
                    if (!String.IsNullOrWhiteSpace(itemAndUomAndCanAccess.Item1) && itemAndUomAndCanAccess.Item3)
                    {
                        if ((await SearchActivity.SearchSaleItem(Utility.selectedCustomer.customerId, "0", 0, itemAndUomAndCanAccess.Item1, "", isOE, "")).Count() == 0)
                        {
                            progress.Off();
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_invalidItem, StringResources.prompt_ok);
                            return;
                        }

                        // Item information is fetched only when the number is not yet cached in
                        // WS.OEItems, so the cache gets no duplicate entries.
                        if(WS.OEItems.Where(x=>x.itemNo == itemAndUomAndCanAccess.Item1).Count() == 0)
                        {
                            var cusID = Utility.selectedCustomer.customerId;
                            var compName = WS.currentCompanyName;
                            var DBID = WS.currentDBID;
                            var itemlist = new List<string>();
                            itemlist.Add(itemAndUomAndCanAccess.Item1);

                            var inforlist = await WS.GetICItemNoInfoList(cusID, compName, DBID, itemlist);
                            foreach(var i in inforlist)
                            {
                                WS.OEItems.Add(i);
                            }
                        }

                        tempItem = await WS.GetOESaleItem(itemAndUomAndCanAccess.Item1, false, null, 1); 
                        bool getPriceAgain = false;
                        // For example, if the scanned code resolves to unit BOX while the sale
                        // item comes back with EA, the unit is replaced with BOX. LoadPrice then
                        // runs again so the price follows the scanned unit.
                        if (!tempItem.uom.Equals(itemAndUomAndCanAccess.Item2))
                        {
                            tempItem.uom = itemAndUomAndCanAccess.Item2;
                            getPriceAgain = true;
                        }

                        if(tempItem.location == null)
                        {
                            tempItem.location = Utility.defaultLocation;
                        }

                        if (getPriceAgain)
                        {
                            await tempItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, false);
                        }

                        if (!await CheckCanAddItem(tempItem, 1)){
                            return;
                        }

                    }
                    else
                    {
                        if (String.IsNullOrWhiteSpace(itemAndUomAndCanAccess.Item1))
                        {
                            progress.Off();
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_invalidItem, StringResources.prompt_ok);
                            return;
                        }
                        else
                        {
                            progress.Off();
                            await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_itemNotAccessable, itemAndUomAndCanAccess.Item1), StringResources.prompt_ok);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during resolution shows the parsed error message, and nothing is
                    // added.
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    progress.Off();
                    return;
                }
            }
            else
            {
                progress.Off();
                return;
            }
            await AddItem(tempItem);
            progress.Off();
        }
        
        private void entScan_TextChanged(object sender, TextChangedEventArgs e)
        {
            var old = e.OldTextValue;
            var @new = e.NewTextValue;
        }
        
        private async void ReceiptButton_Clicked(object sender, EventArgs e)
        {
            // Disabled while the receipt popup is pushed, so repeated taps cannot push it twice.
            ReceiptButton.IsEnabled = false;
            await PopupNavigation.Instance.PushAsync(new PosPrintSendPopup(), true);
            ReceiptButton.IsEnabled = true;
        }
        
        private async void btnHome_Clicked(object sender, EventArgs e)
        {
            // Ignored while pendingChecking is non-zero. Confirmation is asked only while the
            // order can still be posted.
            if (pendingChecking == 0)
            {
                var confirmLeave = true;
                if (PostButton.IsEnabled)
                {
                    confirmLeave =
                        await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_goHome, StringResources.prompt_confirm,
                            StringResources.prompt_cancel);
                }

                if (confirmLeave)
                    await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Adds the selected miscellaneous entry or the pending items to the order, recalculates
        /// tax and totals, and then moves any general comment onto the customer. An index of -1
        /// means the items are appended, while any other value is passed to AddItemToOrder as an
        /// existing line position.
        /// </summary>
        private async Task AddItem(SaleItem scannedItem = null)
        {
            try
            {
                leftToRightNoKitNoItem = string.Empty;
                // Matches only against the first entry of the list source, so index points at an
                // existing order line for that one item number or stays -1 (also for a null or
                // empty source).
                var canadd = Utility.saleItemCollection.Where(x => x.itemNo == (Item_Listview.ItemsSource as ObservableCollection<SelectItem<SaleItem>>)?.FirstOrDefault()?.AnItem.itemNo);
                int index = -1;
                if (canadd.Any())
                {
                    // The first matching order line gives the position used by every
                    // AddItemToOrder call below.
                    index = Utility.saleItemCollection.IndexOf(canadd.ToList().First());
                }

                // In this branch only the selected Misc_Listview entry is added, through AddMisc
                // with the same index. Then tax, totals and the order pane are refreshed.
                if (ItemMiscSwitch.Text == StringResources.lbl_item && !GridViewStack.IsVisible)
                {

                    if (Misc_Listview.SelectedItem != null)
                        AddMisc(index);

                    // The edit flag is raised only when a document type is loaded, that is, when
                    // currentDocType is not -1.
                    if (Sale.currentDocType != -1)
                        Sale.hasEdit = true;

                    await CalcDocTax(false);
                    UpdateOrderTotals();
                    SetAutoCalcTaxTapped();
                    RefreshOrderPane();

                    Misc_Listview.SelectedItem = null;
                }
                else
                {

                    var needAdditems = new List<SelectItem<SaleItem>>();

                    // A scan always yields exactly one line, with quantity 1 and the default
                    // location. When no unit is set, the item's puom is used.
                    if (scanProcessing)
                    {
                        var newAdd = new SelectItem<SaleItem>();

                        newAdd.AnItem = scannedItem;
                        newAdd.AnItem.POSInputQty = "1";
                        newAdd.AnItem.quantity = 1;
                        newAdd.AnItem.location = Utility.defaultLocation;

                        if (String.IsNullOrEmpty(newAdd.AnItem.uom))
                            newAdd.AnItem.uom = newAdd.AnItem.puom;

                        needAdditems.Add(newAdd);
                    }
                    else
                    {
                        // Nothing is added when list mode has no source, or when grid mode has no
                        // tiles.
                        if ((Item_Listview.ItemsSource == null && !GridViewStack.IsVisible) ||
                            (flexLayout.Children.Count == 0 && GridViewStack.IsVisible))
                        {
                            return;
                        }

                        if (GridViewStack.IsVisible == true)
                        {
                            if (flexLayout.Children.Count == 0)
                            {
                                return;
                            }

                            // Only visible tiles count, and each supplies the SaleItem it is bound
                            // to.
                            foreach (var child in flexLayout.Children.Where(m => m.IsVisible == true).ToList())
                            {
                                var newAdd = new SelectItem<SaleItem>();

                                newAdd.AnItem = (SaleItem)child.BindingContext;
                                needAdditems.Add(newAdd);

                            }

                            if (needAdditems.Count == 0)
                            {
                                return;
                            }

                        }
                        else
                        {
                            // List mode takes every entry in the source. Entries with a quantity
                            // of zero or less are skipped later.
                            needAdditems = (Item_Listview.ItemsSource as ObservableCollection<SelectItem<SaleItem>>).ToList();
                        }
                    }

                    try
                    {
                        progress.On();

                        var nodefindKitnoItemsList = new List<string>();

                        // Item numbers missing from WS.OEItems are collected and fetched in one
                        // call, not one call per item.
                        foreach (var item in needAdditems)
                        {
                            if (WS.OEItems.Where(x => x.itemNo == item.AnItem.itemNo).Count() == 0)
                            {
                                nodefindKitnoItemsList.Add(item.AnItem.itemNo);
                            }
                        }

                        if (nodefindKitnoItemsList.Count > 0)
                        {
                            var itemInfos = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, nodefindKitnoItemsList);
                            foreach (var info in itemInfos)
                            {
                                WS.OEItems.Add(info);
                            }
                        }

                        // The kitting items among them get their kits loaded, unless already in tempKittingItems.
                        var allowPendingItems = needAdditems.Where(x => x.AnItem.IsKittingItem).ToList(); ;
                        foreach (var pendingGetKit in allowPendingItems)
                        {
                            if (tempKittingItems.Where(m => m.ItemNo == pendingGetKit.AnItem.itemNo).Count() == 0)
                            {
                                var kittingItem =
                                    await WS.GetKittingItem(pendingGetKit.AnItem.itemNo, WS.currentDBID, WS.currentCompanyName);
                                // A kit without kit numbers is dropped from both needAdditems and
                                // WS.OEItems. A scan then stops entirely, while a list or grid add
                                // carries on with the remaining items. The finally block still
                                // runs in either case.
                                if (kittingItem.Kits == null)
                                {
                                    needAdditems.Remove(needAdditems.Where(x => x.AnItem.itemNo == pendingGetKit.AnItem.itemNo).First());
                                    WS.OEItems.Remove(WS.OEItems.Where(x=>x.itemNo == pendingGetKit.AnItem.itemNo).First());
                                    await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.prompt_NoKitNumber, pendingGetKit.AnItem.itemNo), StringResources.prompt_ok);
                                    if (scanProcessing)
                                        return;
                                    else
                                        continue;
                                }
                                else
                                    tempKittingItems.Add(kittingItem);
                            }
                        }

                        // Applies only when a new line is not forced and no existing line index
                        // was found. An item counts as a conflict when order lines exist for it
                        // (matching puom too, unless it is a kit) but none has the same unit.
                        // Example: the order holds ITEM1 in EA and ITEM1 is added in BOX, so
                        // "ITEM1 with UoM EA" is reported and nothing is added.
                        if (!newLineSwitch.IsToggled && index == -1)
                        {
                            List<string> pricUnChgItem = new List<string>();
                            List<string> pricUnChgUom = new List<string>();
                            if(Utility.saleItemCollection.Count > 0)
                            {
                                foreach(var tItem in needAdditems.ToList())
                                {
                                    List<SalesAnywhere.Model.Class.SaleItem> pItem = new List<SalesAnywhere.Model.Class.SaleItem>();
                                    if (!tItem.AnItem.IsKittingItem)
                                    {
                                        pItem = Utility.saleItemCollection.Where(s => s.itemNo == tItem.AnItem.itemNo && s.puom == tItem.AnItem.puom).ToList();
                                    }
                                    else
                                    {
                                        pItem = Utility.saleItemCollection.Where(s => s.itemNo == tItem.AnItem.itemNo).ToList();
                                    }

                                    if (pItem.Count() > 0)
                                    {
                                        var chkL = Utility.saleItemCollection.Where(x => x.itemNo == tItem.AnItem.itemNo && x.uom.Equals(tItem.AnItem.uom));
                                        if (chkL == null || chkL.Count() == 0)
                                        {
                                            pricUnChgItem.Add(pItem.First().itemNo);
                                            pricUnChgUom.Add(pItem.First().uom);
                                        }
                                    }
                                }
                            }

                            if (pricUnChgItem.Count() > 0)
                            {
                                string itms = "";
                                for(int i=0; i<pricUnChgItem.Count(); i++)
                                {
                                    itms = itms + pricUnChgItem[i] + " with UoM " + pricUnChgUom[i];
                                }
                                await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.prompt_warn_unit_price_changed_pos, itms), StringResources.prompt_ok);
                                return;
                            }
                        }

                        // Every item is converted through WS.UpdatePOSSaleItemtoRight into
                        // tempSaleItemList before any item is added. The list is replaced with a
                        // new one in the finally block.
                        foreach (var pendingItem in needAdditems.ToList())
                        {
                            PrepareTempItem(pendingItem);
                        }

                        foreach (var item in needAdditems.ToList())
                        {
                            try
                            {
                                // Only quantities above zero are added. If one item throws here,
                                // for example on quantity text that is not a number, that item is
                                // skipped and the rest are still processed.
                                if (Convert.ToDouble(item.AnItem.POSInputQty) > 0)
                                {
                                    var result = false;
                                    bool confirmAdd = true;

                                    // An item with no line price list needs confirmation, and
                                    // cancelling skips only that item.
                                    if (String.IsNullOrEmpty(item.AnItem.LinePriceList))
                                    {
                                        confirmAdd = await DisplayAlert(StringResources.prompt_warn, String.Format(StringResources.warn_itemNoPriceListAdded, item.AnItem.itemNo), StringResources.prompt_ok, StringResources.prompt_cancel);
                                    }

                                    if (confirmAdd)
                                    {
                                        if (index == -1)
                                            result = await AddItemToOrder(item.AnItem);
                                        else
                                            result = await AddItemToOrder(item.AnItem, index);

                                    }

                                    // After a successful add, the item's quantity, commit and
                                    // comment inputs are cleared so the same entry is not added
                                    // again.
                                    if (result)
                                    {
                                        item.AnItem.POSInputQty = "";
                                        item.AnItem.QuantityCommitStr = "";
                                        item.AnItem.comment = string.Empty;
                                    }
                                        
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                    catch (Exception ve)
                    {
                        await DisplayAlert(StringResources.prompt_error, ve.Message, StringResources.prompt_ok);
                    }
                    finally
                    {
                        // Runs whether the adds succeeded, failed or returned early, so the button
                        // states, tax and totals always match the current order.
                        RightCommitButton.IsVisible = IsRightCommitVisible();
                        AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
                        
                        if (AutoAssignLotSerialButton.IsVisible)
                            AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();

                        tempSaleItemList = new List<SaleItem>();
                        // The missing-kit list is reported only for list or grid adds, not for
                        // scans.
                        if (string.IsNullOrEmpty(leftToRightNoKitNoItem) == false && scanProcessing==false)
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.msg_newAddedItemNoDefKitNo + Environment.NewLine + leftToRightNoKitNoItem, StringResources.prompt_ok);
                        }
                        await CalcDocTax(false);
                        UpdateOrderTotals();
                        SetAutoCalcTaxTapped();
                        progress.Off();
                    }
                }
                
                // Runs after both branches: a non-empty general comment becomes the customer
                // comment, is copied into CommentEditor, and is then cleared.
                if (!String.IsNullOrEmpty(GeneralComment.Text))
                {
                    Utility.selectedCustomer.comment = GeneralComment.Text;
                    CommentEditor.Text = GeneralComment.Text;
                    GeneralComment.Text = "";
                }
                
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void PrepareTempItem(SelectItem<SaleItem> item)
        {
            tempSaleItemList.Add(WS.UpdatePOSSaleItemtoRight(item.AnItem));
        }
        
        private async void OKButton_Clicked(object sender, EventArgs e)
        {
            // While pendingChecking is non-zero, the OK press is only recorded in
            // passToEntryUnfocused and no items are added.
            if (pendingChecking != 0)
            {
                passToEntryUnfocused = true;
                return;
            }
            try
            {
                // Disabled for the whole add and re-enabled in finally, so a double tap cannot add
                // the items twice.
                OKButton.IsEnabled = false;
                await AddItemsFromList();
            }
            finally
            {
                OKButton.IsEnabled = true;
            }
        }
        
        private async Task AddItemsFromList()
        {
            try
            {
                bool confirmAdd = true;

                resetDocDiscount = false;

                // Warns when a document is loaded, the switch shows the miscellaneous label,
                // OENOCONST is off, and the document discount exceeds OEDOCDISTM. Example: a 10
                // percent discount with a threshold of 5 prompts the user, and cancelling skips
                // AddItem.
                if (Sale.currentDocType != -1
                    && ItemMiscSwitch.Text == StringResources.lbl_miscellaneousCharge
                    && !WS.OENOCONST
                    && Convert.ToDouble(Sale.docDiscPer) > WS.OEDOCDISTM)
                {
                    confirmAdd = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_Additemwillremovediscount, StringResources.prompt_ok, StringResources.prompt_cancel);
                    resetDocDiscount = confirmAdd;
                }

                if (confirmAdd)
                    await AddItem();

            }
            finally
            {
                RightQtyAndCommitQty = null;
                // Confirming the warning clears the discount to 0 and resets disAmtOver. Because
                // this is in finally, it happens even if AddItem throws.
                if (resetDocDiscount)
                {
                    Sale.docDiscPer = 0;//resets discount
                    Sale.disAmtOver = false;
                }
            }
        }
    }
}
