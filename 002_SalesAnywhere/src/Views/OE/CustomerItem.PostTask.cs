/*
 * Posts the current sale document once the user confirms. It takes one of two paths: a
 * new-document path, used when the sale has no stage (-1), came from a QR scan, or is a quotation
 * being kept, and a path that posts against the existing document's ship and order numbers. Both
 * paths build a one-row header DataTable from the selected customer and the Sale fields. Online,
 * the items are stock-checked and the awaited WS call returns a PostedInvoice; offline, a pending
 * document is stored locally and the page navigates two levels back. After an online post the
 * result replaces Sale.invoice, the stage advances, and permission flags choose between an
 * editable, payment-only or view-only page, which is then rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using System.Data;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Object;
using Xamarin.Forms.Internals;
using SignaturePad.Forms;
using Xamarin.Essentials;
using SkiaSharp;
using ZXing.Net.Mobile.Forms;
using ZXing;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        /// <summary>
        /// Gets its result through shared static state rather than a return value: Sale,
        /// Utility.saleItemCollection, Utility.nextPostDocType and Utility.SignString go in, and
        /// Sale.invoice, Sale.invInfo and Sale.currentDocType come out. It returns early when the
        /// user cancels, when a stock check is refused, after an offline post, and when no
        /// PostedInvoice comes back. Exceptions from building or sending the post are caught and
        /// shown. The post-result blocks only have try/finally, so anything thrown there reaches
        /// the caller after isAfterPostedProcessing is reset.
        /// </summary>
        public async Task PostTask()
        {
            // With accept and cancel buttons, DisplayAlert resolves to true only for the confirm
            // button. Choosing cancel goes to the final else, where nothing is posted.
            if (await DisplayAlert(
                    StringResources.prompt_message, StringResources.msg_proceedPost,
                    StringResources.prompt_confirm, StringResources.prompt_cancel))
            {               
                // Picker values are copied into Sale only after confirmation, so both header lists
                // below read these values. A picker with no selection gives a null ship-via code.
                Sale.shipVia = shipViaPicker.SelectedItem == null ? null : (shipViaPicker.SelectedItem as ShipVia).Code;
                Sale.poNumber = poNoInput.Text;
                // Stops the keep-quotation choice from changing while the post runs. It is
                // switched back on only where the post-result handling is reached.
                keepQuotCheckBox.IsEnabled = false;
                // A sale that came from a QR code is forced onto the new-document path with an
                // order as its target, whatever stage it held before.
                if (Utility.bFromQR)
                {
                    Sale.currentDocType = -1;
                    Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                }

                // Chooses the path. For example, a quotation with the keep box ticked, or any sale
                // at stage -1, is posted as a fresh document. A quotation with the box unticked,
                // or an order or shipment, is posted against Sale.invoice's existing ship and
                // order numbers.
                if (Sale.currentDocType == -1 || (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && keepQuotCheckBox.IsChecked))
                {
                    // temp receives the posted result and stays null if the post is skipped or
                    // throws. e records whether the try block failed (1) or not (0) for the switch
                    // after the catch.
                    PostedInvoice temp = null;
                    progress.On();

                    Exception error = null;
                    Int32 e = 0;
                    try
                    {
                        // The header table's columns and types come from PostConfig. The value
                        // list below is handed to AddRowToTable together with those same column
                        // and type lists. It has 42 entries in every branch of this method, so
                        // changing its order or length in one place means changing it in all of
                        // them.
                        DataTable headerTable = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);
                        // Booleans go in as "1" or "0", and dates as eight-digit year-month-day
                        // text. The discount amount is rounded to the customer's decimals with
                        // midpoint away from zero, so 12.345 with 2 decimals becomes 12.35 instead
                        // of the banker's 12.34. The ship location is empty when the customer has
                        // none; otherwise it is the code at lastLocPos. This path sends
                        // Utility.defaultLocation, where the other path sends an empty string.
                        List<string> dataList = new List<string>()
                                {
                                    Utility.selectedCustomer.customerId,
                                    Utility.selectedCustomer.getPriceList(),
                                    Utility.selectedCustomer.shipmentName,
                                    Utility.selectedCustomer.shipmentAddress1,
                                    Utility.selectedCustomer.shipmentAddress2,
                                    Utility.selectedCustomer.shipmentAddress3,
                                    Utility.selectedCustomer.shipmentAddress4,
                                    Utility.selectedCustomer.shipmentCity,
                                    Utility.selectedCustomer.shipmentState,
                                    Utility.selectedCustomer.shipmentPostal,
                                    Utility.selectedCustomer.shipmentCountry,
                                    Utility.selectedCustomer.comment,
                                    Sale.expectedShipDate.ToString("yyyyMMdd"),
                                    Sale.reference,
                                    Sale.poNumber,
                                    Sale.shipVia,
                                    Sale.disAmtOver ? "1" : "0",
                                    Sale.docDiscIncludedMisc ? "1" : "0",
                                    Sale.docDiscPer.ToString(),
                                    Math.Round(Sale.docDiscAmt, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero).ToString(),
                                    Sale.docShipDate.ToString("yyyyMMdd"),
                                    Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode,
                                    Utility.defaultLocation,
                                    "0",
                                    Utility.selectedCustomer.shipmentContact,
                                    Utility.selectedCustomer.shipmentPhone,
                                    Utility.selectedCustomer.shipmentFax,
                                    Utility.selectedCustomer.shipmentEmail,
                                    Utility.selectedCustomer.shipmentContactPhone,
                                    Utility.selectedCustomer.shipmentContactFax,
                                    Utility.selectedCustomer.shipmentContactEmail
                                };
                        // Appends 11 salesperson entries. When a quotation is kept and invInfo
                        // exists, the entries are a "1" flag, five salesperson codes and their
                        // five percentages. Otherwise they are a "0" flag and ten empty strings,
                        // so the row length stays the same.
                        if (keepQuotCheckBox.IsChecked)
                        {
                            // A kept quotation without invInfo is sent like a sale with no
                            // salespeople: a "0" flag and blanks.
                            if (Sale.invInfo != null)
                            {
                                dataList.Add("1");
                                dataList.Add(Sale.invInfo.salesPersonCode1);
                                dataList.Add(Sale.invInfo.salesPersonCode2);
                                dataList.Add(Sale.invInfo.salesPersonCode3);
                                dataList.Add(Sale.invInfo.salesPersonCode4);
                                dataList.Add(Sale.invInfo.salesPersonCode5);
                                dataList.Add(Sale.invInfo.salesPersonPCT1.ToString());
                                dataList.Add(Sale.invInfo.salesPersonPCT2.ToString());
                                dataList.Add(Sale.invInfo.salesPersonPCT3.ToString());
                                dataList.Add(Sale.invInfo.salesPersonPCT4.ToString());
                                dataList.Add(Sale.invInfo.salesPersonPCT5.ToString());
                            }
                            else
                            {
                                dataList.Add("0");
                                dataList.Add(string.Empty);
                                dataList.Add(string.Empty);
                                dataList.Add(string.Empty);
                                dataList.Add(string.Empty);
                                dataList.Add(string.Empty);
                                dataList.Add(string.Empty);
                                dataList.Add(string.Empty);
                                dataList.Add(string.Empty);
                                dataList.Add(string.Empty);
                                dataList.Add(string.Empty);
                            }
                        }
                        else
                        {
                            dataList.Add("0");
                            dataList.Add(string.Empty);
                            dataList.Add(string.Empty);
                            dataList.Add(string.Empty);
                            dataList.Add(string.Empty);
                            dataList.Add(string.Empty);
                            dataList.Add(string.Empty);
                            dataList.Add(string.Empty);
                            dataList.Add(string.Empty);
                            dataList.Add(string.Empty);
                            dataList.Add(string.Empty);
                        }

                        // AddRowToTable returns the table it fills, and that result replaces
                        // headerTable.
                        headerTable = DataTableHelper.AddRowToTable(headerTable, PostConfig.oeHeadersCols,
                            PostConfig.oeHeadersTypes, dataList);

                        // Online posting runs a stock check first and then awaits the WS post. The
                        // offline branch skips the stock check and writes a pending document
                        // locally.
                        if (!GetofflineOrOnlineData.getoffline())
                        {
                            string msgStr = string.Empty;
                            // Starts at true with an empty message, so when the stock check is
                            // skipped the code below treats the sale as having no shortfall and
                            // carries on.
                            bool Can_Have_Negative_StockQty = true;
                            // The stock check runs only for new documents whose target is not a
                            // quotation, and for quotations that are not being edited. A new
                            // quotation skips it. This test uses currentDocType before the
                            // kept-quotation remap below changes it to -1, so that order matters.
                            if ((Sale.currentDocType == -1 && Utility.nextPostDocType != Utility.SALE_STAGE_QUOTATION) ||
                                (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && !Sale.isEdit))
                            {
                                QtyAndCommitQtyinSalesCollection = null;
                                // Item1 says whether stock may go negative. Item2 lists the items
                                // that fall short, and is empty when none do.
                                var temps = await this.SaleItemCollectionQtyAndCommitQtyCheck();
                                Can_Have_Negative_StockQty = temps.Item1;
                                msgStr = temps.Item2;
                            }
                            bool continue_with_Negative_Item = false;
                            // Three outcomes. No shortfall carries on. A shortfall with negative
                            // stock allowed asks the user, and cancel stops the post. A shortfall
                            // with negative stock not allowed shows an error and stops. Both early
                            // exits turn the progress indicator off before returning.
                            if (!string.IsNullOrEmpty(msgStr))
                            {
                                if (Can_Have_Negative_StockQty)
                                {
                                    if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_followingItemWillbeNegative + Environment.NewLine + msgStr,
                                        StringResources.prompt_ok,
                                        StringResources.prompt_cancel))
                                    {
                                        continue_with_Negative_Item = true;
                                    }
                                    else
                                    {
                                        progress.Off();
                                        return;
                                    }
                                }
                                else
                                {
                                    await DisplayAlert(StringResources.prompt_error, StringResources.err_followingItemNotEnoughStock + Environment.NewLine + msgStr,
                                        StringResources.prompt_ok);
                                    progress.Off();
                                    return;
                                }
                            }
                            else
                            {
                                continue_with_Negative_Item = true;
                            }

                            // A kept quotation is re-posted as a new sales document, so the type
                            // becomes SALE_TYPE_OE and the stage -1. Inquiry targets are mapped to
                            // their sale equivalents: order to order, ship to shipment,
                            // ship-invoice to invoice. Any other target is left as it is.
                            if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && keepQuotCheckBox.IsChecked)
                            {
                                Utility.currentType = Utility.SALE_TYPE_OE;
                                Sale.currentDocType = -1;

                                Sale.nextAction = string.Empty;
                                if (Utility.nextPostDocType == Utility.INQ_STAGE_ORDER)
                                    Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                                else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP)
                                    Utility.nextPostDocType = Utility.SALE_STAGE_SHIPMENT;
                                else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE)
                                    Utility.nextPostDocType = Utility.SALE_STAGE_INVOICE;
                            }

                            // By this point every path that leaves continue_with_Negative_Item
                            // false has already returned, so the post is sent whenever execution
                            // gets here.
                            if (continue_with_Negative_Item)
                                temp = await WS.MSPostOEInvoiceWithHeaders(
                                    headerTable, Utility.saleItemCollection, WS.currentCompanyName,
                                    Utility.nextPostDocType, WS.currentUser, Utility.SignString, WS.currentDBID);
                        }
                        else
                        {
                            // Offline, the kept-quotation remap is applied before the pending
                            // document is stored, so the stored target stage uses the sale-stage
                            // constants.
                            if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && keepQuotCheckBox.IsChecked)
                            {
                                Utility.currentType = Utility.SALE_TYPE_OE;
                                Sale.currentDocType = -1;

                                Sale.nextAction = string.Empty;
                                if (Utility.nextPostDocType == Utility.INQ_STAGE_ORDER)
                                    Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                                else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP)
                                    Utility.nextPostDocType = Utility.SALE_STAGE_SHIPMENT;
                                else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE)
                                    Utility.nextPostDocType = Utility.SALE_STAGE_INVOICE;
                            }

                            // Stores the header, items, target stage and signature as a pending
                            // new document. The returned number is shown to the user.
                            string newOrderNum = Localfunction.PostPendingNewDoc(
                                headerTable, Utility.saleItemCollection, Utility.nextPostDocType, Utility.SignString);
                            
                            // Local stock is reduced for any target except a quotation, because
                            // only the later stages take stock.
                            if (Utility.nextPostDocType != Utility.SALE_STAGE_QUOTATION)
                            {
                                Localfunction.UpdateOfflineStock(Utility.saleItemCollection);
                            }

                            // Tax flags are cleared because this page is left straight after the
                            // offline post.
                            Sale.TaxEdited = false;
                            Sale.noTaxNeeded = false;
                            await DisplayAlert(StringResources.prompt_message,
                                 string.Format(StringResources.prompt_DocPostedWithPendingDoc, newOrderNum),
                                 StringResources.prompt_ok);

                            // Removes the page below this one and then pops this page, so the user
                            // goes back two levels. The return below skips the result handling,
                            // which only applies to online posts.
                            this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
                            await this.Navigation.PopAsync(true);

                            return;
                        }
                    }
                    catch (Exception ecp)
                    {
                        // The exception is kept so it can be shown through Utility.ParseError
                        // after the try block.
                        error = ecp; e = 1;
                    }

                    // Case 1 shows the parsed error and stops. Case 0 handles the result, which
                    // can still be null if the awaited post returned nothing.
                    switch (e)
                    {
                        case 1:
                            await DisplayAlert(StringResources.prompt_error,
                                SalesAnywhere.Model.Functional.Utility.ParseError(error),
                                StringResources.prompt_ok);
                            progress.Off();
                            break;
                        case 0:
                            progress.Off();
                            if (temp != null)
                            {
                                try
                                {
                                    // Marks the page as updating itself from a post result for the
                                    // whole block. The finally clears the flag even if a later
                                    // step throws.
                                    isAfterPostedProcessing = true;
                                    Sale.hasEdit = false;

                                    Sale.invoice = temp;
                                    Sale.docDiscIncludedMisc = temp.docDiscIncludedMisc;
                                    Sale.docDiscPer = (decimal)temp.docDiscPer;
                                    Sale.docDiscAmt = (decimal)temp.docDiscAmt;
                                    // currentDocType has not been advanced yet at this point,
                                    // since that happens below, so this test still sees the
                                    // pre-post stage.
                                    if (Sale.currentDocType != Utility.SALE_STAGE_QUOTATION)
                                    {
                                        Sale.disAmtOver = false;
                                    }

                                    // A warning message from the posted invoice is shown first.
                                    // Separately, a non-empty errorMsg takes the place of the
                                    // success message.
                                    if (!string.IsNullOrEmpty(Sale.invoice.WarnMessage))
                                    {
                                        await DisplayAlert(StringResources.prompt_message, Sale.invoice.WarnMessage, StringResources.prompt_ok);
                                    }

                                    if (Sale.invoice.errorMsg != "")
                                    {
                                        await DisplayAlert(StringResources.prompt_message, Sale.invoice.errorMsg,
                                            StringResources.prompt_ok);
                                    }
                                    else
                                    {
                                        // Promotion statistics are sent only when the post
                                        // succeeded and at least one item used a promotion.
                                        if (Utility.saleItemCollection.Where(a => a.UsedPromotionExists).Any())
                                        {
                                            await WS.PostPromotionStatistics(Utility.saleItemCollection, Sale.invoice, WS.currentCompanyName);
                                        }
                                        await DisplayAlert(StringResources.prompt_message,
                                        string.Format(StringResources.prompt_successPost_ord,
                                            temp.invoiceNo), StringResources.prompt_ok);
                                        // After a successful post, a new 16-character UUID is
                                        // generated and the last promotion is cleared, so the next
                                        // sale does not reuse them.
                                        Utility.UUID = SalesAnywhere.Functional.RandomStringGenerator.GetRandString(16);
                                        Utility.LastPromotion = null;
                                    }

                                    // The QR flag is cleared whether or not errorMsg was set, so
                                    // the next post follows the normal path choice.
                                    Utility.bFromQR = false;

                                    if (Utility.nextPostDocType != Utility.SALE_STAGE_QUOTATION)
                                    {
                                        Utility.currentType = Utility.SALE_TYPE_OE;
                                    }
                                    // An invoice that came back on hold is treated as an order and
                                    // opened for editing. For example, a post targeting an invoice
                                    // that is held leaves the page at the order stage instead of
                                    // the invoice stage.
                                    if (!temp.onHold)
                                    {
                                        Sale.currentDocType = Utility.nextPostDocType;
                                    }
                                    else
                                    {
                                        Sale.currentDocType = Utility.SALE_STAGE_ORDER;
                                        isEdit = true;
                                    }

                                    // Sets the page mode for the new stage from the WS permission
                                    // flags. A quotation is view-only when neither OEORDAL nor
                                    // OEPOORD is set. An order is editable with OESHIPAL,
                                    // payment-only with only OEPAYMAL, and view-only otherwise. A
                                    // shipment follows the same pattern with OEINVAL. An invoice
                                    // is payment-only with OEPAYMAL and view-only otherwise.
                                    if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                                    {
                                        if (!WS.OEORDAL && !WS.OEPOORD)
                                        {
                                            isViewOnly = true;
                                        }
                                    }
                                    else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                                    {
                                        if (WS.OESHIPAL)
                                        {
                                            isPaymentOnly = false;
                                            isViewOnly = false;
                                        }
                                        else if (!WS.OESHIPAL && WS.OEPAYMAL)
                                        {
                                            isPaymentOnly = true;
                                        }
                                        else
                                        {
                                            isViewOnly = true;
                                        }
                                    }
                                    else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                                    {
                                        if (WS.OEINVAL)
                                        {
                                            isPaymentOnly = false;
                                            isViewOnly = false;
                                        }
                                        else if (!WS.OEINVAL && WS.OEPAYMAL)
                                        {
                                            isPaymentOnly = true;
                                        }
                                        else
                                        {
                                            isViewOnly = true;
                                        }
                                    }
                                    else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                                    {
                                        if (WS.OEPAYMAL)
                                        {
                                            isPaymentOnly = true;
                                        }
                                        else
                                        {
                                            isViewOnly = true;
                                        }
                                    }

                                    // The names do not line up: invoice.subTotal goes into
                                    // invInfo.netTotal and invoice.netTotal into invInfo.total. On
                                    // this path the "All" totals get the same values as the plain
                                    // ones.
                                    Sale.invInfo.netTotal = Sale.invoice.subTotal;
                                    Sale.invInfo.netTotalAll = Sale.invoice.subTotal;
                                    Sale.invInfo.taxTotal = Sale.invoice.tax;
                                    Sale.invInfo.taxTotalAll = Sale.invoice.tax;
                                    Sale.tax = (decimal)Sale.invoice.tax;
                                    Sale.invInfo.total = Sale.invoice.netTotal;
                                    Sale.invInfo.totalAll = Sale.invoice.netTotal;

                                    // Invoice, ship and order numbers from the result replace the
                                    // ones in invInfo, so a later post on this page follows the
                                    // existing-document path with these numbers.
                                    Sale.invInfo.invoiceNo = temp.invoiceNo;
                                    Sale.invInfo.shipNo = temp.shipNo;
                                    Sale.invInfo.orderNo = temp.orderNo;

                                    // A new order has shipped nothing yet, so each line's
                                    // outstanding quantity and unit are set to its full ordered
                                    // quantity and unit.
                                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                                    {
                                        foreach (var row in Utility.saleItemCollection)
                                        {
                                            row.outStandingQty = row.quantity;
                                            row.outStandingUom = row.uom;
                                        }
                                    }

                                    // The pickers, page data and toolbar are rebuilt so they match
                                    // the new stage and the mode flags set above.
                                    initPicker();
                                    OnAppearing();

                                    ResetToolBarItems();

                                    keepQuotCheckBox.IsEnabled = true;

                                    // The auto-assign lot/serial button is shown only when
                                    // IsAutoAssignLotSerialVisible allows it. When shown, it is
                                    // enabled only while some lot or serial assignment is still
                                    // missing.
                                    this.AutoAssignLotSerialButton.IsVisible = this.IsAutoAssignLotSerialVisible();
                                    if (this.AutoAssignLotSerialButton.IsVisible)
                                    {
                                        this.AutoAssignLotSerialButton.IsEnabled = !this.FullyAssignLotSerial();
                                    }
                                }
                                finally
                                {
                                    isAfterPostedProcessing = false;
                                }
                            }
                            else
                            {
                                // No result came back. If errMsg has text it is shown, then the
                                // keep box is enabled again and the method returns without
                                // changing Sale.
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(errMsg), StringResources.prompt_ok);
                                }
                                keepQuotCheckBox.IsEnabled = true;
                                return;
                            }
                            break;
                    }
                }
                else
                {
                    // Existing-document path. It posts against Sale.invoice's ship and order
                    // numbers and also sends Utility.removedItemCollection, so lines deleted from
                    // the document reach the post.
                    PostedInvoice temp = null;
                    progress.On();

                    Exception error = null;
                    Int32 e = 0;
                    try
                    {
                        DataTable headerTable = DataTableHelper.CreateTable(
                            "HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);

                        // Same 42-entry layout as the other header list. The default location is
                        // left empty here, and the salesperson block is always the "0" flag
                        // followed by ten blanks.
                        List<string> dataList = new List<string>()
                                {
                                    Utility.selectedCustomer.customerId,
                                    Utility.selectedCustomer.getPriceList(),
                                    Utility.selectedCustomer.shipmentName,
                                    Utility.selectedCustomer.shipmentAddress1,
                                    Utility.selectedCustomer.shipmentAddress2,
                                    Utility.selectedCustomer.shipmentAddress3,
                                    Utility.selectedCustomer.shipmentAddress4,
                                    Utility.selectedCustomer.shipmentCity,
                                    Utility.selectedCustomer.shipmentState,
                                    Utility.selectedCustomer.shipmentPostal,
                                    Utility.selectedCustomer.shipmentCountry,
                                    Utility.selectedCustomer.comment,
                                    Sale.expectedShipDate.ToString("yyyyMMdd"),
                                    Sale.reference,
                                    Sale.poNumber,
                                    Sale.shipVia,
                                    Sale.disAmtOver ? "1" : "0",
                                    Sale.docDiscIncludedMisc ? "1" : "0",
                                    Sale.docDiscPer.ToString(),
                                    Math.Round(Sale.docDiscAmt, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero).ToString(),
                                    Sale.docShipDate.ToString("yyyyMMdd"),
                                    Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode,
                                    string.Empty,
                                    "0",
                                    Utility.selectedCustomer.shipmentContact,
                                    Utility.selectedCustomer.shipmentPhone,
                                    Utility.selectedCustomer.shipmentFax,
                                    Utility.selectedCustomer.shipmentEmail,
                                    Utility.selectedCustomer.shipmentContactPhone,
                                    Utility.selectedCustomer.shipmentContactFax,
                                    Utility.selectedCustomer.shipmentContactEmail,
                                    "0",
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty
                                };

                        // AddRowToTable returns the table it fills, and that result replaces
                        // headerTable.
                        headerTable = DataTableHelper.AddRowToTable(headerTable, PostConfig.oeHeadersCols,
                            PostConfig.oeHeadersTypes, dataList);

                        if (!GetofflineOrOnlineData.getoffline())
                        {
                            string msgStr = string.Empty;
                            bool Can_Have_Negative_StockQty = true;

                            // Stock is checked only when the current stage is a quotation or an
                            // order. Moving a shipment on to an invoice skips the check.
                            if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION ||
                                Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                            {
                                QtyAndCommitQtyinSalesCollection = null;
                                var temps = await this.SaleItemCollectionQtyAndCommitQtyCheck();
                                Can_Have_Negative_StockQty = temps.Item1;
                                msgStr = temps.Item2;
                            }

                            bool continue_with_Negative_Item = false;
                            // Same three outcomes as the new-document path. No shortfall carries
                            // on, an allowed shortfall asks the user, and a disallowed one shows
                            // an error and returns.
                            if (!string.IsNullOrEmpty(msgStr))
                            {
                                if (Can_Have_Negative_StockQty)
                                {
                                    if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_followingItemWillbeNegative + Environment.NewLine + msgStr,
                                        StringResources.prompt_ok,
                                        StringResources.prompt_cancel))
                                    {
                                        continue_with_Negative_Item = true;
                                    }
                                    else
                                    {
                                        progress.Off();
                                        return;
                                    }
                                }
                                else
                                {
                                    await DisplayAlert(StringResources.prompt_error, StringResources.err_followingItemNotEnoughStock + Environment.NewLine + msgStr,
                                        StringResources.prompt_ok);
                                    progress.Off();
                                    return;
                                }
                            }
                            else
                            {
                                continue_with_Negative_Item = true;
                            }

                            if (continue_with_Negative_Item)
                            {
                                // A signature is present when SignString is non-empty, and then
                                // the signed post variant is used. Both calls take the ship and
                                // order numbers from the current invoice along with the header,
                                // items and removed items.
                                if (Utility.SignString.Length > 0)
                                {
                                    temp = await SalesAnywhere.Model.Functional.WS.MSOEInvInqPostShipOrInvSign(
                                        Sale.invoice.shipNo,
                                        Sale.invoice.orderNo,
                                        WS.currentCompanyName,
                                        Utility.nextPostDocType,
                                        WS.currentUser,
                                        headerTable,
                                        Utility.saleItemCollection,
                                        Utility.removedItemCollection,
                                        Utility.SignString);
                                }
                                else
                                {
                                    temp = await SalesAnywhere.Model.Functional.WS.MSOEInvInqPostShipOrInv(
                                        Sale.invoice.shipNo,
                                        Sale.invoice.orderNo,
                                        WS.currentCompanyName,
                                        Utility.nextPostDocType,
                                        WS.currentUser,
                                        headerTable,
                                        Utility.saleItemCollection,
                                        Utility.removedItemCollection);
                                }
                            }
                        }
                        else
                        {
                            // Offline, the post is stored as a pending inquiry document keyed by
                            // the current ship and order numbers. The returned number is shown to
                            // the user.
                            string newOrderNum = Localfunction.PostPendingInqDoc(
                                Sale.invoice.shipNo,
                                Sale.invoice.orderNo,
                                Utility.nextPostDocType,
                                headerTable, Utility.saleItemCollection,
                                Utility.removedItemCollection,
                                Utility.SignString);

                            // Local stock is reduced only when the target is a shipment or a
                            // ship-and-invoice, the stages in this path that take stock.
                            if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE)
                                Localfunction.UpdateOfflineStock(Utility.saleItemCollection);

                            Sale.TaxEdited = false;
                            Sale.noTaxNeeded = false;
                            await DisplayAlert(StringResources.prompt_message,
                                 string.Format(StringResources.prompt_DocPostedWithPendingDoc, newOrderNum),
                                 StringResources.prompt_ok);

                            // Returns two levels back, like the offline branch of the new-document
                            // path, and turns the progress indicator off before leaving.
                            this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
                            await this.Navigation.PopAsync(true);

                            progress.Off();

                            return;
                        }
                    }
                    catch (Exception ecp)
                    {
                        error = ecp; e = 1;
                    }

                    // After an exception the error is shown and execution continues. Because temp
                    // is still null, it then lands in the no-result branch below and returns.
                    switch (e)
                    {
                        case 1:
                            await DisplayAlert(StringResources.prompt_error,
                                SalesAnywhere.Model.Functional.Utility.ParseError(error),
                                StringResources.prompt_ok);
                            break;
                        case 0:
                            error = null;
                            break;
                    }
                    // Runs on both the success and the error path before the result is examined.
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
                            // On this path the discount-amount override is always cleared after a
                            // post.
                            Sale.disAmtOver = false;

                            Utility.currentType = Utility.SALE_TYPE_OE;
                            // The new stage is derived from the target post parameter by
                            // Utility.getInvoicePostFlagByPostParam, not copied from it directly
                            // as in the other path.
                            Sale.currentDocType = Utility.getInvoicePostFlagByPostParam(Utility.nextPostDocType);

                            // Keeps the document numbers consistent for the new stage. An order
                            // uses its order number as the ship number too. A shipment looks its
                            // order number up from the ship number. Any other stage copies the
                            // order number from invInfo.
                            if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                            {
                                Sale.invoice.shipNo = Sale.invoice.orderNo;
                                Sale.invInfo.orderNo = Sale.invoice.orderNo;
                            }
                            else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                            {
                                // The lookup has its own progress indicator and error handling. A
                                // failed lookup shows the error, leaves orderNo as the result
                                // returned it, and the post handling goes on.
                                progress.On();

                                Exception _error = null;
                                Int32 _e = 0;
                                try
                                {
                                    Sale.invoice.orderNo =
                                        await SearchActivity.SearchOrderByShipNo(Sale.invoice.shipNo);
                                }
                                catch (Exception ecp)
                                {
                                    _error = ecp; _e = 1;
                                }

                                switch (_e)
                                {
                                    case 1:
                                        await DisplayAlert(StringResources.prompt_error,
                                            SalesAnywhere.Model.Functional.Utility.ParseError(_error),
                                            StringResources.prompt_ok);
                                        break;
                                    case 0:
                                        _error = null;
                                        break;
                                }

                                progress.Off();
                            }
                            else
                            {
                                Sale.invoice.orderNo = Sale.invInfo.orderNo;
                            }

                            // Mode table for this path. An invoice is payment-only with OEPAYMAL
                            // and view-only otherwise. A shipment is editable with OEINVAL,
                            // payment-only with only OEPAYMAL, and view-only otherwise. An order
                            // is editable only when OESHIPAL is set and the order is not on hold;
                            // otherwise it is payment-only with OEPAYMAL, or view-only.
                            if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                            {
                                Sale.invInfo.invoiceNo = Sale.invoice.invoiceNo;
                                if (WS.OEPAYMAL)
                                {
                                    isPaymentOnly = true;
                                }
                                else
                                {
                                    isViewOnly = true;
                                }
                            }
                            else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                            {
                                Sale.invInfo.shipNo = Sale.invoice.shipNo;
                                if (WS.OEINVAL)
                                {
                                    isPaymentOnly = false;
                                    isViewOnly = false;
                                }
                                else if (!WS.OEINVAL && WS.OEPAYMAL)
                                {
                                    isPaymentOnly = true;
                                }
                                else
                                {
                                    isViewOnly = true;
                                }
                            }
                            else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                            {
                                // At the order stage, invInfo.invoiceNo is given the order number.
                                Sale.invInfo.invoiceNo = Sale.invoice.orderNo;
                                if (WS.OESHIPAL && !Sale.invoice.onHold)
                                {
                                    isPaymentOnly = false;
                                    isViewOnly = false;
                                }
                                else if (!WS.OESHIPAL || Sale.invoice.onHold)
                                {
                                    if (WS.OEPAYMAL)
                                    {
                                        isPaymentOnly = true;
                                    }
                                    else
                                    {
                                        isViewOnly = true;
                                    }
                                }
                            }

                            // Unlike the new-document path, the "All" totals come from their own
                            // fields on the result instead of repeating the plain totals.
                            Sale.invInfo.netTotal = temp.subTotal;
                            Sale.invInfo.taxTotal = temp.tax;
                            Sale.tax = (decimal)temp.tax;
                            Sale.invInfo.total = temp.netTotal;
                            Sale.invInfo.netTotalAll = temp.netTotalAll;
                            Sale.invInfo.taxTotalAll = temp.taxTotalAll;
                            Sale.invInfo.totalAll = temp.totalAll;
                            Sale.nextAction = string.Empty;
                            // Exactly one message is shown, in priority order. An on-hold invoice
                            // shows errorMsg as a warning; otherwise WarnMessage, then errorMsg,
                            // then the success text with docNo. A new UUID is generated only in
                            // the success case.
                            if (Sale.invoice.onHold)
                            {
                                await DisplayAlert(StringResources.prompt_warn, Sale.invoice.errorMsg, StringResources.prompt_ok);
                            }
                            else if (!string.IsNullOrEmpty(Sale.invoice.WarnMessage))
                            {
                                await DisplayAlert(StringResources.prompt_message, Sale.invoice.WarnMessage, StringResources.prompt_ok);
                            }
                            else if (Sale.invoice.errorMsg != "")
                            {
                                await DisplayAlert(StringResources.prompt_message, Sale.invoice.errorMsg, StringResources.prompt_ok);
                            }
                            else
                            {
                                await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_successPost_ord, Sale.invoice.docNo), StringResources.prompt_ok);
                                Utility.UUID = SalesAnywhere.Functional.RandomStringGenerator.GetRandString(16);
                            }
                            
                            // An order's lines start fully outstanding: each line's outstanding
                            // quantity and unit are set to its ordered quantity and unit.
                            if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                            {
                                foreach (var row in Utility.saleItemCollection)
                                {
                                    row.outStandingQty = row.quantity;
                                    row.outStandingUom = row.uom;
                                }
                            }

                            // The pickers, page data and toolbar are rebuilt for the new stage and
                            // mode flags.
                            initPicker();
                            OnAppearing();

                            ResetToolBarItems();

                            // Unlike the offline exit, this page stays open. Only the page
                            // directly below it is removed, and only when the stack is more than
                            // two deep.
                            if (this.Navigation.NavigationStack.Count > 2)
                            {
                                this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
                            }

                            check_download = false;
                            keepQuotCheckBox.IsEnabled = true;

                            // The lot/serial button is shown when IsAutoAssignLotSerialVisible
                            // allows it. When shown, it is enabled only while some assignment is
                            // still missing.
                            this.AutoAssignLotSerialButton.IsVisible = this.IsAutoAssignLotSerialVisible();
                            if (this.AutoAssignLotSerialButton.IsVisible)
                            {
                                this.AutoAssignLotSerialButton.IsEnabled = !this.FullyAssignLotSerial();
                            }
                        }
                        finally
                        {
                            isAfterPostedProcessing = false;
                        }
                    }
                    else
                    {
                        // No result came back, either because of an earlier exception or because
                        // the post returned nothing. Any errMsg text is shown, the keep box is
                        // enabled again, and the method returns.
                        if (!string.IsNullOrEmpty(errMsg))
                        {
                            await DisplayAlert(StringResources.prompt_error, Utility.ParseError(errMsg), StringResources.prompt_ok);
                        }
                        keepQuotCheckBox.IsEnabled = true;
                        return;
                    }
                }
            }
            else
            {
                // On cancel nothing is posted and the picker and PO values are not copied into
                // Sale. Only the no-tax flag is cleared.
                Sale.noTaxNeeded = false;
                return;
            }
        }
    }
}
