/*
 * Handles the document inquiry panel's events: picking a listed document, keeping the date range
 * in order, switching the document-type picker and clearing the search fields. DocumentIsChosen
 * sets the toPaymentOnly and viewOnly fields and Sale.nextAction from trantp and the WS rights
 * flags. It then either hands off to a popup or fetches the document through the web service,
 * checks line location rights and prepares it with Utility.PrepareDocumentInfo. Last, it opens
 * CustomerItem (toGo 1) or reloads the PosPage on top of the main stack (toGo 2). The dateFrom and
 * dateTo fields hold the last accepted picker dates, and DocTypeChanged always ends by calling
 * ClearSearchInput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Views.OE;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    public partial class PosDocumentInquiry_OEView : StackLayout
    {
        /// <summary>
        /// The list is disabled for the whole run and re-enabled in finally, so it cannot be tapped
        /// again while a document loads; only some exits clear SelectedItem.
        /// </summary>
        private async void DocumentIsChosen(object sender, SelectedItemChangedEventArgs ev)
        {
            // Cleared first so a value from an earlier selection does not carry over; only trantp
            // 1 and 2 set it again below.
            Sale.nextAction = string.Empty;
            var list = new List<PostedInvoice>();
            // Clearing SelectedItem later raises this event again with null, and this return ends
            // that second call.
            if (ev.SelectedItem == null)
                return;
            try
            {
                ((ListView)sender).IsEnabled = false;
                var selectedInvoice = (PostedInvoice)ev.SelectedItem;
                InvoiceInfo returnedInfo;
                // For trantp 0 and 3, the rights flags choose between the ChooseOEOrderAction
                // popup, payment-only, view-only or a refusal.
                if (trantp == 0 || trantp == 3)
                {
                    var isOEINVDenied = false;
                    var isOEPAYMDenied = false;
                    var willOEORDDTLBundledPrint = false;
                    var willOEQUOTDTLBundledPrint = false;
                    if (trantp == 0)
                    {
                        // Only incomplete documents get denials; && binds tighter than ||, so
                        // invoicing is denied on OEPOORD alone or on OEORDAL with onHold. Example:
                        // OEPOORD false, OEORDAL true, onHold false, OESHIPAL true gives
                        // isOEPAYMDenied true.
                        if (!selectedInvoice.isCompleted)
                            if (WS.OEPOORD || WS.OEORDAL && selectedInvoice.onHold)
                                isOEINVDenied = true;
                            else if (!selectedInvoice.onHold && WS.OESHIPAL)
                                isOEPAYMDenied = true;

                        // The bundled detail print is offered with the CREATIVE customization or a
                        // server at Ver6900 or later, and only if OEPOORD or OEORDAL is set.
                        if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                            if (WS.OEPOORD || WS.OEORDAL) willOEORDDTLBundledPrint = true;

                        // With no denial, OEPAYMAL gives payment-only and otherwise OEORDV gives
                        // view-only; with neither flag the security-rights error below is shown.
                        if (!isOEINVDenied && !isOEPAYMDenied && WS.OEPAYMAL) toPaymentOnly = true;
                        else if (!isOEINVDenied && !isOEPAYMDenied && !WS.OEPAYMAL && WS.OEORDV) viewOnly = true;
                    }
                    if (trantp == 3)
                    {
                        // For an incomplete trantp 3 document, OEQUOT denies invoicing and OEORDAL
                        // or OEPOORD denies payment; completed documents keep both false.
                        if (!selectedInvoice.isCompleted)
                        {
                            isOEINVDenied = WS.OEQUOT;
                            isOEPAYMDenied = WS.OEORDAL || WS.OEPOORD;
                        }

                        // Same version gate as trantp 0, but OEQUOT offers the order-detail print
                        // and OEQUOTD the quotation-detail print.
                        if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                            if (WS.OEQUOT) willOEORDDTLBundledPrint = true;

                        if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                            if (WS.OEQUOTD) willOEQUOTDTLBundledPrint = true;

                        if (!isOEINVDenied && !isOEPAYMDenied && WS.OEQUOTV)
                            viewOnly = true;
                    }

                    // The non-short-circuit | gives the same result as || here; any denial or
                    // print option sends the user to the popup, and this handler stops.
                    if (isOEINVDenied | isOEPAYMDenied | willOEORDDTLBundledPrint | willOEQUOTDTLBundledPrint)
                    {
                        await PopupNavigation.Instance.PushAsync(new ChooseOEOrderAction(selectedInvoice, trantp, toGo, selectedInvoice.isCompleted));
                        ((ListView)sender).SelectedItem = null;
                        return;
                    }

                    if (toPaymentOnly || viewOnly)
                    {
                        // Both trantp 0 and 3 pass 0 as the type and an empty related number; a
                        // null result ends quietly with the selection cleared.
                        returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(selectedInvoice.orderNo, 0, string.Empty, true, WS.currentCompanyName, WS.currentDBID);
                        if (returnedInfo == null)
                        {
                            ((ListView)sender).SelectedItem = null;
                            return;
                        }
                    }
                    else
                    {
                        // Reached when nothing sends the user to the popup and neither
                        // payment-only nor view-only is set.
                        await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.err_noSecurityRightToDoFurtherAction, StringResources.prompt_ok);
                        return;
                    }
                } //TRAN ORD from OE
                else
                {
                    // trantp 1 always gets a nextAction: full access with OEINVAL, else
                    // payment-only with OEPAYMAL, else view-only.
                    if (trantp == 1)
                    {
                        if (WS.OEINVAL)
                            Sale.nextAction = StringResources.sale_picker_i;
                        else if (WS.OEPAYMAL)
                        {
                            Sale.nextAction = StringResources.sale_picker_paymentOnly;
                            toPaymentOnly = true;
                        }
                        else
                        {
                            Sale.nextAction = StringResources.sale_picker_readonly;
                            viewOnly = true;
                        }
                    }
                    // trantp 2 has no full-access case, only payment-only or view-only.
                    if (trantp == 2)
                    {
                        if (WS.OEPAYMAL)
                        {
                            Sale.nextAction = StringResources.sale_picker_paymentOnly;
                            toPaymentOnly = true;
                        }
                        else
                        {
                            Sale.nextAction = StringResources.sale_picker_readonly;
                            viewOnly = true;
                        }
                    }

                    // Servers older than VerForCyroTor return only the order number here. The
                    // related shipment or invoice has to be looked up separately, and in offline
                    // mode this lookup is skipped.
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) < 0 && !GetofflineOrOnlineData.getoffline())
                    {
                        // One related document is fetched with its orderNo as the related number,
                        // none gives an error, and several open ShipOrInvList so the user can pick
                        // one.
                        list = await GetofflineOrOnlineData.SearchOrderRelatedDoc(selectedInvoice.orderNo, trantp, WS.currentCompanyName, WS.currentUser);
                        if (list.Count == 1)
                            returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(selectedInvoice.orderNo, trantp, list[0].orderNo, false, WS.currentCompanyName, WS.currentDBID);
                        else if (list.Count < 1)
                        {
                            string errStr;
                            // trantp 1 reports a missing shipment; any other value here, that is
                            // 2, reports a missing invoice.
                            if (trantp == 1) errStr = StringResources.err_no_shipment_for_orderNo; else errStr = StringResources.err_no_invoice_for_orderNo;
                            await currContentPage.DisplayAlert(StringResources.prompt_error, errStr, StringResources.prompt_ok);
                            return;
                        }
                        else
                        {
                            await PopupNavigation.Instance.PushAsync(new ShipOrInvList(list, selectedInvoice.orderNo, trantp, toGo));
                            ((ListView)sender).SelectedItem = null;
                            return;
                        }
                    }
                    else returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(selectedInvoice.orderNo, trantp, selectedInvoice.shipNo, false, WS.currentCompanyName, WS.currentDBID);
                }

                // Location rights on the lines matter only with full access; payment-only and
                // view-only skip the check.
                if (!Utility.CheckDtlLocationsRight(returnedInfo.saleItems) && !toPaymentOnly && !viewOnly)
                {
                    // trantp 3 and 0 let the user go on or cancel, each with its own warning text;
                    // trantp 1 and 2 stop with an error.
                    if (trantp == 0 || trantp == 3)
                    {
                        if (trantp == 3 && !await currContentPage.DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightNotLoadLine, StringResources.prompt_ok, StringResources.prompt_cancel))
                            return;
                        if (trantp == 0 && !await currContentPage.DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightLineQtyToZero, StringResources.prompt_ok, StringResources.prompt_cancel))
                            return;
                    }
                    else
                    {
                        await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.err_ItemLineLocationRight, StringResources.prompt_ok);
                        return;
                    }
                }

                // A false result ends the handler without navigating and without clearing the
                // selection.
                if (!await Utility.PrepareDocumentInfo(returnedInfo))
                    return;

                // Called after the document is prepared and before either destination page is
                // opened.
                Localfunction.AddPendingPayment();
                // toGo picks the destination; any other value skips navigation and only clears the
                // selection.
                switch (toGo)
                {
                    case 1:
                        // The else call passes all false, which matches the first call whenever
                        // both flags are false.
                        if (toPaymentOnly || viewOnly)
                            await Navigation.PushAsync(new CustomerItem(false, toPaymentOnly, false, viewOnly));
                        else
                            await Navigation.PushAsync(new CustomerItem(false, false, false, false));
                        break;
                    case 2:
                        // Closes the top popup page, then takes the last page on the main
                        // navigation stack; nothing is reloaded if that page is not a PosPage.
                        await PopupNavigation.Instance.PopAsync();
                        var index = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
                        var currPage = Application.Current.MainPage.Navigation.NavigationStack[index];
                        // loadingInqDoc is true only around SetOrder, and Sale.isPosted is reset
                        // together with the page's own isPosted.
                        if (currPage is PosPage)
                        {
                            ((PosPage)currPage).isPaymentOnly = toPaymentOnly;
                            ((PosPage)currPage).isViewOnly = viewOnly;
                            ((PosPage)currPage).loadingInqDoc = true;
                            ((PosPage)currPage).isPosted = false;
                            Sale.isPosted = false;
                            ((PosPage)currPage).refreshview();
                            await ((PosPage)currPage).SetOrder(false, false, false);
                            ((PosPage)currPage).loadingInqDoc = false;
                            ((PosPage)currPage).resetLoctaionInfo();
                        }

                        break;
                }

                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                // Any failure along the way, including a web service call, is shown through
                // Utility.ParseError; finally still re-enables the list.
                await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                ((ListView)sender).IsEnabled = true;
            }
        }

        /// <summary>
        /// Removes only the first row whose orderNo matches; with no match nothing changes, and
        /// duplicates after the first stay.
        /// </summary>
        public void DeleteListItem(string OrderNum)
        {
            if (this.searchResult.Where(x => x.orderNo == OrderNum).Count() > 0)
                this.searchResult.Remove(searchResult.Where(x => x.orderNo == OrderNum).First());
        }

        /// <summary>
        /// Together with DateTo_DateSelected this keeps dateFrom no later than dateTo; equal dates
        /// pass because Compare returns 0.
        /// </summary>
        private async void DateFrom_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (DateTime.Compare(DateFrom.Date, dateTo) > 0)
            {
                await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.err_dateTooLate, StringResources.prompt_ok);
                // Puts the picker back to the last accepted start date, which already passes the
                // check.
                DateFrom.Date = dateFrom;
            }
            else
                dateFrom = DateFrom.Date;
        }

        private async void DateTo_DateSelected(object sender, DateChangedEventArgs e)
        {
            // A picked end date before dateFrom is refused and the picker reverts to dateTo;
            // otherwise the new date is stored.
            if (DateTime.Compare(DateTo.Date, dateFrom) < 0)
            {
                await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.err_dateTooEarly, StringResources.prompt_ok);
                DateTo.Date = dateTo;
            }
            else
                dateTo = DateTo.Date;
        }

        private void DocTypeChanged(object sender, EventArgs e)
        {
            // The include-completed option is enabled only online and only for orders, or for
            // quotations with the CREATIVE customization or Ver6900 or later.
            if ((completePicker.SelectedItem.ToString() == StringResources.lbl_Order || (completePicker.SelectedItem.ToString() == StringResources.lbl_quotation && (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)))
                && !GetofflineOrOnlineData.getoffline())
            {
                IncludeCompletedCheckBox.IsEnabled = true;
                IncludeCompletedCheckBox.Color = Color.FromHex("5681ba");
            }
            else
            {
                // Unchecked before disabling, so a ticked box that the user can no longer change
                // does not stay set.
                IncludeCompletedCheckBox.IsChecked = false;
                IncludeCompletedCheckBox.IsEnabled = false;
                IncludeCompletedCheckBox.Color = Color.LightGray;
            }

            // Shipment and invoice numbers can be searched only where the server returns them
            // (VerForCyroTor or later, or offline). The customer name field gives its row to
            // Ship_To_Name.
            if ((completePicker.SelectedItem.ToString() == StringResources.lbl_Shipped || completePicker.SelectedItem.ToString() == StringResources.lbl_Invoiced) && (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0 || GetofflineOrOnlineData.getoffline()))
            {
                Customer_Name.IsVisible = false;
                Grid.SetRow(Ship_To_Name, 1);
                ShipInv_No.IsVisible = true;
                if (completePicker.SelectedItem.ToString() == StringResources.lbl_Shipped)
                    ShipInv_No.Placeholder = StringResources.lbl_ShipmentNo;
                else
                    ShipInv_No.Placeholder = StringResources.lbl_InvoiceNo;
            }
            else
            {
                // Restores the default layout: ShipInv_No hidden, Ship_To_Name back in row 0 and
                // Customer_Name shown.
                ShipInv_No.IsVisible = false;
                Grid.SetRow(Ship_To_Name, 0);
                Customer_Name.IsVisible = true;
            }

            // Criteria typed for the previous type, including a now hidden ShipInv_No, are cleared
            // on every type change.
            ClearSearchInput();
        }

        private void DateRangeChecked(object sender, CheckedChangedEventArgs e)
        {
            // Both pickers are enabled or disabled together by the checkbox value.
            if (e.Value)
            {
                DateFrom.IsEnabled = true;
                DateTo.IsEnabled = true;
            }
            else
            {
                DateFrom.IsEnabled = false;
                DateTo.IsEnabled = false;
            }
        }

        private void ClearButtonClicked(object sender, EventArgs e)
        {
            ClearSearchInput();
        }

        /// <summary>
        /// Empties all five text fields; the dates, the type picker and the include-completed
        /// checkbox are left unchanged.
        /// </summary>
        private void ClearSearchInput()
        {
            Order_No.Text = "";
            Ship_To_Name.Text = "";
            Customer_No.Text = "";
            Customer_Name.Text = "";
            ShipInv_No.Text = "";
        }
    }
}
