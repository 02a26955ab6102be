/*
 * Does offline order-entry lookups and checks against local SQLite files. It resolves a customer's
 * unit price for an item and unit of measure, falling back to the default price list from
 * OffYWOPT. It tests a typed unit price against cost-based limits in OffICPRICC, validates lot and
 * serial numbers, and records prepayments and receipts as a Pending header plus a
 * Pending_PaymentInfo row. It also lists kit components and pages through miscellaneous charges.
 * Each method opens its own connections, and every item number goes through GetUnFormatItemNo
 * before matching. The async methods contain no await, so they run to completion before returning
 * their task.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using SalesAnywhere.Model.OfflineClass;
using Microsoft.Data.Sqlite;
using SQLiteNetExtensions.Extensions;
using Xamarin.Forms;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {
        //Get OEItemPrice from Offitemprice
        public static async System.Threading.Tasks.Task<DataTable> GetOEPXInfo(string custNo, string currency, string itemNo, string uom, string priceList, double quantity, string location)
        {
            // Rows are added below as positional object arrays, so this column order must match
            // them. Every path adds exactly one row: a priced row with OEPricingFlag true, or a
            // zero row with the flag false.
            DataTable dt = new DataTable("OEPXinfo");
            dt.Columns.Add("pricing_uom", typeof(string));
            dt.Columns.Add("unit_px", typeof(double));
            dt.Columns.Add("ext_amt", typeof(double));
            dt.Columns.Add("LocInStock", typeof(string));
            dt.Columns.Add("discount", typeof(string));
            dt.Columns.Add("convfactor", typeof(double));
            dt.Columns.Add("OEPricingFlag", typeof(bool));
            dt.Columns.Add("unit_px_uom", typeof(string));
            dt.Columns.Add("PriceDecimals", typeof(int));
            dt.Columns.Add("basePrice", typeof(double));
            dt.Columns.Add("PriceList", typeof(string));
            dt.Columns.Add("dPLbasePrice", typeof(double));
            dt.Columns.Add("dPLUOM", typeof(string));
            // This unformatted number is the key for both the price query and the item lookup
            // below.
            string ItemNoFM = GetUnFormatItemNo(itemNo);
            var db = new SQLite.SQLiteConnection(Offitemprice.dbpath(), true);
            // A price row must match customer, item, currency, today's date, ordered UOM, price
            // list and location, with a break quantity at or below the ordered one. Sorting by qty
            // DESC and taking the first row picks the highest break reached. With breaks at 1, 10
            // and 50 and a quantity of 25, the 10 row is chosen.
            string sqlstr = "Select * From Offitemprice where customerId = ? AND itemNo = ? AND currency = ? AND pxdate = ? AND uom = ? AND qty <= ?  AND priceList = ?  AND location = ? Order by qty DESC";
            // Matching on DateTime.Now.Date means only price rows stored for the current day are
            // found. A row for any other pxdate falls through to the default-price-list path.
            Offitemprice offitemprice = db.Query<Offitemprice>(sqlstr, custNo, ItemNoFM, currency, DateTime.Now.Date, uom, quantity, priceList, location).FirstOrDefault();
            db.Close();
            db = new SQLite.SQLiteConnection(OffOEItem.dbpath(), true);
            // Every OffOEItem is loaded with its child rows, including uomListConv, and the item
            // is then filtered in memory.
            OffOEItem offItem = db.GetAllWithChildren<OffOEItem>().Where(y => y.itemNo == ItemNoFM).FirstOrDefault();
            db.Close();
            if (offitemprice != null)
            {
                // The item's conversion list supplies the rates for the ordered unit and the price
                // row's unit.
                List<Offitemuomconv> uomListconv = offItem.uomListConv;
                // Both rates start at 1, so a unit missing from the list leaves it at 1. If a unit
                // appears twice, the later entry's rate wins.
                double dConvRate = 1;
                double dPXConvRate = 1;
                if (uomListconv.Count != 0)
                {
                    for (int j = 0; j < uomListconv.Count; j++)
                    {
                        if (uomListconv[j].unit == uom)
                        {
                            dConvRate = uomListconv[j].convertRate;
                        }
                        if (uomListconv[j].unit == offitemprice.pxuom)
                        {
                            dPXConvRate = uomListconv[j].convertRate;
                        }
                    }
                }
                else
                {
                    dConvRate = 1;
                }
                // This rescales the price from the pricing unit to the ordered unit. A price of 12
                // with dPXConvRate 12 and dConvRate 1 becomes 12 × (1 / 12) = 1. The change is
                // made only on the queried object, not saved. The pricing_uom column still carries
                // pxuom, while unit_px and ext_amt use the rescaled price.
                offitemprice.unitprice *= (dConvRate / dPXConvRate);
                // When the ordered UoM is the pricing UoM, the extension is quantity × price.
                // Otherwise it is quantity × the price already converted above.
                if (uom == offitemprice.pxuom)
                    dt.Rows.Add(new object[] { offitemprice.pxuom, offitemprice.unitprice, quantity * offitemprice.unitprice, location, offitemprice.discount, dConvRate, true, offitemprice.unitprice * dConvRate, offitemprice.priceDecs, offitemprice.baseprice, offitemprice.priceList, offitemprice.dPLbasePrice, offitemprice.dPLUOM });
                else
                    dt.Rows.Add(new object[] { offitemprice.pxuom, offitemprice.unitprice, quantity * offitemprice.unitprice, location, offitemprice.discount, dConvRate, true, offitemprice.unitprice * dConvRate, offitemprice.priceDecs, offitemprice.baseprice, offitemprice.priceList, offitemprice.dPLbasePrice, offitemprice.dPLUOM });
            }
            else
            {
                // This fallback runs only when no row matched the requested price list.
                string DefaultPriceList = string.Empty;
                string sqlquery = "Select * from OffYWOPT";
                // OffYWOPT is read from the customer database file, and only its first row's
                // DEFPRICE is used.
                SqliteConnection dbconn2 = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
                SqliteCommand oCmd2 = new SqliteCommand(sqlquery, dbconn2);
                dbconn2.Open();
                SqliteDataReader oreader2 = oCmd2.ExecuteReader();
                if (oreader2.Read())
                {
                    DefaultPriceList = oreader2["DEFPRICE"].ToString().Trim();
                }
                dbconn2.Close();
                // An empty DEFPRICE, including when OffYWOPT has no row, skips the retry and
                // produces the zero row below.
                if (DefaultPriceList != null && DefaultPriceList != string.Empty)
                {
                    db = new SQLite.SQLiteConnection(Offitemprice.dbpath(), true);
                    sqlstr = "Select * From Offitemprice where customerId = ? AND itemNo = ? AND currency = ? AND pxdate = ? AND uom = ? AND qty <= ?  AND priceList = ?  AND location = ? Order by qty DESC";
                    // This repeats the same price query with the default price list in place of
                    // the requested one, keeping every other filter.
                    Offitemprice DefOffitemprice = db.Query<Offitemprice>(sqlstr, custNo, ItemNoFM, currency, DateTime.Now.Date, uom, quantity, DefaultPriceList, location).FirstOrDefault();
                    db.Close();
                    if (DefOffitemprice != null)
                    {
                        List<Offitemuomconv> DefuomListconv = offItem.uomListConv;
                        double dConvRate = 1;
                        double dPXConvRate = 1;
                        if (DefuomListconv.Count != 0)
                        {
                            for (int j = 0; j < DefuomListconv.Count; j++)
                            {
                                if (DefuomListconv[j].unit == uom)
                                {
                                    dConvRate = DefuomListconv[j].convertRate;
                                }
                                if (DefuomListconv[j].unit == DefOffitemprice.pxuom)
                                {
                                    dPXConvRate = DefuomListconv[j].convertRate;
                                }
                            }
                        }
                        else
                        {
                            dConvRate = 1;
                        }
                        // The scaling is the same as in the first branch, with the default-list
                        // row's pxuom as the source unit.
                        DefOffitemprice.unitprice *= (dConvRate / dPXConvRate);
                        if (uom == DefOffitemprice.pxuom)
                            dt.Rows.Add(new object[] { DefOffitemprice.pxuom, DefOffitemprice.unitprice, quantity * DefOffitemprice.unitprice, location, DefOffitemprice.discount, dConvRate, true, DefOffitemprice.unitprice * dConvRate, DefOffitemprice.priceDecs, DefOffitemprice.baseprice, DefOffitemprice.priceList, DefOffitemprice.dPLbasePrice, DefOffitemprice.dPLUOM });
                        else
                            dt.Rows.Add(new object[] { DefOffitemprice.pxuom, DefOffitemprice.unitprice, quantity * DefOffitemprice.unitprice, location, DefOffitemprice.discount, dConvRate, true, DefOffitemprice.unitprice * dConvRate, DefOffitemprice.priceDecs, DefOffitemprice.baseprice, DefOffitemprice.priceList, DefOffitemprice.dPLbasePrice, DefOffitemprice.dPLUOM });
                    }
                    else
                    {                        
                        // In this placeholder row the unit price, extension and base prices are 0,
                        // convfactor is 1, PriceDecimals is 6 and OEPricingFlag is false. Callers
                        // can tell "no price" apart by that flag.
                        dt.Rows.Add(new object[] { string.Empty, 0, 0, "0", "0", 1, false, 0, 6, 0, string.Empty, 0, string.Empty });
                    }
                }
                else
                {                    
                    // This row is identical to the one above except that dPLUOM is "0" instead of
                    // empty.
                    dt.Rows.Add(new object[] { string.Empty, 0, 0, "0", "0", 1, false, 0, 6, 0, string.Empty, 0, "0" });
                }
            }
            return dt;
        }

        // for Lot No or serial check only
        // return averail stock
        public static async System.Threading.Tasks.Task<decimal> CheckLotStock(string strLotNum, string itemcode, string loc)
        {
            // The lot is matched case-insensitively against either lotNum or lotNumF, for the
            // given item and location.
            string ItemNoFM = GetUnFormatItemNo(itemcode);
            var oItemLotDb = new SQLite.SQLiteConnection(OffItemLotInfo.dbpath(), true);
            var oItemLotInfo = oItemLotDb.Table<OffItemLotInfo>().Where(x => ((x.lotNum.ToUpper() == strLotNum.ToUpper()) || (x.lotNumF.ToUpper() == strLotNum.ToUpper())) && x.itemNum == ItemNoFM && x.location == loc).FirstOrDefault();
            if (oItemLotInfo != null)
            {
                // The result is available minus already ordered, so it goes negative when orders
                // exceed stock. Example: qtyAvail 10 and QTYORDED 12 give -2.
                return Convert.ToDecimal(oItemLotInfo.qtyAvail) - Convert.ToDecimal(oItemLotInfo.QTYORDED);
            }
            // An unknown lot returns 0, the same value as a lot with nothing left.
            return 0;
        }

        /// <summary>
        /// Returns an empty string when no OffICPRICC row exists, when the price type is none, or
        /// when the price lies within the computed bounds. Otherwise it returns "Warning: " or
        /// "Error: " followed by the bound that was crossed, expressed per sPUOM.
        /// </summary>
        public static async System.Threading.Tasks.Task<string> UnitPriceCheck(string sCurrency, string sItemNo, string sPriceList, double dbUnitPrice, string sPUOM, string sLocation, string cmpName)
        {
            // These local codes are compared with the row's CPRICETYPE, CCHECK and CCHECKBASE.
            int cPriceTypeNone = 0;
            int cPriceTypeWarning = 1;
            int cPriceCheckWarning = 1;
            int cPriceCheckError = 2;
            int cBasePriceCost = 1;
            int cBasePriceBoth = 2;
            int cBasePriceAmount = 3;
            string sMsg = string.Empty;

            int lPriceType = 0;
            int lPriceCheckType = 0;
            int lPriceCheckBaseType = 0;
            int lPriceBase = 0;
            string strPUOM = string.Empty;
            double unitPriceF = 0, unitPriceT = 0, dbMarkup = 0;

            string ItemNoFM = GetUnFormatItemNo(sItemNo);
            var db = new SQLite.SQLiteConnection(OffICPRICC.dbpath(), true);
            // Any row with a non-empty USERID is preferred, without comparing USERID to a
            // particular user. The query after this one falls back to the row whose USERID is
            // empty.
            var offICPRICC = db.Table<OffICPRICC>().Where(x => x.CURRENCY == sCurrency && x.ITEMNO == ItemNoFM && x.PRICELIST == sPriceList && (!string.IsNullOrEmpty(x.USERID)) && x.LOCATION == sLocation).FirstOrDefault();
            if (offICPRICC == null)
            {
                offICPRICC = db.Table<OffICPRICC>().Where(x => x.CURRENCY == sCurrency && x.ITEMNO == ItemNoFM && x.PRICELIST == sPriceList && (string.IsNullOrEmpty(x.USERID)) && x.LOCATION == sLocation).FirstOrDefault();
            }
            if (offICPRICC != null)
            {
                lPriceType = offICPRICC.CPRICETYPE;
                lPriceCheckType = offICPRICC.CCHECK;
                lPriceCheckBaseType = offICPRICC.CCHECKBASE;
                lPriceBase = offICPRICC.CBASE;
                // CBASE selects which cost figure becomes the base and which unit that cost is in.
                // Case 4 averages TOTALCOST over QTYONHAND. Any other value leaves the base at 0
                // and strPUOM empty, which gives a rate of 1 below.
                switch (lPriceBase)
                {
                    case 1:
                        dbMarkup = offICPRICC.MARKUPCOST;
                        strPUOM = offICPRICC.MARKUPUNIT;
                        break;
                    case 2:
                        dbMarkup = offICPRICC.STDCOST;
                        strPUOM = offICPRICC.COSTUNIT;
                        break;
                    case 3:
                        dbMarkup = offICPRICC.RECENTCOST;
                        strPUOM = offICPRICC.COSTUNIT;
                        break;
                    case 4:
                        dbMarkup = offICPRICC.TOTALCOST / offICPRICC.QTYONHAND;
                        strPUOM = offICPRICC.COSTUNIT;
                        break;
                    case 5:
                        dbMarkup = offICPRICC.LASTCOST;
                        strPUOM = offICPRICC.COSTUNIT;
                        break;
                    case 6:
                        dbMarkup = offICPRICC.COST1;
                        strPUOM = offICPRICC.COSTUNIT;
                        break;
                    case 7:
                        dbMarkup = offICPRICC.COST2;
                        strPUOM = offICPRICC.COSTUNIT;
                        break;                    
                }

                // These conversion rows are read from the OffICPRICC database file.
                // A missing unit row keeps a rate of 1.
                double dbPriceUOMRate = db.Table<Offitemuomconv>().Where(x => x.itemNo == ItemNoFM && x.unit == sPUOM).FirstOrDefault()?.convertRate ?? 1;
                // dbPriceUOMRate divided by dbStrPUOMRate converts the cost from its own unit to
                // the price unit being checked. A cost of 2 in a unit with rate 1, checked against
                // a unit with rate 12, becomes 2 × 12 / 1 = 24.
                double dbStrPUOMRate = db.Table<Offitemuomconv>().Where(x => x.itemNo == ItemNoFM && x.unit == strPUOM).FirstOrDefault()?.convertRate ?? 1;
                // The fixed CGTAMOUNT and CLTAMOUNT are scaled from COSTUNIT to the price unit
                // with this rate.
                double dbDeflUOMRate = db.Table<Offitemuomconv>().Where(x => x.itemNo == ItemNoFM && x.unit == offICPRICC.COSTUNIT).FirstOrDefault()?.convertRate ?? 1;

                // With price type none, sMsg stays empty and nothing is checked.
                if (lPriceType != cPriceTypeNone)
                {
                    if (lPriceCheckType == cPriceCheckWarning)
                    {
                        // Percent base: each bound is cost plus a markup percentage. A cost of 10
                        // with CGTPERCENT 20 and CLTPERCENT 50 gives a floor of 12 and a ceiling
                        // of 15, before unit scaling.
                        if (lPriceCheckBaseType == cBasePriceCost)
                        {
                            unitPriceF = dbMarkup * (1 + (offICPRICC.CGTPERCENT / 100)) * (dbPriceUOMRate / dbStrPUOMRate);
                            unitPriceT = dbMarkup * (1 + (offICPRICC.CLTPERCENT / 100)) * (dbPriceUOMRate / dbStrPUOMRate);
                        }
                        else if (lPriceCheckBaseType == cBasePriceBoth)
                        {
                            // Both: each bound is the converted cost plus a fixed amount, each
                            // part scaled with its own unit rate.
                            unitPriceF = dbMarkup * (dbPriceUOMRate / dbStrPUOMRate) + offICPRICC.CGTAMOUNT * (dbPriceUOMRate / dbDeflUOMRate);
                            unitPriceT = dbMarkup * (dbPriceUOMRate / dbStrPUOMRate) + offICPRICC.CLTAMOUNT * (dbPriceUOMRate / dbDeflUOMRate);
                        }
                        else if (lPriceCheckBaseType == cBasePriceAmount)
                        {
                            // Amount: the bounds are the fixed amounts alone, and the cost is
                            // ignored.
                            unitPriceF = offICPRICC.CGTAMOUNT * (dbPriceUOMRate / dbDeflUOMRate);
                            unitPriceT = offICPRICC.CLTAMOUNT * (dbPriceUOMRate / dbDeflUOMRate);
                        }
                    }
                    else if (lPriceCheckType == cPriceCheckError)
                    {
                        // Error check: the cost is grossed up so that the percentage is a margin
                        // on the price. A cost of 10 with CGTPERCENT 20 gives 10 / 0.8 = 12.5.
                        // Other CCHECK values leave both bounds at 0.
                        unitPriceF = dbMarkup / ((100 - offICPRICC.CGTPERCENT) / 100) * (dbPriceUOMRate / dbStrPUOMRate);
                        unitPriceT = dbMarkup / ((100 - offICPRICC.CLTPERCENT) / 100) * (dbPriceUOMRate / dbStrPUOMRate);
                    }

                    if (lPriceType == cPriceTypeWarning)
                    {
                        // Any non-zero price type other than 1 takes the "Error: " prefix.
                        sMsg = "Warning: ";
                    }
                    else
                    {
                        sMsg = "Error: ";
                    }
                    // check cost
                    if (dbUnitPrice > unitPriceT)
                    {
                        string sLT = Utility.GetFormatedNumber(unitPriceT);
                        sMsg = sMsg + "Currently the unit price has to be less than " + sLT + " per " + sPUOM + ".";
                    }
                    else if (dbUnitPrice < unitPriceF)
                    {
                        string sGT = Utility.GetFormatedNumber(unitPriceF);
                        sMsg = sMsg + "Currently the unit price must be greater than " + sGT + " per " + sPUOM + ".";
                    }
                    else
                    {
                        // A price inside the bounds clears the prefix set above.
                        sMsg = string.Empty;
                    }
                }
            }

            return sMsg;
        }

        /// <summary>
        /// Records a prepayment against docNo and returns pendingNo and paymentCode, in that order.
        /// The customer must exist locally, because its name is copied into a new Pending header.
        /// </summary>
        public static async System.Threading.Tasks.Task<List<string>> NewOEPrepayment(string docNo, string receiptNo, string paymentCode,
                string custCurrency, string custNo, decimal receiptAmt, int postFlag, string user, string cmpName, string DBID)
        {
            var ocustdb = new SQLite.SQLiteConnection(OfflineCustomer.dbpath(), true);
            OfflineCustomer offcustomer = ocustdb.Table<OfflineCustomer>().Where(x => x.customerId == custNo).FirstOrDefault();
            ocustdb.Close();

            // The table is created before the query, so the lookup by DocNo works on a fresh
            // database file.
            Pending.CreateTables(Pending.dbpath());
            var db = new SQLite.SQLiteConnection(Pending.dbpath(), true);
            Pending unPostPendingData = db.Table<Pending>().Where(x => x.DocNo == docNo).FirstOrDefault();
            string pendingNo = string.Empty;
            // With no header for this document yet, a new one is numbered by
            // GetPendingNoForPaymentOnly and inserted through SQLObjBase. The connection opened
            // here is not used for that insert.
            if (unPostPendingData == null)
            {
                Pending unpostPendingkdata = new Pending();
                db = new SQLite.SQLiteConnection(Pending.dbpath(), true);
                Pending.CreateTables(Pending.dbpath());
                pendingNo = Pending.GetPendingNoForPaymentOnly(Pending.dbpath());
                unpostPendingkdata.pendingNo = pendingNo;
                unpostPendingkdata.DocNo = docNo;
                unpostPendingkdata.postFlag = postFlag;
                unpostPendingkdata.pendingDoc = string.Empty;
                unpostPendingkdata.customerNo = custNo;
                unpostPendingkdata.customerName = offcustomer.customerName;
                unpostPendingkdata.currency = custCurrency;
                SQLObjBase.Insert(Pending.dbpath(), unpostPendingkdata);
            }
            else
            {
                // An existing header keeps its number, and its posted flag is reset to false and
                // saved.
                pendingNo = unPostPendingData.pendingNo;
                unPostPendingData.posted = false;
                db.Update(unPostPendingData);
            }
            db.Close();

            // Each call inserts a new payment row linked to the header by pendingid. Calling it
            // twice for one document therefore yields two payment rows.
            Pending_PaymentInfo offPending_PaymentInfo = new Pending_PaymentInfo();
            Pending_PaymentInfo.CreateTables(Pending_PaymentInfo.dbpath());
            db = new SQLite.SQLiteConnection(Pending_PaymentInfo.dbpath(), true);

            offPending_PaymentInfo.pendingid = pendingNo;
            offPending_PaymentInfo.DocNo = docNo;
            offPending_PaymentInfo.pendingDoc = string.Empty;
            offPending_PaymentInfo.paymentNo = string.Empty;
            offPending_PaymentInfo.paymentCode = paymentCode;
            // The decimal receipt amount is stored as a double in both amount and
            // beforePostamount.
            offPending_PaymentInfo.amount = (double)receiptAmt;
            offPending_PaymentInfo.beforePostamount = (double)receiptAmt;
            offPending_PaymentInfo.str_CheckReceipt = receiptNo;
            offPending_PaymentInfo.payBeforePost = true;
            // Prepayment true is what separates these rows from the ones MSPostReceipt writes.
            offPending_PaymentInfo.Prepayment = true;
            offPending_PaymentInfo.paymentVsDocNo = docNo;
            offPending_PaymentInfo.paymentInfoStr = string.Empty;
            offPending_PaymentInfo.isNew = true;
            SQLObjBase.Insert(Pending_PaymentInfo.dbpath(), offPending_PaymentInfo);
            db.Close();
            return new List<string> { pendingNo, paymentCode };
        }
        /// <summary>
        /// MS posting Payment Only
        /// </summary>
        public static async System.Threading.Tasks.Task<DataTable> MSPostReceipt(string docNo, string paymentCode, string receiptNo,
                string custCurrency, string custNo, double receiptAmt, string user, int oearFlag, string cmpName)
        {
            // The returned table holds one fixed row whatever was saved: batch 1 and empty
            // document, error and remit fields.
            DataTable dt = new DataTable("PostReceipt");
            dt.Columns.Add("rcpBatchNo", typeof(int));
            dt.Columns.Add("rcpDocNo", typeof(string));

            dt.Columns.Add("ErrorMsg", typeof(string));
            dt.Columns.Add("rcpIDRMIT", typeof(string));
            var ocustdb = new SQLite.SQLiteConnection(OfflineCustomer.dbpath(), true);
            OfflineCustomer offcustomer = ocustdb.Table<OfflineCustomer>().Where(x => x.customerId == custNo).FirstOrDefault();
            ocustdb.Close();

            // CreateTables runs before Pending is opened, so the lookup works on a fresh database.
            Pending.CreateTables(Pending.dbpath());
            var db = new SQLite.SQLiteConnection(Pending.dbpath(), true);
            Pending unPostPendingData = db.Table<Pending>().Where(x => x.DocNo == docNo).FirstOrDefault();
            string pendingNo = string.Empty;
            if (unPostPendingData == null)
            {
                Pending unpostPendingkdata = new Pending();
                db = new SQLite.SQLiteConnection(Pending.dbpath(), true);
                Pending.CreateTables(Pending.dbpath());
                pendingNo = Pending.GetPendingNoForPaymentOnly(Pending.dbpath());
                unpostPendingkdata.pendingNo = pendingNo;
                unpostPendingkdata.DocNo = docNo;
                // Unlike NewOEPrepayment, the post flag is read from the static
                // Sale.currentDocType rather than from a parameter.
                unpostPendingkdata.postFlag = Sale.currentDocType;
                unpostPendingkdata.pendingDoc = string.Empty;
                unpostPendingkdata.customerNo = custNo;
                unpostPendingkdata.customerName = offcustomer.customerName;
                unpostPendingkdata.currency = custCurrency;
                SQLObjBase.Insert(Pending.dbpath(), unpostPendingkdata);
            }
            else
            {
                pendingNo = unPostPendingData.pendingNo;
                unPostPendingData.posted = false;
                db.Update(unPostPendingData);
            }
            db.Close();

            Pending_PaymentInfo offPending_PaymentInfo = new Pending_PaymentInfo();
            db = new SQLite.SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
            Pending_PaymentInfo.CreateTables(Pending_PaymentInfo.dbpath());

            offPending_PaymentInfo.pendingid = pendingNo;
            offPending_PaymentInfo.DocNo = docNo;
            offPending_PaymentInfo.pendingDoc = string.Empty;
            offPending_PaymentInfo.paymentNo = string.Empty;
            offPending_PaymentInfo.paymentCode = paymentCode;
            offPending_PaymentInfo.amount = (double)receiptAmt;
            offPending_PaymentInfo.beforePostamount = (double)receiptAmt;
            offPending_PaymentInfo.str_CheckReceipt = receiptNo;
            offPending_PaymentInfo.payBeforePost = true;
            offPending_PaymentInfo.Prepayment = false;
            offPending_PaymentInfo.oearFlag = oearFlag;
            offPending_PaymentInfo.paymentVsDocNo = docNo;
            offPending_PaymentInfo.isNew = true;
            SQLObjBase.Insert(Pending_PaymentInfo.dbpath(), offPending_PaymentInfo);
            db.Close();

            dt.Rows.Add(new object[] { "1", "", "", "" });
            return dt;
        }

        /// <summary>
        /// On success it returns two entries, the formatted lot number and qtyAvail as text. On
        /// failure it returns a single entry beginning "Error:". Callers can tell the two apart by
        /// count or by prefix.
        /// </summary>
        public static List<string> CheckLotForIssues(string lotNo, string itemNo, string location)
        {
            List<string> strAL = new List<string>();
            string ItemNoFM = GetUnFormatItemNo(itemNo);

            var OItemLotInfo = new SQLite.SQLiteConnection(OffItemLotInfo.dbpath(), true);
            // The lot is matched case-insensitively on either lot field, for this item at this
            // location.
            OffItemLotInfo offItemLotInfo = OItemLotInfo.Table<OffItemLotInfo>().Where(x => (x.lotNum.ToUpper() == lotNo.ToUpper() || x.lotNumF.ToUpper() == lotNo.ToUpper()) && x.itemNum == ItemNoFM && x.location == location).FirstOrDefault();
            int iQuarantineLot = 0;
            int iExpirationDate = 0;
            if (offItemLotInfo != null)
            {
                // Both dates are stored as strings, and "0" means not set. Other values are parsed
                // as integers and compared with today's date formatted as yyyyMMdd.
                if (offItemLotInfo.quartRelDT != "0")
                {
                    iQuarantineLot = Convert.ToInt32(offItemLotInfo.quartRelDT);
                }
                if (offItemLotInfo.expiryDate != "0")
                {
                    iExpirationDate = Convert.ToInt32(offItemLotInfo.expiryDate);
                }

                if (iQuarantineLot != 0 && iExpirationDate != 0)
                {
                    iQuarantineLot = Convert.ToInt32(offItemLotInfo.quartRelDT);
                    iExpirationDate = Convert.ToInt32(offItemLotInfo.expiryDate);
                }

                // A lot with neither date set passes with no further checks.
                if (iQuarantineLot == 0 && iExpirationDate == 0)
                {
                    strAL.Add(offItemLotInfo.lotNumF);
                    strAL.Add(offItemLotInfo.qtyAvail.ToString());
                    return strAL;
                }
                // the Lot is Quareantine
                if (iQuarantineLot != 0 && iQuarantineLot > Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")))
                {
                    strAL.Add("Error: Lot still on quarantine.");
                    return strAL;
                }
                // the Lot is already expired
                if (iExpirationDate < Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) && iExpirationDate != 0)
                {
                    strAL.Add("Error: Lot is already expired.");
                    return strAL;
                }

                strAL.Add(offItemLotInfo.lotNumF);
                strAL.Add(offItemLotInfo.qtyAvail.ToString());
                return strAL;
            }
            else
            {
                // This second lookup ignores location and matches lotNum exactly, without the case
                // folding or the lotNumF match used above. It separates a lot held in another
                // location from one that does not exist.
                offItemLotInfo = OItemLotInfo.Table<OffItemLotInfo>().Where(x => x.lotNum == lotNo && x.itemNum == ItemNoFM).FirstOrDefault();
                if (offItemLotInfo != null)
                {
                    strAL.Add("Error: Lot No. " + lotNo + " exists in location " + offItemLotInfo.location);
                    return strAL;
                }
                else
                {
                    strAL.Add("Error: Invalid input. Lot No. " + lotNo + " does not exist.");
                    return strAL;
                }
            }
        }

        //Check SerialNum for Issues
        //serialAvailable: 1 - Get serial from only available inventory
        //                 0 - Get serial from only out of inventory 
        public static string CheckSerialForIssues(string serialNo, string itemNo, bool bAvail, string location)
        {
            // Location is not part of the lookup. It is checked only for available serials further
            // down.
            string ItemNoFM = GetUnFormatItemNo(itemNo);
            var OSerialum = new SQLite.SQLiteConnection(OffItemSerialInfo.dbpath(), true);
            OffItemSerialInfo offItempSerialInfo = OSerialum.Table<OffItemSerialInfo>().Where(x => (x.serialNum.ToUpper() == serialNo.ToUpper() || x.serialNumF.ToUpper() == serialNo.ToUpper()) && x.itemNum == ItemNoFM).FirstOrDefault();
            if (offItempSerialInfo != null)
            {
                // expiryDate is converted to an integer. Values not above 10000000, such as 0,
                // never count as expired.
                int expdate = Convert.ToInt32(offItempSerialInfo.expiryDate);
                if (expdate < Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) && expdate > 10000000)
                {
                    return "Error: Serial is already expired";
                }
                // A reserved serial is rejected before its status or location is examined.
                if (Convert.ToBoolean(offItempSerialInfo.RESVFORORD))
                {
                    return "Error: Serial is reserved in Order";
                }

                // With bAvail true, the serial must have status 1 and a stored location equal to
                // the trimmed parameter. With bAvail false, it must have status 0.
                if (bAvail)
                {
                    if (Convert.ToInt32(offItempSerialInfo.status) == 1) //Available
                    {
                        if (offItempSerialInfo.location == location.Trim())
                        {
                            // Success returns the formatted serial. Every failure returns text
                            // beginning "Error:".
                            return offItempSerialInfo.serialNumF;
                        }
                        else
                        {
                            return "Error: Serial No. does not exist in location " + location;
                        }
                    }
                    else
                    {
                        return "Error: Serial No. is not available.";
                    }

                }
                else
                {
                    if (Convert.ToInt32(offItempSerialInfo.status) == 0)
                    {
                        return offItempSerialInfo.serialNumF;
                    }
                    else
                    {
                        return "Error: Serial No. cannot be brought into inventory again because it already exists.";
                    }
                }
            }
            else
            {
                return "Error: Invalid input. Serial No. " + serialNo + " does not exist.";
            }
        }

        
        /// <summary>
        /// Performs the same case-insensitive lookup as CheckSerialForIssues, without the expiry,
        /// reservation, status or location checks.
        /// </summary>
        public static string GetSerialFmt(string serialNo, string itemNo, string location)
        {
            string ItemNoFM = GetUnFormatItemNo(itemNo);
            var OSerialum = new SQLite.SQLiteConnection(OffItemSerialInfo.dbpath(), true);
            OffItemSerialInfo offItempSerialInfo = OSerialum.Table<OffItemSerialInfo>().Where(x => (x.serialNum.ToUpper() == serialNo.ToUpper() || x.serialNumF.ToUpper() == serialNo.ToUpper()) && x.itemNum == ItemNoFM).FirstOrDefault();
            if (offItempSerialInfo != null)
            {
                return offItempSerialInfo.serialNumF;
            }
           
        
            return "Error: Invalid input. Serial No. " + serialNo + " does not exist.";
        }

        /// <summary>
        /// Each OffKitInfo row for the item becomes one table row. A kit with several components
        /// therefore produces several rows sharing a KittingNo, and an item with no kit gives an
        /// empty table.
        /// </summary>
        public static DataTable GetKittingItem(string itemNo, string dbname, string cmpName)
        {
            string itemNoUnFmt = GetUnFormatItemNo(itemNo);
            DataTable dt = new DataTable("KittingItems");
            dt.Columns.Add("ItemNo", typeof(string));
            dt.Columns.Add("KittingNo", typeof(string));
            dt.Columns.Add("KitDescription", typeof(string));
            dt.Columns.Add("Component_ItemNo", typeof(string));
            dt.Columns.Add("Component_Desc", typeof(string));
            dt.Columns.Add("Component_Qty", typeof(double));
            dt.Columns.Add("Component_UoM", typeof(string));
            dt.Columns.Add("DefaultKittingNo", typeof(string));

            var ocustdb = new SQLite.SQLiteConnection(OffKitInfo.dbpath(), true);
            List<OffKitInfo> kitInfoList = ocustdb.Table<OffKitInfo>().Where(x => x.ITEMNO == itemNoUnFmt).ToList();
            ocustdb.Close();
            foreach (OffKitInfo ki in kitInfoList)
            {
                DataRow nrow = dt.NewRow();
                nrow["ItemNo"] = ki.ITEMNO;
                nrow["KittingNo"] = ki.KITNO;
                nrow["KitDescription"] = ki.ITEMDESC;
                nrow["Component_ItemNo"] = ki.COMPONENTFMTNO;
                nrow["Component_Desc"] = ki.COMDDESC;
                nrow["Component_Qty"] = ki.QTY;
                nrow["Component_UoM"] = ki.UNIT;
                nrow["DefaultKittingNo"] = ki.DEFKITNO;
                dt.Rows.Add(nrow);
            }
            return dt;
        }

        public static DataTable GetMiscellaneousItem(string currency, string lastItemNo, string cmpName, string sItem, string sDesc)
        {
            int lFirstRow = 0;
            int lLastRow = 0;
            // lastItemNo is the last sequence number already returned, and the next block follows
            // it. "0" gives rows 1 to 17, then "17" gives rows 18 to 34. BETWEEN is inclusive, so
            // each block holds at most 17 rows. A null lastItemNo converts to 0.
            lFirstRow = Convert.ToInt32(lastItemNo) + 1;
            lLastRow = lFirstRow + 16;
            DataTable dt = new DataTable("MiscellaneousItemList");
            dt.Columns.Add("fmtitemno", typeof(string));
            dt.Columns.Add("itemdesc", typeof(string));
            dt.Columns.Add("unitprice", typeof(decimal));
            DataRow nrow;

            string sqlquery = string.Empty;
            // Rows are numbered after the currency and LIKE filters are applied, ordered by
            // MISCCHARGE. The paging therefore stays stable only while the filters stay the same
            // between calls.
            sqlquery = "SELECT *  FROM ( " +
                                    "SELECT [MISCCHARGE], [DESC], [AMOUNT], ROW_NUMBER() OVER(ORDER BY[MISCCHARGE]) AS Seq" +
                                    " FROM OffOEMISC WHERE CURRENCY = @currency AND MISCCHARGE LIKE @item AND [DESC] LIKE @desc " +
                                    ") a WHERE a.Seq BETWEEN " + lFirstRow.ToString() + " AND " + lLastRow.ToString();
            SqliteConnection dbconn = new SqliteConnection("Data Source=" + OffOEMISC.dbpath());
            SqliteCommand oCmd = new SqliteCommand(sqlquery, dbconn);
            oCmd.Parameters.AddWithValue("@currency", currency ?? string.Empty);
            // Both search texts are wrapped in % for a substring match, so an empty or null text
            // matches every row. SQLite's LIKE ignores case for ASCII letters.
            oCmd.Parameters.AddWithValue("@item", "%" + sItem + "%");
            oCmd.Parameters.AddWithValue("@desc", "%" + sDesc + "%");
            dbconn.Open();
            SqliteDataReader oreader = oCmd.ExecuteReader();
            while (oreader.Read())
            {
                nrow = dt.NewRow();
                nrow["fmtitemno"] = oreader["MISCCHARGE"].ToString().Trim();
                nrow["itemdesc"] = oreader["DESC"].ToString().Trim();
                // AMOUNT is converted to decimal to fit the unitprice column's type.
                nrow["unitprice"] = Convert.ToDecimal(oreader["AMOUNT"]);
                dt.Rows.Add(nrow);
            }
            dbconn.Close();

            return dt;
        }
        
    }
}
