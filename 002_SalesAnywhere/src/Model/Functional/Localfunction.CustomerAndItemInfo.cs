/*
 * Reads customer, payment-code, ship-to, stock and item-price records from local SQLite files and
 * copies them into DataTables whose column names and order are fixed here, and writes stock
 * deductions back to the same store. The methods work through connections to the files named by
 * each offline class's dbpath() and keep no state between calls, so they can be called in any
 * order. Every Rows.Add call fills the row by position, so its values must follow the exact order
 * in which the columns were added. The async methods contain no await, so their work runs
 * synchronously before the completed task is returned. Item listing pages 30 rows at a time and
 * prices each item from the customer's list, then from the company default list, then as a
 * zero-price row.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using SalesAnywhere.Model.OfflineClass;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {

        /// <summary>
        /// Returns a one-row table for the customer whose customerId matches, built from the first
        /// OfflineCustomer record found with its child records loaded through GetAllWithChildren;
        /// the column list below also fixes the value order the Rows.Add call must follow.
        /// </summary>
        public static async Task<DataTable> GetCustomerInfoWithPXList(string customerID)
        {
            DataTable CustomerInfo = new DataTable("CustomerInfo");
            CustomerInfo.Columns.Add("CustName", typeof(string));
            CustomerInfo.Columns.Add("CustAddr1", typeof(string));
            CustomerInfo.Columns.Add("CustAddr2", typeof(string));
            CustomerInfo.Columns.Add("CustAddr3", typeof(string));
            CustomerInfo.Columns.Add("CustAddr4", typeof(string));
            CustomerInfo.Columns.Add("ContactName", typeof(string));
            CustomerInfo.Columns.Add("Telephone", typeof(string));
            CustomerInfo.Columns.Add("Currency", typeof(string));
            CustomerInfo.Columns.Add("Decimals", typeof(string));
            CustomerInfo.Columns.Add("PXList", typeof(string));
            CustomerInfo.Columns.Add("DefaultList", typeof(string));
            CustomerInfo.Columns.Add("ThouSep", typeof(string));
            CustomerInfo.Columns.Add("DecSep", typeof(string));
            CustomerInfo.Columns.Add("CurSymbol", typeof(string));
            CustomerInfo.Columns.Add("SHTEXTSTRE1", typeof(string));
            CustomerInfo.Columns.Add("SHTEXTSTRE2", typeof(string));
            CustomerInfo.Columns.Add("SHTEXTSTRE3", typeof(string));
            CustomerInfo.Columns.Add("SHTEXTSTRE4", typeof(string));
            CustomerInfo.Columns.Add("SHNAMECITY", typeof(string));
            CustomerInfo.Columns.Add("SHCODESTTE", typeof(string));
            CustomerInfo.Columns.Add("SHCODEPSTL", typeof(string));
            CustomerInfo.Columns.Add("SHCODECTRY", typeof(string));
            CustomerInfo.Columns.Add("NAMELOCN", typeof(string));
            // custCurr and funCurr are declared here but the Rows.Add call below fills both with
            // null.
            CustomerInfo.Columns.Add("custCurr", typeof(string));
            CustomerInfo.Columns.Add("funCurr", typeof(string));

            CustomerInfo.Columns.Add("NAMECITY", typeof(string));
            CustomerInfo.Columns.Add("CODESTTE", typeof(string));
            CustomerInfo.Columns.Add("CODEPSTL", typeof(string));
            CustomerInfo.Columns.Add("CODECTRY", typeof(string));
            CustomerInfo.Columns.Add("TEXTPHON2", typeof(string));
            CustomerInfo.Columns.Add("CODETERM", typeof(string));
            CustomerInfo.Columns.Add("CUSTTYPE", typeof(string));
            CustomerInfo.Columns.Add("CODETERR", typeof(string));
            CustomerInfo.Columns.Add("EMAIL2", typeof(string));
            CustomerInfo.Columns.Add("EMAIL1", typeof(string));
            // Rows.Add converts each supplied value to these typed columns, so a value that cannot
            // become bool, double or int makes the call throw.
            CustomerInfo.Columns.Add("SWCHKLIMIT", typeof(bool));
            CustomerInfo.Columns.Add("AMTCRLIMT", typeof(double));
            CustomerInfo.Columns.Add("AMTTOTCUST", typeof(double));
            CustomerInfo.Columns.Add("DEFSHIPVIA", typeof(string));
            CustomerInfo.Columns.Add("CODETAXGRP", typeof(string));
            CustomerInfo.Columns.Add("TAXSTTS1", typeof(int));
            CustomerInfo.Columns.Add("TAXSTTS2", typeof(int));
            CustomerInfo.Columns.Add("TAXSTTS3", typeof(int));
            CustomerInfo.Columns.Add("TAXSTTS4", typeof(int));
            CustomerInfo.Columns.Add("TAXSTTS5", typeof(int));
            CustomerInfo.Columns.Add("SWHOLD", typeof(int));
            CustomerInfo.Columns.Add("PAYMCODE", typeof(string));
            CustomerInfo.Columns.Add("IDNATACCT", typeof(string));
            CustomerInfo.Columns.Add("AMTBALCUST", typeof(double));
            CustomerInfo.Columns.Add("AMTARPEND", typeof(double));
            CustomerInfo.Columns.Add("AMTOEPEND", typeof(double));
            CustomerInfo.Columns.Add("AMTXXPEND", typeof(double));
            CustomerInfo.Columns.Add("AMTTOTACCT", typeof(double));
            CustomerInfo.Columns.Add("SALESPERSONCODE1", typeof(string));
            CustomerInfo.Columns.Add("SALESPERSONCODE2", typeof(string));
            CustomerInfo.Columns.Add("SALESPERSONCODE3", typeof(string));
            CustomerInfo.Columns.Add("SALESPERSONCODE4", typeof(string));
            CustomerInfo.Columns.Add("SALESPERSONCODE5", typeof(string));
            CustomerInfo.Columns.Add("SALESPERSONNAME1", typeof(string));
            CustomerInfo.Columns.Add("SALESPERSONNAME2", typeof(string));
            CustomerInfo.Columns.Add("SALESPERSONNAME3", typeof(string));
            CustomerInfo.Columns.Add("SALESPERSONNAME4", typeof(string));
            CustomerInfo.Columns.Add("SALESPERSONNAME5", typeof(string));
            CustomerInfo.Columns.Add("SALESPERSONPCT1", typeof(double));
            CustomerInfo.Columns.Add("SALESPERSONPCT2", typeof(double));
            CustomerInfo.Columns.Add("SALESPERSONPCT3", typeof(double));
            CustomerInfo.Columns.Add("SALESPERSONPCT4", typeof(double));
            CustomerInfo.Columns.Add("SALESPERSONPCT5", typeof(double));
            CustomerInfo.Columns.Add("CTACPHONE", typeof(string));
            CustomerInfo.Columns.Add("CTACFAX", typeof(string));
            var conn = new SQLiteConnection(OfflineCustomer.dbpath(), true);
            // FirstOrDefault keeps only the first matching record; any further records with the
            // same customerId are ignored.
            var offlineCustomer = conn.GetAllWithChildren<OfflineCustomer>(s => s.customerId == customerID).FirstOrDefault();
            // Values land in columns by position, not by name: the 30th value, fax, fills
            // TEXTPHON2, AMTBALDUET fills AMTTOTCUST and description fills NAMELOCN, so inserting
            // a column earlier in the list shifts every later value.
            CustomerInfo.Rows.Add(offlineCustomer.customerName, offlineCustomer.address1, offlineCustomer.address2, offlineCustomer.address3, offlineCustomer.address4, offlineCustomer.contactName, offlineCustomer.telephone, offlineCustomer.currency, offlineCustomer.decimals, offlineCustomer.priceList, offlineCustomer.defaultList, offlineCustomer.thousandSeparator, offlineCustomer.decimalSeparator, offlineCustomer.currencySymbol, offlineCustomer.shipmentAddress1, offlineCustomer.shipmentAddress2, offlineCustomer.shipmentAddress3, offlineCustomer.shipmentAddress4, offlineCustomer.shipmentCity, offlineCustomer.shipmentState, offlineCustomer.shipmentPostal, offlineCustomer.shipmentCountry, offlineCustomer.description, null, null, offlineCustomer.cityName, offlineCustomer.state, offlineCustomer.postal, offlineCustomer.country, offlineCustomer.fax, offlineCustomer.terms, offlineCustomer.custType, offlineCustomer.Territory, offlineCustomer.companyEmail, offlineCustomer.contactEmail, offlineCustomer.hasSetCreditLimit, offlineCustomer.amtOfCreditLimit, offlineCustomer.AMTBALDUET, offlineCustomer.defShipVia, offlineCustomer.taxGroup, offlineCustomer.TaxClassCode1, offlineCustomer.TaxClassCode2, offlineCustomer.TaxClassCode3, offlineCustomer.TaxClassCode4, offlineCustomer.TaxClassCode5, offlineCustomer.SWHOLD, offlineCustomer.defaultPaymentCode, offlineCustomer.IDNATACCT, offlineCustomer.AMTBALCUST, offlineCustomer.AMTARPEND, offlineCustomer.AMTOEPEND, offlineCustomer.AMTXXPEND, offlineCustomer.AMTTOTACCT, offlineCustomer.CODESLSP1, offlineCustomer.CODESLSP2, offlineCustomer.CODESLSP3, offlineCustomer.CODESLSP4, offlineCustomer.CODESLSP5, offlineCustomer.SALESNAME1, offlineCustomer.SALESNAME2, offlineCustomer.SALESNAME3, offlineCustomer.SALESNAME4, offlineCustomer.SALESNAME5, offlineCustomer.PCTSASPLT1, offlineCustomer.PCTSASPLT2, offlineCustomer.PCTSASPLT3, offlineCustomer.PCTSASPLT4, offlineCustomer.PCTSASPLT5, offlineCustomer.CTACPHONE, offlineCustomer.CTACFAX);
            // The DataTable row already holds its values, so the connection is no longer needed
            // once the row is added.
            conn.Close();
            return CustomerInfo;

        }

        /// <summary>
        /// Returns one row per record from the unfiltered OffARPTP select, pairing each payment
        /// code with its numeric payment type; an empty source gives an empty table that still has
        /// both columns.
        /// </summary>
        public static async Task<DataTable> GetPaymCodes()
        {
            DataTable _PaymCodes = new DataTable("Payment");
            _PaymCodes.Columns.Add("PaymCode", typeof(string));
            _PaymCodes.Columns.Add("PaymType", typeof(int));
            var _sql = $"select * from OffARPTP";
            var _offARptPType = OffARPTP.Query(OffARPTP.dbpath(),_sql);
            foreach (var _offARPtPType in _offARptPType )
            {
                _PaymCodes.Rows.Add(_offARPtPType.PAYMCODE, _offARPtPType.PAYMTYPE);
            }
            return _PaymCodes;
        }


        /// <summary>
        /// Returns one row per OffLocDetail record whose customerId matches, in the order the query
        /// yields them; a customer with no ship-to locations gives an empty table with all
        /// seventeen columns.
        /// </summary>
        public static async Task<DataTable> GetCustomerShipToLocation(string customerID)
        {
            DataTable _CustomerShipToLocation = new DataTable("datShipLoc");
            _CustomerShipToLocation.Columns.Add("LocCode", typeof(string));
            _CustomerShipToLocation.Columns.Add("addressA", typeof(string));
            _CustomerShipToLocation.Columns.Add("addressB", typeof(string));
            _CustomerShipToLocation.Columns.Add("addressC", typeof(string));
            _CustomerShipToLocation.Columns.Add("addressD", typeof(string));
            _CustomerShipToLocation.Columns.Add("city", typeof(string));
            _CustomerShipToLocation.Columns.Add("State", typeof(string));
            _CustomerShipToLocation.Columns.Add("PostalCode", typeof(string));
            _CustomerShipToLocation.Columns.Add("Country", typeof(string));
            _CustomerShipToLocation.Columns.Add("description", typeof(string));
            _CustomerShipToLocation.Columns.Add("telephone", typeof(string));
            _CustomerShipToLocation.Columns.Add("fax", typeof(string));
            _CustomerShipToLocation.Columns.Add("email", typeof(string));
            _CustomerShipToLocation.Columns.Add("contactName", typeof(string));
            _CustomerShipToLocation.Columns.Add("contactPhone", typeof(string));
            _CustomerShipToLocation.Columns.Add("contactFax", typeof(string));
            _CustomerShipToLocation.Columns.Add("contactEmail", typeof(string));
            var conn = new SQLiteConnection(OffLocDetail.dbpath(), true);
            // ToList reads every matching record before the loop starts, and each record fills one
            // row positionally in the column order above.
            foreach (var offShipTo in conn.GetAllWithChildren<OffLocDetail>(s => s.customerId == customerID).ToList())
            {
                _CustomerShipToLocation.Rows.Add(offShipTo.locCode, offShipTo.address1, offShipTo.address2, offShipTo.address3, offShipTo.address4, offShipTo.city, offShipTo.state, offShipTo.postalCode, offShipTo.country, offShipTo.description, offShipTo.telephone, offShipTo.fax, offShipTo.email, offShipTo.contactName, offShipTo.contactPhone, offShipTo.contactFax, offShipTo.contactEmail);

            }
            conn.Close();
            return _CustomerShipToLocation;
        }
        /// <summary>
        /// Returns one row per stored location of the item from Offitemlocdtl; the key is first
        /// passed through GetUnFormatItemNo, so stored item numbers are compared against that
        /// result rather than the text as given.
        /// </summary>
        public static async Task<DataTable> GetStkCntTab(string itemNo)
        {
            string ItemNoFM = GetUnFormatItemNo(itemNo);
            DataTable dt = new DataTable("StockCount");
            dt.Columns.Add("Location", typeof(string));
            dt.Columns.Add("QtytAvailableToShip", typeof(double));
            dt.Columns.Add("QtyOnHand", typeof(double));
            dt.Columns.Add("QtyOnOrder", typeof(double));
            dt.Columns.Add("QTYSALORDR", typeof(double));
            dt.Columns.Add("QTYCOMMIT", typeof(double));
            var conn = new SQLiteConnection(Offitemlocdtl.dbpath(), true);
            var _StockCount = conn.Table<Offitemlocdtl>().Where(x => x.itemNo == ItemNoFM).ToList();
            // ToList has already read the rows into memory, so the connection can close before
            // they are copied into the table.
            conn.Close();
            foreach (var _offitemlocdtl in _StockCount)
            {
                dt.Rows.Add(_offitemlocdtl.location, _offitemlocdtl.QtytAvailableToShip, _offitemlocdtl.QtyOnHand, _offitemlocdtl.QtyOnOrder, _offitemlocdtl.QTYSALORDR, _offitemlocdtl.QTYCOMMIT);
            }
            return dt;
        }

        /// <summary>
        /// Takes the stock lines of a document kept offline off the offline quantity available to
        /// ship at their locations, in stocking units.
        /// </summary>
        public static void UpdateOfflineStock(System.Collections.ObjectModel.ObservableCollection<Class.SaleItem> items)
        {
            var conn = new SQLiteConnection(Offitemlocdtl.dbpath(), true);
            // Only lines whose itemType is "1" change stock; one connection serves the whole loop
            // and is closed after it.
            foreach (Class.SaleItem item in items.Where(x => x.itemType == "1"))
            {
                string itemNo = GetUnFormatItemNo(item.itemNo);
                string location = item.location;
                // Both the unformatted item number and the line's location must match, so a line
                // with no stored row for that pair leaves stock unchanged.
                var stock = conn.Table<Offitemlocdtl>().Where(x => x.itemNo == itemNo && x.location == location).FirstOrDefault();
                if (stock != null)
                {
                    // For example, quantity 2 with convertFactor 12 takes 24 off; no lower bound
                    // is applied, so the stored value can drop below zero.
                    stock.QtytAvailableToShip -= item.quantity * item.convertFactor;
                    // sqlite-net's Update writes the changed record back, matching it by its
                    // primary key.
                    conn.Update(stock);
                }
            }
            conn.Close();
        }

        /// <summary>
        /// Returns up to 30 displayed items from OffOEItem that match the search text, each with a
        /// unit price for the customer, location and today's date, a thumbnail path and the item's
        /// stock, lot and serial flags.
        /// </summary>
        public static async Task<DataTable> GetItemInfoAndImagewithUomCcy(string custId, string lastItemNo,string cmpName,int sortType,string sItem, string sDesc, bool isOE,string location,string itemGroup)
        {
            DataTable dtItemIng = new DataTable("ItemList");
            dtItemIng.Columns.Add("fmtitemno", typeof(string));
            dtItemIng.Columns.Add("itemdesc", typeof(string));
            dtItemIng.Columns.Add("unitprice", typeof(decimal));
            dtItemIng.Columns.Add("url", typeof(string));
            dtItemIng.Columns.Add("PriceDecimals", typeof(int));
            dtItemIng.Columns.Add("priceuom", typeof(string));
            dtItemIng.Columns.Add("ccy", typeof(string));
            dtItemIng.Columns.Add("priceList", typeof(string));
            dtItemIng.Columns.Add("isKitItem", typeof(int));
            dtItemIng.Columns.Add("defaultKitNo", typeof(string));
            dtItemIng.Columns.Add("basePrice", typeof(decimal));
            dtItemIng.Columns.Add("taxStatus", typeof(string));
            dtItemIng.Columns.Add("dPLbasePrice", typeof(decimal));
            dtItemIng.Columns.Add("dPLUOM", typeof(string));
            dtItemIng.Columns.Add("isStockItem", typeof(int));
            dtItemIng.Columns.Add("isLotItem", typeof(int));
            dtItemIng.Columns.Add("isSerialItem", typeof(int));

            var conn = new SQLiteConnection(OffOEItem.dbpath(), true);
            var _sql = $"SELECT *  FROM OffOEItem ";
            var whereStatement = "";
            // Item text matches itemNo or itemNoNumberFormat anywhere in the value, description
            // text matches description, and when both are given both must hold.
            if (sDesc != "" || sItem != "")
                {
                    whereStatement += "where ";
                    if (sItem != "")
                    {
                        // Each single quote in the search text is doubled so the text stays inside
                        // the SQL literal. itemNo and itemNoNumberFormat both match anywhere in
                        // the value.
                        whereStatement += "(itemNo LIKE '%" + sItem.Replace("'", "''") + 
                                          "%' OR itemNoNumberFormat LIKE '%" + sItem.Replace("'", "''") + "%')";

                    }
                    if (sDesc != "" && sItem != "")
                        whereStatement += " AND ";

                    if (sDesc != "")
                        whereStatement += "description Like '%" + sDesc.Replace("'", "''") + "%'";
                    // display = true is appended in both branches, so hidden items never appear
                    // whatever the search text.
                    whereStatement += " AND display = true";
                }
                else
                    whereStatement = "where display = true";

                // lastItemNo is a row count, not an item number: "60" gives "... limit 30 offset
                // 60;", the 61st to 90th matches; "0" adds no offset, and Convert.ToInt32 throws
                // on non-numeric text.
                _sql = _sql + whereStatement  +  " limit 30 ";
                    if (Convert.ToInt32(lastItemNo) != 0)
                    {
                        _sql = _sql + "offset " + Convert.ToInt32(lastItemNo) + ";";
                    }

              var offOeItem = conn.Query<OffOEItem>(_sql);
              
            conn = new SQLiteConnection(OfflineCustomer.dbpath(), true);
            // This customer record supplies the currency, default price list and decimals used for
            // every row built below.
            var offlineCustomer = conn.Table<OfflineCustomer>().Where(y => y.customerId == custId).FirstOrDefault();
            conn.Close();
            string primaryPX = String.Empty;
            string defPX = string.Empty;
            // primaryPX is the customer's defaultList when that is set; otherwise it stays empty.
            if (!string.IsNullOrEmpty(offlineCustomer.defaultList))
            {
                primaryPX = offlineCustomer.defaultList;
            }
            // defPX is the trimmed DEFPRICE of the first OffYWOPT row, read through
            // Microsoft.Data.Sqlite from the same file as OfflineCustomer; with no rows it stays
            // empty.
            var _sqlYWOPT = "SELECT * FROM OffYWOPT ";
            using (SqliteConnection db = new SqliteConnection($"Data Source={OfflineCustomer.dbpath()}"))
            {
                SqliteCommand selectCommand = new SqliteCommand(_sqlYWOPT, db);
                db.Open();
                SqliteDataReader query = selectCommand.ExecuteReader();
                if (query.Read())
                {
                    defPX = query["DEFPRICE"].ToString().Trim();
                }

                db.Close();
            }
          
            // Each item is priced first from primaryPX, then from defPX, and finally gets a
            // zero-price row, so every item on the page yields exactly one row.
            foreach (var result in offOeItem)
            {
                var priceUom = GetDefaultOEPriceUom(result.itemNo, offlineCustomer.currency, primaryPX, "");
              conn = new SQLiteConnection(Offitemprice.dbpath(), true);
              // qty <= 1 with ORDER BY qty DESC picks, among breaks for this exact customer,
              // currency, list, location, UOM and today's date, the one with the largest minimum
              // quantity not above 1; with breaks at 0, 1 and 10, the qty 1 row wins.
              var priceItemBySql = $"Select * From Offitemprice where customerId = ? AND itemNo = ? AND currency = ? AND priceList = ? AND location = ? AND pxdate = ? AND uom = ? AND qty <= ? Order by qty DESC";
              // pxdate must equal DateTime.Now.Date, midnight of the current day, so prices stored
              // for any other date are not found.
              var priceIt = conn.Query<Offitemprice>(priceItemBySql, custId, result.itemNo, offlineCustomer.currency, primaryPX, location, DateTime.Now.Date, priceUom, 1).FirstOrDefault();
              
              var _offOeItem = $"Select * From OffOEItem Where itemNo = ?";
              // This query goes through the Offitemprice connection, so stockItem, hasLot and
              // hasSerial come from the OffOEItem table in that database file.
              var byItemNo = conn.Query<OffOEItem>(_offOeItem, result.itemNo).FirstOrDefault();

              conn.Close();

              // The path is <LocalApplicationData>\Itemimages\<current
              // company>\Thumbnail\<itemNo>.jpg, with the parts after LocalApplicationData joined
              // by literal backslashes, and it is built whether or not the file exists.
              var imagepath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Itemimages\\" + WS.currentCompanyName + "\\Thumbnail\\" + result.itemNo + ".jpg");
                if (priceIt != null)
                {
                    // The priceList column records which list supplied the price: primaryPX here,
                    // defPX in the fallback branch.
                    dtItemIng.Rows.Add(result.itemNoNumberFormat, result.description, priceIt.unitprice, imagepath,
                        priceIt.priceDecs, priceIt.pxuom, offlineCustomer.currency, primaryPX,
                        result.isKittingItem, result.DefaultKittingNo, priceIt.baseprice,
                        priceIt.taxStatus, priceIt.dPLbasePrice, priceIt.dPLUOM, byItemNo.stockItem, byItemNo.hasLot,
                        byItemNo.hasSerial);
                }
                else
                {
                    // Fallback to the company default list: the price UOM is looked up again with
                    // defPX as the list before the same single-unit query is repeated.
                    priceUom = GetDefaultOEPriceUom(result.itemNo, offlineCustomer.currency, defPX, "");
                    conn = new SQLiteConnection(Offitemprice.dbpath(), true);
                    priceItemBySql =
                        $"Select * From Offitemprice where customerId = ? AND itemNo = ? AND currency = ? AND priceList = ? AND location = ? AND pxdate = ? AND uom = ? AND qty <= ? Order by qty DESC";
                    priceIt = conn.Query<Offitemprice>(priceItemBySql, custId, result.itemNo, offlineCustomer.currency,
                        defPX, location, DateTime.Now.Date, priceUom, 1).FirstOrDefault();
                    conn.Close();
                    if (priceIt != null)
                    {
                        dtItemIng.Rows.Add(result.itemNoNumberFormat, result.description, priceIt.unitprice, imagepath,
                            priceIt.priceDecs, priceIt.pxuom, offlineCustomer.currency, defPX,
                            result.isKittingItem, result.DefaultKittingNo, priceIt.baseprice,
                            priceIt.taxStatus, priceIt.dPLbasePrice, priceIt.dPLUOM, byItemNo.stockItem,
                            byItemNo.hasLot, byItemNo.hasSerial);
                    }
                    else
                    {
                        // No price in either list: unit, base and dPL prices are 0, decimals come
                        // from the customer, priceList is empty, taxStatus is "N/A" and priceUom
                        // fills both UOM columns.
                        dtItemIng.Rows.Add(result.itemNoNumberFormat, result.description, 0, imagepath, offlineCustomer.decimals,
                            priceUom, offlineCustomer.currency, string.Empty, result.isKittingItem,
                            result.DefaultKittingNo, 0, "N/A", 0, priceUom, byItemNo.stockItem, byItemNo.hasLot,
                            byItemNo.hasSerial);
                    }
                }
            }


           
            
            // Rows follow the order of the page query, one per matched item.
            return dtItemIng;
        }
    }
}
