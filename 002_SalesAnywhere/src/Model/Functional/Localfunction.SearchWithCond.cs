/*
 * Builds and runs SQLite searches against the offline database, returning the hits as a DataTable,
 * and lists the shipment or invoice documents of one order. SearchFuncWithCond takes parallel
 * inputs: ListOfCol names filter columns or keywords (TRANTP, DATEFROM, DATETO, INCLUDECOMPLETED,
 * LASTROWNO, SHIPORINVNO), arrayResultMap holds the value at the same index, and ListOfRetColumn
 * names the result columns. It reads TRANTP and any location limit first, then appends the SELECT
 * list, FROM, joins and WHERE text in that order, binds the collected $-parameters, and copies
 * each reader row into the table. SearchOrderRelatedDoc runs one parameterized query per call and
 * maps rows to PostedInvoice objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.OfflineClass;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {
        //-----this function is for Search module, such as:
        // Customer Search,
        // Order Search, Invoice Search,
        // Stock Search, Pending Sales Order Search, Item Search---
        public async static Task<DataTable> SearchFuncWithCond(
            string strViewTableName,
            List<string> ListOfCol,
            string[] arrayResultMap,
            List<string> ListOfRetColumn,
            string strAdCondition,
            string strCrossView)
        {


            // The result table always starts with a "Reserved" column, which every copied row sets
            // to "1"; the columns named in ListOfRetColumn are added after it further down.
            System.Data.DataTable dtInfo = new System.Data.DataTable();
            dtInfo.Columns.Add("Reserved", typeof(string));
            bool swDate = false;
            String strDate = "";
            // trantp selects the SELECT list, the joins, the status filter and the totals lookup;
            // 0 is used when no TRANTP entry is given.
            int trantp = 0;
            // -1 means no paging; any other value becomes the OFFSET of a 100-row LIMIT.
            int getLastRow = -1;
            bool swInclCompl = false;
            // Values that are bound as SQLite parameters instead of being written into the SQL
            // text, keyed by their $-name; all of them are added to the command just before it
            // runs.
            Dictionary<string, object> queryParams = new Dictionary<string, object>();

            string getLimitLocations = string.Empty;

            string strQuery;

            // TRANTP is read here, ahead of the main filter loop, because the SELECT list and the
            // h/y joins below are chosen from it before that loop runs. The value must parse as a
            // 16-bit integer or Convert throws.
            for (int i = 0; i < ListOfCol.Count; i++)
            {
                if (ListOfCol[i] == "TRANTP")
                {
                    trantp = Convert.ToInt16(arrayResultMap[i]);
                }
            }
            // With CYROTOR set, every distinct location in OffItemloc becomes an OR alternative in
            // a location limit, which is appended only to OEORDH searches further down.
            if (WS.customizations.Contains("CYROTOR"))
            {

                String query2 = "SELECT DISTINCT location FROM OffItemloc";

                // This connection is opened and disposed here only to read the locations; the
                // search itself opens its own connection later.
                SqliteConnection connection = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
                SqliteCommand command = new SqliteCommand(query2, connection);
                connection.Open();

                SqliteDataReader rdrLocal = command.ExecuteReader();

                List<string> locList = new List<string>();

                while (rdrLocal.Read())
                {
                    locList.Add(rdrLocal["location"].ToString().Trim());
                }
                rdrLocal.Dispose();
                command.Dispose();
                connection.Dispose();

                string whereLoc = string.Empty;
                int locIndex = 0;
                foreach (var item in locList)
                {
                    // Each location gets its own parameter. For locations "A" and "B" the loop
                    // builds "a.LOCATION = $loc0 OR a.LOCATION = $loc1 OR ", and the trim below
                    // drops the last " OR ".
                    string locParam = "$loc" + locIndex++;
                    queryParams[locParam] = item;
                    whereLoc = whereLoc + "a.LOCATION = " + locParam + " OR ";
                }

                // Drops the trailing " OR " (four characters) left by the loop. If OffItemloc has
                // no rows, whereLoc is empty and no location limit is added.
                if (whereLoc.Length > 0)
                {
                    whereLoc =  whereLoc.Substring(0,whereLoc.Length - 4);
                    // The location text is kept separately and appended only after the OEORDH
                    // status filter, so it joins the WHERE clause with its own leading AND.
                    getLimitLocations = "AND (" + whereLoc + ") ";
                }
            }

            bool swRunCode = false;
            // Contains is a substring test when customizations is a string and an element test
            // when it is a collection; the same holds for every customization check in this file.
            if (WS.customizations.Contains("RunCode"))
            {
                swRunCode = true;
            }


            // Default SELECT list for views that no branch below replaces.
            strQuery = "SELECT a.* FROM ";
            if (swRunCode && strViewTableName.Equals("OEORDH"))
            {
                strQuery = "SELECT DISTINCT a.* d.VALUE FROM ";
            }
            // For OEORDH the SELECT list also pulls b.TRANUSER from the cross view and cy.DECIMALS
            // and cy.SYMBOL from the currency join added later. With trantp 1 or 2 it lists the
            // header columns explicitly and adds the joined document number from h as LASTSHINUM.
            // Rows are later read by these names.
            if (strViewTableName.Equals("OEORDH"))
            {
                if (trantp == 1)
                {
                    // Column set for trantp 1: h.SHINUMBER is exposed as LASTSHINUM, which the row
                    // loop uses to look up that document's totals.
                    strQuery = "SELECT DISTINCT a.ORDUNIQ, a.ORDNUMBER, a.CUSTOMER, a.INVNETNOTX, a.INVNETWTX, " +
                        "a.INVETAXTOT, a.ORDDATE, a.INVDISCPER, a.INVDISCAMT, a.INVSUBTOT, a.IDISONMISC, " +
                        "a.DISAMTOVER, a.BILNAME, a.SHIPTO, a.SHPNAME, a.LASTINVNUM, " +
                        "a.AUDTDATE, a.AUDTTIME, a.LOCATION, a.TYPE, a.ONHOLD, a.COMPLETE, " +
                        "a.SHPADDR1, a.SHPADDR2, a.SHPADDR3, a.SHPADDR4, a.SHPCITY, a.SHPSTATE, " +
                        "a.SHPZIP, a.SHPCOUNTRY, a.COMMENT, a.SHPEMAIL, a.EXPDATE, a.REFERENCE, " +
                        "a.PONUMBER, a.ORSOURCURR, a.ORDTOTAL, a.SHIPVIA, a.Posted, h.SHINUMBER as LASTSHINUM, b.TRANUSER, cy.DECIMALS, cy.SYMBOL FROM ";
                }
                else if (trantp == 2)
                {
                    // Same column list as trantp 1, except that LASTSHINUM carries h.INVNUMBER
                    // from the invoice header join.
                    strQuery = "SELECT DISTINCT a.ORDUNIQ, a.ORDNUMBER, a.CUSTOMER, a.INVNETNOTX, a.INVNETWTX, " +
                        "a.INVETAXTOT, a.ORDDATE, a.INVDISCPER, a.INVDISCAMT, a.INVSUBTOT, a.IDISONMISC, " +
                        "a.DISAMTOVER, a.BILNAME, a.SHIPTO, a.SHPNAME, a.LASTINVNUM, " +
                        "a.AUDTDATE, a.AUDTTIME, a.LOCATION, a.TYPE, a.ONHOLD, a.COMPLETE, " +
                        "a.SHPADDR1, a.SHPADDR2, a.SHPADDR3, a.SHPADDR4, a.SHPCITY, a.SHPSTATE, " +
                        "a.SHPZIP, a.SHPCOUNTRY, a.COMMENT, a.SHPEMAIL, a.EXPDATE, a.REFERENCE, " +
                        "a.PONUMBER, a.ORSOURCURR, a.ORDTOTAL, a.SHIPVIA, a.Posted, h.INVNUMBER as LASTSHINUM, b.TRANUSER, cy.DECIMALS, cy.SYMBOL FROM ";
                }
                else
                {
                    strQuery = "SELECT DISTINCT a.*, b.TRANUSER, cy.DECIMALS, cy.SYMBOL FROM ";
                }

            }

            // A customer search that returns CODECURN also gets the currency's DECIMALS through
            // the c join below. DECIMALS is appended to the caller's own list, so the caller sees
            // the extra entry.
            if (strViewTableName.Trim().Equals("ARCUS") && ListOfRetColumn.Contains("CODECURN"))
            {
                ListOfRetColumn.Add("DECIMALS");
                strQuery = "SELECT a.*, c.DECIMALS FROM ";
            }
            //--------------convert to Offline Object Name
            string strConOFlineTableName = null;
            string strCrossOffline = null;
            // "ARCUS" and "ARCUS " (with a trailing space) both read OfflineCustomer, but they
            // pick different row mappings further down.
            if (strViewTableName == "ARCUS" || strViewTableName == "ARCUS ")
            {
                strConOFlineTableName = "OfflineCustomer";

                //-----replace the online column with offline----
                ListOfCol.Clear();
                ListOfCol.Add("customerId");
                ListOfCol.Add("customerName");
                ListOfCol.Add("telephone");
                ListOfCol.Add("cityName");
                ListOfCol.Add("AllCustomer");
                ListOfCol.Add("telephone");
                ListOfCol.Add("cityName");
                for (int i = 0; i < ListOfCol.Count; i++)
                {

                    if (ListOfCol[i] == "AllCustomer")
                    {
                        // AllCustomer's value must be an integer string that Convert can turn into
                        // a 16-bit number, or this throws.
                        bool Customer_swAll = Convert.ToBoolean(Convert.ToInt16(arrayResultMap[i]));
                    }



                }
            }

            // Order searches read the offline order header table; the name is tested below to add
            // the order-only joins and columns.
            if (strViewTableName == "OEORDH")
            {
                strConOFlineTableName = "OffOEORDH";
            }

            // Only the YWHIST cross view maps to an offline table name; it becomes alias b in the
            // INNER JOIN below.
            if (strCrossView == "YWHIST")
            {
                strCrossOffline = "OffYWHIST";
            }
            // The offline table name is wrapped in brackets and given alias a, which every filter
            // and SELECT column refers to.
            strQuery = strQuery + "[" + strConOFlineTableName + "] a ";
            if (strViewTableName.Trim().Equals("ARCUS") && ListOfRetColumn.Contains("CODECURN"))
            {
                strQuery += "LEFT JOIN OffCSCCD c ON a.currency = c.CURID ";
            }

            // The h join to the shipment (trantp 1) or invoice (trantp 2) header only happens when
            // at least seven values were passed. The SHINUMBER/INVNUMBER filter and the trantp 1
            // status filter refer to h.
            if (arrayResultMap.Length >= 7)
            {
                if (trantp == 1 || trantp == 2)
                {
                    if (strConOFlineTableName.Equals("OffOEORDH"))
                    {
                        if (trantp == 1)
                        {
                            strQuery += "INNER JOIN OffOESHIH h ON a.ORDNUMBER = h.ORDNUMBER ";
                        }
                        else
                        {
                            strQuery += "INNER JOIN OffOEINVH h ON a.ORDNUMBER = h.ORDNUMBER ";
                        }
                    }
                }
            }
            // The optional y join to OffYWHIST is added only for OEORDH when TRANTP is among the
            // requested result columns and at least seven values were passed; with trantp 0 or 3
            // it matches on the order number.
            if (arrayResultMap.Length >= 7)
            {
                if (trantp == 0 || trantp == 3)
                {
                    if (ListOfRetColumn.Contains("TRANUSER") && strConOFlineTableName.Equals("OffOEORDH"))
                        strQuery += "LEFT JOIN OffYWHIST y ON a.ORDNUMBER = y.DOCNUM ";
                }
            }
            // With trantp 1 or 2 the y join matches on the order header's last shipment or last
            // invoice number instead of the order number.
            if (arrayResultMap.Length >= 7)
            {
                if (trantp == 1 || trantp == 2)
                {
                    if (ListOfRetColumn.Contains("TRANUSER") && strConOFlineTableName.Equals("OffOEORDH"))
                    {
                        if (trantp == 1)
                        {
                            strQuery += "LEFT JOIN OffYWHIST y ON a.LASTSHINUM = y.DOCNUM ";
                        }
                        else
                        {
                            strQuery += "LEFT JOIN OffYWHIST y ON a.LASTINVNUM = y.DOCNUM ";
                        }
                    }
                }
            }
            // strAdCondition is inserted into the ON clause exactly as given, so it must be valid
            // SQL using aliases a and b. The text always ends with " WHERE " here.
            strQuery = strQuery + " INNER JOIN [" + strCrossOffline + "] b ON " + strAdCondition + " WHERE ";


            //--contact currency table for only for OEORDH

            if (strConOFlineTableName.Equals("OffOEORDH"))
            {
                // The currency columns are appended to the caller's ListOfRetColumn so the loops
                // below create and fill them.
                ListOfRetColumn.Add("DECIMALS");
                ListOfRetColumn.Add("SYMBOL");
                strQuery = strQuery.Substring(0, strQuery.Length - 6);
                strQuery += "INNER JOIN OffCSCCD cy ON a.ORSOURCURR = cy.CURID WHERE ";
            }


            //-----add extra column on result datatable----
            for (int i = 0; i < ListOfRetColumn.Count; i++)
            {

                // Each requested name becomes a string column. DataTable.Columns.Add throws if a
                // name repeats, including a repeat of a name appended above.
                dtInfo.Columns.Add(ListOfRetColumn[i].ToString());

            }
            //-----add extra column on result datatable----
            try
            {
                // Walks the filter columns with their values. Keyword entries set variables or add
                // date, document number or invoice text, and every other name becomes a LIKE
                // condition on alias a. Only the generic branch and SHIPORINVNO append the " AND "
                // joiner.
                for (int i = 0; i < ListOfCol.Count; i++)
                {
                    if (ListOfCol[i] == "DATEFROM")
                    {
                        // DATEFROM opens a parenthesis that DATETO closes, so both should be
                        // supplied together. The dates are bound as text and compared as text
                        // against a.ORDDATE.
                        queryParams["$dateFrom"] = (arrayResultMap[i]).ToString();
                        strDate = strDate + " (a.[ORDDATE] >= $dateFrom";
                        swDate = true;
                    }
                    else if (ListOfCol[i] == "DATETO")
                    {
                        queryParams["$dateTo"] = (arrayResultMap[i]).ToString();
                        strDate = strDate + " AND a.[ORDDATE] <= $dateTo)";
                        swDate = true;
                    }
                    else if (ListOfCol[i] == "TRANTP")
                    {
                        // Re-reads TRANTP, already read in the first pass. For invoices (value 2)
                        // it also requires a non-empty LASTINVNUM, and that condition goes into
                        // the date text appended after the loop.
                        trantp = Convert.ToInt16(arrayResultMap[i]);
                        if (Convert.ToInt16(arrayResultMap[i]) == 2)
                        {
                            //-- invoice condition
                            strDate += " AND a.LASTINVNUM<>'' ";
                        }
                    }
                    else if (ListOfCol[i] == "INCLUDECOMPLETED")
                    {
                        // Only the exact string "1" turns the flag on; any other value leaves
                        // completed orders out of the trantp 0 filter.
                        if (arrayResultMap[i].ToString() == "1")
                            swInclCompl = true;
                        else
                            swInclCompl = false;
                    }
                    else if (ListOfCol[i] == "LASTROWNO")
                    {
                        // Paging start row: a value of 200 later yields "LIMIT 100 OFFSET 200",
                        // the 201st to 300th rows of the ordered result.
                        getLastRow = Convert.ToInt32(arrayResultMap[i]);
                    }
                    else if (ListOfCol[i] == "SHIPORINVNO")
                    {
                        // The document number filter applies only to order searches for shipments
                        // or invoices, where alias h is joined; otherwise the entry adds nothing.
                        if ((trantp == 1 || trantp == 2) && strViewTableName.Equals("OEORDH"))
                        {

                            if (arrayResultMap[i] != "")
                            {
                                if (trantp == 1)
                                {
                                    // The value is written into the SQL text with each single
                                    // quote doubled, so O'Brien becomes O''Brien and stays inside
                                    // the string literal. LOWER on both sides makes the match
                                    // case-insensitive.
                                    strQuery = strQuery + "LOWER(" + "h" + ".[" + "SHINUMBER" + "]) LIKE  LOWER('%" + (arrayResultMap[i]).Replace("'", "''") + "%')";
                                }
                                else
                                {
                                    strQuery = strQuery + "LOWER(" + "h" + ".[" + "INVNUMBER" + "]) LIKE  LOWER('%" + (arrayResultMap[i]).Replace("'", "''") + "%')";
                                }

                            }
                            else
                            {
                                if (trantp == 1)
                                {
                                    // An empty value still adds a condition so the following " AND
                                    // " has something before it; LIKE '%%' matches any non-null
                                    // value.
                                    strQuery = strQuery + "h" + ".[" + "SHINUMBER" + "] LIKE  '%%'";
                                }
                                else
                                {
                                    strQuery = strQuery + "h" + ".[" + "INVNUMBER" + "] LIKE  '%%'";
                                }
                            }
                            strQuery += " AND ";
                        }
                    }
                    else if (ListOfCol[i] == "AllCustomer")

                    {

                        // AllCustomer carries a flag rather than a column, and empty names are
                        // placeholders; both are skipped without adding any SQL text.
                        continue;
                    }
                    else if (ListOfCol[i] == "")

                    {

                        continue;
                    }

                    else
                    {

                        // A non-empty value is bound as $p plus the index, e.g. $p0 for the first
                        // column, and wrapped in % on the SQL side. Searching "ab" matches "xAbY"
                        // because both sides are lowered.
                        if (arrayResultMap[i] != "")
                        {
                            string likeParam = "$p" + i;
                            queryParams[likeParam] = arrayResultMap[i] ?? string.Empty;
                            strQuery = strQuery + "LOWER(a" + ".[" + ListOfCol[i] + "]) LIKE  LOWER('%' || " + likeParam + " || '%')";
                        }
                        else
                        {
                            // Column names are bracketed but not escaped, so they must be plain
                            // column names of the offline table.
                            strQuery = strQuery + "a" + ".[" + ListOfCol[i] + "] LIKE  '%%'";
                        }
                        // The joiner is left off after the last list entry so the WHERE text does
                        // not end in a dangling AND.
                        if (i != ListOfCol.Count - 1)
                        {
                            strQuery += " AND ";
                        }
                    }

                }

                // The date and invoice conditions collected in the loop follow the column
                // conditions.
                strQuery += strDate;
                // OEORDH searches always get a status filter chosen by trantp. With 3 they need
                // TYPE 4. With 0 they need TYPE 1, leave out COMPLETE > 2 unless INCLUDECOMPLETED
                // is "1", and with SYVOBEX or CREATIVE also drop zero ORDTOTAL. With 1 they need
                // an unposted h with COMPLETE < 2. Any other value excludes TYPE 4 with COMPLETE >
                // 2.
                if (strViewTableName.Equals("OEORDH"))
                {
                    if (ListOfCol.Count > 0)
                    {
                        strQuery += " AND ";
                        if (trantp == 3)
                        {
                            strQuery += " NOT a.COMPLETE > 2 AND a.[TYPE] = 4 AND NOT a.Posted ";
                        }
                        else if (trantp == 0)
                        {
                            if (!swInclCompl)
                            {
                                if (WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE"))
                                    strQuery += " NOT a.COMPLETE > 2 AND a.[TYPE] = 1 AND NOT a.Posted AND a.ORDTOTAL != 0 ";
                                else
                                    strQuery += " NOT a.COMPLETE > 2 AND a.[TYPE] = 1 AND NOT a.Posted ";
                            }
                            else
                                strQuery += " a.[TYPE] = 1 AND NOT a.Posted ";
                        }

                        else if (trantp == 1)
                        {
                            strQuery += " h.COMPLETE < 2 AND NOT h.Posted ";
                        }
                        else
                        {
                            strQuery += " NOT (a.TYPE=4 AND a.COMPLETE>2) ";
                        }

                        if (WS.customizations.Contains("CYROTOR"))
                            strQuery += getLimitLocations;

                    }
                }
                else if (strViewTableName.Equals("ICITEM"))
                {
                    // Item searches add an INACTIVE = 0 condition when any filter column was
                    // given.
                    if (ListOfCol.Count > 0)
                    {
                        strQuery += " AND ";

                        // retrieve active items only
                        strQuery += " a.INACTIVE=0 ";
                    }
                }
                // Only one ORDER BY is used, in this order: the RunCode order search, any date
                // filter (newest AUDTDATE/AUDTTIME first), then a third result column named
                // AVGDAYSPAY.
                if (swRunCode && strViewTableName.Equals("OEORDH"))
                {
                    strQuery += " ORDER BY d.VALUE, a.[AUDTDATE] DESC, a.[AUDTTIME] DESC ";
                }
                else if (swDate)
                {
                    strQuery += " ORDER BY a.[AUDTDATE] DESC, a.[AUDTTIME] DESC ";
                }
                else if (ListOfRetColumn.Count > 2 && ListOfRetColumn[2].Equals("AVGDAYSPAY"))
                {
                    strQuery += " ORDER BY a.[averageDaysPay] ";
                }
                // The LIMIT clause comes after ORDER BY, so each page of 100 rows follows the
                // chosen sort.
                if (getLastRow != -1)
                {
                    string strQueryLimit = "LIMIT 100 OFFSET " + getLastRow.ToString() + " ";

                    strQuery += strQueryLimit;
                }


                // Every collected parameter, including the $loc entries, is bound before the
                // command runs.
                SqliteConnection conn = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
                SqliteCommand comm = new SqliteCommand(strQuery, conn);
                foreach (var param in queryParams)
                {
                    comm.Parameters.AddWithValue(param.Key, param.Value);
                }
                conn.Open();

                SqliteDataReader rdrLocal = comm.ExecuteReader();
                // The exact "ARCUS" name gives a short customer row (id, name, average days pay).
                // ListOfRetColumn must contain IDCUST, NAMECUST and AVGDAYSPAY, because assigning
                // to a column the table lacks throws.
                if (strViewTableName == "ARCUS")
                {



                    while (rdrLocal.Read())
                    {

                        DataRow dr = dtInfo.NewRow();
                        dr["Reserved"] = "1";
                        dr["IDCUST"] = rdrLocal["customerId"].ToString().Trim();   // id of customer
                        dr["NAMECUST"] = rdrLocal["customerName"].ToString().Trim();   // name of customer
                        dr["AVGDAYSPAY"] = rdrLocal["averageDaysPay"].ToString().Trim();   // Average days pay



                        dtInfo.Rows.Add(dr);

                    }


                }

                else if (strViewTableName == "ARCUS ")
                {



                    // "ARCUS " maps the offline customer columns onto the result names set out
                    // below; each of those names must be a result column. Other reader columns are
                    // copied only when the caller asked for them.
                    while (rdrLocal.Read())
                    {

                        DataRow dr = dtInfo.NewRow();
                        dr["Reserved"] = "1";
                        dr["IDCUST"] = rdrLocal["customerId"].ToString().Trim();   // id of customer
                        dr["NAMECUST"] = rdrLocal["customerName"].ToString().Trim();   // name of customer
                        dr["TEXTSTRE1"] = rdrLocal["address1"].ToString().Trim();   // address 1 of customer
                        dr["TEXTSTRE2"] = rdrLocal["address2"].ToString().Trim();   // address 2 of customer
                        dr["TEXTSTRE3"] = rdrLocal["address3"].ToString().Trim();   // address 3 of customer
                        dr["TEXTSTRE4"] = rdrLocal["address4"].ToString().Trim();   // address 4 of customer
                        dr["NAMECITY"] = rdrLocal["cityName"].ToString().Trim();   // city of customer
                        dr["CODESTTE"] = rdrLocal["state"].ToString().Trim();   // state of customer
                        dr["CODEPSTL"] = rdrLocal["postal"].ToString().Trim();   // postal code of customer
                        dr["CODECTRY"] = rdrLocal["country"].ToString().Trim();   // country of customer
                        dr["TEXTPHON1"] = rdrLocal["telephone"].ToString().Trim();   // telephone of customer
                        dr["TEXTPHON2"] = rdrLocal["fax"].ToString().Trim();   // fax of customer
                        dr["EMAIL2"] = rdrLocal["companyEmail"].ToString().Trim();   //company email of customer
                        dr["NAMECTAC"] = rdrLocal["contactName"].ToString().Trim();   //contact name of customer
                        dr["EMAIL1"] = rdrLocal["contactEmail"].ToString().Trim();   //contact email of customer
                        dr["CODETERM"] = rdrLocal["terms"].ToString().Trim();   //terms of customer
                        dr["CUSTTYPE"] = rdrLocal["custType"].ToString().Trim();   //type of customer
                        dr["CODETERR"] = rdrLocal["Territory"].ToString().Trim();   //territory of customer
                        dr["SWCHKLIMIT"] = rdrLocal["hasSetCreditLimit"].ToString().Trim();   //hasSetCreditLimit of customer
                        dr["AMTCRLIMT"] = rdrLocal["amtOfCreditLimit"].ToString().Trim();   // amtOfCreditLimit of customer
                        dr["AMTTOTCUST"] = rdrLocal["AMTTOTCUST"].ToString().Trim();
                        dr["PRICLIST"] = rdrLocal["defaultList"].ToString().Trim();   //defaultList of customer

                        dr["CODECURN"] = rdrLocal["currency"].ToString().Trim();   //customer Currency 
                        // decimals comes from c.DECIMALS, which the SELECT includes only when
                        // CODECURN was requested and the currency table was left-joined.
                        dr["DECIMALS"] = rdrLocal["decimals"].ToString().Trim();


                        // These optional fields are copied only when the caller listed them in
                        // ListOfRetColumn, so their reader columns are read only on request.
                        if (dtInfo.Columns.Contains("ONHOLD"))
                        {
                            dr["ONHOLD"] = rdrLocal["SWHOLD"].ToString().Trim();   //customer status
                        }

                        if (dtInfo.Columns.Contains("IDNATACCT"))
                        {
                            dr["IDNATACCT"] = rdrLocal["IDNATACCT"].ToString().Trim();
                        }

                        if (dtInfo.Columns.Contains("AMTBALCUST"))
                        {
                            dr["AMTBALCUST"] = rdrLocal["AMTBALCUST"].ToString().Trim();
                        }

                        if (dtInfo.Columns.Contains("AMTARPEND"))
                        {
                            dr["AMTARPEND"] = rdrLocal["AMTARPEND"].ToString().Trim();
                        }

                        if (dtInfo.Columns.Contains("AMTOEPEND"))
                        {
                            dr["AMTOEPEND"] = rdrLocal["AMTOEPEND"].ToString().Trim();
                        }

                        if (dtInfo.Columns.Contains("AMTXXPEND"))
                        {
                            dr["AMTXXPEND"] = rdrLocal["AMTXXPEND"].ToString().Trim();
                        }

                        if (dtInfo.Columns.Contains("AMTTOTACCT"))
                        {
                            dr["AMTTOTACCT"] = rdrLocal["AMTTOTACCT"].ToString().Trim();
                        }




                        dtInfo.Rows.Add(dr);


                    }


                }
                else
                {




                    // Generic mapping: each requested result column is read from the reader column
                    // with the same name, with trimmed text. The first entry also sets Reserved,
                    // and some OEORDH columns are derived instead of copied.
                    while (rdrLocal.Read())
                    {
                        DataRow dr = dtInfo.NewRow();

                        for (int i = 0; i < ListOfRetColumn.Count; i++)
                        {
                            if (i == 0)
                            {
                                dr["Reserved"] = "1";
                                dr[ListOfRetColumn[i]] = rdrLocal[ListOfRetColumn[i]].ToString().Trim();
                            }
                            else if (ListOfRetColumn[i].Equals("INVETAXTOT") && strViewTableName.Equals("OEORDH"))
                            {
                                // For orders (trantp 0 or 3) the totals come from the header row
                                // itself. NOOFDOCS is set to "1" whenever totals are filled, and
                                // INVNETWTX and NOOFDOCS must also be result columns.
                                if (trantp == 0 || trantp == 3)
                                {
                                    dr["INVETAXTOT"] = rdrLocal["INVETAXTOT"].ToString().Trim();
                                    dr["INVNETWTX"] = rdrLocal["INVNETWTX"].ToString().Trim();
                                    dr["NOOFDOCS"] = "1";
                                }
                                if (trantp == 1)
                                {
                                    // For shipments the totals come from the shipment header whose
                                    // number is LASTSHINUM. Its columns are aliased to the invoice
                                    // names so the same result columns are filled. The query runs
                                    // on the same connection while the outer reader is still open.
                                    SqliteCommand command = new SqliteCommand(
                                        "SELECT SHINETNOTX as INVNETNOTX, SHIETAXTOT as INVETAXTOT, SHINETWTX as INVNETWTX " +
                                        "FROM OffOESHIH WHERE SHINUMBER = $docNumber", conn);
                                    command.Parameters.AddWithValue("$docNumber", rdrLocal["LASTSHINUM"].ToString().Trim());

                                    SqliteDataReader rdr = command.ExecuteReader();

                                    if (rdr.Read())
                                    {
                                        dr["INVETAXTOT"] = rdr["INVETAXTOT"].ToString().Trim();
                                        dr["INVNETWTX"] = rdr["INVNETWTX"].ToString().Trim();
                                        dr["NOOFDOCS"] = "1";
                                    }
                                }
                                if (trantp == 2)
                                {
                                    // For invoices LASTSHINUM holds h.INVNUMBER, so the invoice
                                    // header is looked up by that number. If no row matches, the
                                    // totals stay empty.
                                    SqliteCommand command = new SqliteCommand(
                                        "SELECT INVNETNOTX, INVETAXTOT, INVNETWTX " +
                                        "FROM OffOEINVH WHERE INVNUMBER = $docNumber", conn);
                                    command.Parameters.AddWithValue("$docNumber", rdrLocal["LASTSHINUM"].ToString().Trim());

                                    SqliteDataReader rdr = command.ExecuteReader();

                                    if (rdr.Read())
                                    {
                                        dr["INVETAXTOT"] = rdr["INVETAXTOT"].ToString().Trim();
                                        dr["INVNETWTX"] = rdr["INVNETWTX"].ToString().Trim();
                                        dr["NOOFDOCS"] = "1";
                                    }
                                }
                            }
                            else if ((ListOfRetColumn[i].Equals("INVNETWTX") || ListOfRetColumn[i].Equals("NOOFDOCS")) && strViewTableName.Equals("OEORDH"))
                            {
                                // These columns are written together with INVETAXTOT above, so
                                // copying them here would overwrite that result; they stay empty
                                // unless INVETAXTOT is also requested.
                                continue;
                            }
                            else if (ListOfRetColumn[i].Equals("ISCOMPLETED") && strViewTableName.Equals("OEORDH"))
                            {
                                // Only order searches (trantp 0) read COMPLETE: 3 gives
                                // ISCOMPLETED 1 and 2 gives 0. Every other trantp reports 0.
                                if (trantp == 0)
                                {
                                    if (Convert.ToInt16(rdrLocal["COMPLETE"].ToString().Trim()) <= 2)
                                        dr["ISCOMPLETED"] = 0;
                                    else
                                        dr["ISCOMPLETED"] = 1;
                                }
                                else
                                {
                                    dr["ISCOMPLETED"] = 0;
                                }
                            }
                            else
                            {
                                dr[ListOfRetColumn[i]] = rdrLocal[ListOfRetColumn[i]].ToString().Trim();
                            }
                        }
                        dtInfo.Rows.Add(dr);

                    }

                }
                // The table is returned after the connection closes; the reader and commands are
                // not disposed here.
                conn.Close();
            }
            catch (Exception)
            {
                throw;
            }



            return dtInfo;
        }

        /// <summary>
        /// Lists the open shipments (trantp 1) or unpaid invoices (trantp 2) of one order as tax
        /// and net total per document. Any other trantp gives an empty list; errors are passed on.
        /// </summary>
        public async static Task<List<PostedInvoice>> SearchOrderRelatedDoc(string strOEOrderNo, int trantp,
            string cmpName, string strUser)
        {
            // Stays empty when trantp is neither 1 nor 2 or when no document matches.
            List<PostedInvoice> strResult = new List<PostedInvoice>();
            try
            {


                if (trantp == 1)
                {

                    // Shipments of the order whose COMPLETE is at most 2 and that are not posted;
                    // the order number is bound as a parameter, with null bound as an empty
                    // string.
                    string query = "SELECT * FROM OffOESHIH a WHERE ORDNUMBER = $orderNo AND COMPLETE <= 2 " +
                        "AND NOT Posted ";

                    SqliteConnection conn = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
                    SqliteCommand comm = new SqliteCommand(query, conn);
                    comm.Parameters.AddWithValue("$orderNo", strOEOrderNo ?? string.Empty);
                    conn.Open();


                    SqliteDataReader rdrLocal = comm.ExecuteReader();

                    while (rdrLocal.Read())
                    {
                        PostedInvoice Info = new PostedInvoice();
                        // orderNo receives the shipment number, not the order number that was
                        // searched.
                        Info.orderNo = rdrLocal["SHINUMBER"].ToString().Trim();
                        Info.tax = Convert.ToDouble(rdrLocal["SHIETAXTOT"].ToString().Trim());
                        Info.netTotal = Convert.ToDouble(rdrLocal["SHINETWTX"].ToString().Trim());


                        strResult.Add(Info);
                    }

                    conn.Close();
                }
                else if (trantp == 2)
                {
                    // Invoices of the order whose SWPAID is 0; as above, a null order number is
                    // bound as an empty string.
                    string query = "SELECT * FROM OffOEINVH a WHERE ORDNUMBER = $orderNo AND SWPAID = 0";

                    SqliteConnection conn = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath());
                    SqliteCommand comm = new SqliteCommand(query, conn);
                    comm.Parameters.AddWithValue("$orderNo", strOEOrderNo ?? string.Empty);
                    conn.Open();

                    SqliteDataReader rdrLocal = comm.ExecuteReader();

                    while (rdrLocal.Read())
                    {
                        PostedInvoice Info = new PostedInvoice();
                        // orderNo receives the invoice number, and the tax and net totals come
                        // from the invoice header columns.
                        Info.orderNo = rdrLocal["INVNUMBER"].ToString().Trim();
                        Info.tax = Convert.ToDouble(rdrLocal["INVETAXTOT"].ToString().Trim());
                        Info.netTotal = Convert.ToDouble(rdrLocal["INVNETWTX"].ToString().Trim());

                        strResult.Add(Info);
                    }

                    conn.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return strResult;
        }
    }
}
