/*
 * Resolves entered item codes against the local offline SQLite stores and returns DataTables for
 * order entry. GetICItemNoInfoList takes each code first through manufacturer item numbers and
 * then through item numbers, and appends the item row followed by rows for its units of measure
 * with prices, its tax authorities and the known locations. Item, manufacturer, customer and price
 * records come through SQLite-Net connections, while the unit, tax, location, option, lot and
 * serial queries use Microsoft.Data.Sqlite against the file named by OfflineCustomer.dbpath().
 * GetDefaultOEPriceUom picks the default pricing unit from the item's price record and the date.
 * CheckLotList and CheckSerialList list a location's unexpired, unreserved lots or serials in the
 * order set by the IC options.
 */
using SalesAnywhere.Model.OfflineClass;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using SQLiteNetExtensions.Extensions;
using Xamarin.Essentials;
using System.Net.Http;

using Microsoft.Data.Sqlite;
using System.Data;
using SQLite;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {
        /// <summary>
        /// Builds one flat table for all codes in loadList: an item row is followed by extra rows
        /// that fill only some columns, so callers must read rows by position and by which columns
        /// are set.
        /// </summary>
        public async static Task<DataTable> GetICItemNoInfoList(string custNo, List<string> loadList, string strManuItemUOMPreset)
        {
            bool hasitem = false;
            int recCount = 0;
            string UOMPrice = string.Empty;
            string pricelist = string.Empty;
            string strStockUOM = string.Empty;
            string customerCurrency = string.Empty;
            // Rows.Add with positional values fills columns in this order, so the eight-value adds
            // below set only ItemNoFM through ManuItem and leave the later columns null until they
            // are assigned.
            DataTable dtbl = new DataTable("RetInfo");
            dtbl.Columns.Add("ItemNoFM", typeof(string));
            dtbl.Columns.Add("Desc", typeof(string));
            dtbl.Columns.Add("StockUnit", typeof(string));
            dtbl.Columns.Add("UOMList", typeof(string));
            dtbl.Columns.Add("Location", typeof(string));
            dtbl.Columns.Add("lot", typeof(int));
            dtbl.Columns.Add("serial", typeof(int));
            dtbl.Columns.Add("ManuItem", typeof(int));
            dtbl.Columns.Add("UOMConv", typeof(double));
            dtbl.Columns.Add("Price", typeof(double));
            dtbl.Columns.Add("PriceType", typeof(int));
            dtbl.Columns.Add("DefaultUOM", typeof(string));
            dtbl.Columns.Add("AllowNegative", typeof(bool));
            dtbl.Columns.Add("PriceDecimals", typeof(int));
            dtbl.Columns.Add("IsKittingItem", typeof(bool));
            dtbl.Columns.Add("DefaultKittingNo", typeof(string));
            dtbl.Columns.Add("IsStockItem", typeof(bool));
            dtbl.Columns.Add("TaxAuthority", typeof(string));
            dtbl.Columns.Add("PurchaseTaxClass", typeof(int));
            dtbl.Columns.Add("SalesTaxClass", typeof(int));
            dtbl.Columns.Add("UserCanAccess", typeof(bool));
            foreach (var item in loadList)
            {
                string strICItemNo = item;
                recCount = 0;
                hasitem = false;
                // Marks where this code's manufacturer rows begin, so a single match can be found
                // and removed even when earlier codes have already added rows.
                int firstRow = dtbl.Rows.Count;

                var db = new SQLiteConnection(Offitemmanu.dbpath());
                // Every record is loaded and then filtered in memory; ToUpper on both sides makes
                // the match case-insensitive.
                var query2 = db.GetAllWithChildren<Offitemmanu>().Where(x => x.manItemNo.ToUpper() == strICItemNo.ToUpper()).ToList();
                db.Close();
                foreach (var ret in query2)
                {
                    hasitem = true;
                    db = new SQLiteConnection(OffOEItem.dbpath());
                    var offOEItem = db.GetAllWithChildren<OffOEItem>().Where(y => y.itemNo.ToUpper() == ret.itemNo.ToUpper()).ToList().FirstOrDefault();
                    db.Close();
                    if (offOEItem != null)
                    {
                        // Candidate row: ManuItem is 1, and StockUnit holds the manufacturer
                        // record's unit rather than the item's stock unit.
                        dtbl.Rows.Add(offOEItem.itemNoNumberFormat, ret.itemDesc, ret.unit, "", "", 0, 0, 1);
                        dtbl.Rows[dtbl.Rows.Count - 1]["UserCanAccess"] = offOEItem.display;
                    }

                    // Counted even when no order-entry item matches, so recCount can exceed the
                    // number of rows added for this code.
                    recCount = recCount + 1;
                }

                // With exactly one match, the candidate row's item number and unit are taken and
                // the row is removed, so the item lookup below runs on the real item number and
                // uses the manufacturer unit.
                if (recCount == 1)
                {
                    strICItemNo = dtbl.Rows[firstRow]["ItemNoFM"].ToString();
                    strStockUOM = dtbl.Rows[firstRow]["StockUnit"].ToString();
                    dtbl.Rows.RemoveAt(firstRow);
                }

                // Several manufacturer matches: return only those candidate rows (ManuItem = 1) so
                // the caller can choose; no prices, taxes or locations are loaded. recCount counts
                // the matches of the current code only.
                if (recCount > 1)
                {
                    return dtbl;
                }

                // hasitem is set per code; a code without a manufacturer match uses the preset
                // unit.
                if (!hasitem)
                {
                    // strICItemNo is still the code as typed here; if the preset is empty, the
                    // item's own stock unit is used below.
                    strStockUOM = strManuItemUOMPreset;
                }

                db = new SQLiteConnection(OffOEItem.dbpath());
                // Matches either the formatted or the plain item number, case-insensitively, and
                // keeps the first hit; when nothing matches, this code adds no row and the loop
                // moves on.
                var query = db.GetAllWithChildren<OffOEItem>().Where(y => y.itemNoNumberFormat.ToUpper() == strICItemNo.ToUpper() || y.itemNo.ToUpper() == strICItemNo.ToUpper()).ToList().FirstOrDefault();
                db.Close();
                if (query != null)
                {
                    // ManuItem 0 in both branches marks the resolved item row; only the StockUnit
                    // value differs.
                    if (strStockUOM != "")
                    {
                        dtbl.Rows.Add(query.itemNoNumberFormat, query.description, strStockUOM, "", "", query.hasLot, query.hasSerial, 0);
                    }
                    else
                    {
                        dtbl.Rows.Add(query.itemNoNumberFormat, query.description, query.stockUnit, "", "", query.hasLot, query.hasSerial, 0);
                    }

                    dtbl.Rows[dtbl.Rows.Count - 1]["AllowNegative"] = query.AllowNegative;
                    dtbl.Rows[dtbl.Rows.Count - 1]["IsKittingItem"] = query.isKittingItem;
                    dtbl.Rows[dtbl.Rows.Count - 1]["DefaultKittingNo"] = query.DefaultKittingNo;
                    dtbl.Rows[dtbl.Rows.Count - 1]["IsStockItem"] = query.stockItem;
                    dtbl.Rows[dtbl.Rows.Count - 1]["UserCanAccess"] = query.display;

                    db = new SQLiteConnection(OfflineCustomer.dbpath());
                    // customerId is compared exactly; an unknown customer leaves the price list
                    // and currency empty for the lookups that follow.
                    var offCust = db.GetAllWithChildren<OfflineCustomer>().Where(y => y.customerId == custNo).ToList().FirstOrDefault();
                    db.Close();
                    if (offCust != null)
                    {
                        pricelist = offCust.defaultList;
                        customerCurrency = offCust.currency;
                    }
                    else
                    {
                        pricelist = string.Empty;
                        customerCurrency = string.Empty;
                    }

                    db = new SQLiteConnection(OffICPRIC.dbpath());
                    // Uses the customer's priceList when set, else defaultList; the offCust !=
                    // null test inside the predicate rejects every record when the customer is
                    // unknown, leaving OffIcpric null.
                    var OffIcpric = db.GetAllWithChildren<OffICPRIC>().Where(y => offCust != null && y.CURRENCY == offCust.currency && y.ITEMNO == query.itemNo && y.PRICELIST == (!string.IsNullOrEmpty(offCust.priceList) ? offCust.priceList : offCust.defaultList)).ToList().FirstOrDefault();
                    db.Close();
                    // The default unit is resolved with defaultList, not priceList, and with an
                    // empty date, so GetDefaultOEPriceUom uses today.
                    UOMPrice = GetDefaultOEPriceUom(query.itemNo, customerCurrency, pricelist, "");

                    dtbl.Rows[dtbl.Rows.Count - 1]["DefaultUOM"] = UOMPrice;

                    // Returns every unit conversion of the item; the LEFT JOIN attaches a type-1
                    // price row for the same unit, currency and price list, and IFNULL yields
                    // price 0 and type 0 where none exists.
                    string strquery = " SELECT a.unit as UNIT, a.convertRate as CONVERSION, IFNULL(b.unitprice, 0) UNITPRICE, IFNULL(b.DPRICETYPE, 0) DPRICETYPE  FROM Offitemuomconv a  LEFT JOIN OffICPRICP b ON a.itemNO = b.itemNo AND a.unit = b.QTYUNIT AND b.currency = $currency AND b.priceList = $pricelist AND b.DPRICETYPE = 1  WHERE a.itemNo = $itemNo";
                    var dbconn = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
                    var command = new SqliteCommand(strquery, dbconn);
                    command.Parameters.AddWithValue("$currency", customerCurrency ?? string.Empty);
                    command.Parameters.AddWithValue("$pricelist", pricelist ?? string.Empty);
                    command.Parameters.AddWithValue("$itemNo", query.itemNo);
                    dbconn.Open();
                    SqliteDataReader reader = command.ExecuteReader();
                    // i starts at the item row's index and grows with each appended row.
                    int i = dtbl.Rows.Count - 1;
                    while (reader.Read())
                    {
                        if (dtbl.Rows.Count == i)
                        {
                            dtbl.Rows[i]["UOMList"] = reader["UNIT"].ToString().Trim();
                            dtbl.Rows[i]["UOMConv"] = Convert.ToDouble(reader["CONVERSION"]);
                            dtbl.Rows[i]["Price"] = Convert.ToDouble(reader["UNITPRICE"]);
                            dtbl.Rows[i]["PriceType"] = Convert.ToInt32(reader["DPRICETYPE"]);
                            dtbl.Rows[i]["DefaultUOM"] = UOMPrice;
                            dtbl.Rows[i]["AllowNegative"] = query.AllowNegative;
                            dtbl.Rows[i]["PriceDecimals"] = OffIcpric.PRICEDESC;
                            dtbl.Rows[i]["IsKittingItem"] = query.isKittingItem;
                            dtbl.Rows[i]["DefaultKittingNo"] = query.DefaultKittingNo;
                            dtbl.Rows[i]["IsStockItem"] = query.stockItem;
                        }
                        else
                        {
                            // Each unit read becomes its own row after the item row, with blank
                            // item fields, lot, serial and ManuItem 0 and PriceDecimals 6; an item
                            // with two units adds two rows.
                            dtbl.Rows.Add("", "", "", reader["UNIT"].ToString().Trim(), "", 0, 0, 0, Convert.ToDouble(reader["CONVERSION"]), Convert.ToDouble(reader["UNITPRICE"]), Convert.ToInt32(reader["DPRICETYPE"]), UOMPrice, query.AllowNegative, 6, query.isKittingItem, query.DefaultKittingNo, query.stockItem);
                        }

                        i++;
                    }

                    dbconn.Close();

                    // Every tax authority record for the item is read.
                    string strquery2 = "Select * from OffICITMTX WHERE ITEMNO = $itemNo";
                    dbconn = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
                    command = new SqliteCommand(strquery2, dbconn);
                    command.Parameters.AddWithValue("$itemNo", query.itemNo);
                    dbconn.Open();
                    reader = command.ExecuteReader();
                    i = dtbl.Rows.Count - 1;
                    while (reader.Read())
                    {
                        if (dtbl.Rows.Count == i)
                        {
                            dtbl.Rows[i]["TaxAuthority"] = reader["AUTHORITY"].ToString().Trim();
                            dtbl.Rows[i]["PurchaseTaxClass"] = Convert.ToInt32(reader["PURCHTAXCL"]);
                            dtbl.Rows[i]["SalesTaxClass"] = Convert.ToInt32(reader["SALESTAXCL"]);
                        }
                        else
                        {
                            // NewRow sets only the three tax columns; every other column stays
                            // DBNull.
                            DataRow dr = dtbl.NewRow();
                            dr["TaxAuthority"] = reader["AUTHORITY"].ToString().Trim();
                            dr["PurchaseTaxClass"] = Convert.ToInt32(reader["PURCHTAXCL"]);
                            dr["SalesTaxClass"] = Convert.ToInt32(reader["SALESTAXCL"]);
                            dtbl.Rows.Add(dr);
                        }

                        i++;
                    }

                    dbconn.Close();

                    // Not filtered by item: every distinct location in Offitemloc is listed.
                    string strquery3 = "Select DISTINCT location from Offitemloc";
                    dbconn = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
                    command = new SqliteCommand(strquery3, dbconn);
                    dbconn.Open();
                    reader = command.ExecuteReader();
                    // Starts at row 0 of the whole table, so rows from earlier codes and
                    // manufacturer rows are scanned too.
                    i = 0;
                    while (reader.Read())
                    {
                        // A DBNull Location reads as "", so tax rows count as blank and take a
                        // location. Example: an item row plus two unit rows and five locations
                        // fill those three rows and append two location-only rows.
                        if (dtbl.Rows.Count > i && dtbl.Rows[i]["Location"].ToString() == "")
                        {
                            dtbl.Rows[i]["Location"] = reader["location"].ToString().Trim();
                        }
                        else
                        {
                            dtbl.Rows.Add("", "", "", "", reader["location"].ToString().Trim());
                        }

                        i++;
                    }

                    dbconn.Close();
                }
            }

            return dtbl;
        }

        /// <summary>
        /// Lists the lots of an item at one location that are unexpired, not under a release date
        /// and have quantity left after open orders.
        /// </summary>
        public async static Task<DataTable> CheckLotList(string strItemCode, string Location)
        {
            DataTable tabl = new DataTable("LotInfo");

            // Kept when the version check fails or OffICOPT has no row.
            int intLSORTBY = 3;
            int intLFIRST = 1;
            // Survives only when the options fall outside the six combinations below, because the
            // default 3/1 pair is replaced by the 3/1 clause.
            string strSortSql = "ORDER BY HASEXP DESC, expiryDate, lotNum";

            var db = new SQLiteConnection(OffOEItem.dbpath());
            // Exact match on the plain or formatted number; the plain itemNo found here is what
            // the lot query uses.
            var offOEItem = db.GetAllWithChildren<OffOEItem>().Where(y => y.itemNo == strItemCode || y.itemNoNumberFormat == strItemCode).ToList().FirstOrDefault();
            db.Close();
            // Today as a yyyyMMdd integer, so numeric comparison with expiryDate follows date
            // order.
            int strTodayNumeric = Convert.ToInt32(DateTime.Today.ToString("yyyyMMdd"));

            var dbconn = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
            // OffICOPT is read only when the current web service version is at least the minimum
            // for automatic lot and serial assignment.
            if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerAutoAssignLotSerialAsSage) >= 0)
            {
                var command0 = new Microsoft.Data.Sqlite.SqliteCommand("SELECT * FROM OffICOPT", dbconn);
                dbconn.Open();
                var reader0 = command0.ExecuteReader();
                // Only the first row of OffICOPT is used.
                if (reader0.Read())
                {
                    intLSORTBY = Convert.ToInt32(reader0["LSORTBY"]);
                    intLFIRST = Convert.ToInt32(reader0["LFIRST"]);
                }

                reader0.Close();
            }

           
            // LSORTBY picks the key (1 lot number, 2 stock date, 3 expiry) and LFIRST the
            // direction (1 ascending, 2 descending).
            if (intLSORTBY == 1 && intLFIRST == 1)
            {
                strSortSql = "ORDER BY lotNum";
            }

            if (intLSORTBY == 1 && intLFIRST == 2)
            {
                strSortSql = "ORDER BY lotNum DESC";
            }

            if (intLSORTBY == 2 && intLFIRST == 1)
            {
                strSortSql = "ORDER BY stockDate, lotNum";
            }

            if (intLSORTBY == 2 && intLFIRST == 2)
            {
                strSortSql = "ORDER BY stockDate DESC, lotNum DESC";
            }

            if (intLSORTBY == 3 && intLFIRST == 1)
            {
                // HASEXP ascending puts lots without expiry (expiryDate 0, HASEXP 0) ahead of
                // expiring ones, then earliest expiry first.
                strSortSql = "ORDER BY HASEXP, expiryDate, lotNum";
            }

            if (intLSORTBY == 3 && intLFIRST == 2)
            {
                strSortSql = "ORDER BY HASEXP DESC, expiryDate DESC, lotNum DESC";
            }

            // expiryDate 0 means no expiry. QtyAvail is available minus ordered: 10 available and
            // 4 ordered gives 6, while 5 and 5 is excluded. Location and item are parameters;
            // today's value is concatenated.
            var command = new Microsoft.Data.Sqlite.SqliteCommand("SELECT lotNumF as LotNo, expiryDate as ExpireDate, stockDate as StockDate, qtyAvail - QTYORDED as QtyAvail FROM ( SELECT *, CASE WHEN (expiryDate = 0) THEN 0 ELSE 1 END HASEXP FROM OffItemLotInfo WHERE location = $location AND itemNum = $itemNo AND (expiryDate = 0 OR expiryDate >= " + strTodayNumeric.ToString() + ") AND quartRelDT = 0 AND qtyAvail - QTYORDED > 0 " + strSortSql + " ) A", dbconn);
            command.Parameters.AddWithValue("$location", Location ?? string.Empty);
            command.Parameters.AddWithValue("$itemNo", offOEItem.itemNo);
            dbconn.Open();
            var dr = command.ExecuteReader();
            tabl.Load(dr);
            // Added after Load, and set only on row 0, so callers read the sort settings from the
            // first row; an empty table carries none.
            tabl.Columns.Add("LSORTBY", typeof(int));
            tabl.Columns.Add("LFIRST", typeof(int));
            if (tabl.Rows.Count > 0)
            {
                tabl.Rows[0]["LSORTBY"] = intLSORTBY;
                tabl.Rows[0]["LFIRST"] = intLFIRST;
            }

            dbconn.Close();

            return tabl;
        }

        /// <summary>
        /// Lists serials of an item at one location that are unreserved, have status 1 and are
        /// unexpired, in the order set by the serial options.
        /// </summary>
        public async static Task<DataTable> CheckSerialList(string strItemCode, string Location)
        {
            DataTable tabl = new DataTable("SerialInfo");

            // Kept when the version check fails or OffICOPT has no row; the default clause below
            // survives only for pairs outside the six handled.
            int intSSORTBY = 3;
            int intSFIRST = 1;
            string strSortSql = "ORDER BY HASEXP DESC, expiryDate, serialNum";

            var db = new SQLiteConnection(OffOEItem.dbpath());
            var offOEItem = db.GetAllWithChildren<OffOEItem>().Where(y => y.itemNo == strItemCode || y.itemNoNumberFormat == strItemCode).ToList().FirstOrDefault();
            db.Close();

            // yyyyMMdd integer, compared numerically with expiryDate.
            int strTodayNumeric = Convert.ToInt32(DateTime.Today.ToString("yyyyMMdd"));

            var dbconn = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
            if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerAutoAssignLotSerialAsSage) >= 0)
            {
                var command0 = new Microsoft.Data.Sqlite.SqliteCommand("SELECT * FROM OffICOPT", dbconn);
                dbconn.Open();
                var reader0 = command0.ExecuteReader();
                if (reader0.Read())
                {
                    // SSORTBY picks the key (1 serial number, 2 stock date, 3 expiry) and SFIRST
                    // the direction (1 ascending, 2 descending).
                    intSSORTBY = Convert.ToInt32(reader0["SSORTBY"]);
                    intSFIRST = Convert.ToInt32(reader0["SFIRST"]);
                }

                reader0.Close();
            }


            if (intSSORTBY == 1 && intSFIRST == 1)
            {
                strSortSql = "ORDER BY serialNum";
            }

            if (intSSORTBY == 1 && intSFIRST == 2)
            {
                strSortSql = "ORDER BY serialNum DESC";
            }

            if (intSSORTBY == 2 && intSFIRST == 1)
            {
                strSortSql = "ORDER BY stockDate, serialNum";
            }

            if (intSSORTBY == 2 && intSFIRST == 2)
            {
                strSortSql = "ORDER BY stockDate DESC, serialNum DESC";
            }

            if (intSSORTBY == 3 && intSFIRST == 1)
            {
                // HASEXP ascending lists serials without expiry first, then the earliest expiry.
                strSortSql = "ORDER BY HASEXP, expiryDate, serialNum";
            }

            if (intSSORTBY == 3 && intSFIRST == 2)
            {
                strSortSql = "ORDER BY HASEXP DESC, expiryDate DESC, serialNum DESC";
            }

            // Unlike the lot query there is no quantity test: a serial qualifies when RESVFORORD
            // is 0, status is 1 and it has not expired.
            var command = new Microsoft.Data.Sqlite.SqliteCommand("SELECT serialNumF as SerialNo, expiryDate as ExpireDate, stockDate as StockDate FROM ( SELECT *, CASE WHEN (expiryDate = 0) THEN 0 ELSE 1 END HASEXP FROM OffItemSerialInfo WHERE  RESVFORORD = 0 AND location = $location AND itemNum = $itemNo AND (expiryDate = 0 OR expiryDate >= " + strTodayNumeric.ToString() + ") AND [status] = 1 " + strSortSql + " ) A", dbconn);
            command.Parameters.AddWithValue("$location", Location ?? string.Empty);
            command.Parameters.AddWithValue("$itemNo", offOEItem.itemNo);
            dbconn.Open();
            var dr = command.ExecuteReader();
            tabl.Load(dr);
            // Only the first row receives the sort settings; an empty table carries none.
            tabl.Columns.Add("SSORTBY", typeof(int));
            tabl.Columns.Add("SFIRST", typeof(int));
            if (tabl.Rows.Count > 0)
            {
                tabl.Rows[0]["SSORTBY"] = intSSORTBY;
                tabl.Rows[0]["SFIRST"] = intSFIRST;
            }

            dbconn.Close();

            return tabl;
        }
    
        /// <summary>
        /// Returns the unit a price record names as default, choosing the sale unit when strdate
        /// falls inside the sale window and the base unit otherwise.
        /// </summary>
        static string GetDefaultOEPriceUom(string sItemNo, string currency, string pricelist, string strdate = "")
        {
            string ret = string.Empty;
            string stockUOM = string.Empty;
            if (string.IsNullOrEmpty(strdate))
            {
                strdate = DateTime.Today.ToString("yyyyMMdd");
            }

            var db = new SQLiteConnection(OffOEItem.dbpath());
            // Exact, case-sensitive match on the plain item number; the stock unit stays empty
            // when no item is found.
            var offOEItem = db.GetAllWithChildren<OffOEItem>().Where(y => y.itemNo == sItemNo).ToList().FirstOrDefault();
            db.Close();
            if (offOEItem != null)
            {
                stockUOM = offOEItem.stockUnit;
            }

            db = new SQLiteConnection(OffICPRIC.dbpath());
            // Currency, item and price list must all match exactly; without a record the stock
            // unit is returned.
            var OffIcpric = db.GetAllWithChildren<OffICPRIC>().Where(y => y.CURRENCY == currency && y.ITEMNO == sItemNo && y.PRICELIST == pricelist).ToList().FirstOrDefault();
            db.Close();
            if (OffIcpric != null)
            {
                string strDSALESTART = string.Empty;
                string strDSALEEND = string.Empty;
                bool blnBothNull = false;

                // With both sale dates empty there is no sale window, so the base pricing rules
                // apply.
                if (string.IsNullOrEmpty(OffIcpric.DSALESTART) && string.IsNullOrEmpty(OffIcpric.DSALEEND))
                {
                    blnBothNull = true;
                }
                else
                {
                    if (string.IsNullOrEmpty(OffIcpric.DSALESTART))
                    {
                        // A missing start becomes the lowest value yyyyMMdd can produce, which
                        // Convert.ToInt32 reads as 10101, below any real date.
                        var dt1 = DateTime.MinValue;
                        strDSALESTART = dt1.ToString("yyyyMMdd");
                    }
                    else
                    {
                        strDSALESTART = OffIcpric.DSALESTART;
                    }

                    if (string.IsNullOrEmpty(OffIcpric.DSALEEND))
                    {
                        // A missing end becomes the highest value the format can produce, so the
                        // window has no upper limit.
                        var dt2 = DateTime.MaxValue;
                        strDSALEEND = dt2.ToString("yyyyMMdd");
                    }
                    else
                    {
                        strDSALEEND = OffIcpric.DSALEEND;
                    }
                }

                // Both bounds are inclusive, and all values are compared as yyyyMMdd integers.
                if (!blnBothNull && Convert.ToInt32(strDSALESTART) <= Convert.ToInt32(strdate) && Convert.ToInt32(strdate) <= Convert.ToInt32(strDSALEEND))
                {
                    // Sale price type 1 uses the sale unit, 2 the default sale unit, 3 the item's
                    // stock unit; any other type returns an empty string.
                    if (OffIcpric.SPRICETYPE == 1)
                    {
                        ret = OffIcpric.DSALEUNIT;
                    }
                    else if (OffIcpric.SPRICETYPE == 2)
                    {
                        ret = OffIcpric.DEFSUNIT;
                    }
                    else if (OffIcpric.SPRICETYPE == 3)
                    {
                        ret = stockUOM;
                    }
                }
                else
                {
                    // Base price type 1 uses the base unit, 2 the default base unit, 3 the stock
                    // unit; any other type returns an empty string.
                    if (OffIcpric.BPRICETYPE == 1)
                    {
                        ret = OffIcpric.DBASEUNIT;
                    }
                    else if (OffIcpric.BPRICETYPE == 2)
                    {
                        ret = OffIcpric.DEFBUNIT;
                    }
                    else if (OffIcpric.BPRICETYPE == 3)
                    {
                        ret = stockUOM;
                    }
                }
            }
            else
            {
                ret = stockUOM;
            }

            return ret;
        }

    }
}
