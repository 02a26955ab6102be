/*
 * Gathers and posts pending sales documents and their payments kept in local SQLite databases.
 * combineAllPymt first collects payments already recorded offline against an order's order,
 * shipment and invoice documents, then adds pending payment records (pendingid containing "_P")
 * linked to those documents or to the pending record, skipping duplicates.
 * PostAllPendingDocAndPayments resets the shared ErrorString, sends each unposted document-type
 * pending record (_Q, _O, _S, _I) through PostOneDocAndRelatedPayments, then posts standalone
 * payment records, and returns the collected error lines. PostOneDocAndRelatedPayments sends one
 * document to the web service, writes the returned totals and document number back to its Pending
 * row, and then may post payments against the returned document. ClearAllPostedDocAndPayments
 * walks the same two groups of records, picking posted ones instead.
 */
using Microsoft.Data.Sqlite;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.OfflineClass;
using SQLite;
using SQLiteNetExtensions.Attributes;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {
        /// <summary>
        /// Builds the payment list for one pending record in two phases. Offline payments matched
        /// to the record's original order, shipment and invoice come first, marked isNew false.
        /// Pending "_P" payments are appended after them. A Pending row with this pendingNo is
        /// expected to exist, because its originOrderNo drives the document query.
        /// </summary>
        public static List<Pending_PaymentInfo> combineAllPymt(string pendingNo)
        {
            List<Pending_PaymentInfo> tempPayment = new List<Pending_PaymentInfo>();
            var db = new SQLiteConnection(Pending.dbpath(), true);
            Pending tempPending = db.Table<Pending>().Where(x => x.pendingNo == pendingNo).FirstOrDefault();
            db.Close();
            // Stacks three document levels under a TRANTP tag: 0 for the order header, 1 for
            // shipments of that order and 2 for invoices of those shipments. The inner joins mean
            // a shipment row appears only when its order header exists, and an invoice row only
            // when its shipment and order both exist. An order with one shipment and one invoice
            // gives three rows.
            string sqlQ = @"SELECT 0 AS TRANTP, a.ORDNUMBER as DOCNUM, a.INVNETNOTX, a.INVETAXTOT, a.INVNETWTX FROM OffOEORDH a WHERE a.ORDNUMBER = $orderNo 
                            UNION SELECT 1 AS TRANTP, a.SHINUMBER as DOCNUM, a.SHINETNOTX as INVNETNOTX, a.SHIETAXTOT as INVETAXTOT, a.SHINETWTX as INVNETWTX FROM OffOESHIH a INNER JOIN OffOEORDH c on c.ORDNUMBER = a.ORDNUMBER WHERE a.ORDNUMBER = $orderNo
                            UNION SELECT 2 AS TRANTP, a.INVNUMBER as DOCNUM, a.INVNETNOTX, a.INVETAXTOT, a.INVNETWTX FROM OffOEINVH a INNER JOIN OffOESHIH c on c.SHINUMBER = a.SHINUMBER INNER JOIN OffOEORDH e on e.ORDNUMBER = c.ORDNUMBER WHERE a.ORDNUMBER = $orderNo ";
            SqliteConnection sqliteConnection = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
            SqliteCommand sqliteCommand = new SqliteCommand(sqlQ, sqliteConnection);
            // A null originOrderNo becomes an empty string so the parameter always has a value.
            // When no offline document matches, ordhTable stays empty and only the pendingDoc
            // lookup further down can contribute payments.
            sqliteCommand.Parameters.AddWithValue("$orderNo", tempPending.originOrderNo ?? string.Empty);
            sqliteConnection.Open();
            SqliteDataReader sqliteDataReader = sqliteCommand.ExecuteReader();
            DataTable ordhTable = new DataTable();
            // The whole result is loaded into a DataTable so the connection can be closed before
            // the per-row lookups open their own connections.
            ordhTable.Load(sqliteDataReader);
            sqliteConnection.Close();

            foreach (System.Data.DataRow dr in ordhTable.Rows)
            {
                // Order and shipment rows only look for non-invoice payment records, matched on
                // IDINVCMTCH against the row's trimmed document number.
                if (Convert.ToInt32(dr["TRANTP"]) == 0 || Convert.ToInt32(dr["TRANTP"]) == 1)
                {
                    db = new SQLiteConnection(OffNonInvPaymentInfo.dbpath(), true);
                    // GetAllWithChildren loads every record and the filter then runs in memory.
                    // Each matching row therefore re-reads the whole table.
                    List<OffNonInvPaymentInfo> offNonInvPaymentInfoList = db.GetAllWithChildren<OffNonInvPaymentInfo>().Where(x => x.IDINVCMTCH == dr["DOCNUM"].ToString().Trim()).ToList();
                    db.Close();
                    foreach (OffNonInvPaymentInfo tempOffNonInvPaymentInfo in offNonInvPaymentInfoList)
                    {
                        Pending_PaymentInfo tempPending_PaymentInfo = new Pending_PaymentInfo();
                        tempPending_PaymentInfo.pendingid = pendingNo;
                        tempPending_PaymentInfo.paymentNo = tempOffNonInvPaymentInfo.DOCNBR;
                        tempPending_PaymentInfo.paymentInfoStr = tempOffNonInvPaymentInfo.IDRMIT;
                        tempPending_PaymentInfo.paymentCode = tempOffNonInvPaymentInfo.CODEPAYM;
                        tempPending_PaymentInfo.amount = tempOffNonInvPaymentInfo.AMTRMITTC;
                        tempPending_PaymentInfo.paymentVsDocNo = tempOffNonInvPaymentInfo.IDINVCMTCH;
                        // Entries built from offline records carry no DocNo or pendingDoc. isNew
                        // false lets the merge at the end tell them apart from locally created
                        // payments.
                        tempPending_PaymentInfo.isNew = false;
                        tempPayment.Add(tempPending_PaymentInfo);
                    }
                }
                // Invoice rows check both sources: non-invoice payment records matched on
                // IDINVCMTCH, and invoice payment records matched on IDINVC. Both are compared
                // with the same trimmed invoice number.
                if (Convert.ToInt32(dr["TRANTP"]) == 2)
                {
                    db = new SQLiteConnection(OffNonInvPaymentInfo.dbpath(), true);
                    List<OffNonInvPaymentInfo> offNonInvPaymentInfoList = db.GetAllWithChildren<OffNonInvPaymentInfo>().Where(x => x.IDINVCMTCH == dr["DOCNUM"].ToString().Trim()).ToList();
                    db.Close();
                    foreach (OffNonInvPaymentInfo tempOffNonInvPaymentInfo in offNonInvPaymentInfoList)
                    {
                        Pending_PaymentInfo tempPending_PaymentInfo = new Pending_PaymentInfo();
                        tempPending_PaymentInfo.pendingid = pendingNo;
                        tempPending_PaymentInfo.paymentNo = tempOffNonInvPaymentInfo.DOCNBR;
                        tempPending_PaymentInfo.paymentInfoStr = tempOffNonInvPaymentInfo.IDRMIT;
                        tempPending_PaymentInfo.paymentCode = tempOffNonInvPaymentInfo.CODEPAYM;
                        tempPending_PaymentInfo.amount = tempOffNonInvPaymentInfo.AMTRMITTC;
                        tempPending_PaymentInfo.paymentVsDocNo = tempOffNonInvPaymentInfo.IDINVCMTCH;
                        tempPending_PaymentInfo.isNew = false;
                        tempPayment.Add(tempPending_PaymentInfo);
                    }
                    db = new SQLiteConnection(OffInvPaymentInfo.dbpath(), true);
                    List<OffInvPaymentInfo> offInvPaymentInfoList = db.GetAllWithChildren<OffInvPaymentInfo>().Where(x => x.IDINVC == dr["DOCNUM"].ToString().Trim()).ToList();
                    db.Close();
                    foreach (OffInvPaymentInfo tempOffInvPaymentInfo in offInvPaymentInfoList)
                    {
                        Pending_PaymentInfo tempPending_PaymentInfo = new Pending_PaymentInfo();
                        tempPending_PaymentInfo.pendingid = pendingNo;
                        tempPending_PaymentInfo.paymentNo = tempOffInvPaymentInfo.DOCNBR;
                        tempPending_PaymentInfo.paymentInfoStr = tempOffInvPaymentInfo.IDRMIT;
                        tempPending_PaymentInfo.paymentCode = tempOffInvPaymentInfo.CODEPAYM;
                        tempPending_PaymentInfo.amount = tempOffInvPaymentInfo.AMTRMITTC;
                        tempPending_PaymentInfo.paymentVsDocNo = tempOffInvPaymentInfo.IDINVC;
                        tempPending_PaymentInfo.isNew = false;
                        tempPayment.Add(tempPending_PaymentInfo);
                    }
                }
            }

            // Second phase: collects pending payment records, deduplicated by id, before merging
            // them with the offline payments gathered above.
            List<Pending_PaymentInfo> tempPayment2 = new List<Pending_PaymentInfo>();

            foreach (System.Data.DataRow dr in ordhTable.Rows)
            {
                // A separate connection is opened per document row. The pendingDoc == pendingNo
                // clause below does not depend on the row, so the same payment can match every
                // row.
                db = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                // payment with doc ref, ordNo for payBeforePost == true or shipNo and invNo for payBeforePost == false
                List<Pending_PaymentInfo> pendingPaymentInfo = db.GetAllWithChildren<Pending_PaymentInfo>().Where(x => x.pendingid.Contains("_P") && ((x.DocNo == dr["DOCNUM"].ToString().Trim() && (x.payBeforePost == true)) || x.pendingDoc == pendingNo)).ToList();
                db.Close();
                foreach (Pending_PaymentInfo temppay in pendingPaymentInfo)
                {
                    // Skips ids already collected. Without this, a payment linked through
                    // pendingDoc would be added once for each of the order, shipment and invoice
                    // rows.
                    if (tempPayment2.Where(y => y.id == temppay.id).FirstOrDefault() == null)
                    {
                        tempPayment2.Add(temppay);
                    }
                }
            }

            // This runs outside the row loop because that loop does nothing when ordhTable is
            // empty. Payments linked to this record only through pendingDoc would otherwise never
            // be picked up.
            db = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
            // double check for new payment create from currentorder which has no ref to original doc
            List<Pending_PaymentInfo> pendingPaymentInfo2 = db.GetAllWithChildren<Pending_PaymentInfo>().Where(x => x.pendingid.Contains("_P") && x.pendingDoc == pendingNo).ToList();
            db.Close();
            foreach (Pending_PaymentInfo temppay in pendingPaymentInfo2)
            {
                if (tempPayment2.Where(y => y.id == temppay.id).FirstOrDefault() == null)
                {
                    tempPayment2.Add(temppay);
                }
            }

            // Locally created payments (isNew) are always appended. Older pending payments are
            // appended only when no entry already in tempPayment has the same paymentNo, so a
            // payment already present from the offline tables is not counted twice. The check also
            // sees entries added earlier in this loop. For example, two non-new pending payments
            // sharing a paymentNo end up as one entry.
            foreach (Pending_PaymentInfo pymNew in tempPayment2)
            {
                if (pymNew.isNew)
                {
                    // Copies into a fresh object rather than adding the stored record. The id
                    // field is not copied, so the returned entries carry no database id.
                    Pending_PaymentInfo tempPending_PaymentInfo = new Pending_PaymentInfo();
                    tempPending_PaymentInfo.pendingid = pymNew.pendingid;
                    tempPending_PaymentInfo.DocNo = pymNew.DocNo;
                    tempPending_PaymentInfo.pendingDoc = pymNew.pendingDoc;
                    tempPending_PaymentInfo.paymentNo = pymNew.paymentNo;
                    tempPending_PaymentInfo.paymentCode = pymNew.paymentCode;
                    tempPending_PaymentInfo.amount = pymNew.amount;
                    tempPending_PaymentInfo.str_CheckReceipt = pymNew.str_CheckReceipt;
                    tempPending_PaymentInfo.payBeforePost = pymNew.payBeforePost;
                    tempPending_PaymentInfo.oearFlag = pymNew.oearFlag;
                    tempPending_PaymentInfo.Prepayment = pymNew.Prepayment;
                    tempPending_PaymentInfo.paymentInfoStr = pymNew.paymentInfoStr;
                    tempPending_PaymentInfo.paymentVsDocNo = pymNew.paymentVsDocNo;
                    tempPending_PaymentInfo.isNew = pymNew.isNew;

                    tempPayment.Add(tempPending_PaymentInfo);
                }
                else if (tempPayment.Where(x => x.paymentNo == pymNew.paymentNo).FirstOrDefault() == null)
                {
                    Pending_PaymentInfo tempPending_PaymentInfo = new Pending_PaymentInfo();
                    tempPending_PaymentInfo.pendingid = pymNew.pendingid;
                    tempPending_PaymentInfo.DocNo = pymNew.DocNo;
                    tempPending_PaymentInfo.pendingDoc = pymNew.pendingDoc;
                    tempPending_PaymentInfo.paymentNo = pymNew.paymentNo;
                    tempPending_PaymentInfo.paymentCode = pymNew.paymentCode;
                    tempPending_PaymentInfo.amount = pymNew.amount;
                    tempPending_PaymentInfo.str_CheckReceipt = pymNew.str_CheckReceipt;
                    tempPending_PaymentInfo.payBeforePost = pymNew.payBeforePost;
                    tempPending_PaymentInfo.oearFlag = pymNew.oearFlag;
                    tempPending_PaymentInfo.Prepayment = pymNew.Prepayment;
                    tempPending_PaymentInfo.paymentInfoStr = pymNew.paymentInfoStr;
                    tempPending_PaymentInfo.paymentVsDocNo = pymNew.paymentVsDocNo;
                    tempPending_PaymentInfo.isNew = pymNew.isNew;

                    tempPayment.Add(tempPending_PaymentInfo);
                }
            }
            // Order of the result: offline payments first, then pending payments in the order
            // collected.
            return tempPayment;
        }
        /// <summary>
        /// Runs strictly one record at a time. Every document record is finished before any
        /// standalone payment starts, and payments tied to a document are handled inside
        /// PostOneDocAndRelatedPayments. An empty return string means no step appended an error.
        /// </summary>
        public static async Task<string> PostAllPendingDocAndPayments()
        {
            // ErrorString is shared static state. Clearing it here makes the returned text cover
            // only this run.
            ErrorString = string.Empty;
            var db = new SQLiteConnection(Pending.dbpath(), true);
            // Document records are picked by the type marker in pendingNo. A record whose number
            // contains none of the four markers is left untouched.
            List<Pending> tempPendingList = db.Table<Pending>().Where(x => x.posted == false && (x.pendingNo.Contains("_Q") || x.pendingNo.Contains("_O") || x.pendingNo.Contains("_S") || x.pendingNo.Contains("_I"))).ToList();
            db.Close();
            foreach (Pending tempPending in tempPendingList)
            {
                await PostOneDocAndRelatedPayments(tempPending.pendingNo);
            }
            db = new SQLiteConnection(Pending.dbpath(), true);
            // Only payments with no owning document (pendingDoc empty or "N/A") are posted here as
            // standalone payments.
            List<Pending> tempPendingList2 = db.Table<Pending>().Where(x => x.posted == false && x.pendingNo.Contains("_P") && (string.IsNullOrEmpty(x.pendingDoc) || x.pendingDoc == "N/A")).ToList();
            db.Close();
            foreach (Pending tempPending in tempPendingList2)
            {
                await PostOnePaymentsMaster(tempPending.pendingNo);
            }
            return ErrorString;
        }
        /// <summary>
        /// Mirrors PostAllPendingDocAndPayments for records already marked posted: document records
        /// first, then standalone payment records, each cleared by its own helper.
        /// </summary>
        public static async Task ClearAllPostedDocAndPayments()
        {
            var db = new SQLiteConnection(Pending.dbpath(), true);
            List<Pending> tempPendingList = db.Table<Pending>().Where(x => x.posted == true && (x.pendingNo.Contains("_Q") || x.pendingNo.Contains("_O") || x.pendingNo.Contains("_S") || x.pendingNo.Contains("_I"))).ToList();
            db.Close();
            foreach (Pending tempPending in tempPendingList)
            {
                await ClearOnePendingDocAndRelatedPayment(tempPending.pendingNo);
            }

            db = new SQLiteConnection(Pending.dbpath(), true);
            List<Pending> tempPendingList2 = db.Table<Pending>().Where(x => x.posted == true && x.pendingNo.Contains("_P") && (string.IsNullOrEmpty(x.pendingDoc) || x.pendingDoc == "N/A")).ToList();
            db.Close();
            foreach (Pending tempPending in tempPendingList2)
            {
                await ClearOneMasterPaymentRecord(tempPending.pendingNo);
            }
        }
        /// <summary>
        /// postFlag -1 takes the new-document path. Any other value first posts payments against
        /// the original document, then sends an edit or an inquiry post. A thrown web call is
        /// caught and logged, leaving tempInvoice null. The null check further down then appends a
        /// second "no web return" line for the same record.
        /// </summary>
        private static async Task PostOneDocAndRelatedPayments(string PendingID)
        {
            var db = new SQLiteConnection(Pending.dbpath(), true);
            Pending tempPending = db.Table<Pending>().Where(x => x.pendingNo == PendingID).FirstOrDefault();
            db.Close();
            // The record's customer is selected through SetUtilitySelectedCustomer before any web
            // call is made.
            SetUtilitySelectedCustomer(tempPending.customerNo);
            PostedInvoice tempInvoice = null;
            if (tempPending.postFlag == -1)
            {
                try
                {
                    tempInvoice = await WS.PendingNewDocPostToWeb(PendingID);
                }
                catch (Exception ex)
                {
                    ErrorString += PendingID + " " + StringResources.txt_PostDocError + " " + ex.ToString() + Environment.NewLine;
                }
            }
            else
            {
                // The document is sent only if posting payments against the original document
                // returns true. On false, tempInvoice stays null and the record gets the "no web
                // return" error line.
                if (await PostPaymentAgainOrginalDocForPostAll(PendingID) == true)
                {
                    // CASE MODIFY DOC
                    if (tempPending.PostForEdit)
                    {
                        try
                        {
                            tempInvoice = await WS.PendingInqDocEditToWeb(PendingID);
                        }
                        catch (Exception ex)
                        {
                            ErrorString += PendingID + " " + StringResources.txt_PostDocError + " " + ex.ToString() + Environment.NewLine;
                        }
                    }
                    // CASE CLOSE ORDER TO SHIPMENT INVOICE
                    else
                    {
                        try
                        {
                            tempInvoice = await WS.PendingInqDocPostToWeb(PendingID);
                        }
                        catch (Exception ex)
                        {
                            ErrorString += PendingID + " " + StringResources.txt_PostDocError + " " + ex.ToString() + Environment.NewLine;
                        }
                    }
                }
            }

            // A non-null result marks the record posted even when errorMsg is filled; the message
            // is only appended to ErrorString.
            if (tempInvoice != null)
            {
                // New-document branch: totals are copied straight from the web result. The DocNo
                // set from invoiceNo here is replaced by the stage-based choice below.
                if (tempPending.postFlag == -1)
                {
                    if (tempInvoice.errorMsg != "")
                    {
                        ErrorString += PendingID + " " + StringResources.txt_PostDocError + " " + tempInvoice.errorMsg + Environment.NewLine;
                    }
                    tempPending.subTotalBeforeDisc = tempInvoice.subTotalBeforeDisc;
                    tempPending.tax = tempInvoice.tax;
                    tempPending.total = tempInvoice.netTotal;
                    tempPending.subtotal = tempInvoice.subTotal;
                    tempPending.DocNo = tempInvoice.invoiceNo;
                    tempPending.netTotalAll = tempInvoice.netTotalAll;
                    tempPending.taxTotalAll = tempInvoice.taxTotalAll;
                    tempPending.totalAll = tempInvoice.totalAll;
                    tempPending.docDiscIncludedMisc = tempInvoice.docDiscIncludedMisc;
                    tempPending.docDiscPer = (decimal)tempInvoice.docDiscPer;
                    tempPending.docDiscAmt = (decimal)tempInvoice.docDiscAmt;
                    tempPending.disAmtOver = false;
                    tempPending.onHold = tempInvoice.onHold;
                    // DocNo follows the stage the sale reached. The invoice stage takes invoiceNo
                    // and the shipment stage takes shipNo; either one on hold takes orderNo plus
                    // the on-hold text. Any other stage takes orderNo.
                    if (tempPending.currentStage == Utility.SALE_STAGE_INVOICE)
                    {
                        if (!tempPending.onHold)
                        {
                            tempPending.DocNo = tempInvoice.invoiceNo;
                        }
                        else
                        {
                            tempPending.DocNo = tempInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                        }
                    }
                    else if (tempPending.currentStage == Utility.SALE_STAGE_SHIPMENT)
                    {
                        if (!tempPending.onHold)
                        {
                            tempPending.DocNo = tempInvoice.shipNo;
                        }
                        else
                        {
                            tempPending.DocNo = tempInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                        }
                    }
                    else
                    {
                        tempPending.DocNo = tempInvoice.orderNo;
                    }
                    // posted and the cleared failure message are saved before return numbers and
                    // payments are processed. A later failure there does not undo the posted flag.
                    tempPending.posted = true;
                    tempPending.PostFailMessage = string.Empty;
                    db = new SQLiteConnection(Pending.dbpath(), true);
                    db.Update(tempPending);
                    db.Close();
                    // Update returnNo if Doc is not onHold or Doc has been modified (onhold doc are considered modified if already passed order stage),  for onhold doc, returnNo will be updated on tap open payment option
                    if (tempPending.PostForEdit || !tempPending.onHold || (tempPending.onHold && tempPending.currentStage == Utility.SALE_STAGE_ORDER))
                    {
                        await UpdateReturnno(tempPending, tempInvoice);
                    }
                }
                else
                {
                    if (tempInvoice.errorMsg != "")
                    {
                        ErrorString += PendingID + " " + StringResources.txt_PostDocError + " " + tempInvoice.errorMsg + Environment.NewLine;
                    }
                    // Derives totals from whichever web figure is non-zero. With netTotal 110 and
                    // tax 10, total is 110 and subtotal 100. With netTotal 0, subTotal 100 and tax
                    // 10, subtotal is 100 and total 110. With both zero, the local subtotal is
                    // kept and only tax is added to it.
                    tempPending.tax = tempInvoice.tax;
                    if (tempInvoice.netTotal != 0)
                    {
                        tempPending.total = tempInvoice.netTotal;
                        tempPending.subtotal = tempInvoice.netTotal - tempInvoice.tax;
                    }
                    else if (tempInvoice.subTotal != 0)
                    {
                        tempPending.subtotal = tempInvoice.subTotal;
                        tempPending.total = tempInvoice.subTotal + tempInvoice.tax;
                    }
                    else
                    {
                        tempPending.total = tempPending.subtotal + tempInvoice.tax;
                    }
                    tempPending.netTotalAll = tempInvoice.netTotalAll;
                    tempPending.taxTotalAll = tempInvoice.taxTotalAll;
                    tempPending.totalAll = tempInvoice.totalAll;
                    tempPending.onHold = tempInvoice.onHold;
                    // An edit keeps the original order number as DocNo whatever stage the document
                    // is at.
                    if (tempPending.PostForEdit)
                    {
                        tempPending.DocNo = tempPending.originOrderNo;
                    }
                    else if (tempPending.currentStage == Utility.INQ_STAGE_INVOICE || tempPending.currentStage == Utility.INQ_STAGE_SHIP_INVOICE)
                    {
                        if (!tempPending.onHold)
                        {
                            tempPending.DocNo = tempInvoice.invoiceNo;
                        }
                        else
                        {
                            tempPending.DocNo = tempInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                        }
                    }
                    else if (tempPending.currentStage == Utility.INQ_STAGE_SHIP)
                    {
                        if (!tempPending.onHold)
                        {
                            tempPending.DocNo = tempInvoice.shipNo;
                        }
                        else
                        {
                            tempPending.DocNo = tempInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                        }
                    }
                    else
                    {
                        tempPending.DocNo = tempInvoice.orderNo;
                    }
                    // The discount values are converted to decimal here, as the cast does in the
                    // new-document branch.
                    tempPending.docDiscPer = Convert.ToDecimal(tempInvoice.docDiscPer);
                    tempPending.docDiscAmt = Convert.ToDecimal(tempInvoice.docDiscAmt);
                    tempPending.subTotalBeforeDisc = tempInvoice.subTotalBeforeDisc;
                    tempPending.disAmtOver = false;
                    // For edits, the local docDiscIncludedMisc is kept instead of the web value.
                    if (!tempPending.PostForEdit)
                    {
                        tempPending.onHold = tempInvoice.onHold;
                        tempPending.docDiscIncludedMisc = tempInvoice.docDiscIncludedMisc;
                    }
                    tempPending.posted = true;
                    tempPending.PostFailMessage = string.Empty;
                    db = new SQLiteConnection(Pending.dbpath(), true);
                    db.Update(tempPending);
                    db.Close();
                    // Update returnNo if Doc is not onHold or Doc has been modified (onhold doc are considered modified if already passed order stage),  for onhold doc, returnNo will be updated on tap open payment option
                    if (tempPending.PostForEdit || !tempPending.onHold || ((tempPending.onHold && tempPending.postFlag == -1 && tempPending.currentStage == Utility.SALE_STAGE_ORDER) || (tempPending.onHold && tempPending.postFlag != -1 && tempPending.currentStage == Utility.INQ_STAGE_ORDER)))
                    {
                        await UpdateReturnno(tempPending, tempInvoice);
                    }
                }

                // The same test decides whether payments are posted against the returned document.
                // A non-held, edited or order-stage document qualifies. A held document past the
                // order stage does not, so its payments and return number wait. Return numbers are
                // updated before this payment post.
                if (tempPending.PostForEdit || !tempPending.onHold || ((tempPending.onHold && tempPending.postFlag == -1 && tempPending.currentStage == Utility.SALE_STAGE_ORDER) || (tempPending.onHold && tempPending.postFlag != -1 && tempPending.currentStage == Utility.INQ_STAGE_ORDER)))
                {
                    await PostPaymentAgainReturnDocForPostAll(PendingID);
                }

            }
            else
            {
                // Reached when the web call threw or returned null, or when posting payments
                // against the original document returned false.
                ErrorString += PendingID + " " + StringResources.txt_PostDocError + " " + StringResources.err_no_web_return + Environment.NewLine;
            }
        }
    }
}
