/*
 * Sends a sales document that was saved offline to the web service, then writes the outcome back
 * to the local SQLite store. Both methods load a Pending header and its Pending_item lines by
 * pending number. They flatten these, together with each line's Pending_lot and Pending_serial
 * rows, into DataTables laid out by PostConfig column lists and send them through WSInterface; the
 * edit path also sends the lines listed in Pending_item_deleted for removal. A returned DataTable
 * becomes a PostedInvoice, and its line and detail numbers are copied onto the pending items,
 * which the edit path later sends back to identify existing lines. A null result or a non-SOAP
 * exception stores a failure message on the Pending record, and each method switches to a long
 * timeout before posting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Data;
using System.Net.Http;
using MonkeyCache.FileStore;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.OfflineClass;
using SalesAnywhere.Views.OE;
using SQLite;

namespace SalesAnywhere.Model.Functional
{
    public static partial class WS
    {
        #region PostFromOffline

        /// <summary>
        /// Posts a new document: one header row, one item row per pending line, and one lot or
        /// serial row per allocation. The method returns the PostedInvoice built from the first
        /// result row, or null when the service returns no table.
        /// </summary>
        public static async Task<PostedInvoice> PendingNewDocPostToWeb(string pendingNo)
        {
            //Long timeout
            WS.SetLongTimeOut();

            Pending pending = Pending.Get(Pending.dbpath(), pendingNo);
            // Every connection in this method is opened for one query or update and closed right
            // after, so nothing is held open across the await on the web call.
            SQLiteConnection conn = new SQLiteConnection(Pending_item.dbpath());
            List<Pending_item> pending_Items = conn.Table<Pending_item>().Where(x => x.pendingid.Equals(pendingNo)).ToList();
            conn.Close();
            PostedInvoice resultInvoice = null;
            //Prepare Items Columns
            DataTable soItem = DataTableHelper.CreateTable("PresalesList", PostConfig.oeSalesCols, PostConfig.oeSalesTypes);
            //Prepare Lots Columns
            DataTable soLots = DataTableHelper.CreateTable("datLotItem", PostConfig.oeLotCols, PostConfig.oeLotTypes);
            //Prepare serials Columns
            DataTable soSerials = DataTableHelper.CreateTable("datSerialItem", PostConfig.oeSerialCols, PostConfig.oeSerialTypes);
            //Prepare Headers Columns
            DataTable soHeaders = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols,
                PostConfig.oeHeadersTypes);

            //Prepare Header Data
            List<string> newHeaderRow = new List<string>();
            // AddRowToTable gets the column list and this value list side by side, so each value's
            // position must match its column in PostConfig.oeHeadersCols; adding or moving a field
            // means changing both.
            newHeaderRow.Add(pending.customerNo);
            newHeaderRow.Add(pending.priceList);
            newHeaderRow.Add(pending.shipmentName);
            newHeaderRow.Add(pending.address1);
            newHeaderRow.Add(pending.address2);
            newHeaderRow.Add(pending.address3);
            newHeaderRow.Add(pending.address4);
            newHeaderRow.Add(pending.city);
            newHeaderRow.Add(pending.state);
            newHeaderRow.Add(pending.postalCode);
            newHeaderRow.Add(pending.country);
            newHeaderRow.Add(pending.comment);
            newHeaderRow.Add(pending.ExpShipDate);
            newHeaderRow.Add(pending.Reference);
            newHeaderRow.Add(pending.poNumber);
            newHeaderRow.Add(pending.shipVia);
            // Boolean header flags travel as the text "1" or "0".
            newHeaderRow.Add(pending.disAmtOver ? "1" : "0");
            newHeaderRow.Add(pending.docDiscIncludedMisc ? "1" : "0");
            newHeaderRow.Add(pending.docDiscPer.ToString().Trim());
            newHeaderRow.Add(pending.docDiscAmt.ToString().Trim());
            newHeaderRow.Add(pending.docShipDate);
            newHeaderRow.Add(pending.shipLocation);
            newHeaderRow.Add(pending.docLocation);
            // A fixed "0" fills this header column in both post methods.
            newHeaderRow.Add("0");
            newHeaderRow.Add(pending.shipContact);
            newHeaderRow.Add(pending.shipment_phone);
            newHeaderRow.Add(pending.shipment_fax);
            newHeaderRow.Add(pending.shipment_email);
            newHeaderRow.Add(pending.shipment_contactphone);
            newHeaderRow.Add(pending.shipment_contactfax);
            newHeaderRow.Add(pending.shipment_contactemail);
            newHeaderRow.Add(pending.IsAddDocSalesPerInfo ? "1" : "0");
            newHeaderRow.Add(pending.salesPersonCode1);
            newHeaderRow.Add(pending.salesPersonCode2);
            newHeaderRow.Add(pending.salesPersonCode3);
            newHeaderRow.Add(pending.salesPersonCode4);
            newHeaderRow.Add(pending.salesPersonCode5);
            newHeaderRow.Add(pending.salesPersonPCT1.ToString());
            newHeaderRow.Add(pending.salesPersonPCT2.ToString());
            newHeaderRow.Add(pending.salesPersonPCT3.ToString());
            newHeaderRow.Add(pending.salesPersonPCT4.ToString());
            newHeaderRow.Add(pending.salesPersonPCT5.ToString());
            soHeaders = DataTableHelper.AddRowToTable(soHeaders, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes,
                newHeaderRow);

            //Prepare Item Data
            foreach (Pending_item item in pending_Items)
            {
                // i is the line's position in pending_Items, which is also the row it gets in
                // soItem because item rows are appended in loop order; lot and serial rows carry
                // it to point at their item row.
                int i = pending_Items.IndexOf(item);
                List<string> itemRow = new List<string>();
                itemRow.Add(item.itemNo);
                itemRow.Add(item.description);
                itemRow.Add(item.location);
                itemRow.Add(item.uom);
                itemRow.Add(item.puom);
                itemRow.Add(item.quantity.ToString());
                itemRow.Add(item.discount);
                itemRow.Add(item.discountAmt);
                itemRow.Add(item.discount);
                itemRow.Add(item.unitPrice.ToString());
                itemRow.Add(item.amount.ToString());
                // Lot and serial presence are sent as "1"/"0" text, matching the header flags.
                if (item.hasLot)
                {
                    itemRow.Add("1");
                }
                else
                {
                    itemRow.Add("0");
                }

                if (item.hasSerial)
                {
                    itemRow.Add("1");
                }
                else
                {
                    itemRow.Add("0");
                }

                itemRow.Add(item.convertFactor.ToString());
                // This column takes "true"/"false" text, unlike the "1"/"0" flags around it.
                if (item.Override)
                {
                    itemRow.Add("true");
                }
                else
                {
                    itemRow.Add("false");
                }

                itemRow.Add(item.ori_u_px.ToString());
                itemRow.Add(item.comment);
                itemRow.Add(item.LinePriceList);
                itemRow.Add(item.KittingNo);
                itemRow.Add(item.itemType);
                // The line ship date is formatted with WS.SageDateFormat rather than sent as a raw
                // DateTime.
                itemRow.Add(item.lineExpectedShipDate.ToString(SageDateFormat));
                itemRow.Add(item.lineShipVia);
                itemRow.Add(item.quantityCommit.ToString());
                itemRow.Add(item.lineDisAmtOver ? "1" : "0");
                
                //Prepare Lots

                // Get lots for item 
                conn = new SQLiteConnection(Pending_lot.dbpath());
                // Lots are filtered by both the item's id and the pending number, so allocations
                // of another pending document with the same item line id are not picked up.
                var currentItemLots = conn.Table<Pending_lot>()
                    .Where(x => x.itemlineid == item.id && x.pendingid == pendingNo).ToList();
                conn.Close();
                // colcounter numbers the allocations of one item from 1; it is reset before
                // serials so both lists start again at 1 for each item.
                int colcounter = 0;

                // For each lot, add to data table.
                foreach (Pending_lot lot in currentItemLots)
                {
                    List<string> lotRow = new List<string>();
                    lotRow.Add(lot.lot);
                    // Lot quantities are stored in a different unit from the line and are divided
                    // by the line's convertFactor, rounded to four places: 24 with a factor of 12
                    // gives 2, and 10 with a factor of 3 gives 3.3333.
                    double convertedQty = Math.Round(lot.quantity / item.convertFactor, 4);
                    lotRow.Add(convertedQty.ToString());
                    lotRow.Add((colcounter + 1).ToString());
                    lotRow.Add(item.uom);
                    lotRow.Add(item.itemNo);
                    lotRow.Add(item.location);
                    lotRow.Add(item.detailNo);
                    // The lot row carries the owning line's detailNo and its row index i, so the
                    // service can match it either way.
                    lotRow.Add(i.ToString());
                    colcounter += 1;
                    soLots = DataTableHelper.AddRowToTable(soLots, PostConfig.oeLotCols, PostConfig.oeLotTypes, lotRow);
                }

                //Prepare Serials
                // Get serials for item 
                conn = new SQLiteConnection(Pending_serial.dbpath());
                var currentItemSerials = conn.Table<Pending_serial>()
                    .Where(x => x.itemlineid == item.id && x.pendingid == pendingNo).ToList();
                conn.Close();
                // Serials restart at sequence 1 for this item, independently of how many lots it
                // had.
                colcounter = 0;

                // For each serial, add to data table.
                foreach (Pending_serial serial in currentItemSerials)
                {
                    List<string> serialRow = new List<string>();
                    serialRow.Add(serial.serial);
                    serialRow.Add((colcounter + 1).ToString());
                    serialRow.Add(item.uom);
                    serialRow.Add(item.itemNo);
                    serialRow.Add(item.location);
                    serialRow.Add(item.detailNo);
                    serialRow.Add(i.ToString());
                    colcounter += 1;
                    soSerials = DataTableHelper.AddRowToTable(soSerials, PostConfig.oeSerialCols,
                        PostConfig.oeSerialTypes, serialRow);
                }

                // The item row is appended only after its lots and serials, but soItem still gets
                // rows in the same order as pending_Items.
                soItem = DataTableHelper.AddRowToTable(soItem, PostConfig.oeSalesCols, PostConfig.oeSalesTypes, itemRow);
            }

            //End of Prepare Data tables

            try
            {
                DataTable result = new DataTable();
                // Sends the four tables with the pending record's stage and signature string; the
                // stage decides which document number column is read back below.
                result = await WSInterface.MSPostOEInvoiceWithHeaders(soHeaders, soItem, soLots,
                    soSerials, WS.currentCompanyName,
                    pending.currentStage, WS.currentUser, pending.SignString, WS.currentDBID);


                // A non-null table is taken to be a successful post; a null one is recorded as a
                // failure in the else branch.
                if (result != null)
                {
                    resultInvoice = new PostedInvoice();
                    // Document-level values are read from the first row only; an empty table
                    // throws here and is handled by the general catch below.
                    DataRow currentRow = result.Rows[0];
                    // The stage picks the number column: invoices read InvNo, orders and
                    // quotations read orderno, shipments read shipno. Any other stage leaves
                    // invoiceNo and docNo unset.
                    if (pending.currentStage == Utility.SALE_STAGE_INVOICE)
                    {
                        resultInvoice.invoiceNo = currentRow["InvNo"].ToString();
                        resultInvoice.docNo = currentRow["InvNo"].ToString();
                    }
                    else if (pending.currentStage == Utility.SALE_STAGE_ORDER ||
                             pending.currentStage == Utility.SALE_STAGE_QUOTATION)
                    {
                        resultInvoice.invoiceNo = currentRow["orderno"].ToString();
                        resultInvoice.orderNo = currentRow["orderno"].ToString();
                        resultInvoice.docNo = currentRow["orderno"].ToString();
                    }
                    else if (pending.currentStage == Utility.SALE_STAGE_SHIPMENT)
                    {
                        resultInvoice.invoiceNo = currentRow["shipno"].ToString();
                        resultInvoice.docNo = currentRow["shipno"].ToString();
                    }

                    // Post Invoice,Order.Ship
                    double temp1 = 0;
                    // double.TryParse sets its out value to 0 when parsing fails, so a missing or
                    // non-numeric Tax or Total gives 0 rather than an exception.
                    double.TryParse(currentRow["Tax"].ToString(), out temp1);
                    resultInvoice.tax = temp1;
                    resultInvoice.taxTotalAll = temp1;
                    temp1 = 0;
                    double.TryParse(currentRow["Total"].ToString(), out temp1);
                    resultInvoice.netTotal = temp1;
                    resultInvoice.totalAll = temp1;

                    // Subtotal is derived, not read: a Total of 113 with Tax of 13 gives subTotal
                    // 100, and netTotalAll the same 100.
                    resultInvoice.subTotal = resultInvoice.netTotal - resultInvoice.tax;

                    resultInvoice.netTotalAll = resultInvoice.totalAll - resultInvoice.taxTotalAll;
                    resultInvoice.errorMsg = currentRow["ErrorMsg"].ToString();
                    // orderNo and shipNo are overwritten here for every stage, including the order
                    // stage set above.
                    resultInvoice.orderNo = currentRow["orderno"].ToString();
                    resultInvoice.shipNo = currentRow["shipno"].ToString();
                    // Convert.ToBoolean throws on a DBNull or unparsable value, so these three
                    // columns must be filled; a failure lands in the general catch and is stored
                    // as the post failure message.
                    resultInvoice.onHold = Convert.ToBoolean(currentRow["onhold"]);
                    resultInvoice.disAmtOver = Convert.ToBoolean(currentRow["DISAMTOVER"]);
                    resultInvoice.docDiscIncludedMisc = Convert.ToBoolean(currentRow["IDISONMISC"]);
                    double.TryParse(currentRow["INVDISCPER"].ToString(), out temp1);
                    resultInvoice.docDiscPer = temp1;
                    double.TryParse(currentRow["INVDISCAMT"].ToString(), out temp1);
                    resultInvoice.docDiscAmt = temp1;
                    double.TryParse(currentRow["INVSUBTOT"].ToString(), out temp1);
                    resultInvoice.subTotalBeforeDisc = temp1;

                    // Maps each returned detailNo to its lineNo across all rows; a repeated
                    // detailNo makes Dictionary.Add throw, which also ends in the general catch.
                    Dictionary<string, int> returnOrduniq = new Dictionary<string, int>();
                    foreach (DataRow row in result.Rows)
                    {
                        returnOrduniq.Add(row["detailNo"]
                            .ToString(), Convert.ToInt32(row["lineNo"]));
                    }

                    // Line numbers are written back only when the service returned exactly one
                    // distinct detailNo per posted line; otherwise nothing is updated and a
                    // message is appended.
                    if (pending_Items.Count == returnOrduniq.Count)
                    {
                        int counter = 0;
                        foreach (var item in returnOrduniq)
                        {
                            // The n-th dictionary entry is paired with the n-th pending item, so
                            // this depends on the service returning lines in the order they were
                            // posted. ordUniq receives the document number, and these three fields
                            // are what the edit path sends to name existing lines.
                            pending_Items[counter].ordUniq = resultInvoice.docNo;
                            pending_Items[counter].lineNo = item.Value.ToString();
                            pending_Items[counter].detailNo = item.Key;
                            conn = new SQLiteConnection(Pending_item.dbpath());
                            conn.Update(pending_Items[counter]);
                            conn.Close();
                            counter += 1;
                        }
                    }
                    else
                    {
                        // The post itself has already succeeded here, so this is reported through
                        // errorMsg rather than thrown.
                        resultInvoice.errorMsg +=
                            "Return line not same as post line, Can't update lineno and detailno for further posting.";
                    }
                }
                else
                {
                    // With no result table, the failure text comes from PendingDetails.errMsg, is
                    // saved on the pending record, and the method returns null.
                    pending.PostFailMessage = PendingDetails.errMsg;
                    conn = new SQLiteConnection(Pending.dbpath());
                    conn.Update(pending);
                    conn.Close();
                }
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // SOAP faults are rethrown without saving a failure message on the pending record,
                // unlike the general catch below.
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other exception, including those from reading the result, is saved as the
                // pending record's PostFailMessage before being rethrown.
                pending.PostFailMessage = ex.Message;
                conn = new SQLiteConnection(Pending.dbpath());
                conn.Update(pending);
                conn.Close();
                throw ex;
            }

            //Set back to short timeout
            WS.SetShortTimeOut();

            // Null when the service returned no table; otherwise it carries the document numbers,
            // totals and any line-mismatch message.
            return resultInvoice;
        }

        /// <summary>
        /// Posts changes to an already-posted order named by pending.originOrderNo. It sends the
        /// current lines, their lots and serials, and the lines removed since the last post, then
        /// returns the updated totals as a PostedInvoice.
        /// </summary>
        public static async Task<PostedInvoice> PendingInqDocEditToWeb(string pendingNo)
        {
            //Long timeout
            WS.SetLongTimeOut();

            Pending pending = Pending.Get(Pending.dbpath(), pendingNo);
            SQLiteConnection conn = new SQLiteConnection(Pending_item.dbpath());
            List<Pending_item> pending_Items = conn.Table<Pending_item>().Where(x => x.pendingid.Equals(pendingNo)).ToList();
            conn.Close();
            // Lines deleted locally are kept in a separate table per pending number and are sent
            // so the service can remove them from the existing order.
            conn = new SQLiteConnection(Pending_item_deleted.dbpath());
            List<Pending_item_deleted> removed_Items = conn.Table<Pending_item_deleted>().Where(x => x.pendingid.Equals(pendingNo)).ToList();
            conn.Close();
            PostedInvoice resultInvoice = null;
            //Prepare Items Columns
            DataTable itemInfo = DataTableHelper.CreateTable("ItemInfo", PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes);
            //Prepare Lots Columns
            DataTable soLots = DataTableHelper.CreateTable("datLotItem", PostConfig.oeLotCols, PostConfig.oeLotTypes);
            //Prepare serials Columns
            DataTable soSerials = DataTableHelper.CreateTable("datSerialItem", PostConfig.oeSerialCols, PostConfig.oeSerialTypes);
            //Prepare removed Items Columns
            DataTable removeDT = DataTableHelper.CreateTable("ToBeDeleted", PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes);
            //Prepare Headers Columns
            DataTable soHeaders = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);

            //Prepare Header Data
            List<string> newHeaderRow = new List<string>();
            // Header values follow the same positional order as PostConfig.oeHeadersCols, as in
            // the new-document post.
            newHeaderRow.Add(pending.customerNo);
            newHeaderRow.Add(pending.priceList);
            newHeaderRow.Add(pending.shipmentName);
            newHeaderRow.Add(pending.address1);
            newHeaderRow.Add(pending.address2);
            newHeaderRow.Add(pending.address3);
            newHeaderRow.Add(pending.address4);
            newHeaderRow.Add(pending.city);
            newHeaderRow.Add(pending.state);
            newHeaderRow.Add(pending.postalCode);
            newHeaderRow.Add(pending.country);
            newHeaderRow.Add(pending.comment);
            newHeaderRow.Add(pending.ExpShipDate);
            newHeaderRow.Add(pending.Reference);
            newHeaderRow.Add(pending.poNumber);
            newHeaderRow.Add(pending.shipVia);
            newHeaderRow.Add(pending.disAmtOver ? "1" : "0");
            newHeaderRow.Add(pending.docDiscIncludedMisc ? "1" : "0");
            newHeaderRow.Add(pending.docDiscPer.ToString());
            newHeaderRow.Add(pending.docDiscAmt.ToString());
            newHeaderRow.Add(pending.docShipDate);
            newHeaderRow.Add(pending.shipLocation);
            newHeaderRow.Add(pending.docLocation);
            newHeaderRow.Add("0");
            newHeaderRow.Add(pending.shipContact);
            newHeaderRow.Add(pending.shipment_phone);
            newHeaderRow.Add(pending.shipment_fax);
            newHeaderRow.Add(pending.shipment_email);
            newHeaderRow.Add(pending.shipment_contactphone);
            newHeaderRow.Add(pending.shipment_contactfax);
            newHeaderRow.Add(pending.shipment_contactemail);
            newHeaderRow.Add(pending.IsAddDocSalesPerInfo ? "1" : "0");
            newHeaderRow.Add(pending.salesPersonCode1);
            newHeaderRow.Add(pending.salesPersonCode2);
            newHeaderRow.Add(pending.salesPersonCode3);
            newHeaderRow.Add(pending.salesPersonCode4);
            newHeaderRow.Add(pending.salesPersonCode5);
            newHeaderRow.Add(pending.salesPersonPCT1.ToString());
            newHeaderRow.Add(pending.salesPersonPCT2.ToString());
            newHeaderRow.Add(pending.salesPersonPCT3.ToString());
            newHeaderRow.Add(pending.salesPersonPCT4.ToString());
            newHeaderRow.Add(pending.salesPersonPCT5.ToString());
            soHeaders = DataTableHelper.AddRowToTable(soHeaders, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes, newHeaderRow);

            //Prepare Item Data
            foreach (Pending_item item in pending_Items)
            {
                // As in the new post, i is the line's row index in itemInfo and links lot and
                // serial rows to it.
                int i = pending_Items.IndexOf(item);

                // This row order must follow PostConfig.docInq_itemCols; it is not the same order
                // as the new-document item row.
                List<string> itemRow = new List<string>();
                itemRow.Add(item.itemNo);
                itemRow.Add(item.description);
                itemRow.Add(item.location);
                itemRow.Add(item.uom);
                itemRow.Add(item.puom);
                itemRow.Add(item.quantity.ToString());
                itemRow.Add(item.discountAmt);
                itemRow.Add(item.unitPrice.ToString());
                itemRow.Add(item.amount.ToString());
                itemRow.Add(item.hasLot ? "1" : "0");
                itemRow.Add(item.hasSerial ? "1" : "0");
                itemRow.Add(item.convertFactor.ToString());
                // lineNo, detailNo and ordUniq come from an earlier write-back and let the service
                // tell existing lines from new ones; a line never posted carries whatever values
                // it was created with.
                itemRow.Add(item.lineNo);
                itemRow.Add(item.detailNo);
                itemRow.Add(item.ordUniq);
                itemRow.Add(item.discount);
                itemRow.Add(item.comment);
                itemRow.Add(item.itemType);
                itemRow.Add(item.lineExpectedShipDate.ToString(SageDateFormat));
                itemRow.Add(item.lineShipVia);
                itemRow.Add(item.quantityCommit.ToString());
                itemRow.Add(item.LinePriceList);
                itemRow.Add(item.lineDisAmtOver ? "1" : "0");
                itemRow.Add(item.KittingNo);
                
                //Prepare Lots

                // Get lots for item 
                conn = new SQLiteConnection(Pending_lot.dbpath());
                // Lots are gathered the same way as for a new document, filtered by item id and
                // pending number.
                var currentItemLots = conn.Table<Pending_lot>().Where(x => x.itemlineid == item.id && x.pendingid == pendingNo).ToList();
                conn.Close();
                int colcounter = 0;

                // For each lot, add to data table.
                foreach (Pending_lot lot in currentItemLots)
                {
                    List<string> lotRow = new List<string>();
                    lotRow.Add(lot.lot);
                    // The same unit conversion as the new post: lot quantity divided by
                    // convertFactor, rounded to four places.
                    double convertedQty = Math.Round(lot.quantity / item.convertFactor, 4);
                    lotRow.Add(convertedQty.ToString());
                    lotRow.Add((colcounter + 1).ToString());
                    lotRow.Add(item.uom);
                    lotRow.Add(item.itemNo);
                    lotRow.Add(item.location);
                    lotRow.Add(item.detailNo);
                    lotRow.Add(i.ToString());
                    colcounter += 1;
                    soLots = DataTableHelper.AddRowToTable(soLots, PostConfig.oeLotCols, PostConfig.oeLotTypes, lotRow);
                }

                //Prepare Serials
                // Get serials for item 
                conn = new SQLiteConnection(Pending_serial.dbpath());
                var currentItemSerials = conn.Table<Pending_serial>().Where(x => x.itemlineid == item.id && x.pendingid == pendingNo).ToList();
                conn.Close();
                // Serial sequence numbers restart at 1 for each item.
                colcounter = 0;

                // For each serial, add to data table.
                foreach (Pending_serial serial in currentItemSerials)
                {
                    List<string> serialRow = new List<string>();
                    serialRow.Add(serial.serial);
                    serialRow.Add((colcounter + 1).ToString());
                    serialRow.Add(item.uom);
                    serialRow.Add(item.itemNo);
                    serialRow.Add(item.location);
                    serialRow.Add(item.detailNo);
                    serialRow.Add(i.ToString());
                    colcounter += 1;
                    soSerials = DataTableHelper.AddRowToTable(soSerials, PostConfig.oeSerialCols, PostConfig.oeSerialTypes, serialRow);
                }

                // The item row goes into itemInfo after its lots and serials are collected,
                // keeping itemInfo rows in pending_Items order.
                DataTableHelper.AddRowToTable(itemInfo, PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes, itemRow);
            }

            // Each removed line is identified only by its lineNo, detailNo and ordUniq.
            foreach (Pending_item_deleted removed in removed_Items)
            {
                List<string> removedRow = new List<string>();
                removedRow.Add(removed.lineNo);
                removedRow.Add(removed.detailNo);
                removedRow.Add(removed.ordUniq);
                DataTableHelper.AddRowToTable(removeDT, PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes, removedRow);
            }

            //End of Prepare Data tables
            try
            {
                DataTable result = new DataTable();
                // Lots and serials are sent only when at least one exists and either
                // customizations contains "CREATIVE" or CompareWebServiceVer returns zero or more
                // for the current version against WS.Ver6900; otherwise the call below omits them
                // entirely.
                if ((soSerials.Rows.Count > 0 || soLots.Rows.Count > 0) &&
                    (WS.customizations.Contains("CREATIVE") ||
                     Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0))
                {
                    result = await WSInterface.EditOrderForNewLineHavePositionWithLotSerial(pending.originOrderNo,
                        soHeaders, itemInfo, removeDT, soLots, soSerials,
                        WS.currentCompanyName,
                        WS.currentUser, WS.currentDBID);
                }
                else
                {
                    // This variant sends header, items and removals only, so any lot or serial
                    // rows built above are not sent.
                    result = await WSInterface.EditOrderForNewLineHavePosition(pending.originOrderNo,
                        soHeaders, itemInfo, removeDT, WS.currentCompanyName,
                        WS.currentUser, WS.currentDBID);
                }

                if (result != null)
                {
                    resultInvoice = new PostedInvoice();
                    DataRow currentRow = result.Rows[0];
                    // The document number is not read from the result; both orderNo and docNo keep
                    // the original order number.
                    resultInvoice.orderNo = pending.originOrderNo;
                    resultInvoice.errorMsg = currentRow["ErrorMsg"].ToString();
                    // Post Invoice,Order.Ship
                    double parser = 0;
                    // Unlike the new post, subtotal, net, tax and the document-wide totals are
                    // each read from their own column instead of being derived; failed parses give
                    // 0.
                    double.TryParse(currentRow["INVNETNOTX"].ToString(), out parser);
                    resultInvoice.subTotal = parser;
                    double.TryParse(currentRow["INVNETWTX"].ToString(), out parser);
                    resultInvoice.netTotal = parser; 
                    double.TryParse(currentRow["TaxTotal"].ToString(), out parser);
                    resultInvoice.tax = parser;
                    resultInvoice.docNo = pending.originOrderNo;
                    double.TryParse(currentRow["NETNOTXTotal"].ToString(), out parser);
                    resultInvoice.netTotalAll = parser;
                    double.TryParse(currentRow["ETAXTOTTotal"].ToString(), out parser);
                    resultInvoice.taxTotalAll = parser;
                    double.TryParse(currentRow["NETWTXTotal"].ToString(), out parser);
                    resultInvoice.totalAll = parser;
                    double.TryParse(currentRow["INVDISCPER"].ToString(), out parser);
                    resultInvoice.docDiscPer = parser;
                    double.TryParse(currentRow["INVDISCAMT"].ToString(), out parser);
                    resultInvoice.docDiscAmt = parser;
                    double.TryParse(currentRow["INVSUBTOT"].ToString(), out parser);
                    resultInvoice.subTotalBeforeDisc = parser;
                    // onHold must hold a value Convert.ToBoolean accepts, otherwise the general
                    // catch records the error.
                    resultInvoice.onHold = Convert.ToBoolean(currentRow["onHold"]);
                    // WarnMessage is optional in the result, so its column is checked before
                    // reading.
                    if (result.Columns.Contains("WarnMessage"))
                    {
                        resultInvoice.WarnMessage = currentRow["WarnMessage"].ToString();
                    }

                    string docOrdUniq = result.Rows[0]["DocOrduniq"].ToString();

                    Dictionary<string, int> returnOrduniq = new Dictionary<string, int>();

                    // Builds the detailNo-to-lineNo map from every returned row; a duplicate
                    // detailNo throws.
                    foreach (DataRow row in result.Rows)
                    {
                        returnOrduniq.Add(row["detailNo"]
                            .ToString(), Convert.ToInt32(row["lineNo"]));
                    }

                    // Write-back happens only when the returned line count equals the number of
                    // current lines, not counting removed ones.
                    if (pending_Items.Count == returnOrduniq.Count)
                    {
                        int counter = 0;
                        foreach (var item in returnOrduniq)
                        {
                            // Pairs entries with pending_Items by position, setting ordUniq to the
                            // original order number so the next edit sends the same identifiers.
                            pending_Items[counter].ordUniq = resultInvoice.docNo;
                            pending_Items[counter].lineNo = item.Value.ToString();
                            pending_Items[counter].detailNo = item.Key;
                            conn = new SQLiteConnection(Pending_item.dbpath());
                            conn.Update(pending_Items[counter]);
                            conn.Close();
                            counter += 1;
                        }
                    }
                    else
                    {
                        // The edit has already been applied on the service, so a count mismatch is
                        // reported in errorMsg instead of thrown.
                        resultInvoice.errorMsg +=
                            "Return line not same as post line, Can't update lineno and detailno for further posting.";
                    }
                }
                else
                {
                    // A null result stores PendingDetails.errMsg on the pending record and the
                    // method returns null.
                    pending.PostFailMessage = PendingDetails.errMsg;
                    conn = new SQLiteConnection(Pending.dbpath());
                    conn.Update(pending);
                    conn.Close();
                }
            }

            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // SOAP faults propagate without a saved failure message.
                throw ex;
            }
            catch (Exception ex)
            {
                // Other exceptions are saved as PostFailMessage on the pending record and then
                // rethrown.
                pending.PostFailMessage = ex.Message;
                conn = new SQLiteConnection(Pending.dbpath());
                conn.Update(pending);
                conn.Close();
                throw ex;
            }

            //Set back to short timeout
            WS.SetShortTimeOut();

            // Null when the service returned no table; otherwise the totals and flags read from
            // the first result row.
            return resultInvoice;
        }

        #endregion
    }
}
