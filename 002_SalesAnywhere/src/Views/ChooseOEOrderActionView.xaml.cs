/*
 * A popup body for choosing what to do with an existing quote or order: edit it, view it, copy it,
 * delete it, take a payment only, or advance it to order, shipment or invoice. The caller sets the
 * public fields (OrderNum, trantp, isOnHold, isCompleted, docCustID, toGo) and then calls
 * ShowPart, which shows or hides each option section from the document state and the WS permission
 * flags. The CheckedChanged handlers keep the checkboxes consistent with each other. OK_Clicked
 * turns the checked boxes into Sale.nextAction, runs credit and hold checks, and fetches the
 * document. It then deletes it, loads a copy, or prepares it and either pushes CustomerItem or
 * reloads the PosPage, depending on toGo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Views.OE;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseOEOrderActionView : StackLayout
    {
        /// <summary>
        /// Shown as the header by ShowPart, and used as the document key when fetching, deleting
        /// and removing list rows.
        /// </summary>
        public string OrderNum;
        /// <summary>
        /// Compared against the Utility.TRAN_* constants to pick which sections and actions apply.
        /// </summary>
        public int trantp = 0;
        /// <summary>
        /// Read only by ShowPart; OK_Clicked declares a local of the same name that shadows this
        /// field and holds freshly fetched hold status instead.
        /// </summary>
        public bool isOnHold;
        /// <summary>
        /// Passed to Utility.CheckCRLimitExceededAndOnHold when OK is pressed.
        /// </summary>
        public string docCustID;
        /// <summary>
        /// When true, ShowPart hides the edit, order, shipment and invoice sections, but copy can
        /// still remain.
        /// </summary>
        public bool isCompleted;
        /// <summary>
        /// Values for toGo: toCustomerItem pushes a CustomerItem page, and fromLoadPOS reloads the
        /// document into the PosPage on top of the stack.
        /// </summary>
        public const int toCustomerItem = 1;
        public const int fromLoadPOS = 2;
        public int toGo;
        int contentPageIndex = 0;
        Page currContentPage;

        public ChooseOEOrderActionView()
        {
            InitializeComponent();
            // Captures the top page of the main navigation stack at construction; every alert in
            // this view is shown on that page. The view must therefore be built while the intended
            // page is on top, and an empty stack would make the index -1 and throw.
            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];
        }


        /// <summary>
        /// Must run after the public fields are set. It only hides Edit, Order, Shipment, Invoice,
        /// Copy and the header section, and only shows Delete, QtyChoose, PaymentOnly and ViewOnly,
        /// so a second call cannot undo an earlier hide.
        /// </summary>
        public void ShowPart()
        {
            if (!string.IsNullOrEmpty(this.OrderNum))
            {
                Header.Text = this.OrderNum;
            }

            // && binds tighter than ||, so Edit stays visible in three separate cases, all of
            // which need !isCompleted: a quote with OEQUOT, an order with OEPOORD, or an on-hold
            // order with OEORDAL.
            if (!((trantp == Utility.TRAN_QUOTE) && WS.OEQUOT && !isCompleted || (trantp == Utility.TRAN_ORDER) && WS.OEPOORD && !isCompleted || (trantp == Utility.TRAN_ORDER) && WS.OEORDAL && isOnHold && !isCompleted))
            {
                EditPart.IsVisible = false;
            }
            // Order (converting a quote) is kept only for uncompleted quotes with OEORDAL or
            // OEPOORD. For example, a quote with OEPOORD true and OEORDAL false makes both halves
            // of the || false, so the section stays visible.
            if ((trantp != Utility.TRAN_QUOTE || !WS.OEORDAL && !WS.OEPOORD) || isCompleted)
            {
                OrderPart.IsVisible = false;
            }
            // Shipment needs OEPOORD and OESHIPAL for a quote, or OESHIPAL and not on hold for an
            // order.
            if ((!((trantp == Utility.TRAN_QUOTE) && WS.OEPOORD && WS.OESHIPAL) && !((trantp == Utility.TRAN_ORDER) && WS.OESHIPAL && !isOnHold)) || isCompleted)
            {
                ShipmentPart.IsVisible = false;
            }
            // Invoice needs everything Shipment needs plus OEINVAL, so with the same inputs
            // Invoice is never visible while Shipment is hidden.
            if ((!((trantp == Utility.TRAN_QUOTE) && WS.OEPOORD && WS.OESHIPAL && WS.OEINVAL) && !((trantp == Utility.TRAN_ORDER) && WS.OESHIPAL && WS.OEINVAL && !isOnHold)) || isCompleted)
            {
                InvoicePart.IsVisible = false;
            }

            // Delete is switched on rather than off. It applies only to quotes with OEQUOTD, only
            // when getoffline() returns false, and only when the named customization is present or
            // the service version is at least WS.Ver6900.
            if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                if (trantp == Utility.TRAN_QUOTE && WS.OEQUOTD && !GetofflineOrOnlineData.getoffline())
                {
                    DeletePart.IsVisible = true;
                }
            }
            // Copy passes the same customization/version gate and uses the same permission cases
            // as Edit, but ignores isCompleted, so a completed document can still be copied.
            if (!(WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0) || (((trantp != Utility.TRAN_QUOTE || !WS.OEQUOT) && (trantp != Utility.TRAN_ORDER || !WS.OEPOORD) && (trantp != Utility.TRAN_ORDER || !WS.OEORDAL || !isOnHold)) ))
            {
                CopyPart.IsVisible = false;
            }

            // The original/outstanding quantity choice exists only for orders. For quotes,
            // OK_Clicked always copies original quantities.
            if (trantp == Utility.TRAN_ORDER && CopyPart.IsVisible)
            {
                QtyChoosePart.IsVisible = true;
            }

            // Picks the section label from the eight visible/hidden combinations of Edit, Copy and
            // Delete. When all three are hidden, the whole EditCopyPart is hidden instead of
            // relabelled.
            if (EditPart.IsVisible && CopyPart.IsVisible && DeletePart.IsVisible)
            {
                lblEditCopyPart.Text = StringResources.lbl_EditOrCopyOrDelete;
            }
            else if (EditPart.IsVisible && CopyPart.IsVisible && !DeletePart.IsVisible)
            {
                lblEditCopyPart.Text = StringResources.lbl_EditOrCopy;
            }
            else if (EditPart.IsVisible && !CopyPart.IsVisible && DeletePart.IsVisible)
            {
                lblEditCopyPart.Text = StringResources.lbl_EditOrDelete;
            }
            else if (EditPart.IsVisible && !CopyPart.IsVisible && !DeletePart.IsVisible)
            {
                lblEditCopyPart.Text = StringResources.lbl_edit;
            }
            else if (!EditPart.IsVisible && CopyPart.IsVisible && DeletePart.IsVisible)
            {
                lblEditCopyPart.Text = StringResources.lbl_CopyOrDelete;
            }
            else if (!EditPart.IsVisible && CopyPart.IsVisible && !DeletePart.IsVisible)
            {
                lblEditCopyPart.Text = StringResources.lbl_copy;
            }
            else if (!EditPart.IsVisible && !CopyPart.IsVisible && DeletePart.IsVisible)
            {
                lblEditCopyPart.Text = StringResources.lbl_delete;
            }
            else if (!EditPart.IsVisible && !CopyPart.IsVisible && !DeletePart.IsVisible) {
                EditCopyPart.IsVisible = false;
            }

            if (!OrderPart.IsVisible && !ShipmentPart.IsVisible && !InvoicePart.IsVisible)
            {
                //子件create document area下只顯示paymontPart
                if (CopyPart.IsVisible && WS.OEPAYMAL && (trantp != Utility.TRAN_QUOTE))
                {
                    // Payment-only is offered when no create-document option survives, Copy is
                    // visible, OEPAYMAL is set and the document is not a quote.
                    PaymentOnlyPart.IsVisible = true;
                    lbl_createdoc.Text = StringResources.lbl_paymentOnly;
                }
                else
                {
                    //子件create document area下只顯示ViewOnlyPart
                    if (((trantp == Utility.TRAN_QUOTE) && WS.OEQUOTV) || ((trantp == Utility.TRAN_ORDER) && WS.OEORDV) || ((trantp == Utility.TRAN_SALE) && WS.OEORDV) || ((trantp == Utility.TRAN_RETURN) && WS.OEINVV))
                    {
                        // View-only depends on a per-type view flag. Sales reuse the order flag
                        // OEORDV, and returns use OEINVV.
                        ViewOnlyPart.IsVisible = true;
                        lbl_createdoc.Text = StringResources.lbl_readOnly;
                    }
                    else { lbl_createdoc.IsVisible = false; }
                }
            }


        }

        /// <summary>
        /// Detaches the OK and Cancel handlers and disables every checkbox so that taps during the
        /// awaits below cannot start a second run; the finally block restores them. An early return
        /// inside the try skips the PopAsync at the end, so the popup stays open for another try. A
        /// finished path or a caught exception falls through to that PopAsync and closes it.
        /// </summary>
        async void OK_Clicked(object sender, EventArgs e)
        {

            try
            {
                OK.Clicked -= OK_Clicked;
                CancelButton.Clicked -= OnClose;

                // Cleared first so a choice from an earlier run cannot carry over.
                Sale.nextAction = string.Empty;

                EditCheckbox.IsEnabled = false;
                CopyCheckbox.IsEnabled = false;
                OrderCheckbox.IsEnabled = false;
                ShipmentCheckbox.IsEnabled = false;
                InvoiceCheckbox.IsEnabled = false;
                PaymentOnlyCheckbox.IsEnabled = false;
                DeleteCheckbox.IsEnabled = false;
                ViewOnlyCheckbox.IsEnabled = false;
                OriginQtyCheckbox.IsEnabled = false;
                OutStandQtyCheckbox.IsEnabled = false;
                // Edit wins over View, and View wins over the stage boxes, where the highest stage
                // wins. For example, a quote with Invoice checked gives sale_picker_osi whatever
                // else is ticked. For an order only the s and si actions exist, so Order alone on
                // an order leaves nextAction empty.
                if (EditCheckbox.IsChecked)
                    Sale.nextAction = StringResources.sale_picker_edit;
                else if (ViewOnlyCheckbox.IsChecked)
                    Sale.nextAction = StringResources.sale_picker_readonly;
                else
                {
                    if (trantp == Utility.TRAN_QUOTE)
                    {
                        if (InvoiceCheckbox.IsChecked)
                            Sale.nextAction = StringResources.sale_picker_osi;
                        else if (ShipmentCheckbox.IsChecked)
                            Sale.nextAction = StringResources.sale_picker_os;
                        else if (OrderCheckbox.IsChecked)
                            Sale.nextAction = StringResources.sale_picker_o;
                    }
                    else if (trantp == Utility.TRAN_ORDER)
                    {
                        if (InvoiceCheckbox.IsChecked)
                            Sale.nextAction = StringResources.sale_picker_si;
                        else if (ShipmentCheckbox.IsChecked)
                            Sale.nextAction = StringResources.sale_picker_s;
                    }


                }

                bool isCrLimitExceeded = false;
                bool isOnHold = false;
                // Relies on the list order: index 0 is credit-limit-exceeded and index 1 is
                // on-hold.
                List<bool> onHoldAndCrExceededList = await Utility.CheckCRLimitExceededAndOnHold(docCustID);
                isCrLimitExceeded = onHoldAndCrExceededList[0];
                isOnHold = onHoldAndCrExceededList[1];
                // Applies only to create-stage actions, because copy and payment-only leave
                // nextAction empty. When credit is exceeded, converting a quote to an order may go
                // ahead after a confirm, and it goes ahead silently when the gate fails. Any
                // shipment or invoice action is refused, and Shipment is unchecked.
                if (isCrLimitExceeded && !EditCheckbox.IsChecked && !DeleteCheckbox.IsChecked && !ViewOnlyCheckbox.IsChecked && Sale.nextAction!=string.Empty)
                {
                    //只在產生訂單時跳出credit limit訊息，故警告只在產生訂單時視WS.customizations內有無BAASS或CREATIVE檔案來決定跳不跳訊息
                    if (Sale.nextAction == StringResources.sale_picker_o)
                    {
                        if ((WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0) &&
                        !await currContentPage.DisplayAlert(StringResources.prompt_message, StringResources.msg_CusCreditLimitExceeded, StringResources.prompt_continue, StringResources.prompt_cancel))
                            return;
                    }
                    else
                    {
                        await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.msg_onlyCanDoOrderOnHold, StringResources.prompt_ok);
                        // Setting this programmatically still fires
                        // ShipmentCheckbox_CheckedChanged, which also clears Invoice.
                        ShipmentCheckbox.IsChecked = false;
                        return;
                    }
                }
                else if (isOnHold && !EditCheckbox.IsChecked && !DeleteCheckbox.IsChecked && !ViewOnlyCheckbox.IsChecked && Sale.nextAction!=string.Empty)
                {
                    if (WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                    {
                        if (!await currContentPage.DisplayAlert(StringResources.prompt_message, StringResources.msg_customerOnHold, StringResources.prompt_continue, StringResources.prompt_cancel))
                            return;
                    }

                }


                // Copy, payment-only and delete never set nextAction, so they are tested here
                // separately.
                if (Sale.nextAction == string.Empty && !CopyCheckbox.IsChecked && !PaymentOnlyCheckbox.IsChecked && !DeleteCheckbox.IsChecked)
                {
                    await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.msg_nothingHaveChoose, StringResources.prompt_ok);
                    return;
                }
                else
                {
                    ((Button)sender).IsEnabled = false;
                    CancelButton.IsEnabled = false;
                }

                InvoiceInfo returnedInfo = null;

                // Delete needs no document data. The fourth argument is true for edit, copy,
                // payment-only and view, and false for the stage actions.
                if (!DeleteCheckbox.IsChecked)
                {
                    if (EditCheckbox.IsChecked || CopyCheckbox.IsChecked || PaymentOnlyCheckbox.IsChecked || ViewOnlyCheckbox.IsChecked)
                        returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(OrderNum, 0, string.Empty, true, WS.currentCompanyName, WS.currentDBID);
                    else
                        returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(OrderNum, 0, string.Empty, false, WS.currentCompanyName, WS.currentDBID);

                    // The line-location check applies only to copy and stage actions. Quotes and
                    // orders each get their own warning, where cancel aborts; any other type gets
                    // an error and stops.
                    if (!Utility.CheckDtlLocationsRight(returnedInfo.saleItems) && !EditCheckbox.IsChecked && !PaymentOnlyCheckbox.IsChecked && !ViewOnlyCheckbox.IsChecked)
                    {
                        if (trantp == Utility.TRAN_QUOTE || trantp == Utility.TRAN_ORDER)
                        {
                            if (trantp == Utility.TRAN_QUOTE)
                            {
                                if (!await currContentPage.DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightNotLoadLine, StringResources.prompt_ok, StringResources.prompt_cancel))
                                    return;
                            }

                            if (trantp == Utility.TRAN_ORDER)
                            {
                                if (!await currContentPage.DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightLineQtyToZero, StringResources.prompt_ok, StringResources.prompt_cancel))
                                    return;
                            }
                        }
                        else
                        {
                            await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.err_ItemLineLocationRight, StringResources.prompt_ok);
                            return;
                        }
                    }

                }

                // After the user confirms and the delete succeeds, OrderNum is removed from each
                // list that is present. That includes the captured page when it is one of the two
                // inquiry pages, and the popup just beneath this one when it is a LoadCustDtlPage.
                // A failed delete shows nothing, and the popup still closes.
                if (DeleteCheckbox.IsChecked)
                {
                    if (await currContentPage.DisplayAlert(StringResources.prompt_warn, String.Format(StringResources.warn_DeleteQuotation, OrderNum), StringResources.prompt_ok, StringResources.prompt_cancel))
                    {
                        if (await WS.DeleteQuotation(OrderNum, WS.currentCompanyName))
                        {
                            if (currContentPage is PosDocumentInquiry_OE posDocumentInquiry)
                            {
                                posDocumentInquiry.DeleteListItem(OrderNum);
                            }
                            if (PopupNavigation.Instance.PopupStack.Count >= 2 && PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 2] is LoadCustDtlPage)
                            {
                                ((LoadCustDtlPage)PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 2]).DeleteListItem(OrderNum);
                            }
                            if (currContentPage is DocumentInquiry_OE documentInquiry)
                            {
                                documentInquiry.DeleteListItem(OrderNum);
                            }
                            await currContentPage.DisplayAlert(StringResources.prompt_message, String.Format(StringResources.msg_QuotationDeleted, OrderNum), StringResources.prompt_ok);
                        }
                    }
                    else
                        return;
                }
                else if (CopyCheckbox.IsChecked)
                {
                    // Quotes always copy original quantities; for orders, OriginQtyCheckbox
                    // decides.
                    bool origQty = true;
                    if (trantp == Utility.TRAN_ORDER)
                    {
                        origQty = OriginQtyCheckbox.IsChecked;
                    }

                    if (await Utility.PrepareDocumentItemsOnly(returnedInfo, origQty))
                    {

                        // Order copies re-check hold and credit against Utility.selectedCustomer
                        // as it stands after PrepareDocumentItemsOnly, using the local
                        // CheckOnHoldAndCreditLimit.
                        if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                        {
                            if (trantp == Utility.TRAN_ORDER)
                            {
                                if (!await CheckOnHoldAndCreditLimit(Utility.selectedCustomer))
                                {
                                    return;
                                }
                            }
                        }

                        // -1 marks that no document is loaded. Whether one was loaded before is
                        // recorded first, for RefreshCustomer, then reset so the copy is treated
                        // as a new document.
                        bool loadedDocBefore = (Sale.currentDocType == -1) ? false : true;
                        Sale.currentDocType = -1;


                        if (trantp == Utility.TRAN_QUOTE)
                        {
                            Utility.currentType = Utility.SALE_TYPE_QUOTE;
                            Utility.nextPostDocType = Utility.SALE_STAGE_QUOTATION;
                        }
                        else
                        {
                            Utility.currentType = Utility.SALE_TYPE_OE;
                            if (trantp == Utility.TRAN_ORDER)
                                Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                        }
                        switch (toGo)
                        {
                            // A failed price update breaks out without navigating, and the popup
                            // still closes at the end.
                            case toCustomerItem:
                                if (!await Utility.UpdateUtilityCollectionPrice(false))
                                    break;
                                // Clears the header fields so the copy starts as a new document,
                                // with today's dates, no PO, reference or comment, and no document
                                // discount.
                                Sale.invoice = null;
                                Sale.invInfo = new InvoiceInfo();
                                Sale.poNumber = string.Empty;
                                Sale.reference = string.Empty;
                                Utility.selectedCustomer.comment = string.Empty;
                                Sale.expectedShipDate = DateTime.Today;
                                Sale.docShipDate = DateTime.Today;
                                Sale.docDiscIncludedMisc = false;
                                Sale.docDiscPer = 0;
                                Sale.docDiscAmt = 0;

                                Sale.isEdit = false;
                                Sale.hasEdit = false;
                                await Navigation.PushAsync(new CustomerItem(false, false, true, false));
                                break;
                            case fromLoadPOS:
                                // Acts only when this view's navigation top is a PosPage.
                                // loadingInqDoc stays true while the copy is loaded and is always
                                // cleared in the finally block.
                                if (Navigation.NavigationStack != null)
                                {
                                    if (Navigation.NavigationStack[Navigation.NavigationStack.Count - 1] is PosPage posPage)
                                    {
                                        try
                                        {
                                            posPage.loadingInqDoc = true;
                                            posPage.isPaymentOnly = false;
                                            posPage.isViewOnly = false;
                                            posPage.isPosted = false;
                                            Sale.isPosted = false;

                                            // The first two flags tell ResetOrder whether the copy
                                            // is a quote or an order.
                                            await posPage.ResetOrder((trantp == Utility.TRAN_QUOTE), (trantp == Utility.TRAN_ORDER), false, false, true);

                                            await posPage.RefreshCustomer(loadedDocBefore);
                                            Sale.docDiscIncludedMisc = false;
                                            Sale.docDiscPer = 0;
                                            Sale.docDiscAmt = 0;

                                            posPage.RetSetKeepQuotation(true);
                                            posPage.resetLoctaionInfo();
                                            // Tax and totals are recalculated only if the price
                                            // update succeeds.
                                            if (await Utility.UpdateUtilityCollectionPrice(false))
                                            {
                                                await posPage.CalcDocTax(true);
                                                posPage.UpdateOrderTotals();
                                            }
                                            // Pops one popup here, in addition to the pop at the
                                            // end of the handler.
                                            if (PopupNavigation.Instance.PopupStack.Count > 0)
                                            {
                                                await PopupNavigation.Instance.PopAsync(true);
                                            }
                                        }
                                        finally {
                                            posPage.loadingInqDoc = false;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    else
                        return;

                }
                else
                {
                    if (await Utility.PrepareDocumentInfo(returnedInfo, false))
                    {
                        // Runs for edit, view, payment-only and stage actions once the document
                        // has been prepared.
                        Localfunction.AddPendingPayment();
                        switch (toGo)
                        {
                            case toCustomerItem:
                                // Edit or view passes the checkbox states through, including
                                // payment-only when it is combined with edit. Payment-only alone
                                // and the stage actions push with all flags false.
                                if (EditCheckbox.IsChecked || ViewOnlyCheckbox.IsChecked)
                                    await Navigation.PushAsync(new CustomerItem(EditCheckbox.IsChecked, PaymentOnlyCheckbox.IsChecked, CopyCheckbox.IsChecked, ViewOnlyCheckbox.IsChecked));
                                else
                                    await Navigation.PushAsync(new CustomerItem(false, false, false, false));
                                break;
                            case fromLoadPOS:
                                //關閉LodaPOSdoc post後彈跳POPdialog(有選要產生doc之後彈跳的商选項)
                                await PopupNavigation.Instance.PopAsync(true);
                                int contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
                                Page currPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];
                                if (currPage is PosPage posPage)
                                {
                                    posPage.loadingInqDoc = true;
                                    posPage.isEdit = EditCheckbox.IsChecked;
                                    Sale.isEdit = EditCheckbox.IsChecked;
                                    posPage.isPaymentOnly = PaymentOnlyCheckbox.IsChecked;
                                    posPage.isViewOnly = ViewOnlyCheckbox.IsChecked;
                                    posPage.isPosted = false;
                                    Sale.isPosted = false;
                                    posPage.refreshview();
                                    // Passes the three stage boxes so the PosPage knows which
                                    // documents to create.
                                    await posPage.SetOrder(OrderCheckbox.IsChecked, ShipmentCheckbox.IsChecked, InvoiceCheckbox.IsChecked);
                                    posPage.loadingInqDoc = false;
                                    posPage.resetLoctaionInfo();
                                }
                                break;
                        }
                    }
                    else
                        return;
                }
            }
            catch (Exception ex)
            {
                // Shows the error on the captured page; execution then runs the finally block and
                // closes the popup.
                await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                OK.Clicked += OK_Clicked;
                CancelButton.Clicked += OnClose;

                ((Button)sender).IsEnabled = true;
                CancelButton.IsEnabled = true;

                EditCheckbox.IsEnabled = true;
                CopyCheckbox.IsEnabled = true;
                OrderCheckbox.IsEnabled = true;
                ShipmentCheckbox.IsEnabled = true;
                InvoiceCheckbox.IsEnabled = true;
                PaymentOnlyCheckbox.IsEnabled = true;
                DeleteCheckbox.IsEnabled = true;
                ViewOnlyCheckbox.IsEnabled = true;
                OriginQtyCheckbox.IsEnabled = true;
                OutStandQtyCheckbox.IsEnabled = true;
            }

            // Reached only after a completed action or a caught exception.
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Copy excludes every other action. Checking it selects original quantity unless
        /// outstanding is already chosen; unchecking it clears both quantity boxes.
        /// </summary>
        void CopyCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                EditCheckbox.IsChecked = false;
                OrderCheckbox.IsChecked = false;
                ShipmentCheckbox.IsChecked = false;
                InvoiceCheckbox.IsChecked = false;
                PaymentOnlyCheckbox.IsChecked = false;
                DeleteCheckbox.IsChecked = false;
                ViewOnlyCheckbox.IsChecked = false;
                if (!OutStandQtyCheckbox.IsChecked) {
                    OriginQtyCheckbox.IsChecked = true;
                }
            }
            else
            {
                OriginQtyCheckbox.IsChecked = false;
                OutStandQtyCheckbox.IsChecked = false;
            }
        }

        /// <summary>
        /// Together with the outstanding handler, the two quantity boxes act like radio buttons
        /// under Copy. Checking one checks Copy and clears the other. Unchecking one while Copy is
        /// on checks the other, so exactly one stays on. The chain stops because setting an
        /// unchanged value raises no event.
        /// </summary>
        void OriginQtyCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                CopyCheckbox.IsChecked = true;
                OutStandQtyCheckbox.IsChecked = false;
            }
            else
            {
                if (CopyCheckbox.IsChecked)
                {
                    OutStandQtyCheckbox.IsChecked = true;
                }
            }
        }

        void OutStandQtyCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                CopyCheckbox.IsChecked = true;
                OriginQtyCheckbox.IsChecked = false;
            }
            else
            {
                if (CopyCheckbox.IsChecked)
                {
                    OriginQtyCheckbox.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Edit clears every other action except payment-only, which may be combined with it.
        /// </summary>
        void EditCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                CopyCheckbox.IsChecked = false;
                OrderCheckbox.IsChecked = false;
                ShipmentCheckbox.IsChecked = false;
                InvoiceCheckbox.IsChecked = false;
                DeleteCheckbox.IsChecked = false;
                ViewOnlyCheckbox.IsChecked = false;
            }
        }
        /// <summary>
        /// Payment-only clears only copy, delete and view, so it can coexist with edit and the
        /// stage boxes.
        /// </summary>
        void PaymentOnlyCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                CopyCheckbox.IsChecked = false;
                DeleteCheckbox.IsChecked = false;
                ViewOnlyCheckbox.IsChecked = false;
            }
        }

        /// <summary>
        /// Delete and view-only each clear every other box, including the quantity choices.
        /// </summary>
        void DeleteCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                EditCheckbox.IsChecked = false;
                CopyCheckbox.IsChecked = false;
                OrderCheckbox.IsChecked = false;
                ShipmentCheckbox.IsChecked = false;
                InvoiceCheckbox.IsChecked = false;
                PaymentOnlyCheckbox.IsChecked = false;
                OriginQtyCheckbox.IsChecked = false;
                OutStandQtyCheckbox.IsChecked = false;
                ViewOnlyCheckbox.IsChecked = false;
            }
        }

        void ViewOnlyCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                EditCheckbox.IsChecked = false;
                CopyCheckbox.IsChecked = false;
                OrderCheckbox.IsChecked = false;
                ShipmentCheckbox.IsChecked = false;
                InvoiceCheckbox.IsChecked = false;
                PaymentOnlyCheckbox.IsChecked = false;
                OriginQtyCheckbox.IsChecked = false;
                OutStandQtyCheckbox.IsChecked = false;
                DeleteCheckbox.IsChecked = false;
            }

        }

        /// <summary>
        /// Shipment and invoice depend on an order, so unchecking Order clears them.
        /// </summary>
        void OrderCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                CopyCheckbox.IsChecked = false;
                EditCheckbox.IsChecked = false;
                DeleteCheckbox.IsChecked = false;
                ViewOnlyCheckbox.IsChecked = false;
            }
            else
            {
                ShipmentCheckbox.IsChecked = false;
                InvoiceCheckbox.IsChecked = false;
            }
        }

        /// <summary>
        /// Detaches itself while it awaits the alert and unchecks its own box, so those changes do
        /// not re-enter it; both exits attach it again. With auto-invoice on, shipment either pulls
        /// in Invoice when OEINVAL is set or is refused when it is not. Otherwise checking shipment
        /// also checks Order.
        /// </summary>
        async void ShipmentCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            ShipmentCheckbox.CheckedChanged -= ShipmentCheckbox_CheckedChanged;

            if (e.Value)
            {
                if (WS.isAutoCreateInvoice && WS.OEINVAL)
                {
                    InvoiceCheckbox.IsChecked = true;
                }

                if (WS.isAutoCreateInvoice && !WS.OEINVAL)
                {
                    await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.msg_SettingCauseCannotDoShipment, StringResources.prompt_ok);
                    ShipmentCheckbox.IsChecked = false;
                    ShipmentCheckbox.CheckedChanged += ShipmentCheckbox_CheckedChanged;
                    return;
                }

                OrderCheckbox.IsChecked = true;
            }
            else
            {
                InvoiceCheckbox.IsChecked = false;
            }

            ShipmentCheckbox.CheckedChanged += ShipmentCheckbox_CheckedChanged;
        }

        /// <summary>
        /// An invoice implies a shipment. Unchecking Invoice clears Shipment only under
        /// auto-invoice, where the two always go together.
        /// </summary>
        void InvoiceCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                ShipmentCheckbox.IsChecked = true;
            }
            else
            {
                if (WS.isAutoCreateInvoice)
                {
                    ShipmentCheckbox.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Closes the popup without taking any action.
        /// </summary>
        async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// An on-hold customer returns the user's answer at once, without a credit check. Credit is
        /// checked only when a limit is set and the balance is strictly greater, so a balance of
        /// 1000 against a limit of 1000 passes without a prompt.
        /// </summary>
        async Task<bool> CheckOnHoldAndCreditLimit(Customer customer)
        {
            if (customer.onHold)
            {
                return await currContentPage.DisplayAlert(StringResources.prompt_message, StringResources.msg_customerOnHold, StringResources.prompt_continue, StringResources.prompt_cancel);
            }
            if (customer.hasSetCreditLimit)
            {
                if (customer.amtOfBalance > customer.amtOfCreditLimit)
                {
                    if (!await currContentPage.DisplayAlert(StringResources.prompt_message, StringResources.msg_CusCreditLimitExceeded, StringResources.prompt_continue, StringResources.prompt_cancel))
                        return false;
                }
            }
            return true;
        }
    }


}
