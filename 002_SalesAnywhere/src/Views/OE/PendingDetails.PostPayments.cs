/*
 * Posts a pending document's locally stored payments to the web service and reconciles the local
 * SQLite tables afterwards. Payment rows are found by matching the given id against pendingDoc,
 * and their pendingid then locates the owning Pending record, whose currency and customer go with
 * every posting. Each payment is sent either as a prepayment or as a receipt. A returned payment
 * number is written back and isNew is cleared, so a later call skips that row. Once no payment of
 * that record is left new or unnumbered, the record is marked posted, and a separate routine
 * commits edits of an original document and clears its local change-tracking tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using SalesAnywhere.Model.OfflineClass;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;
using Rg.Plugins.Popup.Extensions;

namespace SalesAnywhere.Views.OE
{
    public partial class PendingDetails : ContentPage
    {
        #region Post Payment Function

        /// <summary>
        /// Posts the payments flagged payBeforePost and returns true only when there was nothing to
        /// post, or when afterwards every payment of the owning record is numbered and not new. Any
        /// exception or empty answer from the service stops the loop and returns false. Payments
        /// already saved earlier in the loop keep their numbers and are skipped on the next call.
        /// </summary>
        private async Task<bool> PostPaymentAgainOrginalDoc(string Pendingid)
        {
            bool PostSucc = false;
            conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
            // Only a row with a real DocNo (not empty and not "N/A") counts here; it serves to
            // find the owning Pending through its pendingid.
            Pending_PaymentInfo payPendingDtl = conn.Table<Pending_PaymentInfo>().Where(x => x.pendingDoc == Pendingid && x.isNew == true && string.IsNullOrEmpty(x.paymentNo) && x.payBeforePost == true && !(string.IsNullOrEmpty(x.DocNo) || x.DocNo == "N/A")).FirstOrDefault();
            conn.Close();
            Pending payPending = null;
            if (payPendingDtl == null)
            {
                // No qualifying payment means nothing to post, so the caller may go on.
                PostSucc = true;
            }
            else
            {
                // If the owning Pending is not found, payPending stays null, nothing is posted and
                // the method returns false.
                conn = new SQLiteConnection(Pending.dbpath(), true);
                payPending = conn.Table<Pending>().Where(x => x.pendingNo == payPendingDtl.pendingid).FirstOrDefault();
                conn.Close();
            }
            if (payPending != null)
            {
                conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                // Unlike the lookup above, this query has no DocNo filter, so every new,
                // unnumbered pay-before-post payment of the owning record is posted.
                List<Pending_PaymentInfo> paymNeedToPosted = conn.Table<Pending_PaymentInfo>().Where(x => x.pendingid == payPending.pendingNo && x.isNew == true && string.IsNullOrEmpty(x.paymentNo) && x.payBeforePost == true).ToList();
                conn.Close();
                foreach (Pending_PaymentInfo pymtNeedToPosted in paymNeedToPosted)
                {
                    string returnedPaymID = string.Empty;
                    string returnedPayInfo = string.Empty;
                    PaymentInfo resultInfo = null;
                    if (pymtNeedToPosted.Prepayment) //发布预付款
                    {
                        progress.On();
                        try
                        {
                            // The first list entry is taken as the new payment id and the second
                            // as its info string. A list with fewer than two entries throws inside
                            // the try and is reported like any service error. The prepayment
                            // carries the owning record's postFlag.
                            List<string> keyList = await WS.OffOEPrepayment(pymtNeedToPosted.DocNo, pymtNeedToPosted.str_CheckReceipt, pymtNeedToPosted.paymentCode, payPending.currency, payPending.customerNo, (decimal)pymtNeedToPosted.amount, payPending.postFlag, WS.currentUser, WS.currentCompanyName, WS.currentDBID);
                            returnedPaymID = keyList[0];
                            returnedPayInfo = keyList[1];
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                            progress.Off();
                            return false;
                        }
                        progress.Off();
                        // A null or empty id means the service declined without throwing.
                        if (returnedPaymID != null && returnedPaymID != string.Empty) //发布成功
                        {
                            pymtNeedToPosted.paymentNo = returnedPaymID;
                            pymtNeedToPosted.paymentInfoStr = returnedPayInfo;
                            // Setting paymentNo and clearing isNew drops the row from both the
                            // posting query and the final remaining-payments check.
                            pymtNeedToPosted.isNew = false;
                            conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                            conn.Update(pymtNeedToPosted);
                            conn.Close();
                        }
                        else //发布失败
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment, StringResources.prompt_ok);
                            return false;
                        }
                    }
                    else //发布付款
                    {
                        progress.On();
                        try
                        {
                            // The receipt path gets a PaymentInfo back instead of a key list; null
                            // counts as failure.
                            resultInfo = await WS.OffMSPostReceipt(pymtNeedToPosted.DocNo, pymtNeedToPosted.paymentCode, pymtNeedToPosted.str_CheckReceipt, payPending.currency, payPending.customerNo, pymtNeedToPosted.amount, WS.currentUser, pymtNeedToPosted.oearFlag, WS.currentCompanyName);
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                            progress.Off();
                            return false;
                        }
                        progress.Off();
                        if (resultInfo != null)
                        {
                            // The server's code and amount overwrite the local ones, so the stored
                            // row mirrors what was actually posted.
                            pymtNeedToPosted.paymentNo = resultInfo.paymentNo;
                            pymtNeedToPosted.paymentCode = resultInfo.paymentCode;
                            pymtNeedToPosted.amount = resultInfo.amount;
                            pymtNeedToPosted.paymentInfoStr = resultInfo.paymentInfoStr;
                            pymtNeedToPosted.isNew = false;
                            conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                            conn.Update(pymtNeedToPosted);
                            conn.Close();
                        }
                        else //发布失败
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment, StringResources.prompt_ok);
                            return false;
                        }
                    }
                    resultInfo = null;
                }
                conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                // This check ignores payBeforePost. A payment left for after posting that is still
                // new keeps the record unposted and makes the method return false, even when every
                // loop iteration succeeded.
                List<Pending_PaymentInfo> findNewPaym_AfterAllInBefore = conn.Table<Pending_PaymentInfo>().Where(x => x.pendingid == payPending.pendingNo && (x.isNew == true || string.IsNullOrEmpty(x.paymentNo))).ToList();
                conn.Close();
                if (findNewPaym_AfterAllInBefore == null || findNewPaym_AfterAllInBefore.Count == 0) //所有付款都已全部发布成功
                {
                    // The owning record is only marked posted once all of its payments carry a
                    // number.
                    payPending.posted = true;
                    conn = new SQLiteConnection(Pending.dbpath(), true);
                    conn.Update(payPending);
                    PostSucc = true;
                }
            }
            return PostSucc;
        }

        /// <summary>
        /// Sends the document's local edits to the web service. On a non-null answer it takes the
        /// returned "Taxtotal" as the record's tax, clears hadEdited and the isNew flag of its
        /// items, and deletes its rows in the added and deleted item tables. Local tables are only
        /// touched after the service answers, so a failed call leaves the edits queued for another
        /// try.
        /// </summary>
        private async Task<bool> PostChangeOfOriginalDoc(Pending pending)
        {
            bool PostSucc = false;
            try
            {
                Dictionary<string, double> newTotal_Tax = await WS.InqDocChangedPostToWeb(pending.pendingNo);
                if (newTotal_Tax != null)
                {
                    pending.hadEdited = false;
                    // A missing "Taxtotal" key throws before the record is saved; the catch
                    // reports it and false is returned.
                    pending.tax = newTotal_Tax["Taxtotal"];
                    conn = new SQLiteConnection(Pending.dbpath(), true);
                    conn.Update(pending);
                    conn.Close();
                    conn = new SQLiteConnection(Pending_item.dbpath(), true);
                    List<Pending_item> findNewItm = conn.Table<Pending_item>().Where(x => x.pendingid == pending.pendingNo && x.isNew == true).ToList();
                    // Items stay in the table; only their new flag is cleared, so they are not
                    // treated as additions again.
                    foreach (Pending_item itm in findNewItm)
                    {
                        itm.isNew = false;
                        conn.Update(itm);
                    }
                    conn.Close();
                    conn = new SQLiteConnection(Pending_item_added.dbpath(), true);
                    // The added and deleted tables track edits not yet sent. Once the server holds
                    // the change, they are emptied for this document.
                    List<Pending_item_added> findItems = conn.Table<Pending_item_added>().Where(x => x.pendingid == pending.pendingNo).ToList();
                    foreach (Pending_item_added item in findItems)
                    {
                        conn.Delete<Pending_item_added>(item.id);
                    }
                    conn.Close();
                    conn = new SQLiteConnection(Pending_item_deleted.dbpath(), true);
                    List<Pending_item_deleted> deletedItm = conn.Table<Pending_item_deleted>().Where(x => x.pendingid == pending.pendingNo).ToList();
                    foreach (Pending_item_deleted item in deletedItm)
                    {
                        conn.Delete<Pending_item_deleted>(item.id);
                    }
                    conn.Close();
                    await DisplayAlert(StringResources.prompt_message, StringResources.msg_editOrderSucc, StringResources.prompt_ok);
                    PostSucc = true;
                }
                else
                {
                    // A null answer shows an error with an empty message and returns false without
                    // touching local data.
                    await DisplayAlert(StringResources.prompt_error, "", StringResources.prompt_ok);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            return PostSucc;
        }

        /// <summary>
        /// Posts the payments not marked payBeforePost. A failed payment is reported and skipped,
        /// the loop carries on, and no status reaches the caller.
        /// </summary>
        private async Task PostPaymentAgainReturnDoc(string Pendingid) //若付款失败，不影响退货，不返回任何状态
        {
            Pending pending = Pending.Get(Pending.dbpath(), Pendingid);
            // The post flag sent with prepayments is derived from this document's stage, not taken
            // from the owning record's postFlag.
            int PostFlagAfterPost = -1;
            // With postFlag -1 the sale stages decide. For example, a document at
            // SALE_STAGE_SHIPMENT gets 1, and any stage other than invoice, shipment or order gets
            // 3.
            if (pending.postFlag == -1)
            {
                if (pending.currentStage == Utility.SALE_STAGE_INVOICE)
                {
                    PostFlagAfterPost = 2;
                }
                else if(pending.currentStage == Utility.SALE_STAGE_SHIPMENT)
                {
                    PostFlagAfterPost = 1;
                }
                else if (pending.currentStage == Utility.SALE_STAGE_ORDER)
                {
                    PostFlagAfterPost = 0;
                }
                else
                {
                    PostFlagAfterPost = 3;
                }
            }
            else
            {
                // Otherwise the inquiry stages decide, but only while PostForEdit is false. A
                // document posted for edit always gets 0, whatever its stage.
                if (!pending.PostForEdit && (pending.currentStage == Utility.INQ_STAGE_INVOICE || pending.currentStage == Utility.INQ_STAGE_SHIP_INVOICE))
                {
                    PostFlagAfterPost = 2;
                }
                else if (!pending.PostForEdit && pending.currentStage == Utility.INQ_STAGE_SHIP)
                {
                    PostFlagAfterPost = 1;
                }
                else
                {
                    PostFlagAfterPost = 0;
                }
            }

            conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
            // Same lookup as in the original-document path, but for payments with payBeforePost
            // false.
            Pending_PaymentInfo payPendingDtl = conn.Table<Pending_PaymentInfo>().Where(x => x.pendingDoc == Pendingid && x.isNew == true && string.IsNullOrEmpty(x.paymentNo) && x.payBeforePost == false && !(string.IsNullOrEmpty(x.DocNo) ||x.DocNo == "N/A")).FirstOrDefault();
            conn.Close();
            Pending payPending = null;
            if (payPendingDtl != null)
            {
                conn = new SQLiteConnection(Pending.dbpath(), true);
                payPending = conn.Table<Pending>().Where(x => x.pendingNo == payPendingDtl.pendingid).FirstOrDefault();
                conn.Close();
            }
            if (payPending != null)
            {
                conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                List<Pending_PaymentInfo> paymNeedToPosted = conn.Table<Pending_PaymentInfo>().Where(x => x.pendingid == payPending.pendingNo && x.isNew == true && string.IsNullOrEmpty(x.paymentNo) && x.payBeforePost == false).ToList();
                conn.Close();
                foreach (Pending_PaymentInfo pymtNeedToPosted in paymNeedToPosted)
                {
                    string returnedPaymID = string.Empty;
                    string returnedPayInfo = string.Empty;
                    PaymentInfo resultInfo = null;
                    if (pymtNeedToPosted.Prepayment) //发布预付款
                    {
                        progress.On();
                        try
                        {
                            // PostFlagAfterPost comes from the document loaded by Pendingid, while
                            // currency and customer come from the owning record found through the
                            // payment row.
                            List<string> keyList = await WS.OffOEPrepayment(pymtNeedToPosted.DocNo, pymtNeedToPosted.str_CheckReceipt, pymtNeedToPosted.paymentCode, payPending.currency, payPending.customerNo, (decimal)pymtNeedToPosted.amount, PostFlagAfterPost, WS.currentUser, WS.currentCompanyName, WS.currentDBID);
                            returnedPaymID = keyList[0];
                            returnedPayInfo = keyList[1];
                        }
                        catch (Exception ex)
                        {
                            // There is no return here. returnedPaymID is still empty after an
                            // exception, so the failure alert below also shows before the next
                            // payment is tried.
                            await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                        }
                        progress.Off();
                        if (returnedPaymID != null && returnedPaymID != string.Empty) //发布成功
                        {
                            pymtNeedToPosted.paymentNo = returnedPaymID;
                            pymtNeedToPosted.paymentInfoStr = returnedPayInfo;
                            pymtNeedToPosted.isNew = false;
                            conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                            conn.Update(pymtNeedToPosted);
                            conn.Close();
                        }
                        else //发布失败
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment, StringResources.prompt_ok);
                        }
                    }
                    else //发布付款
                    {
                        progress.On();
                        try
                        {
                            resultInfo = await WS.OffMSPostReceipt(pymtNeedToPosted.DocNo, pymtNeedToPosted.paymentCode, pymtNeedToPosted.str_CheckReceipt, payPending.currency, payPending.customerNo, pymtNeedToPosted.amount, WS.currentUser, pymtNeedToPosted.oearFlag, WS.currentCompanyName);
                        }
                        catch (Exception ex)
                        {
                            // resultInfo stays null after an exception, so the failure alert below
                            // follows this one.
                            await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                        }
                        progress.Off();
                        if (resultInfo != null)
                        {
                            pymtNeedToPosted.paymentNo = resultInfo.paymentNo;
                            pymtNeedToPosted.paymentCode = resultInfo.paymentCode;
                            pymtNeedToPosted.amount = resultInfo.amount;
                            pymtNeedToPosted.paymentInfoStr = resultInfo.paymentInfoStr;
                            pymtNeedToPosted.isNew = false;
                            conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                            conn.Update(pymtNeedToPosted);
                            conn.Close();
                        }
                        else //发布失败
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_postPayment, StringResources.prompt_ok);
                        }
                    }
                    resultInfo = null;
                }
                conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                // Any payment still unposted keeps the owning record unposted, including one that
                // just failed. A later call retries only the rows still new and unnumbered.
                List<Pending_PaymentInfo> findNewPaym_AfterAllInBefore = conn.Table<Pending_PaymentInfo>().Where(x => x.pendingid == payPending.pendingNo && (x.isNew == true || string.IsNullOrEmpty(x.paymentNo))).ToList();
                conn.Close();
                if (findNewPaym_AfterAllInBefore == null || findNewPaym_AfterAllInBefore.Count == 0) //所有付款都发布成功
                {
                    payPending.posted = true;
                    conn = new SQLiteConnection(Pending.dbpath(), true);
                    conn.Update(payPending);
                }
            }
        }
        #endregion
    }
}
