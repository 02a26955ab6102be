/*
 * Searches items for the point-of-sale page, shows stock figures for the chosen search result, and
 * opens the lot/serial page when an order line is double-tapped. The search button and the
 * Completed events of the item number and description boxes run searchLeftItem. It locks the
 * controls and then sends the search to SearchInImageView, RefreshSearchListview or
 * RefreshSearchMiscListview, depending on the visible view and the switch text. The SearchingItem
 * flag is shared with RefreshSearchListview, which returns without searching while it is set. A
 * selected search result goes to GetStockInfo, which fills the all-location and default-location
 * quantities, and resetLoctaionInfo zeroes them again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Essentials;
using SalesAnywhere.ViewModel;

using static SalesAnywhere.Model.Functional.Utility;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : Object.CustContentPage
    {
        private async void DoubleTapOnOrderItem(object sender, EventArgs e)
        {
            // The tapped line's SaleItem comes from the binding context of the StackLayout that
            // raised the event.
            SaleItem item = (sender as StackLayout).BindingContext as SaleItem;

            // If the document's selected item is still in the sale collection, the phone list
            // selection and DocSelectedItem are both cleared.
            foreach(SaleItem si in Utility.saleItemCollection)
            {

                if (si == DocSelectedItem) {
                    SaleItemList_phone.SelectedItem = null;
                    DocSelectedItem = null;
                }
                    
            }



            // Lines of type "1" open only when CanEdit allows it.
            if (item.itemType == "1" && !CanEdit())
                return;


            if (item == null || isPaymentOnly || isViewOnly)
                return;

            if (Sale.invInfo != null)
            {
                // Because && binds tighter than ||, this returns for every line when the document
                // type is 2, and for lines not of type "2" when the type is the invoice inquiry
                // stage.
                if (Sale.currentDocType == Utility.INQ_STAGE_INVOICE && item.itemType != "2" ||
                    Sale.currentDocType == 2)
                    return;
            }

            if (item.isCompleted)//no edit item for posted orders
                return;

            // The index comes from the phone list's source but is used on
            // Utility.saleItemCollection, so both must hold the same items in the same order.
            var index = (SaleItemList_phone.ItemsSource as ObservableCollection<SaleItem>).IndexOf(item);

            Utility.temp_selectedItemIndex = index;
            if (Utility.saleItemCollection[index].serialNo.Count > 0)
            {
                // Serial numbers are sorted ascending, and lots are sorted by lot below, before
                // the copy is made, so the copy holds the sorted lists.
                Utility.saleItemCollection[index].serialNo = Utility.saleItemCollection[index].serialNo.OrderBy(o => o).ToList();
            }
            if (Utility.saleItemCollection[index].lotNo.Count > 0)
            {
                Utility.saleItemCollection[index].lotNo = Utility.saleItemCollection[index].lotNo.OrderBy(o => o.lot).ToList();
            }
            Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[index]);



            // OnHold can only become true in one of the three document states below, and only for
            // lot- or serial-tracked items.
            bool OnHold = false;
            bool enableAdjustSO = (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER && Sale.currentDocType == -1);
            bool enableAdjustPO = Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER;
            bool enableAdjustINQ = Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit;
            if (enableAdjustSO || enableAdjustPO || enableAdjustINQ)
            {
                if (Utility.temp_selectedItem.hasLot || Utility.temp_selectedItem.hasSerial)
                {
                    // The customer is over the limit only if a credit limit is set and the balance
                    // strictly exceeds it. For example, a balance of 500 against a limit of 500 is
                    // not over the limit.
                    bool overLimit = (Utility.selectedCustomer.hasSetCreditLimit && Utility.selectedCustomer.amtOfBalance > Utility.selectedCustomer.amtOfCreditLimit);
                    bool customerOnHold = Utility.selectedCustomer.onHold;
                    bool invoiceOnHold = false;
                    if (Sale.invoice != null) {
                        invoiceOnHold = Sale.invoice.onHold;
                    }

                    if (overLimit || customerOnHold || invoiceOnHold)
                    {
                        OnHold = true;
                    }
                }

            }

            // PushAsync completes once the page is shown, not when it closes, so the selection and
            // location reset below run straight away.
            await Navigation.PushAsync(new Lot_Serial_TabbedPage(isEdit, OnHold));

            SaleItemList_phone.SelectedItem = null;



            resetLoctaionInfo();
        }

        /// <summary>
        /// Loads a page of search results for list view. A true loadNextPage keeps the current
        /// results and reuses the last search terms together with lastItemKey. A scan value, when
        /// given, is searched as the item number.
        /// </summary>
        private async Task RefreshSearchListview(bool loadNextPage = false, String scaninput="")
        {
            // Callers must clear SearchingItem before calling, or the search is skipped.
            if (this.SearchingItem)
                return;
            try
            {
                this.SearchingItem = true;
                // Yields briefly so the UI can update before the search call.
                await Task.Delay(5);
                if (!loadNextPage)
                {
                    // The list is detached while the results are rebuilt and is rebound at the
                    // end.
                    Item_Listview.ItemsSource = null;

                    salePageDisplayItem.Clear();
                    // A scanned value takes the place of the typed item number, and the
                    // description box is still used.
                    searchItemID = string.IsNullOrEmpty(scaninput) ? ItemNo.Text ?? "" : scaninput;
                    searchItemDesc = ItemDes.Text ?? "";
                    lastItemKey = 0;
                }
                // The next page of the item search starts after the items already listed.
                foreach (SaleItem item in await SearchActivity.SearchSaleItem(Utility.selectedCustomer.customerId, lastItemKey.ToString(), 0, searchItemID, searchItemDesc, isOE))
                    salePageDisplayItem.Add(new SelectItem<SaleItem> { AnItem = item });
                // The offset equals the number of items listed. For example, a first page of 20
                // items makes the next call pass "20".
                lastItemKey = salePageDisplayItem.Count;
                Item_Listview.ItemsSource = salePageDisplayItem;
            }
            catch (Exception e) { }

        }


        private void Change_Display_Button_Clicked(object sender, EventArgs e)
        {
        }

        private async void Search_Button_Clicked(object sender, EventArgs e)
        {
            await searchLeftItem();
        }



        /// <summary>
        /// A scan starts only when no search is running (the button is disabled during
        /// searchLeftItem). The flag makes the next search use scanneddata.
        /// </summary>
        private void CameraSerchClicked(object sender, EventArgs e)
        {
            if (SearchButton.IsEnabled)
            {
                scanner.IsAccelOn = true;
                scanner.Scan();
                scanItemtoSearch = true;
            }

        }

        private async Task searchLeftItem()
        {

            try
            {
                // The Completed handlers are detached so pressing return mid-search cannot start a
                // second search. The finally block reattaches them.
                ItemNo.Completed -= Search_Button_Clicked;
                ItemDes.Completed -= Search_Button_Clicked;
                SearchingItem = true;
                await Task.Delay(5);

                SearchButton.IsEnabled = false;
                btn_clearSearch.IsEnabled = false;

                if (GridViewStack.IsVisible)
                {
                    // The image view path clears the group filter and the all-loaded flag so the
                    // search starts fresh.
                    AllItemsLoadedforImageView = false;
                    GridViewItemGroup.SelectedItem = null;
                    searchItemGroup = null;
                    if (scanItemtoSearch == true && !string.IsNullOrEmpty(scanneddata))
                   {  await SearchInImageView(scanneddata, "", true, false);}
                    else
                    {
                        searchItemID = ItemNo?.Text ?? "";
                        searchItemDesc = ItemDes?.Text ?? "";
                        await SearchInImageView(searchItemID, searchItemDesc, true, false);
                   
                    }
                    
                }
                else
                {
                    SearchCount++;

                    // Cached stock info is cleared so GetStockInfo fetches current figures for the
                    // new results.
                    StockInfoDict.Clear();

                    if (ItemMiscSwitch.Text == StringResources.lbl_miscellaneousCharge)
                    {
                        needRenew = true;
                        // The flag is cleared here because RefreshSearchListview returns
                        // immediately while it is set.
                        SearchingItem = false;
                        if (scanItemtoSearch == true && !string.IsNullOrEmpty(scanneddata))
                        { 
                            await RefreshSearchListview(false, scanneddata); 
                        }
                        else
                        {
                            await RefreshSearchListview(false);
                        }
                    }
                    else
                    {
                        // The miscellaneous path resets its paging position and collection before
                        // reloading.
                        lastMiscItem = 0;
                        searchMiscellaneousItemList = new ObservableCollection<SelectItem<SaleItem>>();

                        await RefreshSearchMiscListview();
                    }
                }
            }
            finally
            {
                // The finally block runs even when a search throws, so the controls and handlers
                // are always restored.
                SearchButton.IsEnabled = true;
                btn_clearSearch.IsEnabled = true;
                
                SearchingItem = false;
                ItemNo.Completed += Search_Button_Clicked;
                ItemDes.Completed += Search_Button_Clicked;
            }
        }

        private async void Cancel_Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void changeView_Clicked(object sender, EventArgs e)
        {
            if (Item_ListviewStack.IsVisible)
            {
                Item_ListviewStack.IsVisible = false;
            }
            else
            {
                Item_ListviewStack.IsVisible = true;
            }
        }

        private async void ScreenRotated(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Sets all ten quantity labels to zero, with two decimals when fractional quantities are
        /// allowed, and forgets the item whose stock was shown.
        /// </summary>
        public void resetLoctaionInfo()
        {
            if (WS.ICALLOWFRACQTY)
            {
                CurrentQoH.Text = GetFormatedNumber_fromString("0", 2);
                CurrentQtyAvailable.Text = GetFormatedNumber_fromString("0", 2);
                CurrentQtySalesOrder.Text = GetFormatedNumber_fromString("0", 2);
                CurrentQtyPurchaseOrder.Text = GetFormatedNumber_fromString("0", 2);
                CurrentQtyCommitted.Text = GetFormatedNumber_fromString("0", 2);

                AllQoH.Text = GetFormatedNumber_fromString("0", 2);
                AllQtyAvailable.Text = GetFormatedNumber_fromString("0", 2);
                AllQtySalesOrder.Text = GetFormatedNumber_fromString("0", 2);
                AllQtyPurchaseOrder.Text = GetFormatedNumber_fromString("0", 2);
                AllQtyCommitted.Text = GetFormatedNumber_fromString("0", 2);
            }
            else
            {
                CurrentQoH.Text = "0";
                CurrentQtyAvailable.Text = "0";
                CurrentQtySalesOrder.Text = "0";
                CurrentQtyPurchaseOrder.Text = "0";
                CurrentQtyCommitted.Text = "0";

                AllQoH.Text = "0";
                AllQtyAvailable.Text = "0";
                AllQtySalesOrder.Text = "0";
                AllQtyPurchaseOrder.Text = "0";
                AllQtyCommitted.Text = "0";
            }

            LocationInfoItemNo.Text = " ";
            LocationItem = null;
        }

        private async void Item_ListView_Selected(object sender, EventArgs e)
        {

            // Removing before adding keeps exactly one subscription no matter how often this runs,
            // because removing an unattached handler does nothing.
            SaleItemList_phone.ItemSelected -= SaleItemList_phone_ItemSelected;
            SaleItemList_phone.ItemSelected += SaleItemList_phone_ItemSelected;


            // A cleared selection empties the stock panel instead of looking up stock.
            if (Item_Listview.SelectedItem == null)
            {
                resetLoctaionInfo();
                return;
            }

            SelectItem<SaleItem> s = Item_Listview.SelectedItem as SelectItem<SaleItem>;

            await GetStockInfo(s.AnItem);
        }


        private async Task GetStockInfo(SaleItem saleItem)
        {
            StockInfoGridLoading.IsVisible = true;
            // A failed fetch is ignored, and the labels are then filled from whatever
            // Utility.GetStockInfo holds for the item.
            try
            {
                await Utility.AddStockInfo(saleItem.itemNo);
            }
            catch (Exception)
            {
            }
            StockInfoGridLoading.IsVisible = false;
            var locationInfo = Utility.GetStockInfo(saleItem.itemNo);

            if (WS.ICALLOWFRACQTY)
            {

                // Totals add each location's quantity as a double. For example, 3.5 and 2 give
                // 5.5, which is formatted with two decimals here and none in the else branch.
                AllQoH.Text = GetFormatedNumber_fromString(locationInfo.Sum(a => Convert.ToDouble(a.quantity_on_hand)).ToString(), 2);
                AllQtyAvailable.Text = GetFormatedNumber_fromString(locationInfo.Sum(a => Convert.ToDouble(a.available_quantity)).ToString(), 2);
                AllQtySalesOrder.Text = GetFormatedNumber_fromString(locationInfo.Sum(a => Convert.ToDouble(a.quantity_on_so)).ToString(), 2);
                AllQtyPurchaseOrder.Text = GetFormatedNumber_fromString(locationInfo.Sum(a => Convert.ToDouble(a.quantity_on_order)).ToString(), 2);
                AllQtyCommitted.Text = GetFormatedNumber_fromString(locationInfo.Sum(a => Convert.ToDouble(a.quantity_commit)).ToString(), 2);


            }
            else
            {
                AllQoH.Text = GetFormatedNumber_fromString(locationInfo.Sum(a => Convert.ToDouble(a.quantity_on_hand)).ToString(),0);
                AllQtyAvailable.Text = GetFormatedNumber_fromString(locationInfo.Sum(a => Convert.ToDouble(a.available_quantity)).ToString(), 0);
                AllQtySalesOrder.Text = GetFormatedNumber_fromString(locationInfo.Sum(a => Convert.ToDouble(a.quantity_on_so)).ToString(), 0);
                AllQtyPurchaseOrder.Text = GetFormatedNumber_fromString(locationInfo.Sum(a => Convert.ToDouble(a.quantity_on_order)).ToString(), 0);
                AllQtyCommitted.Text = GetFormatedNumber_fromString(locationInfo.Sum(a => Convert.ToDouble(a.quantity_commit)).ToString(), 0);

            }

            // First throws if no location, once trimmed, equals Utility.defaultLocation.
            var defaulLocationInfo = locationInfo.Where(a => a.location.Trim() == Utility.defaultLocation).First();

            // The default-location figures use the record's preformatted strings, not the decimal
            // setting above.
            CurrentQoH.Text = defaulLocationInfo.quantity_on_handFMT;
            CurrentQtyAvailable.Text = defaulLocationInfo.available_quantityFMT;
            CurrentQtySalesOrder.Text = defaulLocationInfo.quantity_on_soFMT;
            CurrentQtyPurchaseOrder.Text = defaulLocationInfo.quantity_on_orderFMT;
            CurrentQtyCommitted.Text = defaulLocationInfo.quantity_commitFMT;

            // The current entry's text is selected in full so the next keystroke replaces it.
            if (currentEntry != null && currentEntry.Text != null)
            {
                currentEntry.CursorPosition = 0;
                currentEntry.SelectionLength = currentEntry.Text.Length;
            } 


            // Records which item the stock panel now describes.
            LocationInfoItemNo.Text = saleItem.itemNo;
            LocationItem = saleItem;
        }



    }

}
