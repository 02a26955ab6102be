// Stand-in for the SalesAnywhere web service's customer, item, price and stock methods (the back-office side of
// Service1.asmx): the generic searches, customer master data, item lookups, prices from the price lists, stock from
// the stock tables and the open O/E documents, lots, serials and promotions. Values go to SQLite as parameters only.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SalesAnywhere.Service1StandIn
{
    public sealed partial class Service
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>An empty table from "name[:type],..." (i int, m decimal, d double, b bool, t DateTime, else string).</summary>
        static DataTable NewTable(string name, string columns)
        {
            var table = new DataTable(name);
            foreach (var parts in columns.Split(',').Select(c => c.Split(':')))
                table.Columns.Add(parts[0], parts.Length == 1 ? typeof(string) : parts[1] == "i" ? typeof(int) : parts[1] == "m" ? typeof(decimal)
                    : parts[1] == "d" ? typeof(double) : parts[1] == "b" ? typeof(bool) : typeof(DateTime));
            return table;
        }

        static string Str(object value) { return value == null || value == DBNull.Value ? "" : Convert.ToString(value, Inv).Trim(); }

        static decimal Dec(object value) { return value == null || value == DBNull.Value ? 0 : Convert.ToDecimal(value, Inv); }

        static int Int(string value) { int n; return int.TryParse(Trim(value), NumberStyles.Integer, Inv, out n) ? n : 0; }

        static string Like(string value) { return "%" + Trim(value) + "%"; }

        string AuthUser { get { return Auth == null ? "" : Trim(Auth.User); } }

        string Company(string dbID)
        {
            return (string)db.Scalar("SELECT LTDNAME FROM Companies WHERE DBID = @p0", Trim(dbID)) ?? throw Fault("Database " + Trim(dbID) + " does not exist.");
        }

        /// <summary>The item whose number or formatted number is the code (any case), or null.</summary>
        DataRow FindItem(string cmp, string code)
        {
            var items = db.Table("Item", "SELECT * FROM Items WHERE cmpName = @p0 AND (ITEMNO = @p1 COLLATE NOCASE OR FMTITEMNO = @p1 COLLATE NOCASE)", Trim(cmp), Trim(code));
            return items.Rows.Count == 0 ? null : items.Rows[0];
        }

        /// <summary>The company's defaults with the customer's currency and price list (null for an unknown customer).</summary>
        DataRow Buyer(string cmp, string custId)
        {
            var buyer = db.Table("Buyer", "SELECT co.HomeCurrency, co.DEFPRICE, c.CODECURN, c.PRICLIST FROM Companies co " +
                "LEFT JOIN Customers c ON c.cmpName = co.LTDNAME AND c.IDCUST = @p1 WHERE co.LTDNAME = @p0", Trim(cmp), Trim(custId));
            if (buyer.Rows.Count == 0)
                throw Fault("Company " + Trim(cmp) + " does not exist.");
            return buyer.Rows[0];
        }

        static string CurrencyOf(DataRow buyer, string currency)
        {
            return Trim(currency) != "" ? Trim(currency) : Str(buyer["CODECURN"]) != "" ? Str(buyer["CODECURN"]) : Str(buyer["HomeCurrency"]);
        }

        int Decimals(string cmp, string currency)
        {
            return Convert.ToInt32(db.Scalar("SELECT Decimals FROM Currencies WHERE cmpName = @p0 AND Code = @p1", cmp, currency) ?? 2L);
        }

        decimal Conv(string cmp, object itemNo, string uom)
        {
            return Dec(db.Scalar("SELECT CONVFACTOR FROM ItemUoms WHERE cmpName = @p0 AND ITEMNO = @p1 AND UOM = @p2", cmp, itemNo, Trim(uom)) ?? 1m);
        }

        sealed class Px { public decimal Price, ListPrice; public string Uom, List; }

        /// <summary>
        /// The item's price per unit uom from the first of the lists that prices it in the currency: its price in that
        /// unit, else its price in another unit converted by the unit factors. Null when none of the lists prices it.
        /// </summary>
        Px Price(string cmp, DataRow item, string currency, string uom, params object[] lists)
        {
            foreach (string list in lists.Select(Str).Where(l => l != "").Distinct())
            {
                var prices = db.Table("Price", "SELECT p.UOM, p.UNITPRICE, CAST(IFNULL(u.CONVFACTOR, 1) AS REAL) AS CONV FROM ItemPrices p " +
                    "LEFT JOIN ItemUoms u ON u.cmpName = p.cmpName AND u.ITEMNO = p.ITEMNO AND u.UOM = p.UOM " +
                    "WHERE p.cmpName = @p0 AND p.PRICLIST = @p1 AND p.CURRENCY = @p2 AND p.ITEMNO = @p3 ORDER BY p.UOM = @p4 DESC, CONV",
                    cmp, list, currency, item["ITEMNO"], Trim(uom));
                if (prices.Rows.Count == 0)
                    continue;
                var price = prices.Rows[0];
                return new Px
                {
                    ListPrice = Dec(price["UNITPRICE"]), Uom = Str(price["UOM"]), List = list,
                    Price = Math.Round(Dec(price["UNITPRICE"]) * Conv(cmp, item["ITEMNO"], uom) / Dec(price["CONV"]), 6)
                };
            }
            return null;
        }

        /// <summary>The company's locations the calling user may use (all when the user's Locations is empty).</summary>
        List<string> UserLocations(string cmp)
        {
            return db.Strings("SELECT l.LOCATION FROM Locations l LEFT JOIN Users u ON u.cmpName = l.cmpName AND u.userId = @p1 " +
                "WHERE l.cmpName = @p0 AND (IFNULL(u.Locations, '') = '' OR u.Locations LIKE '%|' || l.LOCATION || '|%') ORDER BY l.LOCATION", cmp, AuthUser);
        }

        #region Searches
        // A customer's A/R balance (credit notes count against it), the same over its national account, and its open orders.
        const string BalanceSql = "CAST(IFNULL((SELECT SUM(CASE WHEN d.DocType = 'CN' THEN -ABS(d.BALANCE) ELSE d.BALANCE END) FROM ARDocs d " +
            "WHERE d.cmpName = a.cmpName AND d.IDCUST = a.IDCUST), 0) AS REAL)";
        const string NationalSql = "CAST(IFNULL((SELECT SUM(CASE WHEN d.DocType = 'CN' THEN -ABS(d.BALANCE) ELSE d.BALANCE END) FROM ARDocs d " +
            "JOIN Customers n ON n.cmpName = d.cmpName AND n.IDCUST = d.IDCUST WHERE d.cmpName = a.cmpName " +
            "AND (n.IDCUST = a.IDCUST OR (IFNULL(a.IDNATACCT, '') <> '' AND n.IDNATACCT = a.IDNATACCT))), 0) AS REAL)";
        const string OrdersSql = "CAST(IFNULL((SELECT SUM(o.TOTAL) FROM OEDocs o WHERE o.cmpName = a.cmpName AND o.CUSTOMER = a.IDCUST " +
            "AND o.DocType = 'O' AND IFNULL(o.COMPLETED, 0) = 0), 0) AS REAL)";

        static readonly HashSet<string> Special = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "LASTROWNO", "AllCustomer", "DATEFROM", "DATETO", "TRANTP", "INCLUDECOMPLETED" };

        public DataTable SearchFunc(string searchTable, string[] list_Column, string[] resultMap, string[] list_ResultColumn, string cmpName)
        {
            return Search(searchTable, list_Column, resultMap, list_ResultColumn, cmpName, null, null);
        }

        /// <summary>Documents are limited to those whose ship-via is the user.</summary>
        public DataTable SearchFuncShipViaIsUser(string searchTable, string[] list_Column, string[] resultMap, string[] list_ResultColumn, string cmpName, string currUser)
        {
            return Search(searchTable, list_Column, resultMap, list_ResultColumn, cmpName, null, Trim(currUser));
        }

        /// <summary>adCondition is the app's own join to the history view: only its known forms are read (never run).</summary>
        public DataTable SearchFuncWithCond(string searchTable, string[] list_column, string[] resultMap, string[] list_ResultColumn, string adCondition, string crossView, string cmpName)
        {
            string user = null;
            if (!string.IsNullOrWhiteSpace(adCondition))
            {
                var known = Regex.Match(adCondition, @"^\s*b\.DOCNUM\s*=\s*[ah]\.(IDINVC|ORDNUMBER|SHINUMBER|INVNUMBER)(\s+AND\s+b\.TRANUSER\s*=\s*'((?:[^']|'')*)')?\s*$", RegexOptions.IgnoreCase);
                if (!known.Success || Trim(crossView).ToUpperInvariant() != "YWHIST")
                    throw Fault("Search condition not supported: " + adCondition);
                user = known.Groups[2].Success ? known.Groups[3].Value.Replace("''", "'") : null;
            }
            return Search(searchTable, list_column, resultMap, list_ResultColumn, cmpName, user, null);
        }

        /// <summary>
        /// Filters the view by a LIKE on each column given a value (the special columns page, bound dates, pick the
        /// document type...) and answers the asked result columns. Names from the app only select entries of the views' maps.
        /// </summary>
        DataTable Search(string view, string[] columns, string[] inputs, string[] results, string cmpName, string tranUser, string shipViaUser)
        {
            view = Trim(view).ToUpperInvariant();
            var input = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; columns != null && i < columns.Length; i++)
                input[Trim(columns[i])] = inputs != null && i < inputs.Length ? Trim(inputs[i]) : "";
            Func<string, string> value = k => input.ContainsKey(k) ? input[k] : "";
            var args = new List<object> { Trim(cmpName) };
            Func<object, string> p = v => { args.Add(v); return "@p" + (args.Count - 1); };
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var where = new List<string> { "a.cmpName = @p0" };
            var extra = new List<string>();
            string from, order;
            switch (view)
            {
                case "ARCUS":
                    foreach (string c in ("IDCUST,NAMECUST,TEXTSTRE1,TEXTSTRE2,TEXTSTRE3,TEXTSTRE4,NAMECITY,CODESTTE,CODEPSTL,CODECTRY,TEXTPHON1,TEXTPHON2," +
                        "EMAIL1,EMAIL2,NAMECTAC,CODETERM,CUSTTYPE,CODETERR,SWCHKLIMIT,AMTCRLIMT,PRICLIST,CODECURN,IDNATACCT,AVGDAYSPAY").Split(','))
                        map[c] = "a." + c;
                    map["ONHOLD"] = "a.SWHOLD";
                    map["DECIMALS"] = "CAST(IFNULL(cy.Decimals, 2) AS INTEGER)";
                    map["AMTBALCUST"] = map["AMTTOTCUST"] = BalanceSql;
                    map["AMTTOTACCT"] = NationalSql;
                    map["AMTOEPEND"] = OrdersSql;
                    map["AMTARPEND"] = map["AMTXXPEND"] = "CAST(0 AS REAL)";
                    from = "Customers a LEFT JOIN Currencies cy ON cy.cmpName = a.cmpName AND cy.Code = a.CODECURN";
                    if (value("AllCustomer") != "1")
                    {
                        from += " LEFT JOIN Users u ON u.cmpName = a.cmpName AND u.userId = " + p(AuthUser);
                        where.Add("(IFNULL(u.CustGroups, '') = '' OR EXISTS (SELECT 1 FROM CustSAGroups g WHERE g.cmpName = a.cmpName " +
                            "AND g.IDCUST = a.IDCUST AND u.CustGroups LIKE '%|' || g.GroupID || '|%'))");
                    }
                    if (results != null && results.Contains("CODECURN", StringComparer.OrdinalIgnoreCase))
                        extra.Add("DECIMALS");
                    order = results != null && results.Contains("AVGDAYSPAY", StringComparer.OrdinalIgnoreCase) ? "a.AVGDAYSPAY, a.IDCUST" : "a.IDCUST";
                    break;
                case "ARIBH":
                    map["IDINVC"] = "a.IDINVC";
                    map["IDCUST"] = "a.IDCUST";
                    map["CUSTOMERNAME"] = "IFNULL(c.NAMECUST, '')";
                    from = "ARDocs a LEFT JOIN Customers c ON c.cmpName = a.cmpName AND c.IDCUST = a.IDCUST";
                    order = "a.DocDate DESC, a.IDINVC DESC";
                    break;
                case "OESHIH":
                    map["SHINUMBER"] = "a.DocNo";
                    map["ORDNUMBER"] = "IFNULL(a.ORDNUMBER, '')";
                    from = "OEDocs a";
                    where.Add("a.DocType = 'S'");
                    order = "a.DocNo";
                    break;
                case "ICITEM":
                    map["ITEMNO"] = "a.ITEMNO || ' ' || a.FMTITEMNO";
                    map["FMTITEMNO"] = "a.FMTITEMNO";
                    map["DESC"] = "a.[DESC]";
                    from = "Items a";
                    order = "a.FMTITEMNO";
                    break;
                case "OEORDH":
                    // TRANTP 0 orders, 1 shipments, 2 invoices, 3 quotations; a shipment or invoice row names its order.
                    int trantp = Int(value("TRANTP"));
                    if (trantp < 0 || trantp > 3)
                        throw Fault("Unknown document type " + value("TRANTP") + ".");
                    bool orderRow = trantp == 0 || trantp == 3;
                    foreach (string c in "CUSTOMER,BILNAME,SHPNAME,REFERENCE,PONUMBER,COMMENT,TRANUSER".Split(','))
                        map[c] = "IFNULL(a." + c + ", '')";
                    map["ORDNUMBER"] = orderRow ? "a.DocNo" : "IFNULL(a.ORDNUMBER, '')";
                    map["INVETAXTOT"] = "a.TAX";
                    map["INVNETWTX"] = map["VALUE"] = "a.TOTAL";
                    map["ONHOLD"] = "CAST(IFNULL(a.ONHOLD, 0) AS INTEGER)";
                    map["ISCOMPLETED"] = "CAST(IFNULL(a.COMPLETED, 0) AS INTEGER)";
                    map["NOOFDOCS"] = trantp == 0 ? "(SELECT COUNT(*) FROM OEDocs r WHERE r.cmpName = a.cmpName AND r.ORDNUMBER = a.DocNo AND r.DocType IN ('S', 'I'))" : "1";
                    map["LASTSHINUM"] = trantp == 0 ? "IFNULL((SELECT MAX(r.DocNo) FROM OEDocs r WHERE r.cmpName = a.cmpName AND r.ORDNUMBER = a.DocNo AND r.DocType = 'S'), '')"
                        : orderRow ? "''" : "a.DocNo";
                    map["DECIMALS"] = "CAST(IFNULL(cy.Decimals, 2) AS INTEGER)";
                    map["SYMBOL"] = "IFNULL(cy.Symbol, '')";
                    if (orderRow)
                        input.Remove("SHIPORINVNO");
                    else
                        map["SHIPORINVNO"] = "a.DocNo";
                    from = "OEDocs a LEFT JOIN Currencies cy ON cy.cmpName = a.cmpName AND cy.Code = a.CURRENCY";
                    where.Add("a.DocType = " + p(trantp == 0 ? "O" : trantp == 1 ? "S" : trantp == 2 ? "I" : "Q"));
                    if (value("INCLUDECOMPLETED") != "1" && trantp != 2)
                        where.Add("IFNULL(a.COMPLETED, 0) = 0");
                    if (value("DATEFROM") != "")
                        where.Add("a.DOCDATE >= " + p(value("DATEFROM")));
                    if (value("DATETO") != "")
                        where.Add("a.DOCDATE <= " + p(value("DATETO")));
                    extra.Add("DECIMALS");
                    extra.Add("SYMBOL");
                    order = "a.DOCDATE DESC, a.DocNo DESC";
                    break;
                default:
                    throw Fault("Search on " + view + " is not supported.");
            }
            if (tranUser != null)
                where.Add("a.TRANUSER = " + p(tranUser));
            if (shipViaUser != null)
            {
                if (view != "OEORDH" && view != "OESHIH")
                    throw Fault(view + " has no ship-via.");
                where.Add("a.SHIPVIA = " + p(shipViaUser));
            }
            foreach (var filter in input.Where(f => f.Value != "" && !Special.Contains(f.Key)))
            {
                if (!map.ContainsKey(filter.Key))
                    throw Fault("Cannot search " + view + " by " + filter.Key + ".");
                where.Add(map[filter.Key] + " LIKE " + p(Like(filter.Value)));
            }
            var select = new List<string>();
            foreach (string name in (results ?? new string[0]).Select(Trim).Concat(extra).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                string key = map.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
                if (key == null)
                    throw Fault(view + " has no column " + name + ".");
                select.Add(map[key] + " AS " + key);
            }
            if (select.Count == 0)
                throw Fault("No result columns asked.");
            string page = input.ContainsKey("LASTROWNO") ? " LIMIT 100 OFFSET " + p(Int(value("LASTROWNO"))) : "";
            return db.Table(view, "SELECT " + string.Join(", ", select) + " FROM " + from + " WHERE " + string.Join(" AND ", where) + " ORDER BY " + order + page, args.ToArray());
        }
        #endregion

        #region Customers
        public DataTable GetCustomerInfoWithPXList(string customerID, string cmpName, string dbID)
        {
            string salespersons = "";
            for (int n = 1; n <= 5; n++)
            {
                string person = "FROM CustSalespersons s LEFT JOIN Salespersons e ON e.cmpName = s.cmpName AND e.Code = s.Code WHERE s.cmpName = a.cmpName AND s.IDCUST = a.IDCUST AND s.Seq = " + n;
                salespersons += ", IFNULL((SELECT s.Code " + person + "), '') AS SALESPERSONCODE" + n + ", IFNULL((SELECT e.Name " + person + "), '') AS SALESPERSONNAME" + n +
                    ", CAST(IFNULL((SELECT s.Pct " + person + "), 0) AS REAL) AS SALESPERSONPCT" + n;
            }
            return db.Table("CustomerInfo", "SELECT a.NAMECUST AS CustName, a.TEXTSTRE1 AS CustAddr1, a.TEXTSTRE2 AS CustAddr2, a.TEXTSTRE3 AS CustAddr3, " +
                "a.TEXTSTRE4 AS CustAddr4, a.NAMECTAC AS ContactName, a.TEXTPHON1 AS Telephone, a.CODECURN AS Currency, CAST(IFNULL(cy.Decimals, 2) AS TEXT) AS Decimals, " +
                "a.PRICLIST AS PXList, co.DEFPRICE AS DefaultList, cy.ThouSep, cy.DecSep, cy.Symbol AS CurSymbol, a.TEXTSTRE1 AS SHTEXTSTRE1, a.TEXTSTRE2 AS SHTEXTSTRE2, " +
                "a.TEXTSTRE3 AS SHTEXTSTRE3, a.TEXTSTRE4 AS SHTEXTSTRE4, a.NAMECITY AS SHNAMECITY, a.CODESTTE AS SHCODESTTE, a.CODEPSTL AS SHCODEPSTL, " +
                "a.CODECTRY AS SHCODECTRY, '' AS NAMELOCN, a.NAMECITY, a.CODESTTE, a.CODEPSTL, a.CODECTRY, a.TEXTPHON2, a.CODETERM, a.CUSTTYPE, a.CODETERR, " +
                "a.EMAIL1, a.EMAIL2, a.SWCHKLIMIT, a.AMTCRLIMT, " + BalanceSql + " AS AMTTOTCUST, a.DEFSHIPVIA, a.CODETAXGRP, a.TAXSTTS1, 0 AS TAXSTTS2, " +
                "0 AS TAXSTTS3, 0 AS TAXSTTS4, 0 AS TAXSTTS5, a.SWHOLD, a.PAYMCODE, a.IDNATACCT, " + BalanceSql + " AS AMTBALCUST, CAST(0 AS REAL) AS AMTARPEND, " +
                OrdersSql + " AS AMTOEPEND, CAST(0 AS REAL) AS AMTXXPEND, " + NationalSql + " AS AMTTOTACCT" + salespersons + ", a.CTACPHONE, a.CTACFAX " +
                "FROM Customers a JOIN Companies co ON co.LTDNAME = a.cmpName LEFT JOIN Currencies cy ON cy.cmpName = a.cmpName AND cy.Code = a.CODECURN " +
                "WHERE a.cmpName = @p0 AND a.IDCUST = @p1", Trim(cmpName), Trim(customerID));
        }

        public DataTable GetCustomerShipToLocation(string custID, string cmpName, string DBID)
        {
            return db.Table("datShipLoc", "SELECT LocCode, addressA, addressB, addressC, addressD, city, State, PostalCode, Country, description, telephone, fax, " +
                "email, contactName, contactPhone, contactFax, contactEmail FROM ShipTo WHERE cmpName = @p0 AND IDCUST = @p1 ORDER BY LocCode", Trim(cmpName), Trim(custID));
        }

        /// <summary>The SalesAnywhere customer groups the user may give a customer: all of them (isAllGroup) when the user has no list.</summary>
        public DataTable CheckUserCustomerGroup(string currUser, string cmpName, string dbName)
        {
            string groups = Str(db.Scalar("SELECT CustGroups FROM Users WHERE cmpName = @p0 AND userId = @p1", Trim(cmpName), Trim(currUser)));
            var result = NewTable("UserCustGroup", "GroupID,isAllGroup:b");
            foreach (string group in groups == "" ? Codes(cmpName, "CUSTGROUP") : groups.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                result.Rows.Add(group, groups == "");
            return result;
        }

        public DataTable GetCustomerGroupList(string cmpName)
        {
            return db.Table("CustGroup", "SELECT g.Code AS IDGRP, g.Description AS TEXTDESC, d.CODETAXGRP, d.IDACCTSET, d.SWBALFWD, d.CODETERM, d.IDBILLCYCL, d.IDSVCCHG " +
                "FROM CodeLists g JOIN CustGroupDefaults d ON d.cmpName = g.cmpName AND d.IDGRP = g.Code WHERE g.cmpName = @p0 AND g.List = 'CUSTGROUP' ORDER BY g.Code", Trim(cmpName));
        }

        public DataTable GetTaxCodeList(string cmpName)
        {
            return db.Table("TaxGroup", "SELECT Code AS GROUPID, Description AS TEXTDESC, SRCCURN FROM TaxGroups WHERE cmpName = @p0 ORDER BY Code", Trim(cmpName));
        }

        public DataTable GetAcctSetList(string cmpName)
        {
            return db.Table("AcctSet", "SELECT Code AS IDACCTSET, Description AS TEXTDESC, Currency AS CURNCODE FROM CodeLists WHERE cmpName = @p0 AND List = 'ACCTSET' ORDER BY Code", Trim(cmpName));
        }

        string[] Codes(string cmpName, string list)
        {
            return db.Strings("SELECT Code FROM CodeLists WHERE cmpName = @p0 AND List = @p1 ORDER BY Code", Trim(cmpName), list).ToArray();
        }

        public string[] GetTermsCodeList(string cmpName) { return Codes(cmpName, "TERMS"); }

        public string[] GetBillCycleList(string cmpName) { return Codes(cmpName, "BILLCYCLE"); }

        public string[] GetIntProfileList(string cmpName) { return Codes(cmpName, "INTPROFILE"); }

        public string[] GetPriceList(string cmpName)
        {
            return db.Strings("SELECT PRICLIST FROM PriceLists WHERE cmpName = @p0 ORDER BY PRICLIST", Trim(cmpName)).ToArray();
        }

        public DataTable GetSalePersonList(string cmpName)
        {
            return db.Table("SalesPerson", "SELECT Code AS CODESLSP, Name AS NAMEEMPL FROM Salespersons WHERE cmpName = @p0 ORDER BY Code", Trim(cmpName));
        }

        public DataTable LoadAllShipVia(string dbID)
        {
            return db.Table("ShipViaList", "SELECT Code, Name FROM ShipVias WHERE cmpName = @p0 ORDER BY Code", Company(dbID));
        }

        /// <summary>"Error: ..." when the number is taken, a warning naming customers of the same name or telephone, else "".</summary>
        public string CheckARCustomerExist(string custID, string custName, string custTel, string cmpName, string dbName)
        {
            if (Trim(custID) == "")
                return "Error: Customer No. is required.";
            if (db.Scalar("SELECT IDCUST FROM Customers WHERE cmpName = @p0 AND IDCUST = @p1 COLLATE NOCASE", Trim(cmpName), Trim(custID)) != null)
                return "Error: Customer No. " + Trim(custID) + " already exists.";
            var same = db.Strings("SELECT IDCUST || ' ' || NAMECUST FROM Customers WHERE cmpName = @p0 AND ((@p1 <> '' AND NAMECUST = @p1 COLLATE NOCASE) " +
                "OR (@p2 <> '' AND TEXTPHON1 = @p2)) ORDER BY IDCUST", Trim(cmpName), Trim(custName), Trim(custTel));
            return same.Count == 0 ? "" : "Customers with the same name or telephone: " + string.Join(", ", same);
        }

        // AddCust/UpdateCust columns and the Customers columns they fill; "*" marks codes an update keeps when sent empty.
        static readonly string[][] CustomerFields = ("customer_name NAMECUST,addr1 TEXTSTRE1,addr2 TEXTSTRE2,addr3 TEXTSTRE3,addr4 TEXTSTRE4,city NAMECITY," +
            "country CODECTRY,state CODESTTE,postal CODEPSTL,contact NAMECTAC,phone TEXTPHON1,email EMAIL2,contact_email EMAIL1,group_code IDGRP *," +
            "acct_type SWBALFWD *,acct_set IDACCTSET *,terms_code CODETERM *,bill_cycle BILLCYCLE *,int_profile INTPROFILE *,tax_group CODETAXGRP *," +
            "cust_type CUSTTYPE *,price_list PRICLIST *").Split(',').Select(f => f.Split(' ')).ToArray();

        static string Cell(DataTable table, int row, string column)
        {
            return table.Columns.Contains(column) && row < table.Rows.Count ? Str(table.Rows[row][column]) : "";
        }

        /// <summary>Stores the customer (row 0) with its salespersons and its SalesAnywhere groups (SalesAnywhereCustGroup of every row).</summary>
        public bool AddCustomer(DataTable custTable, string cmpName)
        {
            cmpName = Trim(cmpName);
            string id = custTable == null ? "" : Cell(custTable, 0, "customer_no");
            if (id == "")
                throw Fault("Customer No. is required.");
            if (db.Scalar("SELECT IDCUST FROM Customers WHERE cmpName = @p0 AND IDCUST = @p1 COLLATE NOCASE", cmpName, id) != null)
                throw Fault("Customer " + id + " already exists.");
            string currency = Str(db.Scalar("SELECT IFNULL(NULLIF(s.Currency, ''), c.HomeCurrency) FROM Companies c LEFT JOIN CodeLists s ON s.cmpName = c.LTDNAME " +
                "AND s.List = 'ACCTSET' AND s.Code = @p1 WHERE c.LTDNAME = @p0", cmpName, Cell(custTable, 0, "acct_set")));
            var columns = new List<string> { "cmpName", "IDCUST", "CODECURN" };
            var values = new List<object> { cmpName, id, currency };
            foreach (var field in CustomerFields)
            {
                columns.Add(field[1]);
                string cell = Cell(custTable, 0, field[0]);
                values.Add(field[1] == "SWBALFWD" || field[1] == "CUSTTYPE" ? (object)Int(cell) : cell);
            }
            db.Exec("INSERT INTO Customers (" + string.Join(", ", columns) + ", TEXTPHON2, CTACPHONE, CTACFAX, CODETERR, DEFSHIPVIA, PAYMCODE, IDNATACCT, SWCHKLIMIT, " +
                "AMTCRLIMT, SWHOLD, AVGDAYSPAY, TAXSTTS1) VALUES (" + string.Join(", ", values.Select((v, i) => "@p" + i)) + ", '', '', '', '', '', '', '', 0, 0, 0, 0, 1)", values.ToArray());
            for (int n = 1; n <= 5; n++)
            {
                decimal pct;
                if (Cell(custTable, 0, "SalesPersonID" + n) != "")
                    db.Exec("INSERT INTO CustSalespersons (cmpName, IDCUST, Seq, Code, Pct) VALUES (@p0, @p1, @p2, @p3, @p4)", cmpName, id, n, Cell(custTable, 0, "SalesPersonID" + n),
                        decimal.TryParse(Cell(custTable, 0, "PersonPercentage" + n), NumberStyles.Number, Inv, out pct) ? pct : 0);
            }
            for (int row = 0; row < custTable.Rows.Count; row++)
                if (Cell(custTable, row, "SalesAnywhereCustGroup") != "")
                    db.Exec("INSERT OR IGNORE INTO CustSAGroups (cmpName, IDCUST, GroupID) VALUES (@p0, @p1, @p2)", cmpName, id, Cell(custTable, row, "SalesAnywhereCustGroup"));
            return true;
        }

        /// <summary>Updates the customer's name, address and contacts; codes sent empty stay as they are.</summary>
        public bool UpdateCustomer(DataTable custTable, string cmpName)
        {
            string id = custTable == null ? "" : Cell(custTable, 0, "customer_no");
            var values = new List<object> { Trim(cmpName), id };
            string set = string.Join(", ", CustomerFields.Select(f =>
            {
                values.Add(Cell(custTable, 0, f[0]));
                return f[1] + " = " + (f.Length > 2 ? "IFNULL(NULLIF(@p" + (values.Count - 1) + ", ''), " + f[1] + ")" : "@p" + (values.Count - 1));
            }));
            if (db.Exec("UPDATE Customers SET " + set + " WHERE cmpName = @p0 AND IDCUST = @p1", values.ToArray()) == 0)
                throw Fault("Customer " + id + " does not exist.");
            return true;
        }
        #endregion

        #region Items and prices
        /// <summary>One page (30) of items with their price in their default unit on the customer's list, else the company's.</summary>
        public DataTable GetItemInfoAndImagewithUomCcy(string custId, string lastItemNo, string cmpName, int sortType, string sItem, string sDesc, bool isOE, string location, string itemGroup, string dbName)
        {
            cmpName = Trim(cmpName);
            var buyer = Buyer(cmpName, custId);
            string currency = CurrencyOf(buyer, null);
            int decimals = Decimals(cmpName, currency);
            var items = db.Table("Items", "SELECT * FROM Items WHERE cmpName = @p0 AND (ITEMNO LIKE @p1 OR FMTITEMNO LIKE @p1) AND [DESC] LIKE @p2 AND (@p3 = '' OR idgrp = @p3) ORDER BY " +
                (sortType == 1 ? "[DESC], FMTITEMNO" : sortType == 2 ? "idgrp, FMTITEMNO" : "FMTITEMNO") + " LIMIT 30 OFFSET @p4", cmpName, Like(sItem), Like(sDesc), Trim(itemGroup), Int(lastItemNo));
            var result = NewTable("ItemList", "fmtitemno,itemdesc,unitprice:m,url,PriceDecimals:i,priceuom,ccy,priceList,isKitItem:i,defaultKitNo,basePrice:m," +
                "taxStatus,dPLbasePrice:m,dPLUOM,isStockItem:i,isLotItem:i,isSerialItem:i");
            foreach (DataRow item in items.Rows)
            {
                string uom = Str(item["DefaultUOM"]);
                var px = Price(cmpName, item, currency, uom, buyer["PRICLIST"], buyer["DEFPRICE"]);
                var dpl = Price(cmpName, item, currency, uom, buyer["DEFPRICE"]);
                result.Rows.Add(item["FMTITEMNO"], item["DESC"], px == null ? 0 : px.Price, Str(item["url"]), decimals, uom, currency, px == null ? "" : px.List,
                    (bool)item["IsKit"] ? 1 : 0, Str(item["DefaultKitNo"]), px == null ? 0 : px.Price, Convert.ToInt32(item["TaxClass"]) == 1 ? "Taxable" : "Exempt",
                    dpl == null ? null : (object)dpl.Price, uom, (bool)item["IsStockItem"] ? 1 : 0, (bool)item["IsLot"] ? 1 : 0, (bool)item["IsSerial"] ? 1 : 0);
            }
            return result;
        }

        public DataTable GetItemInfoAndImage2(string custId, string lastItemNo, string cmpName, int sortType, string sItem, string sDesc, bool isOE)
        {
            return GetItemInfoAndImagewithUomCcy(custId, lastItemNo, cmpName, sortType, sItem, sDesc, isOE, "", "", "");
        }

        public DataTable GetItemInfoAndImageInGroup(string custId, string lastItemNo, string cmpName, int sortType, string sItem, string sDesc, bool isOE, string itemGroup)
        {
            return GetItemInfoAndImagewithUomCcy(custId, lastItemNo, cmpName, sortType, sItem, sDesc, isOE, "", itemGroup, "");
        }

        public DataTable GetItemGroupsAndImage(string custId, string cmpName)
        {
            return db.Table("ItemGroups", "SELECT idgrp, [desc], url FROM ItemGroups WHERE cmpName = @p0 ORDER BY idgrp", Trim(cmpName));
        }

        /// <summary>
        /// Per item a row with its data and its first unit, tax authority and location, then rows with ItemNoFM "" for
        /// the others. A manufacturer's number resolves to its item and unit; one shared by several items gives only
        /// those candidates (ManuItem 1).
        /// </summary>
        DataTable ItemInfo(string cmp, IEnumerable<string> codes, string presetUom)
        {
            cmp = Trim(cmp);
            var result = NewTable("RetInfo", "ItemNoFM,Desc,StockUnit,DefaultUOM,lot:i,serial:i,ManuItem:i,AllowNegative:b,IsKittingItem:b,DefaultKittingNo,IsStockItem:b," +
                "UserCanAccess:b,UOMList,UOMConv:d,TaxAuthority,PurchaseTaxClass:i,SalesTaxClass:i,Location");
            var authorities = db.Strings("SELECT DISTINCT Authority FROM TaxGroups WHERE cmpName = @p0 ORDER BY Authority", cmp);
            var locations = UserLocations(cmp);
            foreach (string code in codes ?? new string[0])
            {
                var manu = db.Table("Manu", "SELECT i.FMTITEMNO, i.[DESC], m.UOM FROM ItemManu m JOIN Items i ON i.cmpName = m.cmpName AND i.ITEMNO = m.ITEMNO " +
                    "WHERE m.cmpName = @p0 AND m.MANITEMNO = @p1 COLLATE NOCASE ORDER BY i.FMTITEMNO", cmp, Trim(code));
                if (manu.Rows.Count > 1)
                {
                    foreach (DataRow candidate in manu.Rows)
                        result.Rows.Add(candidate["FMTITEMNO"], candidate["DESC"], candidate["UOM"], "", 0, 0, 1, false, false, "", true, true);
                    return result;
                }
                var item = FindItem(cmp, manu.Rows.Count == 1 ? Str(manu.Rows[0]["FMTITEMNO"]) : code);
                if (item == null)
                    continue;
                string unit = manu.Rows.Count == 1 ? Str(manu.Rows[0]["UOM"]) : Trim(presetUom) != "" ? Trim(presetUom) : Str(item["StockUnit"]);
                var uoms = db.Table("Uom", "SELECT UOM, CAST(CONVFACTOR AS REAL) AS CONV FROM ItemUoms WHERE cmpName = @p0 AND ITEMNO = @p1 ORDER BY CONVFACTOR, UOM", cmp, item["ITEMNO"]);
                int rows = Math.Max(1, Math.Max(uoms.Rows.Count, Math.Max(authorities.Count, locations.Count)));
                for (int i = 0; i < rows; i++)
                {
                    var row = i == 0 ? result.Rows.Add(item["FMTITEMNO"], item["DESC"], unit, item["DefaultUOM"], (bool)item["IsLot"] ? 1 : 0, (bool)item["IsSerial"] ? 1 : 0, 0,
                        item["AllowNegative"], item["IsKit"], Str(item["DefaultKitNo"]), item["IsStockItem"], true) : result.Rows.Add("");
                    if (i < uoms.Rows.Count)
                    {
                        row["UOMList"] = uoms.Rows[i]["UOM"];
                        row["UOMConv"] = Convert.ToDouble(uoms.Rows[i]["CONV"]);
                    }
                    if (i < authorities.Count)
                    {
                        row["TaxAuthority"] = authorities[i];
                        row["PurchaseTaxClass"] = row["SalesTaxClass"] = item["TaxClass"];
                    }
                    if (i < locations.Count)
                        row["Location"] = locations[i];
                }
            }
            return result;
        }

        public DataTable GetICItemNoInfo(string strICItemNo, string strCusNo, string cmpName, string dbName, string strManuItemUOMPreset)
        {
            return ItemInfo(cmpName, new[] { strICItemNo }, strManuItemUOMPreset);
        }

        public DataTable GetICItemNoInfoList(string[] loadList, string custNo, string cmpName, string dbID, string strManuItemUOMPreset)
        {
            return ItemInfo(cmpName, loadList, strManuItemUOMPreset);
        }

        /// <summary>Per item a header row (UOMList "") with its description, then one row per unit with its price for the customer.</summary>
        public DataTable GetDefaultUOMAndItemDescList(string[] strItemNo, string strCusID, string cmpName)
        {
            cmpName = Trim(cmpName);
            var buyer = Buyer(cmpName, strCusID);
            string currency = CurrencyOf(buyer, null);
            var result = NewTable("ItemUOM", "ItemDesc,UOMList,AMTPRICE:m,PXInstalled");
            foreach (string code in strItemNo ?? new string[0])
            {
                var item = FindItem(cmpName, code);
                result.Rows.Add(item == null ? "" : item["DESC"], "", 0m, "1");
                if (item == null)
                    continue;
                foreach (string uom in db.Strings("SELECT UOM FROM ItemUoms WHERE cmpName = @p0 AND ITEMNO = @p1 ORDER BY UOM <> @p2, CONVFACTOR, UOM", cmpName, item["ITEMNO"], item["DefaultUOM"]))
                {
                    var px = Price(cmpName, item, currency, uom, buyer["PRICLIST"], buyer["DEFPRICE"]);
                    result.Rows.Add(item["DESC"], uom, px == null ? 0 : px.Price, "");
                }
            }
            return result;
        }

        public DataTable GetDefaultUOMAndItemDesc(string strItemNo, string strCusID, string cmpName)
        {
            return GetDefaultUOMAndItemDescList(new[] { strItemNo }, strCusID, cmpName);
        }

        public string getFMTItemCode(string cmpName, string codeString)
        {
            var item = FindItem(cmpName, codeString);
            string manu = item != null ? null : (string)db.Scalar("SELECT i.FMTITEMNO FROM ItemManu m JOIN Items i ON i.cmpName = m.cmpName AND i.ITEMNO = m.ITEMNO " +
                "WHERE m.cmpName = @p0 AND m.MANITEMNO = @p1 COLLATE NOCASE", Trim(cmpName), Trim(codeString));
            return item != null ? (string)item["FMTITEMNO"] : manu ?? throw Fault("Item " + Trim(codeString) + " does not exist.");
        }

        public DataTable GetKittingItem(string itemNo, string dbname, string cmpName)
        {
            return db.Table("KittingItems", "SELECT k.ITEMNO AS ItemNo, k.KittingNo, k.KitDescription, IFNULL(c.FMTITEMNO, k.Component) AS Component_ItemNo, " +
                "IFNULL(c.[DESC], '') AS Component_Desc, CAST(k.CompQty AS REAL) AS Component_Qty, k.CompUom AS Component_UoM, i.DefaultKitNo AS DefaultKittingNo " +
                "FROM Kits k JOIN Items i ON i.cmpName = k.cmpName AND i.ITEMNO = k.ITEMNO LEFT JOIN Items c ON c.cmpName = k.cmpName AND c.ITEMNO = k.Component " +
                "WHERE k.cmpName = @p0 AND (i.ITEMNO = @p1 COLLATE NOCASE OR i.FMTITEMNO = @p1 COLLATE NOCASE) ORDER BY k.KittingNo, k.rowid", Trim(cmpName), Trim(itemNo));
        }

        /// <summary>One page (17) of the miscellaneous charges in the currency.</summary>
        public DataTable GetMiscellaneousItem(string currency, string lastItemNo, string cmpName, string sItem, string sDesc)
        {
            return db.Table("MiscellaneousItemList", "SELECT Code AS fmtitemno, Description AS itemdesc, Amount AS unitprice FROM MiscCharges WHERE cmpName = @p0 " +
                "AND Currency = @p1 AND Code LIKE @p2 AND Description LIKE @p3 ORDER BY Code LIMIT 17 OFFSET @p4", Trim(cmpName), Trim(currency), Like(sItem), Like(sDesc), Int(lastItemNo));
        }

        public bool CheckAllowNegative(string cmpName, string itemno)
        {
            var item = FindItem(cmpName, itemno);
            return item != null && (bool)item["AllowNegative"];
        }

        /// <summary>The price lists that price the item in the currency.</summary>
        public string[] LoadCcyItemPriceList(string dbID, string ccy, string item)
        {
            string cmp = Company(dbID);
            var found = FindItem(cmp, item);
            return found == null ? new string[0] : db.Strings("SELECT DISTINCT PRICLIST FROM ItemPrices WHERE cmpName = @p0 AND CURRENCY = @p1 AND ITEMNO = @p2 ORDER BY PRICLIST",
                cmp, Trim(ccy), found["ITEMNO"]).ToArray();
        }

        public DataTable LoadCcyItemListPriceList(string dbID, string ccy, string[] items)
        {
            var result = NewTable("PriceList", "FMTITEMNO,PRICLIST");
            foreach (string code in items ?? new string[0])
            {
                var item = FindItem(Company(dbID), code);
                if (item != null)
                    foreach (string list in LoadCcyItemPriceList(dbID, ccy, code))
                        result.Rows.Add(item["FMTITEMNO"], list);
            }
            return result;
        }

        /// <summary>The O/E price of a line: from the given list (else the customer's), else the company's default list.</summary>
        public DataTable GetOEPXInfo(string custNo, string currency, string itemNo, string uom, string priceList, double quantity, string location, string cmpName, string dbName)
        {
            cmpName = Trim(cmpName);
            var result = NewTable("OEPXinfo", "pricing_uom,unit_px:d,ext_amt:d,LocInStock,discount,convfactor:d,OEPricingFlag:b,unit_px_uom:d,PriceDecimals:i,basePrice:d," +
                "PriceList,dPLbasePrice:d,dPLUOM");
            var buyer = Buyer(cmpName, custNo);
            string ccy = CurrencyOf(buyer, currency);
            var item = FindItem(cmpName, itemNo);
            var px = item == null ? null : Price(cmpName, item, ccy, uom, Trim(priceList) != "" ? Trim(priceList) : (object)buyer["PRICLIST"], buyer["DEFPRICE"]);
            if (px == null)
            {
                result.Rows.Add("", 0, 0, "0", "0", 1, false, 0, 6, 0, "", 0, "");
                return result;
            }
            var dpl = Price(cmpName, item, ccy, uom, buyer["DEFPRICE"]);
            double unit = (double)px.Price;
            result.Rows.Add(px.Uom, unit, Math.Round(unit * quantity, 6), Trim(location), "0", (double)Conv(cmpName, item["ITEMNO"], uom), true, (double)px.ListPrice,
                Decimals(cmpName, ccy), unit, px.List, dpl == null ? null : (object)(double)dpl.Price, Trim(uom));
            return result;
        }

        /// <summary>A/R price: [0] unit price (editUPX when the user set one), [1] extended price, [2] discount.</summary>
        public DataTable GetPricingInfo(string strCustNo, string strItemNo, string strCurrencyCode, string strUOM, string strPriceList, double QTY, string cmpName, string editUPX)
        {
            cmpName = Trim(cmpName);
            var item = FindItem(cmpName, strItemNo) ?? throw Fault("Item " + Trim(strItemNo) + " does not exist.");
            var buyer = Buyer(cmpName, strCustNo);
            string ccy = CurrencyOf(buyer, strCurrencyCode), uom = Trim(strUOM) != "" ? Trim(strUOM) : Str(item["DefaultUOM"]);
            var px = Price(cmpName, item, ccy, uom, Trim(strPriceList) != "" ? Trim(strPriceList) : (object)buyer["PRICLIST"], buyer["DEFPRICE"]);
            decimal unit;
            if (!decimal.TryParse(Trim(editUPX), NumberStyles.Number, Inv, out unit))
                unit = px == null ? 0 : px.Price;
            var result = NewTable("PricingInfo", "UNITPRICE:m,EXTPRICE:m,DISCOUNT,PRICEUOM");
            result.Rows.Add(unit, Math.Round(unit * (decimal)QTY, Decimals(cmpName, ccy)), "0", px == null ? uom : px.Uom);
            return result;
        }

        /// <summary>"" when the price is within the list's limits (PriceChecks), else "Warning: ..." or "Error: ...".</summary>
        public string UnitPriceCheckWithLocation(string sCurrency, string sItemNo, string sPriceList, double dbUnitPrice, string sPUOM, string location, string cmpName)
        {
            cmpName = Trim(cmpName);
            var item = FindItem(cmpName, sItemNo);
            var rules = item == null ? null : db.Table("Check", "SELECT CheckType, MinPrice, MaxPrice, UOM FROM PriceChecks WHERE cmpName = @p0 AND PRICLIST = @p1 " +
                "AND CURRENCY = @p2 AND ITEMNO = @p3 AND (LOCATION = @p4 OR IFNULL(LOCATION, '') = '') ORDER BY LOCATION DESC", cmpName, Trim(sPriceList), Trim(sCurrency), item["ITEMNO"], Trim(location));
            if (rules == null || rules.Rows.Count == 0 || Convert.ToInt32(rules.Rows[0]["CheckType"]) == 0)
                return "";
            var rule = rules.Rows[0];
            decimal factor = Conv(cmpName, item["ITEMNO"], sPUOM) / Conv(cmpName, item["ITEMNO"], Str(rule["UOM"]));
            decimal min = Dec(rule["MinPrice"]) * factor, max = Dec(rule["MaxPrice"]) * factor, price = (decimal)dbUnitPrice;
            string prefix = Convert.ToInt32(rule["CheckType"]) == 1 ? "Warning: " : "Error: ";
            return price > max ? prefix + "Currently the unit price has to be less than " + max.ToString("0.00##", Inv) + " per " + Trim(sPUOM) + "."
                : price < min ? prefix + "Currently the unit price must be greater than " + min.ToString("0.00##", Inv) + " per " + Trim(sPUOM) + "." : "";
        }
        #endregion

        #region Stock
        // Item lines of the O/E documents in stocking units, with their chain (the order a shipment or invoice belongs to).
        // A kit line stands for its kit's components (kit number of the line, else the kit item's default): component quantity in its unit × kit quantity.
        const string LinesSql = "WITH ln AS (SELECT i.ITEMNO, i.StockUnit, l.LOCATION, d.DocType, d.DocNo, d.CUSTOMER, d.BILNAME, d.DOCDATE, d.EXPDATE, " +
            "COALESCE(NULLIF(d.ORDNUMBER, ''), d.DocNo) AS chain, IFNULL(d.COMPLETED, 0) AS done, IFNULL(d.ONHOLD, 0) AS hold, " +
            "IFNULL(l.QTY, 0) * IFNULL(NULLIF(l.CONVFACTOR, 0), 1) * IFNULL(k.CompQty * IFNULL(NULLIF(u.CONVFACTOR, 0), 1), 1) AS qty, " +
            "IFNULL(l.QTYSHIPPED, 0) * IFNULL(NULLIF(l.CONVFACTOR, 0), 1) * IFNULL(k.CompQty * IFNULL(NULLIF(u.CONVFACTOR, 0), 1), 1) AS shipped " +
            "FROM OELines l JOIN OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo " +
            "LEFT JOIN Items t ON t.cmpName = l.cmpName AND t.IsKit = 1 AND (t.ITEMNO = l.ITEMNO OR t.FMTITEMNO = l.ITEMNO) " +
            "LEFT JOIN Kits k ON k.cmpName = t.cmpName AND k.ITEMNO = t.ITEMNO AND k.KittingNo = IFNULL(NULLIF(l.KITTINGNO, ''), t.DefaultKitNo) " +
            "LEFT JOIN ItemUoms u ON u.cmpName = k.cmpName AND u.ITEMNO = k.Component AND u.UOM = k.CompUom " +
            "JOIN Items i ON i.cmpName = l.cmpName AND (k.Component IS NULL AND (i.ITEMNO = l.ITEMNO OR i.FMTITEMNO = l.ITEMNO) OR i.ITEMNO = k.Component) " +
            "WHERE l.cmpName = @p0 AND IFNULL(l.ITEMTYPE, 1) = 1 AND i.IsStockItem = 1) ";

        // ItemLoc holds the figures before the documents: a chain has moved out the most that its order (shipped),
        // shipments or invoices say, less what its credit notes (voided invoices) took back; open orders add their unshipped quantities to sales orders (committed when not on hold).
        const string StockSql = LinesSql + ", moved AS (SELECT ITEMNO, LOCATION, SUM(m) AS qty FROM (SELECT ITEMNO, LOCATION, " +
            "MAX(SUM(CASE DocType WHEN 'O' THEN shipped ELSE 0 END), SUM(CASE DocType WHEN 'S' THEN qty ELSE 0 END), SUM(CASE DocType WHEN 'I' THEN qty ELSE 0 END)) " +
            "- SUM(CASE DocType WHEN 'C' THEN qty ELSE 0 END) AS m FROM ln GROUP BY ITEMNO, LOCATION, chain) GROUP BY ITEMNO, LOCATION), " +
            "pend AS (SELECT ITEMNO, LOCATION, SUM(MAX(qty - shipped, 0)) AS so, SUM(CASE WHEN hold = 0 THEN MAX(qty - shipped, 0) ELSE 0 END) AS cm " +
            "FROM ln WHERE DocType = 'O' AND done = 0 GROUP BY ITEMNO, LOCATION), " +
            "st AS (SELECT i.ITEMNO, i.FMTITEMNO, i.[DESC] AS ItemDesc, k.LOCATION, IFNULL(s.QtyOnHand, 0) - IFNULL(m.qty, 0) AS onhand, IFNULL(s.QtyOnPO, 0) AS onpo, " +
            "IFNULL(s.QtySalOrdr, 0) + IFNULL(p.so, 0) AS so, IFNULL(s.QtyCommit, 0) + IFNULL(p.cm, 0) AS cm FROM Items i JOIN Locations k ON k.cmpName = i.cmpName " +
            "LEFT JOIN ItemLoc s ON s.cmpName = i.cmpName AND s.ITEMNO = i.ITEMNO AND s.LOCATION = k.LOCATION " +
            "LEFT JOIN moved m ON m.ITEMNO = i.ITEMNO AND m.LOCATION = k.LOCATION LEFT JOIN pend p ON p.ITEMNO = i.ITEMNO AND p.LOCATION = k.LOCATION " +
            "WHERE i.cmpName = @p0) " +
            "SELECT FMTITEMNO, ItemDesc AS [DESC], LOCATION AS Location, CAST(onhand - cm AS REAL) AS QtytAvailableToShip, CAST(onhand AS REAL) AS QtyOnHand, " +
            "CAST(onpo AS REAL) AS QtyOnOrder, CAST(so AS REAL) AS QTYSALORDR, CAST(cm AS REAL) AS QTYCOMMIT FROM st WHERE ";

        /// <summary>Stock per location of the items (numbers or formatted numbers), optionally at one location.</summary>
        DataTable Stock(string name, string cmp, IEnumerable<string> itemNos, string location)
        {
            var args = new List<object> { Trim(cmp) };
            string list = string.Join(", ", (itemNos ?? new string[0]).Select(n => { args.Add(Trim(n)); return "@p" + (args.Count - 1); }));
            args.Add(Trim(location));
            return db.Table(name, StockSql + "(ITEMNO IN (" + (list == "" ? "NULL" : list) + ") OR FMTITEMNO IN (" + (list == "" ? "NULL" : list) + ")) " +
                "AND (@p" + (args.Count - 1) + " = '' OR LOCATION = @p" + (args.Count - 1) + ") ORDER BY FMTITEMNO, LOCATION", args.ToArray());
        }

        public DataTable getStkCntTab(string itemNo, string DBID, string cmpName) { return Stock("StockCount", cmpName, new[] { itemNo }, ""); }

        public DataTable getListStkCntTab(string[] itemNos, string DBID, string cmpName) { return Stock("StockCount", cmpName, itemNos, ""); }

        /// <summary>Stock of the item in the first row of the parameters (ItemNo or ItemNoFmt, optional Location).</summary>
        public DataTable ItemEnquiry(DataTable parameters, string cmpName, string dbID)
        {
            string item = parameters == null ? "" : Cell(parameters, 0, "ItemNo") != "" ? Cell(parameters, 0, "ItemNo") : Cell(parameters, 0, "ItemNoFmt");
            if (item == "")
                throw Fault("ItemNo is required.");
            return Stock("ItemEnquiry", cmpName, new[] { item }, Cell(parameters, 0, "Location"));
        }

        /// <summary>Open orders holding the item (ItemNoFmt, Location of the inputs), their unshipped stock quantity in qtyColumn.</summary>
        DataTable OrdersOf(DataTable inputs, string cmpName, string qtyColumn, bool committedOnly)
        {
            var item = FindItem(cmpName, inputs == null ? "" : Cell(inputs, 0, "ItemNoFmt"));
            var result = db.Table("QtyDetail", LinesSql + "SELECT DocNo AS ORDNUMBER, CUSTOMER, BILNAME AS NAMECUST, LOCATION, CAST(SUM(MAX(qty - shipped, 0)) AS REAL) AS " + qtyColumn +
                ", StockUnit AS STOCKUNIT, IFNULL(NULLIF(EXPDATE, ''), '0') AS EXPDATE, IFNULL(NULLIF(DOCDATE, ''), '0') AS ORDDATE FROM ln " +
                "WHERE DocType = 'O' AND done = 0 AND ITEMNO = @p1 AND (@p2 = '' OR LOCATION = @p2)" + (committedOnly ? " AND hold = 0" : "") +
                " GROUP BY DocNo, LOCATION HAVING SUM(MAX(qty - shipped, 0)) > 0 ORDER BY EXPDATE, DocNo", Trim(cmpName), item == null ? "" : item["ITEMNO"], inputs == null ? "" : Cell(inputs, 0, "Location"));
            result.Columns.Add("SortOrder", typeof(int));
            for (int i = 0; i < result.Rows.Count; i++)
                result.Rows[i]["SortOrder"] = i + 1;
            return result;
        }

        public DataTable GetQtyOnSOdtl(DataTable Inputs, string DBID, string cmpName) { return OrdersOf(Inputs, cmpName, "QTYORDERED", false); }

        public DataTable GetQtyOnCommitdtl(DataTable Inputs, string DBID, string cmpName) { return OrdersOf(Inputs, cmpName, "QTYCOMMIT", true); }

        /// <summary>Open purchase order lines of the item (the quantity on order).</summary>
        public DataTable GetQtyOnPOdtl(DataTable Inputs, string DBID, string cmpName)
        {
            return db.Table("PODetail", "SELECT p.PONUMBER, p.VDCODE, p.VDNAME, p.LOCATION, CAST(p.POORDERED AS REAL) AS POORDERED, i.StockUnit AS STOCKUNIT, " +
                "IFNULL(NULLIF(p.EXPARRIVAL, ''), '0') AS EXPARRIVAL, IFNULL(NULLIF(p.[DATE], ''), '0') AS [DATE] FROM POLines p JOIN Items i ON i.cmpName = p.cmpName AND i.ITEMNO = p.ITEMNO " +
                "WHERE p.cmpName = @p0 AND (i.ITEMNO = @p1 COLLATE NOCASE OR i.FMTITEMNO = @p1 COLLATE NOCASE) AND (@p2 = '' OR p.LOCATION = @p2) ORDER BY p.EXPARRIVAL, p.PONUMBER",
                Trim(cmpName), Inputs == null ? "" : Cell(Inputs, 0, "ItemNoFmt"), Inputs == null ? "" : Cell(Inputs, 0, "Location"));
        }
        #endregion

        #region Lots and serials
        // Lots (@p1 = 'L') or serials ('S') the documents took: per item, location and number, the most any document of a chain took, less what its credit notes took back.
        const string TakenSql = "WITH taken AS (SELECT ITEMNO, LOCATION, Number, SUM(m) AS qty FROM (SELECT i.ITEMNO, l.LOCATION, x.Number, " +
            "MAX(SUM(CASE d.DocType WHEN 'O' THEN IFNULL(x.Qty, 1) ELSE 0 END), SUM(CASE d.DocType WHEN 'S' THEN IFNULL(x.Qty, 1) ELSE 0 END), " +
            "SUM(CASE d.DocType WHEN 'I' THEN IFNULL(x.Qty, 1) ELSE 0 END)) - SUM(CASE d.DocType WHEN 'C' THEN IFNULL(x.Qty, 1) ELSE 0 END) AS m FROM OELotSerials x JOIN OEDocs d ON d.cmpName = x.cmpName AND d.DocNo = x.DocNo " +
            "JOIN OELines l ON l.cmpName = x.cmpName AND l.DocNo = x.DocNo AND l.DetailNo = x.DetailNo " +
            "JOIN Items i ON i.cmpName = l.cmpName AND (i.ITEMNO = l.ITEMNO OR i.FMTITEMNO = l.ITEMNO) WHERE x.cmpName = @p0 AND x.Kind = @p1 " +
            "GROUP BY i.ITEMNO, l.LOCATION, x.Number, COALESCE(NULLIF(d.ORDNUMBER, ''), d.DocNo)) GROUP BY ITEMNO, LOCATION, Number HAVING SUM(m) > 0) ";

        /// <summary>The item's lots (@p2 item, @p3 location) with what is left of them, filtered and sorted by the tail.</summary>
        DataTable Lots(string cmpName, string itemNo, string location, string tail, params object[] more)
        {
            return db.Table("LotInfo", TakenSql + "SELECT t.LotNo, IFNULL(NULLIF(t.ExpireDate, ''), '0') AS ExpireDate, IFNULL(NULLIF(t.StockDate, ''), '0') AS StockDate, " +
                "CAST(t.QtyAvail - IFNULL(k.qty, 0) AS REAL) AS QtyAvail, t.LOCATION FROM Lots t JOIN Items i ON i.cmpName = t.cmpName AND i.ITEMNO = t.ITEMNO " +
                "LEFT JOIN taken k ON k.ITEMNO = t.ITEMNO AND k.LOCATION = t.LOCATION AND k.Number = t.LotNo WHERE t.cmpName = @p0 " +
                "AND (i.ITEMNO = @p2 COLLATE NOCASE OR i.FMTITEMNO = @p2 COLLATE NOCASE) AND (@p3 = '' OR t.LOCATION = @p3) " + tail,
                new object[] { Trim(cmpName), "L", Trim(itemNo), Trim(location) }.Concat(more).ToArray());
        }

        /// <summary>The item's serials (@p2 item) with whether they are in stock and whether a document took them.</summary>
        DataTable Serials(string cmpName, string itemNo, string tail, params object[] more)
        {
            return db.Table("SerialInfo", TakenSql + "SELECT t.SerialNo, IFNULL(NULLIF(t.ExpireDate, ''), '0') AS ExpireDate, IFNULL(NULLIF(t.StockDate, ''), '0') AS StockDate, " +
                "t.LOCATION, CAST(IFNULL(t.Available, 0) AS INTEGER) AS Available, CAST(k.Number IS NOT NULL AS INTEGER) AS Taken FROM Serials t " +
                "JOIN Items i ON i.cmpName = t.cmpName AND i.ITEMNO = t.ITEMNO LEFT JOIN taken k ON k.ITEMNO = t.ITEMNO AND k.Number = t.SerialNo " +
                "WHERE t.cmpName = @p0 AND (i.ITEMNO = @p2 COLLATE NOCASE OR i.FMTITEMNO = @p2 COLLATE NOCASE) " + tail,
                new object[] { Trim(cmpName), "S", Trim(itemNo) }.Concat(more).ToArray());
        }

        static string Today { get { return DateTime.Today.ToString("yyyyMMdd", Inv); } }

        /// <summary>Unexpired lots with stock left at the location, undated first then by expiry (LSORTBY 3, LFIRST 1).</summary>
        public DataTable CheckLotList(string strItemCode, string Location, string cmpName, string dbName)
        {
            var lots = Lots(cmpName, strItemCode, Location, "AND (IFNULL(t.ExpireDate, '') = '' OR t.ExpireDate >= @p4) " +
                "AND t.QtyAvail - IFNULL(k.qty, 0) > 0 ORDER BY IFNULL(t.ExpireDate, '') <> '', t.ExpireDate, t.LotNo", Today);
            lots.Columns.Remove("LOCATION");
            lots.Columns.Add("LSORTBY", typeof(int));
            lots.Columns.Add("LFIRST", typeof(int));
            if (lots.Rows.Count > 0)
            {
                lots.Rows[0]["LSORTBY"] = 3;
                lots.Rows[0]["LFIRST"] = 1;
            }
            return lots;
        }

        public decimal CheckLotStock(string cmpName, string strLotNum, string itemcode, string loc)
        {
            var lots = Lots(cmpName, itemcode, loc, "AND t.LotNo = @p4 COLLATE NOCASE", Trim(strLotNum));
            return lots.Rows.Count == 0 ? 0 : Dec(lots.Rows[0]["QtyAvail"]);
        }

        /// <summary>The lot number when the lot can be issued at the location, else "Error: ...".</summary>
        public string CheckLotForIssues(string lotNo, string itemNo, string location, string cmpName)
        {
            var lots = Lots(cmpName, itemNo, "", "AND t.LotNo = @p4 COLLATE NOCASE ORDER BY t.LOCATION = @p5 DESC", Trim(lotNo), Trim(location));
            if (lots.Rows.Count == 0)
                return "Error: Invalid input. Lot No. " + Trim(lotNo) + " does not exist.";
            var lot = lots.Rows[0];
            if (Str(lot["LOCATION"]) != Trim(location))
                return "Error: Lot No. " + Trim(lotNo) + " exists in location " + Str(lot["LOCATION"]);
            string expiry = Str(lot["ExpireDate"]);
            return expiry != "0" && string.CompareOrdinal(expiry, Today) < 0 ? "Error: Lot is already expired." : Str(lot["LotNo"]);
        }

        /// <summary>Unexpired serials in stock at the location that no document took.</summary>
        public DataTable CheckSerialList(string strItemCode, string Location, string cmpName, string dbName)
        {
            var serials = Serials(cmpName, strItemCode, "AND t.LOCATION = @p3 AND IFNULL(t.Available, 0) = 1 AND k.Number IS NULL " +
                "AND (IFNULL(t.ExpireDate, '') = '' OR t.ExpireDate >= @p4) ORDER BY IFNULL(t.ExpireDate, '') <> '', t.ExpireDate, t.SerialNo", Trim(Location), Today);
            foreach (string column in new[] { "LOCATION", "Available", "Taken" })
                serials.Columns.Remove(column);
            serials.Columns.Add("SSORTBY", typeof(int));
            serials.Columns.Add("SFIRST", typeof(int));
            if (serials.Rows.Count > 0)
            {
                serials.Rows[0]["SSORTBY"] = 3;
                serials.Rows[0]["SFIRST"] = 1;
            }
            return serials;
        }

        /// <summary>The serial number when it can be issued (bAvail) or brought in (!bAvail), else "Error: ...".</summary>
        public string CheckSerialForIssues(string serialNo, string itemNo, bool bAvail, string cmpName, string location)
        {
            var serials = Serials(cmpName, itemNo, "AND t.SerialNo = @p3 COLLATE NOCASE", Trim(serialNo));
            if (serials.Rows.Count == 0)
                return "Error: Invalid input. Serial No. " + Trim(serialNo) + " does not exist.";
            var serial = serials.Rows[0];
            string expiry = Str(serial["ExpireDate"]);
            if (expiry != "0" && string.CompareOrdinal(expiry, Today) < 0)
                return "Error: Serial is already expired";
            bool inStock = Convert.ToInt32(serial["Available"]) == 1;
            if (inStock && Convert.ToInt32(serial["Taken"]) == 1)
                return "Error: Serial is reserved in Order";
            if (!bAvail)
                return inStock ? "Error: Serial No. cannot be brought into inventory again because it already exists." : Str(serial["SerialNo"]);
            return !inStock ? "Error: Serial No. is not available." : Str(serial["LOCATION"]) != Trim(location)
                ? "Error: Serial No. does not exist in location " + Trim(location) : Str(serial["SerialNo"]);
        }

        public string GetSerialFmt(string serialNo, string itemNo, string cmpName, string location)
        {
            var serials = Serials(cmpName, itemNo, "AND t.SerialNo = @p3 COLLATE NOCASE", Trim(serialNo));
            return serials.Rows.Count == 0 ? "Error: Invalid input. Serial No. " + Trim(serialNo) + " does not exist." : Str(serials.Rows[0]["SerialNo"]);
        }
        #endregion

        /// <summary>
        /// The promotion whose QR text (QRDATA, matched as scanned) this is; ResultMessage "001" when its use limit is
        /// reached, "002" when the customer's (currentUser carries the customer number) is.
        /// </summary>
        public DataTable GetPromotion(string promotionQRData, string currentUser, string cmpName, string dbName)
        {
            var found = db.Table("Found", "SELECT p.*, (SELECT COUNT(DISTINCT s.DocNo) FROM PromotionStats s WHERE s.cmpName = p.cmpName AND s.PromoID = p.PMID) AS Used, " +
                "(SELECT COUNT(DISTINCT s.DocNo) FROM PromotionStats s WHERE s.cmpName = p.cmpName AND s.PromoID = p.PMID AND s.IDCUST = @p2) AS UsedByCustomer " +
                "FROM Promotions p WHERE p.cmpName = @p0 AND p.QRDATA = @p1", Trim(cmpName), (promotionQRData ?? "").Trim(), Trim(currentUser));
            var result = NewTable("Promotion", "PMID,PMDESC,PMTYPE,QTNO,ITEMNO,PRICELIST,CURID,VALIDFROM:t,VALIDTO:t,CUSUSELIM:i,PMUSELIM:i,PMIMAGE,PMDETAIL1,PMDETAIL2," +
                "PMDETAIL3,PMDETAIL4,ALLCUSGP:b,CUSGPS,ResultMessage");
            foreach (DataRow p in found.Rows)
            {
                int promotionLimit = (int)Dec(p["PMUSELIM"]), customerLimit = (int)Dec(p["CUSUSELIM"]);
                string message = promotionLimit > 0 && Dec(p["Used"]) >= promotionLimit ? "001"
                    : Trim(currentUser) != "" && customerLimit > 0 && Dec(p["UsedByCustomer"]) >= customerLimit ? "002" : "";
                result.Rows.Add(p["PMID"], p["PMDESC"], p["PMTYPE"], p["QTNO"], p["ITEMNO"], p["PRICELIST"], p["CURID"],
                    DateTime.ParseExact(Str(p["VALIDFROM"]), "yyyyMMdd", Inv), DateTime.ParseExact(Str(p["VALIDTO"]), "yyyyMMdd", Inv), customerLimit, promotionLimit,
                    p["PMIMAGE"], p["PMDETAIL1"], p["PMDETAIL2"], p["PMDETAIL3"], p["PMDETAIL4"], p["ALLCUSGP"] is bool && (bool)p["ALLCUSGP"], p["CUSGPS"], message);
            }
            return result;
        }
    }
}
