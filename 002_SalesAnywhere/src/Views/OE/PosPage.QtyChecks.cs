/*
 * Checks the quantities on the current sale lines against stock in each line's location before
 * posting, and opens a printed report of the current document. The line-level check walks the sale
 * item collection and multiplies each line's quantity and committed quantity by its unit's
 * conversion rate. Kitting lines are expanded into per-component quantities. Each resulting
 * quantity goes through two per-location checks, which share the lazily loaded
 * RightQtyAndCommitQty field and the stock info kept by Utility. Sale.currentDocType and
 * Utility.nextPostDocType decide whether a check runs at all. The view handler asks the service
 * for a report file, downloads it unless already downloaded, and opens it through platform
 * services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Returns a pair whose first item is true unless some line of itemType "1" has
        /// AllowNegative unset, and whose second item holds one message per failed check. The
        /// second item is empty when all checks pass. The flag does not depend on the check
        /// results, so the caller must weigh both items. Failures are collected rather than
        /// stopping at the first, so the user sees every short line at once.
        /// </summary>
        private async Task<Tuple<bool, string>> SaleItemCollectionQtyAndCommitQtyCheck()
        {
            var CheckQtyMsg = string.Empty;
            // Starts true and only ever flips to false, so a single line that disallows negative
            // stock decides the result.
            bool AllowNegative = true;
            
            foreach (var item in Utility.saleItemCollection)
            {
                // Lines of any other itemType are skipped entirely, neither flagging nor checked.
                if (item.itemType == "1")
                {
                    if (!item.AllowNegative)
                    {
                        AllowNegative = false;
                    }

                    #region check commit qty ========================

                    if (!item.IsKittingItem)
                    {
                        // The quantity is multiplied by the conversion rate of the line's unit,
                        // e.g. a commit of 2 in a unit with rate 12 is checked as 24. First()
                        // throws if the line's unit is missing from oeuomListConv.
                        var chooseqty = (decimal)(item.quantityCommit *
                                                  item.oeuomListConv.Where(x => x.unit == item.uom).First().convertRate);
                        var checkcommintqty = await SaleCollectionHasEnoughCommitQtyInLocation(item.itemNo,
                            item.location.Trim(), chooseqty);
                        if (!checkcommintqty.Item1)
                        {
                            // The shortage is reported in the line's unit name, but the available
                            // amount in the message is the value returned by the check.
                            CheckQtyMsg = CheckQtyMsg + string.Format(StringResources.msg_notEnoughStockInLocation,
                                              item.itemNo, item.location.Trim(), checkcommintqty.Item2,
                                              item.oeuomListConv.Where(x => x.unit == item.uom).First().unit) +
                                          Environment.NewLine;
                        }
                    }
                    else if (!string.IsNullOrEmpty(item.KittingNo))
                    {
                        // tempKittingItems caches kit definitions across lines and across both
                        // regions, so each kitting item is fetched from the service at most once
                        // while it stays cached.
                        if (tempKittingItems.Where(x => x.ItemNo == item.itemNo).Count() == 0)
                        {

                            var kittingItem = await WS.GetKittingItem(item.itemNo, WS.currentDBID, WS.currentCompanyName);
                            // A result without Kits is not cached. Components then stays empty for
                            // this line, no component is checked, and the kit is fetched again
                            // next time.
                            if (kittingItem.Kits != null)
                            {
                                tempKittingItems.Add(kittingItem);
                            }
                        }

                        // Take(1) uses only the first cached definition of the item. The inner
                        // First() throws if no kit in it matches the line's KittingNo.
                        var components = tempKittingItems
                            .Where(x => x.ItemNo == item.itemNo).Take(1)
                            .SelectMany(x => x.Kits.Where(k => k.KittingNo == item.KittingNo).First().Component).ToList();

                        var componentNotInOEItems = new List<string>();
                        foreach (var component in components)
                        {
                            if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                            {
                                componentNotInOEItems.Add(component.ItemNo);
                            }
                        }

                        // Components unknown to WS.OEItems are fetched in one request and
                        // appended, because the quantity and message code below call First() on
                        // WS.OEItems for every component.
                        if (componentNotInOEItems.Count > 0)
                        {
                            var OEItems = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId,
                                WS.currentCompanyName, WS.currentDBID, componentNotInOEItems);
                            foreach (var oi in OEItems)
                                WS.OEItems.Add(oi);
                        }

                        var componentNotEnoughStock = new List<Tuple<string, decimal>>();
                        foreach (var component in components)
                        {
                            // The line's unit rate, the component's quantity per kit, and the rate
                            // of the line's unit in the component's own unit list are multiplied
                            // together. Example: commit 2, line rate 12, component Qty 3,
                            // component rate 1 gives 72. If the component lacks the line's unit,
                            // First() throws.
                            var qty = Convert.ToDecimal(item.quantityCommit) *
                                      (decimal)item.oeuomListConv.Where(x => x.unit == item.uom).First().convertRate *
                                      Convert.ToDecimal(component.Qty) * (decimal)WS.OEItems.Where(x => x.itemNo == component.ItemNo)
                                          .First().uomListConv.Where(x => x.unit == item.uom)
                                          .First().convertRate;
                            var checkit = await SaleCollectionHasEnoughCommitQtyInLocation(component.ItemNo,
                                item.location.Trim(), qty);
                            if (!checkit.Item1)
                            {
                                componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, checkit.Item2));
                            }
                        }

                        if (componentNotEnoughStock.Count > 0)
                        {
                            // A header naming the kit and location is followed by one line per
                            // short component.
                            var dr = string.Format(StringResources.msg_componentNotEnoughStockInLocation, item.itemNo,
                                item.location.Trim());
                            foreach (var componentFail in componentNotEnoughStock)
                            {
                                // Item2 is a decimal joined straight onto the unit string, so the
                                // first format argument reads like "5PCS".
                                dr = dr + Environment.NewLine +
                                     string.Format(StringResources.msg_componentInStock,
                                         componentFail.Item2 + WS.OEItems.Where(x => x.itemNo == componentFail.Item1)
                                             .First().uomListConv.Where(x => x.unit == item.uom).First().unit,
                                         componentFail.Item1);
                            }

                            // Each kit's block ends with a newline so blocks from different lines
                            // stay separated in the combined message.
                            CheckQtyMsg = CheckQtyMsg + dr + Environment.NewLine;
                        }
                    }

                    #endregion

                    #region  check available stock qty===================
                    // Repeats the commit region using the ordered quantity and the available-stock
                    // check. Both regions run for every line, so a line can add two messages.
                    if (!item.IsKittingItem)
                    {

                        // Example: quantity 3 in a unit with rate 6 is checked as 18 against the
                        // location.
                        var chooseqty = (decimal)(item.quantity *
                                                  item.oeuomListConv.Where(x => x.unit == item.uom).First()
                                                      .convertRate);
                        var check = await SaleCollectionHasEnoughQtyInLocation(item.itemNo, item.location.Trim(), chooseqty);
                        if (!check.Item1)
                        {
                            CheckQtyMsg = CheckQtyMsg + string.Format(StringResources.msg_notEnoughStockInLocation,
                                              item.itemNo, item.location.Trim(), check.Item2,
                                              item.oeuomListConv.Where(x => x.unit == item.uom).First().unit) +
                                          Environment.NewLine;
                        }
                    }
                    else if (!string.IsNullOrEmpty(item.KittingNo))
                    {

                        if (tempKittingItems.Where(x => x.ItemNo == item.itemNo).Count() == 0)
                        {

                            // Reaches the service only when the commit region above did not
                            // already cache this item.
                            var kittingItem = await WS.GetKittingItem(item.itemNo, WS.currentDBID, WS.currentCompanyName);
                            if (kittingItem.Kits != null)
                            {
                                tempKittingItems.Add(kittingItem);
                            }
                        }

                        var components = tempKittingItems
                            .Where(x => x.ItemNo == item.itemNo).Take(1)
                            .SelectMany(x => x.Kits.Where(k => k.KittingNo == item.KittingNo).First().Component).ToList();


                        var componentNotInOEItems = new List<string>();
                        foreach (var component in components)
                        {
                            if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                            {
                                componentNotInOEItems.Add(component.ItemNo);
                            }
                        }

                        if (componentNotInOEItems.Count > 0)
                        {
                            var OEItems = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId,
                                WS.currentCompanyName, WS.currentDBID, componentNotInOEItems);
                            foreach (var oi in OEItems)
                                WS.OEItems.Add(oi);
                        }

                        var componentNotEnoughStock = new List<Tuple<string, decimal>>();
                        foreach (var component in components)
                        {
                            // Same product as the commit region, with item.quantity in place of
                            // quantityCommit.
                            var qty = Convert.ToDecimal(item.quantity) *
                                      (decimal)item.oeuomListConv.Where(x => x.unit == item.uom).First().convertRate *
                                      Convert.ToDecimal(component.Qty) *
                                      (decimal)WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv
                                          .Where(x => x.unit == item.uom).First()
                                          .convertRate;
                            var checkit =
                                await SaleCollectionHasEnoughQtyInLocation(component.ItemNo,
                                    item.location.Trim(), qty);
                            if (!checkit.Item1)
                            {
                                componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, checkit.Item2));
                            }
                        }

                        if (componentNotEnoughStock.Count > 0)
                        {
                            var dr = string.Format(StringResources.msg_componentNotEnoughStockInLocation,
                                item.itemNo,
                                item.location.Trim());
                            foreach (var componentFail in componentNotEnoughStock)
                            {
                                dr = dr + Environment.NewLine +
                                     string.Format(StringResources.msg_componentInStock,
                                         componentFail.Item2 + WS.OEItems.Where(x => x.itemNo == componentFail.Item1)
                                             .First().uomListConv.Where(x => x.unit == item.uom).First().unit,
                                         componentFail.Item1);
                            }

                            CheckQtyMsg = CheckQtyMsg + dr + Environment.NewLine;
                        }
                    }
                    #endregion
                }
            }

            // An empty message string here means no shortage was found.
            return new Tuple<bool, string>(AllowNegative, CheckQtyMsg);
        }

        /// <summary>
        /// Returns whether the location can cover the item, together with the available quantity
        /// found there, or 0 when the check is skipped.
        /// </summary>
        public async Task<Tuple<bool, decimal>> SaleCollectionHasEnoughQtyInLocation(string itemNo,  string location, decimal quantity)
        {
            try
            {
                // Posting a new document (type -1) as an order or quotation, or moving an existing
                // document to INQ_STAGE_ORDER, skips the check entirely.
                var isSaleOrderToInquiry = Sale.currentDocType == -1 &&
                                           (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER ||
                                            Utility.nextPostDocType == Utility.SALE_STAGE_QUOTATION);
                var isInquiryToInquiryOrder =
                    Sale.currentDocType != -1 && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER;

                //stage one to inquiry order dont do qty check
                if (isSaleOrderToInquiry || isInquiryToInquiryOrder)
                {
                    return new Tuple<bool, decimal>(true, (decimal)0.00);
                }

                // Stock info is loaded on demand, once per item, and read again after loading. An
                // item with no entries after loading then counts as 0 available.
                var stockinfo = Utility.GetStockInfo(itemNo);
                if (stockinfo.Count == 0)
                {
                    await Utility.AddStockInfo(itemNo);
                    stockinfo = Utility.GetStockInfo(itemNo);
                }

                // Locations are compared after trimming both sides. A location with no entry
                // counts as 0 available.
                var itemStockInfo = stockinfo.Where(x =>
                    x.location.Trim().Equals(location.Trim())).FirstOrDefault();
                // decimal.Parse throws on a malformed available_quantity, and the exception
                // reaches the caller.
                var qtyInLocation = itemStockInfo == null ? 0 : decimal.Parse(itemStockInfo.available_quantity);

                // RightQtyAndCommitQty is loaded once and then reused by every later call to this
                // check and to the commit check.
                if (RightQtyAndCommitQty == null)
                {
                    RightQtyAndCommitQty = await GetRightQtyAndCommitQty();
                }

                // When an order is shipped or shipped and invoiced without editing, only the part
                // above the quantity recorded in RightQtyAndCommitQty must be in stock. Example:
                // quantity 15, recorded 8, available 5 needs 7, so the check fails and returns 5.
                if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    //to ship or to ship&invoice
                    if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP ||
                        Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE)
                    {
                        // During an edit this branch is passed over and the general comparison
                        // below applies.
                        if (!Sale.isEdit)
                        {
                            //if qty bigger than in stock
                            if (qtyInLocation <
                                (decimal)((RightQtyAndCommitQty.Where(x => x.itemNo == itemNo && x.location == location)
                                               .ToList().Count == 0
                                              ? 0
                                              : (double)quantity -
                                                RightQtyAndCommitQty.Where(x =>
                                                    x.itemNo == itemNo && x.location == location).First().quantity)))
                            {
                                // If no record exists for the item and location, the required
                                // amount is 0 and this branch cannot fail with non-negative stock.
                                return new Tuple<bool, decimal>(false, qtyInLocation);
                            }

                            // The shipping case returns here and never reaches the general
                            // comparison.
                            return new Tuple<bool, decimal>(true, qtyInLocation);
                        }
                    }
                }

                //if qty bigger than in stock
                if (qtyInLocation <
                    (decimal)(RightQtyAndCommitQty.Where(x => x.itemNo == itemNo && x.location == location).ToList()
                                  .Count == 0
                                 ? 0
                                 : RightQtyAndCommitQty.Where(x => x.itemNo == itemNo && x.location == location)
                                     .First().quantity))
                {
                    // In the general case the passed quantity is not compared. The threshold is
                    // the recorded quantity for the item and location, matched without trimming,
                    // so available 4 against recorded 6 fails.
                    return new Tuple<bool, decimal>(false, qtyInLocation);
                }

                return new Tuple<bool, decimal>(true, qtyInLocation);
            }
            catch
            {
                throw;
            }

        }


        /// <summary>
        /// Runs only when moving a document of type 3 to INQ_STAGE_ORDER without editing; every
        /// other case returns true with 0.
        /// </summary>
        public async Task<Tuple<bool, decimal>> SaleCollectionHasEnoughCommitQtyInLocation(string itemNo,  string location, decimal quantity)
        {
            try
            {
                if (!(Sale.currentDocType == 3 && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER) || Sale.isEdit)
                {
                    return new Tuple<bool, decimal>(true, (decimal)0.00);
                }

                // Uses the same on-demand stock info load and trimmed location match as the
                // available-stock check.
                var stockinfo = Utility.GetStockInfo(itemNo);
                if (stockinfo.Count == 0)
                {
                    await Utility.AddStockInfo(itemNo);
                    stockinfo = Utility.GetStockInfo(itemNo);
                }

                var itemStockInfo = stockinfo.Where(x =>
                    x.location.Trim().Equals(location.Trim())).FirstOrDefault();
                var qtyInLocation = itemStockInfo == null ? 0 : decimal.Parse(itemStockInfo.available_quantity);

                
                if (RightQtyAndCommitQty == null)
                {
                    // Shares the cached field with the available-stock check, so whichever runs
                    // first loads it.
                    RightQtyAndCommitQty = await GetRightQtyAndCommitQty();
                }


                //commit qty can be zero
                if (quantity != (decimal)0.00)
                {
                    //commit qty bigger than in stock
                    if (qtyInLocation <
                        (decimal)(RightQtyAndCommitQty.Where(x => x.itemNo == itemNo && x.location == location)
                                      .ToList().Count == 0
                                     ? 0
                                     : RightQtyAndCommitQty.Where(x => x.itemNo == itemNo && x.location == location)
                                         .First().quantityCommit))
                    {
                        // With a nonzero quantity, fails when the available stock is below the
                        // committed quantity recorded for the item and location. A zero commit
                        // always passes.
                        return new Tuple<bool, decimal>(false, qtyInLocation);
                    }
                }

                return new Tuple<bool, decimal>(true, qtyInLocation);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// An async void event handler, so exceptions not caught inside it are not returned to any
        /// caller. The progress indicator must be turned off on every path.
        /// </summary>
        private async void ViewButtonClicked(object sender, EventArgs e)
        {
            progress.On();
            // When check_download is set, the download is skipped and the pdfFileName already held
            // by the page is opened.
            if (!check_download)
            {
                var docNo = "";
                var postDocType = -1;
                // A new document (type -1) uses its invoice number with the next post type. An
                // existing one uses its own type, with the order, shipment or invoice number for
                // that stage. Any other stage sends an empty document number.
                if (Sale.currentDocType == -1)
                {
                    docNo = Sale.invoice.invoiceNo;
                    postDocType = Utility.nextPostDocType;
                }
                else
                {
                    postDocType = Sale.currentDocType;
                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER ||
                        Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                    {
                        docNo = Sale.invoice.orderNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                    {
                        docNo = Sale.invoice.shipNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                    {
                        docNo = Sale.invoice.invoiceNo;
                    }
                }

                try
                {
                    // The service returns only a file name. The download path joins pdfDirectory,
                    // the company name and that name with "/".
                    pdfFileName = await WS.MSPrintOEReport(docNo,
                        postDocType,
                        Utility.selectedCustomer.customerId, WS.currentCompanyName);
                    pdfFullPath = pdfDirectory + "/" + WS.currentCompanyName + "/" + pdfFileName;
                    downloader.DefineFileName = pdfFileName;
                    // The handler is attached on every click that downloads.
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    await downloader.DownloadFile(pdfFullPath);
                }
                catch (Exception ex)
                {
                    // On failure the handler returns here, so no local file is opened.
                    progress.Off();
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    return;
                }
            }

            // The local path comes from the IFileStore platform service, using the same file name
            // the downloader was given.
            reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(pdfFileName);
            openfile = DependencyService.Get<IOpenFile>();
            openfile.OpenFilePath(reportFilePathOnLocal);
            progress.Off();
        }
    }
}
