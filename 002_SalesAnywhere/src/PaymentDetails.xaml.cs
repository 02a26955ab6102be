/*
 * Shows and manages the payments recorded against one locally stored pending document, identified
 * by its pending number. When the page appears, it reads the Pending row and its payment lines
 * from SQLite and lists them with a total. It then enables Post and Delete according to the row's
 * state. Posting sends each unposted pay-before-post line to the web service, writes the returned
 * payment number back to SQLite, and marks the pending as posted once no line is left unposted.
 * Deleting removes the unposted lines, then removes the pending itself if no lines remain. Both
 * handlers find the pending through the page Title, which OnAppearing sets to the pending number.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Runtime.InteropServices; using SalesAnywhere.Model.OfflineClass; using System.Threading.Tasks; using SalesAnywhere.Model.Functional; using SalesAnywhere.Model; using SQLite; using SalesAnywhere.Model.Class; using Xamarin.Essentials; namespace SalesAnywhere.Views.OE{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    
    public partial class PaymentDetails : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Shared by every method and reassigned to a new connection before each database access
        /// rather than held open between calls.
        /// </summary>
        SQLiteConnection conn;
        public string pendNo ;
        public string source ;
        /// <summary>
        /// Taken from the last payment line loaded in OnAppearing; decides which document number
        /// and currency labels are visible.
        /// </summary>
        public bool payBeforePost;
        private ProgressHelper progress;

        public PaymentDetails(string pendingNo, string source)
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            pendNo = pendingNo;
            this.source = source;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Post and Delete read the pending number back from Title, so this assignment must
            // happen before either button can be used.
            Title = pendNo;
            setbtn(pendNo);

           conn = new SQLiteConnection(Pending.dbpath());
           // Used below without a null check, so a Pending row with this number must exist when
           // the page appears.
           var pending = conn.Table<Pending>().Where(x => x.pendingNo == pendNo).FirstOrDefault();
           conn.Close();

            var details = Localfunction.PreparePaymentInfo(pendNo,source);
            Pendingdetail.ItemsSource = details;

            //update total amount 
            foreach (Pending_PaymentInfo p in details)
            {
                // Adds each line's amount to the stored total on the in-memory object only;
                // nothing is written back. For example, a stored total of 100 with lines of 30 and
                // 20 displays 150.
                pending.total += p.amount;
                // Overwritten on each pass, so the last line decides; with no lines the field
                // keeps its previous value.
                this.payBeforePost = p.payBeforePost;
            }

           Total.Text = Utility.GetFormatedNumber(pending.total); 

           DocNumber.Text = pending.DocNo;
            PendingDocNumber.Text = pending.pendingDoc;
            // Post needs an unposted pending with a real document number (not empty and not "N/A")
            // and is disabled whenever getoffline() returns true; Delete only needs the pending to
            // be unposted.
            Btn_post.IsEnabled = !pending.posted && !String.IsNullOrEmpty(pending.DocNo) && pending.DocNo != "N/A" && !GetofflineOrOnlineData.getoffline();
            Btn_delete.IsEnabled = !pending.posted;

            PendingDocNumber.IsVisible = (!payBeforePost);
            CustomerCurrency1.IsVisible = (payBeforePost);
            CustomerCurrency2.IsVisible = (!payBeforePost);
            
        }

        /// <summary>
        /// Applies the same button rules as OnAppearing from a fresh read of the Pending row;
        /// OnAppearing applies them again after loading the details.
        /// </summary>
        public void setbtn(string pendingNo)
        {
            conn = new SQLiteConnection(Pending.dbpath());
            var pending = conn.Table<Pending>().Where(x => x.pendingNo == pendingNo).FirstOrDefault();
            conn.Close();

            Btn_post.IsEnabled = !pending.posted && !String.IsNullOrEmpty(pending.DocNo) && pending.DocNo != "N/A" && !GetofflineOrOnlineData.getoffline();
            Btn_delete.IsEnabled = !pending.posted;
        }

      

        private async void OnclickPost(object sender, EventArgs e)
        {

            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_PostThisPaymentDoc, StringResources.prompt_confirm, StringResources.prompt_cancel)) {

                conn = new SQLiteConnection(Pending.dbpath());
                // Relies on Title holding the pending number set in OnAppearing.
                var Pendingid = this.Title;

                var pending = conn.Table<Pending>().Where(x => x.pendingNo == Pendingid).FirstOrDefault();
                conn.Close();

                if (pending != null)
                {
                    conn = new SQLiteConnection(Pending_PaymentInfo.dbpath());
                    
                    // Only new lines that have no payment number and are marked pay-before-post
                    // are sent. Lines already posted have a paymentNo and are skipped, so pressing
                    // Post again retries only the failures.
                    var pendingPayments = conn.Table<Pending_PaymentInfo>().Where(
                        x => x.pendingid == pending.pendingNo && 
                        x.isNew == true && 
                        String.IsNullOrEmpty(x.paymentNo) && 
                        x.payBeforePost == true
                        ).ToList();
                    conn.Close();

                    // A failed line is reported and left unchanged, and the loop moves on to the
                    // next one.
                    foreach (Pending_PaymentInfo pymtNeedToPosted in pendingPayments)
                    {

                        var returnedPaymID = string.Empty;
                        var returnedPayInfo = string.Empty;
                        PaymentInfo resultInfo = null;
                        

                        // Prepayments and receipts use different service calls with different
                        // result shapes. The prepayment call returns a list whose first item is
                        // the payment id and whose second is the payment info string; the receipt
                        // call returns a PaymentInfo object.
                        if (pymtNeedToPosted.Prepayment)
                        {
                            progress.On();

                            try
                            {

                                List<string> resultID_PaymentInfo = await WS.OffOEPrepayment(pymtNeedToPosted.DocNo,pymtNeedToPosted.str_CheckReceipt,pymtNeedToPosted.paymentCode,pending.currency,pending.customerNo, (decimal)pymtNeedToPosted.amount , pending.postFlag, WS.currentUser,WS.currentCompanyName, WS.currentDBID);
                                returnedPaymID = resultID_PaymentInfo[0];
                                returnedPayInfo = resultID_PaymentInfo[1];
                            }
                            catch (Exception ex)
                            {

                                // After an exception the id stays empty, so the generic posting
                                // error below is shown as well.
                                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                            }
                            progress.Off();

                            //update return paymentNo if posted successfully
                            if (!string.IsNullOrEmpty(returnedPaymID))
                            {
                                pymtNeedToPosted.paymentNo = returnedPaymID;
                                pymtNeedToPosted.paymentInfoStr = returnedPayInfo;

                                //save to local db
                                pymtNeedToPosted.isNew = false;
                                // Clearing isNew and storing the payment number keeps this line
                                // out of the next Post selection and out of the remaining-lines
                                // check.
                                conn = new SQLiteConnection(Pending_PaymentInfo.dbpath());
                                conn.Update(pymtNeedToPosted);
                                conn.Close();
                            }
                            else
                            {
                                 await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment + string.Empty, StringResources.prompt_ok);

                            }
                        }
                        else
                        {
                            progress.On();

                            try
                            {

                                resultInfo = await WS.OffMSPostReceipt(pymtNeedToPosted.DocNo, pymtNeedToPosted.paymentCode, pymtNeedToPosted.str_CheckReceipt, pending.currency, pending.customerNo, pymtNeedToPosted.amount, WS.currentUser, pymtNeedToPosted.oearFlag, WS.currentCompanyName);
                            }
                            catch (Exception ex)
                            {

                                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                            }
                            progress.Off();

                            //update return paymentNo if posted successfully
                            if (resultInfo != null)
                            {
                                // The service's values replace the local code and amount, so the
                                // stored line matches what was posted.
                                pymtNeedToPosted.paymentNo = resultInfo.paymentNo;
                                pymtNeedToPosted.paymentCode = resultInfo.paymentCode;
                                pymtNeedToPosted.amount = resultInfo.amount;
                                pymtNeedToPosted.paymentInfoStr = resultInfo.paymentInfoStr;
                                //save to local db
                                pymtNeedToPosted.isNew = false;
                                conn = new SQLiteConnection(Pending_PaymentInfo.dbpath());
                                conn.Update(pymtNeedToPosted);
                                conn.Close();
                            }
                            else
                            {
                                await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment + string.Empty, StringResources.prompt_ok);

                            }
                        }

                        resultInfo = null;

                    }

                    //update pending
                    conn = new SQLiteConnection(Pending_PaymentInfo.dbpath());

                    // Counts every line of this pending that is still new or lacks a payment
                    // number, including lines not marked pay-before-post, which the loop above
                    // never sends. With two lines where one failed, one remains and the pending
                    // stays unposted.
                    var newPendingPayments = conn.Table<Pending_PaymentInfo>().Where(
                        x => x.pendingid == pending.pendingNo &&
                        (x.isNew == true || String.IsNullOrEmpty(x.paymentNo))
                        ).ToList();
                    conn.Close();

                    if (newPendingPayments == null || newPendingPayments.Count == 0)
                    {
                        // The pending is marked posted only when no such line remains.
                        pending.posted = true;

                        //save to local db
                        conn = new SQLiteConnection(Pending.dbpath());

                        conn.Update(pending);

                        await DisplayAlert(StringResources.prompt_message, StringResources.msg_PaymentPostSuccessful, StringResources.prompt_ok);
                    }

                }

                    // Runs whenever the user confirmed, even if no pending was found, to reload
                    // the list, total and button states.
                    this.OnAppearing();
                }
        }

        private async void OnclickDelete(object sender, EventArgs e)
        {

            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_DeleteThisPaymentDoc, StringResources.prompt_confirm, StringResources.prompt_cancel))
                {
                    
                    conn = new SQLiteConnection(Pending.dbpath());
                    var Pendingid = this.Title;

                    //Logic: delete unposted payments, then the pending if no payments remain
                    var pending = conn.Table<Pending>().Where(x => x.pendingNo == Pendingid).FirstOrDefault();
                    conn.Close();

                    if (pending != null)
                    {
                        conn = new SQLiteConnection(Pending_PaymentInfo.dbpath());
                        // Only lines still marked new are deleted. Posted lines stay, and while
                        // any remain the pending row is not deleted below.
                        var pendingPayments = conn.Table<Pending_PaymentInfo>().Where(x => x.pendingid == Pendingid && x.isNew == true).ToList();
                        foreach (Pending_PaymentInfo p in pendingPayments)
                        {
                            conn.Delete(p);
                        }
                        conn.Close();

                        conn = new SQLiteConnection(Pending_PaymentInfo.dbpath());
                        var pendingPayments2 = conn.Table<Pending_PaymentInfo>().Where(x => x.pendingid == Pendingid).ToList();
                        conn.Close();

                        // The pending is removed only when it has no payment lines left at all.
                        if (pendingPayments2 == null || pendingPayments2.Count == 0)
                        {
                            conn = new SQLiteConnection(Pending.dbpath());
                            conn.Delete(pending);

                            conn.Close();
                        }


                    }

                    // Returns to the previous page after a confirmed delete, whether or not
                    // anything was removed.
                    await Navigation.PopAsync();
                }
            
        }
    }
}
