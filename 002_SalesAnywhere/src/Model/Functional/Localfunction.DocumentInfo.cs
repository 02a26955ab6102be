/*
 * Builds the data for one offline order, shipment or invoice from local SQLite tables as a single
 * DataTable whose rows hold several unrelated lists side by side. All queries run on one
 * SqliteConnection to the OfflineCustomer database file, opened before the line query and closed
 * at the end. The steps run in a fixed order: line rows (each with its credit-note check and its
 * lot and serial reads into side tables), the list of documents under the order, payments per
 * document, grand totals, and then lots, serials and UOM options spread over the rows from index
 * 0. The counter, iTrantp and strCustCode carry values from one step into the next, so moving a
 * step changes which rows get which values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.Sqlite;
using SalesAnywhere.Model.OfflineClass;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {
        /// <summary>
        /// Loads an order, shipment or invoice (chosen by trantp) for the order strOEOrderNo into
        /// one flat table. Line rows come first. Payments, lots, serials and unit-of-measure
        /// options are then written by row index into the same rows, so row N can carry line N and
        /// also the Nth payment, lot, serial and UOM option. Rows are appended when a list is
        /// longer than the table. Any exception stops loading and is passed on to the caller.
        /// </summary>
        public static async System.Threading.Tasks.Task<System.Data.DataTable> GetCusAndOECommentInvoiceInfoWithTRANTP(string strOEOrderNo, int trantp, string ShipOrInvNum, bool isEdit)
        {
            // Column order matters: the positional object arrays added further down fill the first
            // 30 columns by index.
            DataTable dtOEshipmentInfo = new DataTable("OEshipmentInfo");
            // One row per document under the order (docno, doctype 0/1/2). Used to look up
            // payments for each document.
            DataTable dtDocumentInfo = new DataTable("DocumentInfo");
            // Lot and serial rows are gathered here first and merged into the main table by index
            // after all lines are read.
            DataTable dtLotInfo = new DataTable("LotInfo");
            DataTable dtSerialInfo = new DataTable("SerialInfo");
            // Formatted item numbers from the loaded lines. Used for the single UOM-options query
            // at the end.
            List<string> lstItems = new List<string>();
            try
            {
                // Only trantp values 0, 1 and 2 pick a query in the branches below. For any other
                // value this stays empty and no line query text is ever set.
                string strSQL = "";
                // Set again from each accepted line, so it ends as the customer of the last line
                // read. With no accepted lines it stays empty, and the payment queries then look
                // for IDCUST equal to an empty string.
                string strCustCode = string.Empty;
                // Holds the document type of the last accepted line, or 3 for an order whose
                // header TYPE is 4. It stays 0 when no line is accepted, and its final value is
                // written to PostFlag on row 0 near the end.
                int iTrantp = 0;
                // Shared row cursor for payments, then reset for lots, serials and UOM options.
                int counter = 0;
                // Column index 0. The one-element arrays used to append extra lot, serial and UOM
                // rows set only this column, to an empty string, and leave every other column
                // null.
                dtOEshipmentInfo.Columns.Add("CustNo", typeof(string));
                dtOEshipmentInfo.Columns.Add("CustName", typeof(string));
                dtOEshipmentInfo.Columns.Add("CustAddr1", typeof(string));
                dtOEshipmentInfo.Columns.Add("CustAddr2", typeof(string));
                dtOEshipmentInfo.Columns.Add("CustAddr3", typeof(string));
                dtOEshipmentInfo.Columns.Add("CustAddr4", typeof(string));
                dtOEshipmentInfo.Columns.Add("ContactName", typeof(string));
                dtOEshipmentInfo.Columns.Add("Telephone", typeof(string));
                dtOEshipmentInfo.Columns.Add("Currency", typeof(string));
                // Typed double although each line sets it from the customer's decimals text. The
                // DataRow converts the text to double when it is assigned.
                dtOEshipmentInfo.Columns.Add("Decimals", typeof(double));
                dtOEshipmentInfo.Columns.Add("item_no", typeof(string));
                dtOEshipmentInfo.Columns.Add("item_desc", typeof(string));
                dtOEshipmentInfo.Columns.Add("lbl_Location", typeof(string));
                dtOEshipmentInfo.Columns.Add("uom", typeof(string));
                dtOEshipmentInfo.Columns.Add("pricing_uom", typeof(string));
                // Padding rows set s_QTY to -1, which tells them apart from real lines.
                dtOEshipmentInfo.Columns.Add("s_QTY", typeof(double));
                dtOEshipmentInfo.Columns.Add("disAmt", typeof(double));
                dtOEshipmentInfo.Columns.Add("disPer", typeof(double));
                dtOEshipmentInfo.Columns.Add("u_px", typeof(double));
                dtOEshipmentInfo.Columns.Add("ext_px", typeof(double));
                // On line rows this repeats CustNo. The padding rows put an empty string in both
                // CustNo and customer.
                dtOEshipmentInfo.Columns.Add("customer", typeof(string));
                dtOEshipmentInfo.Columns.Add("INVNETNOTX", typeof(double));
                dtOEshipmentInfo.Columns.Add("INVNETWTX", typeof(double));
                dtOEshipmentInfo.Columns.Add("Taxtotal", typeof(double));
                dtOEshipmentInfo.Columns.Add("PaymentCode", typeof(string));
                dtOEshipmentInfo.Columns.Add("PaymentNo", typeof(string));
                dtOEshipmentInfo.Columns.Add("PaymentAmt", typeof(double));
                // On line rows this holds the number of the loaded document itself (order,
                // shipment or invoice), taken from DOCNUM. The payment loop leaves it unchanged on
                // existing rows, while padding rows put the payment's document number here
                // instead.
                dtOEshipmentInfo.Columns.Add("PaymentInvoice", typeof(string));
                // Ends up as 0 order, 1 shipment, 2 invoice, or 3 when an order's header TYPE is
                // 4.
                dtOEshipmentInfo.Columns.Add("PostFlag", typeof(int));
                dtOEshipmentInfo.Columns.Add("convfactor", typeof(double));
                dtOEshipmentInfo.Columns.Add("ShipNo", typeof(string));
                dtOEshipmentInfo.Columns.Add("ori_u_px", typeof(string));
                dtOEshipmentInfo.Columns.Add("shipToCode", typeof(string));
                dtOEshipmentInfo.Columns.Add("shiptoname", typeof(string));
                dtOEshipmentInfo.Columns.Add("shiptoaddr1", typeof(string));
                dtOEshipmentInfo.Columns.Add("shiptoaddr2", typeof(string));
                dtOEshipmentInfo.Columns.Add("shiptoaddr3", typeof(string));
                dtOEshipmentInfo.Columns.Add("shiptoaddr4", typeof(string));
                dtOEshipmentInfo.Columns.Add("shiptocontact", typeof(string));
                dtOEshipmentInfo.Columns.Add("shiptocity", typeof(string));
                dtOEshipmentInfo.Columns.Add("shiptostate", typeof(string));
                dtOEshipmentInfo.Columns.Add("shiptocountry", typeof(string));
                dtOEshipmentInfo.Columns.Add("shiptopostal", typeof(string));
                dtOEshipmentInfo.Columns.Add("cursymbol", typeof(string));
                // CheckIfLot and CheckIfSerial hold the item's hasLot and hasSerial values, or 0.
                // Only a value of 1 makes the line look up its lots or serials.
                dtOEshipmentInfo.Columns.Add("CheckIfLot", typeof(int));
                dtOEshipmentInfo.Columns.Add("CheckIfSerial", typeof(int));
                dtOEshipmentInfo.Columns.Add("thousep", typeof(string));
                dtOEshipmentInfo.Columns.Add("decsep", typeof(string));
                dtOEshipmentInfo.Columns.Add("comment", typeof(string));
                dtOEshipmentInfo.Columns.Add("creditnoteflag", typeof(bool));
                dtOEshipmentInfo.Columns.Add("lineno", typeof(string));
                dtOEshipmentInfo.Columns.Add("orduniq", typeof(string));
                dtOEshipmentInfo.Columns.Add("trandate", typeof(string));
                dtOEshipmentInfo.Columns.Add("idtaxreg", typeof(string));
                dtOEshipmentInfo.Columns.Add("INVDISCPER", typeof(double));
                dtOEshipmentInfo.Columns.Add("INVDISCAMT", typeof(double));
                dtOEshipmentInfo.Columns.Add("INVSUBTOT", typeof(double));
                dtOEshipmentInfo.Columns.Add("IDISONMISC", typeof(int));
                dtOEshipmentInfo.Columns.Add("DISAMTOVER", typeof(int));
                dtOEshipmentInfo.Columns.Add("TRate", typeof(double));
                dtOEshipmentInfo.Columns.Add("SalesPer", typeof(string));
                dtOEshipmentInfo.Columns.Add("SalesName", typeof(string));
                dtOEshipmentInfo.Columns.Add("SalesPhone", typeof(string));
                dtOEshipmentInfo.Columns.Add("Location", typeof(string));
                dtOEshipmentInfo.Columns.Add("HLocation", typeof(string));
                dtOEshipmentInfo.Columns.Add("PaymentDate", typeof(string));
                // Set from the line's DETAILNUM text and converted to int. The value is later put
                // into the lot and serial SQL and matched against DETAILNUM in those tables.
                dtOEshipmentInfo.Columns.Add("detailnum", typeof(int));
                dtOEshipmentInfo.Columns.Add("lotnum", typeof(string));
                dtOEshipmentInfo.Columns.Add("lotqty", typeof(double));
                dtOEshipmentInfo.Columns.Add("Ldetailnum", typeof(int));
                dtOEshipmentInfo.Columns.Add("LstockDate", typeof(string));
                dtOEshipmentInfo.Columns.Add("LexpiryDate", typeof(string));
                dtOEshipmentInfo.Columns.Add("serialnum", typeof(string));
                dtOEshipmentInfo.Columns.Add("Sdetailnum", typeof(int));
                dtOEshipmentInfo.Columns.Add("SstockDate", typeof(string));
                dtOEshipmentInfo.Columns.Add("SexpiryDate", typeof(string));
                // override and Priceover are both filled from the line's PRICEOVER value, so they
                // always match on line rows.
                dtOEshipmentInfo.Columns.Add("override", typeof(bool));
                dtOEshipmentInfo.Columns.Add("lineType", typeof(string));
                dtOEshipmentInfo.Columns.Add("misccharge", typeof(string));
                dtOEshipmentInfo.Columns.Add("Priceover", typeof(bool));
                dtOEshipmentInfo.Columns.Add("item_comment", typeof(string));
                dtOEshipmentInfo.Columns.Add("AllowNegative", typeof(bool));
                dtOEshipmentInfo.Columns.Add("isStockItem", typeof(bool));
                // Assigned twice from PRICELIST while a line row is built, with the same value
                // both times.
                dtOEshipmentInfo.Columns.Add("price_list", typeof(string));
                dtOEshipmentInfo.Columns.Add("KittingNo", typeof(string));
                dtOEshipmentInfo.Columns.Add("qtyShpToDt", typeof(double));
                // Comes from the document's own header for orders and shipments, and from the
                // linked order header for invoices.
                dtOEshipmentInfo.Columns.Add("ShipToEmail", typeof(string));
                dtOEshipmentInfo.Columns.Add("PriceDecimals", typeof(int));
                dtOEshipmentInfo.Columns.Add("LineComplete", typeof(int));
                // Names the document that the payment on this row belongs to. Payments are placed
                // from row 0 and are not aligned with lines, so this is the only link between a
                // payment and its document.
                dtOEshipmentInfo.Columns.Add("PaymentVsDocNo", typeof(string));
                // The three grand totals are written on row 0 only and stay null on every other
                // row.
                dtOEshipmentInfo.Columns.Add("NETNOTXTotal", typeof(double));
                dtOEshipmentInfo.Columns.Add("ETAXTOTTotal", typeof(double));
                dtOEshipmentInfo.Columns.Add("NETWTXTotal", typeof(double));
                dtOEshipmentInfo.Columns.Add("expectedShipDate", typeof(string));
                dtOEshipmentInfo.Columns.Add("reference", typeof(string));
                dtOEshipmentInfo.Columns.Add("lineExpectedShipDate", typeof(string));
                dtOEshipmentInfo.Columns.Add("shipVia", typeof(string));
                dtOEshipmentInfo.Columns.Add("poNumber", typeof(string));
                dtOEshipmentInfo.Columns.Add("lineShipVia", typeof(string));
                dtOEshipmentInfo.Columns.Add("qtyCommit", typeof(double));
                // Set from an integer, where any nonzero value converts to true. The shipment and
                // invoice queries supply a literal 0, so it is false for them.
                dtOEshipmentInfo.Columns.Add("onHold", typeof(bool));
                // Holds the payment's IDRMIT value. It is set on every row that carries a payment,
                // whether that row is a line row or a padding row.
                dtOEshipmentInfo.Columns.Add("PaymentCheckReceipt", typeof(string));
                dtOEshipmentInfo.Columns.Add("PriceIncludedDist", typeof(double));
                dtOEshipmentInfo.Columns.Add("taxStatus", typeof(string));
                dtOEshipmentInfo.Columns.Add("dPLbasePrice", typeof(double));
                dtOEshipmentInfo.Columns.Add("dPLUOM", typeof(string));
                // UOMItem, UOMList and UOMConv hold one unit option per row, and UOMItem names the
                // item the option belongs to. They do not describe the line on the same row.
                dtOEshipmentInfo.Columns.Add("UOMItem", typeof(string));
                dtOEshipmentInfo.Columns.Add("UOMList", typeof(string));
                dtOEshipmentInfo.Columns.Add("UOMConv", typeof(double));
                // Filled from ORIGQTY. For an order this is the line's own ORIGQTY, and for
                // shipment and invoice lines it is the quantity ordered (ORDQTYORD).
                dtOEshipmentInfo.Columns.Add("OriginalQty", typeof(double));
                // Added Sales rep details to buffer array
                dtOEshipmentInfo.Columns.Add("SALESPER1", typeof(string));
                dtOEshipmentInfo.Columns.Add("SALESPER2", typeof(string));
                dtOEshipmentInfo.Columns.Add("SALESPER3", typeof(string));
                dtOEshipmentInfo.Columns.Add("SALESPER4", typeof(string));
                dtOEshipmentInfo.Columns.Add("SALESPER5", typeof(string));
                dtOEshipmentInfo.Columns.Add("SALES1NAME", typeof(string));
                dtOEshipmentInfo.Columns.Add("SALES2NAME", typeof(string));
                dtOEshipmentInfo.Columns.Add("SALES3NAME", typeof(string));
                dtOEshipmentInfo.Columns.Add("SALES4NAME", typeof(string));
                dtOEshipmentInfo.Columns.Add("SALES5NAME", typeof(string));
                dtOEshipmentInfo.Columns.Add("SALESPLT1", typeof(double));
                dtOEshipmentInfo.Columns.Add("SALESPLT2", typeof(double));
                dtOEshipmentInfo.Columns.Add("SALESPLT3", typeof(double));
                dtOEshipmentInfo.Columns.Add("SALESPLT4", typeof(double));
                dtOEshipmentInfo.Columns.Add("SALESPLT5", typeof(double));

                dtOEshipmentInfo.Columns.Add("SHPPHONE", typeof(string));
                dtOEshipmentInfo.Columns.Add("SHPFAX", typeof(string));
                dtOEshipmentInfo.Columns.Add("SHPPHONEC", typeof(string));
                dtOEshipmentInfo.Columns.Add("SHPFAXC", typeof(string));
                dtOEshipmentInfo.Columns.Add("SHPEMAILC", typeof(string));

                // docno and doctype come from the UNION query over the order, its shipments and
                // its invoices. Each row drives one pass of the payment loop.
                dtDocumentInfo.Columns.Add("docno", typeof(string));
                dtDocumentInfo.Columns.Add("doctype", typeof(int));

                dtLotInfo.Columns.Add("lotnum", typeof(string));
                dtLotInfo.Columns.Add("lotqty", typeof(double));
                dtLotInfo.Columns.Add("detailnum", typeof(int));
                dtLotInfo.Columns.Add("UOM", typeof(string));
                dtLotInfo.Columns.Add("ItemNo", typeof(string));
                dtLotInfo.Columns.Add("Loc", typeof(string));
                dtLotInfo.Columns.Add("stockDate", typeof(string));
                dtLotInfo.Columns.Add("expiryDate", typeof(string));

                dtSerialInfo.Columns.Add("serialnum", typeof(string));
                dtSerialInfo.Columns.Add("detailnum", typeof(int));
                dtSerialInfo.Columns.Add("UOM", typeof(string));
                dtSerialInfo.Columns.Add("ItemNo", typeof(string));
                dtSerialInfo.Columns.Add("Loc", typeof(string));
                dtSerialInfo.Columns.Add("stockDate", typeof(string));
                dtSerialInfo.Columns.Add("expiryDate", typeof(string));

                // Each of the three queries aliases its own columns to one shared set (DOCNUM,
                // LinkedDoc, QTYORDERED, INVDISC, ORDUNIQ, TDATE, EDCMISC and so on), so the
                // reading loop can work the same way for all of them. A column read below must
                // exist in all three SELECT lists. The exceptions are read only under the matching
                // trantp: QTYSHPTODT, LASTSHINUM, SHIPVIA, EXPDATE and LINECOMPLETE are read only
                // for orders, or for orders and shipments.
                if (trantp == (int)TranTypeCode.OE_ORDER)
                {
                    // EDCMISC is the line's extended amount less its line discount. For example,
                    // an extended amount of 100 with a discount of 5 gives 95.
                    strSQL = "SELECT 0 AS TRANTP, b.LINETYPE, b.EXTINVMISC, b.MISCCHARGE, a.ORDNUMBER as DOCNUM, '0' as LinkedDoc, b.DETAILNUM, b.ITEM, b.PRICEOVER, b.[DESC], b.LOCATION, b.ORDUNIT, b.PRICEUNIT, " +
                             "b.QTYORDERED, b.ORIGQTY, b.INVDISC, b.DISCPER, b.PRIUNTPRC, b.DtlSHIPVIA, b.QTYCOMMIT, b.UNITPRICE, b.PRIBASPRC, a.INVNETNOTX, a.INVNETWTX, a.INVETAXTOT, (b.EXTINVMISC - b.INVDISC) as EDCMISC, " +
                             "d.hasLot as LOTITEM, d.hasSerial as SERIALNO, a.ORDUNIQ, a.ORDDATE as TDATE, c.IDTAXREGI1, b.TRATE1, a.LOCATION as hLOCATION, a.SALESPER1, a.SALESPER2, a.SALESPER3, a.SALESPER4, a.SALESPER5, " +
                             "a.SALES1NAME, a.SALES2NAME, a.SALES3NAME, a.SALES4NAME, a.SALES5NAME, a.SALESPLT1, a.SALESPLT2, a.SALESPLT3, a.SALESPLT4, a.SALESPLT5, a.SHPPHONE, a.SHPFAX, a.SHPPHONEC, a.SHPFAXC, a.SHPEMAILC, " +
                             "c.customerId, c.customerName, c.address1, c.address2, c.address3, c.address4, c.contactName, c.telephone, c.currency, c.decimals, c.thousandSeparator, c.decimalSeparator, c.currencySymbol, f.convertRate, " +
                             "d.stockItem, d.AllowNegative, b.LINENUM, g.COIN, b.INVDISC as ORDDINVDISC, b.DISCPER as ORDDDISCPER, b.UNITPRCDEC, b.EXPDATE as LINEEXPDATE, b.PRICELIST, b.DDTLNO, b.COMPLETE as LINECOMPLETE, " +
                             "b.QTYSHPTODT, a.SHIPTO, a.SHPNAME, a.SHPADDR1, a.SHPADDR2, a.SHPADDR3, a.SHPADDR4, a.SHPCONTACT, a.SHPCITY, a.SHPSTATE, a.SHPZIP, a.SHPCOUNTRY, a.COMMENT, a.TYPE, a.SHPEMAIL, " +
                             "a.LASTSHINUM, a.REFERENCE, a.EXPDATE, a.INVDISCPER, a.INVDISCAMT, a.INVSUBTOT, a.IDISONMISC, a.DISAMTOVER, a.SHIPVIA, a.PONUMBER, a.ONHOLD " +
                             "FROM OffOEORDH a INNER JOIN OffOEORDD b on b.ORDUNIQ = a.ORDUNIQ " +
                             "INNER JOIN OfflineCustomer c on c.customerId = a.CUSTOMER " +
                             "LEFT JOIN OffOEItem d on d.itemNoNumberFormat = b.ITEM " +
                             "LEFT JOIN OffOEMISC e on e.MISCCHARGE = b.ITEM " +
                             "LEFT JOIN Offitemuomconv f on f.itemNo = d.itemNo AND f.unit = b.ORDUNIT " +
                             "LEFT JOIN OffOECOINO g on g.ORDUNIQ = a.ORDUNIQ AND g.DETAILNUM = b.DETAILNUM " +
                             "WHERE a.ORDNUMBER = @ordNo ORDER BY b.LINENUM ";
                }
                else if (trantp == (int)TranTypeCode.OE_SHIPMENT)
                {
                    // For a shipment, QTYORDERED holds the shipped quantity and ORIGQTY holds the
                    // quantity ordered. The order header is joined to get TYPE, and ONHOLD is
                    // fixed at 0.
                    strSQL = "SELECT 1 AS TRANTP, b.LINETYPE, b.EXTSHIMISC, b.MISCCHARGE, a.SHINUMBER as DOCNUM, a.ORDNUMBER as LinkedDoc, b.DETAILNUM, b.ITEM, b.PRICEOVER, b.[DESC], b.LOCATION, b.ORDUNIT, b.PRICEUNIT, " +
                             "b.QTYSHIPPED as QTYORDERED, b.ORDQTYORD as ORIGQTY, b.SHIDISC as INVDISC, b.DISCPER, b.PRIUNTPRC, b.DtlSHIPVIA, b.QTYCOMMIT, b.UNITPRICE, b.PRIBASPRC, " +
                             "a.SHINETNOTX as INVNETNOTX, a.SHINETWTX as INVNETWTX, a.SHIETAXTOT as INVETAXTOT, (b.EXTSHIMISC - b.SHIDISC) as EDCMISC, f.hasLot as LOTITEM, f.hasSerial as SERIALNO, a.SHIUNIQ as ORDUNIQ, " +
                             "a.SHIDATE as TDATE, e.IDTAXREGI1, a.SHIDISCPER as INVDISCPER, a.SHIDISCAMT as INVDISCAMT, a.SHISUBTOT as INVSUBTOT, a.SDISONMISC as IDISONMISC, a.DISAMTOVER, b.TRATE1, a.LOCATION as hLOCATION, " +
                             "a.SALESPER1, a.SALESPER2, a.SALESPER3, a.SALESPER4, a.SALESPER5, a.SALES1NAME, a.SALES2NAME, a.SALES3NAME, a.SALES4NAME, a.SALES5NAME, a.SALESPLT1, a.SALESPLT2, a.SALESPLT3, a.SALESPLT4, a.SALESPLT5, a.SHPPHONE, a.SHPFAX, a.SHPPHONEC, a.SHPFAXC, a.SHPEMAILC, " +
                             "e.customerId, e.customerName, e.address1, e.address2, e.address3, e.address4, e.contactName, e.telephone, e.currency, e.decimals, e.thousandSeparator, e.decimalSeparator, e.currencySymbol, h.convertRate, f.stockItem, f.AllowNegative, b.LINENUM, i.COIN, b.UNITPRCDEC, " +
                             "b.EXPDATE as LINEEXPDATE, b.PRICELIST, b.DDTLNO, b.COMPLETE as LINECOMPLETE, a.SHIPTO, a.SHPNAME, a.SHPADDR1, a.SHPADDR2, a.SHPADDR3, a.SHPADDR4, a.SHPCONTACT, a.SHPCITY, a.SHPSTATE, a.SHPZIP, a.SHPCOUNTRY, a.COMMENT, a.SHPEMAIL, " +
                             "a.REFERENCE, a.EXPDATE, a.SHIPVIA, a.PONUMBER, c.TYPE, 0 as ONHOLD " +
                             "FROM OffOESHIH a INNER JOIN OffOESHID b on b.SHIUNIQ = a.SHIUNIQ " +
                             "INNER JOIN OffOEORDH c on c.ORDNUMBER = a.ORDNUMBER " +
                             "INNER JOIN OfflineCustomer e on e.customerId = a.CUSTOMER " +
                             "LEFT JOIN OffOEItem f on f.itemNoNumberFormat = b.ITEM " +
                             "LEFT JOIN OffOEMISC g on g.MISCCHARGE = b.ITEM " +
                             "LEFT JOIN Offitemuomconv h on h.itemNo = f.itemNo AND h.unit = b.ORDUNIT " +
                             "LEFT JOIN OffOECOINS i on i.SHIUNIQ = a.SHIUNIQ AND i.DETAILNUM = b.DETAILNUM " +
                             "WHERE a.ORDNUMBER = @ordNo AND a.SHINUMBER = @docNo ORDER BY b.LINENUM ";
                }
                else if (trantp == (int)TranTypeCode.OE_INVOICE)
                {
                    // An invoice is tied back to its order through its shipment. Ship-to email and
                    // TYPE come from the order header.
                    strSQL = "SELECT 2 AS TRANTP, b.LINETYPE, b.EXTINVMISC, b.MISCCHARGE, a.INVNUMBER as DOCNUM, a.SHINUMBER as LinkedDoc, b.DETAILNUM, b.ITEM, b.PRICEOVER, b.[DESC], b.LOCATION, b.ORDUNIT, b.PRICEUNIT, " +
                             "b.QTYSHIPPED as QTYORDERED, b.ORDQTYORD as ORIGQTY, b.INVDISC, b.DISCPER, b.PRIUNTPRC, b.DtlSHIPVIA, b.QTYCOMMIT, b.UNITPRICE, b.PRIBASPRC, " +
                             "a.INVNETNOTX, a.INVNETWTX, a.INVETAXTOT, (b.EXTINVMISC - b.INVDISC) as EDCMISC, h.hasLot as LOTITEM, h.hasSerial as SERIALNO, a.INVUNIQ as ORDUNIQ, a.INVDATE as TDATE, " +
                             "g.IDTAXREGI1, a.INVDISCPER, a.INVDISCAMT, a.INVSUBTOT, a.IDISONMISC, a.DISAMTOVER, b.TRATE1, a.LOCATION as hLOCATION, a.SALESPER1, a.SALESPER2, a.SALESPER3, a.SALESPER4, a.SALESPER5, " +
                             "a.SALES1NAME, a.SALES2NAME, a.SALES3NAME, a.SALES4NAME, a.SALES5NAME, a.SALESPLT1, a.SALESPLT2, a.SALESPLT3, a.SALESPLT4, a.SALESPLT5, a.SHPPHONE, a.SHPFAX, a.SHPPHONEC, a.SHPFAXC, a.SHPEMAILC, " +
                             "g.customerId, g.customerName, g.address1, g.address2, g.address3, g.address4, g.contactName, g.telephone, g.currency, g.decimals, g.thousandSeparator, g.decimalSeparator, g.currencySymbol, j.convertRate, " +
                             "h.stockItem, h.AllowNegative, b.LINENUM, k.COIN, b.UNITPRCDEC, b.PRICELIST, b.DDTLNO, a.SHIPTO, a.SHPNAME, a.SHPADDR1, a.SHPADDR2, a.SHPADDR3, a.SHPADDR4, " +
                             "a.SHPCONTACT, a.SHPCITY, a.SHPSTATE, a.SHPZIP, a.SHPCOUNTRY, a.COMMENT, e.SHPEMAIL, a.REFERENCE, a.PONUMBER, e.TYPE, 0 as ONHOLD " +
                             "FROM OffOEINVH a INNER JOIN OffOEINVD b on b.INVUNIQ = a.INVUNIQ " +
                             "INNER JOIN OffOESHIH c on c.SHINUMBER = a.SHINUMBER " +
                             "INNER JOIN OffOEORDH e on e.ORDNUMBER = c.ORDNUMBER " +
                             "INNER JOIN OfflineCustomer g on g.customerId = a.CUSTOMER " +
                             "LEFT JOIN OffOEItem h on h.itemNoNumberFormat = b.ITEM " +
                             "LEFT JOIN OffOEMISC i on i.MISCCHARGE = b.ITEM " +
                             "LEFT JOIN Offitemuomconv j on j.itemNo = h.itemNo AND j.unit = b.ORDUNIT " +
                             "LEFT JOIN OffOECOINI k on k.INVUNIQ = a.INVUNIQ AND k.DETAILNUM = b.DETAILNUM " +
                             "WHERE a.ORDNUMBER = @ordNo AND a.INVNUMBER = @docNo ORDER BY b.LINENUM ";
                }

                // Every table read in this method sits in the database file at
                // OfflineCustomer.dbpath(), and every command below shares the one connection
                // built here.
                var connectionString = "Data Source=" + OfflineCustomer.dbpath();
                var connection = new SqliteConnection(connectionString);
                var command = new SqliteCommand(strSQL, connection);
                // The order query has no @docNo, and SQLite ignores extra parameters. A null
                // number becomes an empty string, which matches no document, so no line rows are
                // added.
                command.Parameters.AddWithValue("@ordNo", strOEOrderNo ?? "");
                command.Parameters.AddWithValue("@docNo", ShipOrInvNum ?? "");
                // Opened once. The line reader stays open while the per-line credit-note, options,
                // lot and serial commands run on this same connection.
                connection.Open();
                var reader = command.ExecuteReader();

                while (reader.Read())
                {
                    //Fix issues related to data loading if lines are complete - line items that are completed should not be loaded all in regular transaction
                    if (((trantp == (int)TranTypeCode.OE_ORDER || trantp == (int)TranTypeCode.OE_SHIPMENT) && (Convert.ToInt32(reader["LINECOMPLETE"]) == 0 ||
                         isEdit)) || trantp == (int)TranTypeCode.OE_INVOICE)
                    {
                        // Store Item Numbers in a list to be used later
                        if (!string.IsNullOrEmpty(reader["ITEM"].ToString().Trim()))
                        {
                            // Duplicates are kept and blank item numbers are left out, so the UOM
                            // query later gets one OR term per non-blank accepted line.
                            lstItems.Add(reader["ITEM"].ToString().Trim());
                        }
                        // Every column of the new row is null until set. The row joins the table
                        // only after the credit-note check, so a failure partway through this line
                        // adds no partial row for it.
                        DataRow dr = dtOEshipmentInfo.NewRow();
                        // The customer code is kept from the last line read. The payment queries
                        // below use it.
                        strCustCode = reader["customerId"].ToString().Trim();
                        dr["CustNo"] = reader["customerId"].ToString().Trim();
                        dr["CustName"] = reader["customerName"].ToString().Trim();
                        dr["CustAddr1"] = reader["address1"].ToString().Trim();
                        dr["CustAddr2"] = reader["address2"].ToString().Trim();
                        dr["CustAddr3"] = reader["address3"].ToString().Trim();
                        dr["CustAddr4"] = reader["address4"].ToString().Trim();
                        dr["ContactName"] = reader["contactName"].ToString().Trim();
                        dr["Telephone"] = reader["telephone"].ToString().Trim();
                        dr["Currency"] = reader["currency"].ToString().Trim();
                        dr["Decimals"] = reader["decimals"].ToString().Trim();
                        dr["item_no"] = reader["ITEM"].ToString().Trim();
                        dr["item_desc"] = reader["DESC"].ToString().Trim();
                        dr["lbl_Location"] = reader["LOCATION"].ToString().Trim();
                        dr["uom"] = reader["ORDUNIT"].ToString().Trim();
                        dr["pricing_uom"] = reader["PRICEUNIT"].ToString().Trim();
                        // The QTYORDERED alias is the ordered quantity on an order, and the
                        // shipped quantity on a shipment or invoice line.
                        dr["s_QTY"] = Convert.ToDouble(reader["QTYORDERED"]);
                        // These are placeholders. The real line discount values are set further
                        // down from INVDISC and DISCPER.
                        dr["disAmt"] = 0;
                        dr["disPer"] = 0;

                        // u_px is PRIUNTPRC, while PriceIncludedDist further down compares
                        // UNITPRICE with PRIBASPRC instead.
                        dr["u_px"] = Convert.ToDouble(reader["PRIUNTPRC"]);
                        dr["ext_px"] = Convert.ToDouble(reader["EDCMISC"]);
                        dr["customer"] = reader["customerId"].ToString().Trim();
                        // The header net, gross and tax amounts of the loaded document repeat on
                        // every line row. The totals across the whole order are kept apart in
                        // NETNOTXTotal, ETAXTOTTotal and NETWTXTotal on row 0.
                        dr["INVNETNOTX"] = Convert.ToDouble(reader["INVNETNOTX"]);
                        dr["INVNETWTX"] = Convert.ToDouble(reader["INVNETWTX"]);
                        dr["Taxtotal"] = Convert.ToDouble(reader["INVETAXTOT"]);
                        // The payment columns start blank or 0 here. The payment loop after the
                        // line reader fills them from row 0 onward, whatever line sits on that
                        // row.
                        dr["PaymentCode"] = "";
                        dr["PaymentNo"] = "";
                        dr["PaymentAmt"] = 0;
                        dr["PaymentInvoice"] = reader["DOCNUM"].ToString().Trim();
                        // A placeholder. The final PostFlag for this row is set after the TYPE
                        // check further down.
                        dr["PostFlag"] = 0;
                        // Set to 0 when the item has no conversion row for the ordered unit.
                        dr["convfactor"] = reader.IsDBNull(reader.GetOrdinal("convertRate")) ? 0 : Convert.ToDouble(reader["convertRate"]);
                        // Convert.ToBoolean turns the SQLite integer into true for any nonzero
                        // value and throws on a database null, so PRICEOVER must be present on
                        // every line.
                        dr["Priceover"] = Convert.ToBoolean(reader["PRICEOVER"]);
                        // AllowNegative is null when the LEFT JOIN finds no OffOEItem row for the
                        // line's item, and false is used then.
                        dr["AllowNegative"] = !reader.IsDBNull(reader.GetOrdinal("AllowNegative")) ? Convert.ToBoolean(reader["AllowNegative"]) : false;
                        dr["price_list"] = reader["PRICELIST"].ToString().Trim();
                        dr["KittingNo"] = reader["DDTLNO"].ToString().Trim();
                        // Only line type "1" reads stockItem. Other line types get false without
                        // touching the item join, which may be null for them.
                        if (reader["LINETYPE"].ToString().Trim() == "1")
                        {
                            // For type "1" lines, stockItem must not be null, because
                            // Convert.ToBoolean throws on a database null. That means the line's
                            // item needs an OffOEItem row.
                            dr["isStockItem"] = Convert.ToBoolean(reader["stockItem"]);
                        }
                        else
                        {
                            dr["isStockItem"] = false;
                        }
                        // TRANTP comes from the literal 0, 1 or 2 in the chosen query, so it
                        // always matches trantp at this point.
                        iTrantp = Convert.ToInt32(reader["TRANTP"]);

                        if (iTrantp == (int)TranTypeCode.OE_ORDER)
                        {
                            // Only orders set qtyShpToDt, so it stays null on shipment and invoice
                            // rows.
                            dr["qtyShpToDt"] = Convert.ToDouble(reader["QTYSHPTODT"]);
                        }
                        // ShipNo is the invoice's shipment, the shipment's own number, or the
                        // order's last shipment number. The shipment lot and serial queries filter
                        // on it.
                        if (iTrantp == (int)TranTypeCode.OE_INVOICE)
                        {
                            dr["ShipNo"] = reader["LinkedDoc"].ToString().Trim();
                        }
                        else if (iTrantp == (int)TranTypeCode.OE_SHIPMENT)
                        {
                            dr["ShipNo"] = reader["DOCNUM"].ToString().Trim();
                        }
                        else
                        {
                            // A null LASTSHINUM, as for an order with no shipment, becomes an
                            // empty string, since a database null gives empty text.
                            dr["ShipNo"] = reader["LASTSHINUM"].ToString().Trim();
                        }
                        dr["lineType"] = reader["LINETYPE"].ToString().Trim();
                        dr["lineno"] = reader["LINENUM"].ToString().Trim();
                        if (trantp == (int)TranTypeCode.OE_ORDER || trantp == (int)TranTypeCode.OE_SHIPMENT)
                        {
                            // The invoice query has no SHIPVIA, EXPDATE or LINEEXPDATE columns, so
                            // shipVia, expectedShipDate and lineExpectedShipDate stay null on
                            // invoice rows.
                            dr["shipVia"] = reader["SHIPVIA"].ToString().Trim();
                            dr["orduniq"] = reader["ORDUNIQ"].ToString().Trim();
                            dr["expectedShipDate"] = reader["EXPDATE"].ToString().Trim();
                            dr["reference"] = reader["REFERENCE"].ToString().Trim();
                            dr["lineExpectedShipDate"] = reader["LINEEXPDATE"].ToString().Trim();
                        }
                        if (trantp == (int)TranTypeCode.OE_INVOICE)
                        {
                            // Invoices get orduniq and reference, but no ship via or ship dates.
                            dr["orduniq"] = reader["ORDUNIQ"].ToString().Trim();
                            dr["reference"] = reader["REFERENCE"].ToString().Trim();
                        }
                        // ORDDATE, SHIDATE or INVDATE, depending on the query, kept as text rather
                        // than parsed.
                        dr["trandate"] = reader["TDATE"].ToString().Trim();
                        dr["idtaxreg"] = reader["IDTAXREGI1"].ToString().Trim();
                        dr["INVDISCPER"] = Convert.ToDouble(reader["INVDISCPER"]);
                        dr["INVDISCAMT"] = Convert.ToDouble(reader["INVDISCAMT"]);
                        dr["INVSUBTOT"] = Convert.ToDouble(reader["INVSUBTOT"]);
                        dr["IDISONMISC"] = Convert.ToInt32(reader["IDISONMISC"]);
                        dr["DISAMTOVER"] = Convert.ToInt32(reader["DISAMTOVER"]);
                        // Only TRATE1 of the line is kept.
                        dr["TRate"] = Convert.ToDouble(reader["TRATE1"]);
                        // Overwrites the orduniq set above, so every document type gets it. For
                        // shipments and invoices it holds SHIUNIQ or INVUNIQ.
                        dr["orduniq"] = reader["ORDUNIQ"].ToString().Trim();
                        // When the line's item has no OffOEItem row, LOTITEM and SERIALNO are
                        // null. That gives 0, so no lot or serial query runs for the line.
                        dr["CheckIfLot"] = reader.IsDBNull(reader.GetOrdinal("LOTITEM")) ? 0 : Convert.ToInt32(reader["LOTITEM"]);
                        dr["CheckIfSerial"] = reader.IsDBNull(reader.GetOrdinal("SERIALNO")) ? 0 : Convert.ToInt32(reader["SERIALNO"]);
                        dr["Location"] = reader["LOCATION"].ToString().Trim();
                        // Location and lbl_Location both hold the line's location, while HLocation
                        // holds the location from the document header.
                        dr["HLocation"] = reader["hLOCATION"].ToString().Trim();
                        dr["detailnum"] = reader["DETAILNUM"].ToString().Trim();
                        dr["misccharge"] = reader["MISCCHARGE"].ToString().Trim();
                        // The line's UNITPRCDEC text, which the int column converts when assigned.
                        dr["PriceDecimals"] = reader["UNITPRCDEC"].ToString().Trim();
                        dr["poNumber"] = reader["PONUMBER"].ToString().Trim();
                        dr["lineShipVia"] = reader["DtlSHIPVIA"].ToString().Trim();
                        dr["qtyCommit"] = Convert.ToDouble(reader["QTYCOMMIT"]);
                        dr["OriginalQty"] = Convert.ToDouble(reader["ORIGQTY"]);
                        // The percentage by which the unit price is below the base price. For
                        // example, a base of 50 and a unit price of 45 gives 10. A base of 0 makes
                        // this double division give infinity or NaN.
                        dr["PriceIncludedDist"] = (((Convert.ToDouble(reader["PRIBASPRC"])) - (Convert.ToDouble(reader["UNITPRICE"]))) / (Convert.ToDouble(reader["PRIBASPRC"])) * 100);

                        // Only order and shipment queries return LINECOMPLETE. Invoice lines are
                        // reported as not complete.
                        if (trantp < (int)TranTypeCode.OE_INVOICE)
                        {
                            // Convert.ToInt32 needs a non-null LINECOMPLETE on every order and
                            // shipment line.
                            dr["LineComplete"] = Convert.ToInt32(reader["LINECOMPLETE"]);
                        }
                        else
                        {
                            dr["LineComplete"] = 0;
                        }

                        // COIN comes from the per-line comment table by a LEFT JOIN. A missing
                        // comment reads as a database null whose text is empty, so item_comment
                        // becomes an empty string.
                        if (!string.IsNullOrEmpty(reader["COIN"].ToString().Trim()))
                        {
                            dr["item_comment"] = reader["COIN"].ToString().Trim();
                        }
                        else dr["item_comment"] = "";
                        dr["price_list"] = reader["PRICELIST"].ToString().Trim();
                        dr["override"] = Convert.ToBoolean(reader["PRICEOVER"]);
                        // These replace the zero placeholders set earlier. For shipments, INVDISC
                        // is the SHIDISC alias.
                        dr["disAmt"] = Convert.ToDouble(reader["INVDISC"]);
                        dr["disPer"] = Convert.ToDouble(reader["DISCPER"]);
                        dr["cursymbol"] = reader["currencySymbol"].ToString().Trim();
                        // The ship-to code, name, address and contact come from the header of the
                        // loaded document in all three queries.
                        dr["shipToCode"] = reader["SHIPTO"].ToString().Trim();
                        dr["shiptoname"] = reader["SHPNAME"].ToString().Trim();
                        dr["shiptoaddr1"] = reader["SHPADDR1"].ToString().Trim();
                        dr["shiptoaddr2"] = reader["SHPADDR2"].ToString().Trim();
                        dr["shiptoaddr3"] = reader["SHPADDR3"].ToString().Trim();
                        dr["shiptoaddr4"] = reader["SHPADDR4"].ToString().Trim();
                        dr["shiptocontact"] = reader["SHPCONTACT"].ToString().Trim();
                        dr["shiptocity"] = reader["SHPCITY"].ToString().Trim();
                        dr["shiptostate"] = reader["SHPSTATE"].ToString().Trim();
                        dr["shiptopostal"] = reader["SHPZIP"].ToString().Trim();
                        dr["shiptocountry"] = reader["SHPCOUNTRY"].ToString().Trim();
                        dr["comment"] = reader["COMMENT"].ToString().Trim();
                        dr["decsep"] = reader["decimalSeparator"].ToString().Trim();
                        dr["thousep"] = reader["thousandSeparator"].ToString().Trim();
                        dr["ShipToEmail"] = reader["SHPEMAIL"].ToString().Trim();
                        dr["onHold"] = Convert.ToInt32(reader["ONHOLD"]);

                        //Sales person details
                        dr["SALESPER1"] = reader["SALESPER1"].ToString().Trim();
                        dr["SALESPER2"] = reader["SALESPER2"].ToString().Trim();
                        dr["SALESPER3"] = reader["SALESPER3"].ToString().Trim();
                        dr["SALESPER4"] = reader["SALESPER4"].ToString().Trim();
                        dr["SALESPER5"] = reader["SALESPER5"].ToString().Trim();
                        dr["SALES1NAME"] = reader["SALES1NAME"].ToString().Trim();
                        dr["SALES2NAME"] = reader["SALES2NAME"].ToString().Trim();
                        dr["SALES3NAME"] = reader["SALES3NAME"].ToString().Trim();
                        dr["SALES4NAME"] = reader["SALES4NAME"].ToString().Trim();
                        dr["SALES5NAME"] = reader["SALES5NAME"].ToString().Trim();
                        dr["SALESPLT1"] = Convert.ToDouble(reader["SALESPLT1"]);
                        dr["SALESPLT2"] = Convert.ToDouble(reader["SALESPLT2"]);
                        dr["SALESPLT3"] = Convert.ToDouble(reader["SALESPLT3"]);
                        dr["SALESPLT4"] = Convert.ToDouble(reader["SALESPLT4"]);
                        dr["SALESPLT5"] = Convert.ToDouble(reader["SALESPLT5"]);

                        // SHPPHONE, SHPFAX and the contact versions ending in C come from the
                        // header of the loaded document in all three queries.
                        dr["SHPPHONE"] = reader["SHPPHONE"].ToString().Trim();
                        dr["SHPFAX"] = reader["SHPFAX"].ToString().Trim();
                        dr["SHPPHONEC"] = reader["SHPPHONEC"].ToString().Trim();
                        dr["SHPFAXC"] = reader["SHPFAXC"].ToString().Trim();
                        dr["SHPEMAILC"] = reader["SHPEMAILC"].ToString().Trim();

                        // An order whose header TYPE is "4" is flagged 3 instead of 0. Only orders
                        // go through this, because iTrantp is 0 only for them.
                        if (iTrantp == 0 && reader["TYPE"].ToString().Trim() == "4")
                        {
                            // iTrantp is set again from TRANTP on the next reader row, so the 3
                            // lasts only for this line's PostFlag and its lot and serial checks.
                            iTrantp = 3;
                        }
                        dr["PostFlag"] = iTrantp;
                        // The same variable is reused for this line. After the credit-note query
                        // it may be replaced by the lot query, and then by the serial query.
                        string strOECRDQry = string.Empty;
                        // The credit-note flag is true when any credit note header exists for the
                        // order. For an invoice it must also match the invoice number. The query
                        // runs once per line and gives the same answer each time.
                        if (trantp == (int)TranTypeCode.OE_INVOICE)
                        {
                            strOECRDQry = " SELECT * from OffOECRDH WHERE ORDNUMBER = @ordNo AND INVNUMBER = @docNo";
                        }
                        else
                        {
                            strOECRDQry = " SELECT * from OffOECRDH WHERE ORDNUMBER = @ordNo";
                        }
                        // Runs while the line reader is still open on the same connection. Both
                        // parameters are bound, and the order-only text simply has no @docNo.
                        var OECRDCustCmd = new SqliteCommand(strOECRDQry, connection);
                        OECRDCustCmd.Parameters.AddWithValue("@ordNo", strOEOrderNo ?? "");
                        OECRDCustCmd.Parameters.AddWithValue("@docNo", ShipOrInvNum ?? "");
                        var OECRDCustReader = OECRDCustCmd.ExecuteReader();
                        DataTable dtCre = new DataTable();
                        // Load reads every matching credit note header, and only the row count is
                        // used.
                        dtCre.Load(OECRDCustReader);
                        if (dtCre.Rows.Count >= 1)
                        {
                            dr["creditnoteflag"] = true;
                        }
                        else
                        {
                            dr["creditnoteflag"] = false;
                        }

                        dtOEshipmentInfo.Rows.Add(dr);
                        bool lotflag = false;
                        bool serialflag = false;
                        // SALCQTYORD and LALCQTYORD decide whether serials and lots are loaded for
                        // orders. Only the first options row is read. If there is none, both stay
                        // false.
                        var optionquery = "SELECT * FROM OffICOPT";
                        var optionCmd = new SqliteCommand(optionquery, connection);
                        var optionreader = optionCmd.ExecuteReader();
                        // Read again for each line. SALCQTYORD and LALCQTYORD must be non-null,
                        // because Convert.ToBoolean throws on a database null.
                        if (optionreader.Read())
                        {
                            serialflag = Convert.ToBoolean(optionreader["SALCQTYORD"]);
                            lotflag = Convert.ToBoolean(optionreader["LALCQTYORD"]);
                        }

                        // Lots are always loaded for shipments and invoices. For orders they are
                        // loaded only when the lot option is on. The row's own detail number, an
                        // int, is put into the SQL.
                        if (Convert.ToInt32(dr["CheckIfLot"]) == 1)
                        {
                            // Marks that a lot query was chosen for this line. It guards the read
                            // below.
                            bool hasrecord = false;
                            // The branch follows iTrantp, not trantp. A TYPE 4 order, where
                            // iTrantp is 3, matches none of the three branches.
                            if (iTrantp == (int)TranTypeCode.OE_ORDER)
                            {
                                if (lotflag == true)
                                {
                                    // Order lots are reached through the order header's ORDUNIQ
                                    // and matched on the order number plus this line's detail
                                    // number.
                                    strOECRDQry = " SELECT a.LOTNUMF, a.QTY, a.DETAILNUM, a.ORDUNIT, a.FMTITEMNO, a.LOCATION, a.STOCKDATE, a.EXPIRYDATE " +
                                                  " FROM OffOEORDDL a " +
                                                  " INNER JOIN OffOEORDH c on c.ORDUNIQ = a.ORDUNIQ " +
                                                  " WHERE c.ORDNUMBER = @ordNo AND a.DETAILNUM = " + dr["detailnum"];
                                    hasrecord = true;
                                }
                            }
                            else if (iTrantp == (int)TranTypeCode.OE_SHIPMENT)
                            {
                                // Shipment lots use this row's ShipNo, which for a shipment is its
                                // own number.
                                strOECRDQry = " SELECT a.LOTNUMF, a.QTY, a.DETAILNUM, a.ORDUNIT, a.FMTITEMNO, a.LOCATION, a.STOCKDATE, a.EXPIRYDATE " +
                                              " FROM OffOESHIDL a " +
                                              " INNER JOIN OffOESHIH c on c.SHIUNIQ = a.SHIUNIQ " +
                                              " WHERE c.SHINUMBER = @shipNo AND a.DETAILNUM = " + dr["detailnum"];
                                hasrecord = true;
                            }
                            else if (iTrantp == (int)TranTypeCode.OE_INVOICE)
                            {
                                // Invoice lots join OffOEINVDL to OffOEINVH by INVUNIQ and match
                                // on the invoice number.
                                strOECRDQry = " SELECT a.LOTNUMF, a.QTY, a.DETAILNUM, a.ORDUNIT, a.FMTITEMNO, a.LOCATION, a.STOCKDATE, a.EXPIRYDATE " +
                                              " FROM OffOEINVDL a " +
                                              " INNER JOIN OffOEINVH c on c.INVUNIQ = a.INVUNIQ " +
                                              " WHERE c.INVNUMBER = @invNo AND a.DETAILNUM = " + dr["detailnum"];
                                hasrecord = true;
                            }

                            // When hasrecord is false, strOECRDQry still holds the text of the
                            // last query chosen, so that text runs here and its reader is left
                            // unread.
                            OECRDCustCmd = new SqliteCommand(strOECRDQry, connection);
                            OECRDCustCmd.Parameters.AddWithValue("@ordNo", strOEOrderNo ?? "");
                            OECRDCustCmd.Parameters.AddWithValue("@docNo", ShipOrInvNum ?? "");
                            // Binds all four parameters whatever the query. Shipment lots match on
                            // ShipNo, and invoice lots match on PaymentInvoice, which holds the
                            // invoice number.
                            OECRDCustCmd.Parameters.AddWithValue("@shipNo", dr["ShipNo"].ToString());
                            OECRDCustCmd.Parameters.AddWithValue("@invNo", dr["PaymentInvoice"].ToString());
                            OECRDCustReader = OECRDCustCmd.ExecuteReader();

                            // If no query was chosen (an order with the option off, or PostFlag
                            // 3), the reader is not read and no lots are added.
                            if (hasrecord)
                            {
                                while (OECRDCustReader.Read())
                                {
                                    // The array follows dtLotInfo's column order: lot number,
                                    // quantity, detail number, unit, item, location, stock date
                                    // and expiry date.
                                    dtLotInfo.Rows.Add(new object[] { OECRDCustReader["LOTNUMF"].ToString().Trim(), Convert.ToDouble(OECRDCustReader["QTY"]),
                                      Convert.ToInt32(OECRDCustReader["DETAILNUM"]), OECRDCustReader["ORDUNIT"].ToString().Trim(), OECRDCustReader["FMTITEMNO"].ToString().Trim(),
                                      OECRDCustReader["LOCATION"].ToString().Trim(), OECRDCustReader["STOCKDATE"].ToString().Trim(), OECRDCustReader["EXPIRYDATE"].ToString().Trim()});
                                }
                            }
                        }
                        // Same rules as lots, using the serial option and the serial tables.
                        if (Convert.ToInt32(dr["CheckIfSerial"]) == 1)
                        {
                            bool hasrecord = false;
                            if (iTrantp == (int)TranTypeCode.OE_ORDER)
                            {
                                if (serialflag == true)
                                {
                                    strOECRDQry = " SELECT a.SERIALNUMF, a.DETAILNUM, a.ORDUNIT, a.FMTITEMNO, a.LOCATION, a.STOCKDATE, a.EXPIRYDATE " +
                                                 " FROM OffOEORDDS a " +
                                                 " INNER JOIN OffOEORDH c on c.ORDUNIQ = a.ORDUNIQ " +
                                                 " WHERE c.ORDNUMBER = @ordNo AND a.DETAILNUM = " + dr["detailnum"];
                                    hasrecord = true;
                                }
                            }
                            else if (iTrantp == (int)TranTypeCode.OE_SHIPMENT)
                            {
                                strOECRDQry = " SELECT a.SERIALNUMF, a.DETAILNUM, a.ORDUNIT, a.FMTITEMNO, a.LOCATION, a.STOCKDATE, a.EXPIRYDATE " +
                                             " FROM OffOESHIDS a " +
                                             " INNER JOIN OffOESHIH c on c.SHIUNIQ = a.SHIUNIQ " +
                                             " WHERE c.SHINUMBER = @shipNo AND a.DETAILNUM = " + dr["detailnum"];
                                hasrecord = true;
                            }
                            else if (iTrantp == (int)TranTypeCode.OE_INVOICE)
                            {
                                strOECRDQry = " SELECT a.SERIALNUMF, a.DETAILNUM, a.ORDUNIT, a.FMTITEMNO, a.LOCATION, a.STOCKDATE, a.EXPIRYDATE " +
                                             " FROM OffOEINVDS a " +
                                             " INNER JOIN OffOEINVH c on c.INVUNIQ = a.INVUNIQ " +
                                             " WHERE c.INVNUMBER = @invNo AND a.DETAILNUM = " + dr["detailnum"];
                                hasrecord = true;
                            }

                            OECRDCustCmd = new SqliteCommand(strOECRDQry, connection);
                            OECRDCustCmd.Parameters.AddWithValue("@ordNo", strOEOrderNo ?? "");
                            OECRDCustCmd.Parameters.AddWithValue("@docNo", ShipOrInvNum ?? "");
                            OECRDCustCmd.Parameters.AddWithValue("@shipNo", dr["ShipNo"].ToString());
                            OECRDCustCmd.Parameters.AddWithValue("@invNo", dr["PaymentInvoice"].ToString());
                            OECRDCustReader = OECRDCustCmd.ExecuteReader();

                            if (hasrecord)
                            {
                                while (OECRDCustReader.Read())
                                {
                                    // Same idea as lots, in dtSerialInfo's column order: serial
                                    // number, detail number, unit, item, location and the two
                                    // dates. Serial rows carry no quantity.
                                    dtSerialInfo.Rows.Add(new object[] { OECRDCustReader["SERIALNUMF"].ToString().Trim(), Convert.ToInt32(OECRDCustReader["DETAILNUM"]),
                                      OECRDCustReader["ORDUNIT"].ToString().Trim(), OECRDCustReader["FMTITEMNO"].ToString().Trim(),
                                      OECRDCustReader["LOCATION"].ToString().Trim(), OECRDCustReader["STOCKDATE"].ToString().Trim(), OECRDCustReader["EXPIRYDATE"].ToString().Trim()});
                                }
                            }
                        }
                    }
                }

                // Lists every document under the order: the order, its shipments, and invoices
                // reached through a shipment. The UNION also drops exact duplicate rows.
                string strDocQry = "SELECT 0 AS TRANTP, a.ORDNUMBER as DOCNUM, a.INVNETNOTX, a.INVETAXTOT, a.INVNETWTX " +
                                    " FROM OffOEORDH a " +
                                    " WHERE a.ORDNUMBER = @ordNo UNION " +
                                    " SELECT 1 AS TRANTP, a.SHINUMBER as DOCNUM, a.SHINETNOTX as INVNETNOTX, a.SHIETAXTOT as INVETAXTOT, a.SHINETWTX as INVNETWTX " +
                                    " FROM OffOESHIH a " +
                                    " INNER JOIN OffOEORDH c on c.ORDNUMBER = a.ORDNUMBER " +
                                    " WHERE a.ORDNUMBER = @ordNo UNION " +
                                    " SELECT 2 AS TRANTP, a.INVNUMBER as DOCNUM, a.INVNETNOTX, a.INVETAXTOT, a.INVNETWTX " +
                                    " FROM OffOEINVH a " +
                                    " INNER JOIN OffOESHIH c on c.SHINUMBER = a.SHINUMBER " +
                                    " INNER JOIN OffOEORDH e on e.ORDNUMBER = c.ORDNUMBER " +
                                    " WHERE a.ORDNUMBER = @ordNo";

                // Runs after the line reader is used up. Only @ordNo is bound, since every branch
                // of the UNION filters on the order number.
                var docCmd = new SqliteCommand(strDocQry, connection);
                docCmd.Parameters.AddWithValue("@ordNo", strOEOrderNo ?? "");
                var docReader = docCmd.ExecuteReader();
                while (docReader.Read())
                {
                    // TRANTP here is the literal 0, 1 or 2 of each UNION branch, stored as
                    // doctype.
                    dtDocumentInfo.Rows.Add(new object[] { docReader["DOCNUM"].ToString().Trim(), Convert.ToInt32(docReader["TRANTP"]) });
                }

                // Payments are written into the main rows in the order of documents and then
                // payment rows. The counter does not reset between documents, so payments for
                // later documents follow those of earlier ones.
                foreach (DataRow dritem in dtDocumentInfo.Rows)
                {
                    string PaymentQry = string.Empty;
                    //get Non invoice payment info based on IDINVCMTCH of OffNonInvPaymentInfo table
                    PaymentQry = " SELECT CODEPAYM, DOCNBR, AMTRMITTC, DATERMIT, IDRMIT " +
                                       " FROM OffNonInvPaymentInfo a " +
                                       " WHERE a.IDINVCMTCH = @docNo AND a.IDCUST = @custCode";

                    //if doctype = 2 that means it is invoice and getting data from OffNonInvPaymentInfo + OffInvPaymentInfo
                    if (Convert.ToInt32(dritem["doctype"].ToString()) == (int)TranTypeCode.OE_INVOICE)
                    {
                        // For an invoice, the payments applied to it through OffInvPaymentInfo are
                        // added to those matched by IDINVCMTCH. The UNION drops a payment row that
                        // is found both ways.
                        PaymentQry = PaymentQry +
                                    " UNION " +
                                    " SELECT a.CODEPAYM, a.DOCNBR, a.AMTRMITTC, a.DATERMIT, a.IDRMIT " +
                                    " FROM OffNonInvPaymentInfo a " +
                                    " INNER JOIN OffInvPaymentInfo b on b.CODEPAYM = a.CODEPYMTYP AND b.CNTBTCH = a.CNTBTCH AND b.CNTITEM = a.CNTITEM " +
                                    " WHERE b.IDINVC = @docNo AND b.IDCUST = @custCode";
                    }
                    var OECRDCustCmd1 = new SqliteCommand(PaymentQry, connection);
                    OECRDCustCmd1.Parameters.AddWithValue("@docNo", dritem["docno"].ToString());
                    // strCustCode is the customer of the last accepted line, so payments are
                    // limited to that customer. It is empty when no line was accepted.
                    OECRDCustCmd1.Parameters.AddWithValue("@custCode", strCustCode);
                    var OECRDCustReader1 = OECRDCustCmd1.ExecuteReader();
                    while (OECRDCustReader1.Read())
                    {
                        // A payment goes on an existing row while one is left. Otherwise a padding
                        // row is appended for it.
                        if (counter < dtOEshipmentInfo.Rows.Count)
                        {
                            // These overwrite the blank payment columns on line rows. A line row
                            // can therefore carry a payment that belongs to a different document
                            // than its line.
                            dtOEshipmentInfo.Rows[counter]["PaymentCode"] = OECRDCustReader1["CODEPAYM"].ToString().Trim();
                            dtOEshipmentInfo.Rows[counter]["PaymentNo"] = OECRDCustReader1["DOCNBR"].ToString().Trim();
                            dtOEshipmentInfo.Rows[counter]["PaymentAmt"] = Convert.ToDouble(OECRDCustReader1["AMTRMITTC"]);
                            dtOEshipmentInfo.Rows[counter]["PaymentDate"] = OECRDCustReader1["DATERMIT"].ToString().Trim();
                            dtOEshipmentInfo.Rows[counter]["PaymentVsDocNo"] = dritem["docno"].ToString();
                        }
                        else
                        {
                            // This is a padding row. It is filled by position: columns 24 to 27
                            // hold the payment code, number, amount and document, PostFlag is 0,
                            // convfactor is 1, and s_QTY is -1.
                            dtOEshipmentInfo.Rows.Add(new object[] { "", "", "", "", "", "", "", "", "", 0, "", "", "", "", "", -1, 0, 0, 0, 0, "", 0, 0, 0,
                                                   OECRDCustReader1["CODEPAYM"].ToString().Trim(), OECRDCustReader1["DOCNBR"].ToString().Trim(), Convert.ToDouble(OECRDCustReader1["AMTRMITTC"]),
                                                   dritem["docno"].ToString(), 0,1});
                            // The appended row has index counter, because the else branch runs
                            // only when counter equals the row count and each payment adds at most
                            // one row. For example, 2 line rows and 3 payments put payments 1 and
                            // 2 on rows 0 and 1, and payment 3 appends row 2.
                            dtOEshipmentInfo.Rows[counter]["PaymentDate"] = OECRDCustReader1["DATERMIT"].ToString().Trim();
                            dtOEshipmentInfo.Rows[counter]["PaymentVsDocNo"] = dritem["docno"].ToString();
                        }
                        dtOEshipmentInfo.Rows[counter]["PaymentCheckReceipt"] = OECRDCustReader1["IDRMIT"].ToString().Trim();
                        counter++;
                    }
                }

                // Grand totals across the order. Shipments that already have a last invoice number
                // are left out, so a shipment and its invoice are not both added in. SUM over no
                // rows gives null, so the order must exist.
                var Headers = "SELECT SUM(INVNETNOTX) as NETNOTX, SUM(INVETAXTOT) as ETAXTOT, SUM(INVNETWTX) as NETWTX FROM " +
                              "( " +
                              "SELECT 0 AS TRANTP, a.ORDNUMBER as DOCNUM, a.INVNETNOTX, a.INVETAXTOT, a.INVNETWTX " +
                              "FROM OffOEORDH a " +
                              "WHERE a.ORDNUMBER = @ordNo UNION " +
                              "SELECT 1 AS TRANTP, a.SHINUMBER as DOCNUM, a.SHINETNOTX as INVNETNOTX, a.SHIETAXTOT as INVETAXTOT, a.SHINETWTX as INVNETWTX " +
                              "FROM OffOESHIH a " +
                              "INNER JOIN OffOEORDH c on c.ORDNUMBER = a.ORDNUMBER " +
                              "WHERE a.ORDNUMBER = @ordNo AND (a.LASTINVNUM = '' OR a.LASTINVNUM is null) UNION " +
                              "SELECT 2 AS TRANTP, a.INVNUMBER as DOCNUM, a.INVNETNOTX, a.INVETAXTOT, a.INVNETWTX " +
                              "FROM OffOEINVH a " +
                              "INNER JOIN OffOESHIH c on c.SHINUMBER = a.SHINUMBER " +
                              "INNER JOIN OffOEORDH e on e.ORDNUMBER = c.ORDNUMBER " +
                              "WHERE a.ORDNUMBER = @ordNo) A ";

                var headerCmd = new SqliteCommand(Headers, connection);
                headerCmd.Parameters.AddWithValue("@ordNo", strOEOrderNo ?? "");
                var headerReader = headerCmd.ExecuteReader();
                // These stay 0 only if the reader returns no row. An aggregate query returns one
                // row whenever it succeeds.
                double netnotxtotal = 0;
                double etaxtotal = 0;
                double netwtxtotal = 0;
                if (headerReader.Read())
                {
                    netnotxtotal = Convert.ToDouble(headerReader["NETNOTX"]);
                    etaxtotal = Convert.ToDouble(headerReader["ETAXTOT"]);
                    netwtxtotal = Convert.ToDouble(headerReader["NETWTX"]);
                }

                // The totals go on row 0 only.
                if (dtOEshipmentInfo.Rows.Count > 0)
                {
                    dtOEshipmentInfo.Rows[0]["NETNOTXTotal"] = netnotxtotal;
                    dtOEshipmentInfo.Rows[0]["ETAXTOTTotal"] = etaxtotal;
                    dtOEshipmentInfo.Rows[0]["NETWTXTotal"] = netwtxtotal;
                }
                else
                {
                    // No lines and no payments: a single padding row holds the totals. Here
                    // counter is 0, because any payment would have added a row.
                    dtOEshipmentInfo.Rows.Add(new object[] { "", "", "", "", "", "", "", "", "", 0, "", "", "", "", "", -1, 0, 0, 0, 0, "", 0, 0, 0, "", "", 0, "", 0, 1 });

                    dtOEshipmentInfo.Rows[counter]["NETNOTXTotal"] = netnotxtotal;
                    dtOEshipmentInfo.Rows[counter]["ETAXTOTTotal"] = etaxtotal;
                    dtOEshipmentInfo.Rows[counter]["NETWTXTotal"] = netwtxtotal;
                }

                // The lots are spread one per row from row 0 in the order they were read, whatever
                // line they belong to. Ldetailnum links each lot back to its line.
                counter = 0;
                //Summarised Merging for lots
                if (dtLotInfo.Rows.Count > 0)
                {
                    // dtLotInfo.Rows[counter] is the same row as drfld here, since counter starts
                    // at 0 and steps once per lot.
                    foreach (DataRow drfld in dtLotInfo.Rows)
                    {
                        // Rows that already exist keep their line, payment or padding values and
                        // only gain the lot columns.
                        if (counter < dtOEshipmentInfo.Rows.Count)
                        {
                            dtOEshipmentInfo.Rows[counter]["lotnum"] = dtLotInfo.Rows[counter]["lotnum"];
                            dtOEshipmentInfo.Rows[counter]["lotqty"] = dtLotInfo.Rows[counter]["lotqty"];
                            dtOEshipmentInfo.Rows[counter]["Ldetailnum"] = dtLotInfo.Rows[counter]["detailnum"];
                            dtOEshipmentInfo.Rows[counter]["LstockDate"] = dtLotInfo.Rows[counter]["stockDate"];
                            dtOEshipmentInfo.Rows[counter]["LexpiryDate"] = dtLotInfo.Rows[counter]["expiryDate"];
                        }
                        else
                        {
                            // An extra row with every column but CustNo left null, holding only
                            // lot data.
                            dtOEshipmentInfo.Rows.Add(new object[] { "" });
                            // The new row's index equals counter, for the same reason as with
                            // appended payment rows. Example: 2 existing rows and 3 lots put lot 3
                            // on a new row 2.
                            dtOEshipmentInfo.Rows[counter]["lotnum"] = dtLotInfo.Rows[counter]["lotnum"];
                            dtOEshipmentInfo.Rows[counter]["lotqty"] = dtLotInfo.Rows[counter]["lotqty"];
                            dtOEshipmentInfo.Rows[counter]["Ldetailnum"] = dtLotInfo.Rows[counter]["detailnum"];
                            dtOEshipmentInfo.Rows[counter]["LstockDate"] = dtLotInfo.Rows[counter]["stockDate"];
                            dtOEshipmentInfo.Rows[counter]["LexpiryDate"] = dtLotInfo.Rows[counter]["expiryDate"];
                        }
                        counter++;
                    }
                }
                // Serials are spread the same way as lots, using Sdetailnum as the link to the
                // line.
                counter = 0;
                if (dtSerialInfo.Rows.Count > 0)
                {
                    foreach (DataRow drfld in dtSerialInfo.Rows)
                    {
                        if (counter < dtOEshipmentInfo.Rows.Count)
                        {
                            dtOEshipmentInfo.Rows[counter]["serialnum"] = dtSerialInfo.Rows[counter]["serialnum"];
                            dtOEshipmentInfo.Rows[counter]["Sdetailnum"] = dtSerialInfo.Rows[counter]["detailnum"];
                            dtOEshipmentInfo.Rows[counter]["SstockDate"] = dtSerialInfo.Rows[counter]["stockDate"];
                            dtOEshipmentInfo.Rows[counter]["SexpiryDate"] = dtSerialInfo.Rows[counter]["expiryDate"];
                        }
                        else
                        {
                            // These one-value rows leave s_QTY null, unlike the payment padding
                            // rows, which set it to -1.
                            dtOEshipmentInfo.Rows.Add(new object[] { "" });
                            dtOEshipmentInfo.Rows[counter]["serialnum"] = dtSerialInfo.Rows[counter]["serialnum"];
                            dtOEshipmentInfo.Rows[counter]["Sdetailnum"] = dtSerialInfo.Rows[counter]["detailnum"];
                            dtOEshipmentInfo.Rows[counter]["SstockDate"] = dtSerialInfo.Rows[counter]["stockDate"];
                            dtOEshipmentInfo.Rows[counter]["SexpiryDate"] = dtSerialInfo.Rows[counter]["expiryDate"];
                        }
                        counter++;
                    }
                }
                // PostFlag on row 0 is set again from the last line read. This covers the case
                // where padding rows replaced it, and the case of 3 for TYPE 4 orders.
                if (dtOEshipmentInfo.Rows.Count > 0)
                {
                    dtOEshipmentInfo.Rows[0]["PostFlag"] = iTrantp;
                }
                // Get UOM options based on items
                if (lstItems.Count > 0)
                {
                    // UOM options also start at row 0, on top of whatever line, payment, lot and
                    // serial values those rows already hold.
                    counter = 0;
                    string strItem = string.Empty;
                    SqliteDataReader OEUOMCustReader;
                    // Example: items A and O'B build "b.itemNoNumberFormat = 'A' OR
                    // b.itemNoNumberFormat = 'O''B' OR ", and the trailing OR is cut just after
                    // this loop.
                    foreach (var itemno in lstItems)
                    {
                        // Single quotes are doubled so item numbers can sit inside SQL string
                        // literals. Repeated items only repeat the same OR term.
                        strItem = strItem + "b.itemNoNumberFormat = '" + itemno.Replace("'", "''") + "' OR ";
                    }
                    // Removes the trailing " OR " (4 characters). The list is not empty here, so
                    // at least one term remains.
                    strItem = strItem.Substring(0, strItem.Length - 4);
                    // Gives one row per unit conversion of each listed item, with no ORDER BY, so
                    // SQLite decides the order. Example: item A with units EA and BOX and item B
                    // with EA fill three rows.
                    string strUOM = "SELECT b.itemNoNumberFormat as FMTITEMNO, a.itemNo, a.unit as UNIT, a.convertRate as CONVERSION FROM Offitemuomconv a INNER JOIN OffOEItem b on a.itemNo = b.itemNo WHERE " + strItem;
                    var OEUOMCustCmd = new SqliteCommand(strUOM, connection);
                    OEUOMCustReader = OEUOMCustCmd.ExecuteReader();
                    while (OEUOMCustReader.Read())
                    {
                        if (counter < dtOEshipmentInfo.Rows.Count)
                        {
                            dtOEshipmentInfo.Rows[counter]["UOMItem"] = OEUOMCustReader["FMTITEMNO"].ToString().Trim();
                            dtOEshipmentInfo.Rows[counter]["UOMList"] = OEUOMCustReader["UNIT"].ToString().Trim();
                            dtOEshipmentInfo.Rows[counter]["UOMConv"] = Convert.ToDouble(OEUOMCustReader["CONVERSION"]);
                        }
                        else
                        {
                            // As with lots and serials, a row appended here holds only the UOM
                            // values and an empty CustNo.
                            dtOEshipmentInfo.Rows.Add(new object[] { "" });
                            dtOEshipmentInfo.Rows[counter]["UOMItem"] = OEUOMCustReader["FMTITEMNO"].ToString().Trim();
                            dtOEshipmentInfo.Rows[counter]["UOMList"] = OEUOMCustReader["UNIT"].ToString().Trim();
                            dtOEshipmentInfo.Rows[counter]["UOMConv"] = Convert.ToDouble(OEUOMCustReader["CONVERSION"]);
                        }
                        counter++;
                    }
                }

                // Closes the one connection that every command in this method used.
                connection.Close();
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace. The method adds no handling of its own.
                throw;
            }
            // The table can have more rows than lines. Payment padding rows have s_QTY -1, and
            // rows appended for lots, serials or UOM options have an empty CustNo and nulls in the
            // other columns they do not set.
            return dtOEshipmentInfo;
        }
    }
}
