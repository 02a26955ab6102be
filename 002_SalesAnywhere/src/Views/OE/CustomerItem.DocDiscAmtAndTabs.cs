/*
 * This partial page validates and applies a typed document discount amount, switches the three
 * summary tabs, copies comment, reference and PO text into shared state, and checks a line's
 * quantity against stock at a location. DocDiscAmtUnfocused reads the discount entry for the
 * current layout and caps it by WS flags and Sale totals. If the value passes, it stores it in
 * Sale, recalculates tax and refreshes the summary. The two stock checks load stock info through
 * Utility, adding it first when none is stored. They share the cached
 * QtyAndCommitQtyinSalesCollection, filled on first use, and return a pass flag with the quantity
 * available.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.NetworkInformation;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using FFImageLoading.Forms;
using SalesAnywhere.Object;
using Newtonsoft.Json;
using System.Web.Services;
using ZXing.Net.Mobile.Forms;
using ZXing;
using MonkeyCache.FileStore;
using Xamarin.Essentials;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        async void DocDiscAmtUnfocused(object sender, FocusEventArgs e)
        {
            // Detach the handler from both entries while it awaits alerts and recalculation, so
            // focus changes during that time do not re-enter it; every exit path re-attaches both.
            Doc_Disc_Amt_phone.Unfocused -= DocDiscAmtUnfocused;
            Doc_Disc_Amt_tablet.Unfocused -= DocDiscAmtUnfocused;
            decimal docDisAmt = 0.0m;
            // TryParse leaves docDisAmt at zero when the text is not a number, so empty or invalid
            // input is treated as a zero discount.
            if (Utility.IsPhoneOrPortrait())
            {
                decimal.TryParse(Doc_Disc_Amt_phone.Text, out docDisAmt);
            }
            else
            {
                decimal.TryParse(Doc_Disc_Amt_tablet.Text, out docDisAmt);
            }

            // When the formatted input equals the stored formatted amount, nothing is validated or
            // recalculated; only the handlers are re-attached at the end.
            if (Utility.GetFormatedNumber(docDisAmt) != Sale.docDiscAmtFMT)
            {
                // When OENOCONST is false, the cap is OEDOCDISTM percent of the subtotal;
                // otherwise the cap is the whole subtotal.
                if (!WS.OENOCONST)
                {
                    // For these customizations, a document discount is refused while any line
                    // already has a price-list or line discount, and each such line is listed by
                    // its position.
                    if ((WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE")))
                    {
                        var strMessage = "";
                        // num advances for every line, not just flagged ones, so the reported
                        // numbers are 1-based positions in saleItemCollection.
                        int num = 1;
                        foreach (var item in Utility.saleItemCollection)
                        {
                            if (item.pricelistDisper > 0.0 || Convert.ToDouble(item.discount) > 0.0)
                            {
                                strMessage = strMessage + "Line " + num + " - " + item.itemNo + Environment.NewLine;
                            }

                            num++;
                        }

                        if (!string.IsNullOrEmpty(strMessage))
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_itemLineHaveDiscount + Environment.NewLine + strMessage, StringResources.prompt_ok);
                            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                            Doc_Disc_Amt_tablet.Unfocused += DocDiscAmtUnfocused;
                            refreshsummary();
                            return;
                        }
                    }

                    if (Sale.docDiscIncludedMisc)
                    {
                        // Misc charges count toward the base: with subTotalBeforeDisc 200 and
                        // OEDOCDISTM 10 the cap is 20, so an entry of 25 is rejected.
                        if (docDisAmt > Sale.subTotalBeforeDisc * Convert.ToDecimal(WS.OEDOCDISTM) / 100)
                        {
                            await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_disPerOverMax, WS.OEDOCDISTM), StringResources.prompt_ok);
                            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                            Doc_Disc_Amt_tablet.Unfocused += DocDiscAmtUnfocused;
                            refreshsummary();
                            return;
                        }
                    }
                    else
                    {
                        // Misc charges are removed from the base: subtotal 200, misc 50 and 10
                        // percent give a cap of 15.
                        if (docDisAmt > ((Sale.subTotalBeforeDisc - Sale.MiscTotalAmt) * Convert.ToDecimal(WS.OEDOCDISTM) / 100))
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_disPerOver, StringResources.prompt_ok);
                            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                            Doc_Disc_Amt_tablet.Unfocused += DocDiscAmtUnfocused;
                            refreshsummary();
                            return;
                        }
                    }
                }
                else
                {
                    if (Sale.docDiscIncludedMisc)
                    {
                        // Without the percentage limit, the discount may not exceed the full
                        // subtotal including misc.
                        if (docDisAmt > Sale.subTotalBeforeDisc)
                        {
                            await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_disPerOverMax, WS.OEDOCDISTM), StringResources.prompt_ok);
                            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                            Doc_Disc_Amt_tablet.Unfocused += DocDiscAmtUnfocused;
                            refreshsummary();
                            return;
                        }
                    }
                    else
                    {
                        // Here the limit is the subtotal less misc, so with 200 and 50 any amount
                        // above 150 is rejected.
                        if (docDisAmt > (Sale.subTotalBeforeDisc - Sale.MiscTotalAmt))
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_disPerOver, StringResources.prompt_ok);
                            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                            Doc_Disc_Amt_tablet.Unfocused += DocDiscAmtUnfocused;
                            refreshsummary();
                            return;
                        }
                    }
                }

                // Negative amounts are rejected only after the cap checks.
                if (docDisAmt < 0)
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_negativeEntry, StringResources.prompt_ok);
                    Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
                    Doc_Disc_Amt_tablet.Unfocused += DocDiscAmtUnfocused;
                    refreshsummary();
                    return;
                }

                // set edit line flag to enable save button
                Sale.hasEdit = true;

                // set doc disc amt with changed value
                Sale.disAmtOver = true;
                // The new amount is stored before CalcDocTax and SetAutoCalcTaxTapped run.
                Sale.docDiscAmt = docDisAmt;
                await CalcDocTax(false);
                SetAutoCalcTaxTapped();
                // BeginInvokeOnMainThread queues the info update and summary refresh on the UI
                // thread instead of running them inline here.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Sale.updateInfo();
                    refreshsummary();
                });
            }
            // Reached when the value was unchanged or was applied; the error paths re-attach the
            // handlers themselves before returning.
            Doc_Disc_Amt_phone.Unfocused += DocDiscAmtUnfocused;
            Doc_Disc_Amt_tablet.Unfocused += DocDiscAmtUnfocused;
        }
        /// <summary>
        /// Each tab handler shows one of the three stacks and gives its label the light background
        /// while the other two labels turn grey.
        /// </summary>
        private void ItemTotalTabClicked(object sender, EventArgs e)
        {
            ItemTotalStack.IsVisible = true;
            DocDetailStack.IsVisible = false;
            TotalStack.IsVisible = false;
            ItemTotalTabLabel.BackgroundColor = Color.FromHex("FCFCFC");
            DocDetailTabLabel.BackgroundColor = Color.FromHex("E0E0E0");
            TotalTabLabel.BackgroundColor = Color.FromHex("E0E0E0");
        }

        private void DocDetailTabClicked(object sender, EventArgs e)
        {
            ItemTotalStack.IsVisible = false;
            DocDetailStack.IsVisible = true;
            TotalStack.IsVisible = false;
            ItemTotalTabLabel.BackgroundColor = Color.FromHex("E0E0E0");
            DocDetailTabLabel.BackgroundColor = Color.FromHex("FCFCFC");
            TotalTabLabel.BackgroundColor = Color.FromHex("E0E0E0");
        }

        private void CommentEditor_Unfocused(object sender, FocusEventArgs e)
        {
            // The comment is stored on the selected customer, not on Sale.
            Utility.selectedCustomer.comment = CommentEditor.Text;
        }

        private void ReferenceEntry_Unfocused(object sender, FocusEventArgs e)
        {
            Sale.reference = ReferenceEntry.Text;
        }

        private void poNoInput_Unfocused(object sender, FocusEventArgs e)
        {
            Sale.poNumber = poNoInput.Text;
        }

        private void TotalClicked(object sender, EventArgs e)
        {
            ItemTotalStack.IsVisible = false;
            DocDetailStack.IsVisible = false;
            TotalStack.IsVisible = true;
            ItemTotalTabLabel.BackgroundColor = Color.FromHex("E0E0E0");
            DocDetailTabLabel.BackgroundColor = Color.FromHex("E0E0E0");
            TotalTabLabel.BackgroundColor = Color.FromHex("FCFCFC");
        }

        /// <summary>
        /// Returns (true, 0) without looking up stock when a sale document posts to order or
        /// quotation, or an inquiry posts to order; otherwise it compares the location's available
        /// quantity against quantities in the cached collection.
        /// </summary>
        async public Task<Tuple<bool, decimal>> SaleCollectionHasEnoughQtyInLocation(string itemNo, string location, decimal quantity)
        {
            try
            {
                //Check if sale doc and posting to order
                bool SaleAndOrderCheck = Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER || Utility.nextPostDocType == Utility.SALE_STAGE_QUOTATION);
                //Check if inq doc and posting to order
                bool InqToOrderCheck = Sale.currentDocType != -1 && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER;

                if (SaleAndOrderCheck || InqToOrderCheck)
                {
                    //Sale doc chck when posting to order
                    return new Tuple<bool, decimal>(true, 0.00m);
                }

                //Retreive StockInfo of item
                var allStockInfo = Utility.GetStockInfo(itemNo);

                //When StockInfo has not been inside the Database, add the item
                if (allStockInfo.Count == 0)
                {
                    // Re-read after adding; if the location is still not found, the available
                    // quantity falls back to 0.
                    await Utility.AddStockInfo(itemNo);
                    allStockInfo = Utility.GetStockInfo(itemNo);
                }

                //Filter only from the item location
                var itemlocationQty = allStockInfo.Where(x => x.location.Trim().Equals(location.Trim())).FirstOrDefault();
                //Qty available in location
                decimal qtyInLocation = itemlocationQty == null ? 0m : decimal.Parse(itemlocationQty.available_quantity);

                //When variable has not been initialized
                if (QtyAndCommitQtyinSalesCollection == null)
                    QtyAndCommitQtyinSalesCollection = await GetQtyAndCommitQtyinSalesCollection();

                //Sale doc cehck when posting to shipment and when isEdit is false
                if (Sale.currentDocType == Utility.SALE_STAGE_ORDER && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE))
                {
                    // When isEdit is true, this branch is skipped and the general check below
                    // applies.
                    if (!Sale.isEdit)
                    {
                        // Required here is the passed quantity minus the cached quantity: quantity
                        // 10, cached 4 and available 5 need 6, so the result is (false, 5). With
                        // no cached entry the requirement is 0 and the check passes. Matching here
                        // uses exact location text, unlike the trimmed match on stock info.
                        if (qtyInLocation < (decimal)(QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == itemNo && x.location == location).ToList().Count == 0 ? 0d : (double)quantity - QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == itemNo && x.location == location).First().quantity))
                        {
                            return new Tuple<bool, decimal>(false, qtyInLocation);
                        }
                        return new Tuple<bool, decimal>(true, qtyInLocation);
                    }
                }

                // The general check requires availability to cover the cached quantity: cached 8
                // and available 5 give (false, 5), and with no cached entry the check passes.
                if (qtyInLocation < (decimal)(QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == itemNo && x.location == location).ToList().Count == 0 ? 0d : QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == itemNo && x.location == location).First().quantity))
                {
                    return new Tuple<bool, decimal>(false, qtyInLocation);
                }
                return new Tuple<bool, decimal>(true, qtyInLocation);
            }
            catch
            {
                // The exception is rethrown unchanged, so callers get the original error and
                // stack.
                throw;
            }
        }

        /// <summary>
        /// Applies only when currentDocType is 3, the next post is INQ_STAGE_ORDER and the sale is
        /// not being edited; every other case returns (true, 0).
        /// </summary>
        async public Task<Tuple<bool, decimal>> SaleCollectionHasEnoughCommitQtyInLocation(string itemNo, string location, decimal quantity)
        {
            try
            {
                //When not INQ->Order | isEdit is true
                if (Sale.currentDocType != 3 || Utility.nextPostDocType != Utility.INQ_STAGE_ORDER || Sale.isEdit)
                    return new Tuple<bool, decimal>(true, 0.00m);
                //Retreive StockInfo of item
                var allStockInfo = Utility.GetStockInfo(itemNo);

                //When StockInfo has not been inside the Database, add the item
                if (allStockInfo.Count == 0)
                {
                    await Utility.AddStockInfo(itemNo);
                    allStockInfo = Utility.GetStockInfo(itemNo);
                }

                //Filter only from the item location
                var itemlocationQty = allStockInfo.Where(x => x.location.Trim().Equals(location.Trim())).FirstOrDefault();
                //Qty available in location
                decimal qtyInLocation = itemlocationQty == null ? 0m : decimal.Parse(itemlocationQty.available_quantity);

                //When variable has not been initialized
                if (QtyAndCommitQtyinSalesCollection == null)
                    QtyAndCommitQtyinSalesCollection = await GetQtyAndCommitQtyinSalesCollection();

                // A zero quantity skips the comparison and returns true with the available
                // quantity.
                if (quantity != 0)
                {
                    // Compares availability with the cached committed quantity rather than the
                    // plain quantity: committed 7 and available 6 give (false, 6).
                    if (qtyInLocation < (decimal)(QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == itemNo && x.location == location).ToList().Count == 0 ? 0d : QtyAndCommitQtyinSalesCollection.Where(x => x.itemNo == itemNo && x.location == location).First().quantityCommit))
                    {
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
    }
}
