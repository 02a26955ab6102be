/*
 * Posts the sale shown on this point-of-sale page to the back end after the user confirms, then
 * switches the page into a posted, view-only or payment state. PostTask takes one of two paths.
 * New documents and kept quotations go through WS.MSPostOEInvoiceWithHeaders, and every other
 * document goes through the MSOEInvInqPostShipOrInv calls with its existing shipment and order
 * numbers. Both paths build the same one-row header table from Utility.selectedCustomer and Sale,
 * run a stock-limitation check for some stages, and on success write the returned PostedInvoice
 * back into Sale before refreshing totals, buttons and popups. State is shared through Utility,
 * Sale and the page's own flags, such as isPosted, isViewOnly, isPaymentOnly and
 * isAfterPostedProcessing.
 */
using Newtonsoft.Json;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SalesAnywhere.Model.Functional.Utility;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Declining the confirmation only re-enables PostButton. Confirming runs one of two post
        /// paths, chosen by Sale.currentDocType and the keep-quotation check box. Each path manages
        /// its own alerts and progress indicator. On success the page is left in a posted state;
        /// when the service returns nothing, the check box is re-enabled. Several early returns,
        /// such as cancelling the stock warning, stop before either happens.
        /// </summary>
        public async Task PostTask()
        {
            // DisplayAlert with both accept and cancel text returns true only when the accept
            // button is tapped; false falls through to the final else, which re-enables
            // PostButton.
            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_proceedPost,
                    StringResources.prompt_confirm, StringResources.prompt_cancel))
            {
                // *** Reset the shipping method and the PO # to what user entered on the screen
                // *** because users may have changed it after the invoice has been downloaded.
                Sale.shipVia = shipViaPicker.SelectedItem == null ? null : (shipViaPicker.SelectedItem as ShipVia).Code;
                // The PO number and reference are taken from the text boxes as they are now,
                // replacing whatever was downloaded with the document.
                Sale.poNumber = poNoInput.Text;
                Sale.reference = referenceInput.Text;

                //Prevent click back event when post not done
                keepQuotCheckBox.IsEnabled = false;

                // The first path handles a brand-new document (currentDocType -1) or a quotation
                // being converted while the keep-quotation box is checked. Every other stage goes
                // to the second path, including a quotation with the box unchecked.
                if (Sale.currentDocType == -1 || (Sale.currentDocType == SALE_STAGE_QUOTATION && keepQuotCheckBox.IsChecked))
                {
                    // Post an invoice.
                    PostedInvoice temp = null;
                    // The progress indicator is switched off on each exit from the try block
                    // below: both stock-check returns, the exception branch, and before the result
                    // handling.
                    progress.On();
                    // Any exception from building the header, the stock check or the post is kept
                    // here instead of propagating, so the alert and progress handling below run in
                    // one place.
                    Exception ex = null;
                    try
                    {
                        // Header values are added in a fixed order and handed to AddRowToTable
                        // together with PostConfig.oeHeadersCols and oeHeadersTypes. The second
                        // path builds the same sequence, so adding, dropping or moving an entry
                        // here needs the matching change there and must stay in step with those
                        // column lists.
                        var headerTable = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);
                        var headerArr = new List<string>();
                        headerArr.Add(Utility.selectedCustomer.customerId);
                        headerArr.Add(Utility.selectedCustomer.getPriceList());
                        headerArr.Add(Utility.selectedCustomer.shipmentName);
                        headerArr.Add(Utility.selectedCustomer.shipmentAddress1);
                        headerArr.Add(Utility.selectedCustomer.shipmentAddress2);
                        headerArr.Add(Utility.selectedCustomer.shipmentAddress3);
                        headerArr.Add(Utility.selectedCustomer.shipmentAddress4);
                        headerArr.Add(Utility.selectedCustomer.shipmentCity);
                        headerArr.Add(Utility.selectedCustomer.shipmentState);
                        headerArr.Add(Utility.selectedCustomer.shipmentPostal);
                        headerArr.Add(Utility.selectedCustomer.shipmentCountry);
                        headerArr.Add(Utility.selectedCustomer.comment);
                        // Dates are sent as eight-digit year-month-day strings with no separators.
                        headerArr.Add(Sale.expectedShipDate.ToString("yyyyMMdd"));
                        headerArr.Add(Sale.reference);
                        headerArr.Add(Sale.poNumber);
                        headerArr.Add(Sale.shipVia);
                        // Boolean header flags are sent as the strings "1" and "0".
                        headerArr.Add(Sale.disAmtOver ? "1" : "0");
                        headerArr.Add(Sale.docDiscIncludedMisc ? "1" : "0");
                        headerArr.Add(Sale.docDiscPer.ToString());
                        // The document discount amount is rounded to the customer's number of
                        // decimals, with halves rounded away from zero. For example, 12.345 with 2
                        // decimals gives 12.35, where the default banker's rounding would give
                        // 12.34.
                        headerArr.Add(
                            Math.Round(Sale.docDiscAmt,
                                Convert.ToInt32(Utility.selectedCustomer.decimals),
                                MidpointRounding.AwayFromZero).ToString());

                        headerArr.Add(Sale.docShipDate.ToString("yyyyMMdd"));
                        // With no ship locations, an empty code is sent. Otherwise the entry at
                        // lastLocPos is used, which must be a valid position in shipLocation; if
                        // it is not, the lookup throws and the catch below reports the error.
                        headerArr.Add(Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode);
                        // Only this first path sends defaultLocation in the spmTskCode slot; the
                        // second path sends an empty string there.
                        headerArr.Add(defaultLocation);                // spmTskCode
                        headerArr.Add("0");   // Address Override Flag
                        headerArr.Add(Utility.selectedCustomer.shipmentContact);
                        headerArr.Add(Utility.selectedCustomer.shipmentPhone);
                        headerArr.Add(Utility.selectedCustomer.shipmentFax);
                        headerArr.Add(Utility.selectedCustomer.shipmentEmail);
                        headerArr.Add(Utility.selectedCustomer.shipmentContactPhone);
                        headerArr.Add(Utility.selectedCustomer.shipmentContactFax);
                        headerArr.Add(Utility.selectedCustomer.shipmentContactEmail);
                        // When converting inquiry with 2 or more persons assigned to Sales Person tab, It will show Each sales person percentage as zero.
                        // Reason : Starting from the second sales person iteration, invInfo sales person percentages were not carved up, but were set to zero,
                        // Passing Down to Web Service causes Back End Error when process salesperson retrieval.
                        // Solution : Process AR0004 Sales Person Records in single header field arr.
                        if (keepQuotCheckBox.IsChecked)
                        {
                            // The salesperson block is always eleven entries: a flag, then five
                            // codes, then five percentages. It is filled from Sale.invInfo only
                            // when the keep box is checked and invInfo exists. Otherwise the flag
                            // is "0" and the ten slots are empty, which keeps the row the same
                            // width.
                            if (Sale.invInfo != null)
                            {
                                headerArr.Add("1");
                                headerArr.Add(Sale.invInfo.salesPersonCode1);
                                headerArr.Add(Sale.invInfo.salesPersonCode2);
                                headerArr.Add(Sale.invInfo.salesPersonCode3);
                                headerArr.Add(Sale.invInfo.salesPersonCode4);
                                headerArr.Add(Sale.invInfo.salesPersonCode5);
                                headerArr.Add(Sale.invInfo.salesPersonPCT1.ToString());
                                headerArr.Add(Sale.invInfo.salesPersonPCT2.ToString());
                                headerArr.Add(Sale.invInfo.salesPersonPCT3.ToString());
                                headerArr.Add(Sale.invInfo.salesPersonPCT4.ToString());
                                headerArr.Add(Sale.invInfo.salesPersonPCT5.ToString());
                            }
                            else
                            {
                                headerArr.Add("0");
                                headerArr.Add(string.Empty);
                                headerArr.Add(string.Empty);
                                headerArr.Add(string.Empty);
                                headerArr.Add(string.Empty);
                                headerArr.Add(string.Empty);
                                headerArr.Add(string.Empty);
                                headerArr.Add(string.Empty);
                                headerArr.Add(string.Empty);
                                headerArr.Add(string.Empty);
                                headerArr.Add(string.Empty);

                            }
                        }
                        else
                        {
                            // With the keep box unchecked, no salesperson data is sent, even when
                            // Sale.invInfo is set.
                            headerArr.Add("0");
                            headerArr.Add(string.Empty);
                            headerArr.Add(string.Empty);
                            headerArr.Add(string.Empty);
                            headerArr.Add(string.Empty);
                            headerArr.Add(string.Empty);
                            headerArr.Add(string.Empty);
                            headerArr.Add(string.Empty);
                            headerArr.Add(string.Empty);
                            headerArr.Add(string.Empty);
                            headerArr.Add(string.Empty);

                        }
                        // The returned table replaces headerTable and is the single header row
                        // posted with the item lines.
                        headerTable = DataTableHelper.AddRowToTable(headerTable, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes, headerArr);
                        var stockLimitationError = string.Empty;
                        // This defaults to true. When the stock check is skipped,
                        // stockLimitationError stays empty, so the flag is never read.
                        bool isFullyFailDueToSLReason = true;
                        // && binds tighter than ||, so the check runs in two cases: a new document
                        // whose target stage is not a quotation, or a quotation not in edit mode.
                        // For example, a new document with nextPostDocType equal to
                        // SALE_STAGE_QUOTATION skips the check.
                        if (Sale.currentDocType == -1 && nextPostDocType != SALE_STAGE_QUOTATION || (Sale.currentDocType == SALE_STAGE_QUOTATION && !Sale.isEdit))
                        {
                            // RightQtyAndCommitQty is cleared before the check runs, so no value
                            // from an earlier post is left in it.
                            RightQtyAndCommitQty = null;
                            (isFullyFailDueToSLReason, stockLimitationError) = await SaleItemCollectionQtyAndCommitQtyCheck();
                        }
                        var isValidToContinue = false;
                        // There are three outcomes. An empty message continues. A message with
                        // isFullyFailDueToSLReason true asks whether to post even though the
                        // listed items will go negative. A message with it false stops with the
                        // list of items lacking stock.
                        if (!string.IsNullOrEmpty(stockLimitationError))
                        {
                            if (isFullyFailDueToSLReason)
                            {
                                var answer = await DisplayAlert(StringResources.prompt_warn, $"{StringResources.warn_followingItemWillbeNegative}{Environment.NewLine}{stockLimitationError}", StringResources.prompt_ok, StringResources.prompt_cancel);
                                if (answer)
                                {
                                    isValidToContinue = true;
                                }
                                else
                                {
                                    // Cancelling the warning stops the post: the progress
                                    // indicator goes off, keepDisablePostButton is cleared, and
                                    // nothing is sent.
                                    progress.Off();
                                    keepDisablePostButton = false;
                                    return;
                                }
                            }
                            else
                            {
                                // This is the hard stop. The message lists the items without
                                // enough stock, the indicator goes off, and nothing is posted.
                                await DisplayAlert(StringResources.prompt_error, $"{StringResources.err_followingItemNotEnoughStock}{Environment.NewLine}{stockLimitationError}", StringResources.prompt_ok);
                                progress.Off();
                                keepDisablePostButton = false;
                                return;
                            }
                        }
                        else
                        {
                            isValidToContinue = true;
                        }

                        // Converting a kept quotation resets currentDocType to -1 and maps the
                        // inquiry stage in nextPostDocType to its sale stage; for example,
                        // INQ_STAGE_SHIP becomes SALE_STAGE_SHIPMENT. Any other value is left
                        // unchanged. This runs before the post, so the mapped stage is what the
                        // service receives and what currentDocType takes after success.
                        if (Sale.currentDocType == SALE_STAGE_QUOTATION && keepQuotCheckBox.IsChecked)
                        {
                            //use to check if it is quot
                            //Reset DocType before starting the async function so subsequent page will perform as if new
                            Sale.currentDocType = -1;
                            if (Utility.nextPostDocType == INQ_STAGE_ORDER)
                            {
                                Utility.nextPostDocType = SALE_STAGE_ORDER;
                            }
                            else if (Utility.nextPostDocType == INQ_STAGE_SHIP)
                            {
                                Utility.nextPostDocType = SALE_STAGE_SHIPMENT;
                            }
                            else if (Utility.nextPostDocType == INQ_STAGE_SHIP_INVOICE)
                            {
                                Utility.nextPostDocType = SALE_STAGE_INVOICE;
                            }
                        }

                        if (isValidToContinue)
                        {
                            // The header table, item lines, company, target stage, user, signature
                            // string and database id go to the service in one call. A null result
                            // with no exception is handled further down as a failed post.
                            temp = await WS.MSPostOEInvoiceWithHeaders(headerTable, saleItemCollection, WS.currentCompanyName, Utility.nextPostDocType, WS.currentUser, SignString, WS.currentDBID);
                        }
                    }
                    catch (Exception Excep)
                    {
                        ex = Excep;
                    }

                    // An exception shows its parsed text and leaves the page unposted. If the
                    // quotation conversion above already ran, currentDocType and nextPostDocType
                    // keep their new values.
                    if (ex != null)
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                        progress.Off();
                    }
                    else
                    {
                        progress.Off();

                        // A non-null result is the posted document; everything up to the finally
                        // updates Sale and the page from it.
                        if (temp != null)
                        {
                            try
                            {
                                // isAfterPostedProcessing stays true while the page is refreshed
                                // after the post. The finally clears it, and that also runs on the
                                // early return below.
                                isAfterPostedProcessing = true;
                                Sale.hasEdit = false;
                                Sale.invoice = temp;
                                // The discount values returned by the server replace the ones just
                                // sent; docDiscPer and docDiscAmt are cast to decimal.
                                Sale.docDiscIncludedMisc = temp.docDiscIncludedMisc;
                                Sale.docDiscPer = (decimal)temp.docDiscPer;
                                Sale.docDiscAmt = (decimal)temp.docDiscAmt;
                                // In this path currentDocType is -1 at this point, either from the
                                // start or from the quotation reset above, so disAmtOver is
                                // cleared.
                                if (Sale.currentDocType != SALE_STAGE_QUOTATION)
                                {
                                    Sale.disAmtOver = false;
                                }

                                //If Posting is success there is liklihood that there are some messages to deliver to user
                                //in the form of alert as returned from server (such as StockLimitation)
                                if (Sale.invoice.errorMsg != "" && !Sale.invoice.onHold)
                                {
                                    await DisplayAlert(StringResources.prompt_message, Sale.invoice.errorMsg, StringResources.prompt_ok);
                                    keepQuotCheckBox.IsEnabled = true;
                                    return;

                                }
                                else
                                {
                                    // A document on hold shows errorMsg as a warning. Otherwise
                                    // any WarnMessage is shown first, then the success message
                                    // with the returned invoice number.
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
                                        await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_successPost_ord, temp.invoiceNo), StringResources.prompt_ok);
                                    }
                                }
                                // Utility.StockInfoDict is emptied after each successful post in
                                // this path.
                                Utility.StockInfoDict.Clear();

                                UpdateDisplayDocNo(temp.docNo);

                                isPosted = true;
                                Sale.isPosted = true;
                                SetAutoCalcTaxTapped();
                                if (nextPostDocType != SALE_STAGE_QUOTATION)
                                {
                                    currentType = SALE_TYPE_OE;
                                }

                                // A document that is not on hold moves to the target stage. One on
                                // hold becomes an editable order, whatever stage was requested.
                                if (!Sale.invoice.onHold)
                                {
                                    Sale.currentDocType = nextPostDocType;
                                }
                                else
                                {
                                    Sale.currentDocType = SALE_STAGE_ORDER;
                                    isEdit = true;
                                    Sale.isEdit = true;
                                }

                                // Payment-only mode needs both the literal stage value 2 and
                                // WS.OEPAYMAL; any other result opens the document view-only.
                                if (Sale.currentDocType == 2 && WS.OEPAYMAL)
                                {
                                    isPaymentOnly = true;
                                }
                                else
                                {
                                    isViewOnly = true;
                                }

                                // The invoice's subTotal fills both net-total fields, its tax
                                // fills both tax-total fields and Sale.tax, and its netTotal fills
                                // both total fields. Unlike the second path, the "All" fields are
                                // not read from separate values on the result.
                                Sale.invInfo.netTotal = Sale.invoice.subTotal;
                                Sale.invInfo.netTotalAll = Sale.invoice.subTotal;
                                Sale.invInfo.taxTotal = Sale.invoice.tax;
                                Sale.invInfo.taxTotalAll = Sale.invoice.tax;
                                Sale.tax = (decimal)Sale.invoice.tax;
                                Sale.invInfo.total = Sale.invoice.netTotal;
                                Sale.invInfo.totalAll = Sale.invoice.netTotal;

                                clickedPaymentButton = false;
                                // For an order, each line's outstanding quantity and unit are set
                                // equal to its ordered quantity and unit; for example, a line of 5
                                // EA shows 5 EA outstanding.
                                if (Sale.currentDocType == SALE_STAGE_ORDER)
                                {
                                    foreach (var item in saleItemCollection)
                                    {
                                        item.outStandingQty = item.quantity;
                                        item.outStandingUom = item.uom;
                                    }
                                }

                                // OnAppearing is called directly to rerun the page setup with the
                                // posted state before the summary, toolbar, totals and order pane
                                // are refreshed.
                                OnAppearing();

                                refreshsummary();
                                ResetToolBarItems();
                                UpdateOrderTotals();
                                RefreshOrderPane();
                                // Post, OK and the commit buttons are disabled after posting. The
                                // right-commit and lot/serial buttons are re-evaluated, and
                                // auto-assign is enabled only when FullyAssignLotSerial returns
                                // false.
                                PostButton.IsEnabled = false;
                                OKButton.IsEnabled = false;
                                CommitAllButton.IsEnabled = false;
                                UnCommitAllButton.IsEnabled = false;
                                RightCommitButton.IsVisible = IsRightCommitVisible();
                                AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
                                if (AutoAssignLotSerialButton.IsVisible)
                                {
                                    AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                                }
                                // When WS.OEPAYMAL is set and the document is neither a quotation
                                // nor on hold, PaymentPage opens with this page passed in.
                                // Otherwise the print/send popup opens. The receipt button is
                                // enabled after the push is awaited.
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
                            }
                            finally
                            {
                                isAfterPostedProcessing = false;
                            }           
                        }
                        else
                        {
                            // A null result without an exception shows errMsg, a page field, when
                            // it is set. The check box is then re-enabled so the user can try
                            // again.
                            if (!string.IsNullOrEmpty(errMsg))
                            {
                                await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_ok);
                            }
                            keepQuotCheckBox.IsEnabled = true;
                        }
                    }
                }
                else
                {

                    // The second path posts against the existing document's shipment and order
                    // numbers. Its header matches the first path, except that spmTskCode is empty
                    // and the salesperson block is never filled.
                    PostedInvoice temp = null;
                    progress.On();
                    Exception ex = null;
                    try
                    {
                        var headerTable = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);

                        var headerArr = new List<string>();
                        headerArr.Add(Utility.selectedCustomer.customerId);
                        headerArr.Add(Utility.selectedCustomer.getPriceList());
                        headerArr.Add(Utility.selectedCustomer.shipmentName);
                        headerArr.Add(Utility.selectedCustomer.shipmentAddress1);
                        headerArr.Add(Utility.selectedCustomer.shipmentAddress2);
                        headerArr.Add(Utility.selectedCustomer.shipmentAddress3);
                        headerArr.Add(Utility.selectedCustomer.shipmentAddress4);
                        headerArr.Add(Utility.selectedCustomer.shipmentCity);
                        headerArr.Add(Utility.selectedCustomer.shipmentState);
                        headerArr.Add(Utility.selectedCustomer.shipmentPostal);
                        headerArr.Add(Utility.selectedCustomer.shipmentCountry);
                        headerArr.Add(Utility.selectedCustomer.comment);
                        headerArr.Add(Sale.expectedShipDate.ToString("yyyyMMdd"));
                        headerArr.Add(Sale.reference);
                        headerArr.Add(Sale.poNumber);
                        headerArr.Add(Sale.shipVia);
                        headerArr.Add(Sale.disAmtOver ? "1" : "0");
                        headerArr.Add(Sale.docDiscIncludedMisc ? "1" : "0");
                        headerArr.Add(Sale.docDiscPer.ToString());
                        headerArr.Add(
                            Math.Round(Sale.docDiscAmt,
                                Convert.ToInt32(Utility.selectedCustomer.decimals),
                                MidpointRounding.AwayFromZero).ToString());

                        headerArr.Add(Sale.docShipDate.ToString("yyyyMMdd"));
                        headerArr.Add(Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode);
                        // spmTskCode is sent empty in this path.
                        headerArr.Add(string.Empty);
                        headerArr.Add("0");   // Address Override Flag
                        headerArr.Add(Utility.selectedCustomer.shipmentContact);
                        headerArr.Add(Utility.selectedCustomer.shipmentPhone);
                        headerArr.Add(Utility.selectedCustomer.shipmentFax);
                        headerArr.Add(Utility.selectedCustomer.shipmentEmail);
                        headerArr.Add(Utility.selectedCustomer.shipmentContactPhone);
                        headerArr.Add(Utility.selectedCustomer.shipmentContactFax);
                        headerArr.Add(Utility.selectedCustomer.shipmentContactEmail);
                        // There is no salesperson data: the flag "0" and ten empty slots keep the
                        // row the same width as in the first path.
                        headerArr.Add("0");
                        headerArr.Add(string.Empty);
                        headerArr.Add(string.Empty);
                        headerArr.Add(string.Empty);
                        headerArr.Add(string.Empty);
                        headerArr.Add(string.Empty);
                        headerArr.Add(string.Empty);
                        headerArr.Add(string.Empty);
                        headerArr.Add(string.Empty);
                        headerArr.Add(string.Empty);
                        headerArr.Add(string.Empty);

                        headerTable = DataTableHelper.AddRowToTable(headerTable, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes, headerArr);
                        var stockLimitationError = string.Empty;
                        bool isFullyFailDueToSLReason = true;
                        // Here the stock check runs only when the current document is a quotation
                        // or an order; other stages post without it.
                        if (Sale.currentDocType == SALE_STAGE_QUOTATION || Sale.currentDocType == SALE_STAGE_ORDER)
                        {
                            RightQtyAndCommitQty = null;
                            (isFullyFailDueToSLReason, stockLimitationError) = await SaleItemCollectionQtyAndCommitQtyCheck();
                        }
                        var isValidToContinue = false;
                        // The outcomes match the first path: continue, ask whether to post despite
                        // negative stock, or stop with the list of items lacking stock.
                        if (!string.IsNullOrEmpty(stockLimitationError))
                        {
                            if (isFullyFailDueToSLReason)
                            {
                                var answer = await DisplayAlert(StringResources.prompt_warn, $"{StringResources.warn_followingItemWillbeNegative}{Environment.NewLine}{stockLimitationError}", StringResources.prompt_ok, StringResources.prompt_cancel);
                                if (answer)
                                {
                                    isValidToContinue = true;
                                }
                                else
                                {
                                    progress.Off();
                                    keepDisablePostButton = false;
                                    return;
                                }
                            }
                            else
                            {
                                await DisplayAlert(StringResources.prompt_error, $"{StringResources.err_followingItemNotEnoughStock}{Environment.NewLine}{stockLimitationError}", StringResources.prompt_ok);
                                progress.Off();
                                keepDisablePostButton = false;
                                return;
                            }
                        }
                        else
                        {
                            isValidToContinue = true;
                        }

                        if (isValidToContinue)
                        {
                            // A non-empty Utility.SignString selects the signed variant. Both
                            // calls take the shipment and order numbers from Sale.invoice, the
                            // header table, the current items and removedItemCollection.
                            if (Utility.SignString.Length > 0)
                            {
                                temp = await WS.MSOEInvInqPostShipOrInvSign(Sale.invoice.shipNo, Sale.invoice.orderNo, WS.currentCompanyName, Utility.nextPostDocType, WS.currentUser, headerTable, saleItemCollection, removedItemCollection, SignString);
                            }
                            else
                            {
                                temp = await WS.MSOEInvInqPostShipOrInv(Sale.invoice.shipNo, Sale.invoice.orderNo, WS.currentCompanyName, Utility.nextPostDocType, WS.currentUser, headerTable, saleItemCollection, removedItemCollection);
                            }
                        }
                    }
                    catch (Exception excep)
                    {
                        ex = excep;
                    }

                    // Unlike the first path, the indicator is turned off and the result is checked
                    // even after an exception. ex is reset so it can hold a failure from the
                    // order-number lookup further down.
                    if (ex != null)
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    }
                    ex = null;
                    progress.Off();

                    if (temp != null)
                    {
                        try
                        {
                            isAfterPostedProcessing = true;
                            Sale.hasEdit = false;
                            Sale.invoice = temp;
                            Sale.docDiscIncludedMisc = temp.docDiscIncludedMisc;
                            Sale.docDiscPer = (decimal)temp.docDiscPer;
                            Sale.docDiscAmt = (decimal)temp.docDiscAmt;
                            // disAmtOver is cleared on every successful post in this path.
                            Sale.disAmtOver = false;

                            if (!Sale.invoice.onHold)
                            {
                                // getInvoicePostFlagByPostParam turns the requested post stage
                                // into the stage the document is now in.
                                Sale.currentDocType = getInvoicePostFlagByPostParam(Utility.nextPostDocType);
                            }
                            else
                            {
                                // A result on hold becomes an editable OE order. When a shipment,
                                // or a shipment plus invoice, was requested, a note is appended to
                                // the message shown later saying no further shipping or invoicing
                                // can be done.
                                Sale.currentDocType = SALE_STAGE_ORDER;
                                currentType = SALE_TYPE_OE;
                                if (Utility.nextPostDocType == INQ_STAGE_SHIP || Utility.nextPostDocType == INQ_STAGE_SHIP_INVOICE)//special is history order views
                                {
                                    Sale.invoice.errorMsg = Sale.invoice.errorMsg + " So can not to do further action (shipment and/or invoice)";
                                }

                                isEdit = true;
                                Sale.isEdit = true;
                            }

                            // Here only an invoice opens in payment-only mode, whatever
                            // WS.OEPAYMAL holds; every other stage is view-only.
                            if (Sale.currentDocType == SALE_STAGE_INVOICE)
                            {
                                isPaymentOnly = true;
                            }
                            else
                            {
                                isViewOnly = true;
                            }

                            // Unlike the first path, the "All" totals come from the result's
                            // netTotalAll, taxTotalAll and totalAll. The plain totals come from
                            // subTotal, tax and netTotal.
                            Sale.invInfo.netTotal = Sale.invoice.subTotal;
                            Sale.invInfo.netTotalAll = temp.netTotalAll;
                            Sale.invInfo.taxTotal = Sale.invoice.tax;
                            Sale.invInfo.taxTotalAll = temp.taxTotalAll;
                            Sale.tax = (decimal)Sale.invoice.tax;
                            Sale.invInfo.total = Sale.invoice.netTotal;
                            Sale.invInfo.totalAll = temp.totalAll;

                            // This keeps the order and shipment numbers consistent with the new
                            // stage. A shipment looks up its order number by ship number. Other
                            // stages that are not orders copy the order number from Sale.invInfo.
                            // An order reuses its order number as the ship number and syncs
                            // invInfo.
                            if (Sale.currentDocType != SALE_STAGE_ORDER)
                            {
                                if (Sale.currentDocType == SALE_STAGE_SHIPMENT)
                                {
                                    // The lookup has its own progress indicator and error alert.
                                    // If it throws, Sale.invoice.orderNo keeps the value returned
                                    // by the post.
                                    progress.On();

                                    try
                                    {
                                        Sale.invoice.orderNo = await SearchActivity.SearchOrderByShipNo(Sale.invoice.shipNo);
                                    }
                                    catch (Exception excep)
                                    {
                                        ex = excep;
                                    }

                                    if (ex != null)
                                    {
                                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                                    }

                                    progress.Off();
                                }
                                else
                                {
                                    Sale.invoice.orderNo = Sale.invInfo.orderNo;
                                }
                            }
                            else
                            {
                                Sale.invoice.shipNo = Sale.invoice.orderNo;
                                Sale.invInfo.orderNo = Sale.invoice.orderNo;
                            }
                            // The number in the success message depends on the stage: invoice
                            // number, ship number or order number. Any other stage leaves it
                            // empty.
                            var DocNo = "";
                            if (Sale.currentDocType == SALE_STAGE_INVOICE)
                            {
                                DocNo = Sale.invoice.invoiceNo;
                            }
                            else if (Sale.currentDocType == SALE_STAGE_SHIPMENT)
                            {
                                DocNo = Sale.invoice.shipNo;
                            }
                            else if (Sale.currentDocType == SALE_STAGE_ORDER)
                            {
                                DocNo = Sale.invoice.orderNo;
                            }

                            // Messages follow this order. A document on hold shows errorMsg as a
                            // warning. Otherwise WarnMessage comes first if set, then errorMsg if
                            // non-empty, else the success message. Unlike the first path, a server
                            // message does not stop the rest of the processing.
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
                                    await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_successPost_ord, DocNo), StringResources.prompt_ok);
                                   
                                }
                            }

                            Utility.StockInfoDict.Clear();

                            // The displayed number comes from docNo on the result; DocNo above is
                            // used only in the message.
                            UpdateDisplayDocNo(Sale.invoice.docNo);

                            if (Sale.currentDocType == SALE_STAGE_ORDER)
                            {
                                foreach (var item in saleItemCollection)
                                {
                                    item.outStandingQty = item.quantity;
                                    item.outStandingUom = item.uom;
                                }
                            }

                            // The picker is rebuilt and OnAppearing is rerun, so the page reflects
                            // the posted document before the buttons are set.
                            initPicker();
                            OnAppearing();
                            ResetToolBarItems();
                            OKButton.IsEnabled = false;
                            CommitAllButton.IsEnabled = false;
                            UnCommitAllButton.IsEnabled = false;
                            RightCommitButton.IsVisible = IsRightCommitVisible();
                            AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
                            if (AutoAssignLotSerialButton.IsVisible)
                            {
                                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                            }
                            refreshsummary();

                            clickedPaymentButton = false;

                            // Only order, shipment and invoice results get a popup. PaymentPage
                            // opens when WS.OEPAYMAL is set and the document is not on hold; the
                            // print/send popup opens otherwise.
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

                            // This removes the page directly under this one, so going back skips
                            // it. For example, with four pages on the stack, the entry at index 2
                            // is removed. With two or fewer pages nothing is removed.
                            if (Navigation.NavigationStack.Count > 2)
                            {
                                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                            }

                            UpdateOrderTotals();
                            RefreshOrderPane();

                            // check_download is cleared, the page is marked posted on itself and
                            // on Sale, and the post button stays disabled.
                            check_download = false;
                            ReceiptButton.IsEnabled = true;
                            isPosted = true;
                            Sale.isPosted = true;
                            SetAutoCalcTaxTapped();
                            PostButton.IsEnabled = false;
                            keepQuotCheckBox.IsEnabled = true;
                            ShipAllButton.IsEnabled = false;
                        }
                        finally
                        {
                            isAfterPostedProcessing = false;
                        }
                    }
                    else
                    {
                        // On a null result, errMsg goes through Utility.ParseError before display,
                        // unlike the first path, which shows it as it is.
                        if (!string.IsNullOrEmpty(errMsg))
                        {
                            await DisplayAlert(StringResources.prompt_error, Utility.ParseError(errMsg), StringResources.prompt_ok);
                        }
                        keepQuotCheckBox.IsEnabled = true;
                    }
                }
            }
            else
            {
                // Declining the confirmation re-enables PostButton, queued on the UI thread
                // through Device.BeginInvokeOnMainThread.
                Device.BeginInvokeOnMainThread(
                    () =>
                    {

                        PostButton.IsEnabled = true;

                    }
                    );

            }
        }
    }
}
