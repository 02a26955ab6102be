/*
 * Handles a tap on the post button: after the user confirms, it builds a one-row header table from
 * the selected customer and the current Sale state, then posts it along with the sale items. One
 * branch posts a new document. It is taken when Sale.currentDocType is -1, or when a quotation is
 * kept via the checkbox. The other branch posts against the existing document's ship and order
 * numbers and also sends the removed items. Online, both branches may first run a quantity and
 * commit check that can warn, block or let the post go ahead. Offline, they record a pending
 * document locally, adjust offline stock and navigate back. After a successful online post the
 * returned totals, numbers and discount values are copied into the static Sale and Utility state.
 * The next document stage and the view-only or payment-only modes are set from flags on WS, and
 * the page is then refreshed through initPicker, OnAppearing and ResetToolBarItems.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using SalesAnywhere.Functional;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace SalesAnywhere.Views.OE {
    public partial class CustomerItem : CustContentPage {

        private async void OnClickPostButton ( object sender, EventArgs e ) {

            // Only a confirmed prompt posts anything; cancelling just clears Sale.noTaxNeeded in
            // the final else, and no other state is changed.
            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_proceedPost, StringResources.prompt_confirm, StringResources.prompt_cancel)) {

                // The picker and PO entry are copied into Sale first because both header-building
                // branches read Sale.shipVia and Sale.poNumber rather than the controls; an empty
                // picker selection sends a null ship-via code.
                Sale.shipVia = shipViaPicker.SelectedItem == null ? null : ( shipViaPicker.SelectedItem as ShipVia ).Code;
                Sale.poNumber = poNoInput.Text;

                // The keep-quotation checkbox is locked while posting so its checked state, which
                // decides the branch and the salesperson columns, cannot change mid-post; it is
                // re-enabled after the post result has been handled.
                keepQuotCheckBox.IsEnabled = false;

                // A QR-started sale is forced onto the new-document path with an order as the
                // target stage, so the condition below is true regardless of the earlier document
                // type.
                if (Utility.bFromQR) {
                    Sale.currentDocType = -1;
                    Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                }

                // Branch selection example: currentDocType of -1, or a quotation with the keep box
                // checked, goes here and posts through MSPostOEInvoiceWithHeaders or
                // PostPendingNewDoc; a quotation with the box unchecked, or any other stage, goes
                // to the else branch that reuses the existing ship and order numbers.
                if ((Sale.currentDocType == -1) || ((Sale.currentDocType == Utility.SALE_STAGE_QUOTATION) && keepQuotCheckBox.IsChecked)) {
                    PostedInvoice invoice = null;
                    progress.On();

                    try {
                        // The row values below are a plain list with no column names, so their
                        // order must match PostConfig.oeHeadersCols one for one; inserting,
                        // dropping or reordering an Add shifts every later value into the wrong
                        // column.
                        DataTable headerTbl = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);

                        #region dtHeader Content  
                        List<string> row_values = new List<string>();
                        row_values.Add(Utility.selectedCustomer.customerId);
                        row_values.Add(Utility.selectedCustomer.getPriceList());
                        row_values.Add(Utility.selectedCustomer.shipmentName);
                        row_values.Add(Utility.selectedCustomer.shipmentAddress1);
                        row_values.Add(Utility.selectedCustomer.shipmentAddress2);
                        row_values.Add(Utility.selectedCustomer.shipmentAddress3);
                        row_values.Add(Utility.selectedCustomer.shipmentAddress4);
                        row_values.Add(Utility.selectedCustomer.shipmentCity);
                        row_values.Add(Utility.selectedCustomer.shipmentState);
                        row_values.Add(Utility.selectedCustomer.shipmentPostal);
                        row_values.Add(Utility.selectedCustomer.shipmentCountry);
                        row_values.Add(Utility.selectedCustomer.comment);
                        // Dates are sent as eight-digit yyyyMMdd strings, for example 2 March as
                        // month 03 and day 02 after the four-digit year.
                        row_values.Add(Sale.expectedShipDate.ToString("yyyyMMdd"));
                        row_values.Add(Sale.reference);
                        row_values.Add(Sale.poNumber);
                        row_values.Add(Sale.shipVia);
                        row_values.Add(Sale.disAmtOver ? "1" : "0");
                        row_values.Add(Sale.docDiscIncludedMisc ? "1" : "0");
                        row_values.Add(Sale.docDiscPer.ToString());
                        // The document discount is rounded to the customer's decimal count with
                        // midpoint away from zero, so 12.345 with 2 decimals becomes 12.35, where
                        // the default banker's rounding would give 12.34.
                        row_values.Add(Math.Round(Sale.docDiscAmt, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero).ToString());
                        row_values.Add(Sale.docShipDate.ToString("yyyyMMdd"));
                        // An empty shipLocation list sends an empty string; otherwise lastLocPos
                        // is used as an index and has to be inside the list or this line throws
                        // into the catch below.
                        row_values.Add(Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode);
                        // This branch sends Utility.defaultLocation in this column, while the
                        // existing-document branch sends an empty string in the same position.
                        row_values.Add(Utility.defaultLocation);
                        row_values.Add("0");
                        row_values.Add(Utility.selectedCustomer.shipmentContact);
                        row_values.Add(Utility.selectedCustomer.shipmentPhone);
                        row_values.Add(Utility.selectedCustomer.shipmentFax);
                        row_values.Add(Utility.selectedCustomer.shipmentEmail);
                        row_values.Add(Utility.selectedCustomer.shipmentContactPhone);
                        row_values.Add(Utility.selectedCustomer.shipmentContactFax);
                        row_values.Add(Utility.selectedCustomer.shipmentContactEmail);

                        // The salesperson block is always eleven values: a "1"/"0" flag, then five
                        // codes, then five percentages. When the box is unchecked or invInfo is
                        // null, "0" plus ten empty strings keep the column count the same.
                        if (keepQuotCheckBox.IsChecked) {
                            if (Sale.invInfo != null) {
                                row_values.Add("1");
                                row_values.Add(Sale.invInfo.salesPersonCode1);
                                row_values.Add(Sale.invInfo.salesPersonCode2);
                                row_values.Add(Sale.invInfo.salesPersonCode3);
                                row_values.Add(Sale.invInfo.salesPersonCode4);
                                row_values.Add(Sale.invInfo.salesPersonCode5);
                                row_values.Add(Sale.invInfo.salesPersonPCT1.ToString());
                                row_values.Add(Sale.invInfo.salesPersonPCT2.ToString());
                                row_values.Add(Sale.invInfo.salesPersonPCT3.ToString());
                                row_values.Add(Sale.invInfo.salesPersonPCT4.ToString());
                                row_values.Add(Sale.invInfo.salesPersonPCT5.ToString());
                            }
                            else {
                                row_values.Add("0");
                                row_values.Add(string.Empty);
                                row_values.Add(string.Empty);
                                row_values.Add(string.Empty);
                                row_values.Add(string.Empty);
                                row_values.Add(string.Empty);
                                row_values.Add(string.Empty);
                                row_values.Add(string.Empty);
                                row_values.Add(string.Empty);
                                row_values.Add(string.Empty);
                                row_values.Add(string.Empty);
                            }
                        }
                        else {
                            row_values.Add("0");
                            row_values.Add(string.Empty);
                            row_values.Add(string.Empty);
                            row_values.Add(string.Empty);
                            row_values.Add(string.Empty);
                            row_values.Add(string.Empty);
                            row_values.Add(string.Empty);
                            row_values.Add(string.Empty);
                            row_values.Add(string.Empty);
                            row_values.Add(string.Empty);
                            row_values.Add(string.Empty);
                        }

                        // AddRowToTable returns the table, and the result replaces headerTbl, so
                        // the posting calls below receive the table with its single header row.
                        headerTbl = DataTableHelper.AddRowToTable(headerTbl, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes, row_values);
                        #endregion

                        // When getoffline reports online, the sale is checked and posted
                        // immediately; otherwise the else branch stores a pending document locally
                        // and leaves the page.
                        if (!GetofflineOrOnlineData.getoffline()) {

                            string strOver = string.Empty;//UoM, Itemcode
                            bool bCheckSuccess = true;
                            // The stock check runs for new documents whose target is not a
                            // quotation, and for kept quotations not in edit mode. Example:
                            // currentDocType -1 with nextPostDocType SALE_STAGE_QUOTATION skips
                            // the check, leaves strOver empty and posts directly.
                            var doQuantityNegativeCheck = (Sale.currentDocType == -1 && Utility.nextPostDocType != Utility.SALE_STAGE_QUOTATION) || (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && !Sale.isEdit);

                            if (doQuantityNegativeCheck) {
                                QtyAndCommitQtyinSalesCollection = null;
                                // The check returns a success flag and a text listing offending
                                // items; only a non-empty text triggers a prompt below.
                                var checkResult = await SaleItemCollectionQtyAndCommitQtyCheck();
                                bCheckSuccess = checkResult.Item1;
                                strOver = checkResult.Item2;
                            }

                            bool bPost = false;

                            // Decision table: empty strOver posts even if bCheckSuccess is false;
                            // non-empty with success asks the user and stops on cancel; non-empty
                            // without success shows the not-enough-stock error and stops without
                            // posting.
                            if (!string.IsNullOrEmpty(strOver)) {
                                if (bCheckSuccess) {
                                    if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_followingItemWillbeNegative + System.Environment.NewLine + strOver, StringResources.prompt_ok, StringResources.prompt_cancel)) {
                                        bPost = true;
                                    }
                                    else {
                                        progress.Off();
                                        return;
                                    }
                                }
                                else {
                                    await DisplayAlert(StringResources.prompt_error, StringResources.err_followingItemNotEnoughStock + System.Environment.NewLine + strOver, StringResources.prompt_ok);
                                    progress.Off();
                                    return;
                                }
                            }
                            else {
                                bPost = true;
                            }

                            // A kept quotation is turned into a new sales document here, after the
                            // stock check has already used the quotation type. The INQ_ stage
                            // codes in nextPostDocType are mapped to the matching SALE_ codes, and
                            // any other value is passed on unchanged. This mapping must run before
                            // the post call, which receives nextPostDocType.
                            if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && keepQuotCheckBox.IsChecked) {
                                Utility.currentType = Utility.SALE_TYPE_OE;
                                Sale.currentDocType = -1;
                                Sale.nextAction = string.Empty;

                                if (Utility.nextPostDocType == Utility.INQ_STAGE_ORDER) {
                                    Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                                } else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP) {
                                    Utility.nextPostDocType = Utility.SALE_STAGE_SHIPMENT;
                                } else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) {
                                    Utility.nextPostDocType = Utility.SALE_STAGE_INVOICE;
                                }
                            }

                            if (bPost) {
                                // A null result falls through to the else near the end of this
                                // branch, which shows errMsg if it is set; bPost false leaves
                                // invoice null the same way.
                                invoice = await WS.MSPostOEInvoiceWithHeaders(headerTbl, Utility.saleItemCollection, WS.currentCompanyName, Utility.nextPostDocType, WS.currentUser, Utility.SignString, WS.currentDBID);
                            }
                        }
                        else {
                            // The offline path performs the same quotation-to-new-document
                            // conversion so the pending document is stored with the mapped stage
                            // code.
                            if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && keepQuotCheckBox.IsChecked) {
                                Utility.currentType = Utility.SALE_TYPE_OE;
                                Sale.currentDocType = -1;
                                Sale.nextAction = string.Empty;

                                if (Utility.nextPostDocType == Utility.INQ_STAGE_ORDER) {
                                    Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                                } else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP) {
                                    Utility.nextPostDocType = Utility.SALE_STAGE_SHIPMENT;
                                } else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) {
                                    Utility.nextPostDocType = Utility.SALE_STAGE_INVOICE;
                                }
                            }

                            // PostPendingNewDoc returns the pending document number, which is
                            // shown to the user in the confirmation message below.
                            string docNo = Localfunction.PostPendingNewDoc(headerTbl, Utility.saleItemCollection, Utility.nextPostDocType, Utility.SignString);

                            // Offline stock is adjusted for every target except a quotation.
                            if (Utility.nextPostDocType != Utility.SALE_STAGE_QUOTATION) {
                                Localfunction.UpdateOfflineStock(Utility.saleItemCollection);
                            }

                            // Both tax flags are cleared because the sale is finished on this
                            // device once the pending document is stored.
                            Sale.TaxEdited = false;
                            Sale.noTaxNeeded = false;

                            await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_DocPostedWithPendingDoc, docNo), StringResources.prompt_ok);

                            // Removing the page just below this one and then popping this page
                            // returns the user two levels back; it needs at least two pages on the
                            // navigation stack.
                            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                            await Navigation.PopAsync(true);

                            progress.Off();

                            return;
                        }
                        headerTbl = null;
                    } catch (Exception ex) {
                        // Any exception while building the header, checking stock or posting is
                        // shown through ParseError, and the handler stops without processing a
                        // result.
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                        progress.Off();
                        return;
                    }

                    // The progress indicator is turned off before the result dialogs, since they
                    // await user input.
                    progress.Off();

                    if (invoice != null) {
                        try {
                            // isAfterPostedProcessing stays true for the whole refresh below and
                            // is cleared in the finally even when a step throws.
                            isAfterPostedProcessing = true;
                            Sale.hasEdit = false;
                            Sale.invoice = invoice;

                            // The document discount values are taken back from the posted result
                            // so later edits start from the stored figures; the percentage and
                            // amount are cast to decimal for Sale.
                            Sale.docDiscIncludedMisc = invoice.docDiscIncludedMisc;
                            Sale.docDiscPer = (decimal)invoice.docDiscPer;
                            Sale.docDiscAmt = (decimal)invoice.docDiscAmt;

                            // For a kept quotation, currentDocType was already set to -1 before
                            // posting, so this condition is true there too and disAmtOver is
                            // cleared as well.
                            if (Sale.currentDocType != Utility.SALE_STAGE_QUOTATION) {
                                Sale.disAmtOver = false;
                            }

                            // The warning and the error message can both be shown in turn; a
                            // non-empty errorMsg suppresses the success message, the promotion
                            // statistics and the new UUID.
                            if (!string.IsNullOrEmpty(Sale.invoice.WarnMessage)) {
                                await DisplayAlert(StringResources.prompt_message, Sale.invoice.WarnMessage, StringResources.prompt_ok);
                            }

                            if (Sale.invoice.errorMsg != "") {
                                await DisplayAlert(StringResources.prompt_message, Sale.invoice.errorMsg, StringResources.prompt_ok);
                            }
                            else {
                                //post promotion statistecs
                                if (Utility.saleItemCollection.Where(a => a.UsedPromotionExists).Any()) {
                                    // Promotion statistics are posted only when at least one sale
                                    // item has UsedPromotionExists set.
                                    await WS.PostPromotionStatistics(Utility.saleItemCollection, Sale.invoice, WS.currentCompanyName);
                                }

                                await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_successPost_ord, invoice.invoiceNo), StringResources.prompt_ok);

                                // A fresh 16-character UUID and a cleared LastPromotion are set
                                // only after a fully successful post, so the next sale starts with
                                // new values.
                                Utility.UUID = RandomStringGenerator.GetRandString(16);
                                Utility.LastPromotion = null;
                            }

                            // The QR flag is cleared whether or not an error message came back, so
                            // the next post does not force the new-document path again.
                            Utility.bFromQR = false;

                            if (Utility.nextPostDocType != Utility.SALE_STAGE_QUOTATION) {
                                Utility.currentType = Utility.SALE_TYPE_OE;
                            }

                            // A held document is treated as an order in edit mode; otherwise the
                            // sale advances to the stage it was posted as.
                            if (!invoice.onHold) {
                                Sale.currentDocType = Utility.nextPostDocType;
                            } else {
                                Sale.currentDocType = Utility.SALE_STAGE_ORDER;
                                this.isEdit = true;
                            }

                            // Modes come from WS flags per stage; order example: OESHIPAL true
                            // makes it editable, else OEPAYMAL true makes it payment-only, else
                            // view-only. The quotation case only ever sets isViewOnly to true, so
                            // an earlier value otherwise remains.
                            if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION) {
                                if (!WS.OEORDAL && !WS.OEPOORD) {
                                    isViewOnly = true;
                                }
                            } else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER) {
                                if (WS.OESHIPAL) {
                                    isPaymentOnly = false;
                                    isViewOnly = false;
                                } else if (!WS.OESHIPAL && WS.OEPAYMAL) {
                                    isPaymentOnly = true;
                                }
                                else {
                                    isViewOnly = true;
                                }
                            } else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT) {
                                if (WS.OEINVAL) {
                                    isPaymentOnly = false;
                                    isViewOnly = false;
                                } else if (!WS.OEINVAL && WS.OEPAYMAL) {
                                    isPaymentOnly = true;
                                }
                                else {
                                    isViewOnly = true;
                                }
                            } else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE) {
                                if (WS.OEPAYMAL) {
                                    isPaymentOnly = true;
                                }
                                else {
                                    isViewOnly = true;
                                }
                            }

                            // The result's subTotal feeds both netTotal fields and its netTotal
                            // feeds both total fields; this branch fills the "All" totals from the
                            // same single values, unlike the existing-document branch.
                            Sale.invInfo.netTotal = Sale.invoice.subTotal;
                            Sale.invInfo.netTotalAll = Sale.invoice.subTotal;
                            Sale.invInfo.taxTotal = Sale.invoice.tax;
                            Sale.invInfo.taxTotalAll = Sale.invoice.tax;
                            Sale.tax = (decimal)Sale.invoice.tax;
                            Sale.invInfo.total = Sale.invoice.netTotal;
                            Sale.invInfo.totalAll = Sale.invoice.netTotal;

                            Sale.invInfo.invoiceNo = invoice.invoiceNo;
                            Sale.invInfo.shipNo = invoice.shipNo;
                            Sale.invInfo.orderNo = invoice.orderNo;

                            // For a new order every line's outstanding quantity and unit start
                            // equal to the ordered quantity and unit.
                            if (Sale.currentDocType == Utility.SALE_STAGE_ORDER) {
                                foreach (SaleItem si in Utility.saleItemCollection) {
                                    si.outStandingQty = si.quantity;
                                    si.outStandingUom = si.uom;
                                }
                            }

                            // These refresh calls rebuild the page from the updated Sale state, so
                            // they must run after all the assignments above.
                            initPicker();

                            OnAppearing();

                            ResetToolBarItems();

                            keepQuotCheckBox.IsEnabled = true;

                            // The lot/serial auto-assign button is shown only when
                            // IsAutoAssignLotSerialVisible allows it, and it is enabled only while
                            // lines are not yet fully assigned.
                            AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();

                            if (AutoAssignLotSerialButton.IsVisible) {
                                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                            }
                        }
                        finally {
                            isAfterPostedProcessing = false;
                        }
                    }
                    else {
                        // errMsg is read here without being set in this method; when it is empty,
                        // no message appears and the checkbox is simply re-enabled.
                        if (!string.IsNullOrEmpty(errMsg)) {
                            await DisplayAlert(StringResources.prompt_error, Utility.ParseError(errMsg), StringResources.prompt_ok);
                        }

                        keepQuotCheckBox.IsEnabled = true;

                        return;
                    }
                }
                else {
                    // This branch reuses Sale.invoice.shipNo and orderNo from the document already
                    // loaded, so Sale.invoice must be non-null here or the post fails into the
                    // catch.
                    PostedInvoice invoice = null;

                    progress.On();

                    #region new
                    try {
                        DataTable headerTbl = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);
                        List<string> row_values = new List<string>();
                        row_values.Add(Utility.selectedCustomer.customerId);
                        row_values.Add(Utility.selectedCustomer.getPriceList());
                        row_values.Add(Utility.selectedCustomer.shipmentName);
                        row_values.Add(Utility.selectedCustomer.shipmentAddress1);
                        row_values.Add(Utility.selectedCustomer.shipmentAddress2);
                        row_values.Add(Utility.selectedCustomer.shipmentAddress3);
                        row_values.Add(Utility.selectedCustomer.shipmentAddress4);
                        row_values.Add(Utility.selectedCustomer.shipmentCity);
                        row_values.Add(Utility.selectedCustomer.shipmentState);
                        row_values.Add(Utility.selectedCustomer.shipmentPostal);
                        row_values.Add(Utility.selectedCustomer.shipmentCountry);
                        row_values.Add(Utility.selectedCustomer.comment);
                        row_values.Add(Sale.expectedShipDate.ToString("yyyyMMdd"));
                        row_values.Add(Sale.reference);
                        row_values.Add(Sale.poNumber);
                        row_values.Add(Sale.shipVia);
                        row_values.Add(Sale.disAmtOver ? "1" : "0");
                        row_values.Add(Sale.docDiscIncludedMisc ? "1" : "0");
                        row_values.Add(Sale.docDiscPer.ToString());
                        row_values.Add(Math.Round(Sale.docDiscAmt, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero).ToString());
                        row_values.Add(Sale.docShipDate.ToString("yyyyMMdd"));
                        row_values.Add(Utility.selectedCustomer.shipLocation.Count < 1 ? "" : Utility.selectedCustomer.shipLocation[Utility.selectedCustomer.lastLocPos].locCode);
                        // The location column is sent empty here, in place of
                        // Utility.defaultLocation in the new-document branch.
                        row_values.Add(string.Empty);
                        row_values.Add("0");
                        row_values.Add(Utility.selectedCustomer.shipmentContact);
                        row_values.Add(Utility.selectedCustomer.shipmentPhone);
                        row_values.Add(Utility.selectedCustomer.shipmentFax);
                        row_values.Add(Utility.selectedCustomer.shipmentEmail);
                        row_values.Add(Utility.selectedCustomer.shipmentContactPhone);
                        row_values.Add(Utility.selectedCustomer.shipmentContactFax);
                        row_values.Add(Utility.selectedCustomer.shipmentContactEmail);
                        // The salesperson block is always the "0" flag plus ten empty strings
                        // here, since the keep-quotation values are not sent on this path.
                        row_values.Add("0");
                        row_values.Add(string.Empty);
                        row_values.Add(string.Empty);
                        row_values.Add(string.Empty);
                        row_values.Add(string.Empty);
                        row_values.Add(string.Empty);
                        row_values.Add(string.Empty);
                        row_values.Add(string.Empty);
                        row_values.Add(string.Empty);
                        row_values.Add(string.Empty);
                        row_values.Add(string.Empty);

                        headerTbl = DataTableHelper.AddRowToTable(headerTbl, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes, row_values);

                        if (!GetofflineOrOnlineData.getoffline()) {

                            // Here the stock check runs whenever the loaded document is a
                            // quotation or an order, regardless of edit mode.
                            var doQuantityNegativeCheck = Sale.currentDocType == Utility.SALE_STAGE_QUOTATION || Sale.currentDocType == Utility.SALE_STAGE_ORDER;
                            bool bCheckSuccess = true;
                            string strOver = string.Empty;//UoM, Itemcode

                            if (doQuantityNegativeCheck) {
                                QtyAndCommitQtyinSalesCollection = null;
                                var checkResult = await SaleItemCollectionQtyAndCommitQtyCheck();
                                bCheckSuccess = checkResult.Item1;
                                strOver = checkResult.Item2;
                            }

                            bool bPost = false;

                            // The same decision table as the new-document branch: only a non-empty
                            // strOver can stop or prompt, and a false bCheckSuccess with non-empty
                            // text blocks the post.
                            if (!string.IsNullOrEmpty(strOver)) {
                                if (bCheckSuccess) {
                                    if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_followingItemWillbeNegative + System.Environment.NewLine + strOver, StringResources.prompt_ok, StringResources.prompt_cancel)) {
                                        bPost = true;
                                    }
                                    else {
                                        progress.Off();
                                        return;
                                    }
                                }
                                else {
                                    await DisplayAlert(StringResources.prompt_error, StringResources.err_followingItemNotEnoughStock + System.Environment.NewLine + strOver, StringResources.prompt_ok);
                                    progress.Off();
                                    return;
                                }
                            } else {
                                bPost = true;
                            }

                            if (bPost) {
                                // A non-empty SignString selects the variant that also sends the
                                // signature; both calls pass the removed items so deleted lines
                                // reach the existing document.
                                if (Utility.SignString.Length > 0) {
                                    invoice = await WS.MSOEInvInqPostShipOrInvSign(Sale.invoice.shipNo, Sale.invoice.orderNo, WS.currentCompanyName, Utility.nextPostDocType, WS.currentUser, headerTbl, Utility.saleItemCollection, Utility.removedItemCollection, Utility.SignString);
                                }
                                else {
                                    invoice = await WS.MSOEInvInqPostShipOrInv(Sale.invoice.shipNo, Sale.invoice.orderNo, WS.currentCompanyName, Utility.nextPostDocType, WS.currentUser, headerTbl, Utility.saleItemCollection, Utility.removedItemCollection);
                                }
                            }
                        }
                        else {
                            // PostPendingInqDoc stores the pending post with the current ship and
                            // order numbers and returns the number shown to the user.
                            string docNo = Localfunction.PostPendingInqDoc(Sale.invoice.shipNo, Sale.invoice.orderNo, Utility.nextPostDocType, headerTbl, Utility.saleItemCollection, Utility.removedItemCollection, Utility.SignString);

                            // Offline stock is adjusted only for the ship and ship-and-invoice
                            // targets.
                            if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) {
                                Localfunction.UpdateOfflineStock(Utility.saleItemCollection);
                            }

                            Sale.TaxEdited = false;
                            Sale.noTaxNeeded = false;

                            await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_DocPostedWithPendingDoc, docNo), StringResources.prompt_ok);

                            // Same two-level return as the offline new-document path, which
                            // likewise needs at least two pages on the stack.
                            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                            await Navigation.PopAsync(true);

                            progress.Off();

                            return;
                        }

                        headerTbl = null;
                    } catch (Exception ex) {
                        // Unlike the first branch, this catch does not return; invoice is still
                        // null, so control continues to the else at the end, which also shows
                        // errMsg if it is set.
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    }

                    progress.Off();

                    if (invoice != null) {

                        try {
                            isAfterPostedProcessing = true;
                            Sale.hasEdit = false;
                            Sale.invoice = invoice;

                            Sale.docDiscIncludedMisc = invoice.docDiscIncludedMisc;
                            Sale.docDiscPer = (decimal)invoice.docDiscPer;
                            Sale.docDiscAmt = (decimal)invoice.docDiscAmt;
                            // disAmtOver is cleared unconditionally here, while the new-document
                            // branch keeps it for quotations.
                            Sale.disAmtOver = false;

                            Utility.currentType = Utility.SALE_TYPE_OE;

                            // The posted stage code is converted back into a document type by
                            // getInvoicePostFlagByPostParam, which drives the number and mode
                            // handling below.
                            Sale.currentDocType = Utility.getInvoicePostFlagByPostParam(Utility.nextPostDocType);


                            // Order numbers are normalised per stage: an order uses its order
                            // number as the ship number too, a shipment looks up its order number
                            // through SearchOrderByShipNo with its own progress and error display,
                            // and other stages take the order number from invInfo.
                            if (Sale.currentDocType == Utility.SALE_STAGE_ORDER) {
                                Sale.invoice.shipNo = Sale.invoice.orderNo;
                                Sale.invInfo.orderNo = Sale.invoice.orderNo;
                            }
                            else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT) {
                                progress.On();

                                try {
                                    var invoice1 = Sale.invoice;

                                    invoice1.orderNo = await SearchActivity.SearchOrderByShipNo(Sale.invoice.shipNo);
                                }
                                catch (Exception ex) {
                                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                                }

                                progress.Off();
                            }
                            else {
                                Sale.invoice.orderNo = Sale.invInfo.orderNo;
                            }

                            // Modes follow the new stage. An invoice can only be paid or viewed,
                            // and a shipment is editable only with OEINVAL. An order is editable
                            // only with OESHIPAL when it is not on hold. Example: OESHIPAL true,
                            // onHold true and OEPAYMAL false gives view-only.
                            if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE) {
                                Sale.invInfo.invoiceNo = Sale.invoice.invoiceNo;

                                if (WS.OEPAYMAL) {
                                    isPaymentOnly = true;
                                }
                                else {
                                    isViewOnly = true;
                                }
                            } else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT) {
                                Sale.invInfo.shipNo = Sale.invoice.shipNo;

                                if (WS.OEINVAL) {
                                    isPaymentOnly = false;
                                    isViewOnly = false;
                                }
                                else if (!WS.OEINVAL && WS.OEPAYMAL) {
                                    isPaymentOnly = true;
                                }
                                else {
                                    isViewOnly = true;
                                }
                            } else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER) {
                                // For orders, invInfo.invoiceNo is filled with the order number,
                                // not an invoice number.
                                Sale.invInfo.invoiceNo = Sale.invoice.orderNo;

                                if (WS.OESHIPAL && !Sale.invoice.onHold) {
                                    isPaymentOnly = false;
                                    isViewOnly = false;
                                }
                                else if ((!WS.OESHIPAL || Sale.invoice.onHold) && WS.OEPAYMAL) {
                                    isPaymentOnly = true;
                                }
                                else {
                                    isViewOnly = true;
                                }
                            }

                            // The current-document totals come from subTotal, tax and netTotal,
                            // while the "All" totals come from the result's own aggregate fields.
                            Sale.invInfo.netTotal = invoice.subTotal;
                            Sale.invInfo.taxTotal = invoice.tax;
                            Sale.tax = (decimal)invoice.tax;
                            Sale.invInfo.total = invoice.netTotal;

                            Sale.invInfo.netTotalAll = invoice.netTotalAll;
                            Sale.invInfo.taxTotalAll = invoice.taxTotalAll;
                            Sale.invInfo.totalAll = invoice.totalAll;

                            Sale.nextAction = string.Empty;

                            // Only one message is shown, in priority order: on-hold text as a
                            // warning, then WarnMessage, then errorMsg, and only otherwise the
                            // success message with docNo and a new UUID.
                            if (Sale.invoice.onHold) {
                                await DisplayAlert(StringResources.prompt_warn, Sale.invoice.errorMsg, StringResources.prompt_ok);
                            } else if (!string.IsNullOrEmpty(Sale.invoice.WarnMessage)) {
                                await DisplayAlert(StringResources.prompt_message, Sale.invoice.WarnMessage, StringResources.prompt_ok);
                            }
                            else if (Sale.invoice.errorMsg != "") {
                                await DisplayAlert(StringResources.prompt_message, Sale.invoice.errorMsg, StringResources.prompt_ok);
                            }
                            else {
                                await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_successPost_ord, Sale.invoice.docNo), StringResources.prompt_ok);

                                Utility.UUID = RandomStringGenerator.GetRandString(16);
                            }

                            // After posting to order stage, outstanding quantities are reset to
                            // the full line quantities, as in the new-document branch.
                            if (Sale.currentDocType == Utility.SALE_STAGE_ORDER) {
                                foreach (SaleItem si in Utility.saleItemCollection) {
                                    si.outStandingQty = si.quantity;
                                    si.outStandingUom = si.uom;
                                }
                            }

                            initPicker();

                            OnAppearing();

                            ResetToolBarItems();

                            // The page beneath is removed only when more than two pages are
                            // stacked, so the current page stays open and the user does not return
                            // to an outdated previous page.
                            if (Navigation.NavigationStack.Count > 2) {
                                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                            }

                            check_download = false;

                            keepQuotCheckBox.IsEnabled = true;

                            AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();

                            if (AutoAssignLotSerialButton.IsVisible) {
                                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                            }
                        }
                        finally {
                            isAfterPostedProcessing = false;
                        }
                    }
                    else {
                        if (!string.IsNullOrEmpty(errMsg)) {
                            await DisplayAlert(StringResources.prompt_error, Utility.ParseError(errMsg), StringResources.prompt_ok);
                        }
                        invoice = null;
                        // The checkbox is re-enabled on failure too, so the user can change the
                        // keep-quotation choice and post again.
                        keepQuotCheckBox.IsEnabled = true;
                    }
                    #endregion
                }
            } else {
                // Cancelling the confirmation only clears noTaxNeeded; the picker and PO values
                // are not copied into Sale on this path.
                Sale.noTaxNeeded = false;
            }
        }
    }
}
