/*
 * Translates between the app's model objects and the DataTables exchanged with the server for
 * receipts, dunning letters, pricing, A/R and O/E documents, customers, printing, promotions and
 * offline posting. Most public methods forward to WSInterface or to GetofflineOrOnlineData. The
 * reading methods map the reply's rows into PaymentInfo, PricingInfo, InvoiceInfo, PostedInvoice,
 * Promotion or PaymentGatewayInfo objects; the posting methods first build a DataTable whose value
 * order must match the column lists in PostConfig. Some results go into shared static state
 * instead: the four Utility dunning collections, SalesPage_AR.errMsg, the cached server HTTPS
 * flag, the server version and the WSInterface timeout. msPostInvoice sets the long timeout before
 * posting and the short one after reading the reply, and most methods let SoapException and other
 * exceptions reach the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;
using System.Collections.Generic;
using System.Data;
using System.Web.Services.Protocols;
using Newtonsoft.Json;
using System.Linq;
using Xamarin.Forms;

namespace SalesAnywhere.Model.Functional
{
    public static partial class WS
    {
        #region RC MS Posting

        /// <summary>
        /// Posts a receipt through GetofflineOrOnlineData and maps the first reply row to a
        /// PaymentInfo, returning null when the reply is null or has no rows. Only paymentNo and
        /// paymentInfoStr come from the server. paymentCode, amount and paymentVsDocNo are copied
        /// from the arguments, so the returned amount is always receiptAmt as passed in.
        /// </summary>
        public static async Task<PaymentInfo> MSPostReceipt(string docNo, string paymentCode, string checkReceipt, string custCurrency, string custNo, double receiptAmt, string user, int oearFlag, string cmpName)
        {
            // Stays null unless the reply has at least one row, and callers receive that null
            // unchanged.
            PaymentInfo resultInfo = null;
            try
            {
                var dataTbl = await GetofflineOrOnlineData.MSPostReceipt(docNo, paymentCode, checkReceipt, custCurrency, custNo, receiptAmt, user, oearFlag, cmpName);
                if (dataTbl != null && dataTbl.Rows.Count >= 1)
                {
                    var dataRow = dataTbl.Rows[0];
                    resultInfo = new PaymentInfo();
                    // The payment number is read by position, from the second column, while the
                    // remittance text is read by name. Reordering the reply's columns therefore
                    // changes paymentNo but not paymentInfoStr.
                    resultInfo.paymentNo = dataRow[1].ToString();
                    resultInfo.paymentCode = paymentCode;
                    resultInfo.amount = receiptAmt;
                    resultInfo.paymentVsDocNo = docNo;
                    resultInfo.paymentInfoStr = dataRow["rcpIDRMIT"].ToString();
                }
            }
            catch (SoapException ex)
            {
                // Both catch blocks only rethrow, so SOAP faults and every other exception reach
                // the caller. The same pattern repeats in most methods below.
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultInfo;
        }

        /// <summary>
        /// Maps a receipt reply the same way as MSPostReceipt, but calls WSInterface.MSPostReceipt
        /// directly instead of going through GetofflineOrOnlineData. It returns null on a null or
        /// empty reply, and paymentCode, amount and paymentVsDocNo are copied from the arguments.
        /// </summary>
        public static async Task<PaymentInfo> OffMSPostReceipt(string docNo, string paymentCode, string checkReceipt, string custCurrency, string custNo, double receiptAmt, string user, int oearFlag, string cmpName)
        {

            PaymentInfo resultInfo = null;
            try
            {
                var dataTbl = await WSInterface.MSPostReceipt(docNo, paymentCode, checkReceipt, custCurrency, custNo, receiptAmt, user, oearFlag, cmpName);
                if (dataTbl != null && dataTbl.Rows.Count >= 1)
                {
                    // Only the first row is read; any further rows in the reply are ignored.
                    var dataRow = dataTbl.Rows[0];
                    resultInfo = new PaymentInfo();
                    resultInfo.paymentNo = dataRow[1].ToString();
                    resultInfo.paymentCode = paymentCode;
                    resultInfo.amount = receiptAmt;
                    resultInfo.paymentVsDocNo = docNo;
                    resultInfo.paymentInfoStr = dataRow["rcpIDRMIT"].ToString();
                }
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultInfo;
        }

        #endregion

        #region RC Dunning Letter

        /// <summary>
        /// Fills the four Utility dunning collections with the customer's outstanding invoices.
        /// Each reply row becomes one DunningInfo, placed in a single collection chosen by which of
        /// Amount2 to Amount5 is the first nonzero. Nothing is returned, so callers read the
        /// results from Utility after awaiting.
        /// </summary>
        public static async Task GetCustomerWithOutstanding(string custID, string cmpName)
        {

            try
            {
                // Fresh collections are created before the server call, so a null reply or a
                // failed call leaves all four empty instead of holding the previous customer's
                // rows. Anything still holding the old instances keeps the old contents.
                Utility.DunningCollection_1 = new ObservableCollection<DunningInfo>();
                Utility.DunningCollection_2 = new ObservableCollection<DunningInfo>();
                Utility.DunningCollection_3 = new ObservableCollection<DunningInfo>();
                Utility.DunningCollection_4 = new ObservableCollection<DunningInfo>();

                // Goes straight to WSInterface, with no GetofflineOrOnlineData step.
                DataTable dtDunning = await WSInterface.GetCustomerWithOutstanding(custID, cmpName);
                if (dtDunning != null)
                {
                    foreach (DataRow row in dtDunning.Rows)
                    {
                        DunningInfo dunning = new DunningInfo();
                        dunning.invoiceNo = row["InvNo"].ToString();
                        dunning.customerID = row["Customer"].ToString();
                        // DueDate must be text in SageDateFormat under the invariant culture. Any
                        // other layout throws FormatException, which ends the load; rows read
                        // before it stay in their collections.
                        dunning.dueDate = DateTime.ParseExact(row["DueDate"].ToString(), SageDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                        // decimal.Parse throws on empty or non-numeric text, so every row needs
                        // Amount and all four bucket amounts filled in. Amount is the due amount
                        // kept on the DunningInfo; Amount2 to Amount5 only pick the collection.
                        dunning.dueAmount = decimal.Parse(row["Amount"].ToString());
                        dunning.ageSeq = row["AgeSeq"].ToString();
                        dunning.currency = row["Currency"].ToString();

                        decimal amount2 = decimal.Parse(row["Amount2"].ToString());
                        decimal amount3 = decimal.Parse(row["Amount3"].ToString());
                        decimal amount4 = decimal.Parse(row["Amount4"].ToString());
                        decimal amount5 = decimal.Parse(row["Amount5"].ToString());

                        // The else-if chain gives precedence to the earliest nonzero amount. For
                        // example, Amount2 0, Amount3 150.00 and Amount4 20.00 puts the invoice in
                        // DunningCollection_2 only. A row with all four amounts zero is added to
                        // none of the collections.
                        if (amount2 != decimal.Zero)
                        {
                            Utility.DunningCollection_1.Add(dunning);
                        }
                        else if (amount3 != decimal.Zero)
                        {
                            Utility.DunningCollection_2.Add(dunning);
                        }
                        else if (amount4 != decimal.Zero)
                        {
                            Utility.DunningCollection_3.Add(dunning);
                        }
                        else if (amount5 != decimal.Zero)
                        {
                            Utility.DunningCollection_4.Add(dunning);
                        }
                    }
                }
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Forwards the ageing sequence, the invoice numbers as one string, the new due date, the
        /// customer and the comment to WSInterface.PrintDunning, and returns its string unchanged.
        /// </summary>
        public static async Task<string> PrintDunning(int ageSeq, string invNOs, string newDueDate, string custNo, string cmpName, string comment)
        {
            string result = null;
            try
            {
                result = await WSInterface.PrintDunning(ageSeq, invNOs, newDueDate, custNo, cmpName, comment);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        #endregion

        #region SO

        /// <summary>
        /// Asks the server for a price and maps the first reply row by position: column 0 is the
        /// unit price, column 1 the extended price and column 2 the discount text. Returns null
        /// when the reply is null or empty. The price decimals come from Utility.selectedCustomer,
        /// so a customer must be selected before calling.
        /// </summary>
        public static async Task<PricingInfo> GetPricingInfo(string custNo, string itemNo, string currency, string uom, string priceList, double quantity, string cmpName)
        {
            PricingInfo resultInfo = null;
            try
            {
                var dataTbl = await WSInterface.GetPricingInfo(custNo, itemNo, currency, uom, priceList, quantity, cmpName);
                if (dataTbl != null)
                {
                    if (dataTbl.Rows.Count > 0)
                    {
                        DataTableHelper.GetAllColumnNames(dataTbl);
                        resultInfo = new PricingInfo();
                        var dataRow = dataTbl.Rows[0];
                        decimal d;
                        // TryParse sets d to 0 when the text is not a number, so an unparsable
                        // price comes back as 0 rather than raising an error. d is then reused for
                        // the extended price.
                        decimal.TryParse(dataRow[0].ToString(), out d);
                        resultInfo.unitPrice = d;
                        decimal.TryParse(dataRow[1].ToString(), out d);
                        resultInfo.extPrice = d;
                        // The discount is kept as the server's raw text and is not parsed here.
                        resultInfo.discount = dataRow[2].ToString();
                        // Prices show in the decimals of the customer's currency.
                        resultInfo.unitPriceDecimals = Convert.ToInt32(Utility.selectedCustomer.decimals);
                    }
                }
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultInfo;
        }

        /// <summary>
        /// Builds a PresalesList table from the selected items, posts it as an A/R invoice and maps
        /// the first reply row to a PostedInvoice. The long WSInterface timeout is set before
        /// anything else, and SetShortTimeOut is called only on the success path, after the reply
        /// has been read. The reply's error text is written to SalesPage_AR.errMsg rather than
        /// returned.
        /// </summary>
        public static async Task<PostedInvoice> msPostInvoice(string custNo, ObservableCollection<SaleItem> selectedCollection, string user, string cmpName)
        {
            SetLongTimeOut();
            // CreateTable builds the empty table from PostConfig's sales column names and types.
            // VoidARInvoice uses the same layout.
            var dataTbl = DataTableHelper.CreateTable("PresalesList", PostConfig.arSalesCols, PostConfig.arSalesTypes);
            int lineno = 1;
            foreach (SaleItem item in selectedCollection)
            {
                // The values must follow the order of PostConfig.arSalesCols: line number, item,
                // description, unit, quantity, discount, unit price and amount. Numbers are turned
                // into text with ToString, so they follow the current culture's format.
                var values = new List<string>();
                values.Add((lineno++).ToString());
                values.Add(item.itemNo);
                values.Add(item.description);
                values.Add(item.uom);
                values.Add(item.quantity.ToString());
                values.Add(item.discount);
                values.Add(item.unitPrice.ToString());
                values.Add(item.amount.ToString());
                DataTableHelper.AddRowToTable(dataTbl, PostConfig.arSalesCols, PostConfig.arSalesTypes, values);
            }
            try
            {
                // Only the first reply row is read. A null or empty reply fails here with an
                // exception, instead of returning null as the lookup methods do.
                var dataRow = (await WSInterface.msPostInvoice(custNo, dataTbl, user, cmpName)).Rows[0];
                var postedSalesOrder = new PostedInvoice { batchNo = dataRow["CNTBTCH"].ToString(), entryNo = dataRow["CNTITEM"].ToString(), invoiceNo = dataRow["IDINVC"].ToString() };
                decimal d;
                // Totals arrive as text. TryParse leaves 0 for unparsable values, and the decimal
                // result is stored as a double.
                decimal.TryParse(dataRow["AMTTAXTOT"].ToString(), out d);
                postedSalesOrder.tax = (double)d;
                decimal.TryParse(dataRow["AMTNETTOT"].ToString(), out d);
                postedSalesOrder.netTotal = (double)d;
                // The subtotal is derived, not read: AMTNETTOT 110.00 and AMTTAXTOT 10.00 give a
                // subTotal of 100.00.
                postedSalesOrder.subTotal = postedSalesOrder.netTotal - postedSalesOrder.tax;
                // The amount due is kept as the server's text.
                postedSalesOrder.amountDue = dataRow["AMTDUEHC"].ToString();
                // Hands the message to the sales page through a static field. Each successful post
                // overwrites the previous message, even with an empty one.
                Views.AR.SalesPage_AR.errMsg = dataRow["ERRORMSG"].ToString();
                SetShortTimeOut();
                return postedSalesOrder;
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends the invoice's lines in the same PresalesList layout as msPostInvoice, numbered
        /// from 1, together with the invoice number, and returns the server's string reply. Unlike
        /// msPostInvoice, it does not change the timeout.
        /// </summary>
        public static async Task<string> VoidARInvoice(string custNo, ObservableCollection<SaleItem> itemCollection, string invoiceNo, string cmpName)
        {
            var dataTbl = DataTableHelper.CreateTable("PresalesList", PostConfig.arSalesCols, PostConfig.arSalesTypes);
            int lineno = 1;
            foreach (SaleItem item in itemCollection)
            {
                var values = new List<string>();
                values.Add((lineno++).ToString());
                values.Add(item.itemNo);
                values.Add(item.description);
                values.Add(item.uom);
                values.Add(item.quantity.ToString());
                values.Add(item.discount);
                values.Add(item.unitPrice.ToString());
                values.Add(item.amount.ToString());
                DataTableHelper.AddRowToTable(dataTbl, PostConfig.arSalesCols, PostConfig.arSalesTypes, values);
            }
            try
            {
                return await WSInterface.VoidARInvoice(custNo, dataTbl, invoiceNo, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reads an OE document (order, shipment, invoice or quotation, by trantp) into an
        /// InvoiceInfo. Every row repeats the header; rows with s_QTY -1 only pad the list of
        /// payments, lots and serials, which are tied to their line by detail number.
        /// </summary>
        public static async Task<InvoiceInfo> GetCusAndOECommentInvoiceInfoWithTRANTP(string invNo, int trantp, string ShipOrInvNum, bool isEdit, string cmpName, string DBID)
        {
            InvoiceInfo resultInfo = null;
            try
            {
                // The data comes through GetofflineOrOnlineData, and a null or empty reply makes
                // the method return null.
                var detailTbl = await GetofflineOrOnlineData.GetCusAndOECommentInvoiceInfoWithTRANTP(invNo, trantp, ShipOrInvNum, isEdit, cmpName, DBID);
                if (detailTbl != null && detailTbl.Rows.Count > 0)
                {
                    // Header values below are trimmed. Numeric ones go through TryParse, so
                    // missing or bad text becomes 0.
                    resultInfo = new InvoiceInfo();
                    var headerRow = detailTbl.Rows[0];
                    // d, b and date are scratch values reused for every parse. Each TryParse
                    // overwrites them, with 0, false or MinValue on failure, so a value never
                    // carries over from the previous field.
                    double d;
                    bool b;
                    DateTime date;
                    resultInfo.type = trantp;
                    resultInfo.orderNo = invNo;
                    // Orders and quotations are known by the order number, shipments and invoices by their own.
                    resultInfo.invoiceNo = trantp == (int)TranTypeCode.OE_ORDER || trantp == 3 ? invNo : ShipOrInvNum;
                    resultInfo.shipNo = headerRow["ShipNo"].ToString().Trim();
                    resultInfo.customerNo = headerRow["CustNo"].ToString().Trim();
                    resultInfo.customerName = headerRow["CustName"].ToString().Trim();
                    resultInfo.customerAddress1 = headerRow["CustAddr1"].ToString().Trim();
                    resultInfo.customerAddress2 = headerRow["CustAddr2"].ToString().Trim();
                    resultInfo.customerAddress3 = headerRow["CustAddr3"].ToString().Trim();
                    resultInfo.customerAddress4 = headerRow["CustAddr4"].ToString().Trim();
                    resultInfo.contactName = headerRow["ContactName"].ToString().Trim();
                    resultInfo.telephone = headerRow["Telephone"].ToString().Trim();
                    resultInfo.currency = headerRow["Currency"].ToString().Trim();
                    resultInfo.decimals = headerRow["Decimals"].ToString().Trim();
                    // The totals for this document and the *All totals come from separate columns.
                    // None of netTotal, total and taxTotal is derived from another here.
                    double.TryParse(headerRow["INVNETNOTX"].ToString(), out d);
                    resultInfo.netTotal = d;
                    double.TryParse(headerRow["INVNETWTX"].ToString(), out d);
                    resultInfo.total = d;
                    double.TryParse(headerRow["Taxtotal"].ToString(), out d);
                    resultInfo.taxTotal = d;
                    double.TryParse(headerRow["NETNOTXTotal"].ToString(), out d);
                    resultInfo.netTotalAll = d;
                    double.TryParse(headerRow["ETAXTOTTotal"].ToString(), out d);
                    resultInfo.taxTotalAll = d;
                    double.TryParse(headerRow["NETWTXTotal"].ToString(), out d);
                    resultInfo.totalAll = d;
                    double.TryParse(headerRow["PostFlag"].ToString(), out d);
                    // PostFlag is parsed as a double and truncated, so 1.0 gives 1 and unparsable
                    // text gives 0.
                    resultInfo.postFlag = (int)d;
                    resultInfo.currencySymbol = headerRow["cursymbol"].ToString().Trim();
                    resultInfo.decimalSeparator = headerRow["decsep"].ToString().Trim();
                    resultInfo.thousandSeparator = headerRow["thousep"].ToString().Trim();
                    resultInfo.comment = headerRow["comment"].ToString().Trim();
                    // bool.TryParse accepts only True or False text, in any case, so a flag sent
                    // as 1 reads as false. IDISONMISC and DISAMTOVER below are compared with the
                    // string 1 instead.
                    bool.TryParse(headerRow["creditnoteflag"].ToString(), out b);
                    resultInfo.creditNoteFlag = b;
                    double.TryParse(headerRow["INVDISCPER"].ToString(), out d);
                    resultInfo.docDiscPer = d;
                    double.TryParse(headerRow["INVDISCAMT"].ToString(), out d);
                    resultInfo.docDiscAmt = d;
                    double.TryParse(headerRow["INVSUBTOT"].ToString(), out d);
                    resultInfo.subTotalBeforeDisc = d;
                    resultInfo.docDiscIncludedMisc = headerRow["IDISONMISC"].ToString().Trim() == "1";
                    resultInfo.disAmtOver = headerRow["DISAMTOVER"].ToString().Trim() == "1";
                    bool.TryParse(headerRow["onHold"].ToString(), out b);
                    resultInfo.onHold = b;
                    resultInfo.reference = headerRow["reference"].ToString().Trim();
                    resultInfo.poNumber = headerRow["poNumber"].ToString().Trim();
                    resultInfo.shipVia = headerRow["shipVia"].ToString().Trim();
                    // Falls back to today when the text is empty or not in SageDateFormat. The
                    // null provider means the current culture's date symbols are used.
                    resultInfo.expectedShipDate = DateTime.TryParseExact(headerRow["expectedShipDate"].ToString().Trim(), SageDateFormat, null, System.Globalization.DateTimeStyles.None, out date) ? date : DateTime.Today;
                    resultInfo.shipToCode = headerRow["shipToCode"].ToString().Trim();
                    resultInfo.shipToName = headerRow["shiptoname"].ToString().Trim();
                    resultInfo.shipToAddress1 = headerRow["shiptoaddr1"].ToString().Trim();
                    resultInfo.shipToAddress2 = headerRow["shiptoaddr2"].ToString().Trim();
                    resultInfo.shipToAddress3 = headerRow["shiptoaddr3"].ToString().Trim();
                    resultInfo.shipToAddress4 = headerRow["shiptoaddr4"].ToString().Trim();
                    resultInfo.shipToContact = headerRow["shiptocontact"].ToString().Trim();
                    resultInfo.shipToCity = headerRow["shiptocity"].ToString().Trim();
                    resultInfo.shipToState = headerRow["shiptostate"].ToString().Trim();
                    resultInfo.shipToCountry = headerRow["shiptocountry"].ToString().Trim();
                    resultInfo.shipToPostal = headerRow["shiptopostal"].ToString().Trim();
                    resultInfo.shipToEmail = headerRow["ShipToEmail"].ToString().Trim();
                    resultInfo.shipToPhone = headerRow["SHPPHONE"].ToString().Trim();
                    resultInfo.shipToFax = headerRow["SHPFAX"].ToString().Trim();
                    resultInfo.shipToContactPhone = headerRow["SHPPHONEC"].ToString().Trim();
                    resultInfo.shipToContactFax = headerRow["SHPFAXC"].ToString().Trim();
                    resultInfo.shipToContactEmail = headerRow["SHPEMAILC"].ToString().Trim();
                    resultInfo.salesPersonCode1 = headerRow["SALESPER1"].ToString().Trim();
                    resultInfo.salesPersonCode2 = headerRow["SALESPER2"].ToString().Trim();
                    resultInfo.salesPersonCode3 = headerRow["SALESPER3"].ToString().Trim();
                    resultInfo.salesPersonCode4 = headerRow["SALESPER4"].ToString().Trim();
                    resultInfo.salesPersonCode5 = headerRow["SALESPER5"].ToString().Trim();
                    resultInfo.salesPersonName1 = headerRow["SALES1NAME"].ToString().Trim();
                    resultInfo.salesPersonName2 = headerRow["SALES2NAME"].ToString().Trim();
                    resultInfo.salesPersonName3 = headerRow["SALES3NAME"].ToString().Trim();
                    resultInfo.salesPersonName4 = headerRow["SALES4NAME"].ToString().Trim();
                    resultInfo.salesPersonName5 = headerRow["SALES5NAME"].ToString().Trim();
                    double.TryParse(headerRow["SALESPLT1"].ToString(), out d);
                    resultInfo.salesPersonPCT1 = d;
                    double.TryParse(headerRow["SALESPLT2"].ToString(), out d);
                    resultInfo.salesPersonPCT2 = d;
                    double.TryParse(headerRow["SALESPLT3"].ToString(), out d);
                    resultInfo.salesPersonPCT3 = d;
                    double.TryParse(headerRow["SALESPLT4"].ToString(), out d);
                    resultInfo.salesPersonPCT4 = d;
                    double.TryParse(headerRow["SALESPLT5"].ToString(), out d);
                    resultInfo.salesPersonPCT5 = d;
                    // Payments start empty and are filled, in the loop below, from any row that
                    // carries a PaymentNo.
                    resultInfo.payments = new ObservableCollection<PaymentInfo>();

                    foreach (DataRow row in detailTbl.Rows)
                    {
                        // Parsing s_QTY first is what lets padding rows be recognised. A row whose
                        // s_QTY does not parse gets 0, not -1, so it is still read as an item when
                        // item_no is filled. A row with an empty item_no never becomes an item.
                        double.TryParse(row["s_QTY"].ToString(), out d);
                        if (d != -1 && row["item_no"].ToString().Trim() != string.Empty)
                        {
                            var item = new SaleItem();
                            item.itemNo = row["item_no"].ToString().Trim();
                            item.description = row["item_desc"].ToString().Trim();
                            item.location = row["lbl_Location"].ToString().Trim();
                            item.uom = row["uom"].ToString().Trim();
                            item.puom = row["pricing_uom"].ToString().Trim();
                            // s_QTY is parsed again because d was reused by the check above, and
                            // it is reused again for every numeric field below.
                            double.TryParse(row["s_QTY"].ToString(), out d);
                            item.quantity = d;
                            double.TryParse(row["disAmt"].ToString(), out d);
                            // Both discounts are stored as the text of the parsed double, so 5.000
                            // becomes 5 and unparsable text becomes 0.
                            item.discountAmt = d.ToString();
                            double.TryParse(row["disPer"].ToString(), out d);
                            item.discount = d.ToString();
                            double.TryParse(row["u_px"].ToString(), out d);
                            item.unitPrice = d;
                            double.TryParse(row["ext_px"].ToString(), out d);
                            item.amount = d;
                            double.TryParse(row["convfactor"].ToString(), out d);
                            item.convertFactor = d;
                            // lineNo, ordUniq and detailNo keep the server's trimmed text.
                            // detailNo is the key the lot and serial pass matches against.
                            item.lineNo = row["lineno"].ToString().Trim();
                            item.ordUniq = row["orduniq"].ToString().Trim();
                            item.detailNo = row["detailnum"].ToString().Trim();
                            bool.TryParse(row["override"].ToString(), out b);
                            item.Override = b;
                            item.itemType = row["lineType"].ToString().Trim();
                            item.comment = row["item_comment"].ToString().Trim();
                            item.LinePriceList = row["price_list"].ToString().Trim();
                            item.KittingNo = row["KittingNo"].ToString().Trim();
                            double.TryParse(row["qtyCommit"].ToString(), out d);
                            item.quantityCommit = d;
                            // outStandingQty takes the same s_QTY value as quantity, not a
                            // separate column.
                            double.TryParse(row["s_QTY"].ToString(), out d);
                            item.outStandingQty = d;
                            double.TryParse(row["qtyShpToDt"].ToString(), out d);
                            item.qtyShpToDt = d;
                            double.TryParse(row["OriginalQty"].ToString(), out d);
                            item.OrigQty = d;
                            // LineComplete, like CheckIfLot and CheckIfSerial below, counts as
                            // true only when it is exactly 1 after trimming.
                            item.isCompleted = row["LineComplete"].ToString().Trim() == "1";
                            double.TryParse(row["PriceDecimals"].ToString(), out d);
                            // The price decimals are truncated to an int, so 2.0 gives 2.
                            item.unitPriceDecimals = (int)d;
                            bool.TryParse(row["isStockItem"].ToString(), out b);
                            item.IsStockItem = b;
                            item.taxStatus = row["taxStatus"].ToString().Trim();
                            double.TryParse(row["dPLbasePrice"].ToString(), out d);
                            item.dPLbasePrice = d;
                            item.dPLUOM = row["dPLUOM"].ToString().Trim();
                            double.TryParse(row["ori_u_px"].ToString(), out d);
                            item.ori_u_px = d;
                            // The item's units are the rows whose UOMItem is the line's item.
                            item.oeUomList = new List<string>();
                            item.oeuomListConv = new List<UOM>();
                            // Scans every row of the reply for each item line, so the work grows
                            // with rows times lines. Two lines for the same item each get the full
                            // unit list, and a unit repeated on several rows is added once per
                            // row.
                            foreach (DataRow uomRow in detailTbl.Rows)
                            {
                                if (uomRow["UOMItem"].ToString().Trim() == item.itemNo)
                                {
                                    item.oeUomList.Add(uomRow["UOMList"].ToString().Trim());
                                    var uom = new UOM();
                                    uom.itemNo = uomRow["UOMItem"].ToString().Trim();
                                    uom.unit = uomRow["UOMList"].ToString().Trim();
                                    double.TryParse(uomRow["UOMConv"].ToString(), out d);
                                    uom.convertRate = d;
                                    item.oeuomListConv.Add(uom);
                                }
                            }
                            item.hasLot = row["CheckIfLot"].ToString().Trim() == "1";
                            item.hasSerial = row["CheckIfSerial"].ToString().Trim() == "1";
                            bool.TryParse(row["AllowNegative"].ToString(), out b);
                            item.AllowNegative = b;
                            item.lineShipVia = row["lineShipVia"].ToString().Trim();
                            // Uses the same fallback to today as the header's expected ship date.
                            item.lineExpectedShipDate = DateTime.TryParseExact(row["lineExpectedShipDate"].ToString().Trim(), SageDateFormat, null, System.Globalization.DateTimeStyles.None, out date) ? date : DateTime.Today;
                            // The lot and serial lists start empty and are filled by the second
                            // pass. subQuantity starts equal to the line quantity.
                            item.lotNo = new List<LotItem>();
                            item.serialNo = new List<string>();
                            item.subQuantity = item.quantity;
                            // Lines are appended in row order, which is also the order in which
                            // the lot and serial pass searches them.
                            resultInfo.saleItems.Add(item);
                        }
                        // Checked on every row, apart from the item test, so a padding row and an
                        // item row can each contribute a payment.
                        if (row["PaymentNo"].ToString().Trim() != string.Empty)
                        {
                            var p = new PaymentInfo();
                            p.paymentCode = row["PaymentCode"].ToString().Trim();
                            p.paymentNo = row["PaymentNo"].ToString().Trim();
                            double.TryParse(row["PaymentAmt"].ToString(), out d);
                            p.amount = d;
                            resultInfo.payments.Add(p);
                        }
                    }

                    // A lot or serial belongs to the first line with its detail number.
                    foreach (DataRow row in detailTbl.Rows)
                    {
                        // Lots are matched on Ldetailnum and serials on Sdetailnum, so one row can
                        // add a lot to one line and a serial to another. A row whose detail number
                        // matches no line, or whose lotnum is empty, adds no lot.
                        var lotLine = resultInfo.saleItems.FirstOrDefault(x => x.detailNo == row["Ldetailnum"].ToString().Trim());
                        if (row["lotnum"].ToString().Trim() != string.Empty && lotLine != null)
                        {
                            double.TryParse(row["lotqty"].ToString(), out d);
                            lotLine.lotNo.Add(new LotItem(row["lotnum"].ToString().Trim(), d));
                            // lotTotal accumulates across rows, so lots of 3 and 2 for the same
                            // line add 5 to it.
                            lotLine.lotTotal += d;
                        }
                        var serialLine = resultInfo.saleItems.FirstOrDefault(x => x.detailNo == row["Sdetailnum"].ToString().Trim());
                        if (row["serialnum"].ToString().Trim() != string.Empty && serialLine != null)
                        {
                            serialLine.serialNo.Add(row["serialnum"].ToString().Trim());
                        }
                    }
                }
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
            return resultInfo;
        }

        /// <summary>
        /// Reads an A/R invoice from WSInterface into an InvoiceInfo. Customer and formatting
        /// fields come from the first row, totals from the second, and item lines and payments from
        /// any row that has item_no or PaymentNo. Returns null when the reply is null or empty.
        /// Values are not trimmed, unlike in the O/E reader above.
        /// </summary>
        public static async Task<InvoiceInfo> GetCusInfoAndInvInfo(string invoiceNo, string cmpName)
        {
            InvoiceInfo resultInfo = null;
            try
            {
                var detailTbl = await WSInterface.GetCusInfoAndInvInfo(invoiceNo, cmpName);
                if (detailTbl != null && detailTbl.Rows.Count > 0)
                {
                    DataTableHelper.GetAllColumnNames(detailTbl);
                    resultInfo = new InvoiceInfo();
                    var headerRow = detailTbl.Rows[0];
                    // The totals row is fixed at index 1, so the reply must hold at least two
                    // rows; with exactly one row the indexer throws.
                    var moneyRow = detailTbl.Rows[1];
                    resultInfo.invoiceNo = invoiceNo;
                    resultInfo.customerNo = headerRow["CustNo"].ToString();
                    resultInfo.customerName = headerRow["CustName"].ToString();
                    resultInfo.customerAddress1 = headerRow["CustAddr1"].ToString();
                    resultInfo.customerAddress2 = headerRow["CustAddr2"].ToString();
                    resultInfo.customerAddress3 = headerRow["CustAddr3"].ToString();
                    resultInfo.contactName = headerRow["ContactName"].ToString();
                    resultInfo.telephone = headerRow["Telephone"].ToString();
                    resultInfo.currency = headerRow["Currency"].ToString();
                    resultInfo.decimals = headerRow["Decimals"].ToString();
                    decimal d;
                    // Totals are parsed as decimal, 0 on failure, and stored as double.
                    decimal.TryParse(moneyRow["TaxTotal"].ToString(), out d);
                    resultInfo.taxTotal = (double)d;
                    decimal.TryParse(moneyRow["Totalb4tax"].ToString(), out d);
                    resultInfo.netTotal = (double)d;
                    decimal.TryParse(moneyRow["TotalAfterTax"].ToString(), out d);
                    resultInfo.total = (double)d;
                    resultInfo.currencySymbol = headerRow["cursymbol"].ToString();
                    resultInfo.decimalSeparator = headerRow["decsep"].ToString();
                    resultInfo.thousandSeparator = headerRow["thousep"].ToString();
                    bool b;
                    bool.TryParse(headerRow["creditnoteflag"].ToString(), out b);
                    resultInfo.creditNoteFlag = b;

                    // Both collections are created here, before the loop, so a reply with no item
                    // or payment rows still yields empty, non-null lists.
                    resultInfo.saleItems = new List<SaleItem>();
                    resultInfo.payments = new ObservableCollection<PaymentInfo>();

                    foreach (DataRow row in detailTbl.Rows)
                    {
                        if (!string.IsNullOrEmpty(row["item_no"].ToString()))
                        {
                            var item = new SaleItem();
                            item.itemNo = row["item_no"].ToString();
                            item.description = row["item_desc"].ToString();
                            item.uom = row["uom"].ToString();
                            // A/R lines are priced in their own unit, in the decimals of the invoice's currency.
                            item.convertFactor = 1;
                            // Convert.ToInt32 on the Decimals text throws if that text is not a
                            // whole number, for example 2.0 or an empty string.
                            item.unitPriceDecimals = Convert.ToInt32(resultInfo.decimals);
                            // qty is a scratch value reused for quantity, unit price and amount.
                            // Each becomes 0 when its text does not parse.
                            double qty;
                            double.TryParse(row["s_QTY"].ToString(), out qty);
                            item.quantity = qty;
                            double.TryParse(row["u_px"].ToString(), out qty);
                            item.unitPrice = qty;
                            double.TryParse(row["ext_px"].ToString(), out qty);
                            item.amount = qty;
                            string discount = row["Discount"].ToString();
                            // A single Discount column carries either kind. For example, 10% gives
                            // discount 10 and discountAmt 0.0, while 5.00 gives discount 0.0 and
                            // discountAmt 5.00.
                            if (discount.Contains("%"))
                            {
                                item.discount = discount.Replace("%", "");
                                item.discountAmt = "0.0";
                            }
                            else
                            {
                                item.discount = "0.0";
                                item.discountAmt = discount;
                            }

                            resultInfo.saleItems.Add(item);
                        }

                        // Payment rows are independent of item rows, so the same row may add both.
                        if (!string.IsNullOrEmpty(row["PaymentNo"].ToString()))
                        {
                            var p = new PaymentInfo();
                            p.paymentCode = row["PaymentCode"].ToString();
                            p.paymentNo = row["PaymentNo"].ToString();
                            double amount;
                            double.TryParse(row["PaymentAmt"].ToString(), out amount);
                            p.amount = amount;
                            resultInfo.payments.Add(p);
                        }
                    }
                }
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
            return resultInfo;
        }

        /// <summary>
        /// Builds a one-row AddCust table from the customer and adds extra rows for further
        /// customer groups. It then fills up to five salesperson slots on the first row and returns
        /// the server's bool reply. The value list must match PostConfig.addCustCols in count and
        /// order.
        /// </summary>
        public static async Task<bool> AddCustomer(Customer cust, List<string> AddToSageCustGroup, Dictionary<string, double> SalesPercentage, string cmpName)
        {
            var dataTbl = DataTableHelper.CreateTable("AddCust", PostConfig.addCustCols, PostConfig.addCustTypes);
            var values = new List<string>();
            values.Add(cust.customerId);
            values.Add(cust.customerName);
            values.Add(cust.address1);
            values.Add(cust.address2);
            values.Add(cust.address3);
            values.Add(cust.address4);
            values.Add(cust.cityName);
            values.Add(cust.country);
            values.Add(cust.state);
            values.Add(cust.postal);
            values.Add(cust.contactName);
            values.Add(cust.telephone);
            values.Add(cust.companyEmail);
            values.Add(cust.Group);
            values.Add(cust.acctType);
            values.Add(cust.acctSet);
            values.Add(cust.termsCode);
            values.Add(cust.billCycle);
            values.Add(cust.intProfile);
            values.Add(cust.taxGroup);
            values.Add(cust.custType);
            values.Add(cust.priceList);

            // Twelve placeholder values follow the 22 customer fields: two empty ones, then five
            // pairs of 0 and empty. The salesperson ID and percentage columns are set later by
            // name in the loop below.
            values.Add(string.Empty); //start preSalesperson table
            values.Add(string.Empty);

            values.Add("0"); //salesperson1
            values.Add(string.Empty);

            values.Add("0"); //salesperson2
            values.Add(string.Empty);

            values.Add("0"); //salesperson3
            values.Add(string.Empty);

            values.Add("0"); //salesperson4
            values.Add(string.Empty);

            values.Add("0");  //salesperson5
            values.Add(string.Empty);   //end preSalesperson table
            // The table returned by AddRowToTable replaces dataTbl, so the later steps work on
            // what it returns.
            dataTbl = DataTableHelper.AddRowToTable(dataTbl, PostConfig.addCustCols, PostConfig.addCustTypes, values);

            // The first group goes into the customer row, and each further group gets a new row of
            // its own. For example, groups A, B and C give row 0 with A plus two new rows with B
            // and C; an empty list leaves just the customer row.
            for (int i = 0; i < AddToSageCustGroup.Count; i++)
            {
                if (dataTbl.Rows.Count > i)
                {
                    dataTbl.Rows[i]["SalesAnywhereCustGroup"] = AddToSageCustGroup[i];
                }
                else
                {
                    // NewRow gives a row holding the columns' default values, and only the group
                    // column is set on it.
                    var row = dataTbl.NewRow();
                    row["SalesAnywhereCustGroup"] = AddToSageCustGroup[i];
                    dataTbl.Rows.Add(row);
                }
            }

            int no = 1;
            // Only the first five entries are used, in the dictionary's enumeration order, and all
            // go on row 0. Entries beyond five are counted but ignored. Dictionary does not define
            // its enumeration order, so which salesperson lands in slot 1 follows whatever order
            // it gives.
            foreach (var kp in SalesPercentage)
            {
                if (no == 1)
                {
                    dataTbl.Rows[0]["SalesPersonID1"] = kp.Key;
                    dataTbl.Rows[0]["PersonPercentage1"] = kp.Value;
                }
                else if (no == 2)
                {
                    dataTbl.Rows[0]["SalesPersonID2"] = kp.Key;
                    dataTbl.Rows[0]["PersonPercentage2"] = kp.Value;
                }
                else if (no == 3)
                {
                    dataTbl.Rows[0]["SalesPersonID3"] = kp.Key;
                    dataTbl.Rows[0]["PersonPercentage3"] = kp.Value;
                }
                else if (no == 4)
                {
                    dataTbl.Rows[0]["SalesPersonID4"] = kp.Key;
                    dataTbl.Rows[0]["PersonPercentage4"] = kp.Value;
                }
                else if (no == 5)
                {
                    dataTbl.Rows[0]["SalesPersonID5"] = kp.Key;
                    dataTbl.Rows[0]["PersonPercentage5"] = kp.Value;
                }
                no++;
            }

            try
            {
                return await WSInterface.AddCustomer(dataTbl, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends the edited customer as a one-row UpdateCust table in the AddCust column layout and
        /// awaits the server, returning nothing. No group rows or salesperson IDs are sent here.
        /// </summary>
        public static async Task UpdateCustomer(Customer cust, string cmpName)
        {
            try
            {
                var dataTbl = DataTableHelper.CreateTable("UpdateCust", PostConfig.addCustCols, PostConfig.addCustTypes);
                var values = new List<string>();
                values.Add(cust.customerId);
                values.Add(cust.customerName);
                values.Add(cust.address1);
                values.Add(cust.address2);
                values.Add(cust.address3);
                values.Add(cust.address4);
                values.Add(cust.cityName);
                values.Add(cust.country);
                values.Add(cust.state);
                values.Add(cust.postal);
                values.Add(cust.contactName);
                values.Add(cust.telephone);
                values.Add(cust.companyEmail);
                values.Add(cust.Group);
                values.Add(cust.acctType);
                values.Add(cust.acctSet);
                values.Add(cust.termsCode);
                values.Add(cust.billCycle);
                values.Add(cust.intProfile);
                values.Add(cust.taxGroup);
                values.Add(cust.custType);
                values.Add(cust.priceList);

                values.Add(string.Empty); //start preSalesperson table
                values.Add(string.Empty);

                values.Add("0"); //salesperson1
                values.Add(string.Empty);

                values.Add("0"); //salesperson2
                values.Add(string.Empty);

                values.Add("0"); //salesperson3
                values.Add(string.Empty);

                values.Add("0"); //salesperson4
                values.Add(string.Empty);

                // After the fifth 0 there is no empty partner; the last value is contactEmail
                // instead. The count therefore stays at 34, the same as in AddCustomer.
                values.Add("0");  //salesperson5

                values.Add(cust.contactEmail);
                dataTbl = DataTableHelper.AddRowToTable(dataTbl, PostConfig.addCustCols, PostConfig.addCustTypes, values);
                await WSInterface.UpdateCustomer(dataTbl, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Passes the code string to WSInterface.GetFMTItemCode and returns its text as is.
        /// </summary>
        public static async Task<string> GetFMTItemCode(string codeString, string cmpName)
        {
            try
            {
                return await WSInterface.GetFMTItemCode(codeString, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion

        /// <summary>
        /// Passes LongTimeOut to WSInterface.SetTimeOut. No request is named, so the setting is not
        /// tied to a single call.
        /// </summary>
        public static void SetLongTimeOut()
        {
            WSInterface.SetTimeOut(LongTimeOut);
        }

        /// <summary>
        /// Passes ShortTimeOut to WSInterface.SetTimeOut. msPostInvoice calls this after reading
        /// its reply.
        /// </summary>
        public static void SetShortTimeOut()
        {
            WSInterface.SetTimeOut(ShortTimeOut);
        }

        /// <summary>
        /// Returns the receipt for docNo as raw bytes from WSInterface.PrintCrystalReceipt, with
        /// postFlag passed through unchanged.
        /// </summary>
        public static async Task<byte[]> MSPrintCrystalReceipt(string docNo, int postFlag, string cmpName)
        {
            try
            {
                return await WSInterface.PrintCrystalReceipt(docNo, postFlag, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends a print table built by the caller and returns the bytes the server produces from
        /// it.
        /// </summary>
        public static async Task<byte[]> POSPrintCrystalReceipt(DataTable PrintTable, string cmpName)
        {
            try
            {
                return await WSInterface.POSPrintCrystalReceipt(PrintTable, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Takes the same kind of print table as POSPrintCrystalReceipt, but the server's reply
        /// comes back as a string.
        /// </summary>
        public static async Task<string> POSPrintGetFile(DataTable PrintTable, string cmpName)
        {
            try
            {
                return await WSInterface.POSPrintGetFile(PrintTable, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Takes the same arguments as MSPrintCrystalReceipt, but the reply is a string instead of
        /// bytes.
        /// </summary>
        public static async Task<string> MSPrintCrystalReceiptAsPdf(string docNo, int postFlag, string cmpName)
        {
            try
            {
                return await WSInterface.PrintCrystalReceiptAsPdf(docNo, postFlag, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Checks a unit price for an item, price list, pricing unit and location through
        /// GetofflineOrOnlineData, and returns its string reply unchanged.
        /// </summary>
        public static async Task<string> UnitPriceCheck(string sCurrency, string sItemNo, string sPriceList, double dbUnitPrice, string sPUOM, string sLocation, string cmpName)
        {

            string sReturn = "";
            try
            {
                sReturn = await GetofflineOrOnlineData.UnitPriceCheck(sCurrency, sItemNo, sPriceList, dbUnitPrice, sPUOM, sLocation, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return sReturn;

        }

        /// <summary>
        /// Returns the string from WSInterface.CnName; unlike the other calls, it takes no company
        /// argument.
        /// </summary>
        public static async Task<string> CnName()
        {
            try
            {
                return await WSInterface.CnName();
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Passes the customer ID, name and telephone, together with the company and database
        /// names, to the server and returns its string reply.
        /// </summary>
        public static async Task<string> CheckARCustomerExist(string custID, string custName, string custTel, string cmpName, string dbName)
        {
            try
            {
                return await WSInterface.CheckARCustomerExist(custID, custName, custTel, cmpName, dbName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds a PaymentGatewayInfo from the reply. Each row overwrites the same three fields,
        /// so the last row wins. A null or empty reply returns an object with default field values,
        /// not null.
        /// </summary>
        public static async Task<PaymentGatewayInfo> GetPaymentGatewayInfo(string cmpName)
        {
            try
            {
                PaymentGatewayInfo PaymentGatewayInfo = new PaymentGatewayInfo();
                var dataTbl = await WSInterface.GetPaymentGatewayInfo(cmpName);
                if (dataTbl != null)
                {
                    foreach (DataRow row in dataTbl.Rows)
                    {
                        PaymentGatewayInfo.PaymentGateway = row["PAYGATE"].ToString();
                        PaymentGatewayInfo.Data01 = row["DATA01"].ToString();
                        PaymentGatewayInfo.Data02 = row["DATA02"].ToString();
                    }

                }
                return PaymentGatewayInfo;
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static async Task<List<string>> PaymentRequest(List<string> parameters, string cmpName)
        {
            try
            {
                return await WSInterface.PaymentRequest(parameters, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #region qrcode
        /// <summary>
        /// Looks up a promotion from scanned QR data. As with the gateway info, the last row wins,
        /// and a null or empty reply gives a default Promotion whose ReturnResult stays unset.
        /// </summary>
        public static async Task<Promotion> GetPromotion(string promotionQRData, string currentUser, string cmpName, string dbName)
        {
            try
            {
                Promotion Promotion = new Promotion();
                var dataTbl = await WSInterface.GetPromotion(promotionQRData, currentUser, cmpName, dbName);
                if (dataTbl != null)
                {
                    foreach (DataRow row in dataTbl.Rows)
                    {
                        Promotion.ID = row["PMID"].ToString();
                        Promotion.Description = row["PMDESC"].ToString();
                        Promotion.Type = row["PMTYPE"].ToString();
                        Promotion.QuotationNo = row["QTNO"].ToString();
                        Promotion.ItemNo = row["ITEMNO"].ToString();
                        Promotion.PriceList = row["PRICELIST"].ToString();
                        Promotion.Currency = row["CURID"].ToString();
                        // The direct casts need the columns typed exactly as DateTime, int and
                        // bool. A DBNull or a differently typed value throws InvalidCastException.
                        Promotion.ValidFrom = (DateTime)row["VALIDFROM"];
                        Promotion.ValidTo = (DateTime)row["VALIDTO"];
                        Promotion.CustomerUseLimit = (int)row["CUSUSELIM"];
                        Promotion.PromotionUseLimit = (int)row["PMUSELIM"];
                        Promotion.PromotionImage = row["PMIMAGE"].ToString();
                        Promotion.PromotionDetail1 = row["PMDETAIL1"].ToString();
                        Promotion.PromotionDetail2 = row["PMDETAIL2"].ToString();
                        Promotion.PromotionDetail3 = row["PMDETAIL3"].ToString();
                        Promotion.PromotionDetail4 = row["PMDETAIL4"].ToString();
                        Promotion.AllCustomers = (bool)row["ALLCUSGP"];
                        // Groups are split on || with empty entries dropped, so A||B|| gives A and
                        // B.
                        Promotion.CustomerGroups = row["CUSGPS"].ToString().Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        Promotion.ReturnResult = row["ResultMessage"].ToString();
                    }
                }
                return Promotion;
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion qrcode

        /// <summary>
        /// Totals item amounts per promotion ID and sends them with the selected customer's ID and
        /// the posted document's order number. Items without a used promotion, or with an empty
        /// promotion ID, are left out.
        /// </summary>
        public static async Task<bool> PostPromotionStatistics(ObservableCollection<SaleItem> items, PostedInvoice  postedInvoice, string cmpName)
        {
            try
            {
                Dictionary<string, decimal> usedPromotions = new Dictionary<string, decimal>();

                foreach (SaleItem item in items)
                {
                    // UsedPromotionExists is tested first, and && stops there, so UsedPromotion.ID
                    // is never read for items without a promotion.
                    if (item.UsedPromotionExists && !string.IsNullOrEmpty(item.UsedPromotion.ID))
                    {
                        // For example, two items for promotion P1 with amounts 10.5 and 4.5 give
                        // one entry, P1 = 15. Each double amount is converted to decimal before it
                        // is added.
                        if (!usedPromotions.ContainsKey(item.UsedPromotion.ID))
                        {
                            //add new pmid with total amount 0
                            usedPromotions.Add(item.UsedPromotion.ID, 0);
                        }

                        //add item amount to total
                        usedPromotions[item.UsedPromotion.ID] += Convert.ToDecimal(item.amount);
                    }
                }

                // Utility.selectedCustomer must be set, because its customerId is sent.
                return await WSInterface.InsertPromotionStatistics(usedPromotions, Utility.selectedCustomer.customerId, postedInvoice.orderNo, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Both dates are sent as text in SageDateFormat, through ToSageDate.
        /// </summary>
        public static async Task<string> PrintPaymentReport(string user, DateTime fromDate, DateTime toDate, string cmpName)
        {
            try
            {
                return await WSInterface.PrintPaymentReport(user, ToSageDate(fromDate), ToSageDate(toDate), cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Uses the same SageDateFormat that the date parsing above expects.
        /// </summary>
        private static string ToSageDate(DateTime date)
        {
            return date.ToString(SageDateFormat);
        }

        #region Server HTTPS
        /// <summary>
        /// Clears both the cached answer and the flag that marks it as known, so the next IsHttps
        /// call asks the server again.
        /// </summary>
        private static void ResetServerIsHttps()
        {
            serverIsHttps = hasServerIsHttps = false;
        }

        /// <summary>
        /// Caches the server's answer. The first successful call stores it and sets
        /// hasServerIsHttps, and later calls return the stored value without a request. A failed
        /// call leaves the flag unset, so the next call tries again.
        /// </summary>
        public static async Task<bool> IsHttps()
        {
            try
            {
                if (hasServerIsHttps)
                {
                    return serverIsHttps;
                }
                serverIsHttps = await WSInterface.IsHttps();
                hasServerIsHttps = true;
                return serverIsHttps;
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion Server HTTPS

        #region app inventory v3.0
        /// <summary>
        /// WSInterface.CheckAllowNegative takes the company name first and the item number second,
        /// the reverse of this method's parameters.
        /// </summary>
        public static async Task<bool> CheckAllowNegative(string itemno, string cmpName)
        {
            try
            {
                return await WSInterface.CheckAllowNegative(cmpName, itemno);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Deletes the quotation by order number and returns the server's bool.
        /// </summary>
        public static async Task<bool> DeleteQuotation(string OrderNum, string cmpName)
        {
            try
            {
                return await WSInterface.DeleteQuotation(OrderNum, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }

        }
        #endregion

        #region Version query
        /// <summary>
        /// Online, the version is requested only while gotServerVersion is false and is saved under
        /// ServerVersion; offline, the saved value is read back. A failed request stores
        /// VersionUnknown, and gotServerVersion is still set afterwards, so that request is not
        /// repeated.
        /// </summary>
        public static async Task<string> GetVersion()
        {
            if (!GetofflineOrOnlineData.getoffline())
            {
                if (!gotServerVersion)
                {
                    try
                    {
                        serverVersion = await WSInterface.GetVersion();
                    }
                    catch (Exception)
                    {
                        // Any exception, not only SoapException, is swallowed here and becomes
                        // VersionUnknown.
                        serverVersion = VersionUnknown;
                    }
                    finally
                    {
                        // The finally block saves whichever value was set, fetched or
                        // VersionUnknown, so offline mode later reads the last known answer.
                        var key = "ServerVersion";
                        Application.Current.Properties[key] = serverVersion;
                        await Application.Current.SavePropertiesAsync();
                    }
                    gotServerVersion = true;
                }
            }
            else
            {
                //restore from storage
                string TextboxName = "ServerVersion";
                // When offline with nothing saved yet, VersionUnknown is stored first, so the read
                // below always finds the key.
                if (!Application.Current.Properties.ContainsKey(TextboxName))
                {
                    Application.Current.Properties[TextboxName] = VersionUnknown;
                    await Application.Current.SavePropertiesAsync();
                }
                // serverVersion is overwritten from storage on every offline call.
                serverVersion = Application.Current.Properties[TextboxName].ToString();
            }
            return serverVersion;
        }
        #endregion Version query

        #region app offline v5.1
        /// <summary>
        /// Passes the user, company, database ID, period and FBToken to the server and returns the
        /// table it prepares.
        /// </summary>
        public static async Task<DataTable> PrepareOfflineData(string strUser, string cmpName, string DBID, int period, string FBToken)
        {
            try
            {
                return await WSInterface.PrepareOfflineData(strUser, cmpName, DBID, period, FBToken);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Forwards a document, with its item, lot and serial tables, ship-to address, comment,
        /// client user, encoded signature and reference, to WSInterface.PostOffNewDocSign in the
        /// same order, and returns the server's table. Order matters: apart from the tables and
        /// PostFlag every argument is a string, so two swapped values still compile.
        /// </summary>
        public static async Task<DataTable> PostOffNewDocSign(
            string strCustNo,
            DataTable datItemList,
            DataTable datLotItem,
            DataTable datSerialItem,
            string strOEPriceList,
            string cmpName,
            int PostFlag,
            string shiptoname,
            string shiptoaddr1,
            string shiptoaddr2,
            string shiptoaddr3,
            string shiptoaddr4,
            string shiptocity,
            string shiptostate,
            string shiptopostal,
            string shiptocountry,
            string strOEComment,
            string strClientUsr,
            string encodedSign,
            string referecne
            )
        {
            try
            {
                return await WSInterface.PostOffNewDocSign(
                    strCustNo,
                    datItemList,
                    datLotItem,
                    datSerialItem,
                    strOEPriceList,
                    cmpName,
                    PostFlag,
                    shiptoname,
                    shiptoaddr1,
                    shiptoaddr2,
                    shiptoaddr3,
                    shiptoaddr4,
                    shiptocity,
                    shiptostate,
                    shiptopostal,
                    shiptocountry,
                    strOEComment,
                    strClientUsr,
                    encodedSign,
                    referecne);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Works like PostOffNewDocSign without the encoded signature, forwarding the same
        /// arguments in the same order to WSInterface.PostOffNewDoc.
        /// </summary>
        public static async Task<DataTable> PostOffNewDoc(
            string strCustNo,
            DataTable datItemList,
            DataTable datLotItem,
            DataTable datSerialItem,
            string strOEPriceList,
            string cmpName,
            int PostFlag,
            string shiptoname,
            string shiptoaddr1,
            string shiptoaddr2,
            string shiptoaddr3,
            string shiptoaddr4,
            string shiptocity,
            string shiptostate,
            string shiptopostal,
            string shiptocountry,
            string strOEComment,
            string strClientUsr,
            string referecne
            )
        {
            try
            {
                return await WSInterface.PostOffNewDoc(
                    strCustNo,
                    datItemList,
                    datLotItem,
                    datSerialItem,
                    strOEPriceList,
                    cmpName,
                    PostFlag,
                    shiptoname,
                    shiptoaddr1,
                    shiptoaddr2,
                    shiptoaddr3,
                    shiptoaddr4,
                    shiptocity,
                    shiptostate,
                    shiptopostal,
                    shiptocountry,
                    strOEComment,
                    strClientUsr,
                    referecne);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion app offline v5.1
    }
}
