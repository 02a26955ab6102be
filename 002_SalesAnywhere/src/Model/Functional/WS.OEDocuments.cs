/*
 * Turns an order-entry document into DataTables, sends them to web service calls through
 * WSInterface, and maps the returned DataTable onto result objects and shared state. The two
 * posting methods and the order-edit method build the same four tables: item lines, lots, serial
 * numbers and removed lines. Each then awaits one service call and reads totals and flags from the
 * first result row. Finally it writes the server's line and detail numbers back into
 * Utility.saleItemCollection by position. The posting methods return a PostedInvoice, while the
 * edit method returns a dictionary of totals and writes its flags into Sale.invoice and Sale. The
 * remaining methods void an invoice, read sales totals split by payment type, and submit
 * prepayments, and every exception they meet reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xamarin.Forms;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using SalesAnywhere.Model.Functional;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.ObjectModel;
using System.Web.Services.Protocols;

namespace SalesAnywhere.Model.Functional
{
    public static partial class WS
    {
        /// <summary>
        /// Posts the edited document and returns what the server reports: document numbers, totals,
        /// discount flags and messages. It returns null when the service hands back no table.
        /// Problems found while matching returned lines to Utility.saleItemCollection are appended
        /// to errorMsg instead of thrown, so callers must check errorMsg as well as the return
        /// value.
        /// </summary>
        public static async Task<Model.Class.PostedInvoice> MSOEInvInqPostShipOrInv(string shipNo, string orderNo, string cmpName, int postFlag, string user, DataTable headerTable, ObservableCollection<Model.Class.SaleItem> items, ObservableCollection<Model.Class.SaleItem> deletedItemList)
        {

            // Raises the service timeout for this call; the matching SetShortTimeOut runs only
            // when the method reaches its final return.
            SetLongTimeOut();

            Model.Class.PostedInvoice postInvoice = null;

            try
            {

                // Lots and serial numbers go in their own tables, and ToBeDeleted carries lines
                // removed from the document; all three are sent to the service even when they hold
                // no rows.
                DataTable dat_Lot = DataTableHelper.CreateTable("datItem", PostConfig.oeLotCols, PostConfig.oeLotTypes);
                DataTable dat_Sn = DataTableHelper.CreateTable("datSerialItem", PostConfig.oeSerialCols, PostConfig.oeSerialTypes);
                DataTable dat_reItem = DataTableHelper.CreateTable("ToBeDeleted", PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes);


                DataTable itemTable = null;
                // Each sale line becomes one ItemInfo row. Values are added as strings in the
                // order of PostConfig.docInq_itemCols, so adding or moving a field means changing
                // that column list and its type list in step.
                itemTable = DataTableHelper.CreateTable("ItemInfo", PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes);
                foreach (Model.Class.SaleItem sale in items)
                {

                    List<string> itemInfo = new List<string>();
                    itemInfo.Add(sale.itemNo);
                    itemInfo.Add(sale.description);
                    itemInfo.Add(sale.location);
                    itemInfo.Add(sale.uom);
                    itemInfo.Add(sale.puom);
                    itemInfo.Add(sale.quantity.ToString());
                    itemInfo.Add(sale.discountAmt);
                    itemInfo.Add(sale.unitPrice.ToString());
                    itemInfo.Add(sale.amount.ToString());
                    // Boolean fields travel as the text "1" or "0".
                    itemInfo.Add(sale.hasLot ? "1" : "0");
                    itemInfo.Add(sale.hasSerial ? "1" : "0");
                    itemInfo.Add(sale.convertFactor.ToString());
                    itemInfo.Add(sale.lineNo);
                    itemInfo.Add(sale.detailNo);
                    itemInfo.Add(sale.ordUniq);
                    itemInfo.Add(sale.discount);
                    itemInfo.Add(sale.comment);
                    itemInfo.Add(sale.itemType);
                    // The expected ship date is formatted with the class's SageDateFormat string,
                    // the same one the other methods here use for this column.
                    itemInfo.Add(sale.lineExpectedShipDate.ToString(SageDateFormat));
                    itemInfo.Add(sale.lineShipVia);
                    itemInfo.Add(sale.quantityCommit.ToString());
                    itemInfo.Add(sale.LinePriceList);
                    itemInfo.Add(sale.lineDisAmtOver ? "1" : "0");
                    itemInfo.Add(sale.KittingNo);
                    itemTable = DataTableHelper.AddRowToTable(itemTable, PostConfig.docInq_itemCols,PostConfig.docInq_itemTypes, itemInfo);

         
                }
                // A second pass over items writes the lot and serial rows. itemPosition is the
                // item's zero-based index in items, which is also the order its ItemInfo row was
                // added, so each lot or serial row points back to its line.
                foreach (Model.Class.SaleItem sitem in items)
                {
                    int itemPosition = items.IndexOf(sitem);
                    if (sitem.lotNo != null && sitem.lotNo.Count > 0)
                    {
                        // z numbers the lots of one item starting at 1 and restarts at each item.
                        int z = 0;
                        foreach (Model.Class.LotItem lo in sitem.lotNo)
                        {
                            List<string> lotitem = new List<string>();
                            lotitem.Add(lo.lot);
                            // Each lot quantity is divided by the line's convertFactor and rounded
                            // to 4 decimals before it is sent beside the line's uom: 10 with
                            // factor 3 gives 3.3333, 24 with factor 12 gives 2. A factor of 0
                            // gives Infinity, or NaN for a zero quantity, which is then sent as
                            // text.
                            double roundQty = Math.Round(lo.quantity / sitem.convertFactor, 4);
                            lotitem.Add(roundQty.ToString());
                            lotitem.Add((z + 1).ToString());
                            lotitem.Add(sitem.uom);
                            lotitem.Add(sitem.itemNo);
                            lotitem.Add(sitem.location);
                            lotitem.Add(sitem.detailNo);
                            lotitem.Add(itemPosition.ToString());
                            z++;
                            dat_Lot = DataTableHelper.AddRowToTable(dat_Lot, PostConfig.oeLotCols, PostConfig.oeLotTypes, lotitem);
                        }
                    }

                    // Each serial number becomes one row, numbered from 1 per item like the lots,
                    // with no quantity column.
                    if (sitem.serialNo != null && sitem.serialNo.Count > 0)
                    {
                        int z = 0;
                        foreach (string s in sitem.serialNo)
                        {
                            List<string> snitem = new List<string>();
                            snitem.Add(s);
                            snitem.Add((z + 1).ToString());
                            snitem.Add(sitem.uom);
                            snitem.Add(sitem.itemNo);
                            snitem.Add(sitem.location);
                            snitem.Add(sitem.detailNo);
                            snitem.Add(itemPosition.ToString());
                            z++;
                            dat_Sn = DataTableHelper.AddRowToTable(dat_Sn, PostConfig.oeSerialCols, PostConfig.oeSerialTypes, snitem);
                        }
                    }
                }


                // Removed lines are identified only by lineNo, detailNo and ordUniq; no other
                // field of the SaleItem is sent.
                foreach (Model.Class.SaleItem item in deletedItemList)
                {
                    List<string> removeItem = new List<string>();
                    removeItem.Add(item.lineNo);
                    removeItem.Add(item.detailNo);
                    removeItem.Add(item.ordUniq);
                    DataTableHelper.AddRowToTable(dat_reItem, PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes, removeItem);
                }

                DataTable resultTable = null;
          
                    // One call carries the header, all four tables and currentDBID; awaiting it is
                    // the only asynchronous step in the method.
                    Task<DataTable> wsTask = WSInterface.MSOEInvInqPostShipOrInvPartial(shipNo, orderNo, cmpName, postFlag, user, headerTable, itemTable, dat_Lot, dat_Sn, dat_reItem, currentDBID);
                    resultTable = await wsTask;
         

                // A null table ends the method with null before PostedInvoice is created or any
                // shared line is touched.
                if (resultTable == null)
                {
                    return null;
                }
                DataTableHelper.GetAllColumnNames(resultTable);
                postInvoice = new Model.Class.PostedInvoice();
                // Document-level values come from the first row only; a table with no rows makes
                // Rows[0] throw, and that exception propagates to the caller.
                DataRow row = resultTable.Rows[0];
                // postFlag is mapped to a sale stage, and the stage decides which field the NUMBER
                // column fills. For an invoice it is the invoice number, with SHIPNO and ORDERNO
                // read alongside; for a shipment it is the shipment number, with ORDERNO; for an
                // order it is the order number. Any other stage leaves all three null.
                int postedType = Utility.getInvoicePostFlagByPostParam(postFlag);
                if (postedType == Utility.SALE_STAGE_INVOICE)
                {
                    postInvoice.invoiceNo = row["NUMBER"].ToString();
                    postInvoice.shipNo = row["SHIPNO"].ToString();
                    postInvoice.orderNo = row["ORDERNO"].ToString();
                }
                else if (postedType == Utility.SALE_STAGE_SHIPMENT)
                {
                    postInvoice.shipNo = row["NUMBER"].ToString();
                    postInvoice.orderNo = row["ORDERNO"].ToString();
                }
                else if (postedType == Utility.SALE_STAGE_ORDER)
                {
                    postInvoice.orderNo = row["NUMBER"].ToString();
                }
             

                // The server's ErrorMsg is stored first, so the line-matching messages below are
                // appended after it.
                postInvoice.errorMsg = row["ErrorMsg"].ToString();



                // Double.TryParse sets temp to 0 when a column is blank or not a number in the
                // current culture, so an unparsable total shows up as 0 instead of failing the
                // post.
                double temp;
                Double.TryParse(row["INVNETNOTX"].ToString(), out temp);
                postInvoice.subTotal = temp;
                Double.TryParse(row["INVNETWTX"].ToString(), out temp);
                postInvoice.netTotal = temp;
                Double.TryParse(row["TaxTotal"].ToString(), out temp);
                postInvoice.tax = temp;

                // docNo always takes NUMBER, whatever the stage.
                postInvoice.docNo = row["NUMBER"].ToString();

                Double.TryParse(row["NETNOTXTotal"].ToString(), out temp);
                postInvoice.netTotalAll = temp;
                Double.TryParse(row["ETAXTOTTotal"].ToString(), out temp);
                postInvoice.taxTotalAll = temp;
                Double.TryParse(row["NETWTXTotal"].ToString(), out temp);
                postInvoice.totalAll = temp;

                // Unlike the totals, these flags use Convert.ToBoolean and throw if the column
                // cannot be converted, for example when it holds DBNull.
                postInvoice.onHold = Convert.ToBoolean(row["onhold"]);
                postInvoice.disAmtOver = Convert.ToBoolean(row["DISAMTOVER"]);
                postInvoice.docDiscIncludedMisc = Convert.ToBoolean(row["IDISONMISC"]);
                Double.TryParse(row["INVDISCPER"].ToString(), out temp);
                postInvoice.docDiscPer = temp;
                Double.TryParse(row["INVDISCAMT"].ToString(), out temp);
                postInvoice.docDiscAmt = temp;

                Double.TryParse(row["INVSUBTOT"].ToString(), out temp);
                postInvoice.subTotalBeforeDisc = temp;

                // WarnMessage is read only when the result includes that column; otherwise the
                // PostedInvoice keeps its default value.
                if (resultTable.Columns.Contains("WarnMessage"))
                {
                    postInvoice.WarnMessage = row["WarnMessage"].ToString();
                }
   
                // NUMBER from the first row becomes the ordUniq of every matched line.
                string docOrduniq = resultTable.Rows[0]["NUMBER"].ToString();
                // Every result row maps its detailNo to its lineNo. Two rows with the same
                // detailNo make Dictionary.Add throw ArgumentException, which leaves the method
                // through the catch blocks.
                Dictionary<string, int> lineNoTable = new Dictionary<string, int>();
                foreach (DataRow dr in resultTable.Rows)
                {
                    lineNoTable.Add(dr["detailNo"].ToString(), Convert.ToInt32(dr["lineNo"]));

                }
                // Matching is by position: the counter-th entry of lineNoTable is paired with the
                // counter-th element of Utility.saleItemCollection, not of the items parameter. It
                // runs only when both hold the same count; for example, 3 returned rows against 4
                // shared lines skips every update and appends one message.
                if (Utility.saleItemCollection.Count == lineNoTable.Count)
                {
                    int counter = 0;
                    foreach (KeyValuePair<string, int> kv in lineNoTable)
                    {
                        // A line whose detailNo and lineNo are both "-1" takes detailNo, lineNo,
                        // LineNoAsInt and ordUniq from the server. A line whose detailNo already
                        // equals the returned key keeps that detailNo and has only lineNo,
                        // LineNoAsInt and ordUniq refreshed.
                        if ( Utility.saleItemCollection[counter].detailNo == "-1" && Utility.saleItemCollection[counter].lineNo == "-1" )
                        {
                            Utility.saleItemCollection[counter].ordUniq = docOrduniq;
                            Utility.saleItemCollection[counter].LineNoAsInt = kv.Value;
                            Utility.saleItemCollection[counter].lineNo = kv.Value.ToString();
                            Utility.saleItemCollection[counter].detailNo = kv.Key;

                        }
                        else if (Utility.saleItemCollection[counter].detailNo == kv.Key)
                        {
                            Utility.saleItemCollection[counter].ordUniq = docOrduniq;
                            Utility.saleItemCollection[counter].LineNoAsInt = kv.Value;
                            Utility.saleItemCollection[counter].lineNo = kv.Value.ToString();
                        }
                        else
                        {
                            // Any other pairing leaves that line unchanged, appends the message
                            // and moves on. The text is appended once per unmatched line, so two
                            // unmatched lines add it twice.
                            postInvoice.errorMsg += "Some line can not update lineno and detailno, Can't do further posting.";
                        }
                        counter++;
                    }
                }
                else
                {
                    postInvoice.errorMsg += "Return line not same as post line, Can't update lineno and detailno for further posting.";
                }
            }
            catch (SoapException soapEx)
            {
                // Both handlers rethrow, so SOAP faults and other exceptions reach the caller with
                // their original type; nothing is retried here.
                throw soapEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Restores the short timeout once the result has been mapped.
            SetShortTimeOut();
            return postInvoice;
        }


        /// <summary>
        /// Follows the same flow as MSOEInvInqPostShipOrInv, except that encodedPic is passed to
        /// the ...Sign service call. The tables built before the call and every mapping after it
        /// match the unsigned method, so a change to one normally has to be copied to the other.
        /// </summary>
        public static async Task<Model.Class.PostedInvoice> MSOEInvInqPostShipOrInvSign(string shipNo, string orderNo, string cmpName, int postFlag, string user, DataTable headerTable, ObservableCollection<Model.Class.SaleItem> items, ObservableCollection<Model.Class.SaleItem> deletedItemList, string encodedPic)
        {

            // The long timeout applies for this call, and SetShortTimeOut runs only at the final
            // return.
            SetLongTimeOut();

            Model.Class.PostedInvoice postInvoice = null;

            try
            {

                // Builds the same lot, serial, removal and item tables as the unsigned method,
                // with the same column order.
                DataTable dat_Lot = DataTableHelper.CreateTable("datItem", PostConfig.oeLotCols, PostConfig.oeLotTypes);
                DataTable dat_Sn = DataTableHelper.CreateTable("datSerialItem", PostConfig.oeSerialCols, PostConfig.oeSerialTypes);
                DataTable dat_reItem = DataTableHelper.CreateTable("ToBeDeleted", PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes);


                DataTable itemTable = null;
                itemTable = DataTableHelper.CreateTable("ItemInfo", PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes);
                foreach (Model.Class.SaleItem sale in items)
                {

                    List<string> itemInfo = new List<string>();
                    itemInfo.Add(sale.itemNo);
                    itemInfo.Add(sale.description);
                    itemInfo.Add(sale.location);
                    itemInfo.Add(sale.uom);
                    itemInfo.Add(sale.puom);
                    itemInfo.Add(sale.quantity.ToString());
                    itemInfo.Add(sale.discountAmt);
                    itemInfo.Add(sale.unitPrice.ToString());
                    itemInfo.Add(sale.amount.ToString());
                    itemInfo.Add(sale.hasLot ? "1" : "0");
                    itemInfo.Add(sale.hasSerial ? "1" : "0");
                    itemInfo.Add(sale.convertFactor.ToString());
                    itemInfo.Add(sale.lineNo);
                    itemInfo.Add(sale.detailNo);
                    itemInfo.Add(sale.ordUniq);
                    itemInfo.Add(sale.discount);
                    itemInfo.Add(sale.comment);
                    itemInfo.Add(sale.itemType);
                    itemInfo.Add(sale.lineExpectedShipDate.ToString(SageDateFormat));
                    itemInfo.Add(sale.lineShipVia);
                    itemInfo.Add(sale.quantityCommit.ToString());
                    itemInfo.Add(sale.LinePriceList);
                    itemInfo.Add(sale.lineDisAmtOver ? "1" : "0");
                    itemInfo.Add(sale.KittingNo);
                    itemTable = DataTableHelper.AddRowToTable(itemTable, PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes, itemInfo);


                }
                // Lot and serial rows again carry the item's index in items and a sequence number
                // that starts at 1 for each item.
                foreach (Model.Class.SaleItem sitem in items)
                {
                    int itemPosition = items.IndexOf(sitem);
                    if (sitem.lotNo != null && sitem.lotNo.Count > 0)
                    {
                        int z = 0;
                        foreach (Model.Class.LotItem lo in sitem.lotNo)
                        {
                            List<string> lotitem = new List<string>();
                            lotitem.Add(lo.lot);
                            // The lot quantity is divided by convertFactor and rounded to 4
                            // decimals, as in the unsigned method.
                            double roundQty = Math.Round(lo.quantity / sitem.convertFactor, 4);
                            lotitem.Add(roundQty.ToString());
                            lotitem.Add((z + 1).ToString());
                            lotitem.Add(sitem.uom);
                            lotitem.Add(sitem.itemNo);
                            lotitem.Add(sitem.location);
                            lotitem.Add(sitem.detailNo);
                            lotitem.Add(itemPosition.ToString());
                            z++;
                            dat_Lot = DataTableHelper.AddRowToTable(dat_Lot, PostConfig.oeLotCols, PostConfig.oeLotTypes, lotitem);
                        }
                    }

                    if (sitem.serialNo != null && sitem.serialNo.Count > 0)
                    {
                        int z = 0;
                        foreach (string s in sitem.serialNo)
                        {
                            List<string> snitem = new List<string>();
                            snitem.Add(s);
                            snitem.Add((z + 1).ToString());
                            snitem.Add(sitem.uom);
                            snitem.Add(sitem.itemNo);
                            snitem.Add(sitem.location);
                            snitem.Add(sitem.detailNo);
                            snitem.Add(itemPosition.ToString());
                            z++;
                            dat_Sn = DataTableHelper.AddRowToTable(dat_Sn, PostConfig.oeSerialCols, PostConfig.oeSerialTypes, snitem);
                        }
                    }
                }


                foreach (Model.Class.SaleItem item in deletedItemList)
                {
                    List<string> removeItem = new List<string>();
                    removeItem.Add(item.lineNo);
                    removeItem.Add(item.detailNo);
                    removeItem.Add(item.ordUniq);
                    DataTableHelper.AddRowToTable(dat_reItem, PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes, removeItem);
                }

                DataTable resultTable = null;

                // encodedPic is handed to the service exactly as received; this method neither
                // reads nor changes it.
                Task<DataTable> wsTask = WSInterface.MSOEInvInqPostShipOrInvPartialSign(shipNo, orderNo, cmpName, postFlag, user, headerTable, itemTable, dat_Lot, dat_Sn, dat_reItem, encodedPic, currentDBID);
                    resultTable = await wsTask;
               

              

                if (resultTable == null)
                {
                    return null;
                }
                DataTableHelper.GetAllColumnNames(resultTable);
                postInvoice = new Model.Class.PostedInvoice();
                // As above, only the first row supplies document fields, and an empty table makes
                // this line throw.
                DataRow row = resultTable.Rows[0];
                int postedType = Utility.getInvoicePostFlagByPostParam(postFlag);
                if (postedType == Utility.SALE_STAGE_INVOICE)
                {
                    postInvoice.invoiceNo = row["NUMBER"].ToString();
                    postInvoice.shipNo = row["SHIPNO"].ToString();
                    postInvoice.orderNo = row["ORDERNO"].ToString();
                }
                else if (postedType == Utility.SALE_STAGE_SHIPMENT)
                {
                    postInvoice.shipNo = row["NUMBER"].ToString();
                    postInvoice.orderNo = row["ORDERNO"].ToString();
                }
                else if (postedType == Utility.SALE_STAGE_ORDER)
                {
                    postInvoice.orderNo = row["NUMBER"].ToString();
                }


                postInvoice.errorMsg = row["ErrorMsg"].ToString();



                double temp;
                Double.TryParse(row["INVNETNOTX"].ToString(), out temp);
                postInvoice.subTotal = temp;
                Double.TryParse(row["INVNETWTX"].ToString(), out temp);
                postInvoice.netTotal = temp;
                Double.TryParse(row["TaxTotal"].ToString(), out temp);
                postInvoice.tax = temp;

                postInvoice.docNo = row["NUMBER"].ToString();

                Double.TryParse(row["NETNOTXTotal"].ToString(), out temp);
                postInvoice.netTotalAll = temp;
                Double.TryParse(row["ETAXTOTTotal"].ToString(), out temp);
                postInvoice.taxTotalAll = temp;
                Double.TryParse(row["NETWTXTotal"].ToString(), out temp);
                postInvoice.totalAll = temp;

                postInvoice.onHold = Convert.ToBoolean(row["onhold"]);
                postInvoice.disAmtOver = Convert.ToBoolean(row["DISAMTOVER"]);
                postInvoice.docDiscIncludedMisc = Convert.ToBoolean(row["IDISONMISC"]);
                Double.TryParse(row["INVDISCPER"].ToString(), out temp);
                postInvoice.docDiscPer = temp;
                Double.TryParse(row["INVDISCAMT"].ToString(), out temp);
                postInvoice.docDiscAmt = temp;

                Double.TryParse(row["INVSUBTOT"].ToString(), out temp);
                postInvoice.subTotalBeforeDisc = temp;

                if (resultTable.Columns.Contains("WarnMessage"))
                {
                    postInvoice.WarnMessage = row["WarnMessage"].ToString();
                }

                // As in the unsigned method, NUMBER becomes ordUniq and lines are matched to
                // Utility.saleItemCollection by position, with the same "-1" and detailNo rules.
                string docOrduniq = resultTable.Rows[0]["NUMBER"].ToString();
                Dictionary<string, int> lineNoTable = new Dictionary<string, int>();
                foreach (DataRow dr in resultTable.Rows)
                {
                    lineNoTable.Add(dr["detailNo"].ToString(), Convert.ToInt32(dr["lineNo"]));

                }
                // If the counts differ, every line update is skipped and only a message is
                // appended to errorMsg.
                if (Utility.saleItemCollection.Count == lineNoTable.Count)
                {
                    int counter = 0;
                    foreach (KeyValuePair<string, int> kv in lineNoTable)
                    {
                        if (Utility.saleItemCollection[counter].detailNo == "-1" && Utility.saleItemCollection[counter].lineNo == "-1")
                        {
                            Utility.saleItemCollection[counter].ordUniq = docOrduniq;
                            Utility.saleItemCollection[counter].LineNoAsInt = kv.Value;
                            Utility.saleItemCollection[counter].lineNo = kv.Value.ToString();
                            Utility.saleItemCollection[counter].detailNo = kv.Key;

                        }
                        else if (Utility.saleItemCollection[counter].detailNo == kv.Key)
                        {
                            Utility.saleItemCollection[counter].ordUniq = docOrduniq;
                            Utility.saleItemCollection[counter].LineNoAsInt = kv.Value;
                            Utility.saleItemCollection[counter].lineNo = kv.Value.ToString();
                        }
                        else
                        {
                            postInvoice.errorMsg += "Some line can not update lineno and detailno, Can't do further posting.";
                        }
                        counter++;
                    }
                }
                else
                {
                    postInvoice.errorMsg += "Return line not same as post line, Can't update lineno and detailno for further posting.";
                }
            }
            catch (SoapException soapEx)
            {
                throw soapEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            SetShortTimeOut();
            return postInvoice;
        }

        /// <summary>
        /// Saves changes to an existing order and returns its recalculated totals, keyed by result
        /// column name such as INVNETNOTX, Taxtotal or NETWTXTotal. It also writes the error
        /// message, hold and discount flags into Sale.invoice and Sale, and renumbers
        /// Utility.saleItemCollection. A null result from the service becomes an exception rather
        /// than a null return.
        /// </summary>
        public static async Task<Dictionary<string, double>> EditOrderForNewLineHavePosition(string orderNo, DataTable headerTable, ObservableCollection<Model.Class.SaleItem> itemList, ObservableCollection<Model.Class.SaleItem> deletedItemList, string cmpName, string user, string dbname)
        {
            // Raises the timeout for the edit call; the short timeout is set again only after a
            // successful result.
            SetLongTimeOut();


            Dictionary<string, double> result = null;

            // Unlike in the posting methods, these tables are built before the try block, so an
            // exception while building them reaches the caller directly.
            DataTable itemTable = DataTableHelper.CreateTable("ItemInfo", PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes);

            DataTable dat_reItem = DataTableHelper.CreateTable("ToBeDeleted", PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes);
            DataTable dat_Lot = DataTableHelper.CreateTable("datLotItem", PostConfig.oeLotCols, PostConfig.oeLotTypes);
            DataTable dat_Sn = DataTableHelper.CreateTable("datSerialItem", PostConfig.oeSerialCols, PostConfig.oeSerialTypes);

            // A single pass builds each item's lot and serial rows and then its ItemInfo row.
            // position is the zero-based index in itemList, which matches the order in which
            // ItemInfo rows are added.
            foreach (Model.Class.SaleItem sale in itemList)
            {
                int position = itemList.IndexOf(sale);
                List<string> item = new List<string>();
                item.Add(sale.itemNo);
                item.Add(sale.description);
                item.Add(sale.location);
                item.Add(sale.uom);
                item.Add(sale.puom);
                item.Add(sale.quantity.ToString());
                item.Add(sale.discountAmt);
                item.Add(sale.unitPrice.ToString());
                item.Add(sale.amount.ToString());
                item.Add(sale.hasLot ? "1" : "0");
                item.Add(sale.hasSerial ? "1" : "0");
                item.Add(sale.convertFactor.ToString());
                item.Add(sale.lineNo);
                item.Add(sale.detailNo);
                item.Add(sale.ordUniq);
                item.Add(sale.discount);
                item.Add(sale.comment);
                item.Add(sale.itemType);
                item.Add(sale.lineExpectedShipDate.ToString(SageDateFormat));
                item.Add(sale.lineShipVia);
                item.Add(sale.quantityCommit.ToString());
                item.Add(sale.LinePriceList);
                item.Add(sale.lineDisAmtOver ? "1" : "0");
                item.Add(sale.KittingNo);

                if (sale.lotNo != null && sale.lotNo.Count > 0)
                {

                    int z = 0;
                    foreach (Model.Class.LotItem ln in sale.lotNo)
                    {
                        List<string> lotitem = new List<string>();
                        lotitem.Add(ln.lot);
                        // The lot quantity is divided by convertFactor and rounded to 4 decimals;
                        // for example, 5 with factor 2 gives 2.5.
                        double roundQty = Math.Round(ln.quantity / sale.convertFactor, 4);
                        lotitem.Add(roundQty.ToString());
                        lotitem.Add((z + 1).ToString());
                        lotitem.Add(sale.uom);
                        lotitem.Add(sale.itemNo);
                        lotitem.Add(sale.location);
                        lotitem.Add(sale.detailNo);
                        lotitem.Add(position.ToString());
                        z++;
                        dat_Lot = DataTableHelper.AddRowToTable(dat_Lot, PostConfig.oeLotCols, PostConfig.oeLotTypes, lotitem);
                    }
                }

                if (sale.serialNo != null && sale.serialNo.Count > 0)
                {

                    int sn = 0;
                    foreach (string s in sale.serialNo)
                    {
                        List<string> snitem = new List<string>();
                        snitem.Add(s);
                        snitem.Add((sn + 1).ToString());
                        snitem.Add(sale.uom);
                        snitem.Add(sale.itemNo);
                        snitem.Add(sale.location);
                        snitem.Add(sale.detailNo);
                        snitem.Add(position.ToString());
                        sn++;
                        dat_Sn = DataTableHelper.AddRowToTable(dat_Sn, PostConfig.oeSerialCols, PostConfig.oeSerialTypes, snitem);
                    }
                }
                // The item row is added after its lots and serials, but ItemInfo rows still follow
                // the order of itemList, so position stays valid.
                DataTableHelper.AddRowToTable(itemTable, PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes, item);

            }

            foreach (Model.Class.SaleItem item in deletedItemList)
            {
                List<string> removeItem = new List<string>();
                removeItem.Add(item.lineNo);
                removeItem.Add(item.detailNo);
                removeItem.Add(item.ordUniq);
                DataTableHelper.AddRowToTable(dat_reItem, PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes, removeItem);
            }
            try
            {
                DataTable resultTable = new DataTable();

                // Lot and serial tables are sent only when at least one of them has rows and
                // either customizations contains "CREATIVE" or the current service version
                // compares at or above Ver6900. In every other case the call that takes no lot or
                // serial tables is used, so any lot or serial rows built above are not sent.
                if (dat_Sn.Rows.Count > 0 || dat_Lot.Rows.Count > 0)
                { 


                        if ( customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, Ver6900) >= 0)
                        {
                            Task<DataTable> wsTask = WSInterface.EditOrderForNewLineHavePositionWithLotSerial(orderNo, headerTable, itemTable, dat_reItem, dat_Lot, dat_Sn, cmpName, user, dbname);
                            resultTable = await wsTask;

                        
                        }
                        else
                        {
                            Task<DataTable> wsTask = WSInterface.EditOrderForNewLineHavePosition(orderNo, headerTable, itemTable, dat_reItem, cmpName, user, dbname);
                            resultTable = await wsTask;
                        
                        }
             

            

                }
                else
                {
                    Task<DataTable> wsTask = WSInterface.EditOrderForNewLineHavePosition(orderNo, headerTable, itemTable, dat_reItem, cmpName, user, dbname);
                    resultTable = await wsTask;
                    

                }

                // A non-null table is mapped here; a null one falls to the else branch and throws.
                if (resultTable != null)
                {
                    // Each total is parsed with TryParse, so a blank or non-numeric column is
                    // stored as 0 under its key instead of failing.
                    result = new Dictionary<string, double>();
                    // Only the first row carries document totals and flags.
                    DataRow row = resultTable.Rows[0];

                    double temp;
                    Double.TryParse(row["INVNETNOTX"].ToString(), out temp);
                    result.Add("INVNETNOTX", temp);
                    Double.TryParse(row["Taxtotal"].ToString(), out temp);
                    result.Add("Taxtotal", temp);
                    Double.TryParse(row["INVNETWTX"].ToString(), out temp);
                    result.Add("INVNETWTX", temp);
                    Double.TryParse(row["INVDISCPER"].ToString(), out temp);
                    result.Add("INVDISCPER", temp);
                    Double.TryParse(row["INVDISCAMT"].ToString(), out temp);
                    result.Add("INVDISCAMT", temp);
                    Double.TryParse(row["INVSUBTOT"].ToString(), out temp);
                    result.Add("INVSUBTOT", temp);
                    Double.TryParse(row["NETNOTXTotal"].ToString(), out temp);
                    result.Add("NETNOTXTotal", temp);
                    Double.TryParse(row["ETAXTOTTotal"].ToString(), out temp);
                    result.Add("ETAXTOTTotal", temp);
                    Double.TryParse(row["NETWTXTotal"].ToString(), out temp);
                    result.Add("NETWTXTotal", temp);

                   // Error text and flags go into the shared Sale.invoice object rather than the
                   // returned dictionary. DISAMTOVER is also copied to Sale.disAmtOver, so both
                   // places hold the same value after this call.
                   Sale.invoice.errorMsg = row["ErrorMsg"].ToString();
                    Sale.invoice.onHold = Convert.ToBoolean(row["onHold"]);
                    Sale.invoice.docDiscIncludedMisc = Convert.ToBoolean(row["IDISONMISC"]);

                    Sale.invoice.disAmtOver = Convert.ToBoolean(row["DISAMTOVER"]);

                    Sale.disAmtOver = Convert.ToBoolean(row["DISAMTOVER"]);



                    if (resultTable.Columns.Contains("WarnMessage"))
                    {
                       Sale.invoice.WarnMessage = row["WarnMessage"].ToString();
                    
                    }

                    // Here ordUniq comes from the DocOrduniq column, not from NUMBER as in the
                    // posting methods.
                    string docOrduniq = resultTable.Rows[0]["DocOrduniq"].ToString();
                    Dictionary<string, int> lineNoTable = new Dictionary<string, int>();
                    foreach (DataRow dr in resultTable.Rows)
                    {
                        lineNoTable.Add(dr["detailNo"].ToString(), Convert.ToInt32(dr["lineNo"]));
                    }
                    // When the counts match, every line of Utility.saleItemCollection is
                    // overwritten by position with the server's detailNo, lineNo and ordUniq, with
                    // no "-1" or detailNo check. When they differ, nothing is updated and no
                    // message is recorded.
                    if (Utility.saleItemCollection.Count == lineNoTable.Count)
                    {
                        int counter = 0;
                        foreach (KeyValuePair<string, int> kv in lineNoTable)
                        {
                            Utility.saleItemCollection[counter].ordUniq = docOrduniq;
                            Utility.saleItemCollection[counter].LineNoAsInt = kv.Value;
                            Utility.saleItemCollection[counter].lineNo = kv.Value.ToString();
                            Utility.saleItemCollection[counter].detailNo = kv.Key;
                            counter++;
                        }
                    }
                }
                else
                { 
                    // The exception carries PosPage.errMsg, so a completed call never returns null
                    // from this method.
                    throw new System.Exception(SalesAnywhere.Views.OE.PosPage.errMsg);
                }
            }
            catch (SoapException soapEx)
            {
                throw soapEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Restores the short timeout on the successful path only.
            SetShortTimeOut();
            return result;



        }

        /// <summary>
        /// Asks the service to void one invoice and returns its string reply unchanged; what that
        /// string means is decided by the service.
        /// </summary>
        public static async Task<string> VoidOEInvoice(string invoiceNo, string cmpName)
        {
            string isSuccess = null;

            try
            {
                Task<string> wsTask = WSInterface.VoidOEInvoice(invoiceNo, cmpName);
                isSuccess = await wsTask;
            }
            catch (SoapException soapEx)
            {
                throw soapEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return isSuccess;
        }
    
        /// <summary>
        /// Reads order-entry sales totals for a date range. Row 0 supplies the overall total and
        /// the functional currency, and each later row becomes one payment-type entry. For a 3-row
        /// table, totalSales comes from row 0 and salePayments gets 2 entries. A null or empty
        /// table returns null.
        /// </summary>
        public static async Task<Model.Class.TotalSaleInfo> CheckOeFuncInvTotWithDateRange(string cmpName, string dateFrom, string dateTo, string user)
        {
            Model.Class.TotalSaleInfo resultSaleInfo = null;

            try
            {
               
                Task<DataTable> wsTask = WSInterface.CheckOeFuncInvTotWithDateRange(cmpName, dateFrom, dateTo, user);
                DataTable invTable = await wsTask;
                if (invTable != null && invTable.Rows.Count >= 1)
                {
                    DataRow dr = invTable.Rows[0];
                    resultSaleInfo = new Model.Class.TotalSaleInfo();
                    double temp;
                    Double.TryParse(dr["DayTotalSales"].ToString(), out temp);
                    resultSaleInfo.totalSales = temp;
                    resultSaleInfo.functionCurrency = dr["FuncCurn"].ToString();


                    resultSaleInfo.salePayments = new List<Model.Class.TotalSalePayment>();
                    int counter = 0;
                    // counter serves only to skip row 0, which has already been read as the
                    // overall total.
                    foreach (DataRow row in invTable.Rows)
                    {
                        if (counter == 0)
                        {
                            counter++;
                            continue;
                        }
                        Model.Class.TotalSalePayment payment = new Model.Class.TotalSalePayment();
                        payment.paymentType = row["PaymentType"].ToString();
                        // An unparsable amount becomes 0 through TryParse.
                        Double.TryParse(row["TotalSalesOfPaymentType"].ToString(), out temp);
                        payment.amount = temp;
                        payment.functionalCurrency = row["FuncCurn"].ToString();

                        resultSaleInfo.salePayments.Add(payment);
                        counter++;
                    }
                }
            }
            catch (SoapException soapEx)
            {
                throw soapEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return resultSaleInfo;
        }
        /// <summary>
        /// Uses the same mapping as CheckOeFuncInvTotWithDateRange, applied to the AR totals call.
        /// </summary>
        public static async Task<Model.Class.TotalSaleInfo> CheckARFuncInvTotWithDateRange(string cmpName, string dateFrom, string dateTo, string user)
        {
            Model.Class.TotalSaleInfo resultSaleInfo = null;

            try
            {
                Task<DataTable> wsTask = WSInterface.CheckARFuncInvTotWithDateRange(cmpName, dateFrom, dateTo, user);
                DataTable invTable = await wsTask;
                // GetAllColumnNames is called before the null check below, so it receives the
                // table exactly as the service returned it.
                DataTableHelper.GetAllColumnNames(invTable);
                // Row 0 again holds the overall total, and later rows are per payment type.
                if (invTable != null && invTable.Rows.Count >= 1)
                {
                    DataRow dr = invTable.Rows[0];
                    resultSaleInfo = new Model.Class.TotalSaleInfo();
                    double temp;
                    Double.TryParse(dr["DayTotalSales"].ToString(), out temp);
                    resultSaleInfo.totalSales = temp;
                    resultSaleInfo.functionCurrency = dr["FuncCurn"].ToString();

                    resultSaleInfo.salePayments = new List<Model.Class.TotalSalePayment>();
                    int counter = 0;
                    foreach (DataRow row in invTable.Rows)
                    {
                        if (counter == 0)
                        {
                            counter++;
                            continue;
                        }
                        Model.Class.TotalSalePayment payment = new Model.Class.TotalSalePayment();
                        payment.paymentType = row["PaymentType"].ToString();
                        Double.TryParse(row["TotalSalesOfPaymentType"].ToString(), out temp);
                        payment.amount = temp;
                        payment.functionalCurrency = row["FuncCurn"].ToString();

                        resultSaleInfo.salePayments.Add(payment);
                        counter++;
                    }
                }
            }
            catch (SoapException soapEx)
            {
                throw soapEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return resultSaleInfo;
        }


        /// <summary>
        /// Submits a prepayment through GetofflineOrOnlineData and returns its list of strings. The
        /// call is made only when postFlag is 0 or 1; any other flag returns null without calling
        /// anything.
        /// </summary>
        public static async Task<List<string>> NewOEPrepayment(string docNo, string receiptNo, string paymentCode, string custCurrency, string custNo, decimal receiptAmt, int postFlag, string user, string cmpName, string DBID)
        {
            List<string> result = null;
            try
            {
                if (postFlag == 0 || postFlag == 1)
                {


                   result = await GetofflineOrOnlineData.NewOEPrepayment(docNo, receiptNo, paymentCode, custCurrency, custNo, receiptAmt, postFlag, user, cmpName, DBID);
 



                }
             
                    
            }
            catch (SoapException soapEx)
            {
                throw soapEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Applies the same postFlag guard as NewOEPrepayment but calls WSInterface.NewOEPrepayment
        /// directly instead of going through GetofflineOrOnlineData. Any other flag returns null.
        /// </summary>
        public static async Task<List<string>> OffOEPrepayment(string docNo, string receiptNo, string paymentCode, string custCurrency, string custNo, decimal receiptAmt, int postFlag, string user, string cmpName, string DBID)
        {
            List<string> result = null;
            try
            {
                if (postFlag == 0 || postFlag == 1)
                {
                    Task<List<string>> wsTask = WSInterface.NewOEPrepayment(docNo, receiptNo, paymentCode, custCurrency, custNo, receiptAmt, postFlag, user, cmpName, DBID);
                    result = await wsTask;

                }

            }
            catch (SoapException soapEx)
            {
                throw soapEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
    }


}
