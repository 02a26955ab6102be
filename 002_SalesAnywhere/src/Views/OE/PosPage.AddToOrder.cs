/*
 * Adds catalogue and miscellaneous items to the current sale's line collection in
 * `Utility.saleItemCollection` and handles the taps that drive this from the point-of-sale page.
 * The add and subtract buttons and the multi-select button first make sure each chosen item's
 * details are in the `WS.OEItems` cache, fetching the missing ones from the web service. They then
 * either call `AddItemToOrder` or merge lines themselves. `AddItemToOrder` either merges the
 * quantity into a matching existing line or inserts a new line, then recomputes totals and redraws
 * the order pane. On documents where `Sale.currentDocType` is not -1, new lines are also recorded
 * in `Utility.addedItemCollection`, and `Sale.hasEdit` marks the order as changed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using SalesAnywhere.ViewModel;
using System.Threading.Tasks;
using SalesAnywhere.Object;
using SkiaSharp;
using SalesAnywhere.Control;
using FFImageLoading.Work;
using Xamarin.Essentials;
using MonkeyCache.FileStore;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Returns true when the order was changed, or when there was nothing to do because the
        /// input quantity was zero or less. Returns false on a posted order, on a quantity rejected
        /// by `IsAllowedQty`, or on an exception. `InsertBeforeIndex` of -1 means append, and any
        /// other value forces a new line at that position even when a matching line exists.
        /// </summary>
        private async Task<bool> AddItemToOrder(SaleItem item, int InsertBeforeIndex = -1)
        {
            // Lines are never changed once the order is past posting.
            if (IsAfterPost()) return false;
            // Chooses the price list used to match existing lines. The line's own list wins, and
            // the selected customer's list is the fallback.
            string tempItemPriceList = String.Empty;
            if (string.IsNullOrEmpty(item.LinePriceList))
            {
                tempItemPriceList = Utility.selectedCustomer.getPriceList();
            }
            else
            {
                tempItemPriceList = item.LinePriceList;
            }

            //try to find same item as the added item from the existing list
            if (item.uom != null)
            {
                // This first pass matches on the caller's item as given. Any exception is reported
                // and control falls through to the second pass below instead of returning.
                try
                {
                    // A line matches when the item number, location, unit of measure and price
                    // list are equal and its unit price was not edited by hand. Kitting items must
                    // also have the same kitting number, with null and empty counted as equal.
                    // `IndexOf` of a null `FirstOrDefault` result gives -1.
                    int index = -1;
                    if (!item.IsKittingItem)
                    {
                        index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo.Equals(item.itemNo) && !x.editUnitPrice
                        && x.location.Equals(item.location) && x.uom.Equals(item.uom) && x.LinePriceList.Equals(tempItemPriceList)).FirstOrDefault());
                    }
                    else
                    {
                        index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo.Equals(item.itemNo) && !x.editUnitPrice
                        && x.location.Equals(item.location) && x.uom.Equals(item.uom) && x.LinePriceList.Equals(tempItemPriceList) && (string.IsNullOrEmpty(x.KittingNo) ? string.Empty : x.KittingNo).Equals(string.IsNullOrEmpty(item.KittingNo) ? string.Empty : item.KittingNo)).FirstOrDefault());
                    }


                    // if no new line is specified AND the item exists in the original list, simply add quantity to original list
                    if (index >= 0 && !newLineSwitch.IsToggled && InsertBeforeIndex == -1)
                    {
                        // An empty commit quantity is validated as "0.0". For serial items the
                        // check is told so, and the two cases show different error texts.
                        if (Utility.IsAllowedQty(string.IsNullOrEmpty(item.QuantityCommitStr) ? "0.0" : item.QuantityCommitStr, item.hasSerial))
                        {
                            // Keeps a reference to the line object so its `lineDisAmtOver` flag
                            // can still be cleared after `RemoveAt` takes it out of the
                            // collection.
                            SaleItem existingLine = Utility.saleItemCollection[index];
                            Utility.saleItemCollection[index].quantity += item.quantity;
                            Utility.saleItemCollection[index].quantityCommit += string.IsNullOrEmpty(item.QuantityCommitStr) ? 0 : Convert.ToDouble(item.QuantityCommitStr);
                            // A comment is copied over only when the existing line has none, so an
                            // earlier comment is never overwritten.
                            if (string.IsNullOrEmpty(Utility.saleItemCollection[index].comment)) { Utility.saleItemCollection[index].comment = item.comment; }

                            //in case after plus the new quantity, the total quantity of that item become 0, remove that item from the list
                            if (Utility.saleItemCollection[index].quantity <= 0)
                            {
                                // A negative added quantity can bring the line to zero or below,
                                // in which case the whole line is dropped and the highlight is
                                // cleared.
                                Utility.saleItemCollection.RemoveAt(index);
                                HighlightAddedItem(null);
                            }
                            else
                            {

                                await Utility.saleItemCollection[index].LoadPrice(Utility.currentType, Utility.selectedCustomer, false); // price should remain as item.cs's unitPrice
                                // The discount amount is rebuilt from the new quantity and stored
                                // as text. For example, quantity 2, unit price 10, convert factor
                                // 1, ratio 1 and discount "5" give 2×10×1/1×5/100 = 1, stored as
                                // "1".
                                Utility.saleItemCollection[index].discountAmt = (Utility.saleItemCollection[index].quantity * Utility.saleItemCollection[index].unitPrice * Utility.saleItemCollection[index].convertFactor / Utility.saleItemCollection[index].puomConvertRatio * Convert.ToDouble(Utility.saleItemCollection[index].discount) / 100).ToString();

                            }
                            Sale.hasEdit = true;
                            UpdateOrderTotalsWithoutTax();
                            RefreshOrderPane();
                            existingLine.lineDisAmtOver = false;
                            Item_Listview.SelectedItem = null;
                        }
                        else
                        {
                            if (item.hasSerial)
                            {
                                await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotIntForSerialItem, StringResources.prompt_ok);
                            }
                            else
                            {
                                await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotInt, StringResources.prompt_ok);
                            }

                            return false;
                        }
                        // Returns here so the second pass below does not add the same quantity a
                        // second time.
                        return true; // the line was updated or removed, nothing more to add
                    }
                    else if (Convert.ToDouble(item.POSInputQty) <= 0)
                    {
                        Item_Listview.SelectedItem = null;
                        return true;
                    }
                }
                catch (Exception e)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                }
            }

            try
            {
                // Fetches the item's details only when the item number is not yet in the
                // `WS.OEItems` cache, and appends every returned record to it.
                if (WS.OEItems.Where(x => x.itemNo == item.itemNo).Count() == 0)
                {

                    var customerId = Utility.selectedCustomer.customerId;
                    var companyName = WS.currentCompanyName;
                    var dbId = WS.currentDBID;
                    List<string> itemNoList = new List<string>(); itemNoList.Add(item.itemNo);
                    foreach (var o in await WS.GetICItemNoInfoList(customerId, companyName, dbId, itemNoList))
                    {
                        WS.OEItems.Add(o);
                    }
                }
                // The new line is a copy of the first matching entry in `tempSaleItemList`. If no
                // entry matches, `First` throws, the catch below shows the error, and the method
                // returns false.
                SaleItem tempItem = new SaleItem(tempSaleItemList.Where(a => a.itemNo == item.itemNo).First());
                if (tempItem.IsKittingItem)
                {
                    // Takes the kitting default from the cached `WS.OEItems` record, so the cache
                    // fill above must come first.
                    tempItem.DefaultKittingNo = WS.OEItems.Where(x => x.itemNo == tempItem.itemNo).First().DefaultKittingNo;
                }
                if (string.IsNullOrEmpty(tempItem.LinePriceList))
                {
                    tempItem.LinePriceList = Utility.selectedCustomer.getPriceList();
                }
                // Picks a kitting number in this order: the only kit when there is no default and
                // exactly one kit exists, then the default when one is set. Otherwise it uses an
                // empty number and appends the item number, on its own line, to
                // `leftToRightNoKitNoItem`.
                if (tempItem.IsKittingItem && string.IsNullOrWhiteSpace(tempItem.DefaultKittingNo) && tempKittingItems.Where(a => a.ItemNo == tempItem.itemNo).First().Kits.Count() == 1)
                {
                    tempItem.KittingNo = tempKittingItems.Where(a => a.ItemNo == tempItem.itemNo).First().Kits.First().KittingNo;
                }
                else if (tempItem.IsKittingItem && !string.IsNullOrWhiteSpace(tempItem.DefaultKittingNo))
                {
                    tempItem.KittingNo = tempItem.DefaultKittingNo;
                }
                else if (tempItem.IsKittingItem)
                {
                    tempItem.KittingNo = String.Empty;
                    leftToRightNoKitNoItem += tempItem.itemNo + Environment.NewLine;
                }

                // Repeats the match using the prepared copy, whose price list and kitting number
                // may differ from the caller's item.
                int index = -1;
                if (!tempItem.IsKittingItem)
                {
                    index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo) && !x.editUnitPrice
                        && x.location.Equals(tempItem.location) && x.uom.Equals(tempItem.uom) && x.LinePriceList.Equals(tempItem.LinePriceList)).FirstOrDefault());
                }
                else
                {
                    index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo) && !x.editUnitPrice
                        && x.location.Equals(tempItem.location) && x.uom.Equals(tempItem.uom) && x.LinePriceList.Equals(tempItem.LinePriceList) && (string.IsNullOrEmpty(x.KittingNo) ? string.Empty : x.KittingNo).Equals(string.IsNullOrEmpty(tempItem.KittingNo) ? string.Empty : tempItem.KittingNo)).FirstOrDefault());
                }


                // if no new line is specified AND the item exists in the original list, simply add quantity to original list
                if (index >= 0 && !newLineSwitch.IsToggled && InsertBeforeIndex == -1)
                {
                    // Merge path: same rules as the first pass. Here the surviving line is also
                    // highlighted, and totals are refreshed after the branch ends.
                    if (Utility.IsAllowedQty(string.IsNullOrEmpty(item.QuantityCommitStr) ? "0.0" : item.QuantityCommitStr, item.hasSerial))
                    {
                        Utility.saleItemCollection[index].quantity += item.quantity;
                        Utility.saleItemCollection[index].quantityCommit += string.IsNullOrEmpty(item.QuantityCommitStr) ? 0 : Convert.ToDouble(item.QuantityCommitStr);
                        if (string.IsNullOrEmpty(Utility.saleItemCollection[index].comment)) { Utility.saleItemCollection[index].comment = item.comment; }

                        //in case after plus the new quantity, the total quantity of that item become 0, remove that item from the list
                        if (Utility.saleItemCollection[index].quantity <= 0)
                        {
                            Utility.saleItemCollection.RemoveAt(index);
                            HighlightAddedItem(null);
                        }
                        else
                        {
                            // The price is reloaded for any merged quantity that remains above 0.
                            if (Utility.saleItemCollection[index].quantity > 0)
                            {
                                await Utility.saleItemCollection[index].LoadPrice(Utility.currentType, Utility.selectedCustomer, false); // price should remain as item.cs's unitPrice
                                Utility.saleItemCollection[index].discountAmt = (Utility.saleItemCollection[index].quantity * Utility.saleItemCollection[index].unitPrice * Utility.saleItemCollection[index].convertFactor / Utility.saleItemCollection[index].puomConvertRatio * Convert.ToDouble(Utility.saleItemCollection[index].discount) / 100).ToString();
                            }

                            // Highlights the merged line so the user can see which row changed.
                            HighlightAddedItem(Utility.saleItemCollection[index]);
                        }
                        Sale.hasEdit = true;
                    }
                    else
                    {
                        if (item.hasSerial)
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotIntForSerialItem, StringResources.prompt_ok);
                        }
                        else
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotInt, StringResources.prompt_ok);
                        }

                        return false;
                    }
                }
                else
                {
                    // otherwise add item as a new line in the original list
                    tempItem.quantity = Convert.ToDouble(item.POSInputQty);
                    tempItem.quantityCommit = string.IsNullOrEmpty(item.QuantityCommitStr) ? 0 : Convert.ToDouble(item.QuantityCommitStr);
                    // The line is added only after the commit quantity passes validation. The
                    // quantity fields set just above stay on the copy either way.
                    if (Utility.IsAllowedQty(string.IsNullOrEmpty(item.QuantityCommitStr) ? "0.0" : item.QuantityCommitStr, item.hasSerial))
                    {
                        if (InsertBeforeIndex == -1)
                        {
                            Utility.saleItemCollection.Add(tempItem);
                        }
                        else
                        {
                            Utility.saleItemCollection.Insert(InsertBeforeIndex, tempItem);
                        }

                        //because saleDocItemCollection not changed, move saleItemCollection's record to addedItemCollection
                        if (Sale.currentDocType != -1)
                        {
                            // Lines are also recorded separately on an existing document. This is
                            // needed because `saleDocItemCollection` is left unchanged when lines
                            // are added.
                            tempItem.isNew = true;
                            Utility.addedItemCollection.Add(tempItem);
                        }

                        Sale.hasEdit = true;
                    }
                    else
                    {
                        if (item.hasSerial)
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotIntForSerialItem, StringResources.prompt_ok);
                        }
                        else
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotInt, StringResources.prompt_ok);
                        }

                        return false;
                    }
                }
                // Runs for both a successful merge and a new line, so totals and the pane reflect
                // the change before returning true.
                UpdateOrderTotalsWithoutTax();
                RefreshOrderPane();
                return true;
            }
            catch (Exception e)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                return false;
            }
        }

        /// <summary>
        /// Adds a copy of the item selected in `Misc_Listview` as a new line, without refreshing
        /// totals. The amount starts equal to the unit price and the convert factor is fixed at 1.
        /// </summary>
        private void AddMisc(int insertBeforeIndex)
        {
            SaleItem temp = new SaleItem((Misc_Listview.SelectedItem as SelectItem<SaleItem>).AnItem);
            temp.amount = temp.unitPrice;
            temp.convertFactor = 1;
            temp.isNew = true;

            // Numbers repeated miscellaneous lines of the same item by how many already exist. The
            // first gets 0 and a third copy gets 2.
            int indexInPos = Utility.saleItemCollection.Where(a => a.itemNo == temp.itemNo).ToList().Count();
            temp.indexForMiscPos = indexInPos;

            // -1 appends the line, and any other value inserts it before that index.
            if (insertBeforeIndex == -1)
            {
                Utility.saleItemCollection.Add(temp);
            }
            else
            {
                Utility.saleItemCollection.Insert(insertBeforeIndex, temp);
            }
        }

        /// <summary>
        /// The tapped `Grid` carries the catalogue entry as its binding context. `IsSelected` stays
        /// true while the item is fetched and added.
        /// </summary>
        private async void btnAddItem_Clicked(object sender, EventArgs e)
        {
            Grid it = (Grid)sender;
            SelectItem<SaleItem> selectedItem = (SelectItem<SaleItem>)it.BindingContext;
            selectedItem.IsSelected = true;
            // Filling the cache here means the same check inside `AddItemToOrder` finds the item
            // and skips a second request.
            if (WS.OEItems.Where(x => x.itemNo == selectedItem.AnItem.itemNo).Count() == 0)
            {
                var customerId = Utility.selectedCustomer.customerId;
                var companyName = WS.currentCompanyName;
                var dbId = WS.currentDBID;
                List<string> itemNoList = new List<string>();
                itemNoList.Add(selectedItem.AnItem.itemNo);
                foreach (var o in await WS.GetICItemNoInfoList(customerId, companyName, dbId, itemNoList))
                {
                    WS.OEItems.Add(o);
                }
            }
            await AddItemToOrder(selectedItem.AnItem);
            selectedItem.IsSelected = false;
        }

        /// <summary>
        /// Has the same body as the add handler. Any difference in effect comes from the quantity
        /// values carried by the bound item itself.
        /// </summary>
        private async void btnSubtractItem_Clicked(object sender, EventArgs e)
        {
            Grid it = (Grid)sender;
            SelectItem<SaleItem> selectedItem = (SelectItem<SaleItem>)it.BindingContext;
            selectedItem.IsSelected = true;
            if (WS.OEItems.Where(x => x.itemNo == selectedItem.AnItem.itemNo).Count() == 0)
            {
                var customerId = Utility.selectedCustomer.customerId;
                var companyName = WS.currentCompanyName;
                var dbId = WS.currentDBID;
                List<string> itemNoList = new List<string>();
                itemNoList.Add(selectedItem.AnItem.itemNo);
                foreach (var o in await WS.GetICItemNoInfoList(customerId, companyName, dbId, itemNoList))
                {
                    WS.OEItems.Add(o);
                }
            }
            await AddItemToOrder(selectedItem.AnItem);
            selectedItem.IsSelected = false;
        }


        /// <summary>
        /// Adds every item picked in the multi-select list, then leaves the page. The progress
        /// indicator is switched off on every exit path, including the empty-selection warning and
        /// the error handler.
        /// </summary>
        private async void MutiSelected_Button_Clicked(object sender, EventArgs e)
        {
            progress.On();
            if (tempSelectList == null || tempSelectList.Count == 0)
            {
                progress.Off();
                await DisplayAlert(StringResources.prompt_warn, StringResources.err_noItemSelected, StringResources.prompt_ok); return;
            }
            // Collects only the uncached item numbers so they can be fetched in one request.
            var itemNoList = new List<string>();
            foreach (var tempItem in tempSelectList)
            {
                if (WS.OEItems.Where(x => x.itemNo == tempItem.itemNo).Count() == 0)
                {
                    itemNoList.Add(tempItem.itemNo);
                }
            }

            try
            {
                if (itemNoList.Count > 0)
                {
                    var customerId = Utility.selectedCustomer.customerId;
                    var companyName = WS.currentCompanyName;
                    var dbId = WS.currentDBID;
                    foreach (var o in await WS.GetICItemNoInfoList(customerId, companyName, dbId, itemNoList))
                    {
                        WS.OEItems.Add(o);
                    }
                }

                // This loops over the cached OEItems that are in the selection. Each item adds one
                // unit or a new line.
                foreach (var bb in WS.OEItems.Where(x => tempSelectList.Any(s => s.itemNo == x.itemNo)))
                {
                    var dbItem = await WS.GetOESaleItem(bb.itemNo, false, null, 1);
                    SaleItem tempItem = dbItem;
                    // Matching here uses only item number, location and unit of measure. Unlike
                    // `AddItemToOrder`, it ignores price list, edited prices and kitting numbers.
                    int index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo)
                        && x.location.Equals(tempItem.location) && x.uom.Equals(tempItem.uom)).FirstOrDefault());


                    int ind = searchItemList.IndexOf(searchItemList.Where(x => x.AnItem.itemNo.Equals(tempItem.itemNo)).FirstOrDefault());
                    if (index >= 0)
                    {
                        Utility.saleItemCollection[index].quantity += 1;
                        // Reloads the price after the quantity changes, since pricing may depend
                        // on quantity.
                        await Utility.saleItemCollection[index].LoadPrice(Utility.currentType, Utility.selectedCustomer, false);
                        if (Sale.currentDocType != -1)
                        { Sale.hasEdit = true; }
                    }
                    else
                    {
                        Utility.saleItemCollection.Add(tempItem);
                        // Loads stock information only for lines that are newly added.
                        await Utility.AddStockInfo(tempItem.itemNo);
                        if (Sale.currentDocType != -1)
                        {
                            tempItem.isNew = true;
                            Utility.addedItemCollection.Add(tempItem);
                            Sale.hasEdit = true;
                        }
                    }
                }


                // For quotes, a shallow stack of fewer than 4 pages pushes a new customer item
                // page, and a deeper stack pops back. This page is then removed from the stack in
                // both cases.
                if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
                {
                    if (Navigation.NavigationStack.Count < 4)
                    {
                        await Navigation.PushAsync(new CustomerItem(false, false, false, false));
                    }
                    else
                    {
                        await Navigation.PopAsync();
                    }
                    progress.Off();
                    Navigation.RemovePage(this);
                }
                else
                {
                    // For other sale types the page simply pops back to the order.
                    await Navigation.PopAsync();
                    progress.Off();
                }

            }
            catch (Exception ex) { progress.Off(); await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok); }
        }


        /// <summary>
        /// Switches the image view to the tapped item group. It clears any order-line selection
        /// that is still in the collection.
        /// </summary>
        private async void OnItemGroupGridClicked(object sender, EventArgs e)
        {
            if (Utility.saleItemCollection.Where(a => a == DocSelectedItem).Any()) { SaleItemList_phone.SelectedItem = null; DocSelectedItem = null; }
            TapGestureRecognizer tapEvent = ((StackLayout)sender).GestureRecognizers.FirstOrDefault() as TapGestureRecognizer;
            // Detaches the tap handler while the search is awaited so repeated taps on the same
            // group do not start overlapping searches. It is reattached at the end.
            tapEvent.Tapped -= OnItemGroupGridClicked;
            var data = ((StackLayout)sender).BindingContext;
            if (data is SelectItemGroup<SaleItemGroup> vi)
            {
                if (vi.ItemGroup != null)
                {
                    // Searches only when the group actually changes. Tapping the current group
                    // again skips reloading but still resets the location info.
                    if (searchItemGroup == null || searchItemGroup.Id != vi.ItemGroup.Id)
                    {
                        searchItemGroup = vi.ItemGroup;
                        // Marks the image view as not fully loaded before searching with empty
                        // terms in the new group.
                        AllItemsLoadedforImageView = false;
                        await SearchInImageView("", "", false);
                    }

                    resetLoctaionInfo();
                }
            }
            tapEvent.Tapped += OnItemGroupGridClicked;
        }

    }
}
