/*
 * Posts the current sale from the point-of-sale page after the user confirms. It copies the
 * ship-via, PO and reference inputs into the shared static Sale state and builds a one-row header
 * table from Utility.selectedCustomer and Sale. It then runs a stock commitment check and calls
 * one of the WS posting services. One branch creates a new document from the headers; the other
 * posts a shipment or invoice against the existing Sale.invoice order and shipment numbers. On
 * success it rewrites Sale, Sale.invoice and Sale.invInfo, refreshes the page, locks editing
 * controls and opens either the payment page or the print/send popup, with isAfterPostedProcessing
 * held true throughout and reset in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static SalesAnywhere.Model.Functional.Sale;
using static SalesAnywhere.Model.Functional.Utility;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Async void event handler, so control returns to the caller at the first await. The try
        /// blocks below turn service failures into alerts instead of letting them escape.
        /// </summary>
        public async void PostButton_Clicked(object sender, EventArgs e)
        {
            // A false answer skips everything and goes to the final else, which only re-enables
            // PostButton.
            var result = await DisplayAlert(StringResources.prompt_message, StringResources.msg_proceedPost, StringResources.prompt_confirm, StringResources.prompt_cancel);
            if (result)
            {
                // Stored into Sale before the headers are built, because the header list reads
                // Sale.shipVia, Sale.poNumber and Sale.reference rather than the controls. An
                // empty picker gives a null ship-via.
                Sale.shipVia = shipViaPicker.SelectedItem == null ? null : (shipViaPicker.SelectedItem as ShipVia).Code;
                Sale.poNumber = poNoInput.Text;
                Sale.reference = referenceInput.Text;
                // Disabled so the checkbox state, which is read several times below, cannot change
                // while the post is in progress. It is set back to enabled after a post completes
                // or fails.
                keepQuotCheckBox.IsEnabled = false;

                PostedInvoice postedInvoice;
                // Picks the posting path. A currentDocType of -1, or a quotation with the keep
                // checkbox ticked, creates a new document from headers. Every other state,
                // including a quotation with the box unticked, goes to the else branch that posts
                // against the existing order.
                if (Sale.currentDocType == -1 || (Sale.currentDocType  == Utility.SALE_STAGE_QUOTATION && keepQuotCheckBox.IsChecked))
                {
                    postedInvoice = null;
                    progress.On();
                    try
                    {
                        // The header list is positional and is written as one row whose columns
                        // come from PostConfig.oeHeadersCols and oeHeadersTypes. The order of the
                        // Add calls must match that column order, so inserting or removing one Add
                        // shifts every later value into the wrong column.
                        var headersHistory = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);
                        var headers = new List<string>();
                        headers.Add(Utility.selectedCustomer.customerId);
                        headers.Add(Utility.selectedCustomer.getPriceList());
                        headers.Add(Utility.selectedCustomer.shipmentName);
                        headers.Add(Utility.selectedCustomer.shipmentAddress1);
                        headers.Add(Utility.selectedCustomer.shipmentAddress2);
                        headers.Add(Utility.selectedCustomer.shipmentAddress3);
                        headers.Add(Utility.selectedCustomer.shipmentAddress4);
                        headers.Add(Utility.selectedCustomer.shipmentCity);
                        headers.Add(Utility.selectedCustomer.shipmentState);
                        headers.Add(Utility.selectedCustomer.shipmentPostal);
                        headers.Add(Utility.selectedCustomer.shipmentCountry);
                        headers.Add(Utility.selectedCustomer.comment);
                        // Dates are sent as eight digits, year then month then day, with no
                        // separators.
                        headers.Add(Sale.expectedShipDate.ToString("yyyyMMdd"));
                        headers.Add(Sale.reference);
                        headers.Add(Sale.poNumber);
                        headers.Add(Sale.shipVia);
                        // Boolean flags travel as the strings "1" and "0".
                        headers.Add(Sale.disAmtOver ? "1" : "0");
                        headers.Add(Sale.docDiscIncludedMisc ? "1" : "0");
                        headers.Add(Sale.docDiscPer.ToString());
                        // Rounds the document discount to the customer's decimal count, with
                        // midpoints away from zero. For example, 12.345 with decimals 2 becomes
                        // 12.35, where the default banker's rounding would give 12.34.
                        headers.Add(Math.Round(Sale.docDiscAmt, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero).ToString());
                        headers.Add(Sale.docShipDate.ToString("yyyyMMdd"));
                        // Sends an empty code when the customer has no ship locations. Otherwise
                        // it uses the entry at lastLocPos, which must be a valid index into
                        // shipLocation.
                        headers.Add(Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode);
                        // The other branch sends an empty string in this same column.
                        headers.Add(Utility.defaultLocation);
                        headers.Add("0");
                        headers.Add(Utility.selectedCustomer.shipmentContact);
                        headers.Add(Utility.selectedCustomer.shipmentPhone);
                        headers.Add(Utility.selectedCustomer.shipmentFax);
                        headers.Add(Utility.selectedCustomer.shipmentEmail);
                        headers.Add(Utility.selectedCustomer.shipmentContactPhone);
                        headers.Add(Utility.selectedCustomer.shipmentContactFax);
                        headers.Add(Utility.selectedCustomer.shipmentContactEmail);
                        // The salesperson block always adds eleven values: a flag, five codes and
                        // five percentages. Only a kept quotation that has invInfo sends flag "1"
                        // with its codes and percentages. Both other cases send "0" and ten empty
                        // strings, so the column count stays the same.
                        if (keepQuotCheckBox.IsChecked)
                        {
                            if (Sale.invInfo != null)
                            {
                                headers.Add("1");
                                headers.Add(Sale.invInfo.salesPersonCode1);
                                headers.Add(Sale.invInfo.salesPersonCode2);
                                headers.Add(Sale.invInfo.salesPersonCode3);
                                headers.Add(Sale.invInfo.salesPersonCode4);
                                headers.Add(Sale.invInfo.salesPersonCode5);
                                // Concatenating with an empty string turns each percentage into
                                // its string form for the string-only header list.
                                headers.Add(Sale.invInfo.salesPersonPCT1 + "");
                                headers.Add(Sale.invInfo.salesPersonPCT2 + "");
                                headers.Add(Sale.invInfo.salesPersonPCT3 + "");
                                headers.Add(Sale.invInfo.salesPersonPCT4 + "");
                                headers.Add(Sale.invInfo.salesPersonPCT5 + "");
                            }
                            else
                            {
                                headers.Add("0");
                                headers.Add(string.Empty);
                                headers.Add(string.Empty);
                                headers.Add(string.Empty);
                                headers.Add(string.Empty);
                                headers.Add(string.Empty);
                                headers.Add(string.Empty);
                                headers.Add(string.Empty);
                                headers.Add(string.Empty);
                                headers.Add(string.Empty);
                                headers.Add(string.Empty);
                            }
                        }
                        else
                        {
                            headers.Add("0");
                            headers.Add(string.Empty);
                            headers.Add(string.Empty);
                            headers.Add(string.Empty);
                            headers.Add(string.Empty);
                            headers.Add(string.Empty);
                            headers.Add(string.Empty);
                            headers.Add(string.Empty);
                            headers.Add(string.Empty);
                            headers.Add(string.Empty);
                            headers.Add(string.Empty);

                        }
                        // AddRowToTable returns the table, and the returned instance replaces the
                        // local one.
                        headersHistory = DataTableHelper.AddRowToTable(headersHistory, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes, headers);
                        string itemCommitQtyStr = string.Empty;
                        // Defaults mean that when the stock check is skipped, itemCommitQtyStr
                        // stays empty and the post goes ahead with no prompt.
                        bool commitQtyIfNegative = true;
                        // Stock is checked in two cases: a fresh document whose target is not a
                        // quotation, or a quotation that is not in edit mode. A fresh document
                        // targeted as a quotation skips the check.
                        if ((Sale.currentDocType == -1 && Utility.nextPostDocType != SALE_STAGE_QUOTATION) ||
                            (Sale.currentDocType == SALE_STAGE_QUOTATION && !Sale.isEdit))
                        {
                            // Cleared before the check runs. The check returns a pair: Item1 says
                            // whether going negative is allowed, and Item2 holds the text listing
                            // affected items.
                            RightQtyAndCommitQty = null;
                            var qtyCheck = await SaleItemCollectionQtyAndCommitQtyCheck();
                            commitQtyIfNegative = qtyCheck.Item1;
                            itemCommitQtyStr = qtyCheck.Item2;
                        }
                        bool goNext = false;
                        // Three outcomes. Empty text proceeds. Non-empty text with Item1 true
                        // shows a warning the user can accept or cancel. Non-empty text with Item1
                        // false shows an error and stops. Both stopping paths turn off the spinner
                        // and clear keepDisablePostButton before returning.
                        if (!string.IsNullOrEmpty(itemCommitQtyStr))
                        {
                            if (commitQtyIfNegative)
                            {
                                bool result1 = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_followingItemWillbeNegative + System.Environment.NewLine + itemCommitQtyStr, StringResources.prompt_ok, StringResources.prompt_cancel);
                                if (result1) goNext = true;
                                else
                                {
                                    progress.Off();
                                    keepDisablePostButton = false;
                                    return;
                                }
                            }
                            else
                            {
                                await DisplayAlert(StringResources.prompt_error, StringResources.err_followingItemNotEnoughStock + System.Environment.NewLine + itemCommitQtyStr, StringResources.prompt_ok);
                                progress.Off();
                                keepDisablePostButton = false;
                                return;
                            }
                        }
                        else
                        {
                            goNext = true;
                        }

                        // For a kept quotation, the document is treated as new (-1). The INQ_
                        // stage target is translated to the matching SALE_ stage, so the service
                        // receives a SALE_ stage value. Any other target value is left unchanged.
                        // This runs only after the stock check has passed, because the failing
                        // outcomes return above.
                        if (Sale.currentDocType == SALE_STAGE_QUOTATION && keepQuotCheckBox.IsChecked)
                        {
                            Sale.currentDocType = -1;
                            if (Utility.nextPostDocType == INQ_STAGE_ORDER)
                                Utility.nextPostDocType = SALE_STAGE_ORDER;
                            else if (Utility.nextPostDocType == INQ_STAGE_SHIP)
                                Utility.nextPostDocType = SALE_STAGE_SHIPMENT;
                            else if (Utility.nextPostDocType == INQ_STAGE_SHIP_INVOICE)
                                Utility.nextPostDocType = SALE_STAGE_INVOICE;
                        }

                        // goNext is always true here, since both outcomes that leave it false
                        // return above.
                        if (goNext)
                        {
                            // Sends the header table, the item collection, the company, the target
                            // stage, the user, the signature text and the database id. The result
                            // is the posted document, or null.
                            postedInvoice = await WS.MSPostOEInvoiceWithHeaders(headersHistory,
                                Utility.saleItemCollection, WS.currentCompanyName, Utility.nextPostDocType,
                                WS.currentUser, Utility.SignString, WS.currentDBID);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Unlike the other branch, this path returns right after the alert, so
                        // nothing below runs.
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                        progress.Off();
                        return;
                    }
                    progress.Off();

                    // A null result falls to the else, which shows errMsg if it holds text.
                    if (postedInvoice != null)
                    {
                        try
                        {
                            // Marks post-processing for the duration of this block. The finally
                            // clears it even on the early return below or if an awaited alert or
                            // popup throws.
                            isAfterPostedProcessing = true;
                            Sale.hasEdit = false;
                            // Sale.invoice and the discount fields are replaced before the error
                            // check below, so they hold the service's values even when an error
                            // message stops the rest.
                            Sale.invoice = postedInvoice;
                            Sale.docDiscIncludedMisc = postedInvoice.docDiscIncludedMisc;
                            Sale.docDiscPer = (decimal)postedInvoice.docDiscPer;
                            Sale.docDiscAmt = (decimal)postedInvoice.docDiscAmt;
                            if(Sale.currentDocType != SALE_STAGE_QUOTATION) Sale.disAmtOver = false;

                            // An error message on a document that is not on hold is only
                            // displayed. The page is not marked posted, and control leaves through
                            // the finally to re-enable the checkbox.
                            if (Sale.invoice.errorMsg != "" && !Sale.invoice.onHold)
                            {
                                await DisplayAlert(StringResources.prompt_message, Sale.invoice.errorMsg, StringResources.prompt_ok);
                            }
                            else
                            {
                                // A document on hold shows its errorMsg as a warning but is still
                                // processed as posted. Otherwise an optional warning is shown,
                                // followed by the success message with the invoice number.
                                if (Sale.invoice.onHold)
                                {
                                    await DisplayAlert(StringResources.prompt_warn, Sale.invoice.errorMsg, StringResources.prompt_ok);
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(Sale.invoice.WarnMessage))
                                    {
                                        await DisplayAlert(StringResources.prompt_message, Sale.invoice.WarnMessage, StringResources.prompt_ok);
                                    }
                                    await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_successPost_ord, postedInvoice.invoiceNo), StringResources.prompt_ok);
                                }
                                // Clears Utility.StockInfoDict so stock details are fetched again
                                // rather than reused from before the post.
                                Utility.StockInfoDict.Clear();
                                UpdateDisplayDocNo(postedInvoice.docNo);
                                isPosted = true;
                                Sale.isPosted = true;
                                SetAutoCalcTaxTapped();
                                // Switches the shared sale type to SALE_TYPE_OE unless the target
                                // was a quotation.
                                if (Utility.nextPostDocType != SALE_STAGE_QUOTATION) Utility.currentType = SALE_TYPE_OE;
                                // Without a hold, the document takes the target stage as its type.
                                // With a hold, it becomes an order in edit mode in both the page
                                // and the shared Sale flags.
                                if (!Sale.invoice.onHold) Sale.currentDocType = Utility.nextPostDocType;
                                else
                                {
                                    Sale.currentDocType = SALE_STAGE_ORDER;
                                    isEdit = true;
                                    Sale.isEdit = true;
                                }
                                // A document type of 2 combined with WS.OEPAYMAL puts the page in
                                // payment-only mode. Every other case makes it view-only.
                                if (Sale.currentDocType == 2 && WS.OEPAYMAL)
                                    isPaymentOnly = true;
                                else
                                    isViewOnly = true;

                                // In this branch the plain and "All" totals both take the same
                                // invoice values. The other branch fills the "All" totals from
                                // postedInvoice's own fields instead.
                                Sale.invInfo.netTotal = Sale.invoice.subTotal;
                                Sale.invInfo.netTotalAll = Sale.invoice.subTotal;
                                Sale.invInfo.taxTotal = Sale.invoice.tax;
                                Sale.invInfo.taxTotalAll = Sale.invoice.tax;
                                Sale.tax = (decimal)Sale.invoice.tax;
                                Sale.invInfo.total = Sale.invoice.netTotal;
                                Sale.invInfo.totalAll = Sale.invoice.netTotal;
                                clickedPaymentButton = false;

                                // For an order, each line's outstanding quantity and unit start
                                // equal to its quantity and unit.
                                if (Sale.currentDocType == SALE_STAGE_ORDER)
                                {
                                    foreach (var item in Utility.saleItemCollection)
                                    {
                                        item.outStandingQty = item.quantity;
                                        item.outStandingUom = item.uom;
                                    }
                                }

                                // The refresh calls run after all the state changes above, so they
                                // see the posted state and the new totals.
                                OnAppearing();
                                refreshsummary();
                                ResetToolBarItems();
                                UpdateOrderTotals();
                                RefreshOrderPane();

                                // disable Post button
                                PostButton.IsEnabled = false;
                                OKButton.IsEnabled = false;
                                CommitAllButton.IsEnabled = false;
                                UnCommitAllButton.IsEnabled = false;
                                // Commit and lot/serial buttons are recomputed from the new state.
                                // Auto-assign stays enabled only while lots or serials are not
                                // fully assigned.
                                RightCommitButton.IsVisible = this.IsRightCommitVisible();
                                AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
                                if (AutoAssignLotSerialButton.IsVisible) AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                                // The payment page opens only when OEPAYMAL is set, the document
                                // is not a quotation and it is not on hold. Every other case opens
                                // the print/send popup.
                                if (WS.OEPAYMAL && Sale.currentDocType != SALE_STAGE_QUOTATION && !Sale.invoice.onHold)
                                {
                                    await PopupHelper.PushAsync(this, new PaymentPage(this), true);
                                }
                                else
                                {
                                    await PopupHelper.PushAsync(this, new PosPrintSendPopup(), true);
                                }
                                ReceiptButton.IsEnabled = true;
                                keepQuotCheckBox.IsEnabled = true;
                                ShipAllButton.IsEnabled = false;
                                // Returns after re-enabling the checkbox itself, so the trailing
                                // enable at the end of the method is not needed on this path.
                                return;
                            }
                        }
                        finally
                        {
                            isAfterPostedProcessing = false;
                        }
                    }
                    else
                    {
                        // errMsg is a page field, shown here without ParseError. The other branch
                        // passes it through ParseError.
                        if (!string.IsNullOrEmpty(errMsg))
                        {
                            await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_ok);
                        }
                        keepQuotCheckBox.IsEnabled = true;
                        return;
                    }
                }
                else
                {
                    // Posts a shipment or invoice against the current Sale.invoice shipNo and
                    // orderNo, sending both the sale items and the removed items.
                    postedInvoice = null;
                    progress.On();
                    try
                    {
                        // Uses the same column layout as the create branch, so these Add calls
                        // must keep the same count and order.
                        var headersHistory = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);
                        var headers = new List<string>();
                        headers.Add(Utility.selectedCustomer.customerId);
                        headers.Add(Utility.selectedCustomer.getPriceList());
                        headers.Add(Utility.selectedCustomer.shipmentName);
                        headers.Add(Utility.selectedCustomer.shipmentAddress1);
                        headers.Add(Utility.selectedCustomer.shipmentAddress2);
                        headers.Add(Utility.selectedCustomer.shipmentAddress3);
                        headers.Add(Utility.selectedCustomer.shipmentAddress4);
                        headers.Add(Utility.selectedCustomer.shipmentCity);
                        headers.Add(Utility.selectedCustomer.shipmentState);
                        headers.Add(Utility.selectedCustomer.shipmentPostal);
                        headers.Add(Utility.selectedCustomer.shipmentCountry);
                        headers.Add(Utility.selectedCustomer.comment);
                        headers.Add(Sale.expectedShipDate.ToString("yyyyMMdd"));
                        headers.Add(Sale.reference);
                        headers.Add(Sale.poNumber);
                        headers.Add(Sale.shipVia);
                        headers.Add(Sale.disAmtOver ? "1" : "0");
                        headers.Add(Sale.docDiscIncludedMisc ? "1" : "0");
                        headers.Add(Sale.docDiscPer.ToString());
                        headers.Add(Math.Round(Sale.docDiscAmt, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero).ToString());
                        headers.Add(Sale.docShipDate.ToString("yyyyMMdd"));
                        headers.Add(Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode);
                        // The default-location column is left empty here.
                        headers.Add(string.Empty);
                        headers.Add("0");
                        headers.Add(Utility.selectedCustomer.shipmentContact);
                        headers.Add(Utility.selectedCustomer.shipmentPhone);
                        headers.Add(Utility.selectedCustomer.shipmentFax);
                        headers.Add(Utility.selectedCustomer.shipmentEmail);
                        headers.Add(Utility.selectedCustomer.shipmentContactPhone);
                        headers.Add(Utility.selectedCustomer.shipmentContactFax);
                        headers.Add(Utility.selectedCustomer.shipmentContactEmail);
                        // The salesperson block is always the "0" flag and ten empty strings,
                        // keeping the eleven trailing columns.
                        headers.Add("0");
                        headers.Add(string.Empty);
                        headers.Add(string.Empty);
                        headers.Add(string.Empty);
                        headers.Add(string.Empty);
                        headers.Add(string.Empty);
                        headers.Add(string.Empty);
                        headers.Add(string.Empty);
                        headers.Add(string.Empty);
                        headers.Add(string.Empty);
                        headers.Add(string.Empty);
                        headersHistory = DataTableHelper.AddRowToTable(headersHistory, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes, headers);
                        string itemCommitQtyStr = string.Empty;
                        bool commitQtyIfNegative = true;
                        // Stock is checked whenever the current document is a quotation or an
                        // order, regardless of edit mode.
                        if (Sale.currentDocType == SALE_STAGE_QUOTATION || Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                        {
                            RightQtyAndCommitQty = null;
                            var qtyCheck = await SaleItemCollectionQtyAndCommitQtyCheck();
                            commitQtyIfNegative = qtyCheck.Item1;
                            itemCommitQtyStr = qtyCheck.Item2;
                        }
                        bool goNext = false;
                        if (!string.IsNullOrEmpty(itemCommitQtyStr))
                        {
                            if (commitQtyIfNegative)
                            {
                                bool result1 = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_followingItemWillbeNegative + System.Environment.NewLine + itemCommitQtyStr, StringResources.prompt_ok, StringResources.prompt_cancel);
                                if (result1) goNext = true;
                                else
                                {
                                    progress.Off();
                                    keepDisablePostButton = false;
                                    return;
                                }
                            }
                            else
                            {
                                await DisplayAlert(StringResources.prompt_error, StringResources.err_followingItemNotEnoughStock + System.Environment.NewLine + itemCommitQtyStr, StringResources.prompt_ok);
                                progress.Off();
                                keepDisablePostButton = false;
                                return;
                            }
                        }
                        else
                        {
                            goNext = true;
                        }

                        if (goNext)
                        {
                            // A non-empty signature selects the signing variant of the service,
                            // which takes SignString as an extra argument. Otherwise the arguments
                            // are the same.
                            if (Utility.SignString.Length > 0)
                            {
                                postedInvoice = await WS.MSOEInvInqPostShipOrInvSign(Sale.invoice.shipNo, Sale.invoice.orderNo, WS.currentCompanyName, Utility.nextPostDocType, WS.currentUser, headersHistory, Utility.saleItemCollection, Utility.removedItemCollection, Utility.SignString);
                            } else {
                                postedInvoice = await WS.MSOEInvInqPostShipOrInv(Sale.invoice.shipNo, Sale.invoice.orderNo, WS.currentCompanyName, Utility.nextPostDocType, WS.currentUser, headersHistory, Utility.saleItemCollection, Utility.removedItemCollection);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Execution continues after this alert. The spinner is turned off below,
                        // postedInvoice stays null and the errMsg check at the end still runs.
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    }
                    progress.Off();

                    if (postedInvoice != null)
                    {
                        try
                        {
                            isAfterPostedProcessing = true;
                            Sale.hasEdit = false;
                            Sale.invoice = postedInvoice;
                            Sale.docDiscIncludedMisc = postedInvoice.docDiscIncludedMisc;
                            Sale.docDiscPer = (decimal)postedInvoice.docDiscPer;
                            Sale.docDiscAmt = (decimal)postedInvoice.docDiscAmt;
                            // The discount-amount override is always cleared after posting on this
                            // path.
                            Sale.disAmtOver = false;

                            // Without a hold, getInvoicePostFlagByPostParam maps the requested
                            // stage to the resulting document type. With a hold, the document
                            // stays an order of type OE in edit mode, and for ship or
                            // ship-and-invoice targets a note is appended to errorMsg.
                            if (!Sale.invoice.onHold) Sale.currentDocType = Utility.getInvoicePostFlagByPostParam(Utility.nextPostDocType);
                            else
                            {
                                Sale.currentDocType = SALE_STAGE_ORDER;
                                Utility.currentType = SALE_TYPE_OE;
                                if (Utility.nextPostDocType == INQ_STAGE_SHIP || Utility.nextPostDocType == INQ_STAGE_SHIP_INVOICE)
                                    Sale.invoice.errorMsg += " So can not to do further action (shipment and/or invoice)";
                                isEdit = true;
                                Sale.isEdit = true;
                            }
                            // Only an invoice allows payment-only mode here. Every other type
                            // becomes view-only.
                            if (Sale.currentDocType == SALE_STAGE_INVOICE)
                                isPaymentOnly = true;
                            else
                                isViewOnly = true;

                            // The plain totals come from Sale.invoice, and the "All" totals come
                            // from postedInvoice's corresponding fields.
                            Sale.invInfo.netTotal = Sale.invoice.subTotal;
                            Sale.invInfo.netTotalAll = postedInvoice.netTotalAll;
                            Sale.invInfo.taxTotal = Sale.invoice.tax;
                            Sale.invInfo.taxTotalAll = postedInvoice.taxTotalAll;
                            Sale.tax = (decimal)Sale.invoice.tax;
                            Sale.invInfo.total = Sale.invoice.netTotal;
                            Sale.invInfo.totalAll = postedInvoice.totalAll;

                            // Reconciles document numbers. An order uses its order number as its
                            // ship number and copies it into invInfo. A shipment looks up its
                            // order by ship number. Anything else takes the order number from
                            // invInfo.
                            if (Sale.currentDocType == SALE_STAGE_ORDER)
                            {
                                Sale.invoice.shipNo = Sale.invoice.orderNo; //ship no == order now
                                Sale.invInfo.orderNo = Sale.invoice.orderNo;
                            }
                            else if (Sale.currentDocType == SALE_STAGE_SHIPMENT)
                            {
                                progress.On();
                                try
                                {
                                    // A failed lookup is only shown as an alert, and orderNo keeps
                                    // its previous value.
                                    Sale.invoice.orderNo = (await SearchActivity.SearchOrderByShipNo(Sale.invoice.shipNo));
                                }
                                catch (Exception ex)
                                {
                                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                                }
                                progress.Off();
                            }
                            else
                            {
                                Sale.invoice.orderNo = Sale.invInfo.orderNo;
                            }
                            // Chooses the number shown in the success message: invoice, shipment
                            // or order number. For any other document type it stays empty.
                            string search = "";
                            if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE) search = Sale.invoice.invoiceNo;
                            else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT) search = Sale.invoice.shipNo;
                            else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER) search = Sale.invoice.orderNo;

                            // A hold shows only the warning. Otherwise an optional warning is
                            // shown, then either errorMsg or the success message. Unlike the
                            // create branch, an errorMsg here does not stop the posted-state
                            // updates that follow.
                            if (Sale.invoice.onHold)
                            {
                                await DisplayAlert(StringResources.prompt_warn, Sale.invoice.errorMsg, StringResources.prompt_ok);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(Sale.invoice.WarnMessage))
                                {
                                    await DisplayAlert(StringResources.prompt_message, Sale.invoice.WarnMessage, StringResources.prompt_ok);
                                }
                                if (Sale.invoice.errorMsg != "")
                                {
                                    await DisplayAlert(StringResources.prompt_message, Sale.invoice.errorMsg, StringResources.prompt_ok);
                                }
                                else
                                {
                                    await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_successPost_ord, search), StringResources.prompt_ok);
                                }
                            }
                            Utility.StockInfoDict.Clear();
                            UpdateDisplayDocNo(Sale.invoice.docNo);

                            // Orders start with outstanding quantity and unit equal to quantity
                            // and unit, as in the create branch.
                            if (Sale.currentDocType == SALE_STAGE_ORDER)
                            {
                                foreach (var item in Utility.saleItemCollection)
                                {
                                    item.outStandingQty = item.quantity;
                                    item.outStandingUom = item.uom;
                                }
                            }

                            // Pickers are reinitialised before OnAppearing and the toolbar reset,
                            // so those run against the refreshed pickers.
                            initPicker();
                            OnAppearing();
                            ResetToolBarItems();
                            OKButton.IsEnabled = false;
                            CommitAllButton.IsEnabled = false;
                            UnCommitAllButton.IsEnabled = false;
                            RightCommitButton.IsVisible = this.IsRightCommitVisible();
                            AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
                            if (AutoAssignLotSerialButton.IsVisible) AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                            refreshsummary();
                            clickedPaymentButton = false;

                            // A payment or print popup appears only for orders, shipments and
                            // invoices, and the payment page additionally needs OEPAYMAL and no
                            // hold.
                            if (Sale.currentDocType == SALE_STAGE_ORDER || Sale.currentDocType == SALE_STAGE_SHIPMENT || Sale.currentDocType == SALE_STAGE_INVOICE)
                            {
                                if (WS.OEPAYMAL && !Sale.invoice.onHold)
                                {
                                    await PopupHelper.PushAsync(this, new PaymentPage(this), true);
                                }
                                else
                                {
                                    await PopupHelper.PushAsync(this, new PosPrintSendPopup(), true);
                                }
                            }
                            // Removes the page just below this one when there are more than two
                            // pages. For example, a stack of three pages loses the one at index 1,
                            // so going back skips it.
                            if (Navigation.NavigationStack.Count > 2)
                            {
                                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                            }
                            // Totals and the order pane are refreshed after any popup has been
                            // awaited.
                            UpdateOrderTotals();
                            RefreshOrderPane();
                            check_download = false;
                            ReceiptButton.IsEnabled = true;
                            // Marks the document posted in both the page and the shared Sale
                            // state, then locks Post and Ship All while re-enabling the checkbox.
                            isPosted = true;
                            Sale.isPosted = true;

                            SetAutoCalcTaxTapped();
                            PostButton.IsEnabled = false;
                            keepQuotCheckBox.IsEnabled = true;
                            ShipAllButton.IsEnabled = false;
                            return;
                        }
                        finally
                        {
                            isAfterPostedProcessing = false;
                        }
                    }
                    // Reached only when no document was returned. errMsg is passed through
                    // ParseError before display.
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(errMsg), StringResources.prompt_ok);
                    }
                }
                // Re-enables the checkbox after any confirmed post that did not return early,
                // including error outcomes.
                keepQuotCheckBox.IsEnabled = true;
            }
            else
            {
                // On cancel, PostButton is re-enabled through the main-thread dispatcher.
                Device.BeginInvokeOnMainThread(() =>
                {
                    PostButton.IsEnabled = true;
                });
            }
        }
    }
}
