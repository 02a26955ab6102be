/*
 * Posts payment records stored offline in SQLite to the web service and writes the returned
 * payment numbers back to the local rows. A payment row links a sales document's pending record
 * (pendingDoc) to a separate payment pending record (pendingid) that holds the currency, customer
 * and post flag used for the web calls. Each payment goes either through WS.OffOEPrepayment or
 * through WS.OffMSPostReceipt, chosen by its Prepayment flag. A failure appends text to the shared
 * ErrorString and to the payment pending's PostFailMessage. UpdateReturnno stamps a newly returned
 * document number onto payments queued without one, which PostPaymentAgainReturnDocForPostAll then
 * picks up and posts.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {

        /// <summary>
        /// Posts the payments marked payBeforePost for one document and returns true only if there
        /// was nothing to post or every payment of its payment pending ended up with a payment
        /// number. The first failure returns false at once. Payments posted before it keep their
        /// saved payment numbers, and the payments after it stay new for a later run.
        /// </summary>
        static async Task<bool> PostPaymentAgainOrginalDocForPostAll(string Pendingid)
        {
                // Stays false unless one of the two success paths below sets it.
                bool PostSucc = false;
                var conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                // Takes only the first payment row that belongs to this document and is still
                // unposted, flagged payBeforePost and carrying a real document number, meaning
                // neither empty nor "N/A". That single row is used only to find the payment
                // pending that owns it.
                OfflineClass.Pending_PaymentInfo payPendingDtl = conn.Table<OfflineClass.Pending_PaymentInfo>().Where(x => x.pendingDoc == Pendingid && x.isNew && string.IsNullOrEmpty(x.paymentNo) && x.payBeforePost && !(string.IsNullOrEmpty(x.DocNo) || (x.DocNo == "N/A"))).FirstOrDefault();
                conn.Close();
                OfflineClass.Pending payPending = null;

                // No qualifying row means there is nothing to post for this document, so the
                // method reports success without any web call.
                if (payPendingDtl == null)
                {
                    PostSucc = true;
                }
                else
                {
                    conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                    // The payment row's pendingid is the pendingNo of the payment pending record,
                    // not of the document passed in.
                    payPending = conn.Table<OfflineClass.Pending>().Where(x => x.pendingNo == payPendingDtl.pendingid).FirstOrDefault();
                    conn.Close();
                }

                // If the payment pending record is missing, PostSucc keeps the value set above:
                // false here, because this branch is reached only when a payment row was found.
                if (payPending != null)
                {
                    // The customer is set from the payment pending before any web call for its
                    // payments.
                    SetUtilitySelectedCustomer(payPending.customerNo);
                    conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                    // Reloads every unposted payBeforePost payment of that payment pending, not
                    // just the one found above. This query does not filter on DocNo.
                    List<OfflineClass.Pending_PaymentInfo> paymentInfoLists = conn.Table<OfflineClass.Pending_PaymentInfo>().Where(x => x.pendingid == payPending.pendingNo && x.isNew && string.IsNullOrEmpty(x.paymentNo) && x.payBeforePost).ToList();
                    conn.Close();
                    foreach (var pymtNeedToPosted in paymentInfoLists)
                    {
                        string ReturnedPaymID = string.Empty;
                        string ReturnedPayInfo = string.Empty;
                        Class.PaymentInfo ResultInfo = null;

                        // Prepayments go through the order-entry prepayment call, and everything
                        // else is posted as a receipt.
                        if (pymtNeedToPosted.Prepayment)
                        {
                            try
                            {
                                // The amount is cast to decimal for this call, and the payment
                                // pending's own postFlag is passed. The returned array holds the
                                // payment ID at index 0 and the payment info text at index 1.
                                var posResult = await WS.OffOEPrepayment(pymtNeedToPosted.DocNo, pymtNeedToPosted.str_CheckReceipt, pymtNeedToPosted.paymentCode, payPending.currency,
                              payPending.customerNo, (decimal)(pymtNeedToPosted.amount), payPending.postFlag, WS.currentUser, WS.currentCompanyName, WS.currentDBID);
                                ReturnedPaymID = posResult[0];
                                ReturnedPayInfo = posResult[1];
                            }
                            catch (Exception ex)
                            {
                                // The message is stored twice: in ErrorString, prefixed with the
                                // document number, for the post-all report, and in
                                // PostFailMessage, which is saved on the payment pending so it
                                // persists with the record.
                                ErrorString = ErrorString + pymtNeedToPosted.DocNo.ToString() + " " + StringResources.txt_PostPaymentError + " " + Utility.ParseError(ex) + Environment.NewLine;
                                payPending.PostFailMessage = payPending.PostFailMessage + Utility.ParseError(ex) + Environment.NewLine;
                                conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                                conn.Update(payPending);
                                conn.Close();
                                return false;
                            }
                            // An empty payment ID counts as a failure even though no exception was
                            // thrown.
                            if (!String.IsNullOrEmpty(ReturnedPaymID))
                            {
                                // Setting paymentNo and clearing isNew takes the row out of every
                                // unposted-payment query in this file, so a later run will not
                                // post it again.
                                pymtNeedToPosted.paymentNo = ReturnedPaymID;
                                pymtNeedToPosted.paymentInfoStr = ReturnedPayInfo;
                                pymtNeedToPosted.isNew = false;
                                conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                                conn.Update(pymtNeedToPosted);
                                conn.Close();
                            }
                            else
                            {
                                // ErrorString and PostFailMessage both get the error text plus the
                                // no-payment-number text. The early return leaves the remaining
                                // payments unposted.
                                ErrorString = ErrorString + pymtNeedToPosted.DocNo.ToString() + " " + StringResources.txt_PostPaymentError + StringResources.txt_NoPaymentNoReturn + Environment.NewLine;
                                payPending.PostFailMessage = payPending.PostFailMessage + StringResources.txt_PostPaymentError + StringResources.txt_NoPaymentNoReturn + Environment.NewLine;
                                conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                                conn.Update(payPending);
                                conn.Close();
                                return false;
                            }
                        }
                        else
                        {
                            try
                            {
                                // The receipt call takes the amount without a cast and adds the
                                // row's oearFlag. No post flag is passed.
                                ResultInfo = await WS.OffMSPostReceipt(pymtNeedToPosted.DocNo, pymtNeedToPosted.paymentCode, pymtNeedToPosted.str_CheckReceipt, payPending.currency, payPending.customerNo, pymtNeedToPosted.amount, WS.currentUser, pymtNeedToPosted.oearFlag, WS.currentCompanyName);
                            }
                            catch (Exception ex)
                            {
                                ErrorString = ErrorString + pymtNeedToPosted.DocNo.ToString() + " " + StringResources.txt_PostPaymentError + " " + Utility.ParseError(ex) + Environment.NewLine;
                                payPending.PostFailMessage = payPending.PostFailMessage + Utility.ParseError(ex) + Environment.NewLine;
                                conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                                conn.Update(payPending);
                                conn.Close();
                                return false;
                            }

                            // A null result is treated as a failure in the same way as an
                            // exception.
                            if (ResultInfo != null)
                            {
                                // The payment code and amount are overwritten with the server's
                                // values, so the local row reflects what was actually posted.
                                pymtNeedToPosted.paymentNo = ResultInfo.paymentNo;
                                pymtNeedToPosted.paymentCode = ResultInfo.paymentCode;
                                pymtNeedToPosted.amount = ResultInfo.amount;
                                pymtNeedToPosted.paymentInfoStr = ResultInfo.paymentInfoStr;
                                pymtNeedToPosted.isNew = false;
                                conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                                conn.Update(pymtNeedToPosted);
                                conn.Close();
                            }
                            else
                            {
                                ErrorString = ErrorString + pymtNeedToPosted.DocNo.ToString() + " " + StringResources.txt_PostPaymentError + StringResources.txt_NoPaymentNoReturn + Environment.NewLine;
                                payPending.PostFailMessage = payPending.PostFailMessage + StringResources.txt_PostPaymentError + StringResources.txt_NoPaymentNoReturn + Environment.NewLine;
                                conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                                conn.Update(payPending);
                                conn.Close();
                                return false;
                            }
                        }
                    }// Posting Payment Infomation

                    // Update Pending if all information are processed
                    conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                    // Counts any row of the payment pending that is still new or still has no
                    // payment number. This includes rows with payBeforePost false, which the loop
                    // above never posts. Example: two payBeforePost rows posted and one
                    // non-payBeforePost row still new gives a count of 1, so posted stays false
                    // and the method returns false.
                    List<OfflineClass.Pending_PaymentInfo> FinaleListCheckingList = conn.Table<OfflineClass.Pending_PaymentInfo>().Where(x => x.pendingid == payPending.pendingNo && (x.isNew || string.IsNullOrEmpty(x.paymentNo))).ToList();
                    conn.Close();
                    if (FinaleListCheckingList == null || FinaleListCheckingList.Count == 0)
                    {
                        // Only here is the payment pending marked posted and success reported.
                        payPending.posted = true;
                        conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                        conn.Update(payPending);
                        PostSucc = true;
                    }
                }
                return PostSucc;
        }//PostPaymentAgain

        /// <summary>
        /// Sends a locally edited document to the server. On a non-null result it writes the
        /// returned tax back and clears the local edit tracking: item rows lose their isNew flag,
        /// and the added-item and deleted-item records for the document are removed. It returns
        /// true only in that case. A null result or any exception appends an edit error with
        /// originDocNo to ErrorString and returns false.
        /// </summary>
        static async Task<bool> PostChangeOfOriginalDocForPostAll(OfflineClass.Pending pending)
        {
            bool PostSucc = false;
            try
            {
                var result = await WS.InqDocChangedPostToWebForPostAll(pending.pendingNo);
                if (result != null)
                {
                    // The pending is saved before the item tables are touched. If a later step
                    // throws, the outer catch reports failure while hadEdited is already false on
                    // disk.
                    pending.hadEdited = false;
                    // The tax comes from the "Taxtotal" entry of the service result.
                    pending.tax = result["Taxtotal"];
                    var conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                    conn.Update(pending);
                    conn.Close();

                    SetUtilitySelectedCustomer(pending.customerNo);
                     conn = new SQLite.SQLiteConnection(OfflineClass.Pending_item.dbpath(), true);
                    // ToList materialises the rows before they are updated through the same
                    // connection.
                    foreach (var pendingItem in conn.Table<OfflineClass.Pending_item>().Where(x => x.pendingid == pending.pendingNo && x.isNew).ToList())
                    {
                        pendingItem.isNew = false;
                        conn.Update(pendingItem);
                    }
                    conn.Close();

                    conn = new SQLite.SQLiteConnection(OfflineClass.Pending_item_added.dbpath(), true);
                    // The added and deleted records are removed by primary key, since the server
                    // now holds the edited document.
                    foreach (var pendingItemAdd in conn.Table<OfflineClass.Pending_item_added>().Where(x => x.pendingid == pending.pendingNo).ToList())
                    {
                        conn.Delete<OfflineClass.Pending_item_added>(pendingItemAdd.id);
                    }
                    conn.Close();

                    conn = new SQLite.SQLiteConnection(OfflineClass.Pending_item_deleted.dbpath(), true);
                    foreach (var pendingItemDel in conn.Table<OfflineClass.Pending_item_deleted>().Where(x => x.pendingid == pending.pendingNo).ToList())
                    {
                        conn.Delete<OfflineClass.Pending_item_deleted>(pendingItemDel.id);
                    }
                    conn.Close();

                    PostSucc = true;
                }
                else
                {
                    ErrorString = ErrorString + pending.originDocNo + " " + StringResources.txt_EditDocError + Environment.NewLine;
                }

            }
            catch (Exception ex)
            {
                ErrorString = ErrorString + pending.originDocNo + " " + StringResources.txt_EditDocError + " " + Utility.ParseError(ex) + Environment.NewLine;
            }

            return PostSucc;

        }

        public static async Task UpdateReturnno( OfflineClass.Pending pending, Class.PostedInvoice resultInvoice)
        {
            String DocNo = string.Empty;
            // Chooses which number from the posting result becomes the document number, checked in
            // this order: postFlag -1 gives invoiceNo; otherwise PostForEdit gives orderNo;
            // otherwise an invoice or ship-invoice stage gives invoiceNo; a ship stage gives
            // shipNo; anything else gives orderNo. Because postFlag -1 is tested first, it takes
            // priority over PostForEdit.
            if (pending.postFlag == -1)
            {
                DocNo = resultInvoice.invoiceNo;
            }
            else if (pending.PostForEdit)
            {
                DocNo = resultInvoice.orderNo;
            }
            else if (pending.currentStage == Utility.INQ_STAGE_INVOICE || pending.currentStage == Utility.INQ_STAGE_SHIP_INVOICE)
            {
                DocNo = resultInvoice.invoiceNo;
            }
            else if (pending.currentStage == Utility.INQ_STAGE_SHIP)
            {
                DocNo = resultInvoice.shipNo;
            }
            else
            {
                DocNo = resultInvoice.orderNo;
            }

            var conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
            // Picks this document's unposted payments that are not payBeforePost and have no real
            // document number yet, meaning empty or "N/A". After this update they meet the
            // real-document-number condition in PostPaymentAgainReturnDocForPostAll.
            List<OfflineClass.Pending_PaymentInfo> Information2Update = conn.Table<OfflineClass.Pending_PaymentInfo>().Where(x => x.pendingDoc == pending.pendingNo && x.isNew && string.IsNullOrEmpty(x.paymentNo) && !x.payBeforePost && (string.IsNullOrEmpty(x.DocNo) || (x.DocNo == "N/A"))).ToList();
            conn.Close();
            OfflineClass.Pending UpdatingPending = null;
            if (Information2Update != null && Information2Update.Count != 0)
            {
                // The payment pending is looked up from the first row's pendingid only.
                String PaymentID = Information2Update.ElementAt(0).pendingid;
                conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                UpdatingPending = conn.Table<OfflineClass.Pending>().Where(x => x.pendingNo == PaymentID).FirstOrDefault();
                conn.Close();
            }

            // If that payment pending is not found, none of the payment rows are updated either.
            if (UpdatingPending != null)
            {
                SetUtilitySelectedCustomer(UpdatingPending.customerNo);
                conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                foreach (var paymentInfo in Information2Update)
                {
                    // DocNo and paymentVsDocNo both get the same returned number.
                    paymentInfo.DocNo = DocNo;
                    paymentInfo.paymentVsDocNo = DocNo;
                    conn.Update(paymentInfo);
                }
                conn.Close();

                conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                // The payment pending receives the same document number as its payment rows.
                UpdatingPending.DocNo = DocNo;
                conn.Update(UpdatingPending);
                conn.Close();
            }

        }

        /// <summary>
        /// Posts a document's payments that were queued without payBeforePost, once they have a
        /// document number. It derives a post flag from the document's state instead of using the
        /// payment pending's own flag. Unlike the original-document variant, a failure does not
        /// stop the loop, and the method returns no result; outcomes are visible only through
        /// ErrorString, PostFailMessage and the saved rows.
        /// </summary>
        static async Task PostPaymentAgainReturnDocForPostAll(string Pendingid)
        {
            var payOriginPending = OfflineClass.Pending.Get(OfflineClass.Pending.dbpath(), Pendingid);
            // Every branch below assigns a value, so the initial -1 never reaches the web call.
            int PostFlagAfterPost = -1;
            // Mapping: with postFlag -1, the sale stage gives invoice 2, shipment 1, order 0 and
            // anything else 3. Otherwise, a non-edit post gives 2 for the invoice or ship-invoice
            // stage, 1 for the ship stage and 0 otherwise, and an edit post always gives 0.
            // Example: postFlag 0, PostForEdit false, stage INQ_STAGE_SHIP gives 1.
            if (payOriginPending.postFlag == -1)
            {
                if (payOriginPending.currentStage == Utility.SALE_STAGE_INVOICE)
                {
                    PostFlagAfterPost = 2;
                }
                else if (payOriginPending.currentStage == Utility.SALE_STAGE_SHIPMENT)
                {
                    PostFlagAfterPost = 1;
                }
                else if (payOriginPending.currentStage == Utility.SALE_STAGE_ORDER)
                {
                    PostFlagAfterPost = 0;
                }
                else
                {
                    PostFlagAfterPost = 3;
                }

            }//Back Order
            else
            {
                if (!payOriginPending.PostForEdit)
                {
                    if (payOriginPending.currentStage == Utility.INQ_STAGE_INVOICE || payOriginPending.currentStage == Utility.INQ_STAGE_SHIP_INVOICE)
                    {
                        PostFlagAfterPost = 2;
                    }
                    else if (payOriginPending.currentStage == Utility.INQ_STAGE_SHIP)
                    {
                        PostFlagAfterPost = 1;
                    }
                    else
                    {
                        PostFlagAfterPost = 0;
                    }
                }
                else
                {
                    PostFlagAfterPost = 0;
                }
            }


            var conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
            // Same filter as in UpdateReturnno except that a real document number is now required.
            // This is why UpdateReturnno must run first for such payments to be found here.
            OfflineClass.Pending_PaymentInfo payPendingDtl = conn.Table<OfflineClass.Pending_PaymentInfo>().Where(x => x.pendingDoc == Pendingid && x.isNew && string.IsNullOrEmpty(x.paymentNo) && !x.payBeforePost && !(string.IsNullOrEmpty(x.DocNo) || (x.DocNo == "N/A"))).FirstOrDefault();
            conn.Close();
            OfflineClass.Pending payPending = null;

            // With no qualifying row, the method ends without touching anything.
            if (payPendingDtl != null)
            {
                conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                payPending = conn.Table<OfflineClass.Pending>().Where(x => x.pendingNo == payPendingDtl.pendingid).FirstOrDefault();
                conn.Close();
            }


            if (payPending != null)
            {
                conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                // Loads all unposted non-payBeforePost payments of the payment pending. This query
                // has no DocNo filter.
                List<OfflineClass.Pending_PaymentInfo> paymentInfoLists = conn.Table<OfflineClass.Pending_PaymentInfo>().Where(x => x.pendingid == payPending.pendingNo && x.isNew && string.IsNullOrEmpty(x.paymentNo) && !x.payBeforePost).ToList();
                conn.Close();
                foreach (var pymtNeedToPosted in paymentInfoLists)
                {
                    String ReturnedPaymID = String.Empty;
                    String ReturnedPayInfo = String.Empty;
                    Class.PaymentInfo ResultInfo = null;

                    if (pymtNeedToPosted.Prepayment)
                    {
                        try
                        {
                            // Passes the derived PostFlagAfterPost where the other methods pass
                            // the pending's postFlag.
                            var posResult = await WS.OffOEPrepayment(pymtNeedToPosted.DocNo, pymtNeedToPosted.str_CheckReceipt, pymtNeedToPosted.paymentCode, payPending.currency,
                          payPending.customerNo, (decimal)(pymtNeedToPosted.amount), PostFlagAfterPost, WS.currentUser, WS.currentCompanyName, WS.currentDBID);
                            ReturnedPaymID = posResult[0];
                            ReturnedPayInfo = posResult[1];
                        }
                        catch (Exception ex)
                        {
                            // Execution continues after this catch. ReturnedPaymID is still empty,
                            // so the check below also runs its failure branch and saves the
                            // pending again, giving two entries for one failure.
                            ErrorString = ErrorString + pymtNeedToPosted.DocNo + " " + StringResources.txt_PostPaymentError + " " + Utility.ParseError(ex) + Environment.NewLine;
                            payPending.PostFailMessage = payPending.PostFailMessage + Utility.ParseError(ex) + Environment.NewLine;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                            conn.Update(payPending);
                            conn.Close();
                        }
                        if (!String.IsNullOrEmpty(ReturnedPaymID))
                        {
                            pymtNeedToPosted.paymentNo = ReturnedPaymID;
                            pymtNeedToPosted.paymentInfoStr = ReturnedPayInfo;
                            pymtNeedToPosted.isNew = false;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                            conn.Update(pymtNeedToPosted);
                            conn.Close();
                        }
                        else
                        {
                            // Here ErrorString gets only the generic error text, while
                            // PostFailMessage also gets the no-payment-number text.
                            ErrorString = ErrorString + pymtNeedToPosted.DocNo.ToString() + " " + StringResources.txt_PostPaymentError + Environment.NewLine;
                            payPending.PostFailMessage = payPending.PostFailMessage + StringResources.txt_PostPaymentError + StringResources.txt_NoPaymentNoReturn + Environment.NewLine;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                            conn.Update(payPending);
                            conn.Close();
                        }
                    }
                    else
                    {
                        try
                        {
                            ResultInfo = await WS.OffMSPostReceipt(pymtNeedToPosted.DocNo, pymtNeedToPosted.paymentCode, pymtNeedToPosted.str_CheckReceipt, payPending.currency, payPending.customerNo, pymtNeedToPosted.amount, WS.currentUser, pymtNeedToPosted.oearFlag, WS.currentCompanyName);
                        }
                        catch (Exception ex)
                        {
                            ErrorString = ErrorString + pymtNeedToPosted.DocNo.ToString() + " " + StringResources.txt_PostPaymentError + " " + Utility.ParseError(ex) + Environment.NewLine;
                            payPending.PostFailMessage = payPending.PostFailMessage + Utility.ParseError(ex) + Environment.NewLine;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                            conn.Update(payPending);
                            conn.Close();
                        }

                        // After a caught exception ResultInfo is still null, so the failure branch
                        // below runs as well.
                        if (ResultInfo != null)
                        {
                            pymtNeedToPosted.paymentNo = ResultInfo.paymentNo;
                            pymtNeedToPosted.paymentCode = ResultInfo.paymentCode;
                            pymtNeedToPosted.amount = ResultInfo.amount;
                            pymtNeedToPosted.paymentInfoStr = ResultInfo.paymentInfoStr;
                            pymtNeedToPosted.isNew = false;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                            conn.Update(pymtNeedToPosted);
                            conn.Close();
                        }
                        else
                        {
                            ErrorString = ErrorString + pymtNeedToPosted.DocNo.ToString() + " " + StringResources.txt_PostPaymentError + Environment.NewLine;
                            payPending.PostFailMessage = payPending.PostFailMessage + StringResources.txt_PostPaymentError + StringResources.txt_NoPaymentNoReturn + Environment.NewLine;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                            conn.Update(payPending);
                            conn.Close();
                        }
                    }
                    ResultInfo = null;
                }

                //Update Information
                conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                // Same completion check as in the original-document variant: any row still new or
                // without a payment number keeps the payment pending unposted.
                List<OfflineClass.Pending_PaymentInfo> FinaleListCheckingList = conn.Table<OfflineClass.Pending_PaymentInfo>().Where(x => x.pendingid == payPending.pendingNo && (x.isNew || string.IsNullOrEmpty(x.paymentNo))).ToList();
                conn.Close();
                if (FinaleListCheckingList == null || FinaleListCheckingList.Count == 0)
                {
                    payPending.posted = true;
                    conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                    conn.Update(payPending);
                }

            }
        }


        /// <summary>
        /// Posts the payBeforePost payments of one payment pending, addressed directly by its
        /// pendingNo rather than through a document. Each payment is tried even if earlier ones
        /// fail, and the pending is marked posted only when none of its rows remain unposted. It
        /// returns nothing.
        /// </summary>
        static async Task PostOnePaymentsMaster(String PayPendingID)
        {
            var conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
            OfflineClass.Pending payPending = conn.Table<OfflineClass.Pending>().Where(x => x.pendingNo == PayPendingID).FirstOrDefault();
            conn.Close();

            // An unknown pending number makes the method do nothing.
            if (payPending != null)
            {
                SetUtilitySelectedCustomer(payPending.customerNo);

                conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                // Same selection as the original-document variant: unposted payBeforePost rows,
                // with no DocNo filter.
                List<OfflineClass.Pending_PaymentInfo> paymentInfoLists = conn.Table<OfflineClass.Pending_PaymentInfo>().Where(x => x.pendingid == payPending.pendingNo && x.isNew && string.IsNullOrEmpty(x.paymentNo) && x.payBeforePost).ToList();
                conn.Close();
                foreach (var pymtNeedToPosted in paymentInfoLists)
                {
                    String ReturnedPaymID = String.Empty;
                    String ReturnedPayInfo = String.Empty;
                    Class.PaymentInfo ResultInfo = null;
                    if (pymtNeedToPosted.Prepayment)
                    {
                        try
                        {
                            // Uses the payment pending's own postFlag.
                            var posResult = await WS.OffOEPrepayment(pymtNeedToPosted.DocNo, pymtNeedToPosted.str_CheckReceipt, pymtNeedToPosted.paymentCode, payPending.currency,
                          payPending.customerNo, (decimal)(pymtNeedToPosted.amount), payPending.postFlag, WS.currentUser, WS.currentCompanyName, WS.currentDBID);
                            ReturnedPaymID = posResult[0];
                            ReturnedPayInfo = posResult[1];
                        }
                        catch (Exception ex)
                        {
                            // No return follows, so the empty ID check below also records a
                            // failure for this payment.
                            ErrorString = ErrorString + pymtNeedToPosted.DocNo + " " + StringResources.txt_PostPaymentError + " " + Utility.ParseError(ex) + Environment.NewLine;
                            payPending.PostFailMessage = payPending.PostFailMessage + Utility.ParseError(ex) + Environment.NewLine;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                            conn.Update(payPending);
                            conn.Close();
                        }
                        if (!String.IsNullOrEmpty(ReturnedPaymID))
                        {
                            pymtNeedToPosted.paymentNo = ReturnedPaymID;
                            pymtNeedToPosted.paymentInfoStr = ReturnedPayInfo;
                            pymtNeedToPosted.isNew = false;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                            conn.Update(pymtNeedToPosted);
                            conn.Close();
                        }
                        else
                        {
                            ErrorString = ErrorString + pymtNeedToPosted.DocNo + " " + StringResources.txt_PostPaymentError + Environment.NewLine;
                            payPending.PostFailMessage = payPending.PostFailMessage + StringResources.txt_PostPaymentError + StringResources.txt_NoPaymentNoReturn + Environment.NewLine;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                            conn.Update(payPending);
                            conn.Close();
                        }
                    }
                    else
                    {
                        try
                        {
                            // Passes the same receipt arguments as the other two methods.
                            ResultInfo = await WS.OffMSPostReceipt(pymtNeedToPosted.DocNo, pymtNeedToPosted.paymentCode, pymtNeedToPosted.str_CheckReceipt, payPending.currency, payPending.customerNo, pymtNeedToPosted.amount, WS.currentUser, pymtNeedToPosted.oearFlag, WS.currentCompanyName);
                        }
                        catch (Exception ex)
                        {
                            ErrorString = ErrorString + pymtNeedToPosted.DocNo + " " + StringResources.txt_PostPaymentError + " " + Utility.ParseError(ex) + Environment.NewLine;
                            payPending.PostFailMessage = payPending.PostFailMessage + Utility.ParseError(ex) + Environment.NewLine;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                            conn.Update(payPending);
                            conn.Close();
                        }

                        // A null result, whether returned by the service or left by the catch
                        // above, is logged and saved as a failure.
                        if (ResultInfo != null)
                        {
                            pymtNeedToPosted.paymentNo = ResultInfo.paymentNo;
                            pymtNeedToPosted.paymentCode = ResultInfo.paymentCode;
                            pymtNeedToPosted.amount = ResultInfo.amount;
                            pymtNeedToPosted.paymentInfoStr = ResultInfo.paymentInfoStr;
                            pymtNeedToPosted.isNew = false;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                            conn.Update(pymtNeedToPosted);
                            conn.Close();
                        }
                        else
                        {
                            ErrorString = ErrorString + pymtNeedToPosted.DocNo + " " + StringResources.txt_PostPaymentError + Environment.NewLine;
                            payPending.PostFailMessage = payPending.PostFailMessage + StringResources.txt_PostPaymentError + StringResources.txt_NoPaymentNoReturn + Environment.NewLine;
                            conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                            conn.Update(payPending);
                            conn.Close();
                        }
                    }
                    ResultInfo = null;
                }

                // Update Pending if all information are processed
                conn = new SQLite.SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                // Rows of any payBeforePost value count here, so a payment pending with unposted
                // non-payBeforePost rows is not marked posted.
                List<OfflineClass.Pending_PaymentInfo> FinaleListCheckingList = conn.Table<OfflineClass.Pending_PaymentInfo>().Where(x => x.pendingid == payPending.pendingNo && (x.isNew || string.IsNullOrEmpty(x.paymentNo))).ToList();
                conn.Close();
                if (FinaleListCheckingList == null || FinaleListCheckingList.Count == 0)
                {
                    payPending.posted = true;
                    conn = new SQLite.SQLiteConnection(OfflineClass.Pending.dbpath(), true);
                    conn.Update(payPending);
                }
            }

        }

    }
}
