/*
 * Decides whether a sale line may be added to the POS document, and which commit and lot/serial
 * controls the page shows. CheckCanAddItem validates the quantity format and then, only for stages
 * that ship or invoice, compares the needed base-unit quantity against location stock, either for
 * the item itself or for each component of a kitting item. Along the way it caches negative-stock
 * flags on the item, kit definitions in tempKittingItems and component item data in WS.OEItems.
 * HasEnoughCommitQtyInLocation is a stricter stock check that also subtracts quantity already
 * committed to sales orders, and it stores the location's available quantity in the shared
 * qtyInLocation field. The remaining methods derive button state from the current document type,
 * the next posting stage, edit mode, posted state and company options.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using ZXing.Mobile;
using System;
using System.Linq;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Args;
using Plugin.DeviceSensors;
using FFImageLoading.Work;
using System.IO;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Returns whether the location can supply quantity on top of what sales orders already
        /// commit there, paired with the location's available quantity. Example: available 10,
        /// requested 4, committed 7 gives 10 &lt; 11, so the result is (false, 10); with no commit
        /// record the committed part is 0, so the result is (true, 10).
        /// </summary>
        public async Task<Tuple<bool, decimal>> HasEnoughCommitQtyInLocation(string itemNo, string location, decimal quantity)
        {
            try
            {
                var ItemStockList = Utility.GetStockInfo(itemNo);
                // When no stock rows are cached for the item, they are loaded once through
                // AddStockInfo and read again, so the location lookup below has rows to search.
                if (ItemStockList.Count == 0)
                {
                    await Utility.AddStockInfo(itemNo);
                    ItemStockList = Utility.GetStockInfo(itemNo);
                }
                // Stored locations are trimmed before comparing, but the location argument is
                // compared as given and case-sensitively.
                var target = from x in ItemStockList
                             where x.location.Trim().Equals(location)
                             select x;
                StockInfo stockInfo = target.FirstOrDefault();
                // available_quantity is held as a string; the parsed value is also kept in the
                // qtyInLocation field, which CheckCanAddItem reads for its shortage message.
                qtyInLocation = Decimal.Parse(stockInfo.available_quantity);


                // 获取有SO commit的location信息
                if (RightQtyAndCommitQty == null)
                    RightQtyAndCommitQty = await GetRightQtyAndCommitQty();
                // 判断当前location下是否够qty, 需要减去该location下已有的commit qty
                if (qtyInLocation < (quantity + (decimal)((RightQtyAndCommitQty.Where(x => x.itemNo == itemNo && x.location == location).ToList().Count == 0) ? 0d : RightQtyAndCommitQty.Where(x => x.itemNo == itemNo && x.location == location).First().quantityCommit)))
                    return Tuple.Create(false, qtyInLocation);
                return Tuple.Create(true, qtyInLocation);
            }
            catch
            {
                // Nothing is handled here; the exception goes to the caller with its original
                // stack.
                throw;
            }
        }

        /// <summary>
        /// Returns true when the item at qty may be added. The quantity must first pass
        /// IsAllowedQty, which is given the serial flag. Stock is then checked only when the next
        /// posting ships or invoices: a new sale heading to shipment or invoice, or an existing
        /// document being shipped (with or without invoice) outside edit mode. Each false path
        /// shows an alert, and the user can override a shortage only when the item allows negative
        /// stock.
        /// </summary>
        private async Task<bool> CheckCanAddItem(SaleItem item, double qty)
        {
            if (Utility.IsAllowedQty(qty.ToString(), item.hasSerial))
            {
                try
                {
                    if ((Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT || Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE))
                        || (Sale.currentDocType != -1 && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !Sale.isEdit))
                    {
                        // The negative-stock flag is fetched from the web service once per item
                        // object; AllowNegativeExists marks it as cached, so repeated adds skip
                        // the call.
                        if (!item.AllowNegativeExists)
                        {
                            item.AllowNegative = await WS.CheckAllowNegative(item.itemNo, WS.currentCompanyName);
                            item.AllowNegativeExists = true;
                        }

                        if (!item.IsKittingItem)
                        {
                            // Converts qty from the line's unit of measure to the base unit using
                            // the matching conversion rate; for example, 2 units of a rate-12 pack
                            // give 24. The line's uom must appear in oeuomListConv.
                            decimal realQty = (decimal)(item.oeuomListConv.Where(x => x.unit == item.uom).First().convertRate * qty);

                            // 检查当前location的库存是否足够
                            if (!(await HasEnoughInLocation(item.itemNo, item.location, realQty)).Item1)
                            {
                                // A shortage is final when the item disallows negative stock;
                                // otherwise the user may confirm going below zero with OK, while
                                // Cancel rejects the add.
                                if (!item.AllowNegative)
                                {
                                    await DisplayAlert(
                                        StringResources.prompt_error,
                                        string.Format(
                                            StringResources.err_notEnoughStock,
                                            item.itemNo,
                                            qtyInLocation.ToString(),
                                            item.oeuomListConv.Where(u => u.unit == item.uom).First().unit), StringResources.prompt_ok);
                                    progress.Off();
                                    return false;
                                }
                                else
                                {
                                    if (!await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_itemQtyBelowZero, item.itemNo), StringResources.prompt_ok, StringResources.prompt_cancel))
                                    {
                                        progress.Off();
                                        return false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Kit definitions are fetched once per item number and kept in
                            // tempKittingItems; an item with no kits is rejected before anything
                            // is cached.
                            if (tempKittingItems.Where(x => x.ItemNo == item.itemNo).Count() == 0)
                            {
                                var ki = await WS.GetKittingItem(item.itemNo, WS.currentDBID, WS.currentCompanyName);
                                if (ki.Kits == null)
                                {
                                    await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.prompt_NoKitNumber, item.itemNo), StringResources.prompt_ok);
                                    progress.Off();
                                    return false;
                                }
                                tempKittingItems.Add(ki);
                            }
                            // When no kit is chosen, the default kit number wins; without a
                            // default, the only kit is picked automatically if exactly one exists.
                            // With several kits and no default, KittingNo stays empty and the
                            // component check below is skipped.
                            if (string.IsNullOrEmpty(item.KittingNo))
                            {
                                if (item.IsKittingItem && string.IsNullOrWhiteSpace(item.DefaultKittingNo) && tempKittingItems.Where(x => x.ItemNo == item.itemNo).First().Kits.Count == 1)
                                    item.KittingNo = tempKittingItems.Where(x => x.ItemNo == item.itemNo).First().Kits.First().KittingNo;
                                else if (item.IsKittingItem && !string.IsNullOrWhiteSpace(item.DefaultKittingNo))
                                {
                                    item.KittingNo = item.DefaultKittingNo;
                                }
                            }
                            if (!string.IsNullOrEmpty(item.KittingNo))
                            {
                                // 当前kitting物料的所有组件
                                var components = tempKittingItems.Where(x => x.ItemNo == item.itemNo).First().Kits.Where(y => y.KittingNo == item.KittingNo).First().Component.ToList();

                                // Components missing from WS.OEItems are gathered so their item
                                // data, including unit conversions, can be fetched in one request
                                // and appended to the shared list before the lookups below need
                                // them.
                                List<string> componentNoHaveUomConvList = new List<string>();
                                foreach (KitComponent component in components)
                                {
                                    if (WS.OEItems.Where(y => y.itemNo == component.ItemNo).Count() == 0)
                                        componentNoHaveUomConvList.Add(component.ItemNo);
                                }
                                if (componentNoHaveUomConvList.Count > 0)
                                {
                                    var OEItemsList = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, componentNoHaveUomConvList);
                                    foreach (var oeItem in OEItemsList)
                                    {
                                        WS.OEItems.Add(oeItem);
                                    }
                                }
                                // 判断此sale的物料放到这里location后，该location下组件是否够用
                                List<Tuple<string, decimal>> componentNotEnoughStock = new List<Tuple<string, decimal>>();
                                foreach (var component in components)
                                {
                                    // Components that allow negative stock are not checked. Each
                                    // of the others needs qty times its per-kit quantity,
                                    // converted from its own unit to base units; for example, qty
                                    // 3, component Qty 2 and a UoM rate of 6 give 36.
                                    if (!WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().allowNegative)
                                    {
                                        // qty: sale 的物料下的组件总需求量
                                        decimal QTY = (Convert.ToDecimal(qty) * Convert.ToDecimal(component.Qty)) * (decimal)WS.OEItems
                                            .Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(x => x.unit == component.UoM).First().convertRate;

                                        // 判断 sale item 拆的单，对应的组件是否够用
                                        Tuple<bool, decimal> TupleObj = await HasEnoughInLocation(component.ItemNo, item.location, QTY);
                                        // Each short component is recorded with the second value
                                        // returned by HasEnoughInLocation, which the message below
                                        // displays.
                                        if (!TupleObj.Item1)
                                        {
                                            componentNotEnoughStock.Add(Tuple.Create(component.ItemNo, TupleObj.Item2));
                                        }
                                    }
                                }
                                if (componentNotEnoughStock.Count > 0)
                                {
                                    string msg = string.Format(StringResources.msg_componentNotEnoughStock, item.itemNo);
                                    // Each short component adds a line showing that quantity
                                    // followed by its unit with conversion rate 1, that is, its
                                    // base unit.
                                    foreach (var componentFail in componentNotEnoughStock)
                                        msg += Environment.NewLine + string.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.Where(c => c.itemNo == componentFail.Item1).First().uomListConv.Where(u => u.convertRate == 1).First().unit, componentFail.Item1);
                                    // Whether the shortage can be overridden depends on the
                                    // kitting item's own AllowNegative flag, not on the
                                    // components' flags.
                                    if (!item.AllowNegative)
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
                        // Any other stage combination, such as creating an order or editing a
                        // document, is accepted without stock checks.
                        progress.Off();
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Any failure during the check, including the rethrow from the stock lookups,
                    // is reported here, and the item is not added.
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                    progress.Off();
                    return false;
                }
            }
            else
            {
                // Rejected quantities get a serial-specific message when the item has serials.
                if (item.hasSerial)
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotIntForSerialItem, StringResources.prompt_ok);
                else
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotInt, StringResources.prompt_ok);
                return false;
            }
            // Reached when a stock-checked item passes every check, when the user confirmed a
            // shortage, or when a kitting item's kit stayed unchosen.
            return true;
        }

        #region Controller
        /// <summary>
        /// True once the document is posted and the line collection holds at least one item.
        /// </summary>
        private bool IsAfterPost()
        {
            return isPosted && Utility.saleItemCollection != null && !(Utility.saleItemCollection.Count < 1);
        }
        /// <summary>
        /// Commit controls apply in three cases: a new sale posting as an order, an unedited
        /// quotation being converted to an order, or an order being edited. Even then, the left
        /// control is enabled only while GridViewButton shows the grid-view label, and its final
        /// state follows the company's WS.OEORDCOM setting.
        /// </summary>
        private bool IsLeftCommitEnable()
        {
            if ((Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                            || (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && !Sale.isEdit && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER)
                            || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit))
            {
                if (GridViewButton.Text == StringResources.lbl_gridView)
                    return WS.OEORDCOM;
            }
            return false;
        }
        /// <summary>
        /// Uses the same three cases as IsLeftCommitEnable, but instead of checking the grid button
        /// it requires at least one line and an unposted document before deferring to WS.OEORDCOM.
        /// </summary>
        private bool IsRightCommitVisible()
        {
            if ((Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                            || (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && !Sale.isEdit && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER)
                            || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit))
            {
                if (Utility.saleItemCollection != null && (Utility.saleItemCollection.Count >= 1 && !isPosted))
                {
                    return WS.OEORDCOM;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the automatic lot/serial assignment control only for unposted documents with lines
        /// whose stage and credit state leave them unlocked.
        /// </summary>
        private bool IsAutoAssignLotSerialVisible()
        {
            bool isOverCreditLimit = false;
            // A balance exceeding the limit counts only when a limit is set; for example, a
            // balance of 1200 against a limit of 1000 puts the customer on hold. A customer hold
            // or an invoice hold has the same effect, and any hold is treated below as being over
            // the credit limit.
            bool isOnHold = Utility.selectedCustomer.hasSetCreditLimit ? Utility.selectedCustomer.amtOfBalance > Utility.selectedCustomer.amtOfCreditLimit : false;
            isOnHold = isOnHold || Utility.selectedCustomer.onHold;
            bool isOnHoldInvoice = false;
            if (Sale.invoice != null)
                isOnHoldInvoice = Sale.invoice.onHold;
            isOnHold = isOnHold || isOnHoldInvoice;
            if (isOnHold)
            {
                isOverCreditLimit = true;
            }

            // The document is unlocked when a new sale ships or invoices, when a new sale becomes
            // an order with LALCQTYORD or SALCQTYORD set, when an unedited quotation or order is
            // shipped, when an unedited quotation becomes an order, or when an order is edited;
            // the three order cases also require that no hold applies.
            bool isLock = !((Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT || Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE ||
                (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER && (WS.LALCQTYORD || WS.SALCQTYORD) && !isOverCreditLimit)))
                || ((Sale.currentDocType == Utility.SALE_STAGE_QUOTATION || Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                && ((Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !Sale.isEdit))
                || ((Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                && ((Utility.nextPostDocType == Utility.INQ_STAGE_ORDER) && !Sale.isEdit && !isOverCreditLimit))
                || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit && !isOverCreditLimit));

            if (!isLock)
            {
                // Utility.currentVersion !> Ver6900 remove button.
                if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                {
                    if (Utility.saleItemCollection != null && Utility.saleItemCollection.Count >= 1)
                    {
                        return !isPosted;
                    }
                }
            }

            return false;
        }
    }

    #endregion

}
