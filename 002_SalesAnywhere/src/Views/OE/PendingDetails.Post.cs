/*
 * Posts a locally stored pending sales or inquiry document to the web service after the user
 * confirms, then writes the returned totals and document number back to its SQLite row. The row is
 * found by the page title. When postFlag is -1 the document goes through PendingNewDocPostToWeb.
 * Otherwise PostPaymentAgainOrginalDoc must succeed first, and then an edit or inquiry post is
 * sent. A non-null result marks the row posted, may update return numbers and payments, and
 * refreshes the page. A null result shows the stored failure message and lets the user try again.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using SQLite;
using System;
using System.Linq;
using Network = Xamarin.Essentials.Connectivity;
using Functional = SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.OfflineClass;

using Newtonsoft.Json;

namespace SalesAnywhere.Views.OE
{
    public partial class PendingDetails : ContentPage
    {
        public static string errMsg = string.Empty;

        /// <summary>
        /// Nothing happens unless the user accepts the confirmation prompt. The SQLite connection
        /// is opened and closed around each read or write, so it is never left open while a web
        /// call is awaited.
        /// </summary>
        async void Button_Clicked_1(object sender, System.EventArgs e)
        {
            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_PostDocAndPayments, StringResources.prompt_confirm, StringResources.prompt_cancel))
            {
                try
                {
                    #region Post
                    this.Btn_post.IsEnabled = false;//Post button disable avoid multiple click post
                    // The second argument is sqlite-net's storeDateTimeAsTicks flag. It must match
                    // the other connections to this database file so DateTime columns are read
                    // back the same way.
                    this.conn = new SQLiteConnection(SalesAnywhere.Model.OfflineClass.Pending.dbpath(), true);
                    // The page title holds the pendingNo that identifies the record being posted.
                    var Pendingid = this.Title;
                    // FirstOrDefault yields null when no row matches. The first member access
                    // after it then throws, and the catch at the end reports that exception.
                    SalesAnywhere.Model.OfflineClass.Pending pending = this.conn
                        .Table<SalesAnywhere.Model.OfflineClass.Pending>()
                        .Where(x => x.pendingNo == Pendingid)
                        .FirstOrDefault();
                    // The connection is closed before the awaited web calls below, so none of them
                    // run while it is open.
                    this.conn.Close();
                    // This stays null if PostPaymentAgainOrginalDoc returns false, so a failed
                    // payment re-post takes the same failure path as a failed document post.
                    PostedInvoice postedInvoice = null;
                    // postFlag -1 marks a new record. Any other value means an existing inquiry
                    // document is being posted again.
                    if (pending.postFlag == -1)
                        postedInvoice = await SalesAnywhere.Model.Functional.WS.PendingNewDocPostToWeb(Pendingid);
                    else
                    {
                        if (await this.PostPaymentAgainOrginalDoc(Pendingid))
                        {
                            // PostForEdit decides whether the server edits the existing document
                            // or posts the inquiry document.
                            if (pending.PostForEdit)//Pending Edit
                            {
                                postedInvoice = await SalesAnywhere.Model.Functional.WS.PendingInqDocEditToWeb(Pendingid);
                            }
                            else
                                postedInvoice = await SalesAnywhere.Model.Functional.WS.PendingInqDocPostToWeb(Pendingid);
                        }
                    }
                    // A null result re-reads the row in the else branch, so the shown
                    // PostFailMessage comes from the database and not from the copy loaded before
                    // posting.
                    if (postedInvoice != null)
                    {
                        if (pending.postFlag == -1)
                        {
                            // A non-empty errorMsg is only shown as a notice. The returned values
                            // are still applied and the record is still marked posted.
                            if (postedInvoice.errorMsg != "")
                            {
                                await DisplayAlert(StringResources.prompt_message, postedInvoice.errorMsg, StringResources.prompt_ok);
                            }
                            pending.subTotalBeforeDisc = postedInvoice.subTotalBeforeDisc;
                            pending.tax = postedInvoice.tax;
                            pending.total = postedInvoice.netTotal;
                            pending.subtotal = postedInvoice.subTotal;
                            // This value is overwritten by the stage selection below. It stays
                            // only when no later branch applies.
                            pending.DocNo = postedInvoice.invoiceNo;
                            pending.netTotalAll = postedInvoice.netTotalAll;
                            pending.taxTotalAll = postedInvoice.taxTotalAll;
                            pending.totalAll = postedInvoice.totalAll;

                            pending.docDiscIncludedMisc = postedInvoice.docDiscIncludedMisc;
                            // The returned discount values are explicitly cast into the decimal
                            // fields.
                            pending.docDiscPer = (decimal)postedInvoice.docDiscPer;
                            pending.docDiscAmt = (decimal)postedInvoice.docDiscAmt;
                            pending.disAmtOver = false;

                            pending.onHold = postedInvoice.onHold;
                            // DocNo depends on the stage and hold state. For example, an
                            // invoice-stage document on hold gets orderNo followed by " - " and
                            // the on-hold text. Any stage other than invoice or shipment gets
                            // orderNo.
                            if (pending.currentStage == Model.Functional.Utility.SALE_STAGE_INVOICE)
                            {
                                if (!pending.onHold)
                                    pending.DocNo = postedInvoice.invoiceNo;
                                else
                                    pending.DocNo = postedInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                            }
                            else if (pending.currentStage == Model.Functional.Utility.SALE_STAGE_SHIPMENT)
                            {
                                if (!pending.onHold)
                                    pending.DocNo = postedInvoice.shipNo;
                                else
                                    pending.DocNo = postedInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                            }
                            else
                                pending.DocNo = postedInvoice.orderNo;

                            // After the update is saved, UpdateReturnno runs for edits, for
                            // documents not on hold, and for on-hold documents at the sale order
                            // stage.
                            pending.posted = true;
                            pending.PostFailMessage = string.Empty;
                            this.conn = new SQLiteConnection(SalesAnywhere.Model.OfflineClass.Pending.dbpath(), true);
                            this.conn.Update(pending);
                            this.conn.Close();
                            //New Record Update Orig Return No
                            if (pending.PostForEdit || !pending.onHold || (pending.onHold && pending.currentStage == Model.Functional.Utility.SALE_STAGE_ORDER))
                                await SalesAnywhere.Model.Functional.Localfunction.UpdateReturnno(pending, postedInvoice);
                        }
                        else
                        {
                            // As with new documents, the error text is informational and the
                            // returned figures are still stored.
                            if (postedInvoice.errorMsg != "")
                            {
                                await DisplayAlert(StringResources.prompt_message, postedInvoice.errorMsg, StringResources.prompt_ok);
                            }
                            //Inquiry Return Update
                            pending.tax = postedInvoice.tax;
                            // Totals prefer netTotal, then subTotal, then the local subtotal. With
                            // netTotal 110 and tax 10, total is 110 and subtotal is 100. With
                            // netTotal 0, subTotal 100 and tax 10, total is 110. With both 0, the
                            // existing subtotal is kept and the tax is added to it.
                            if (postedInvoice.netTotal != 0)
                            {
                                pending.total = postedInvoice.netTotal;
                                pending.subtotal = postedInvoice.netTotal - postedInvoice.tax;
                            }
                            else if (postedInvoice.subTotal != 0)
                            {
                                pending.subtotal = postedInvoice.subTotal;
                                pending.total = postedInvoice.subTotal + postedInvoice.tax;
                            }
                            else
                                pending.total = pending.subtotal + postedInvoice.tax;

                            pending.netTotalAll = postedInvoice.netTotalAll;
                            pending.taxTotalAll = postedInvoice.taxTotalAll;
                            pending.totalAll = postedInvoice.totalAll;
                            pending.onHold = postedInvoice.onHold;
                            // An edited document keeps its original order number instead of a
                            // number taken from the server result.
                            if (pending.PostForEdit)
                            {
                                pending.DocNo = pending.originOrderNo;
                            }
                            else if (pending.currentStage == Model.Functional.Utility.INQ_STAGE_INVOICE || pending.currentStage == Utility.INQ_STAGE_SHIP_INVOICE)
                            {
                                // As with sales, an on-hold invoice-stage inquiry shows orderNo
                                // with the on-hold suffix instead of invoiceNo.
                                if (!pending.onHold)
                                    pending.DocNo = postedInvoice.invoiceNo;
                                else
                                    pending.DocNo = postedInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                            }
                            else if (pending.currentStage == Model.Functional.Utility.INQ_STAGE_SHIP)
                            {
                                if (!pending.onHold)
                                    pending.DocNo = postedInvoice.shipNo;
                                else
                                    pending.DocNo = postedInvoice.orderNo + " - " + StringResources.str_IsOnHolded;
                            }
                            else
                                pending.DocNo = postedInvoice.orderNo;

                            // Convert.ToDecimal fills the decimal discount fields from the
                            // returned values.
                            pending.docDiscPer = Convert.ToDecimal(postedInvoice.docDiscPer);
                            pending.docDiscAmt = Convert.ToDecimal(postedInvoice.docDiscAmt);
                            pending.subTotalBeforeDisc = postedInvoice.subTotalBeforeDisc;
                            pending.disAmtOver = false;
                            // For edits, docDiscIncludedMisc keeps its local value and only new
                            // posts take the server's value.
                            if (!pending.PostForEdit)
                            {
                                pending.onHold = postedInvoice.onHold;
                                pending.docDiscIncludedMisc = postedInvoice.docDiscIncludedMisc;
                            }

                            // After the save, UpdateReturnno uses the same on-hold rule as new
                            // documents, but checked against the inquiry order stage.
                            pending.posted = true;
                            pending.PostFailMessage = string.Empty;
                            this.conn = new SQLiteConnection(SalesAnywhere.Model.OfflineClass.Pending.dbpath(), true);
                            this.conn.Update(pending);
                            this.conn.Close();
                            //Inq Order Update
                            if (pending.PostForEdit || !pending.onHold || (pending.onHold && pending.currentStage == Model.Functional.Utility.INQ_STAGE_ORDER))
                                await SalesAnywhere.Model.Functional.Localfunction.UpdateReturnno(pending, postedInvoice);
                        }

                        //Post Payment again if existed
                        if (pending.PostForEdit || !pending.onHold || ((pending.onHold && pending.postFlag == -1 && pending.currentStage == Model.Functional.Utility.SALE_STAGE_ORDER) ||
                            (pending.onHold && pending.postFlag != -1 && pending.currentStage == Model.Functional.Utility.INQ_STAGE_ORDER)))
                            await this.PostPaymentAgainReturnDoc(Pendingid);

                        // Before this message, PostPaymentAgainReturnDoc ran when the document was
                        // posted as an edit, was not on hold, or was on hold at the order stage
                        // (sale order stage for new records, inquiry order stage otherwise). DocNo
                        // in the message is the value chosen above.
                        await DisplayAlert(StringResources.prompt_message, String.Format(StringResources.prompt_successPost_ord, pending.DocNo), StringResources.prompt_ok);
                        this.OnAppearing();

                        // Toolbar items are cleared before refreshPage rebuilds the page for the
                        // same pending number, so buttons from before posting do not remain.
                        this.ToolbarItems.Clear();
                        this.refreshPage(Pendingid);
                    }
                    else
                    {
                        this.conn = new SQLiteConnection(SalesAnywhere.Model.OfflineClass.Pending.dbpath(), true);
                        pending = this.conn
                            .Table<SalesAnywhere.Model.OfflineClass.Pending>()
                            .Where(x => x.pendingNo == Pendingid)
                            .FirstOrDefault();
                        this.conn.Close();
                        // The failure text comes from the freshly read row.
                        await DisplayAlert(StringResources.prompt_error, pending.PostFailMessage, StringResources.prompt_ok);
                        // Re-enabling here is the only path that lets the user retry after a
                        // failed post.
                        this.Btn_post.IsEnabled = true;//Post button enable to post again if fails
                    }
                    #endregion
                }

                catch (Exception ex)
                {
                    // Exceptions from database access, the web calls or a missing row end here and
                    // only their message is shown.
                    await DisplayAlert(StringResources.prompt_error, ex.Message, StringResources.prompt_ok);
                }
            }
        }
    }
}
