/*
 * Shows one locally stored pending sales document, found by its pending number, and lets the user
 * post it to the server, add payments or delete it. The constructor, OnAppearing, setbtn and
 * refreshPage each open a short-lived SQLite connection in the shared conn field, read the Pending
 * row, close the connection and write the row's figures into the page's labels. setbtn also
 * decides which estimate labels are visible and which buttons are enabled. OnclickPost sends the
 * document through one of three WS calls, copies the returned figures into the row, saves it and
 * then reloads the page from the database.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.OfflineClass;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Plugin.FirebasePushNotification;
using SQLite;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingDetails : ContentPage
    {
        /// <summary>
        /// Reassigned by every method that touches the database and closed right after each use, so
        /// it holds no open connection between calls.
        /// </summary>
        SQLiteConnection conn;
        /// <summary>
        /// Key of the Pending row this page shows. It is also used as the page title, which
        /// OnclickPost reads back as the document id.
        /// </summary>
        public string pendNo;
        /// <summary>
        /// Busy indicator that OnclickPayment turns on while the payment page is being pushed.
        /// </summary>
        SalesAnywhere.Model.Functional.ProgressHelper progress;

        /// <summary>
        /// A Pending row with pendingNo equal to pendingNo must exist: FirstOrDefault returns null
        /// otherwise, and the first member access on cusinfo throws.
        /// </summary>
        public PendingDetails(string pendingNo, string source)
        {
            InitializeComponent();
            progress = new Model.Functional.ProgressHelper(this);
            pendNo = pendingNo;
            // setbtn opens its own connection, so it can run before conn is first assigned here.
            setbtn(pendNo);
            conn = new SQLiteConnection(Pending.dbpath());
            Pending cusinfo = conn.Table<Pending>().Where(x => x.pendingNo == pendNo).FirstOrDefault();
            conn.Close();
            this.Title = pendNo;
            CustomerCurrency.Text = cusinfo.currency;
            CustomerName.Text = cusinfo.customerName;
            OriginDocNo.Text = StringResources.lbl_FromDocNo + cusinfo.originDocNo;
            OriginDocNo.IsVisible = !String.IsNullOrEmpty(cusinfo.originDocNo);

            // The line items shown in the list come from Localfunction.PrepareDocumentInfo, which
            // is also given source, rather than from a direct table query here.
            ObservableCollection<Pending_item> items = Localfunction.PrepareDocumentInfo(pendNo, source);
            Pendingdetail.ItemsSource = items;

            #region Calculate totals if document not posted
            // For an unposted document the totals are rebuilt from the lines in memory only;
            // nothing here saves them. The sums add onto the values already stored in the row
            // rather than starting from zero.
            if (!cusinfo.posted)
            {
                foreach (Pending_item Item in items)
                {
                    // Lines whose itemType is "2" add nothing to the quantity. For example, lines
                    // of quantity 3 (type "1") and 2 (type "2") add 3.
                    if (Item.itemType != "2")
                        cusinfo.totalQty += Item.quantity;

                    // Only lines that are not completed add their amount to the subtotal.
                    if (!Item.isCompleted)
                    {
                        cusinfo.subtotal += Item.amount;
                    }
                }
                // Example: tax 5 and a rebuilt subtotal of 100 give a total of 105.
                cusinfo.total = cusinfo.tax + cusinfo.subtotal;
            }
            #endregion

            Sub_TotalBeforeDisc.Text = Utility.GetFormatedNumber(cusinfo.subTotalBeforeDisc);
            DiscIncludedMiscCheckBox.IsChecked = cusinfo.docDiscIncludedMisc;
            Total_Qty.Text = Utility.GetFormatedNumber(cusinfo.totalQty);
            Doc_Disc_Per.Text = cusinfo.docDiscPer.ToString();
            Doc_Disc_Amt.Text = Utility.GetFormatedNumber(cusinfo.docDiscAmt);
            Sub_Total.Text = Utility.GetFormatedNumber(cusinfo.subtotal);
            Tax.Text = Utility.GetFormatedNumber(cusinfo.tax);
            Total.Text = Utility.GetFormatedNumber(cusinfo.total);

            // paid is the sum of every payment amount that combineAllPymt returns for this
            // document. With no payments it stays 0.
            List<Pending_PaymentInfo> listPayment = Localfunction.combineAllPymt(pendNo);
            double paid = 0;
            foreach (Pending_PaymentInfo pyment in listPayment)
            {
                paid += pyment.amount;
            }
            cusinfo.balance = cusinfo.total - paid;
            // The payment button uses the balance against totalAll, not against total.
            var balance = cusinfo.totalAll - paid;
            cusinfo.estimateBalance = cusinfo.estimateTotal - paid;
            if (cusinfo.posted == true)
            {
                DocNumber.Text = cusinfo.DocNo;
                EstimateSubTotalBeforeDisc.Text = Utility.GetFormatedNumber(cusinfo.estimateSubTotalBeforeDisc);
                DiscIncludedMiscCheckBox.IsChecked = cusinfo.docDiscIncludedMisc;
                Doc_Disc_Per_Estimate.Text = cusinfo.estimateDocDiscPer.ToString();
                Doc_Disc_Amt_Estimate.Text = Utility.GetFormatedNumber(cusinfo.estimateDocDiscAmt);
                EstimateTax.Text = Utility.GetFormatedNumber(cusinfo.estimateTax);
                EstimateSubTotal.Text = Utility.GetFormatedNumber(cusinfo.estimateSubtotal);
                EstimateTotal.Text = Utility.GetFormatedNumber(cusinfo.estimateTotal);
            }

            // Posting needs an unposted document and GetofflineOrOnlineData.getoffline() returning
            // false.
            Btn_post.IsEnabled = cusinfo.posted == false && !GetofflineOrOnlineData.getoffline();
            // Payments need a positive balance and WS.OEPAYMAL set to true. A document with
            // postFlag -1 that is still in the quotation stage gets no payment button. For
            // example, totalAll 200 with 200 already paid gives a balance of 0, which also
            // disables the button.
            Btn_payment.IsEnabled = balance > 0 && (cusinfo.postFlag != -1 || cusinfo.currentStage != Utility.SALE_STAGE_QUOTATION) && WS.OEPAYMAL == true;
            Btn_delete.IsEnabled = cusinfo.posted == false;

            // The handlers are attached only here, once per page instance. OnAppearing does not
            // attach them again, so a click fires each handler once.
            Btn_post.Clicked += OnclickPost;
            Btn_payment.Clicked += OnclickPayment;
            Btn_delete.Clicked += OnclickDelete;

        }

        /// <summary>
        /// Runs each time the page is shown, including the first time after the constructor. It
        /// writes the stored figures from the database row into the total labels, replacing those
        /// the constructor computed in memory.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.Title = pendNo;
            // Reloads the button states and estimate labels, so they reflect payments added on a
            // page opened from here.
            setbtn(pendNo);
            conn = new SQLiteConnection(Pending.dbpath());
            Pending cusinfo = conn.Table<Pending>().Where(x => x.pendingNo == pendNo).FirstOrDefault();
            conn.Close();
            Sub_TotalBeforeDisc.Text = Utility.GetFormatedNumber(cusinfo.subTotalBeforeDisc);
            DiscIncludedMiscCheckBox.IsChecked = cusinfo.docDiscIncludedMisc;
            Total_Qty.Text = Utility.GetFormatedNumber(cusinfo.totalQty);
            Doc_Disc_Per.Text = cusinfo.docDiscPer.ToString();
            Doc_Disc_Amt.Text = Utility.GetFormatedNumber(cusinfo.docDiscAmt);
            Sub_Total.Text = Utility.GetFormatedNumber(cusinfo.subtotal);
            Tax.Text = Utility.GetFormatedNumber(cusinfo.tax);
            Total.Text = Utility.GetFormatedNumber(cusinfo.total);

        }
        #region setBtn posted and payment
        /// <summary>
        /// The Pending row is looked up by the pendingNo argument, but payments are summed for the
        /// pendNo field. Every caller in this class passes a value equal to pendNo.
        /// </summary>
        public void setbtn(string pendingNo)
        {
            conn = new SQLiteConnection(Pending.dbpath());
            Pending cusinfo = conn.Table<Pending>().Where(x => x.pendingNo == pendingNo).FirstOrDefault();
            conn.Close();

            // Same payment sum and balance rule as in the constructor. The button states below
            // depend on it.
            List<Pending_PaymentInfo> listPaymentx = Localfunction.combineAllPymt(pendNo);
            double paid = 0;
            foreach (Pending_PaymentInfo pyment in listPaymentx)
            {
                paid += pyment.amount;
            }
            cusinfo.balance = cusinfo.total - paid;
            var balance = cusinfo.totalAll - paid;
            cusinfo.estimateBalance = cusinfo.estimateTotal - paid;
            if (cusinfo.posted == true)
            {
                DocNumber.Text = cusinfo.DocNo;
                EstimateSubTotalBeforeDisc.Text = Utility.GetFormatedNumber(cusinfo.estimateSubTotalBeforeDisc);
                DiscIncludedMiscCheckBox.IsChecked = cusinfo.docDiscIncludedMisc;
                Doc_Disc_Per_Estimate.Text = cusinfo.estimateDocDiscPer.ToString();
                Doc_Disc_Amt_Estimate.Text = Utility.GetFormatedNumber(cusinfo.estimateDocDiscAmt);
                EstimateTax.Text = Utility.GetFormatedNumber(cusinfo.estimateTax);
                EstimateSubTotal.Text = Utility.GetFormatedNumber(cusinfo.estimateSubtotal);
                EstimateTotal.Text = Utility.GetFormatedNumber(cusinfo.estimateTotal);
            }

            // The document number and the estimate labels are only shown once the document is
            // posted.
            DocNumber.IsVisible = cusinfo.posted;
            // Each estimate label is shown only when its value and the posted value differ after
            // both are formatted by Utility.GetFormattedNumber with the document's docDecimal.
            // Values that format to the same text hide the estimate row.
            EstimateSubTotalBeforeDisc.IsVisible = cusinfo.posted && Utility.GetFormattedNumber(cusinfo.subTotalBeforeDisc, cusinfo.docDecimal) != Utility.GetFormattedNumber(cusinfo.estimateSubTotalBeforeDisc, cusinfo.docDecimal);
            // The discount row appears if either the percentage differs exactly or the amounts
            // differ once formatted. The decimal amounts are converted to double for the
            // formatter.
            EstimateDiscStack.IsVisible = cusinfo.posted && (cusinfo.docDiscPer != cusinfo.estimateDocDiscPer || Utility.GetFormattedNumber(Convert.ToDouble(cusinfo.docDiscAmt), cusinfo.docDecimal) != Utility.GetFormattedNumber(Convert.ToDouble(cusinfo.estimateDocDiscAmt), cusinfo.docDecimal));
            EstimateTax.IsVisible = cusinfo.posted && Utility.GetFormattedNumber(cusinfo.tax, cusinfo.docDecimal) != Utility.GetFormattedNumber(cusinfo.estimateTax, cusinfo.docDecimal);
            EstimateSubTotal.IsVisible = cusinfo.posted && Utility.GetFormattedNumber(cusinfo.subtotal, cusinfo.docDecimal) != Utility.GetFormattedNumber(cusinfo.estimateSubtotal, cusinfo.docDecimal);
            EstimateTotal.IsVisible = cusinfo.posted && Utility.GetFormattedNumber(cusinfo.total, cusinfo.docDecimal) != Utility.GetFormattedNumber(cusinfo.estimateTotal, cusinfo.docDecimal);

            Btn_post.IsEnabled = cusinfo.posted == false && !GetofflineOrOnlineData.getoffline();
            Btn_payment.IsEnabled = balance > 0 && (cusinfo.postFlag != -1 || cusinfo.currentStage != Utility.SALE_STAGE_QUOTATION) && WS.OEPAYMAL == true;
            Btn_delete.IsEnabled = cusinfo.posted == false;
        }
        #endregion
        /// <summary>
        /// Reads the row by the pendNo field, not by the argument. The argument is only passed on
        /// to setbtn, which refreshes the visibility and button states after the labels are filled.
        /// </summary>
        public void refreshPage(string pendingNo)
        {
            conn = new SQLiteConnection(Pending.dbpath());
            Pending cusinfo = conn.Table<Pending>().Where(x => x.pendingNo == pendNo).FirstOrDefault();
            conn.Close();

            Sub_TotalBeforeDisc.Text = Utility.GetFormatedNumber(cusinfo.subTotalBeforeDisc);
            DiscIncludedMiscCheckBox.IsChecked = cusinfo.docDiscIncludedMisc;
            Total_Qty.Text = Utility.GetFormatedNumber(cusinfo.totalQty);
            Doc_Disc_Per.Text = cusinfo.docDiscPer.ToString();
            Doc_Disc_Amt.Text = Utility.GetFormatedNumber(cusinfo.docDiscAmt);
            Sub_Total.Text = Utility.GetFormatedNumber(cusinfo.subtotal);
            Tax.Text = Utility.GetFormatedNumber(cusinfo.tax);
            Total.Text = Utility.GetFormatedNumber(cusinfo.total);

            List<Pending_PaymentInfo> listPayment = Localfunction.combineAllPymt(pendNo);
            double paid = 0;
            foreach (Pending_PaymentInfo pyment in listPayment)
            {
                paid += pyment.amount;
            }
            cusinfo.balance = cusinfo.total - paid;
            cusinfo.estimateBalance = cusinfo.estimateTotal - paid;
            if (cusinfo.posted)
            {
                DocNumber.Text = cusinfo.DocNo;
                EstimateSubTotalBeforeDisc.Text = Utility.GetFormatedNumber(cusinfo.estimateSubTotalBeforeDisc);
                DiscIncludedMiscCheckBox.IsChecked = cusinfo.docDiscIncludedMisc;
                Doc_Disc_Per_Estimate.Text = cusinfo.estimateDocDiscPer.ToString();
                Doc_Disc_Amt_Estimate.Text = Utility.GetFormatedNumber(cusinfo.estimateDocDiscAmt);
                EstimateTax.Text = Utility.GetFormatedNumber(cusinfo.estimateTax);
                EstimateSubTotal.Text = Utility.GetFormatedNumber(cusinfo.estimateSubtotal);
                EstimateTotal.Text = Utility.GetFormatedNumber(cusinfo.estimateTotal);
            }
            // Runs last, so the enabled states reflect the row as it stands after posting, when
            // posted is true and the post button becomes disabled.
            setbtn(pendingNo);
        }
        /// <summary>
        /// Deletes this pending document with its lines, lots, serials and payments, after asking.
        /// </summary>
        async void OnclickDelete(object sender, EventArgs e)
        {
            // A cancelled confirmation leaves every table untouched.
            if (!await DisplayAlert(StringResources.prompt_message, StringResources.msg_deletePendingDocAndRelatedPayment, StringResources.prompt_confirm, StringResources.prompt_cancel))
                return;
            // The line items, lots, serials and payments that carry this pendingid are removed
            // first, then the header row.
            conn = new SQLiteConnection(Pending.dbpath());
            foreach (var item in conn.Table<Pending_item>().Where(x => x.pendingid == pendNo).ToList())
                conn.Delete(item);
            foreach (var lot in conn.Table<Pending_lot>().Where(x => x.pendingid == pendNo).ToList())
                conn.Delete(lot);
            foreach (var serial in conn.Table<Pending_serial>().Where(x => x.pendingid == pendNo).ToList())
                conn.Delete(serial);
            foreach (var payment in conn.Table<Pending_PaymentInfo>().Where(x => x.pendingid == pendNo).ToList())
                conn.Delete(payment);
            // Delete<Pending>(pendNo) removes the row whose primary key equals pendNo.
            conn.Delete<Pending>(pendNo);
            conn.Close();
            // Leaves the page, since the document it showed no longer exists.
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Opens PendingPaymentPage for this document in a popup, with the progress indicator on
        /// until PushAsync returns.
        /// </summary>
        async void OnclickPayment(object sender, EventArgs e)
        {
            progress.On();
            SQLiteConnection connection = new SQLiteConnection(Pending.dbpath());
            connection.Table<Pending>().Where(x => x.pendingNo == pendNo).FirstOrDefault();
            connection.Close();
            // The last argument to PopupHelper.PushAsync is false.
            await PopupHelper.PushAsync(this, new PendingPaymentPage(pendNo), false);
            progress.Off();
        }
        async void OnclickPost(object sender, EventArgs e)
        {
            // Nothing is sent unless the user confirms.
            bool result = await this.DisplayAlert(StringResources.prompt_message, StringResources.msg_PostDocAndPayments, StringResources.prompt_confirm, StringResources.prompt_cancel);
            if (result)
            {
                try
                {
                    // Disabled at once so a second tap cannot start another post while the web
                    // calls run.
                    Btn_post.IsEnabled = false;
                    conn = new SQLiteConnection(Pending.dbpath());
                    // The title holds pendNo, set in the constructor and in OnAppearing.
                    String Pendingid = this.Title;
                    Pending cusinfo = conn.Table<Pending>().Where(x => x.pendingNo == Pendingid).FirstOrDefault();
                    conn.Close();

                    PostedInvoice resultInvoice = null;

                    //Do Post Doc
                    if (cusinfo.postFlag == -1)
                    {
                        // A postFlag of -1 marks a document created on the device, which goes to
                        // the server as a new document. Any other value takes the path for a
                        // document already known to the server.
                        resultInvoice = await WS.PendingNewDocPostToWeb(Pendingid);
                    }
                    else
                    {
                        //Post original document payment first
                        if (await PostPaymentAgainOrginalDoc(Pendingid))
                        {
                            // PostForEdit picks the edit call instead of the plain post call. If
                            // PostPaymentAgainOrginalDoc returns false, neither call runs and
                            // resultInvoice stays null, which leads to the failure branch below.
                            if (cusinfo.PostForEdit)
                            {
                                resultInvoice = await WS.PendingInqDocEditToWeb(Pendingid);
                            }
                            else
                            {
                                resultInvoice = await WS.PendingInqDocPostToWeb(Pendingid);
                            }
                        }
                    }

                    // A null result means the post did not succeed. The user then sees the
                    // PostFailMessage stored on the row.
                    if (resultInvoice != null)
                    {
                        if (cusinfo.postFlag == -1)
                        {
                            // A non-empty errorMsg is shown to the user, but the returned figures
                            // are still applied and the document is still marked posted.
                            if (resultInvoice.errorMsg != "")
                            {
                                await this.DisplayAlert(StringResources.prompt_message, resultInvoice.errorMsg, StringResources.prompt_ok);
                            }

                            // For a new document every total comes straight from the server's
                            // figures.
                            cusinfo.subTotalBeforeDisc = resultInvoice.subTotalBeforeDisc;
                            cusinfo.tax = resultInvoice.tax;
                            cusinfo.total = resultInvoice.netTotal;
                            cusinfo.subtotal = resultInvoice.subTotal;
                            cusinfo.DocNo = resultInvoice.invoiceNo;

                            cusinfo.netTotalAll = resultInvoice.netTotalAll;
                            cusinfo.taxTotalAll = resultInvoice.taxTotalAll;
                            cusinfo.totalAll = resultInvoice.totalAll;

                            cusinfo.docDiscIncludedMisc = resultInvoice.docDiscIncludedMisc;
                            cusinfo.docDiscPer = (decimal)resultInvoice.docDiscPer;
                            cusinfo.docDiscAmt = (decimal)resultInvoice.docDiscAmt;
                            cusinfo.disAmtOver = false;
                            cusinfo.onHold = resultInvoice.onHold;

                            // The stage decides which number is shown as DocNo, which replaces the
                            // invoiceNo set above. An invoice or shipment that the server puts on
                            // hold shows the order number followed by the on-hold text instead.
                            // Any other stage shows the order number.
                            if (cusinfo.currentStage == Utility.SALE_STAGE_INVOICE)
                            {
                                if (!cusinfo.onHold)
                                {
                                    cusinfo.DocNo = resultInvoice.invoiceNo;
                                }
                                else
                                {
                                    cusinfo.DocNo = resultInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                                }
                            }
                            else if (cusinfo.currentStage == Utility.SALE_STAGE_SHIPMENT)
                            {
                                if (!cusinfo.onHold)
                                {
                                    cusinfo.DocNo = resultInvoice.shipNo;
                                }
                                else
                                {
                                    cusinfo.DocNo = resultInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                                }
                            }
                            else
                            {
                                cusinfo.DocNo = resultInvoice.orderNo;
                            }

                            // The row is saved as posted with any earlier failure message cleared,
                            // so setbtn and refreshPage will later hide the post and delete
                            // buttons.
                            cusinfo.posted = true;
                            cusinfo.PostFailMessage = string.Empty;
                            conn = new SQLiteConnection(Pending.dbpath());
                            conn.Update(cusinfo);
                            conn.Close();
                            // Return numbers are updated for edits, for documents not on hold, and
                            // for on-hold documents that are still at the order stage.
                            if (cusinfo.PostForEdit || !cusinfo.onHold || (cusinfo.onHold && cusinfo.currentStage == Utility.SALE_STAGE_ORDER))
                            {
                                //Update Local Return Number
                                await Localfunction.UpdateReturnno(cusinfo, resultInvoice);
                            }
                        }
                        else
                        {
                            // As for new documents, an error message is shown but the result is
                            // still applied.
                            if (resultInvoice.errorMsg != "")
                            {
                                await this.DisplayAlert(StringResources.prompt_message, resultInvoice.errorMsg, StringResources.prompt_ok);
                            }

                            cusinfo.tax = resultInvoice.tax;
                            // The server may fill only one of netTotal or subTotal. Example:
                            // netTotal 110 with tax 10 gives subtotal 100 and total 110. netTotal
                            // 0 with subTotal 50 and tax 5 gives total 55. If both are 0, the
                            // local subtotal is kept and the returned tax is added to it.
                            if (resultInvoice.netTotal > 0)
                            {
                                cusinfo.total = resultInvoice.netTotal;
                                cusinfo.subtotal = resultInvoice.netTotal - resultInvoice.tax;
                            }
                            else if (resultInvoice.subTotal > 0)
                            {
                                cusinfo.subtotal = resultInvoice.subTotal;
                                cusinfo.total = resultInvoice.subTotal + resultInvoice.tax;
                            }
                            else
                            {
                                cusinfo.total = cusinfo.subtotal + resultInvoice.tax;
                            }

                            cusinfo.netTotalAll = resultInvoice.netTotalAll;
                            cusinfo.taxTotalAll = resultInvoice.taxTotalAll;
                            cusinfo.totalAll = resultInvoice.totalAll;

                            cusinfo.onHold = resultInvoice.onHold;

                            // An edited document keeps its original order number as DocNo.
                            // Otherwise the same on-hold rule as above applies, using the inquiry
                            // stage values.
                            if (cusinfo.PostForEdit)
                            {
                                cusinfo.DocNo = cusinfo.originOrderNo;
                            }
                            else
                            {
                                if (cusinfo.currentStage == Utility.INQ_STAGE_INVOICE || cusinfo.currentStage == Utility.INQ_STAGE_SHIP_INVOICE)
                                {
                                    if (!cusinfo.onHold)
                                    {
                                        cusinfo.DocNo = resultInvoice.invoiceNo;
                                    }
                                    else
                                    {
                                        cusinfo.DocNo = resultInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                                    }
                                }
                                else if (cusinfo.currentStage == Utility.INQ_STAGE_SHIP)
                                {
                                    if (!cusinfo.onHold)
                                    {
                                        cusinfo.DocNo = resultInvoice.shipNo;
                                    }
                                    else
                                    {
                                        cusinfo.DocNo = resultInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                                    }
                                }
                                else
                                {
                                    cusinfo.DocNo = resultInvoice.orderNo;
                                }
                            }
                            cusinfo.docDiscPer = Convert.ToDecimal(resultInvoice.docDiscPer);
                            cusinfo.docDiscAmt = Convert.ToDecimal(resultInvoice.docDiscAmt);
                            cusinfo.subTotalBeforeDisc = resultInvoice.subTotalBeforeDisc;
                            cusinfo.disAmtOver = false;
                            // onHold and docDiscIncludedMisc are taken from the server only for a
                            // plain post. For an edit, docDiscIncludedMisc keeps its local value.
                            if (!cusinfo.PostForEdit)
                            {
                                cusinfo.onHold = resultInvoice.onHold;
                                cusinfo.docDiscIncludedMisc = resultInvoice.docDiscIncludedMisc;
                            }
                            cusinfo.posted = true;
                            cusinfo.PostFailMessage = string.Empty;
                            conn = new SQLiteConnection(Pending.dbpath());
                            conn.Update(cusinfo);
                            conn.Close();
                            if (cusinfo.PostForEdit || !cusinfo.onHold || (cusinfo.onHold && cusinfo.currentStage == Utility.INQ_STAGE_ORDER))
                            {
                                //Update Local Return Number
                                await Localfunction.UpdateReturnno(cusinfo, resultInvoice);
                            }
                        }

                        // && binds tighter than ||, so this reads: edit, or not on hold, or on
                        // hold at the sale order stage for a new document, or on hold at the
                        // inquiry order stage for an existing one. These are the same cases that
                        // triggered UpdateReturnno above.
                        if (cusinfo.PostForEdit || !cusinfo.onHold || (cusinfo.onHold && cusinfo.postFlag == -1 && cusinfo.currentStage == Utility.SALE_STAGE_ORDER || cusinfo.onHold && cusinfo.postFlag != -1 && cusinfo.currentStage == Utility.INQ_STAGE_ORDER))
                        {
                            //Post return payments
                            await PostPaymentAgainReturnDoc(Pendingid);
                        }

                        //update listview and total & subtotal
                        await this.DisplayAlert(StringResources.prompt_message, String.Format(StringResources.prompt_successPost_ord, cusinfo.DocNo), StringResources.prompt_ok);
                        // OnAppearing is called directly to reload the total labels from the saved
                        // row. refreshPage then fills the estimate labels and, through setbtn, the
                        // button states.
                        this.OnAppearing();
                        this.ToolbarItems.Clear();
                        refreshPage(Pendingid);
                        
                    }
                    else
                    {
                        // The row is read again so the message reflects what is now in the
                        // database, not the copy read before posting.
                        conn = new SQLiteConnection(Pending.dbpath());
                        cusinfo = conn.Table<Pending>().Where(x => x.pendingNo == Pendingid).FirstOrDefault();
                        conn.Close();

                        // The post button is enabled again here so the user can retry.
                        await this.DisplayAlert(StringResources.prompt_error, cusinfo.PostFailMessage, StringResources.prompt_ok);
                        Btn_post.IsEnabled = true;
                    }
                }
                catch (Exception eee)
                {
                    // Unlike the null-result branch, this branch leaves the post button disabled
                    // until setbtn runs again, for example on the next OnAppearing.
                    await this.DisplayAlert(StringResources.prompt_error, eee.Message, StringResources.prompt_ok);
                }
            }
        }
    }
}
