/*
 * Reads cached sales data from local SQLite files for offline use: user records through
 * sqlite-net, and locations, ship-via codes and customers as lists or DataTables. SearchFunc turns
 * a list of filter names and a parallel array of values into one SQL string. It adds joins by
 * cutting off and re-appending a trailing "WHERE ", then adds filters, status conditions, ordering
 * and paging. It copies the rows into a DataTable whose first column, Reserved, is "1" on every
 * row. The transaction type is read from the filters before the SELECT is chosen, because the
 * column list and joins depend on it, and the caller's column lists are changed along the way.
 */
using Microsoft.Data.Sqlite;
using SalesAnywhere.Model.OfflineClass;
using SalesAnywhere.Model.Class;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SQLite;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {
        public static string ErrorString { set; get; }

        /// <summary>
        /// Makes sure a UserDbVension row exists for the current company and user. The table is
        /// created if missing, and the key is the company name followed directly by the user name,
        /// e.g. "C1" and "U7" give "C1U7". UserDbVension.CreateUser runs only when no row has that
        /// UuId.
        /// </summary>
        public static void setcurrent()
        {
            var db = new SQLiteConnection(UserDbVension.dbpath(),true);
            db.CreateTable<UserDbVension>();
            string Id = WS.currentCompanyName + WS.currentUser;
            var reslt = db.Table<UserDbVension>().Where(x => x.UuId == Id).ToList();

            if (reslt.Count == 0)
            {
                UserDbVension.CreateUser(WS.currentUser,WS.currentCompanyName);
            }
        }

        /// <summary>
        /// Runs the lookup on a thread-pool task and returns true only when exactly one row has the
        /// UuId formed as cmpname followed by userId; both no match and several matches give false.
        /// </summary>
        public static async Task<bool> IsUserExist(string cmpname, string userId)
        {
            return await Task.Run(() =>
            {
                string Id = cmpname + userId;
                var db = new SQLiteConnection(UserDbVension.dbpath(), true);
                // Tables are created through the path before the query runs, so a new, empty file
                // yields false rather than a missing-table error.
                UserDbVension.CreateTables(UserDbVension.dbpath());
                var reslt = db.Table<UserDbVension>().Where(x => x.UuId == Id).ToList();
                if (reslt.Count()==1)
                {
                    return true;
                }
                else {
                    return false;
                }
               
            });
        }    

        /// <summary>
        /// Returns each distinct location in Offitemloc once, in whatever order SQLite returns
        /// them. sqlite-net maps the single selected column onto Offitemloc objects, so only
        /// location is filled and copied out.
        /// </summary>
        public static async Task<ObservableCollection<string>> LoadAllPhyLoc()
        {
            var database = new SQLiteConnection(Offitemloc.dbpath(), true);
            List<Offitemloc> results = database.Query<Offitemloc>("Select DISTINCT location from Offitemloc").ToList();
            ObservableCollection<string> locs = new ObservableCollection<string>();

            foreach (var item in results)
            {
                locs.Add(item.location);
            }

            return locs;
        }

        /// <summary>
        /// Copies every OffOEVIA row into a DataTable named ShipViaList with trimmed CODE and NAME,
        /// reading from the same database file as OfflineCustomer.
        /// </summary>
        public static async Task<DataTable> LoadAllShipVia()
        {
            DataTable dt = new DataTable("ShipViaList");
            dt.Columns.Add("CODE", typeof(string));
            dt.Columns.Add("NAME", typeof(string));

            SqliteConnection sqliteconn = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
            string cmd5str = "SELECT * FROM OffOEVIA";
            SqliteCommand cmd5 = new SqliteCommand(cmd5str, sqliteconn);
            sqliteconn.Open();
            SqliteDataReader reader = cmd5.ExecuteReader();
            while (reader.Read())
            {
                DataRow r1 = dt.NewRow();
                // A NULL value arrives as DBNull, whose ToString is the empty string, so NULL and
                // empty codes look the same here.
                r1["CODE"] = reader["CODE"].ToString().Trim();
                r1["NAME"] = reader["NAME"].ToString().Trim();

                dt.Rows.Add(r1);
            }
            sqliteconn.Close();

            return dt;
        }

        /// <summary>
        /// Loads every OfflineCustomer row into 29 string columns that share the source column
        /// names, trimming each value; a NULL becomes an empty string, and a source column that
        /// does not exist makes the reader lookup throw.
        /// </summary>
        public static async Task<DataTable> TestReadQueryResult()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("customerId", typeof(string));
            dt.Columns.Add("customerName", typeof(string));
            dt.Columns.Add("custType", typeof(string));
            dt.Columns.Add("averageDaysPay", typeof(string));
            dt.Columns.Add("cityName", typeof(string));
            dt.Columns.Add("acctSet", typeof(string));
            dt.Columns.Add("address1", typeof(string));
            dt.Columns.Add("address2", typeof(string));
            dt.Columns.Add("address3", typeof(string));
            dt.Columns.Add("contactName", typeof(string));
            dt.Columns.Add("telephone", typeof(string));
            dt.Columns.Add("currency", typeof(string));
            dt.Columns.Add("decimals", typeof(string));
            dt.Columns.Add("priceList", typeof(string));
            dt.Columns.Add("defaultList", typeof(string));
            dt.Columns.Add("thousandSeparator", typeof(string));
            dt.Columns.Add("decimalSeparator", typeof(string));
            dt.Columns.Add("currencySymbol", typeof(string));
            dt.Columns.Add("shipmentName", typeof(string));
            dt.Columns.Add("shipmentAddress1", typeof(string));
            dt.Columns.Add("shipmentAddress2", typeof(string));
            dt.Columns.Add("shipmentAddress3", typeof(string));
            dt.Columns.Add("shipmentAddress4", typeof(string));
            dt.Columns.Add("shipmentCity", typeof(string));
            dt.Columns.Add("shipmentState", typeof(string));
            dt.Columns.Add("shipmentPostal", typeof(string));
            dt.Columns.Add("shipmentCountry", typeof(string));
            dt.Columns.Add("description", typeof(string));
            dt.Columns.Add("IDTAXREGI1", typeof(string));

            SqliteConnection sqliteconn = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
            string cmd5str = "SELECT * FROM OfflineCustomer";
            SqliteCommand cmd5 = new SqliteCommand(cmd5str, sqliteconn);
            sqliteconn.Open();
            SqliteDataReader reader = cmd5.ExecuteReader();
            while (reader.Read())
            {
                DataRow r1 = dt.NewRow();
                r1["customerId"] = reader["customerId"].ToString().Trim();
                r1["customerName"] = reader["customerName"].ToString().Trim();
                r1["custType"] = reader["custType"].ToString().Trim();
                r1["averageDaysPay"] = reader["averageDaysPay"].ToString().Trim();
                r1["cityName"] = reader["cityName"].ToString().Trim();
                r1["acctSet"] = reader["acctSet"].ToString().Trim();
                r1["address1"] = reader["address1"].ToString().Trim();
                r1["address2"] = reader["address2"].ToString().Trim();
                r1["address3"] = reader["address3"].ToString().Trim();
                r1["contactName"] = reader["contactName"].ToString().Trim();
                r1["telephone"] = reader["telephone"].ToString().Trim();
                r1["currency"] = reader["currency"].ToString().Trim();
                r1["decimals"] = reader["decimals"].ToString().Trim();
                r1["priceList"] = reader["priceList"].ToString().Trim();
                r1["defaultList"] = reader["defaultList"].ToString().Trim();
                r1["thousandSeparator"] = reader["thousandSeparator"].ToString().Trim();
                r1["decimalSeparator"] = reader["decimalSeparator"].ToString().Trim();
                r1["currencySymbol"] = reader["currencySymbol"].ToString().Trim();
                r1["shipmentName"] = reader["shipmentName"].ToString().Trim();
                r1["shipmentAddress1"] = reader["shipmentAddress1"].ToString().Trim();
                r1["shipmentAddress2"] = reader["shipmentAddress2"].ToString().Trim();
                r1["shipmentAddress3"] = reader["shipmentAddress3"].ToString().Trim();
                r1["shipmentAddress4"] = reader["shipmentAddress4"].ToString().Trim();
                r1["shipmentCity"] = reader["shipmentCity"].ToString().Trim();
                r1["shipmentState"] = reader["shipmentState"].ToString().Trim();
                r1["shipmentPostal"] = reader["shipmentPostal"].ToString().Trim();
                r1["shipmentCountry"] = reader["shipmentCountry"].ToString().Trim();
                r1["description"] = reader["description"].ToString().Trim();
                r1["IDTAXREGI1"] = reader["IDTAXREGI1"].ToString().Trim();

                dt.Rows.Add(r1);
            }
            sqliteconn.Close();

            return dt;

        }
        /// <summary>
        /// Runs an offline search for the view name ARCUS, "ARCUS " with a trailing space, or
        /// OEORDH, and returns every value as a string. ListOfCol and arrayResultMap are parallel,
        /// so the value at index i belongs to the name at index i. TRANTP, DATEFROM, DATETO,
        /// INCLUDECOMPLETED, LASTROWNO, SHIPORINVNO and AllCustomer are control entries; every
        /// other name is a LIKE filter on that column of table a. ListOfRetColumn lists the result
        /// columns that follow Reserved.
        /// </summary>
        public static async Task<DataTable> SearchFunc(string strViewTableName, List<string> ListOfCol, 
                                                string[] arrayResultMap, List<string> ListOfRetColumn)
        {
            DataTable dt = new DataTable();

            // create multi-selection result table
            dt.Columns.Add("Reserved", typeof(string));

            // lastrowno keeps -1 unless LASTROWNO is given, and -1 means no LIMIT is added; trantp
            // keeps 0 when TRANTP is absent, which takes the quote branches for OEORDH.
            bool orderByBit = false;
            string inbetweenOderDate = "";
            int trantp = 0;
            int lastrowno = -1;
            bool runcode = false;
            bool inclcompltd = false;
            string locationCondition = string.Empty;

            // First pass only to learn the transaction type, since the SELECT list and joins are
            // built before the main filter loop; a non-numeric TRANTP value makes Convert.ToInt16
            // throw.
            for (int i = 0; i < ListOfCol.Count; i++)
            {
                if (ListOfCol[i] == "TRANTP")
                {
                    trantp = Convert.ToInt16(arrayResultMap[i]);
                }
            }

            // With the CYROTOR customization, orders are limited to the locations cached in
            // OffItemloc. For example, cached locations A and O'K give AND (a.LOCATION = 'A' OR
            // a.LOCATION = 'O''K'), with quotes doubled so they stay inside the SQL literal.
            if (WS.customizations.Contains("CYROTOR"))
            {
                string cmd6str = "SELECT DISTINCT location FROM OffItemloc";
                SqliteConnection sqliteconn2 = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
                SqliteCommand cmd6 = new SqliteCommand(cmd6str, sqliteconn2);
                sqliteconn2.Open();
                SqliteDataReader reader2 = cmd6.ExecuteReader();
                List<string> listloc = new List<string>();

                while (reader2.Read())
                {
                    listloc.Add(reader2["location"].ToString().Trim());
                }
                sqliteconn2.Close();

                string cmd7 = string.Empty;
                foreach (var item in listloc)
                {
                    cmd7 += "a.LOCATION = '" + item.Replace("'", "''") + "' OR ";
                }
                // Strips the trailing " OR " (4 characters). With no cached locations cmd7 is
                // empty here and becomes 1, so no location limit applies.
                cmd7 = cmd7.Length >= 4 ? cmd7.Substring(0, cmd7.Length - 4) : "1";

                locationCondition = "AND (" + cmd7 + ") ";
            }

            if (WS.customizations.Contains("RunCode"))
            {
                runcode = true;
            }

            string cmdstr = "SELECT a.* FROM ";
            if (runcode && strViewTableName.Equals("OEORDH"))
            {
                cmdstr = "SELECT DISTINCT a.* d.VALUE FROM ";
            }
            if (strViewTableName.Equals("OEORDH"))
            {
                // Shipment (1) and invoice (2) searches both expose the joined document number
                // under the alias LASTSHINUM, so the row-filling code reads one name for either
                // type; g, y and cy are the tables joined further down.
                if (trantp == 1)
                {
                    cmdstr = "SELECT DISTINCT a.ORDUNIQ, a.ORDNUMBER, a.CUSTOMER, a.INVNETNOTX, a.INVNETWTX, a.INVETAXTOT, a.ORDDATE, a.INVDISCPER, a.INVDISCAMT, a.INVSUBTOT, a.IDISONMISC, a.DISAMTOVER, a.BILNAME, a.SHIPTO, a.SHPNAME, a.LASTINVNUM, a.AUDTDATE, a.AUDTTIME, a.LOCATION, a.TYPE, a.ONHOLD, a.COMPLETE, a.SHPADDR1, a.SHPADDR2, a.SHPADDR3, a.SHPADDR4, a.SHPCITY, a.SHPSTATE, a.SHPZIP, a.SHPCOUNTRY, a.COMMENT, a.SHPEMAIL, a.EXPDATE, a.REFERENCE, a.PONUMBER, a.ORSOURCURR, a.ORDTOTAL, a.SHIPVIA, a.Posted, g.SHINUMBER as LASTSHINUM, y.TRANUSER, cy.DECIMALS, cy.SYMBOL FROM ";
                }
                else if (trantp == 2)
                {
                    cmdstr = "SELECT DISTINCT a.ORDUNIQ, a.ORDNUMBER, a.CUSTOMER, a.INVNETNOTX, a.INVNETWTX, a.INVETAXTOT, a.ORDDATE, a.INVDISCPER, a.INVDISCAMT, a.INVSUBTOT, a.IDISONMISC, a.DISAMTOVER, a.BILNAME, a.SHIPTO, a.SHPNAME, a.LASTINVNUM, a.AUDTDATE, a.AUDTTIME, a.LOCATION, a.TYPE, a.ONHOLD, a.COMPLETE, a.SHPADDR1, a.SHPADDR2, a.SHPADDR3, a.SHPADDR4, a.SHPCITY, a.SHPSTATE, a.SHPZIP, a.SHPCOUNTRY, a.COMMENT, a.SHPEMAIL, a.EXPDATE, a.REFERENCE, a.PONUMBER, a.ORSOURCURR, a.ORDTOTAL, a.SHIPVIA, a.Posted, g.INVNUMBER as LASTSHINUM, y.TRANUSER, cy.DECIMALS, cy.SYMBOL FROM ";
                }
                else
                {
                    // y.TRANUSER is selected under the same test that adds the OffYWHIST join
                    // below: at least 7 values, type 0 or 3, and TRANUSER requested. The two tests
                    // have to stay the same, or the query names an alias that is not joined.
                    cmdstr = "SELECT DISTINCT a.*, " + ((arrayResultMap.Length >= 7 && (trantp == 0 || trantp == 3) && ListOfRetColumn.Contains("TRANUSER")) ? "y.TRANUSER, " : "") + "cy.DECIMALS, cy.SYMBOL FROM ";
                }
            }

            // Trim lets both ARCUS variants match. DECIMALS comes from the OffCSCCD join added
            // once the table is known. The caller's list now holds DECIMALS, so passing the same
            // list again adds a duplicate column name, which DataTable rejects with an exception.
            if (strViewTableName.Trim().Equals("ARCUS") && ListOfRetColumn.Contains("CODECURN"))
            {
                ListOfRetColumn.Add("DECIMALS");
                cmdstr = "SELECT a.*, c.DECIMALS FROM ";
            }

            // original table name : proper table name
            string strtablename = null;

            // Only the two ARCUS names and OEORDH map to a local table; any other view name leaves
            // strtablename null.
            if ((strViewTableName == "ARCUS") || (strViewTableName == "ARCUS "))
            {
                strtablename = "OfflineCustomer";

                // For customers the caller's filter list is replaced by this fixed order.
                // arrayResultMap must therefore give its values at these six positions: id, name,
                // row offset, all-customer flag, telephone, city.
                ListOfCol.Clear();
                ListOfCol.Add("customerId");
                ListOfCol.Add("customerName");
                ListOfCol.Add("LASTROWNO");
                ListOfCol.Add("AllCustomer");
                ListOfCol.Add("telephone");
                ListOfCol.Add("cityName");

                // The AllCustomer value goes through Convert.ToInt16, so a non-numeric entry
                // throws before any query runs; the flag adds no condition to the SQL.
                for (int i = 0; i < ListOfCol.Count; i++)
                {
                    if (ListOfCol[i] == "AllCustomer")
                    {
                        Convert.ToBoolean(Convert.ToInt16(arrayResultMap[i]));
                    }
                }
            }
            if (strViewTableName == "OEORDH")
            {
                strtablename = "OffOEORDH";
            }

            // From here the string ends in "WHERE " between steps. Each join step cuts those 6
            // characters off and appends its JOIN plus a fresh "WHERE ", e.g. "[OffOEORDH] a
            // WHERE " becomes "[OffOEORDH] a  INNER JOIN OffCSCCD cy ON a.ORSOURCURR = cy.CURID
            // WHERE ".
            cmdstr = cmdstr + "[" + strtablename + "] a  WHERE ";

            if (strtablename.Equals("OfflineCustomer") && ListOfRetColumn.Contains("CODECURN"))
            {
                cmdstr = cmdstr.Substring(0, cmdstr.Length - 6);
                cmdstr += "LEFT JOIN OffCSCCD c ON a.currency = c.CURID WHERE ";
            }
            // Shipment and invoice searches join their header on the order number. INNER JOIN
            // keeps only orders that have such a document, and an order with several documents
            // gives several rows unless every selected value matches for DISTINCT.
            if (arrayResultMap.Length >= 7)
            {
                if (trantp == 1 || trantp == 2)
                {
                    if (strtablename.Equals("OffOEORDH"))
                    {
                        cmdstr = cmdstr.Substring(0, cmdstr.Length - 6);
                        if (trantp == 1)
                        {
                            cmdstr += "INNER JOIN OffOESHIH g ON a.ORDNUMBER = g.ORDNUMBER WHERE ";
                        }
                        else
                        {
                            cmdstr += "INNER JOIN OffOEINVH g ON a.ORDNUMBER = g.ORDNUMBER WHERE ";
                        }
                    }
                }
            }

            // Quote and open PO searches attach the history row keyed by the order number, while
            // shipment and invoice searches key it by the last shipment or invoice number. LEFT
            // JOIN keeps orders without history, and their TRANUSER reads back as an empty string.
            if (arrayResultMap.Length >= 7)
            {
                if (trantp == 0 || trantp == 3)
                {
                    if (ListOfRetColumn.Contains("TRANUSER") && strtablename.Equals("OffOEORDH"))
                    {
                        cmdstr = cmdstr.Substring(0, cmdstr.Length - 6);
                        cmdstr += "LEFT JOIN OffYWHIST y ON a.ORDNUMBER = y.DOCNUM WHERE ";
                    }
                }
            }

            if (arrayResultMap.Length >= 7)
            {
                if (trantp == 1 || trantp == 2)
                {
                    if (ListOfRetColumn.Contains("TRANUSER") && strtablename.Equals("OffOEORDH"))
                    {
                        cmdstr = cmdstr.Substring(0, cmdstr.Length - 6);
                       
                        if (trantp == 1)
                        {
                            cmdstr += "LEFT JOIN OffYWHIST y ON a.LASTSHINUM = y.DOCNUM WHERE ";
                        }
                        else
                        {
                            cmdstr += "LEFT JOIN OffYWHIST y ON a.LASTINVNUM = y.DOCNUM WHERE ";
                        }
                    }
                }
            }

            // Every order search joins the currency table, so orders whose currency has no
            // OffCSCCD row drop out; DECIMALS and SYMBOL are added so the generic row copy fills
            // them from cy.
            if (strtablename.Equals("OffOEORDH"))
            {
                ListOfRetColumn.Add("DECIMALS");
                ListOfRetColumn.Add("SYMBOL");
                cmdstr = cmdstr.Substring(0, cmdstr.Length - 6);
                cmdstr += "INNER JOIN OffCSCCD cy ON a.ORSOURCURR = cy.CURID WHERE ";
            }

            // Reserved comes first, then the requested columns in order; Add with only a name
            // creates a string column.
            for (int j = 0; j < ListOfRetColumn.Count; j++)
            {
                dt.Columns.Add(ListOfRetColumn[j].ToString());
            }
            try
            {
                for (int i = 0; i < ListOfCol.Count; i++)
                {
                    // DATEFROM opens a parenthesis that only DATETO closes, so both are expected,
                    // in that order. The text is appended after the LIKE filters, whose trailing
                    // AND joins it: [ORDNUMBER, DATEFROM, DATETO] with x, F, T gives
                    // LOWER(a.[ORDNUMBER]) LIKE LOWER('%x%') AND (a.[ORDDATE] >='F' AND
                    // a.[ORDDATE] <='T'). The dates are compared as text.
                    if (ListOfCol[i] == "DATEFROM")
                    {
                        inbetweenOderDate = inbetweenOderDate + 
                            " (a.[ORDDATE] >='" + arrayResultMap[i].ToString().Replace("'", "''") + "'";
                        orderByBit = true;
                    }
                    else if (ListOfCol[i] == "DATETO")
                    {
                        inbetweenOderDate = inbetweenOderDate + 
                            " AND a.[ORDDATE] <='" + arrayResultMap[i].ToString().Replace("'", "''") + "')";
                        orderByBit = true;
                    }
                    else if (ListOfCol[i] == "TRANTP")
                    {
                        trantp = Convert.ToInt16(arrayResultMap[i]);
                        if (Convert.ToInt16(arrayResultMap[i]) == 2)
                        {
                            inbetweenOderDate += " AND a.LASTINVNUM<>'' ";
                        }
                    }
					else if (ListOfCol[i] == "INCLUDECOMPLETED")
                    {
                        if (arrayResultMap[i].ToString() == "1")
                        {
                            inclcompltd = true;
                        }
                        else
                        {
                            inclcompltd = false;
                        }
                    }
                    else if (ListOfCol[i] == "LASTROWNO")
                    {
                        // Paging offset in steps of 100: a value of 200 returns rows 201 to 300 of
                        // the ordered result.
                        lastrowno = Convert.ToInt32(arrayResultMap[i]);
                    }
                    else if(ListOfCol[i] == "SHIPORINVNO")
                    {
                        if ((trantp == 1 || trantp == 2) && strViewTableName.Equals("OEORDH"))
                        {
                            if (arrayResultMap[i] != "")
                            {
                                if (trantp == 1)
                                {
                                    cmdstr = cmdstr + "LOWER(g.[SHINUMBER]) LIKE  LOWER('%" + arrayResultMap[i].Replace("'", "''") + "%')";
                                }
                                else
                                {
                                    cmdstr = cmdstr + "LOWER(g.[INVNUMBER]) LIKE  LOWER('%" + arrayResultMap[i].Replace("'", "''") + "%')";
                                }
                            }
                            else
                            {
                                if (trantp == 1)
                                {
                                    cmdstr = cmdstr + "g.[SHINUMBER] LIKE  '%%'";
                                }
                                else
                                {
                                    cmdstr = cmdstr + "g.[INVNUMBER] LIKE  '%%'";
                                }
                            }
                            cmdstr += " AND ";
                        }  
                    }
                    else if (ListOfCol[i] != "AllCustomer" && ListOfCol[i] != "")
                    {
						if (arrayResultMap[i] != "")
						{
							cmdstr = cmdstr + "LOWER(a.[" + ListOfCol[i] + "]) LIKE  LOWER('%" + arrayResultMap[i].Replace("'", "''") + "%')";
						}
                        else
                        {
							cmdstr = cmdstr + "a.[" + ListOfCol[i] + "] LIKE  '%%'";
						}

                        if (i != ListOfCol.Count - 1)
                        {
                            cmdstr += " AND ";
                        }
                    }
                }

                cmdstr += inbetweenOderDate;

                // Order status conditions, joined by AND whenever the filter list is non-empty.
                // The open PO search keeps unposted TYPE 4 rows with COMPLETE at most 2. The quote
                // search keeps TYPE 1 rows the same way unless completed ones were requested, and
                // SYVOBEX or CREATIVE also drops zero totals.
                if (strViewTableName.Equals("OEORDH"))
                {
                    if (ListOfCol.Count > 0)
                    {
                        cmdstr += " AND ";
                    }
                    if (trantp == 3) //Open PO Search
                    {
                        cmdstr += " NOT a.COMPLETE > 2 AND a.[TYPE] = 4 AND NOT a.Posted ";
                    }
                    else if (trantp == 0) // Quote search
                    {
                        if (!inclcompltd)
                        {
                            if (WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE"))
                            {
                                cmdstr += " NOT a.COMPLETE > 2 AND a.[TYPE] = 1 AND NOT a.Posted AND a.ORDTOTAL != 0 ";
                            }
                            else
                            {
                                cmdstr += " NOT a.COMPLETE > 2 AND a.[TYPE] = 1 AND NOT a.Posted ";
                            }
                        }
						else
						{
							cmdstr += " a.[TYPE] = 1 AND NOT a.Posted ";
						}
                    }

					else if (trantp == 1)
					{
						cmdstr += " g.COMPLETE < 2 AND NOT g.Posted ";
					}

                    else
                    {
                        cmdstr += " NOT (a.TYPE=4 AND a.COMPLETE>2) ";
                    }

                    // According to customizations

                    if (WS.customizations.Contains("CYROTOR"))
                    {
                        // The location limit begins with AND, so it attaches straight after the
                        // status condition.
                        cmdstr += locationCondition;
                    }
                }
                else if (strViewTableName.Equals("ICITEM") && ListOfCol.Count > 0)
                {
                    cmdstr += " AND ";
					cmdstr += " a.INACTIVE=0 ";
                }
				
                // A RunCode order search sorts by d.VALUE first. Otherwise a date filter sorts by
                // the newest audit date and time, and a search whose third result column is
                // AVGDAYSPAY sorts by averageDaysPay ascending. With none of these, the row order
                // is left to SQLite.
                if (runcode && strViewTableName.Equals("OEORDH"))
                {
                    cmdstr += " ORDER BY d.VALUE, a.[AUDTDATE] DESC, a.[AUDTTIME] DESC ";
                }
                else if (orderByBit)
                {
                    cmdstr += " ORDER BY a.[AUDTDATE] DESC, a.[AUDTTIME] DESC ";
                }
                else if (ListOfRetColumn.Count >2 && ListOfRetColumn[2].Equals("AVGDAYSPAY"))
                {
                    cmdstr += " ORDER BY a.[averageDaysPay] ";
                }

                if (lastrowno != -1)
                {
                    string strlmt = " LIMIT 100 OFFSET " + lastrowno.ToString() + " ";
                    cmdstr += strlmt;
                }

                // The connection stays open while the rows are copied, because the shipment and
                // invoice totals below run extra commands on it.
                SqliteConnection sqliteconn = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
                SqliteCommand cmd5 = new SqliteCommand(cmdstr, sqliteconn);
                sqliteconn.Open();
                SqliteDataReader reader = cmd5.ExecuteReader();

                // The result columns filled here (IDCUST, NAMECUST, AVGDAYSPAY) must be in
                // ListOfRetColumn, or setting the row value throws and the whole search fails.
                if (strViewTableName == "ARCUS")
                {
                    while (reader.Read())
                    {
                        DataRow r1 = dt.NewRow();
                        r1["Reserved"] = "1";
                        r1["IDCUST"] = reader["customerId"].ToString().Trim();
                        r1["NAMECUST"] = reader["customerName"].ToString().Trim();
                        r1["AVGDAYSPAY"] = reader["averageDaysPay"].ToString().Trim();
                        dt.Rows.Add(r1);
                    }
                }
                else if (strViewTableName == "ARCUS ")
                {
                    while (reader.Read())
                    {
                        DataRow r1 = dt.NewRow();
                        r1["Reserved"] = "1";
                        r1["IDCUST"] = reader["customerId"].ToString().Trim();
                        r1["NAMECUST"] = reader["customerName"].ToString().Trim();
                        r1["TEXTSTRE1"] = reader["address1"].ToString().Trim();
                        r1["TEXTSTRE2"] = reader["address2"].ToString().Trim();
                        r1["TEXTSTRE3"] = reader["address3"].ToString().Trim();
                        r1["TEXTSTRE4"] = reader["address4"].ToString().Trim();
                        r1["NAMECITY"] = reader["cityName"].ToString().Trim();
                        r1["CODESTTE"] = reader["state"].ToString().Trim();
                        r1["CODEPSTL"] = reader["postal"].ToString().Trim();
                        r1["CODECTRY"] = reader["country"].ToString().Trim();
                        r1["TEXTPHON1"] = reader["telephone"].ToString().Trim();
                        r1["TEXTPHON2"] = reader["fax"].ToString().Trim();
                        r1["EMAIL2"] = reader["companyEmail"].ToString().Trim();
                        r1["NAMECTAC"] = reader["contactName"].ToString().Trim();
                        r1["EMAIL1"] = reader["contactEmail"].ToString().Trim();
                        r1["CODETERM"] = reader["terms"].ToString().Trim();
                        r1["CUSTTYPE"] = reader["custType"].ToString().Trim();
                        r1["CODETERR"] = reader["Territory"].ToString().Trim();
                        r1["SWCHKLIMIT"] = reader["hasSetCreditLimit"].ToString().Trim();
                        r1["AMTCRLIMT"] = reader["amtOfCreditLimit"].ToString().Trim();
                        r1["AMTTOTCUST"] = reader["AMTTOTCUST"].ToString().Trim();
                        r1["PRICLIST"] = reader["defaultList"].ToString().Trim(); //optional
                        r1["CODECURN"] = reader["currency"].ToString().Trim(); // required
                        r1["DECIMALS"] = reader["decimals"].ToString().Trim(); // required

                        if (dt.Columns.Contains("ONHOLD"))
                        {
                            r1["ONHOLD"] = reader["SWHOLD"].ToString().Trim();
                        }
                        if (dt.Columns.Contains("IDNATACCT"))
                        {
                            r1["IDNATACCT"] = reader["IDNATACCT"].ToString().Trim();
                        }
                        if (dt.Columns.Contains("AMTBALCUST"))
                        {
                            r1["AMTBALCUST"] = reader["AMTBALCUST"].ToString().Trim();
                        }
                        if (dt.Columns.Contains("AMTARPEND"))
                        {
                            r1["AMTARPEND"] = reader["AMTARPEND"].ToString().Trim();
                        }
                        if (dt.Columns.Contains("AMTOEPEND"))
                        {
                            r1["AMTOEPEND"] = reader["AMTOEPEND"].ToString().Trim();
                        }
                        if (dt.Columns.Contains("AMTXXPEND"))
                        {
                            r1["AMTXXPEND"] = reader["AMTXXPEND"].ToString().Trim();
                        }
                        if (dt.Columns.Contains("AMTTOTACCT"))
                        {
                            r1["AMTTOTACCT"] = reader["AMTTOTACCT"].ToString().Trim();
                        }

                        dt.Rows.Add(r1);
                    }
                }
                else
                {
                    // Each requested column is read from the query by the same name, so each name
                    // must be a selected column or one of the cases handled below. NOOFDOCS is not
                    // a query column: it is filled along with INVETAXTOT and skipped in its own
                    // turn, as INVNETWTX is.
                    while (reader.Read())
                    {
                        DataRow r1 = dt.NewRow();
                        for (int i = 0; i < ListOfRetColumn.Count; i++)
                        {
                            // Multiple selection 
                            if (i == 0)
                            {
                                r1["Reserved"] = "1";
                                r1[ListOfRetColumn[i]] = reader[ListOfRetColumn[i]].ToString().Trim();
                            }
                            else if (ListOfRetColumn[i].Equals("INVETAXTOT") && strViewTableName.Equals("OEORDH"))
                            {
                                if (trantp == 0 || trantp == 3)
                                {
                                    r1["INVETAXTOT"] = reader["INVETAXTOT"].ToString().Trim();
                                    r1["INVNETWTX"] = reader["INVNETWTX"].ToString().Trim();
                                    r1["NOOFDOCS"] = "1";
                                }
                                if (trantp == 1)
                                {
                                    string sqlcmdstr = "SELECT SHINETNOTX as INVNETNOTX, SHIETAXTOT as INVETAXTOT, SHINETWTX as INVNETWTX FROM OffOESHIH WHERE SHINUMBER = $docnum";
                                    SqliteCommand sqlcmd1 = new SqliteCommand(sqlcmdstr, sqliteconn);
                                    sqlcmd1.Parameters.AddWithValue("$docnum", reader["LASTSHINUM"].ToString().Trim());
                                    SqliteDataReader sqlreader = sqlcmd1.ExecuteReader();
                                    if (sqlreader.Read())
                                    {
                                        r1["INVETAXTOT"] = sqlreader["INVETAXTOT"].ToString().Trim();
                                        r1["INVNETWTX"] = sqlreader["INVNETWTX"].ToString().Trim();
                                        r1["NOOFDOCS"] = "1";
                                    }
                                }
                                if (trantp == 2)
                                {
                                    string sqlcmdstr = "SELECT INVNETNOTX, INVETAXTOT, INVNETWTX FROM OffOEINVH WHERE INVNUMBER = $docnum";
                                    SqliteCommand sqlcmd1 = new SqliteCommand(sqlcmdstr, sqliteconn);
                                    sqlcmd1.Parameters.AddWithValue("$docnum", reader["LASTSHINUM"].ToString().Trim());
                                    SqliteDataReader sqlreader = sqlcmd1.ExecuteReader();
                                    if (sqlreader.Read())
                                    {
                                        r1["INVETAXTOT"] = sqlreader["INVETAXTOT"].ToString().Trim();
                                        r1["INVNETWTX"] = sqlreader["INVNETWTX"].ToString().Trim();
                                        r1["NOOFDOCS"] = "1";
                                    }
                                }
                            }
                            else if ((ListOfRetColumn[i].Equals("INVNETWTX") || ListOfRetColumn[i].Equals("NOOFDOCS"))
                                        && strViewTableName.Equals("OEORDH"))
                            {
                                continue;
                            }
                            else if (ListOfRetColumn[i].Equals("ISCOMPLETED") && strViewTableName.Equals("OEORDH"))
                            {
                                if (trantp == 0)
                                {
                                    if (Convert.ToInt16(reader["COMPLETE"].ToString().Trim()) <= 2)
                                    {
                                        r1["ISCOMPLETED"] = 0;
                                    }
                                    else
                                    {
                                        r1["ISCOMPLETED"] = 1;
                                    }
                                }
                                else
                                {
                                    r1["ISCOMPLETED"] = 0;
                                }
                            }
                            else
                            {
                                r1[ListOfRetColumn[i]] = reader[ListOfRetColumn[i]].ToString().Trim();
                            }
                        }
                        dt.Rows.Add(r1);
                    }
                }
                sqliteconn.Close();
            }
            catch (Exception){ throw; }

            return dt;
        }
    }
}
