/*
 * A popup page that records payments against one pending sales document stored in the local SQLite
 * database. Construction fills the payment-code picker and calls refreshView, which loads the
 * document's totals and its existing payments into the labels and list and sets paidTotal. Tapping
 * Add validates the entered amount against the remaining balance, asks for confirmation, and
 * stores the payment. The payment is saved either as a prepayment (AddPrepayment) or as an invoice
 * payment (AddInvPayment). Both write a Pending_PaymentInfo row under a payment-only Pending
 * record, and refreshView then recomputes the display from the stored payments.
 */
namespace SalesAnywhere.Views
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using SalesAnywhere.Model.Functional;
    using SalesAnywhere.Model.OfflineClass;
    using SalesAnywhere.Model.Class;
    using Rg.Plugins.Popup.Pages;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingPaymentPage : PopupPage
    {
        /// <summary>
        /// Shows or hides the busy indicator around payment saving. It is created in the
        /// constructor, so it is never null once the page exists.
        /// </summary>
        private ProgressHelper progress;
        /// <summary>
        /// Static text that is appended to the post-payment error alert and cleared after each
        /// display. Because it is static, the value is shared by every instance of this page.
        /// </summary>
        public static string errMsg;
        string pendingid;
        /// <summary>
        /// Sum of the amounts already recorded for this document, set by refreshView. The unfocus
        /// handler and oeAddPayment compute the remaining balance from it, so refreshView must run
        /// before either of them.
        /// </summary>
        double paidTotal;
        /// <summary>
        /// Set only in OnAppearing, when the pending record's postFlag is not -1. It chooses
        /// whether the unfocus handler takes the balance from totalAll or from total.
        /// </summary>
        bool newCalculateBalance;

        public PendingPaymentPage(string pendingNo)
        {
            InitializeComponent();

            progress = new ProgressHelper(this);
            
            pendingid = pendingNo;
            errMsg = "";
            // The picker is filled before refreshView, so the payment code selected here is
            // already in place when the view first renders.
            initPicker();
            refreshView();

            AmountEntry.Unfocused += Amount_Unfocused;
            AmountEntry.Focused += EntryHelper.HighlightText;
        }

        protected override async void OnAppearing()
        {
            var dbpending = new SQLite.SQLiteConnection(Pending.dbpath(), true);


            Pending pending = dbpending.Table<Pending>().Where(x => x.pendingNo == pendingid).FirstOrDefault();
            dbpending.Close();
            if (pending.postFlag != -1)
            {
                // Documents whose postFlag is not -1 have their live balance computed from
                // totalAll. Otherwise the field stays false and pending.total is used.
                newCalculateBalance = true;
            }

            if (PopupHelper.IsPopup(this))
            {
                // When the page is shown as a popup, a wide horizontal margin is applied and focus
                // moves to the payment code picker.
                topStack.Margin = new Thickness(200, 20);
                await VEHelper.SetFocus(PaymentCodePicker);
            }
        }

        /// <summary>
        /// Recomputes the balance and change labels from the typed amount whenever the amount entry
        /// loses focus. This works on unformatted decimals and does not store anything.
        /// </summary>
        private void Amount_Unfocused(object sender, FocusEventArgs e)
        {
            var dbpending = new SQLite.SQLiteConnection(Pending.dbpath(), true);
            Pending pending = dbpending.Table<Pending>().Where(x => x.pendingNo == pendingid).FirstOrDefault();
            dbpending.Close();

            // Change starts from the shared Sale.changes value and is replaced only when the typed
            // amount exceeds what is owed.
            decimal changes = Sale.changes;
            // If the text does not parse, the amount becomes 0, so the balance shows the full
            // remaining amount.
            decimal.TryParse(AmountEntry.Text, out var balance);
            decimal payBalance;
            if (newCalculateBalance)
            {
                payBalance = (decimal)pending.totalAll - (decimal)paidTotal - balance;
            }
            else
            {
                payBalance = (decimal)pending.total - (decimal)paidTotal - balance;
            }
            // Example: totalAll 100, paidTotal 30, typed 80 gives payBalance -10, so change shows
            // 10 and balance shows 0.
            if (payBalance < 0)
            {
                changes = -payBalance;
                payBalance = 0;
            }
            lbl_Balance.Text = payBalance.ToString();
            lbl_Changes.Text = changes.ToString();
        }

        private void initPicker()
        {
            PaymentCodePicker.ItemsSource = new System.Collections.Generic.List<string>();
            // Items are the paymCode values of WS.currentPaymCodeList in list order.
            // PaymentCodeChanged and oeAddPayment index that same list by SelectedIndex, so the
            // two must stay aligned.
            PaymentCodePicker.ItemsSource = WS.currentPaymCodeList.Select(x => x.paymCode).ToList();
            if (!string.IsNullOrEmpty(Utility.selectedCustomer.defaultPaymentCode))
            {
                // Selecting by item only matches when the customer's default code is present in
                // currentPaymCodeList. Otherwise the first payment code is selected.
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
        /// Reloads the document's totals and recorded payments, recomputes paidTotal, and enables
        /// or disables the entry controls. It runs after each payment attempt so the page matches
        /// the database.
        /// </summary>
        private void refreshView()
        {
            Localfunction.pendingUpdateInfo(pendingid);
            Payment_List.ItemsSource = new System.Collections.Generic.List<Pending_PaymentInfo>();
            Payment_List.ItemsSource = Localfunction.combineAllPymt(pendingid);
            // The payment source is queried a second time here, and its amounts are summed to give
            // paidTotal.
            paidTotal = Localfunction.combineAllPymt(pendingid).Sum(x => x.amount);

            var dbpending = new SQLite.SQLiteConnection(Pending.dbpath(), true);
            Pending pending = dbpending.Table<Pending>().Where(x => x.pendingNo == pendingid).FirstOrDefault();
            dbpending.Close();

            this.PaymentPage_Currency.Text = pending.currency;
            this.PaymentPage_SubTotal.Text = Utility.GetFormatedNumber(pending.netTotalAll);
            this.PaymentPage_Tax.Text = Utility.GetFormatedNumber(pending.taxTotalAll);
            this.PaymentPage_Total.Text = Utility.GetFormatedNumber(pending.totalAll);
            // Remaining balance is totalAll minus paidTotal. For example, 250 minus 100 already
            // paid shows 150.
            this.lbl_Balance.Text = Utility.GetFormatedNumber(pending.totalAll - paidTotal);
            this.lbl_Changes.Text = Utility.GetFormatedNumber(pending.changes);

            CheckReceipt.Text = string.Empty;

            bool gORDERCREDIT = !WS.OEPAYMAL;
            // Input is locked once nothing remains to pay or the document is posted. A posted
            // document already satisfies this first test, so the second branch adds no further
            // case.
            if ((pending.totalAll - paidTotal <= 0 || pending.posted))
            {
                AddButton.IsEnabled = false;
                AmountEntry.IsEnabled = false;
                CheckReceipt.IsEnabled = false;
                PaymentCodePicker.IsEnabled = false;
            }
            else if (gORDERCREDIT && pending.posted)
            {
                AddButton.IsEnabled = false;
                AmountEntry.IsEnabled = false;
                CheckReceipt.IsEnabled = false;
                PaymentCodePicker.IsEnabled = false;
            }

            // Pre-fills the amount with the remaining balance so the user can accept a full
            // payment. When nothing is owed, the field is left blank.
            if (pending.totalAll - paidTotal > 0)
                this.AmountEntry.Text = Utility.GetFormatedNumber(pending.totalAll - paidTotal);
            else
                this.AmountEntry.Text = string.Empty;
            
        }

        private void PaymentCodeChanged(object sender, EventArgs ev)
        {
            // A payment code of exactly "CASH" shows the change fields and hides the
            // cheque/receipt number. Every other code does the reverse.
            if (WS.currentPaymCodeList[PaymentCodePicker.SelectedIndex].paymCode.Equals("CASH"))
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
        }

        /// <summary>
        /// Button handler for Add. It keeps the busy indicator on for the whole operation,
        /// including any alerts shown inside.
        /// </summary>
        private async void AddPayment(object sender, EventArgs ev)
        {
            progress.On();
            await AddPaymentCore(pendingid);
            progress.Off();

        }

        private async Task AddPaymentCore(string pendingid)
        {
            await oeAddPayment(pendingid);
        }

        /// <summary>
        /// Validates the amount and picks the payment type. It confirms with the user, stores the
        /// payment through one of two paths, then clears the amount and refreshes the view.
        /// </summary>
        private async Task oeAddPayment(string pendingid)
        {
            int i = PaymentCodePicker.SelectedIndex;
            decimal.TryParse(AmountEntry.Text, out decimal receiptAmount);

            // Zero, negative or unparsable amounts are rejected before any database access.
            if (receiptAmount <= 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_invalidPaymAmt, StringResources.prompt_ok);
                return;
            }
            var dbpending = new SQLite.SQLiteConnection(Pending.dbpath(), true);
            Pending pen = dbpending.Table<Pending>().Where(x => x.pendingNo == pendingid).FirstOrDefault();
            dbpending.Close();

            //get payment code and paym amount
            decimal tempPaymAmt = receiptAmount;
            // Remaining balance is rounded to the customer's decimal places, away from zero at the
            // midpoint. For example, 100.005 with 2 decimals becomes 100.01. A negative res means
            // the user entered more than is owed.
            decimal total = Math.Round((decimal)(pen.totalAll - paidTotal), Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
            decimal paidAmount = tempPaymAmt;
            decimal res = total - paidAmount;
            PaymCode selectedPaymentCode = new PaymCode(WS.currentPaymCodeList[i]);

            //If it is not CASH, and they entered higher than the remaining balance, not allowed, error will be shown.
            if (res < 0 && !selectedPaymentCode.paymCode.Equals("CASH"))
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_overPay, StringResources.prompt_ok);
                lbl_Balance.Text = Utility.GetFormatedNumber(pen.totalAll - paidTotal);
                return;
            }
            //If it is CASH, and they entered higher than the remaining balance, allowed, but only the remaining balance is recorded as the payment amount.
            if (res < 0 && selectedPaymentCode.paymCode.Equals("CASH"))
            {
                // For cash overpayment the stored amount is the unrounded remaining balance. The
                // excess is not stored in the payment row.
                tempPaymAmt = (decimal)(pen.totalAll - paidTotal);
            }


            bool proceedPost = false;
            // Payment type "3" is stored without the confirmation prompt. Every other type needs
            // the user to confirm, and Cancel ends the method without saving.
            if (selectedPaymentCode.paymType == "3")
            {
                proceedPost = true;
            }
            else
            {
                proceedPost = await DisplayAlert(StringResources.prompt_message, StringResources.msg_proceedPostReceipt, StringResources.prompt_confirm, StringResources.prompt_cancel);
            }
            if (proceedPost)
            {   
                //In sales flow and the pending is in order or shipment and not yet posted, the payment is saved as a prepayment
                bool saleStageAndOrder = (pen.currentStage == Utility.SALE_STAGE_ORDER || pen.currentStage == Utility.SALE_STAGE_SHIPMENT) && pen.postFlag == -1;
                //In inquiry flow, an order, or a shipment that is already posted, the payment is saved as a prepayment
                bool inqAndOrder = pen.currentStage == Utility.INQ_STAGE_ORDER || pen.currentStage == Utility.INQ_STAGE_SHIP && !(pen.postFlag == -1);

                string docNo = string.Empty;
                // Only payment types other than "1" carry the check/receipt text. Type "1" always
                // stores an empty receipt number.
                if (selectedPaymentCode.paymType != "1")
                {
                    docNo = CheckReceipt.Text;
                }
                if (saleStageAndOrder || inqAndOrder)    
                {
                    //prepayment
                    string returnedPaymID = null;
                    progress.On();
                    try
                    {
                        // The receipt text is passed as receiptNo, and the docNo argument is left
                        // empty.
                        returnedPaymID = AddPrepayment(string.Empty, docNo, selectedPaymentCode.paymCode, pen.currency, pen.customerNo, tempPaymAmt,this.pendingid);
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    }
                    progress.Off();


                    // An empty or null payment-only pending number is treated as failure. In that
                    // case the error alert includes errMsg.
                    if (!string.IsNullOrEmpty(returnedPaymID))
                    {
                        refreshView();
                    }
                    else
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment + errMsg, StringResources.prompt_ok);
                        errMsg = "";
                    }
                }
                else
                {
                    int oearFlag = 5;
                    PaymentInfo resultInfo = null;
                    progress.On();
                    try
                    {
                        resultInfo = AddInvPayment(string.Empty, selectedPaymentCode.paymCode, docNo, pen.currency, pen.customerNo,
                            (double)tempPaymAmt, WS.currentUser, oearFlag, WS.currentCompanyName,this.pendingid);
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    }
                    progress.Off();

                    if (resultInfo != null)
                    {
                        // On success the returned summary is also appended to
                        // Sale.invInfo.payments, so it is kept outside the local database as well.
                        Sale.invInfo.payments.Add(resultInfo);
                    }
                    else
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment + errMsg, StringResources.prompt_ok);
                        errMsg = "";
                    }
                }
                AmountEntry.Text = "";
                
                // Runs after both paths, whether they succeed or fail, so paidTotal and the
                // control states reflect what was actually stored.
                refreshView();

            }
        }


        /// <summary>
        /// Stores a prepayment row and returns the pending number of the payment-only record it was
        /// filed under. It throws if no OfflineCustomer matches custNo and a new payment-only
        /// record has to be created, because customerName is then read from null.
        /// </summary>
        internal string AddPrepayment(string docNo, string receiptNo, string paymentCode, string custCurrency, string custNo, decimal receiptAmt, string pendingid)
        {
            var dboffcus = new SQLite.SQLiteConnection(OfflineCustomer.dbpath(), true);
            OfflineCustomer offCust = dboffcus.Table<OfflineCustomer>().Where(x => x.customerId == custNo).FirstOrDefault();
            dboffcus.Close();

            var dbpending = new SQLite.SQLiteConnection(Pending.dbpath(), true);
            var pen = dbpending.Table<Pending>().Where(x => true).ToList();

            dbpending = new SQLite.SQLiteConnection(Pending.dbpath(), true);
            // Reuses an existing payment-only record for this document. Such a record has a
            // pendingNo containing "_P" and a DocNo that is empty or "N/A".
            Pending pending = dbpending.Table<Pending>().Where(x => x.pendingDoc == pendingid && x.pendingNo.Contains("_P")
            && (string.IsNullOrEmpty(x.DocNo) || x.DocNo == "N/A")).FirstOrDefault();

            string pendingNo = string.Empty;
            if (pending == null)
            {
                Pending pd = new Pending();
                dbpending = new SQLite.SQLiteConnection(Pending.dbpath(), true);

                // When none exists, a new payment-only pending number is generated and a Pending
                // row is inserted. That row links back to this document through pendingDoc.
                pendingNo = Pending.GetPendingNoForPaymentOnly(Pending.dbpath());
                pd.pendingNo = pendingNo;
                pd.DocNo = string.Empty;
                pd.pendingDoc = pendingid;
                pd.customerNo = custNo;
                pd.customerName = offCust.customerName;
                pd.currency = custCurrency;
                
                SQLObjBase.Insert(Pending.dbpath(), pd);
            }
            else
            {
                pendingNo = pending.pendingNo;
            }
            dbpending.Close();

            string query = "SELECT * FROM Pending";
            Pending.Query(Pending.dbpath(), query);

            // The payment table is created before the insert so that a first prepayment can be
            // stored.
            Pending_PaymentInfo.CreateTables(Pending_PaymentInfo.dbpath());
            Pending_PaymentInfo paymentInfo = new Pending_PaymentInfo();

            dbpending = new SQLite.SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
            paymentInfo.pendingid = pendingNo;
            paymentInfo.DocNo = string.Empty;
            paymentInfo.pendingDoc = pendingid;
            paymentInfo.paymentNo = string.Empty;
            paymentInfo.paymentCode = paymentCode;
            paymentInfo.amount = (double)receiptAmt;
            paymentInfo.beforePostamount = (double)receiptAmt;
            paymentInfo.str_CheckReceipt = receiptNo;
            paymentInfo.payBeforePost = false;
            // Prepayment is set to true and the amount goes into both amount and beforePostamount.
            // These fields mark the row as a prepayment rather than an invoice payment.
            paymentInfo.Prepayment = true;
            paymentInfo.isNew = true;
            SQLObjBase.Insert(Pending_PaymentInfo.dbpath(), paymentInfo);
            dbpending.Close();

            query = "SELECT * FROM Pending_PaymentInfo";
            Pending_PaymentInfo.Query(Pending_PaymentInfo.dbpath(), query);
            return pendingNo;
        }

        /// <summary>
        /// Same find-or-create step as AddPrepayment, but the row is stored as a non-prepayment
        /// with the given oearFlag (the only shown caller passes 5). It returns a PaymentInfo
        /// summary instead of the pending number.
        /// </summary>
        internal PaymentInfo AddInvPayment(string docNo, string paymentCode, string receiptNo, string custCurrency, string custNo,
            double receiptAmt, string user, int oearFlag, string cmpName, string pendingid)
        {
            PaymentInfo resultInfo = new PaymentInfo();

            var dboffcus = new SQLite.SQLiteConnection(OfflineCustomer.dbpath(), true);
            OfflineCustomer offCust = dboffcus.Table<OfflineCustomer>().Where(x => x.customerId == custNo).FirstOrDefault();
            dboffcus.Close();

            dboffcus = new SQLite.SQLiteConnection(Pending.dbpath(), true);
            // The lookup filters on the pendingid parameter, while the stored pendingDoc values
            // use the field. The only shown caller passes the field, so the two match.
            Pending pending = dboffcus.Table<Pending>().Where(x => x.pendingDoc == pendingid && x.pendingNo.Contains("_P") && (string.IsNullOrEmpty(x.DocNo) || x.DocNo == "N/A")).FirstOrDefault();

            string pendingNo = string.Empty;
            if (pending == null)
            {
                Pending pd = new Pending();
                dboffcus = new SQLite.SQLiteConnection(Pending.dbpath(), true);
                pendingNo = Pending.GetPendingNoForPaymentOnly(Pending.dbpath());

                pd.pendingNo = pendingNo;
                pd.DocNo = string.Empty;
                pd.pendingDoc = this.pendingid;
                pd.customerNo = custNo;
                pd.customerName = offCust.customerName;
                pd.currency = custCurrency;
                SQLObjBase.Insert(Pending.dbpath(), pd);
            }
            else
            {
                pendingNo = pending.pendingNo;
            }
            dboffcus.Close();
            Pending_PaymentInfo paymentInfo = new Pending_PaymentInfo();

            dboffcus = new SQLite.SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
            Pending_PaymentInfo.CreateTables(Pending_PaymentInfo.dbpath());
            paymentInfo.pendingid = pendingNo;
            paymentInfo.DocNo = string.Empty;
            paymentInfo.pendingDoc = this.pendingid;
            paymentInfo.paymentNo = string.Empty;
            paymentInfo.paymentCode = paymentCode;
            paymentInfo.amount = receiptAmt;
            paymentInfo.beforePostamount = receiptAmt;
            paymentInfo.str_CheckReceipt = receiptNo;
            paymentInfo.payBeforePost = false;
            paymentInfo.Prepayment = false;
            paymentInfo.oearFlag = oearFlag;
            paymentInfo.isNew = true;
            SQLObjBase.Insert(Pending_PaymentInfo.dbpath(), paymentInfo);
            dboffcus.Close();
            // The summary's paymentNo is left empty because no payment number is assigned here.
            resultInfo.paymentNo = string.Empty;
            resultInfo.paymentCode = paymentCode;
            resultInfo.amount = receiptAmt;
            return resultInfo;
        }


        /// <summary>
        /// Public entry that reruns the add-payment flow with the current screen values.
        /// </summary>
        public async Task SuccessfulPaymentCallback()
        {
            await AddPaymentCore(pendingid);
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            await PopupHelper.PopAsync(this);
        }

        /// <summary>
        /// Returns true so the hardware back press is consumed. The popup is closed through
        /// PopupHelper without awaiting the close.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            PopupHelper.PopAsync(this);
            return true;
        }
    }
}
