/*
 * Shows a payment popup for the current sale: it works out the outstanding balance and change,
 * posts receipts or prepayments, and can charge through a payment gateway. On appearing it looks
 * up gateway info once, and refreshView then rebuilds totals from the shared static Sale state and
 * enables or disables the inputs. Posting goes through PostPaymentCore, which picks the OE or AR
 * path by Utility.currentType, adds the resulting payment to Sale.invInfo.payments and refreshes
 * the view. A gateway charge opens a CreditCardPage that is given this page, and
 * SuccessfulPaymentCallback reposts without the OE confirmation prompt. Closing checks the
 * outstanding balance in POS mode before the page is popped.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Views;
using SalesAnywhere.Views.OE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Progress indicator for this page. Each remote step turns it On and then Off.
        /// </summary>
        ProgressHelper progress;
        /// <summary>
        /// Static, so every instance shares it and any code can fill it before a failed post. The
        /// constructor and each post-failure alert reset it to empty after appending it to the
        /// message.
        /// </summary>
        public static string errMsg;
        /// <summary>
        /// Cached per page. GetPaymentGatewayInfo skips the lookup once this is non-null, so an
        /// online result is reused on later appearances.
        /// </summary>
        public PaymentGatewayInfo paymentGatewayInfo;
        /// <summary>
        /// True only after an online lookup returns a non-null PaymentGateway. It gates whether
        /// EnableDisbleFields calls TogglePostChargeButtons.
        /// </summary>
        bool IsPaymentGatewayWorking;
        /// <summary>
        /// Optional owning POS page. It is null with the parameterless constructor, and then no
        /// PaymentPosted notification or print popup follows.
        /// </summary>
        PosPage posPage;
        /// <summary>
        /// When true, the balance is derived as Sale.invInfo.totalAll minus paymentAll instead of
        /// Sale.balance. Only OnAppearing sets it, and nothing here resets it.
        /// </summary>
        bool newCalculateBalance = false;
        public PosPage PosPage
        {
            get { return posPage; }
        }

        /// <summary>
        /// initPicker runs before the entry handlers are attached. It picks a payment code so that
        /// PaymentCodePicker.SelectedIndex can index WS.currentPaymCodeList in later lookups.
        /// </summary>
        public PaymentPage()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            errMsg = "";
            initPicker();
            AmountEntry.Unfocused += Amount_Unfocused;
            AmountEntry.Completed += AmountEntry_Completed;
            AmountEntry.Focused += EntryHelper.HighlightText;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then keeps the POS page that receives
        /// PaymentPosted and controls the print popup on close.
        /// </summary>
        public PaymentPage(PosPage posPage) : this()
        {
            this.posPage = posPage;
        }

        /// <summary>
        /// Looks up gateway info only while paymentGatewayInfo is null. Offline, the field stays
        /// null and the charge button is hidden. A null PaymentGateway returns early but still
        /// passes through finally, which hides the button and turns progress off. Any exception
        /// marks the gateway as not working.
        /// </summary>
        async Task GetPaymentGatewayInfo()
        {
            if (paymentGatewayInfo == null)
            {
                try
                {
                    if (!GetofflineOrOnlineData.getoffline())
                    {
                        progress.On();
                        paymentGatewayInfo = await WS.GetPaymentGatewayInfo(WS.currentCompanyName);
                        if (paymentGatewayInfo.PaymentGateway == null)
                        {
                            IsPaymentGatewayWorking = false;
                            return;
                        }
                        ChargePayment.IsVisible = true;
                        IsPaymentGatewayWorking = true;
                    }
                    else
                    {
                        PaymCode selectedPaymentCode = WS.currentPaymCodeList[PaymentCodePicker.SelectedIndex];

                        ChargePayment.IsVisible = false;
                        IsPaymentGatewayWorking = false;
                    }
                }
                catch (Exception)
                {
                    IsPaymentGatewayWorking = false;
                }
                finally
                {
                    // Handles every non-working outcome in one place: offline, a null gateway, or
                    // an exception.
                    if (!IsPaymentGatewayWorking)
                    {
                        ChargePayment.IsVisible = false;
                    }

                    progress.Off();
                }
            }
        }

        /// <summary>
        /// Widens the margin when the page is shown as a popup and chooses the balance formula. It
        /// waits for the gateway lookup before refreshing, so refreshView and EnableDisbleFields
        /// see the final IsPaymentGatewayWorking value.
        /// </summary>
        protected async override void OnAppearing()
        {
            if (PopupHelper.IsPopup(this))
            {
                topStack.Margin = new Thickness(200, 20);
            }
            // Only OE sales with a document type other than -1 use the invoice-info totals.
            if (Utility.currentType == Utility.SALE_TYPE_OE && Sale.currentDocType != (-1))
            {
                newCalculateBalance = true;
            }

            await GetPaymentGatewayInfo();
            // The refresh is queued on the main thread because it writes to controls.
            Device.BeginInvokeOnMainThread(() =>
            {
                refreshView();
            });
            
        }
        /// <summary>
        /// Live preview of balance and change from the typed amount. Text that does not parse gives
        /// 0, so the full balance shows. Example: balance 50 and amount 60 give trueBalance -10, so
        /// change shows 10 and balance 0. Amount 30 shows balance 20 and leaves Sale.changes as the
        /// change.
        /// </summary>
        void UpdateAmounts()
        {
            decimal changes = Sale.changes;
            decimal.TryParse(AmountEntry.Text, out decimal tempPaymAmt);

            decimal CalculatedBalance;
            if (newCalculateBalance)
            {
                CalculatedBalance = (decimal)Sale.invInfo.totalAll - (decimal)Sale.invInfo.paymentAll;
            }
            else
            {
                CalculatedBalance = Sale.balance;
            }

            decimal trueBalance = CalculatedBalance - tempPaymAmt;

            if (trueBalance < 0)
            {
                changes = -trueBalance;
                trueBalance = 0;
            }
            // Plain ToString here, whereas refreshView formats these labels with
            // Utility.GetFormatedNumber.
            lbl_Balance.Text = trueBalance.ToString();
            lbl_Changes.Text = changes.ToString();
        }

        void Amount_Unfocused(object sender, FocusEventArgs e)
        {
            UpdateAmounts();
        }

        void AmountEntry_Completed(object sender, EventArgs e)
        {
            UpdateAmounts();
        }

        /// <summary>
        /// Fills the picker with codes in WS.currentPaymCodeList order, so SelectedIndex maps
        /// straight onto that list. The customer's default code is selected when set. If that code
        /// is not in the list, SelectedIndex stays negative and falls back to the first code.
        /// </summary>
        void initPicker()
        {
            PaymentCodePicker.ItemsSource = new List<String>();
            PaymentCodePicker.ItemsSource = WS.currentPaymCodeList.Select(x => x.paymCode).ToList();
            if (!string.IsNullOrEmpty(Utility.selectedCustomer.defaultPaymentCode))
            {
                PaymentCodePicker.SelectedItem = Utility.selectedCustomer.defaultPaymentCode;
                if (PaymentCodePicker.SelectedIndex < 0)
                {
                    PaymentCodePicker.SelectedIndex = 0;
                }
            }
            else
            {
                PaymentCodePicker.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Enables the charge button only for paymType "3" with a non-blank gateway, and only when
        /// Utility.AdjustedIsHttps is true. Otherwise that type shows the HTTPS warning instead.
        /// Any other code disables charging and hides the warning. This sets IsEnabled only;
        /// visibility is set in GetPaymentGatewayInfo.
        /// </summary>
        void TogglePostChargeButtons(PaymCode selectedCode)
        {
            if (selectedCode.paymType == "3" && paymentGatewayInfo != null && !string.IsNullOrWhiteSpace(paymentGatewayInfo.PaymentGateway))
            {
                HttpsWarning.IsVisible = !Utility.AdjustedIsHttps;
                ChargePayment.IsEnabled = Utility.AdjustedIsHttps;
            }
            else
            {
                ChargePayment.IsEnabled = false;
                HttpsWarning.IsVisible = false;
            }
        }

        /// <summary>
        /// Rebuilds the view from the shared Sale state after Sale.updateInfo. UpdateAmounts runs
        /// first, but the balance and change text it writes is overwritten below with formatted
        /// values. This method only disables inputs; nothing here turns them back on.
        /// </summary>
        void refreshView()
        {
            Sale.updateInfo();

            UpdateAmounts();


            // Binds the list to the same collection the post methods add to.
            Payment_List.ItemsSource = Sale.invInfo.payments;

            PaymentPage_Currency.Text = Utility.selectedCustomer.currency;
            if (newCalculateBalance)
            {
                PaymentPage_SubTotal.Text = Utility.GetFormatedNumber(Sale.invInfo.netTotalAll);
                PaymentPage_Tax.Text = Utility.GetFormatedNumber(Sale.invInfo.taxTotalAll);
                PaymentPage_Total.Text = Utility.GetFormatedNumber(Sale.invInfo.totalAll);

                lbl_Balance.Text = Utility.GetFormatedNumber(Sale.invInfo.totalAll - Sale.invInfo.paymentAll);
            }
            else
            {
                PaymentPage_SubTotal.Text = Utility.GetFormatedNumber(Sale.subtotal);
                PaymentPage_Tax.Text = Utility.GetFormatedNumber(Sale.tax);
                PaymentPage_Total.Text = Utility.GetFormatedNumber(Sale.total);

                lbl_Balance.Text = Utility.GetFormatedNumber(Sale.balance);
            }
            
            lbl_Changes.Text = Utility.GetFormatedNumber(Sale.changes);

            // WS.OEPAYMAL or WS.ARPAYMAL must be true for OE or AR sales to accept payments here.
            bool noPaymentOE = Utility.currentType == Utility.SALE_TYPE_OE && !WS.OEPAYMAL;
            bool noPaymentAR = Utility.currentType == Utility.SALE_TYPE_AR && !WS.ARPAYMAL;

            // Runs before the disabling below, so a ChargePayment enabled by
            // TogglePostChargeButtons is disabled again when nothing is owed.
            EnableDisbleFields();

            decimal CalculatedBalance;
            if (newCalculateBalance)
            {
                CalculatedBalance = (decimal)(Sale.invInfo.totalAll - Sale.invInfo.paymentAll);
            }
            else
            {
                CalculatedBalance = Sale.balance;
            }

            if (CalculatedBalance <= 0 || noPaymentOE || noPaymentAR)
            {
                PostButton.IsEnabled = false;
                AmountEntry.IsEnabled = false;
                CheckReceipt.IsEnabled = false;
                PaymentCodePicker.IsEnabled = false;
                ChargePayment.IsEnabled = false;
            }
            // Prefills the amount with the whole outstanding balance. For example, 120.5 owed puts
            // that formatted value in AmountEntry. Zero or a negative balance clears it.
            if (CalculatedBalance > 0)
            {
                AmountEntry.Text = Utility.GetFormatedNumber(CalculatedBalance);
            }
            else
            {
                AmountEntry.Text = string.Empty;
            }
        }

        /// <summary>
        /// Reads the selected code from WS.currentPaymCodeList by picker index. paymType "1" shows
        /// the change field and hides the CheckReceipt entry, and every other type does the
        /// reverse. The charge button is re-evaluated only when online with a working gateway.
        /// </summary>
        void EnableDisbleFields()
        {
            PaymCode selectedPaymentCode = WS.currentPaymCodeList[PaymentCodePicker.SelectedIndex];

            if (selectedPaymentCode.paymType == "1")
            {
                CheckReceiptTitle.IsVisible = false;
                CheckReceipt.IsVisible = false;
                ChangesTitle.IsVisible = true;
                lbl_Changes.IsVisible = true;
            }
            else
            {
                CheckReceiptTitle.IsVisible = true;
                CheckReceipt.IsVisible = true;
                ChangesTitle.IsVisible = false;
                lbl_Changes.IsVisible = false;
            }
            if (!GetofflineOrOnlineData.getoffline() && IsPaymentGatewayWorking)
            {
                TogglePostChargeButtons(selectedPaymentCode);
            }
        }

        /// <summary>
        /// Picker change handler. It re-evaluates field visibility and charge availability for the
        /// newly selected code.
        /// </summary>
        void PaymentCodeChanged(object sender, EventArgs ev)
        {
            EnableDisbleFields();
        }

        /// <summary>
        /// Post button handler; it posts with the confirmation prompt. The inner post paths also
        /// toggle progress, so their Off can run before this outer one.
        /// </summary>
        async void PostPayment(object sender, EventArgs ev)
        {
            progress.On();
            await PostPaymentCore(true);
            progress.Off();
        }

        /// <summary>
        /// Dispatches by sale type, and any other type posts nothing. Afterwards the POS page is
        /// notified whenever the sale has any payments, including ones recorded before this post.
        /// </summary>
        async Task PostPaymentCore(bool confirmation)
        {
            if (Utility.currentType == Utility.SALE_TYPE_OE)
            {
                await oePostReceipt(confirmation);
            }
            else if (Utility.currentType == Utility.SALE_TYPE_AR)
            {
                await arPostReceipt();
            }

            if (posPage != null && Sale.invInfo.payments.Count > 0)
            {
                posPage.PaymentPosted();
            }
        }

        /// <summary>
        /// Checks the typed amount against the outstanding balance and asks for confirmation unless
        /// confirmation is false. It then posts either a prepayment against the order or shipment
        /// number, or a receipt against the invoice number, depending on Sale.currentDocType.
        /// </summary>
        async Task oePostReceipt(bool confirmation)
        {
            int pickerIndex = PaymentCodePicker.SelectedIndex;
            // Text that does not parse yields 0, which fails the check below.
            decimal.TryParse(AmountEntry.Text, out decimal tempPaymAmt);

            if (tempPaymAmt <= 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_invalidPaymAmt, StringResources.prompt_ok);

                return;
            }

            decimal CalculatedBalance;

            if (newCalculateBalance)
            {
                CalculatedBalance = (decimal)(Sale.invInfo.totalAll - Sale.invInfo.paymentAll);
            }
            else
            {
                CalculatedBalance = Sale.balance;
            }

            decimal tempBalance = CalculatedBalance - tempPaymAmt;

            PaymCode selectedPaymentCode = new PaymCode(WS.currentPaymCodeList[pickerIndex]);

            // Overpaying is rejected except for paymType "1", where the posted amount is capped at
            // the balance and the excess is change. Example: balance 80 and amount 100 post 80 for
            // type "1" and show an overpay error for any other type.
            if (tempBalance < 0 && selectedPaymentCode.paymType != "1")
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_overPay, StringResources.prompt_ok);
                // Restores the balance label, which UpdateAmounts may have set to 0 during the
                // preview.
                lbl_Balance.Text = Utility.GetFormatedNumber(CalculatedBalance);
                return;
            }
            else if (tempBalance < 0 && selectedPaymentCode.paymType == "1")
            {
                tempPaymAmt = CalculatedBalance;
            }


            bool choice = false;

            if (!confirmation)
            {
                choice = true;
            }
            else
            {
                choice = await this.DisplayAlert(StringResources.prompt_message, StringResources.msg_proceedPostReceipt, StringResources.prompt_confirm, StringResources.prompt_cancel);
            }

            if (choice)
            {
                // The CheckReceipt text is sent only for types other than "1"; for type "1" the
                // entry is also cleared.
                string checkReceiptValue = string.Empty;
                if (CheckReceipt.Text == null)
                {
                    checkReceiptValue = "";
                }
                else if (selectedPaymentCode.paymType != "1")
                {
                    checkReceiptValue = CheckReceipt.Text;
                }
                else
                {
                    checkReceiptValue = string.Empty;
                    CheckReceipt.Text = string.Empty;
                }


                // Orders and shipments take a prepayment against their own document number. Other
                // document types post a receipt against the invoice.
                if (Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                {
                    string docNo;
                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                    {
                        docNo = Sale.invoice.orderNo;
                    }
                    else
                    {
                        docNo = Sale.invoice.shipNo;
                    }

                    string returnedPaymID = null;
                    
                    progress.On();
                    string returnedPaymentInfo = "";
                    try
                    {
                        // Returns a list whose first item is the payment ID and second the payment
                        // info string. Any exception is shown and leaves the ID null.
                        List<string> prepaymentStuff = await WS.NewOEPrepayment(
                            docNo,
                            checkReceiptValue,
                            selectedPaymentCode.paymCode,
                            Utility.selectedCustomer.currency,
                            Utility.selectedCustomer.customerId,
                            tempPaymAmt,
                            Sale.currentDocType,
                            WS.currentUser, WS.currentCompanyName, WS.currentDBID);

                        returnedPaymID = prepaymentStuff[0];
                        returnedPaymentInfo = prepaymentStuff[1];
                    }
                    catch (Exception e)
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                    }

                    progress.Off();

                    // A null or empty ID counts as a failed prepayment, and the error alert below
                    // appends errMsg.
                    if (!string.IsNullOrEmpty(returnedPaymID))
                    {
                        PaymentInfo paymInfo = new PaymentInfo();
                        paymInfo.paymentCode = selectedPaymentCode.paymCode;
                        paymInfo.paymentVsDocNo = docNo;
                        paymInfo.amount = (double)tempPaymAmt;
                        // Offline, the payment is recorded locally as new with an empty number and
                        // info, and the returned ID is shown in the pending message.
                        if (!GetofflineOrOnlineData.getoffline())
                        {
                            paymInfo.paymentNo = returnedPaymID;
                            paymInfo.paymentInfoStr = returnedPaymentInfo;
                        }
                        else
                        {
                            paymInfo.paymentNo = string.Empty;
                            paymInfo.paymentInfoStr = string.Empty;
                            paymInfo.isNew = true;
                            await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_pymtAddtoPending, returnedPaymID), StringResources.prompt_ok);
                        }
                        Sale.invInfo.payments.Add(paymInfo);
                        // Keeps paymentAll in step so the derived balance includes this payment.
                        if (newCalculateBalance)
                        {
                            Sale.invInfo.paymentAll += paymInfo.amount;
                        }
                    }
                    else
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment + errMsg, StringResources.prompt_ok);
                        errMsg = "";
                    }

                }
                else
                {
                    // oePostReceipt runs only for OE sales, so callerInt is 5 here.
                    int callerInt = 0;
                    if (Utility.currentType == Utility.SALE_TYPE_OE)
                    {
                        callerInt = 5;
                    }
                    else if (Utility.currentType == Utility.SALE_TYPE_AR)
                    {
                        callerInt = 4;
                    }

                    PaymentInfo resultInfo = null;
                    progress.On();
                    try
                    {
                        resultInfo = await WS.MSPostReceipt(
                            Sale.invoice.invoiceNo,
                            selectedPaymentCode.paymCode,
                            checkReceiptValue,
                            Utility.selectedCustomer.currency,
                            Utility.selectedCustomer.customerId,
                            (double)tempPaymAmt,
                            WS.currentUser, callerInt, WS.currentCompanyName);
                    }
                    catch (Exception e)
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                    }

                    progress.Off();

                    // A null result, whether from an exception or from the call itself, shows the
                    // generic post error with errMsg.
                    if (resultInfo != null)
                    {
                        Sale.invInfo.payments.Add(resultInfo);
                        if (newCalculateBalance)
                        {
                            Sale.invInfo.paymentAll += resultInfo.amount;
                        }
                    }
                    else
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment + errMsg, StringResources.prompt_ok);
                        errMsg = "";
                    }

                }

                // Clears the inputs before refreshView, which prefills the amount again if a
                // balance remains.
                AmountEntry.Text = "";
                CheckReceipt.Text = "";
                refreshView();
            }
        }

        /// <summary>
        /// AR counterpart of oePostReceipt. It always uses Sale.balance, always posts an invoice
        /// receipt with callerInt 4, and decides on the prompt by paymType rather than by
        /// PostPaymentCore's flag: codes of type "3" post without asking.
        /// </summary>
        async Task arPostReceipt()
        {
            int pickerIndex = PaymentCodePicker.SelectedIndex;
            decimal.TryParse(AmountEntry.Text, out decimal tempPaymAmt);

            if (tempPaymAmt <= 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_invalidPaymAmt, StringResources.prompt_ok);
                return;
            }

            decimal tempBalance = Sale.balance - tempPaymAmt;

            PaymCode selectedPaymentCode = new PaymCode(WS.currentPaymCodeList[pickerIndex]);

            if (tempBalance < 0 && selectedPaymentCode.paymType != "1")
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_overPay, StringResources.prompt_ok);
                return;
            }
            else if (tempBalance < 0 && selectedPaymentCode.paymType == "1")
            {
                // Type "1" overpayment is capped at Sale.balance; for example, balance 40 and
                // amount 50 post 40.
                tempPaymAmt = Sale.balance;
            }

            bool choice = false;
            if (selectedPaymentCode.paymType == "3")
            {
                choice = true;
            }
            else
            {
                choice = await this.DisplayAlert(StringResources.prompt_message, StringResources.msg_proceedPostReceipt, StringResources.prompt_confirm, StringResources.prompt_cancel);
            }
            if (choice)
            {
                string checkReceiptValue = string.Empty;
                // Unlike the OE path, the CheckReceipt text is sent for every payment type.
                if (CheckReceipt.Text == null)
                {
                    checkReceiptValue = "";
                }
                else
                {
                    checkReceiptValue = CheckReceipt.Text;
                }

                const int callerInt = 4;

                progress.On();
                PaymentInfo resultInfo = null;
                try
                {
                    resultInfo = await WS.MSPostReceipt(
                        Sale.invoice.invoiceNo,
                        selectedPaymentCode.paymCode,
                        checkReceiptValue,
                        Utility.selectedCustomer.currency,
                        Utility.selectedCustomer.customerId,
                        (double)tempPaymAmt,
                        WS.currentUser, callerInt, WS.currentCompanyName);
                }
                catch (Exception e)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                }

                progress.Off();

                // paymentAll is not adjusted here; newCalculateBalance is set only for OE sales.
                if (resultInfo != null)
                {
                    Sale.invInfo.payments.Add(resultInfo);
                }
                else
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment + errMsg, StringResources.prompt_ok);
                    errMsg = "";
                }

                AmountEntry.Text = "";
                CheckReceipt.Text = "";
                refreshView();
            }
        }

        /// <summary>
        /// Validates the amount, requests a gateway session and opens CreditCardPage, passing this
        /// page along with the amount and currency. Any exception shows its message, and finally
        /// turns progress off even after the early returns.
        /// </summary>
        private async void ChargePayment_Clicked(object sender, EventArgs e)
        {
            try
            {
                Focus();
                decimal calculatedBalance;

                if (newCalculateBalance)
                {
                    calculatedBalance = (decimal)(Sale.invInfo.totalAll - Sale.invInfo.paymentAll);
                }
                else
                {
                    calculatedBalance = Sale.balance;
                }

                if (string.IsNullOrWhiteSpace(AmountEntry.Text) || Convert.ToDouble(AmountEntry.Text) <= 0)
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.prompt_invalidValue, StringResources.prompt_ok);
                    return;
                }

                // Any amount above the balance is rejected, with no capping for any code, unlike
                // the post paths.
                if (Convert.ToDouble(AmountEntry.Text) > Convert.ToDouble(calculatedBalance))
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_overPay, StringResources.prompt_ok);
                    return;
                }

                progress.On();
                List<string> requestParameters = new List<string>();
                // Parameters are built only when PaymentGateway is "0": the encrypted amount, the
                // encrypted currency, then "2". For any other value an empty list is sent.
                if (paymentGatewayInfo.PaymentGateway == "0")
                {
                    requestParameters.Add(EncryptionHelper.base64Encode(EncryptionHelper.EncryptString(AmountEntry.Text, "<AES_KEY_PLACEHOLDER>")));
                    requestParameters.Add(EncryptionHelper.base64Encode(EncryptionHelper.EncryptString(PaymentPage_Currency.Text, "<AES_KEY_PLACEHOLDER>")));
                    requestParameters.Add("2");
                }
                List<string> response = await WS.PaymentRequest(requestParameters, WS.currentCompanyName);
                // A one-item response carries an error message. Otherwise items 0 and 1 go to
                // CreditCardPage, and item 2 is converted to bytes and decrypted into the key.
                if (response.Count == 1)
                {
                    await DisplayAlert(StringResources.prompt_error, response[0], StringResources.prompt_ok);
                    return;
                }
                string key = Encoding.ASCII.GetString(EncryptionHelper.DecryptRC4(Encoding.Default.GetBytes("<RC4_KEY_PLACEHOLDER>"), EncryptionHelper.StringToByteArray(response[2])));
                bool isPopup = PopupHelper.IsPopup(this);
                // The new page is shown the same way this page was, as a popup or not.
                await PopupHelper.PushAsync(this, new CreditCardPage(response[0], response[1], key, Convert.ToDouble(AmountEntry.Text), PaymentPage_Currency.Text, this), isPopup);

            }
            catch (Exception ex)
            {
                await DisplayAlert("test", ex.Message, StringResources.prompt_ok);
            }
            finally
            {
                progress.Off();
            }
        }

        /// <summary>
        /// Posts the current AmountEntry value without the OE confirmation prompt. It is public so
        /// a page holding this one can call it.
        /// </summary>
        public async Task SuccessfulPaymentCallback()
        {
            await PostPaymentCore(false);
        }

        async void btnClose_Clicked(object sender, EventArgs e)
        {
            await CloseCheck(false);
        }

        /// <summary>
        /// Always returns true, so the back action is handled here. CloseCheck runs without being
        /// awaited and decides whether to pop the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            this.CloseCheck(true);
            return true;
        }

        /// <summary>
        /// In POS mode, asks before closing while money is still owed. For a full sale, any
        /// positive Sale.balance triggers the question. Otherwise it is asked only when nothing has
        /// been paid, i.e. balance at least the total: total 100 with balance 100 prompts, balance
        /// 30 does not.
        /// </summary>
        async Task CloseCheck(bool isBackButtonPressed)
        {
            bool can_close = true;

            if (Utility.IsPosMode)
            {
                if (Utility.PosFullSale)
                {
                    if (Sale.balance > 0)
                    {
                        can_close = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_outstanding_balace, StringResources.prompt_yes, StringResources.prompt_no);
                    }
                }
                else
                {
                    if (Sale.balance >= Sale.total)
                    {
                        can_close = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_no_payment, StringResources.prompt_yes, StringResources.prompt_no);
                    }
                }
            }

            if (can_close)
            {
                // Popup state is read before popping, because it is still needed after the page
                // leaves the stack.
                bool isPopup = PopupHelper.IsPopup(this);

                await PopupHelper.PopAsync(this);

                // Shows the print/send popup only for a popup opened from a POS page whose
                // clickedPaymentButton is false.
                if (posPage != null && !posPage.clickedPaymentButton && isPopup)
                {
                    await PopupHelper.PushAsync(this, new PosPrintSendPopup(), true);
                }
            }
        }

        /// <summary>
        /// Clears the selection at once, so tapping a row leaves nothing selected.
        /// </summary>
        void Payment_List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
