/*
 * Turns a scanned code or the items picked from the list into new order lines. When a scan
 * completes, entScan_Completed detaches itself, sets scanProcessing and passes the parsed scan to
 * ProcessScannedItem. ProcessScannedItem resolves the code to an item number, unit and access
 * flag, then builds a SaleItem and hands it to AddItem. AddItem uses the scanned item while
 * scanProcessing is true and the selected list rows otherwise. It fills the WS.OEItems and
 * tempKittingItems caches, blocks lines whose unit price clashes with existing order lines, and
 * adds each line through AddItemToOrder. It then refreshes the buttons, tax and totals.
 */
using SalesAnywhere.Model;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : Object.CustContentPage
    {
        async void entScan_Completed(object sender, EventArgs e)
        {
            try
            {
                // Detaching the handler first means Completed events raised while this scan is
                // still processing do not start a second, overlapping run.
                entScan.Completed -= entScan_Completed;
                entScanOverlay.IsVisible = true;
                if (entScan.Text != null)
                {
                    await Task.Delay(30);
                    // The flag tells AddItem to use the scanned item rather than the list
                    // selection; it is cleared only after processing returns normally.
                    scanProcessing = true;
                    ScannedData scannedData = new ScannedData(entScan.Text);
                    entScan.Unfocus();
                    // ProcessScannedItem shows its own error alerts and returns normally, so the
                    // text is cleared whether or not an item was added.
                    await ProcessScannedItem(scannedData.Data);
                    entScan.Text = string.Empty;
                    scanProcessing = false;
                }
            }
            finally
            {
                // The finally block reattaches the handler and hides the overlay on every path,
                // including null text and thrown exceptions.
                entScan.Completed += entScan_Completed;
                entScanOverlay.IsVisible = false;
                await VEHelper.SetFocus(entScan); //resets focus.               
            }
        }

       
        /// <summary>
        /// Each failure path shows an alert or returns silently without calling AddItem, and the
        /// catch turns any exception into an alert. Only a fully checked item reaches AddItem at
        /// the end.
        /// </summary>
        async Task ProcessScannedItem(string searchNo)
        {
            progress.On();
            SaleItem tempItem = new SaleItem();
			try
			{
				if (!string.IsNullOrEmpty(searchNo))
				{
					// Item1 is used below as the item number, Item2 as the unit of measure, and
					// Item3 decides whether the customer may order the item.
					Tuple<string, string, bool> itemAndUomAndCanAccess = await WS.ResolveIfMfgItemWithUom(searchNo, Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, "");
					// Both a non-blank item number and a true access flag are needed; the else
					// branch tells these two failures apart.
					if (!string.IsNullOrWhiteSpace(itemAndUomAndCanAccess.Item1) && itemAndUomAndCanAccess.Item3)
					{
						// The item is searched by its number for the selected customer, and an
						// empty result is reported as an invalid item.
						var items = await SearchActivity.SearchSaleItem(Utility.selectedCustomer.customerId, "0", (int)Utility.SEARCH_BY.ITEM_NO, itemAndUomAndCanAccess.Item1, "", isOE);
						int availableItemsCount = items.Count();
						if (availableItemsCount == 0)
						{
							progress.Off();
							await this.DisplayAlert(StringResources.prompt_error, StringResources.err_invalidItem, StringResources.prompt_ok);
							return;
						}
						// Item info is fetched only when the cache lacks this item number, and the
						// cache list is created on first use.
						if (WS.OEItems == null || WS.OEItems.Where(x => x.itemNo == itemAndUomAndCanAccess.Item1).Count() == 0)
						{
							if (WS.OEItems == null)
								WS.OEItems = new List<OEItemInfo> { };
							foreach (OEItemInfo item in await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, new List<string> { itemAndUomAndCanAccess.Item1 }))
							{
								WS.OEItems.Add(item);
							}
						}

						tempItem = await WS.GetOESaleItem(itemAndUomAndCanAccess.Item1, false);
						bool itemPriceUpdated = false;
						// The unit from the scan wins over the item's own unit. For example, a
						// code resolved to BOX on an item stored as EA switches the line to BOX
						// and triggers the price reload below.
						if (!tempItem.uom.Equals(itemAndUomAndCanAccess.Item2))
						{
							tempItem.uom = itemAndUomAndCanAccess.Item2;
							itemPriceUpdated = true;
						}

						if (tempItem.location == null)
						{
							tempItem.location = Utility.defaultLocation;
						}

						if (itemPriceUpdated)//uom changed so price might change:
						{
							await tempItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, false);
						}

						// CheckCanAddItem is asked about a quantity of 1, the same quantity
						// AddItem gives a scanned line.
						if (!await CheckCanAddItem(tempItem, 1))
						{
							return;
						}
					}
					else
					{
						// A blank item number means the code resolved to nothing; otherwise the
						// item exists but the access flag was false.
						if (string.IsNullOrWhiteSpace(itemAndUomAndCanAccess.Item1))
						{
							progress.Off();
							await this.DisplayAlert(StringResources.prompt_error, StringResources.err_invalidItem, StringResources.prompt_ok);
							return;
						}

						progress.Off();
						await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_itemNotAccessable, itemAndUomAndCanAccess.Item1), StringResources.prompt_ok);
						return;
					}
				}
				else
				{
					// An empty scan value ends processing silently, with no alert.
					progress.Off();
					return;
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
				progress.Off();
				return;
			}

            // This is reached only when the item passed every check above.
            await AddItem(tempItem);
            progress.Off();
        }

        private void entScan_TextChanged(object sender, TextChangedEventArgs e)
        {
            var oldValue = e.OldTextValue;
            var newValue = e.NewTextValue;
        }

        async Task AddItem(SaleItem scannedItem = null)
        {
            // An index of -1 is passed to AddItemToOrder as the position for a new line, and the
            // price-merge check below runs only at -1.
            int index = -1;

            List<SelectItem<SaleItem>> needAdditems = new List<SelectItem<SaleItem>>();
            if (scanProcessing) //means that it was scanned the item
            {
                // A scanned line always starts at quantity 1 at the default location; this
                // overrides any location set while the scan was processed.
                SelectItem<SaleItem> scannedSelectItem = new SelectItem<SaleItem>() { AnItem = scannedItem };
                scannedSelectItem.AnItem.POSInputQty = "1";
                scannedSelectItem.AnItem.quantity = 1;
                scannedSelectItem.AnItem.location = Utility.defaultLocation;
                // An item without a unit falls back to its puom value.
                if (string.IsNullOrEmpty(scannedSelectItem.AnItem.uom))
                {
                    scannedSelectItem.AnItem.uom = scannedSelectItem.AnItem.puom;
                }
                needAdditems.Add(scannedSelectItem);
            }
            else //needs to check it on the tablet/phone lists.
            {
                // Nothing is added unless both lists are bound, although the selection is read
                // from the phone list only.
                if (SaleItemList_tablet.ItemsSource == null || SaleItemList_phone.ItemsSource == null)
                    return;

                //If it was selected from the list
                needAdditems = ((ObservableCollection<SelectItem<SaleItem>>)SaleItemList_phone.ItemsSource).Where(x => x.IsSelected == true).ToList();
            }

            try
            {
                // The inner catch reports errors as alerts; the outer finally refreshes the screen
                // even after the early returns below.
                try
                {
                    progress.On();
                    List<string> inventItemsToGetInfo = new List<string>();
                    foreach (SelectItem<SaleItem> item in needAdditems)
                    {
                        // Item numbers missing from the cache are collected so a single
                        // GetICItemNoInfoList call fetches them all.
                        if (WS.OEItems.Where(x => x.itemNo == item.AnItem.itemNo).Count() == 0)
                        {
                            inventItemsToGetInfo.Add(item.AnItem.itemNo);
                        }
                    }
                    if (inventItemsToGetInfo.Count > 0)
                    {
                        foreach (OEItemInfo itemInfo in await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, inventItemsToGetInfo))
                        {
                            WS.OEItems.Add(itemInfo);
                        }
                    }
                    // The kit items among those to add, scanned or selected, get their kit details.
                    List<SelectItem<SaleItem>> pendingGetKitting = needAdditems.Where(x => x.AnItem.IsKittingItem).ToList();
                    foreach (SelectItem<SaleItem> pendingGetKit in pendingGetKitting)
                    {
                        // Kits already in tempKittingItems are not fetched again.
                        if (tempKittingItems.Where(x => x.ItemNo == pendingGetKit.AnItem.itemNo).Count() == 0)
                        {
                            KittingItem kit = await WS.GetKittingItem(pendingGetKit.AnItem.itemNo, WS.currentDBID, WS.currentCompanyName);
                            // A kit without kit lines is dropped from the item cache and reported.
                            // A scan stops there, while a list selection goes on to the next kit.
                            if (kit.Kits == null)
                            {
                                WS.OEItems.Remove(WS.OEItems.Where(x => x.itemNo == pendingGetKit.AnItem.itemNo).First());
                                await this.DisplayAlert(StringResources.prompt_error, String.Format(StringResources.prompt_NoKitNumber, pendingGetKit.AnItem.itemNo), StringResources.prompt_ok);
                                if (scanProcessing) return;
                                else continue;
                            }
                            tempKittingItems.Add(kit);
                        }
                    }
                    // When NewLineSwitch is on, each item goes straight to its own line with no
                    // price check.
                    if (!NewLineSwitch.IsToggled && index == -1)
                    {
                        List<string> unMergeableItems = new List<string>();
                        List<string> unMergeableItemsUnits = new List<string>();
                        // An empty order has no lines to clash with, so the check is skipped.
                        if (Utility.saleItemCollection.Count > 0)
                        {
                            foreach (var item in needAdditems.ToList())
                            {
                                List<SaleItem> updatedButUnMergeableItem = new List<SaleItem>();
                                if (!item.AnItem.IsKittingItem)
                                {
                                    // A plain item or a kit is compared against the order lines
                                    // of the same item. Any price difference means the lines
                                    // cannot be merged.
                                    updatedButUnMergeableItem = Utility.saleItemCollection.Where(x => x.itemNo == item.AnItem.itemNo && x.unitPrice != item.AnItem.unitPrice).ToList();
                                }
                                else
                                {
                                    updatedButUnMergeableItem = Utility.saleItemCollection.Where(x => x.itemNo == item.AnItem.itemNo && x.unitPrice != item.AnItem.unitPrice).ToList();
                                } 
                                // A clash exists when some order line for the same item has a
                                // different unit price.
                                if (updatedButUnMergeableItem.Count() > 0)
                                {
                                    // A price difference is ignored when one of those lines already
                                    // has the new item's comment.
                                    var previousSaleItem = updatedButUnMergeableItem.Where(x => x.comment == item.AnItem.comment).ToList();
                                    if (previousSaleItem == null || previousSaleItem.Count() == 0)
                                    {
                                        // Only the first clashing line's item number and unit are
                                        // reported. For example, item A on the order in EA at
                                        // 10.00 with a new price of 12.00 and a different comment
                                        // yields "A with UoM EA".
                                        unMergeableItems.Add(updatedButUnMergeableItem.First().itemNo);
                                        unMergeableItemsUnits.Add(updatedButUnMergeableItem.First().uom);
                                    }
                                }
                            }

                            if (unMergeableItems.Count() > 0)
                            {
                                string tempStr = "";
                                for (int i = 0; i < unMergeableItems.Count(); i++)
                                {
                                    tempStr = tempStr + unMergeableItems[i] + " with UoM " + unMergeableItemsUnits[i];
                                }
                                await this.DisplayAlert(StringResources.prompt_error, string.Format(StringResources.prompt_warn_unit_price_changed_pos, tempStr), StringResources.prompt_ok);

                                // One clash cancels the whole batch, so no items are added; the
                                // finally block still refreshes the screen.
                                return;
                            }
                        }
                    }


                    // All items are converted into tempSaleItemList before any is added, and the
                    // finally block resets that list afterwards.
                    foreach (SelectItem<SaleItem> item in needAdditems.ToList())
                    {
                        PrepareTempItem(item);
                    }
                    
                    foreach (SelectItem<SaleItem> item in needAdditems.ToList())
                    {
                        try
                        {
                            // The quantity comes from the POSInputQty text. Non-positive values
                            // are skipped, and text that cannot be parsed throws into the empty
                            // catch, which skips only that item.
                            if (System.Convert.ToDouble(item.AnItem.POSInputQty) > 0)
                            {
                                bool ItemAdded = false;
                                bool ItemPriceListCheck = true;

                                // An item with no line price list needs the user's confirmation;
                                // choosing cancel leaves it unadded.
                                if (String.IsNullOrEmpty(item.AnItem.LinePriceList))
                                {
                                    ItemPriceListCheck = await this.DisplayAlert(StringResources.prompt_warn, String.Format(StringResources.warn_itemNoPriceListAdded, item.AnItem.itemNo), StringResources.prompt_ok, StringResources.prompt_cancel);
                                }
                                if (ItemPriceListCheck)
                                {
                                    if (index == -1)
                                    {
                                        ItemAdded = await AddItemToOrder(item.AnItem, -1);
                                    }
                                    else
                                    {
                                        ItemAdded = await AddItemToOrder(item.AnItem, index);
                                    }
                                }
                                // Clearing the entered quantity and comment means a later add from
                                // the same selection skips this row, since empty text does not
                                // parse to a positive number.
                                if (ItemAdded)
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
                catch (Exception ex)
                {
                    await this.DisplayAlert(StringResources.prompt_error, ex.Message, StringResources.prompt_ok);
                }
			}
			finally
			{
                // Commit is enabled only for a new order, an order being edited, or a quotation
                // moving to the order stage. The order must also hold at least one line and
                // WS.OEORDCOM must be true.
                RightCommitButton.IsEnabled = ((Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER) ||
                                               (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit == true) ||
                                               (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER)) &&
                                               Utility.saleItemCollection != null &&
                                               Utility.saleItemCollection.Count >= 1 && WS.OEORDCOM;

                AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();

                if (AutoAssignLotSerialButton.IsVisible)
                {
                    // When shown, the auto-assign button is enabled only while some lot or serial
                    // numbers are still unassigned.
                    AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                }

                tempSaleItemList = new List<SaleItem>();
 				// Tax is recalculated before the totals are refreshed, since UpdateOrderTotals
 				// runs after it.
 				await CalcDocTax(false);
				UpdateOrderTotals();
				SetAutoCalcTaxTapped();
                progress.Off();
			}
        }

        /// <summary>
        /// Converts the item with WS.UpdatePOSSaleItemtoRight and queues the result in
        /// tempSaleItemList.
        /// </summary>
        void PrepareTempItem(SelectItem<SaleItem> item)
        {
            tempSaleItemList.Add(WS.UpdatePOSSaleItemtoRight(item.AnItem, false));
        }
    }
}
