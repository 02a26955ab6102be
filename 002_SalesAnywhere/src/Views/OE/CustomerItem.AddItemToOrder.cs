/*
 * Adds a sale line to the current order or merges it into a matching line, and checks stock for an
 * item and quantity. AddItemToOrder looks for an existing line with the same item, location, unit,
 * price list and, for kitting items, kit number, and folds the quantity into it. Otherwise it
 * copies the cached template from tempSaleItemList and appends it or inserts it at a position.
 * Both methods read and fill the shared caches tempKittingItems and WS.OEItems from the web
 * service on demand. CheckCanAddItem validates a quantity against stock in the item's location and
 * shows its own alerts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        /// <summary>
        /// Re-add an item back to order for update.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task<bool> AddItemToOrder(SaleItem item, int InsertBeforeIndex = -1)
        {
            // The list's selection handler is detached while lines are added, removed or replaced,
            // and the finally block reattaches it, so it is restored on every exit, including
            // early returns and caught exceptions.
            this.SaleItemList_phone.ItemSelected -= this.SaleItemList_ItemSelected;
            
            String tempItemPriceList = String.Empty;

            // The line's own price list wins; a null or empty one falls back to the selected
            // customer's list, so the match below compares against the list the new line would
            // actually get.
            if (item.LinePriceList == null || item.LinePriceList == String.Empty)
            {
                tempItemPriceList = Utility.selectedCustomer.getPriceList();
            }
            else
            {
                tempItemPriceList = item.LinePriceList;
            }

            try
            {
                // The first merge attempt runs only when the incoming item already has a unit;
                // without one, control goes straight to building a line from the template.
                if (item.uom != null)
                {
                    int index = -1;
                    // The match key is item number, location, unit and price list, and lines with
                    // a hand-edited unit price are never merged into. If nothing matches,
                    // FirstOrDefault gives null and IndexOf yields -1.
                    if (!item.IsKittingItem)
                    {
                        index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection
                          .Where(x => x.itemNo.Equals(item.itemNo) && !x.editUnitPrice && x.location.Equals(item.location)
                          && x.uom.Equals(item.uom) && x.LinePriceList.Equals(tempItemPriceList)).FirstOrDefault());
                    }
                    else
                    {
                        // Kitting items also have to share the kit number, with null and empty
                        // treated as the same value, so two kits of one item stay on separate
                        // lines.
                        index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection
                          .Where(x => x.itemNo.Equals(item.itemNo) && !x.editUnitPrice && x.location.Equals(item.location)
                          && x.uom.Equals(item.uom) && x.LinePriceList.Equals(tempItemPriceList) &&
                          (string.IsNullOrEmpty(x.KittingNo) ? string.Empty : x.KittingNo).Equals(string.IsNullOrEmpty(item.KittingNo) ? string.Empty : item.KittingNo)).FirstOrDefault());
                    }

                    // A merge happens only when a matching line exists, the new-line switch is off
                    // and no insert position was requested; any of these forces the later path
                    // instead.
                    if (index >= 0 && !NewLineSwitch.IsToggled && InsertBeforeIndex == -1)
                    {
                        // The committed quantity is validated as text, with an empty value checked
                        // as "0.0"; serial items get a separate message when it fails.
                        if (Utility.IsAllowedQty(string.IsNullOrEmpty(item.QuantityCommitStr) ? "0.0" : item.QuantityCommitStr, item.hasSerial))
                        {
                            // Held by reference so the flag reset after the refresh still reaches
                            // this line object even if it was removed from the collection.
                            SaleItem mergedLine = Utility.saleItemCollection[index];
                            // The incoming quantity is added rather than assigned, so a negative
                            // quantity reduces the existing line.
                            Utility.saleItemCollection[index].quantity += item.quantity;
                            Utility.saleItemCollection[index].quantityCommit += (string.IsNullOrEmpty(item.QuantityCommitStr) ? 0.0 : Convert.ToDouble(item.QuantityCommitStr));

                            // An existing comment is kept; the incoming comment is used only when
                            // the line has none.
                            if (string.IsNullOrEmpty(Utility.saleItemCollection[index].comment))
                            {
                                Utility.saleItemCollection[index].comment = item.comment;
                            }

                            // A line whose quantity drops to zero or below is removed instead of
                            // being repriced.
                            if (Utility.saleItemCollection[index].quantity <= 0)
                            {
                                Utility.saleItemCollection.RemoveAt(index);
                            }
                            else
                            {
                                // The price is reloaded for the new total quantity before the
                                // discount amount is recomputed from it.
                                await Utility.saleItemCollection[index].LoadPrice(Utility.currentType, Utility.selectedCustomer, false);

                                // The discount amount is quantity times unit price times
                                // convertFactor divided by puomConvertRatio times the percent over
                                // 100. For example 4 × 10 × 1 / 1 × 5 / 100 = 2, stored as "2".
                                Utility.saleItemCollection[index].discountAmt = (Utility.saleItemCollection[index].quantity
                                    * Utility.saleItemCollection[index].unitPrice * Utility.saleItemCollection[index].convertFactor
                                    / Utility.saleItemCollection[index].puomConvertRatio * Convert.ToDouble(Utility.saleItemCollection[index].discount) / 100).ToString();
                            }

                            // After a merge the page refresh runs here and the method returns
                            // early, so the shared refresh at the end is not repeated.
                            Sale.hasEdit = true;
                            picker.IsEnabled = Model.Functional.PickerController.CheckEnabled(isEdit, isPaymentOnly, isViewOnly);
                            SetDocDetailFeildsVisbleAndEnable();
                            await CalcDocTax(false);
                            UpdateOrderTotals();
                            refreshsummary();
                            // Reset after totals are recalculated. The merged line is held by
                            // reference, so a removal above leaves other lines untouched.
                            mergedLine.lineDisAmtOver = false;

                        }
                        else
                        {
                            // On a quantity that is not allowed, nothing is changed and false is
                            // returned after the alert.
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

                        return true;
                    }
                    else if (Convert.ToDouble(item.POSInputQty) <= 0)
                    {
                        // With no matching line to reduce, a zero or negative input quantity adds
                        // nothing and still counts as success.
                        return true;
                    }
                }

                // Item info is fetched from the web service only when it is not yet cached, since
                // the kitting default below reads it with First.
                if (WS.OEItems.Where(x => x.itemNo == item.itemNo).Count() == 0)
                {
                    foreach (OEItemInfo info in await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, new List<string> { item.itemNo }))
                    {
                        WS.OEItems.Add(info);
                    }
                }

                // A fresh line is copied from the template cached for this item number; if there
                // is no template, First throws and the catch below reports it.
                SaleItem tempItem = new SaleItem(tempSaleItemList.Where(a => a.itemNo == item.itemNo).First());

                if (tempItem.IsKittingItem)
                {
                    // The default kit number comes from the cached item info loaded above.
                    tempItem.DefaultKittingNo = WS.OEItems.Where(x => x.itemNo == tempItem.itemNo).First().DefaultKittingNo;
                }

                if (String.IsNullOrEmpty(tempItem.LinePriceList))
                {
                    tempItem.LinePriceList = Utility.selectedCustomer.getPriceList();
                }

                // The kit is chosen in this order: the only kit when the item has no default and
                // exactly one kit, then the default kit, otherwise an empty kit number. This
                // mirrors the choice made in CheckCanAddItem.
                if (tempItem.IsKittingItem && string.IsNullOrWhiteSpace(tempItem.DefaultKittingNo) && tempKittingItems.Where(a => a.ItemNo == tempItem.itemNo).First().Kits.Count == 1)
                {
                    tempItem.KittingNo = tempKittingItems.Where(a => a.ItemNo == tempItem.itemNo).First().Kits.First().KittingNo;
                }
                else if (tempItem.IsKittingItem && !string.IsNullOrWhiteSpace(tempItem.DefaultKittingNo))
                {
                    tempItem.KittingNo = tempItem.DefaultKittingNo;
                }
                else if (tempItem.IsKittingItem)
                {
                    tempItem.KittingNo = string.Empty;
                }

                // The second lookup uses the template's own location, unit and price list, which
                // may differ from the incoming item's, so a line can still match here after the
                // first lookup found none.
                int index2 = -1;
                if (!tempItem.IsKittingItem)
                {
                    index2 = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection
                   .Where(x => x.itemNo.Equals(tempItem.itemNo) && !x.editUnitPrice && x.location.Equals(tempItem.location)
                   && x.uom.Equals(tempItem.uom) && x.LinePriceList.Equals(tempItem.LinePriceList)).FirstOrDefault());
                }
                else
                {
                    index2 = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection
                   .Where(x => x.itemNo.Equals(tempItem.itemNo) && !x.editUnitPrice && x.location.Equals(tempItem.location)
                   && x.uom.Equals(tempItem.uom) && x.LinePriceList.Equals(tempItem.LinePriceList) && 
                   (string.IsNullOrEmpty(x.KittingNo) ? string.Empty : x.KittingNo).Equals(string.IsNullOrEmpty(tempItem.KittingNo) ? string.Empty : tempItem.KittingNo)).FirstOrDefault());
                }

                // Same merge conditions as above, but this branch does not refresh the page
                // itself; it falls through to the shared refresh at the end.
                if (index2 >= 0 && !NewLineSwitch.IsToggled && InsertBeforeIndex == -1)
                {
                    if(Utility.IsAllowedQty(string.IsNullOrEmpty(item.QuantityCommitStr) ? "0.0" : item.QuantityCommitStr, item.hasSerial))
                    {
                        // The quantity is added, and lines at zero or below are removed, with the
                        // same rules as the first merge.
                        Utility.saleItemCollection[index2].quantity += item.quantity;
                        Utility.saleItemCollection[index2].quantityCommit += (string.IsNullOrEmpty(item.QuantityCommitStr) ? 0.0 : Convert.ToDouble(item.QuantityCommitStr));

                        if (string.IsNullOrEmpty(Utility.saleItemCollection[index2].comment))
                        {
                            Utility.saleItemCollection[index2].comment = item.comment;
                        }

                        if (Utility.saleItemCollection[index2].quantity <= 0)
                        {
                            Utility.saleItemCollection.RemoveAt(index2);
                        }
                        else
                        {
                            await Utility.saleItemCollection[index2].LoadPrice(Utility.currentType, Utility.selectedCustomer, false);

                            // The discount amount uses the same formula as in the first merge.
                            Utility.saleItemCollection[index2].discountAmt = (Utility.saleItemCollection[index2].quantity
                                * Utility.saleItemCollection[index2].unitPrice * Utility.saleItemCollection[index2].convertFactor
                                / Utility.saleItemCollection[index2].puomConvertRatio * Convert.ToDouble(Utility.saleItemCollection[index2].discount) / 100).ToString();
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
                    // A new line takes its quantity from POSInputQty, not from item.quantity as
                    // the merges do.
                    tempItem.quantity = Convert.ToDouble(item.POSInputQty);
                    tempItem.quantityCommit = (string.IsNullOrEmpty(item.QuantityCommitStr) ? 0.0 : Convert.ToDouble(item.QuantityCommitStr));

                    // The committed quantity is checked after it is assigned to tempItem but
                    // before the line is added, so a rejected line never reaches the collection.
                    if(Utility.IsAllowedQty(string.IsNullOrEmpty(item.QuantityCommitStr) ? "0.0" : item.QuantityCommitStr, item.hasSerial))
                    {
                        // -1 appends at the end; any other value inserts before that position,
                        // which must be a valid index or Insert throws and the catch reports it.
                        if (InsertBeforeIndex == -1)
                        {
                            Utility.saleItemCollection.Add(tempItem);
                        }
                        else
                        {
                            Utility.saleItemCollection.Insert(InsertBeforeIndex, tempItem);
                        }

                        // For a document that already exists (doc type not -1), the line is
                        // flagged as new and also tracked in addedItemCollection.
                        if (Sale.currentDocType != -1)
                        {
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

                // This shared refresh updates picker enablement, field visibility and document
                // tax, then totals and the summary once the tax recalculation has finished.
                picker.IsEnabled = Model.Functional.PickerController.CheckEnabled(isEdit, isPaymentOnly, isViewOnly);
                SetDocDetailFeildsVisbleAndEnable();
                await CalcDocTax(false);
                UpdateOrderTotals();
                refreshsummary();

                return true;
            }
            catch (Exception e)
            {
                // Any exception, including a missing template or cache entry, is shown as an alert
                // and the method returns false; the finally block still reattaches the handler.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                return false;
            }
            finally
            {
                this.SaleItemList_phone.ItemSelected += this.SaleItemList_ItemSelected;
            }
        }

        /// <summary>
        /// Check whether it had enough stock to add an item.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="qty"></param>
        /// <returns></returns>
        async private Task<bool> CheckCanAddItem(SaleItem item, double qty)
        {
            // The quantity format is checked first; a rejected quantity returns false after the
            // alert without touching stock or the progress indicator.
            if (Utility.IsAllowedQty(qty.ToString(), item.hasSerial))
            {
                try {
                    // Stock is checked only when the posting will move goods. That means a new
                    // document (doc type -1) going to shipment or invoice, or an existing one
                    // going to ship or ship-invoice while not in edit mode. Any other case returns
                    // true at once.
                    if ((Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT ||
                          Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE)) ||
                         (Sale.currentDocType != -1 && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP ||
                          Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !Sale.isEdit))
                    {

                        // Whether the item may go negative is asked of the web service once per
                        // item and then cached on it through AllowNegativeExists.
                        if (!item.AllowNegativeExists)
                        {
                            item.AllowNegative = await WS.CheckAllowNegative(item.itemNo, WS.currentCompanyName);
                            item.AllowNegativeExists = true;
                        }

                        if (!item.IsKittingItem)
                        {
                            // The requested quantity is converted to stock units with the rate of
                            // the line's unit; for example 2 of a unit with rate 12 needs 24.
                            // First throws if the unit is not in the item's list, and the catch
                            // reports it.
                            decimal result = (decimal)(item.oeuomListConv.Where(e => e.unit == item.uom)
                                .First().convertRate * qty);

                            Tuple<bool, decimal> resultTuple = await HasEnoughInLocation(item.itemNo, item.location, result);

                            // A shortfall blocks the item when negative stock is not allowed;
                            // otherwise the user can confirm with OK or stop with Cancel.
                            if (!resultTuple.Item1)
                            {
                                if (!item.AllowNegative)
                                {
                                    await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_notEnoughStock, item.itemNo,
                                        qtyInLocation.ToString(), item.oeuomListConv.Where(e => e.unit == currUOM).First().unit), StringResources.prompt_ok);

                                    progress.Off();

                                    return false;
                                }
                                else
                                {
                                    if (!await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_itemQtyBelowZero, item.itemNo),
                                        StringResources.prompt_ok, StringResources.prompt_cancel))
                                    {
                                        progress.Off();
                                        return false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The item's kit definitions are loaded once and cached in
                            // tempKittingItems; an item that comes back without kits is rejected
                            // before anything is cached.
                            if(this.tempKittingItems.Where(a => a.ItemNo == item.itemNo).Count() == 0)
                            {
                                KittingItem ki = await WS.GetKittingItem(item.itemNo, WS.currentDBID, WS.currentCompanyName);

                                if(ki.Kits == null)
                                {
                                    await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.prompt_NoKitNumber, item.itemNo), StringResources.prompt_ok);
                                    progress.Off();
                                    return false;
                                }

                                this.tempKittingItems.Add(ki);
                            }

                            // A kit number is chosen only when the item has none, using the
                            // single-kit, then default-kit rule; with several kits and no default
                            // it stays empty and the component check below is skipped.
                            if (string.IsNullOrEmpty(item.KittingNo))
                            {
                                if (item.IsKittingItem && string.IsNullOrWhiteSpace(item.DefaultKittingNo) && this.tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.Count == 1)
                                {
                                    item.KittingNo = this.tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.First().KittingNo;
                                }
                                else if (item.IsKittingItem && !string.IsNullOrWhiteSpace(item.DefaultKittingNo))
                                {
                                    item.KittingNo = item.DefaultKittingNo;
                                }
                            }

                            //Check Kit Component if it's enough in stock.
                            if (!string.IsNullOrEmpty(item.KittingNo))
                            {
                                // The components of the chosen kit are read from the cache; the
                                // kit number must exist among the item's kits or First throws.
                                List<KitComponent> components = this.tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.Where(a => a.KittingNo == item.KittingNo).First().Component.ToList();
                                List<string> ComponentItemAllowNegative = new List<string>();

                                // Component item info that is not yet cached is gathered first, so
                                // all missing components are fetched in one web service call.
                                foreach (KitComponent component in components)
                                {
                                    if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                                    {
                                        ComponentItemAllowNegative.Add(component.ItemNo);
                                    }
                                }

                                if(ComponentItemAllowNegative.Count > 0)
                                {
                                    List<OEItemInfo> componentOEItems = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, ComponentItemAllowNegative);
                                    foreach (OEItemInfo componentOEItem in componentOEItems)
                                    {
                                        WS.OEItems.Add(componentOEItem);
                                    }
                                }

                                List<Tuple<String, decimal>> componentNotEnoughStock = new List<Tuple<string, decimal>>();

                                // Components that may go negative are skipped; only the others are
                                // checked against stock in the parent item's location.
                                foreach (KitComponent component in components)
                                {
                                    bool AllowedNegative = WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().allowNegative;

                                    if (!AllowedNegative)
                                    {
                                        // The required stock is the kit quantity times the
                                        // component quantity per kit times the rate of the
                                        // component's unit; for example 3 kits × 2 per kit × rate
                                        // 1 needs 6.
                                        decimal result = (Convert.ToDecimal(qty) * Convert.ToDecimal(component.Qty) * (decimal)WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(e => e.unit == component.UoM).First().convertRate);

                                        Tuple<bool, decimal> resultTuple = await HasEnoughInLocation(component.ItemNo, item.location, result);

                                        if (!resultTuple.Item1)
                                        {
                                            // Each short component is kept with the second value
                                            // returned by HasEnoughInLocation, which the message
                                            // below shows next to the component.
                                            componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, resultTuple.Item2));
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }

                                // All shortfalls are reported together in one message, one line
                                // per component, rather than stopping at the first.
                                if (componentNotEnoughStock.Count > 0)
                                {
                                    String msg = String.Format(StringResources.msg_componentNotEnoughStock, item.itemNo);

                                    foreach(Tuple<String,decimal> componentFail in componentNotEnoughStock)
                                    {
                                        msg += Environment.NewLine + String.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.Where(x => x.itemNo == componentFail.Item1).First().uomListConv.Where(e => e.unit == currUOM).First().unit, componentFail.Item1);
                                    }

                                    // The parent item's own negative-stock setting decides whether
                                    // the whole shortfall is an error or a warning that the user
                                    // can accept.
                                    if(!item.AllowNegative)
                                    {
                                        await DisplayAlert(StringResources.prompt_error, msg, StringResources.prompt_ok);

                                        progress.Off();

                                        return false;
                                    }
                                    else
                                    {
                                        msg += Environment.NewLine + StringResources.msg_itemsStockWillBeNegative;

                                        if (!await DisplayAlert(StringResources.prompt_warn, msg, StringResources.prompt_ok, StringResources.prompt_cancel))
                                        {
                                            progress.Off();
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // When no stock check applies, the progress indicator is turned off and
                        // the item is accepted.
                        progress.Off();
                        return true;
                    }
                }
                catch(Exception e)
                {
                    // After an exception is shown, the method returns false.
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                    progress.Off();
                    return false;
                }
            }
            else
            {
                // A serial item gets a different message from a non-serial one when its quantity
                // is rejected.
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

            // Reached when every applicable check passed or the user accepted a negative-stock
            // warning.
            return true;
        }
    }
}
