// Stand-in for the document side of the SalesAnywhere web service (the back office's order entry and
// receivables): posting quotations, orders, shipments, invoices and A/R invoices, voids, receipts and
// prepayments, document inquiries, aging and dunning, sales totals and history, promotion statistics,
// the reports and receipts it writes (PDF, BMP, printer bytes) and the offline-data requests.
// Everything reads and writes the stand-in's SQLite tables (seed.sql); files go under FilesRoot.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SalesAnywhere.Droid.localhost;

namespace SalesAnywhere.Service1StandIn
{
    public sealed partial class Service
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        #region Records, result shapes and small helpers
        /// <summary>A row by column name (case-insensitive). Keys starting with "_" are not stored.</summary>
        sealed class Rec : Dictionary<string, object>
        {
            public Rec() : base(StringComparer.OrdinalIgnoreCase) { }
            public string S(string key) { object v; return TryGetValue(key, out v) && v != null && v != DBNull.Value ? Convert.ToString(v, Invariant).Trim() : ""; }
            public decimal D(string key) { return Num(S(key)); }
            public int I(string key) { return (int)D(key); }
            public bool B(string key) { return Flag(S(key)); }
            public Rec Copy()
            {
                var copy = new Rec();
                foreach (var pair in this)
                    copy[pair.Key] = pair.Value is List<KeyValuePair<string, decimal>> ? new List<KeyValuePair<string, decimal>>((List<KeyValuePair<string, decimal>>)pair.Value)
                        : pair.Value is List<string> ? new List<string>((List<string>)pair.Value) : pair.Value;
                return copy;
            }
        }

        /// <summary>An O/E document: its OEDocs row and its OELines rows (each with _lots and _serials).</summary>
        sealed class Doc
        {
            public Rec H = new Rec();
            public List<Rec> L = new List<Rec>();
            public string No { get { return H.S("DocNo"); } }
            public string Type { get { return H.S("DocType"); } }
        }

        static decimal Num(string text)
        {
            decimal d;
            return decimal.TryParse(text, NumberStyles.Any, Invariant, out d) || decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out d) ? d : 0;
        }

        static bool Flag(string text)
        {
            return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        static string CellText(DataRow row, string column)
        {
            return row != null && row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? Convert.ToString(row[column], Invariant).Trim() : "";
        }

        static string Money(decimal value) { return value.ToString("0.00", Invariant); }

        static string TodayText { get { return DateTime.Now.ToString("yyyyMMdd"); } }

        static List<KeyValuePair<string, decimal>> Lots(Rec line)
        {
            object v;
            if (!line.TryGetValue("_lots", out v)) line["_lots"] = v = new List<KeyValuePair<string, decimal>>();
            return (List<KeyValuePair<string, decimal>>)v;
        }

        static List<string> Serials(Rec line)
        {
            object v;
            if (!line.TryGetValue("_serials", out v)) line["_serials"] = v = new List<string>();
            return (List<string>)v;
        }

        /// <summary>A named result table from "name[:type]" columns (s text, d decimal, f double, i int, b bool, t date);
        /// new rows start with "", 0 or false in every column.</summary>
        static DataTable Shape(string name, string columns)
        {
            var table = new DataTable(name);
            foreach (string spec in columns.Split(','))
            {
                var part = spec.Trim().Split(':');
                string kind = part.Length > 1 ? part[1] : "s";
                var column = table.Columns.Add(part[0], kind == "d" ? typeof(decimal) : kind == "f" ? typeof(double) : kind == "i" ? typeof(int)
                    : kind == "b" ? typeof(bool) : kind == "t" ? typeof(DateTime) : typeof(string));
                column.DefaultValue = kind == "d" ? (object)0m : kind == "f" ? 0d : kind == "i" ? 0 : kind == "b" ? (object)false : kind == "t" ? (object)DateTime.MinValue : "";
            }
            return table;
        }

        static DataRow AddRow(DataTable table, params object[] values)
        {
            var row = table.NewRow();
            for (int i = 0; i < values.Length; i++)
                if (values[i] != null) row[i] = values[i];
            table.Rows.Add(row);
            return row;
        }

        List<Rec> Recs(string sql, params object[] args)
        {
            var list = new List<Rec>();
            foreach (DataRow row in db.Table("Rows", sql, args).Rows)
            {
                var rec = new Rec();
                foreach (DataColumn column in row.Table.Columns)
                    rec[column.ColumnName] = row[column];
                list.Add(rec);
            }
            return list;
        }

        Rec One(string sql, params object[] args) { return Recs(sql, args).FirstOrDefault(); }

        readonly Dictionary<string, List<string>> tableColumns = new Dictionary<string, List<string>>();

        /// <summary>Inserts the record's keys that are columns of the table (table names are this file's constants).</summary>
        void Insert(string table, Rec rec)
        {
            List<string> known;
            if (!tableColumns.TryGetValue(table, out known))
                tableColumns[table] = known = db.Strings("SELECT name FROM pragma_table_info(@p0)", table);
            var columns = known.Where(rec.ContainsKey).ToList();
            db.Exec("INSERT INTO " + table + " (" + string.Join(", ", columns.Select(c => "\"" + c + "\"")) + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")",
                columns.Select(c => rec[c] is decimal ? (object)(double)(decimal)rec[c] : rec[c]).ToArray());
        }

        string NextNo(string cmp, string kind)
        {
            var counter = One("SELECT Prefix, Next FROM Counters WHERE cmpName = @p0 AND Kind = @p1", cmp, kind);
            if (counter == null)
                throw Fault("Error: company " + cmp + " has no numbering for " + kind + ".");
            db.Exec("UPDATE Counters SET Next = Next + 1 WHERE cmpName = @p0 AND Kind = @p1", cmp, kind);
            return counter.S("Prefix") + counter.I("Next").ToString("D7", Invariant);
        }

        /// <summary>The customer with its currency format and tax rate (0 when its tax status is exempt).</summary>
        Rec Customer(string cmp, string custNo)
        {
            var cust = One("SELECT c.*, IFNULL(y.Decimals, 2) AS Decimals, IFNULL(y.Symbol, '') AS Symbol, IFNULL(y.ThouSep, ',') AS ThouSep, " +
                "IFNULL(y.DecSep, '.') AS DecSep, CASE WHEN c.TAXSTTS1 = 2 THEN 0 ELSE IFNULL(t.Rate, 0) END AS TaxRate " +
                "FROM Customers c LEFT JOIN Currencies y ON y.cmpName = c.cmpName AND y.Code = c.CODECURN " +
                "LEFT JOIN TaxGroups t ON t.cmpName = c.cmpName AND t.Code = c.CODETAXGRP WHERE c.cmpName = @p0 AND c.IDCUST = @p1", cmp, Trim(custNo));
            if (cust == null)
                throw Fault("Error: customer " + Trim(custNo) + " does not exist in " + cmp + ".");
            return cust;
        }

        /// <summary>The item by its number or its formatted number, or null.</summary>
        Rec Item(string cmp, string itemNo)
        {
            return One("SELECT * FROM Items WHERE cmpName = @p0 AND (ITEMNO = @p1 OR FMTITEMNO = @p1)", cmp, Trim(itemNo));
        }

        string CompanyName(string cmp)
        {
            return (string)db.Scalar("SELECT LTDDESC FROM Companies WHERE LTDNAME = @p0", cmp) ?? cmp;
        }
        #endregion

        #region Reading the tables the app sends (PostConfig column names)
        static readonly string[,] HeaderMap =
        {
            { "price_list", "PRICELIST" }, { "shipment_name", "SHPNAME" }, { "shipment_address_1", "SHPADDR1" }, { "shipment_address_2", "SHPADDR2" },
            { "shipment_address_3", "SHPADDR3" }, { "shipment_address_4", "SHPADDR4" }, { "shipment_city", "SHPCITY" }, { "shipment_state", "SHPSTATE" },
            { "shipment_postal", "SHPZIP" }, { "shipment_country", "SHPCOUNTRY" }, { "comment", "COMMENT" }, { "expected_ship_date", "EXPDATE" },
            { "reference", "REFERENCE" }, { "po_no", "PONUMBER" }, { "shipVia", "SHIPVIA" }, { "shipToCode", "SHPLOCN" },
            { "docLocation", "LOCATION" }, { "shipment_contact", "SHPCONTACT" }, { "shipment_phone", "SHPPHONE" }, { "shipment_fax", "SHPFAX" },
            { "shipment_email", "SHPEMAIL" }, { "shipment_contactphone", "SHPPHONEC" }, { "shipment_contactfax", "SHPFAXC" }, { "shipment_contactemail", "SHPEMAILC" }
        };

        /// <summary>"HeaderList" as OEDocs columns (empty when no header was sent).</summary>
        static Rec ReadHeader(DataTable header)
        {
            var h = new Rec();
            var row = header != null && header.Rows.Count > 0 ? header.Rows[0] : null;
            if (row == null) return h;
            h["CUSTOMER"] = CellText(row, "customer_id");
            for (int i = 0; i < HeaderMap.GetLength(0); i++)
                h[HeaderMap[i, 1]] = CellText(row, HeaderMap[i, 0]);
            h["DISAMTOVER"] = Flag(CellText(row, "docDiscAmtOver"));
            h["DISCINCLMISC"] = Flag(CellText(row, "docDiscIncludedMisc"));
            h["DISCPER"] = Num(CellText(row, "docDiscPer"));
            h["DISCAMT"] = Num(CellText(row, "docDiscAmt"));
            if (CellText(row, "IsAddDocSalesPerInfo") == "1")
                for (int i = 1; i <= 5; i++)
                {
                    h["SALESPER" + i] = CellText(row, "salesPersonCode" + i);
                    h["SALESPLT" + i] = Num(CellText(row, "salesPersonPCT" + i));
                }
            return h;
        }

        /// <summary>
        /// "PresalesList"/"ItemInfo" rows as OELines records, in the sent order; _detail is the sent detail_no
        /// (-1 for a new line). Lots and serials join their line by row_idx, else by detail_no.
        /// </summary>
        List<Rec> ReadLines(string cmp, DataTable items, DataTable lots, DataTable serials, bool added = false)
        {
            var lines = new List<Rec>();
            if (items == null) return lines;
            foreach (DataRow row in items.Rows)
            {
                var l = new Rec();
                string itemNo = CellText(row, "item_no");
                int type = string.IsNullOrEmpty(CellText(row, "item_type")) ? 1 : (int)Num(CellText(row, "item_type"));
                var item = type == 1 ? Item(cmp, itemNo) : null;
                if (type == 1 && item == null)
                    throw Fault("Error: item " + itemNo + " does not exist in " + cmp + ".");
                l["ITEMNO"] = item == null ? itemNo : item.S("ITEMNO");
                l["DESC"] = CellText(row, "item_desc") != "" ? CellText(row, "item_desc") : item == null ? "" : item.S("DESC");
                l["LOCATION"] = CellText(row, "location");
                l["UOM"] = CellText(row, "uom");
                l["PUOM"] = CellText(row, "pricing_uom") != "" ? CellText(row, "pricing_uom") : CellText(row, "uom");
                l["QTY"] = Num(CellText(row, "qty"));
                l["UNITPRICE"] = Num(CellText(row, "unit_price"));
                l["DISCPER"] = Num(CellText(row, "discount"));
                l["DISCAMT"] = Num(CellText(row, "discount_amt"));
                decimal amount = Num(CellText(row, "amount"));
                l["AMOUNT"] = amount != 0 ? amount : Math.Round((decimal)l["QTY"] * (decimal)l["UNITPRICE"] - (decimal)l["DISCAMT"], 2);
                decimal conv = Num(CellText(row, "conv_factor"));
                if (conv == 0 && item != null)
                    conv = Num(Convert.ToString(db.Scalar("SELECT CONVFACTOR FROM ItemUoms WHERE cmpName = @p0 AND ITEMNO = @p1 AND UOM = @p2", cmp, item.S("ITEMNO"), l.S("UOM")), Invariant));
                l["CONVFACTOR"] = conv == 0 ? 1 : conv;
                l["PRICELIST"] = CellText(row, "line_price_list");
                l["COMMENT"] = CellText(row, "comment");
                l["ITEMTYPE"] = type;
                l["KITTINGNO"] = CellText(row, "kitting_no");
                l["TaxClass"] = item == null ? 1 : item.I("TaxClass");
                l["ORIUNITPRICE"] = Num(CellText(row, "ori_unit_price"));
                l["PRICEOVER"] = Flag(CellText(row, "price_override"));
                l["LINEEXPDATE"] = CellText(row, "line_exp_ship_date");
                l["LINESHIPVIA"] = CellText(row, "line_ship_via");
                l["QTYCOMMIT"] = Num(CellText(row, "qty_commit"));
                l["LINEDISAMTOVER"] = Flag(CellText(row, "line_dis_amt_over"));
                string detail = CellText(row, "detail_no");
                l["_detail"] = added || detail == "" ? -1 : (int)Num(detail);
                l["_row"] = lines.Count;
                lines.Add(l);
            }
            foreach (var pair in new[] { Tuple.Create(lots, "lot_no"), Tuple.Create(serials, "serial_no") })
                if (pair.Item1 != null)
                    foreach (DataRow row in pair.Item1.Rows)
                    {
                        string index = CellText(row, "row_idx"), detail = CellText(row, "detail_no");
                        var line = index != "" ? lines.FirstOrDefault(x => x.I("_row") == (int)Num(index))
                            : lines.FirstOrDefault(x => x.I("_detail") == (int)Num(detail) && detail != "-1");
                        if (line == null) continue;
                        if (pair.Item2 == "lot_no") Lots(line).Add(new KeyValuePair<string, decimal>(CellText(row, "lot_no"), Num(CellText(row, "qty"))));
                        else Serials(line).Add(CellText(row, "serial_no"));
                    }
            return lines;
        }
        #endregion

        #region Documents: load, save, totals, stock
        Doc Load(string cmp, string no)
        {
            var h = One("SELECT * FROM OEDocs WHERE cmpName = @p0 AND DocNo = @p1", cmp, Trim(no));
            if (h == null) return null;
            var d = new Doc { H = h, L = Recs("SELECT * FROM OELines WHERE cmpName = @p0 AND DocNo = @p1 ORDER BY LineNo", cmp, h.S("DocNo")) };
            var lotSerials = Recs("SELECT * FROM OELotSerials WHERE cmpName = @p0 AND DocNo = @p1", cmp, h.S("DocNo"));
            foreach (var l in d.L)
                foreach (var ls in lotSerials.Where(x => x.I("DetailNo") == l.I("DetailNo")))
                    if (ls.S("Kind") == "L") Lots(l).Add(new KeyValuePair<string, decimal>(ls.S("Number"), ls.D("Qty")));
                    else Serials(l).Add(ls.S("Number"));
            return d;
        }

        void Save(Doc d)
        {
            string cmp = d.H.S("cmpName");
            foreach (string table in new[] { "OEDocs", "OELines", "OELotSerials" })
                db.Exec("DELETE FROM " + table + " WHERE cmpName = @p0 AND DocNo = @p1", cmp, d.No);
            Insert("OEDocs", d.H);
            foreach (var l in d.L)
            {
                l["cmpName"] = cmp;
                l["DocNo"] = d.No;
                Insert("OELines", l);
                foreach (var lot in Lots(l))
                    Insert("OELotSerials", new Rec { { "cmpName", cmp }, { "DocNo", d.No }, { "DetailNo", l.I("DetailNo") }, { "Kind", "L" }, { "Number", lot.Key }, { "Qty", lot.Value } });
                foreach (string serial in Serials(l))
                    Insert("OELotSerials", new Rec { { "cmpName", cmp }, { "DocNo", d.No }, { "DetailNo", l.I("DetailNo") }, { "Kind", "S" }, { "Number", serial }, { "Qty", 1m } });
            }
        }

        /// <summary>A new document for the customer, with the customer's defaults.</summary>
        Doc NewDoc(string cmp, string type, string no, Rec cust, string user)
        {
            var d = new Doc();
            var h = d.H;
            h["cmpName"] = cmp; h["DocNo"] = no; h["DocType"] = type; h["ORDNUMBER"] = type == "Q" ? "" : no;
            h["CUSTOMER"] = cust.S("IDCUST"); h["BILNAME"] = cust.S("NAMECUST"); h["SHPNAME"] = cust.S("NAMECUST");
            h["SHPADDR1"] = cust.S("TEXTSTRE1"); h["SHPADDR2"] = cust.S("TEXTSTRE2"); h["SHPADDR3"] = cust.S("TEXTSTRE3"); h["SHPADDR4"] = cust.S("TEXTSTRE4");
            h["SHPCITY"] = cust.S("NAMECITY"); h["SHPSTATE"] = cust.S("CODESTTE"); h["SHPZIP"] = cust.S("CODEPSTL"); h["SHPCOUNTRY"] = cust.S("CODECTRY");
            h["SHPPHONE"] = cust.S("TEXTPHON1"); h["SHPEMAIL"] = cust.S("EMAIL1"); h["SHPCONTACT"] = cust.S("NAMECTAC");
            h["SHIPVIA"] = cust.S("DEFSHIPVIA"); h["PRICELIST"] = cust.S("PRICLIST"); h["CURRENCY"] = cust.S("CODECURN");
            h["TRANUSER"] = Trim(user); h["DOCDATE"] = TodayText; h["EXPDATE"] = TodayText; h["ONHOLD"] = false; h["COMPLETED"] = false; h["SOURCEDOC"] = "";
            foreach (var sp in Recs("SELECT Seq, Code, Pct FROM CustSalespersons WHERE cmpName = @p0 AND IDCUST = @p1 AND Seq <= 5", cmp, cust.S("IDCUST")))
            {
                h["SALESPER" + sp.I("Seq")] = sp.S("Code");
                h["SALESPLT" + sp.I("Seq")] = sp.D("Pct");
            }
            return d;
        }

        /// <summary>Takes the sent header values over the document (customer and an empty location stay).</summary>
        static void ApplyHeader(Doc d, Rec header)
        {
            foreach (var pair in header)
                if (!pair.Key.Equals("CUSTOMER", StringComparison.OrdinalIgnoreCase) && !(pair.Key.Equals("LOCATION", StringComparison.OrdinalIgnoreCase) && Convert.ToString(pair.Value) == ""))
                    d.H[pair.Key] = pair.Value;
        }

        /// <summary>Doc discount, tax from the customer's rate on taxable lines, and totals; returns the tax rate.</summary>
        static decimal Totals(Doc d, Rec cust)
        {
            int decimals = cust.I("Decimals");
            decimal subTotal = d.L.Sum(l => l.D("AMOUNT"));
            bool inclMisc = d.H.B("DISCINCLMISC");
            Func<Rec, bool> discounted = l => inclMisc || l.I("ITEMTYPE") == 1;
            decimal discBase = d.L.Where(discounted).Sum(l => l.D("AMOUNT"));
            decimal disc = d.H.B("DISAMTOVER") ? d.H.D("DISCAMT") : Math.Round(discBase * d.H.D("DISCPER") / 100, decimals, MidpointRounding.AwayFromZero);
            if (disc > discBase) disc = discBase;
            decimal rate = cust.D("TaxRate");
            decimal taxable = d.L.Where(l => l.I("TaxClass") != 2).Sum(l => l.D("AMOUNT") - (discounted(l) && discBase != 0 ? disc * l.D("AMOUNT") / discBase : 0));
            decimal tax = Math.Round(taxable * rate / 100, decimals, MidpointRounding.AwayFromZero);
            d.H["SUBTOTAL"] = subTotal;
            d.H["DISCAMT"] = disc;
            d.H["DISCPER"] = d.H.B("DISAMTOVER") ? (discBase == 0 ? 0 : Math.Round(disc * 100 / discBase, 4)) : d.H.D("DISCPER");
            d.H["TAX"] = tax;
            d.H["TOTAL"] = subTotal - disc + tax;
            return rate;
        }

        /// <summary>
        /// Refuses a shipment whose stock, lots or serials are not there (negative stock only where the item allows
        /// it). The figures are the stock side's (getStkCntTab, CheckLotStock, CheckSerialList), which count what
        /// the stored documents moved; lots and serials the order line already holds count as there.
        /// </summary>
        void CheckShip(string cmp, IEnumerable<Rec> lines, Doc order)
        {
            var problems = new List<string>();
            foreach (var group in lines.Where(l => l.I("ITEMTYPE") == 1).GroupBy(l => l.S("ITEMNO") + "|" + l.S("LOCATION")))
            {
                var first = group.First();
                var item = Item(cmp, first.S("ITEMNO"));
                if (item == null || !item.B("IsStockItem")) continue;
                string itemNo = item.S("ITEMNO"), fmt = item.S("FMTITEMNO"), loc = first.S("LOCATION");
                decimal need = group.Sum(l => l.D("QTY") * (l.D("CONVFACTOR") == 0 ? 1 : l.D("CONVFACTOR")));
                var stock = getStkCntTab(itemNo, "", cmp).Rows.Cast<DataRow>().FirstOrDefault(r => CellText(r, "Location") == loc);
                decimal onHand = stock == null ? 0 : Num(CellText(stock, "QtyOnHand"));
                if (!item.B("AllowNegative") && need > onHand)
                    problems.Add(fmt + " at " + loc + ": " + onHand.ToString("0.####", Invariant) + " on hand, " + need.ToString("0.####", Invariant) + " needed");
                foreach (var l in group)
                {
                    var held = order == null ? null : order.L.FirstOrDefault(x => x.I("DetailNo") == l.I("DetailNo"));
                    decimal conv = l.D("CONVFACTOR") == 0 ? 1 : l.D("CONVFACTOR");
                    foreach (var lot in Lots(l))
                    {
                        decimal avail = CheckLotStock(cmp, lot.Key, itemNo, loc) + (held == null ? 0 : Lots(held).Where(x => x.Key == lot.Key).Sum(x => x.Value) * conv);
                        if (lot.Value * conv > avail)
                            problems.Add("lot " + lot.Key + " of " + fmt + ": " + avail.ToString("0.####", Invariant) + " available");
                    }
                    var free = CheckSerialList(itemNo, loc, cmp, "").Rows.Cast<DataRow>().Select(r => CellText(r, "SerialNo")).ToList();
                    foreach (string serial in Serials(l).Where(x => !free.Contains(x) && (held == null || !Serials(held).Contains(x))))
                        problems.Add("serial " + serial + " of " + fmt + " is not available");
                }
            }
            if (problems.Count > 0)
                throw Fault("Error: not enough stock: " + string.Join("; ", problems) + ".");
        }

        /// <summary>A shipment, invoice or credit note made from another document, with the given lines.</summary>
        Doc Derive(string cmp, Doc from, string type, string kind, IEnumerable<Rec> lines, string user)
        {
            var d = new Doc { H = from.H.Copy(), L = lines.Select(l => l.Copy()).ToList() };
            d.H["DocNo"] = NextNo(cmp, kind);
            d.H["DocType"] = type;
            d.H["SOURCEDOC"] = from.Type == "O" ? "" : from.No;
            d.H["DOCDATE"] = TodayText;
            d.H["TRANUSER"] = Trim(user);
            d.H["COMPLETED"] = type != "S";
            foreach (var l in d.L) l["QTYSHIPPED"] = l.D("QTY");
            return d;
        }

        /// <summary>The receivable of an O/E invoice; unapplied prepayments on its order and shipment are applied to it.</summary>
        void ReceivableFromInvoice(string cmp, Doc inv, Rec cust)
        {
            decimal prepaid = 0;
            foreach (var p in Recs("SELECT PaymentNo, Amount FROM Payments WHERE cmpName = @p0 AND DocNo IN (@p1, @p2) AND IFNULL(AppliedTo, '') = '' ORDER BY PaymentNo",
                cmp, inv.H.S("ORDNUMBER"), inv.H.S("SOURCEDOC")))
            {
                if (prepaid + p.D("Amount") > inv.H.D("TOTAL")) break;
                prepaid += p.D("Amount");
                db.Exec("UPDATE Payments SET AppliedTo = @p2 WHERE cmpName = @p0 AND PaymentNo = @p1", cmp, p.S("PaymentNo"), inv.No);
            }
            AddReceivable(cmp, inv.No, cust, "IN", inv.H.S("ORDNUMBER"), inv.H.D("SUBTOTAL") - inv.H.D("DISCAMT"), inv.H.D("TAX"), inv.H.D("TOTAL") - prepaid, inv.H.S("TRANUSER"));
            int lineNo = 1;
            foreach (var l in inv.L)
                Insert("ARLines", new Rec { { "cmpName", cmp }, { "IDINVC", inv.No }, { "LineNo", lineNo++ }, { "ITEMNO", l.S("ITEMNO") }, { "DESC", l.S("DESC") },
                    { "UOM", l.S("UOM") }, { "QTY", l.D("QTY") }, { "UNITPRICE", l.D("UNITPRICE") }, { "DISCOUNT", l.D("DISCPER") }, { "AMOUNT", l.D("AMOUNT") } });
        }

        /// <summary>An ARDocs row: due date from the customer's terms (the days in its code, e.g. NET30).</summary>
        Rec AddReceivable(string cmp, string no, Rec cust, string type, string source, decimal net, decimal tax, decimal balance, string user)
        {
            var days = Regex.Match(cust.S("CODETERM"), "[0-9]+");
            var rec = new Rec
            {
                { "cmpName", cmp }, { "IDINVC", no }, { "IDCUST", cust.S("IDCUST") }, { "DocType", type }, { "SourceDoc", source },
                { "BatchNo", Convert.ToInt32(db.Scalar("SELECT IFNULL(MAX(BatchNo), 0) + 1 FROM ARDocs WHERE cmpName = @p0", cmp)) },
                { "DocDate", TodayText }, { "DueDate", DateTime.Now.AddDays(days.Success ? int.Parse(days.Value) : 0).ToString("yyyyMMdd") },
                { "CURRENCY", cust.S("CODECURN") }, { "AMTNOTAX", net }, { "TAX", tax }, { "TOTAL", net + tax }, { "BALANCE", Math.Round(balance, Decimals(cmp, cust.S("CODECURN"))) }, { "TRANUSER", Trim(user) }
            };
            Insert("ARDocs", rec);
            return rec;
        }
        #endregion

        #region Posting O/E documents
        /// <summary>
        /// Posts a new document at stage 3 quotation, 0 order, 1 shipment or 2 invoice. An order is made first for
        /// stages 0-2, then its shipment and invoice. A customer on hold gets an order on hold instead.
        /// </summary>
        DataTable PostNew(string cmp, Rec header, List<Rec> lines, int stage, string user, string sign)
        {
            cmp = Trim(cmp);
            var cust = Customer(cmp, header.S("CUSTOMER"));
            if (lines.Count == 0)
                throw Fault("Error: the document has no lines.");
            if (stage < 0 || stage > 3)
                throw Fault("Error: unknown posting stage " + stage + ".");
            string warn = "";
            if (cust.B("SWHOLD") && (stage == 1 || stage == 2))
            {
                stage = 0;
                warn = "Customer " + cust.S("IDCUST") + " is on hold: the document was saved as an order on hold.";
            }
            var ord = NewDoc(cmp, stage == 3 ? "Q" : "O", NextNo(cmp, stage == 3 ? "QUOTE" : "ORDER"), cust, user);
            ApplyHeader(ord, header);
            ord.H["ONHOLD"] = cust.B("SWHOLD") && stage != 3;
            ord.H["SIGNATURE"] = sign ?? "";
            int n = 1;
            foreach (var l in lines)
            {
                l["LineNo"] = l["DetailNo"] = n++;
                if (l.S("LOCATION") == "") l["LOCATION"] = ord.H.S("LOCATION");
                if (l.S("PRICELIST") == "") l["PRICELIST"] = ord.H.S("PRICELIST");
                l["QTYSHIPPED"] = stage == 1 || stage == 2 ? l.D("QTY") : 0;
            }
            ord.L = lines;
            if (stage == 1 || stage == 2)
                CheckShip(cmp, lines, null);
            ord.H["COMPLETED"] = stage == 1 || stage == 2;
            Totals(ord, cust);
            Save(ord);
            Doc ship = null, inv = null;
            if (stage == 1 || stage == 2)
            {
                ship = Derive(cmp, ord, "S", "SHIP", ord.L, user);
                Totals(ship, cust);
                if (stage == 2)
                {
                    ship.H["COMPLETED"] = true;
                    inv = Derive(cmp, ship, "I", "INVOICE", ship.L, user);
                    Totals(inv, cust);
                    Save(inv);
                    ReceivableFromInvoice(cmp, inv, cust);
                }
                Save(ship);
            }
            var last = inv ?? ship ?? ord;
            var result = Shape("PostResult", "InvNo,orderno,shipno,Tax:d,Total:d,ErrorMsg,onhold:b,DISAMTOVER:b,IDISONMISC:b,INVDISCPER:d,INVDISCAMT:d,INVSUBTOT:d,WarnMessage,detailNo:i,lineNo:i");
            foreach (var l in ord.L)
                AddRow(result, inv == null ? "" : inv.No, ord.No, ship == null ? "" : ship.No, last.H.D("TAX"), last.H.D("TOTAL"), "", ord.H.B("ONHOLD"),
                    last.H.B("DISAMTOVER"), last.H.B("DISCINCLMISC"), last.H.D("DISCPER"), last.H.D("DISCAMT"), last.H.D("SUBTOTAL"), warn, l.I("DetailNo"), l.I("LineNo"));
            return result;
        }

        /// <summary>
        /// Posts on an existing document. flag 0 ships the order, 1 invoices the shipment, 2 ships and invoices,
        /// 3 saves the order (a quotation becomes an order); edit saves the order or quotation as it is.
        /// items are the document's lines as the app holds them (qty = outstanding, or to ship/invoice).
        /// </summary>
        DataTable PostOnDoc(string cmp, string shipNo, string orderNo, int flag, string user, Rec header, List<Rec> items, IEnumerable<int> deleted, string sign, bool edit)
        {
            cmp = Trim(cmp);
            if (!edit && (flag < 0 || flag > 3))
                throw Fault("Error: unknown posting stage " + flag + ".");
            string warn = "";
            Doc ord, ship = null, inv = null;
            var rows = new List<Rec>();
            if (!edit && flag == 1)
            {
                ship = Load(cmp, shipNo);
                if (ship == null || ship.Type != "S")
                    throw Fault("Error: shipment " + Trim(shipNo) + " does not exist.");
                if (Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM OEDocs WHERE cmpName = @p0 AND DocType = 'I' AND SOURCEDOC = @p1", cmp, ship.No)) > 0)
                    throw Fault("Error: shipment " + ship.No + " is already invoiced.");
                ord = Load(cmp, ship.H.S("ORDNUMBER")) ?? ship;
                var cust = Customer(cmp, ship.H.S("CUSTOMER"));
                ApplyHeader(ship, header);
                var invLines = new List<Rec>();
                foreach (var item in items)
                {
                    var l = ship.L.FirstOrDefault(x => x.I("DetailNo") == item.I("_detail"));
                    if (l == null && item.D("QTY") == 0) // an order line this shipment left out: answered as it is
                    {
                        rows.Add(ord.L.FirstOrDefault(x => x.I("DetailNo") == item.I("_detail")) ?? new Rec { { "DetailNo", item.I("_detail") } });
                        continue;
                    }
                    if (l == null) throw Fault("Error: shipment " + ship.No + " has no line " + item.I("_detail") + ".");
                    foreach (string key in new[] { "DESC", "UNITPRICE", "DISCPER", "DISCAMT", "AMOUNT", "COMMENT", "PRICEOVER" })
                        l[key] = item[key];
                    invLines.Add(l);
                    rows.Add(l);
                }
                ship.H["COMPLETED"] = true;
                Totals(ship, cust);
                Save(ship);
                inv = Derive(cmp, ship, "I", "INVOICE", invLines, user);
                inv.H["SIGNATURE"] = sign ?? "";
                Totals(inv, cust);
                Save(inv);
                ReceivableFromInvoice(cmp, inv, cust);
            }
            else
            {
                ord = Load(cmp, orderNo);
                if (ord == null || (ord.Type != "O" && ord.Type != "Q"))
                    throw Fault("Error: order " + Trim(orderNo) + " does not exist.");
                var cust = Customer(cmp, ord.H.S("CUSTOMER"));
                if (!edit && ord.Type == "Q")
                {
                    ord.H["DocType"] = "O";
                    ord.H["ORDNUMBER"] = ord.No;
                    ord.H["DOCDATE"] = TodayText;
                }
                bool isOrder = ord.Type == "O";
                bool hold = isOrder && cust.B("SWHOLD");
                if (hold && !edit && flag != 3)
                    warn = "Customer " + cust.S("IDCUST") + " is on hold: the order was saved but not shipped.";
                ApplyHeader(ord, header);
                ord.H["ONHOLD"] = hold;
                foreach (int detail in deleted)
                {
                    var l = ord.L.FirstOrDefault(x => x.I("DetailNo") == detail);
                    if (l != null && l.D("QTYSHIPPED") != 0)
                        throw Fault("Error: line " + l.I("LineNo") + " of " + ord.No + " is already shipped and cannot be removed.");
                    if (l != null) ord.L.Remove(l);
                }
                bool shipping = !edit && !hold && (flag == 0 || flag == 2);
                var shipLines = new List<Rec>();
                foreach (var item in items)
                {
                    var l = ord.L.FirstOrDefault(x => x.I("DetailNo") == item.I("_detail") && item.I("_detail") > 0);
                    decimal qty = item.D("QTY");
                    if (l == null)
                    {
                        l = item.Copy();
                        l["LineNo"] = ord.L.Count == 0 ? 1 : ord.L.Max(x => x.I("LineNo")) + 1;
                        l["DetailNo"] = ord.L.Count == 0 ? 1 : ord.L.Max(x => x.I("DetailNo")) + 1;
                        if (l.S("LOCATION") == "") l["LOCATION"] = ord.H.S("LOCATION");
                        if (l.S("PRICELIST") == "") l["PRICELIST"] = ord.H.S("PRICELIST");
                        l["QTY"] = qty;
                        l["QTYSHIPPED"] = 0m;
                        ord.L.Add(l);
                    }
                    else
                    {
                        // the sent amount is for the sent (outstanding or shipped) quantity: the line's is for its whole quantity
                        decimal oldQty = l.D("QTY"), oldAmount = l.D("AMOUNT");
                        foreach (var pair in item.Where(p => !p.Key.StartsWith("_") && p.Key != "QTY" && p.Key != "AMOUNT"))
                            l[pair.Key] = pair.Value;
                        if (Lots(item).Count + Serials(item).Count > 0)
                        {
                            l["_lots"] = new List<KeyValuePair<string, decimal>>(Lots(item));
                            l["_serials"] = new List<string>(Serials(item));
                        }
                        if (shipping) { if (l.D("QTYSHIPPED") + qty > l.D("QTY")) l["QTY"] = l.D("QTYSHIPPED") + qty; }
                        else l["QTY"] = l.D("QTYSHIPPED") + qty;
                        l["AMOUNT"] = qty != 0 ? Math.Round(item.D("AMOUNT") * l.D("QTY") / qty, 2) : oldQty == 0 ? 0 : Math.Round(oldAmount * l.D("QTY") / oldQty, 2);
                    }
                    if (shipping && qty > 0)
                    {
                        var s = l.Copy();
                        s["QTY"] = qty;
                        s["AMOUNT"] = item.D("AMOUNT");
                        shipLines.Add(s);
                    }
                    rows.Add(l);
                }
                if (shipping)
                {
                    if (shipLines.Count == 0) throw Fault("Error: nothing to ship on " + ord.No + ".");
                    CheckShip(cmp, shipLines, Load(cmp, ord.No));
                    foreach (var s in shipLines)
                    {
                        var l = ord.L.First(x => x.I("DetailNo") == s.I("DetailNo"));
                        l["QTYSHIPPED"] = l.D("QTYSHIPPED") + s.D("QTY");
                    }
                    ship = Derive(cmp, ord, "S", "SHIP", shipLines, user);
                    ship.H["SIGNATURE"] = sign ?? "";
                    ship.H["COMPLETED"] = flag == 2;
                    Totals(ship, cust);
                    Save(ship);
                    if (flag == 2)
                    {
                        inv = Derive(cmp, ship, "I", "INVOICE", ship.L, user);
                        inv.H["SIGNATURE"] = sign ?? "";
                        Totals(inv, cust);
                        Save(inv);
                        ReceivableFromInvoice(cmp, inv, cust);
                    }
                }
                ord.H["COMPLETED"] = isOrder && ord.L.Count > 0 && ord.L.All(l => l.D("QTYSHIPPED") >= l.D("QTY"));
                Totals(ord, cust);
                Save(ord);
            }
            var doc = inv ?? ship ?? ord;
            var result = Shape("PostResult", "NUMBER,SHIPNO,ORDERNO,ErrorMsg,INVNETNOTX:d,INVNETWTX:d,TaxTotal:d,NETNOTXTotal:d,ETAXTOTTotal:d,NETWTXTotal:d," +
                "onhold:b,DISAMTOVER:b,IDISONMISC:b,INVDISCPER:d,INVDISCAMT:d,INVSUBTOT:d,WarnMessage,DocOrduniq,detailNo:i,lineNo:i");
            foreach (var l in rows)
                AddRow(result, doc.No, ship == null ? "" : ship.No, ord == null ? "" : ord.No, "", doc.H.D("SUBTOTAL") - doc.H.D("DISCAMT"), doc.H.D("TOTAL"), doc.H.D("TAX"),
                    ord.H.D("SUBTOTAL") - ord.H.D("DISCAMT"), ord.H.D("TAX"), ord.H.D("TOTAL"), ord.H.B("ONHOLD"), doc.H.B("DISAMTOVER"), doc.H.B("DISCINCLMISC"),
                    doc.H.D("DISCPER"), doc.H.D("DISCAMT"), doc.H.D("SUBTOTAL"), warn, ord.No, l.I("DetailNo"), l.I("LineNo"));
            return result;
        }

        /// <summary>The lines still to ship on an order, or the lines of a shipment, as the app would send them.</summary>
        List<Rec> OpenLines(string cmp, string shipNo, string orderNo, int flag)
        {
            var d = flag == 1 ? Load(cmp, shipNo) : Load(cmp, orderNo);
            if (d == null) throw Fault("Error: document " + (flag == 1 ? shipNo : orderNo) + " does not exist.");
            var items = new List<Rec>();
            foreach (var l in d.L)
            {
                decimal open = flag == 1 ? l.D("QTY") : l.D("QTY") - l.D("QTYSHIPPED");
                if (open <= 0 && flag != 3) continue;
                var item = l.Copy();
                item["QTY"] = open;
                item["AMOUNT"] = l.D("QTY") == 0 ? 0 : Math.Round(l.D("AMOUNT") * open / l.D("QTY"), 2);
                item["_detail"] = l.I("DetailNo");
                items.Add(item);
            }
            return items;
        }

        static Rec ShipTo(string name, string a1, string a2, string a3, string a4, string city, string state, string postal, string country, string comment)
        {
            return new Rec { { "SHPNAME", name ?? "" }, { "SHPADDR1", a1 ?? "" }, { "SHPADDR2", a2 ?? "" }, { "SHPADDR3", a3 ?? "" }, { "SHPADDR4", a4 ?? "" },
                { "SHPCITY", city ?? "" }, { "SHPSTATE", state ?? "" }, { "SHPZIP", postal ?? "" }, { "SHPCOUNTRY", country ?? "" }, { "COMMENT", comment ?? "" } };
        }

        static IEnumerable<int> DeletedLines(DataTable toBeDeleted)
        {
            return toBeDeleted == null ? new int[0] : toBeDeleted.Rows.Cast<DataRow>().Select(r => (int)Num(CellText(r, "detail_no"))).ToList();
        }

        public DataTable MSPostOEInvoiceWithHeaders(DataTable headerTable, DataTable datItemList, DataTable datLotItem, DataTable datSerialItem, string cmpName, int PostFlag, string strClientUsr, string encodedSign, string dbname)
        {
            return PostNew(cmpName, ReadHeader(headerTable), ReadLines(Trim(cmpName), datItemList, datLotItem, datSerialItem), PostFlag, strClientUsr, encodedSign);
        }

        public double CalcDocTax(DataTable headerTable, DataTable datItemList, string cmpName, string strClientUsr, string dbname)
        {
            var header = ReadHeader(headerTable);
            var d = new Doc { H = header, L = ReadLines(Trim(cmpName), datItemList, null, null) };
            Totals(d, Customer(Trim(cmpName), header.S("CUSTOMER")));
            return (double)d.H.D("TAX");
        }

        public DataTable MSOEInvInqPostShipOrInvPartial(string strShipNo, string strORDNo, string strcmpName, int PostFlag, string strClientID, DataTable headerTable, DataTable datItem, DataTable datLotItem, DataTable datSerialItem, DataTable datToBeDeleted, string dbname)
        {
            return MSOEInvInqPostShipOrInvPartialSign(strShipNo, strORDNo, strcmpName, PostFlag, strClientID, headerTable, datItem, datLotItem, datSerialItem, datToBeDeleted, "", dbname);
        }

        public DataTable MSOEInvInqPostShipOrInvPartialSign(string strShipNo, string strORDNo, string strcmpName, int PostFlag, string strClientID, DataTable headerTable, DataTable datItem, DataTable datLotItem, DataTable datSerialItem, DataTable datToBeDeleted, string encodedPic, string dbname)
        {
            return PostOnDoc(strcmpName, strShipNo, strORDNo, PostFlag, strClientID, ReadHeader(headerTable),
                ReadLines(Trim(strcmpName), datItem, datLotItem, datSerialItem), DeletedLines(datToBeDeleted), encodedPic, false);
        }

        public DataTable MSOEInvInqPostShipOrInv(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, DataTable datLotItem, DataTable datSerialItem)
        {
            return PostOffInqDoc(strShipNo, strORDNo, strCustNo, strcmpName, PostFlag, strClientID, datLotItem, datSerialItem, null);
        }

        public DataTable MSOEInvInqPostShipOrInvSign(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, DataTable datLotItem, DataTable datSerialItem, string encodedPic, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment)
        {
            return PostOffInqDocSign(strShipNo, strORDNo, strCustNo, strcmpName, PostFlag, strClientID, datLotItem, datSerialItem, encodedPic, shiptoname, shiptoaddr1,
                shiptoaddr2, shiptoaddr3, shiptoaddr4, shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, null);
        }

        public DataTable PostOffInqDoc(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, DataTable datLotItem, DataTable datSerialItem, string reference)
        {
            var header = new Rec();
            if (reference != null) header["REFERENCE"] = reference;
            return PostWholeDoc(strShipNo, strORDNo, strcmpName, PostFlag, strClientID, datLotItem, datSerialItem, header, "");
        }

        public DataTable PostOffInqDocSign(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, DataTable datLotItem, DataTable datSerialItem, string encodedPic, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string reference)
        {
            var header = ShipTo(shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4, shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment);
            if (reference != null) header["REFERENCE"] = reference;
            return PostWholeDoc(strShipNo, strORDNo, strcmpName, PostFlag, strClientID, datLotItem, datSerialItem, header, encodedPic);
        }

        /// <summary>Ships or invoices everything still open on the order or shipment (the calls without line tables).</summary>
        DataTable PostWholeDoc(string shipNo, string orderNo, string cmpName, int flag, string user, DataTable lots, DataTable serials, Rec header, string sign)
        {
            string cmp = Trim(cmpName);
            var items = OpenLines(cmp, shipNo, orderNo, flag);
            foreach (var item in items)
                if (flag != 1)
                {
                    Lots(item).Clear();
                    Serials(item).Clear();
                }
            foreach (var pair in new[] { Tuple.Create(lots, "lot_no"), Tuple.Create(serials, "serial_no") })
                if (pair.Item1 != null && flag != 1)
                    foreach (DataRow row in pair.Item1.Rows)
                    {
                        var line = items.FirstOrDefault(x => x.I("_detail") == (int)Num(CellText(row, "detail_no")));
                        if (line == null) continue;
                        if (pair.Item2 == "lot_no") Lots(line).Add(new KeyValuePair<string, decimal>(CellText(row, "lot_no"), Num(CellText(row, "qty"))));
                        else Serials(line).Add(CellText(row, "serial_no"));
                    }
            return PostOnDoc(cmp, shipNo, orderNo, flag, user, header, items, new int[0], sign, false);
        }

        public DataTable PostOffNewDoc(string strCustNo, DataTable datItemList, DataTable datLotItem, DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string referecne)
        {
            return PostOffNewDocSign(strCustNo, datItemList, datLotItem, datSerialItem, strOEPriceList, cmpName, PostFlag, shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3,
                shiptoaddr4, shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, strClientUsr, "", referecne);
        }

        public DataTable PostOffNewDocSign(string strCustNo, DataTable datItemList, DataTable datLotItem, DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string encodedSign, string referecne)
        {
            var header = ShipTo(shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4, shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment);
            header["CUSTOMER"] = strCustNo;
            header["REFERENCE"] = referecne ?? "";
            if (!string.IsNullOrEmpty(strOEPriceList)) header["PRICELIST"] = strOEPriceList;
            return PostNew(cmpName, header, ReadLines(Trim(cmpName), datItemList, datLotItem, datSerialItem), PostFlag, strClientUsr, encodedSign);
        }

        public DataTable EditOrder(string strOrderNo, DataTable datItemInfo, DataTable datToBeDeleted, DataTable datToBeAdded, string cmpName)
        {
            string cmp = Trim(cmpName);
            var items = ReadLines(cmp, datItemInfo, null, null).Concat(ReadLines(cmp, datToBeAdded, null, null, true)).ToList();
            return PostOnDoc(cmp, "", strOrderNo, 3, Auth == null ? "" : Auth.User, new Rec(), items, DeletedLines(datToBeDeleted), "", true);
        }

        public DataTable EditOrderForNewLineHavePosition(string strOrderNo, DataTable headerTable, DataTable datItemInfo, DataTable datToBeDeleted, string cmpName, string user, string dbname)
        {
            return EditOrderForNewLineHavePositionWithLotSerial(strOrderNo, headerTable, datItemInfo, datToBeDeleted, null, null, cmpName, user, dbname);
        }

        public DataTable EditOrderForNewLineHavePositionWithLotSerial(string strOrderNo, DataTable headerTable, DataTable datItemInfo, DataTable datToBeDeleted, DataTable datLotItem, DataTable datSerialItem, string cmpName, string user, string dbname)
        {
            return PostOnDoc(cmpName, "", strOrderNo, 3, user, ReadHeader(headerTable), ReadLines(Trim(cmpName), datItemInfo, datLotItem, datSerialItem),
                DeletedLines(datToBeDeleted), "", true);
        }

        /// <summary>Voids an O/E invoice with a credit note (DocType C, same lines); the receivable is cleared.</summary>
        public string VoidOEInvoice(string invoiceNo, string cmpName)
        {
            string cmp = Trim(cmpName);
            var inv = Load(cmp, invoiceNo);
            if (inv == null || inv.Type != "I")
                throw Fault("Error: invoice " + Trim(invoiceNo) + " does not exist.");
            if (Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM OEDocs WHERE cmpName = @p0 AND DocType = 'C' AND SOURCEDOC = @p1", cmp, inv.No)) > 0)
                throw Fault("Error: invoice " + inv.No + " is already voided.");
            var cust = Customer(cmp, inv.H.S("CUSTOMER"));
            var credit = Derive(cmp, inv, "C", "CREDIT", inv.L, Auth == null ? inv.H.S("TRANUSER") : Auth.User);
            Save(credit);
            CreditReceivable(cmp, inv.No, credit.No, cust);
            return credit.No;
        }

        /// <summary>Voids an A/R invoice with a credit note for its total; what was paid stays as the customer's credit.</summary>
        public string VoidARInvoice(string custNo, DataTable itemTable, string invoiceNo, string cmpName)
        {
            string cmp = Trim(cmpName);
            var ar = One("SELECT * FROM ARDocs WHERE cmpName = @p0 AND IDINVC = @p1 AND DocType = 'IN'", cmp, Trim(invoiceNo));
            if (ar == null || ar.S("IDCUST") != Trim(custNo))
                throw Fault("Error: invoice " + Trim(invoiceNo) + " of customer " + Trim(custNo) + " does not exist.");
            if (ar.S("SourceDoc") != "")
                throw Fault("Error: " + ar.S("IDINVC") + " is an order entry invoice; void it in order entry.");
            string no = NextNo(cmp, "CREDIT");
            CreditReceivable(cmp, ar.S("IDINVC"), no, Customer(cmp, custNo));
            return no;
        }

        void CreditReceivable(string cmp, string invoiceNo, string creditNo, Rec cust)
        {
            var ar = One("SELECT * FROM ARDocs WHERE cmpName = @p0 AND IDINVC = @p1", cmp, invoiceNo);
            if (ar == null) return;
            db.Exec("UPDATE ARDocs SET BALANCE = 0 WHERE cmpName = @p0 AND IDINVC = @p1", cmp, invoiceNo);
            AddReceivable(cmp, creditNo, cust, "CN", invoiceNo, -ar.D("AMTNOTAX"), -ar.D("TAX"), -(ar.D("TOTAL") - ar.D("BALANCE")), Auth == null ? ar.S("TRANUSER") : Auth.User);
        }

        public bool DeleteQuotation(string OrderNum, string cmpName)
        {
            string cmp = Trim(cmpName);
            if (db.Scalar("SELECT DocNo FROM OEDocs WHERE cmpName = @p0 AND DocNo = @p1 AND DocType = 'Q'", cmp, Trim(OrderNum)) == null)
                return false;
            foreach (string table in new[] { "OEDocs", "OELines", "OELotSerials" })
                db.Exec("DELETE FROM " + table + " WHERE cmpName = @p0 AND DocNo = @p1", cmp, Trim(OrderNum));
            return true;
        }
        #endregion

        #region A/R invoice and payments
        public DataTable MSPostInvoice(string strCustNo, DataTable datItemList, string strBarCodeUsr, string cmpName)
        {
            string cmp = Trim(cmpName);
            var cust = Customer(cmp, strCustNo);
            if (datItemList == null || datItemList.Rows.Count == 0)
                throw Fault("Error: the invoice has no lines.");
            var d = new Doc();
            foreach (DataRow row in datItemList.Rows)
            {
                var item = Item(cmp, CellText(row, "item_no"));
                if (item == null) throw Fault("Error: item " + CellText(row, "item_no") + " does not exist in " + cmp + ".");
                d.L.Add(new Rec { { "ITEMNO", item.S("ITEMNO") }, { "DESC", CellText(row, "item_desc") }, { "UOM", CellText(row, "uom") }, { "QTY", Num(CellText(row, "qty")) },
                    { "DISCOUNT", Num(CellText(row, "discount")) }, { "UNITPRICE", Num(CellText(row, "unit_price")) }, { "AMOUNT", Num(CellText(row, "amount")) },
                    { "ITEMTYPE", 1 }, { "TaxClass", item.I("TaxClass") } });
            }
            Totals(d, cust);
            string no = NextNo(cmp, "ARINV");
            var ar = AddReceivable(cmp, no, cust, "IN", "", d.H.D("SUBTOTAL"), d.H.D("TAX"), d.H.D("TOTAL"), strBarCodeUsr);
            int lineNo = 1;
            foreach (var l in d.L)
            {
                l["cmpName"] = cmp; l["IDINVC"] = no; l["LineNo"] = lineNo++;
                Insert("ARLines", l);
            }
            var result = Shape("ARInvoice", "CNTBTCH,CNTITEM,IDINVC,AMTTAXTOT:d,AMTNETTOT:d,AMTDUEHC:d,ERRORMSG");
            AddRow(result, ar.S("BatchNo"), "1", no, d.H.D("TAX"), d.H.D("TOTAL"), d.H.D("TOTAL"), "");
            return result;
        }

        /// <summary>A receipt on an invoice (oearFlag 5 O/E, 4 A/R). Cash may exceed the balance; only the balance is applied.</summary>
        public DataTable MSPostReceipt(string docNo, string custNo, string paymentCode, string checkReceipt, double receiptAmt, string custCurrency, string user, int oearFlag, string cmpName)
        {
            string cmp = Trim(cmpName);
            var ar = One("SELECT * FROM ARDocs WHERE cmpName = @p0 AND IDINVC = @p1 AND DocType = 'IN'", cmp, Trim(docNo));
            if (ar == null || ar.S("IDCUST") != Trim(custNo))
                throw Fault("Error: invoice " + Trim(docNo) + " of customer " + Trim(custNo) + " does not exist.");
            var paym = PaymentCode(cmp, paymentCode);
            decimal amount = (decimal)receiptAmt;
            if (amount <= 0)
                throw Fault("Error: the receipt amount must be more than 0.");
            if (amount > ar.D("BALANCE"))
            {
                if (paym.I("PaymType") != 1)
                    throw Fault("Error: " + Money(amount) + " is more than the balance " + Money(ar.D("BALANCE")) + " of " + ar.S("IDINVC") + ".");
                amount = ar.D("BALANCE");
            }
            string no = NextNo(cmp, "RECEIPT");
            int batch = AddPayment(cmp, no, ar.S("IDINVC"), custNo, paym.S("PaymCode"), checkReceipt, amount, custCurrency, user, oearFlag == 4 ? "AR" : "OE", ar.S("IDINVC"));
            db.Exec("UPDATE ARDocs SET BALANCE = ROUND(BALANCE - @p2, @p3) WHERE cmpName = @p0 AND IDINVC = @p1", cmp, ar.S("IDINVC"), (double)amount, Decimals(cmp, ar.S("CURRENCY")));
            var result = Shape("PostReceipt", "rcpBatchNo:i,rcpDocNo,ErrorMsg,rcpIDRMIT");
            AddRow(result, batch, no, "", string.IsNullOrEmpty(checkReceipt) ? no : checkReceipt);
            return result;
        }

        /// <summary>A prepayment on an order (postFlag 0) or shipment (1); it is applied when the document is invoiced.</summary>
        public string[] NewOEprepayment(string docNo, string receiptNo, string paymentCode, string custCurrency, string custNo, decimal receiptAmt, int postFlag, string user, string cmpName, string DBID)
        {
            string cmp = Trim(cmpName);
            var d = One("SELECT DocNo, DocType, CUSTOMER, TOTAL FROM OEDocs WHERE cmpName = @p0 AND DocNo = @p1", cmp, Trim(docNo));
            if (d == null || d.S("DocType") != (postFlag == 1 ? "S" : "O") || d.S("CUSTOMER") != Trim(custNo))
                throw Fault("Error: " + (postFlag == 1 ? "shipment " : "order ") + Trim(docNo) + " of customer " + Trim(custNo) + " does not exist.");
            if (receiptAmt <= 0)
                throw Fault("Error: the prepayment amount must be more than 0.");
            var paym = PaymentCode(cmp, paymentCode);
            string no = NextNo(cmp, "PREPAY");
            AddPayment(cmp, no, d.S("DocNo"), custNo, paym.S("PaymCode"), receiptNo, receiptAmt, custCurrency, user, "OE", "");
            return new[] { no, string.IsNullOrEmpty(receiptNo) ? no : receiptNo };
        }

        Rec PaymentCode(string cmp, string code)
        {
            var paym = One("SELECT * FROM PaymentCodes WHERE cmpName = @p0 AND PaymCode = @p1", cmp, Trim(code));
            if (paym == null) throw Fault("Error: payment code " + Trim(code) + " does not exist.");
            return paym;
        }

        int AddPayment(string cmp, string no, string docNo, string custNo, string paymCode, string check, decimal amount, string currency, string user, string source, string appliedTo)
        {
            int batch = Convert.ToInt32(db.Scalar("SELECT IFNULL(MAX(BatchNo), 0) + 1 FROM Payments WHERE cmpName = @p0", cmp));
            Insert("Payments", new Rec { { "cmpName", cmp }, { "PaymentNo", no }, { "DocNo", docNo }, { "IDCUST", Trim(custNo) }, { "PaymCode", paymCode },
                { "CheckReceipt", check ?? "" }, { "Amount", amount }, { "CURRENCY", currency ?? "" }, { "PayDate", TodayText }, { "TRANUSER", Trim(user) },
                { "Source", source }, { "BatchNo", batch }, { "AppliedTo", appliedTo } });
            return batch;
        }

        public DataTable GetPaymentGatewayInfo(string cmpName)
        {
            return db.Table("PaymentGateway", "SELECT PAYGATE, DATA01, DATA02 FROM PaymentGateways WHERE cmpName = @p0", Trim(cmpName));
        }

        /// <summary>
        /// A card payment through the company's gateway '0' (Stripe): [amount, currency, "2"], the first two encrypted
        /// with the app's own hidden key. The stand-in has no such key and reads neither: it keeps them as sent with a
        /// new payment intent and answers [intent id, client secret, publishable key]. That key would come encrypted
        /// with the hidden key too; random bytes stand in for it, so the app's decryption gives a meaningless key,
        /// which the Stripe stand-in does not check. Another gateway or request is refused (one value: the message).
        /// </summary>
        public string[] PaymentRequest(string[] parameters, string cmpName)
        {
            string cmp = Trim(cmpName);
            if (Convert.ToString(db.Scalar("SELECT PAYGATE FROM PaymentGateways WHERE cmpName = @p0", cmp)) != "0" || parameters == null || parameters.Length != 3)
                return new[] { "The payment gateway is not available: card payments are refused by this server." };
            string id = "pi_" + Guid.NewGuid().ToString("N");
            string secret = id + "_secret_" + Guid.NewGuid().ToString("N");
            Insert("PaymentIntents", new Rec { { "cmpName", cmp }, { "IntentId", id }, { "ClientSecret", secret }, { "Amount", parameters[0] }, { "Currency", parameters[1] }, { "Created", TodayText } });
            return new[] { id, secret, Guid.NewGuid().ToString("N") };
        }
        #endregion

        #region Inquiries
        static readonly string InquiryColumns =
            "CustNo,CustName,CustAddr1,CustAddr2,CustAddr3,CustAddr4,ContactName,Telephone,Currency,Decimals:f,item_no,item_desc,lbl_Location,uom,pricing_uom," +
            "s_QTY:f,disAmt:f,disPer:f,u_px:f,ext_px:f,customer,INVNETNOTX:f,INVNETWTX:f,Taxtotal:f,PaymentCode,PaymentNo,PaymentAmt:f,PaymentInvoice,PostFlag:i," +
            "convfactor:f,ShipNo,ori_u_px,shipToCode,shiptoname,shiptoaddr1,shiptoaddr2,shiptoaddr3,shiptoaddr4,shiptocontact,shiptocity,shiptostate,shiptocountry," +
            "shiptopostal,cursymbol,CheckIfLot:i,CheckIfSerial:i,thousep,decsep,comment,creditnoteflag:b,lineno,orduniq,trandate,idtaxreg,INVDISCPER:f,INVDISCAMT:f," +
            "INVSUBTOT:f,IDISONMISC:i,DISAMTOVER:i,TRate:f,SalesPer,SalesName,SalesPhone,Location,HLocation,PaymentDate,detailnum:i,lotnum,lotqty:f,Ldetailnum:i," +
            "LstockDate,LexpiryDate,serialnum,Sdetailnum:i,SstockDate,SexpiryDate,override:b,lineType,misccharge,Priceover:b,item_comment,AllowNegative:b,isStockItem:b," +
            "price_list,KittingNo,qtyShpToDt:f,ShipToEmail,PriceDecimals:i,LineComplete:i,PaymentVsDocNo,NETNOTXTotal:f,ETAXTOTTotal:f,NETWTXTotal:f,expectedShipDate," +
            "reference,lineExpectedShipDate,shipVia,poNumber,lineShipVia,qtyCommit:f,onHold:b,PaymentCheckReceipt,PriceIncludedDist:f,taxStatus,dPLbasePrice:f,dPLUOM," +
            "UOMItem,UOMList,UOMConv:f,OriginalQty:f,SALESPER1,SALESPER2,SALESPER3,SALESPER4,SALESPER5,SALES1NAME,SALES2NAME,SALES3NAME,SALES4NAME,SALES5NAME," +
            "SALESPLT1:f,SALESPLT2:f,SALESPLT3:f,SALESPLT4:f,SALESPLT5:f,SHPPHONE,SHPFAX,SHPPHONEC,SHPFAXC,SHPEMAILC";

        /// <summary>
        /// An order (trantp 0, or 3 for a quotation), shipment (1) or invoice (2) of the order, flat as the app's
        /// offline copy builds it: line rows first; payments, lots, serials and the items' units are written into
        /// rows 0, 1, ... beside them (rows are added when a list is longer); padding rows have s_QTY -1.
        /// </summary>
        public DataTable GetCusAndOECommentInvoiceInfoWithTRANTP(string strOEInvNo, int trantp, string ShipOrInvNum, bool isEdit, string cmpName, string dbname)
        {
            string cmp = Trim(cmpName);
            var doc = trantp == 1 || trantp == 2 ? Load(cmp, ShipOrInvNum) : Load(cmp, strOEInvNo);
            if (doc == null || (trantp == 1 && doc.Type != "S") || (trantp == 2 && doc.Type != "I") || ((trantp == 0 || trantp == 3) && doc.Type != "O" && doc.Type != "Q"))
                throw Fault("Error: document " + (trantp == 1 || trantp == 2 ? Trim(ShipOrInvNum) : Trim(strOEInvNo)) + " does not exist.");
            var cust = Customer(cmp, doc.H.S("CUSTOMER"));
            var order = doc.Type == "Q" || doc.Type == "O" ? doc : Load(cmp, doc.H.S("ORDNUMBER")) ?? doc;
            int flag = doc.Type == "Q" ? 3 : doc.Type == "S" ? 1 : doc.Type == "I" ? 2 : 0;
            var docs = Recs("SELECT DocNo FROM OEDocs WHERE cmpName = @p0 AND (DocNo = @p1 OR ORDNUMBER = @p1) AND DocType <> 'C'", cmp, order.No).Select(r => r.S("DocNo")).ToList();
            bool credited = Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM OEDocs WHERE cmpName = @p0 AND DocType = 'C' AND ORDNUMBER = @p1 AND (@p2 = '' OR SOURCEDOC = @p2)",
                cmp, order.No, doc.Type == "I" ? doc.No : "")) > 0;
            string shipNo = doc.Type == "S" ? doc.No : doc.Type == "I" ? doc.H.S("SOURCEDOC")
                : Convert.ToString(db.Scalar("SELECT MAX(DocNo) FROM OEDocs WHERE cmpName = @p0 AND ORDNUMBER = @p1 AND DocType = 'S'", cmp, order.No)) ?? "";
            var names = Recs("SELECT Code, Name FROM Salespersons WHERE cmpName = @p0", cmp).ToDictionary(r => r.S("Code"), r => r.S("Name"));
            var t = Shape("OEshipmentInfo", InquiryColumns);
            var h = doc.H;
            Action<DataRow> header = r =>
            {
                r["CustNo"] = r["customer"] = cust.S("IDCUST"); r["CustName"] = cust.S("NAMECUST");
                for (int i = 1; i <= 4; i++) r["CustAddr" + i] = cust.S("TEXTSTRE" + i);
                r["ContactName"] = cust.S("NAMECTAC"); r["Telephone"] = cust.S("TEXTPHON1"); r["Currency"] = cust.S("CODECURN"); r["Decimals"] = cust.I("Decimals");
                r["INVNETNOTX"] = h.D("SUBTOTAL") - h.D("DISCAMT"); r["INVNETWTX"] = h.D("TOTAL"); r["Taxtotal"] = h.D("TAX"); r["PostFlag"] = flag;
                r["PaymentInvoice"] = doc.No; r["ShipNo"] = shipNo; r["shipToCode"] = h.S("SHPLOCN"); r["shiptoname"] = h.S("SHPNAME");
                for (int i = 1; i <= 4; i++) r["shiptoaddr" + i] = h.S("SHPADDR" + i);
                r["shiptocontact"] = h.S("SHPCONTACT"); r["shiptocity"] = h.S("SHPCITY"); r["shiptostate"] = h.S("SHPSTATE"); r["shiptocountry"] = h.S("SHPCOUNTRY");
                r["shiptopostal"] = h.S("SHPZIP"); r["cursymbol"] = cust.S("Symbol"); r["thousep"] = cust.S("ThouSep"); r["decsep"] = cust.S("DecSep");
                r["comment"] = h.S("COMMENT"); r["creditnoteflag"] = credited; r["orduniq"] = doc.No; r["trandate"] = h.S("DOCDATE");
                r["idtaxreg"] = Convert.ToString(db.Scalar("SELECT TaxNumber FROM Companies WHERE LTDNAME = @p0", cmp)) ?? "";
                r["INVDISCPER"] = h.D("DISCPER"); r["INVDISCAMT"] = h.D("DISCAMT"); r["INVSUBTOT"] = h.D("SUBTOTAL"); r["IDISONMISC"] = h.B("DISCINCLMISC") ? 1 : 0;
                r["DISAMTOVER"] = h.B("DISAMTOVER") ? 1 : 0; r["TRate"] = cust.D("TaxRate"); r["HLocation"] = h.S("LOCATION"); r["ShipToEmail"] = h.S("SHPEMAIL");
                r["PriceDecimals"] = cust.I("Decimals"); r["expectedShipDate"] = h.S("EXPDATE"); r["reference"] = h.S("REFERENCE"); r["shipVia"] = h.S("SHIPVIA");
                r["poNumber"] = h.S("PONUMBER"); r["onHold"] = h.B("ONHOLD"); r["SalesPer"] = h.S("SALESPER1");
                r["SalesName"] = names.ContainsKey(h.S("SALESPER1")) ? names[h.S("SALESPER1")] : "";
                for (int i = 1; i <= 5; i++)
                {
                    r["SALESPER" + i] = h.S("SALESPER" + i);
                    r["SALES" + i + "NAME"] = names.ContainsKey(h.S("SALESPER" + i)) ? names[h.S("SALESPER" + i)] : "";
                    r["SALESPLT" + i] = h.D("SALESPLT" + i);
                }
                r["SHPPHONE"] = h.S("SHPPHONE"); r["SHPFAX"] = h.S("SHPFAX"); r["SHPPHONEC"] = h.S("SHPPHONEC"); r["SHPFAXC"] = h.S("SHPFAXC"); r["SHPEMAILC"] = h.S("SHPEMAILC");
            };
            Func<int, DataRow> rowAt = i =>
            {
                while (t.Rows.Count <= i)
                {
                    var pad = t.NewRow();
                    header(pad);
                    pad["s_QTY"] = -1; pad["convfactor"] = 1; pad["PostFlag"] = 0;
                    t.Rows.Add(pad);
                }
                return t.Rows[i];
            };
            var orderLines = order.L.ToDictionary(l => l.I("DetailNo"));
            var itemNos = new List<string>();
            foreach (var l in doc.L)
            {
                bool complete = doc == order && l.D("QTY") > 0 && l.D("QTYSHIPPED") >= l.D("QTY");
                if (complete && !isEdit) continue;
                var item = l.I("ITEMTYPE") == 1 ? Item(cmp, l.S("ITEMNO")) : null;
                decimal qty = doc == order && doc.Type == "O" ? l.D("QTY") - l.D("QTYSHIPPED") : l.D("QTY");
                Rec ordLine;
                var r = t.NewRow();
                header(r);
                r["item_no"] = item == null ? l.S("ITEMNO") : item.S("FMTITEMNO"); r["item_desc"] = l.S("DESC"); r["lbl_Location"] = r["Location"] = l.S("LOCATION");
                r["uom"] = l.S("UOM"); r["pricing_uom"] = l.S("PUOM"); r["s_QTY"] = qty; r["disAmt"] = l.D("DISCAMT"); r["disPer"] = l.D("DISCPER");
                r["u_px"] = l.D("UNITPRICE"); r["ext_px"] = l.D("QTY") == 0 ? 0 : Math.Round(l.D("AMOUNT") * qty / l.D("QTY"), 2); r["convfactor"] = l.D("CONVFACTOR");
                r["ori_u_px"] = l.D("ORIUNITPRICE").ToString(Invariant); r["CheckIfLot"] = item != null && item.B("IsLot") ? 1 : 0;
                r["CheckIfSerial"] = item != null && item.B("IsSerial") ? 1 : 0; r["lineno"] = l.I("LineNo").ToString(Invariant); r["detailnum"] = l.I("DetailNo");
                r["override"] = r["Priceover"] = l.B("PRICEOVER"); r["lineType"] = l.I("ITEMTYPE").ToString(Invariant); r["misccharge"] = l.I("ITEMTYPE") == 2 ? l.S("ITEMNO") : "";
                r["item_comment"] = l.S("COMMENT"); r["AllowNegative"] = item != null && item.B("AllowNegative"); r["isStockItem"] = item != null && item.B("IsStockItem");
                r["price_list"] = l.S("PRICELIST"); r["KittingNo"] = l.S("KITTINGNO"); r["qtyShpToDt"] = orderLines.TryGetValue(l.I("DetailNo"), out ordLine) ? ordLine.D("QTYSHIPPED") : 0;
                r["LineComplete"] = complete ? 1 : 0; r["lineExpectedShipDate"] = l.S("LINEEXPDATE"); r["lineShipVia"] = l.S("LINESHIPVIA"); r["qtyCommit"] = l.D("QTYCOMMIT");
                r["OriginalQty"] = ordLine != null ? ordLine.D("QTY") : l.D("QTY"); r["taxStatus"] = l.I("TaxClass").ToString(Invariant);
                var basePrice = One("SELECT UNITPRICE FROM ItemPrices WHERE cmpName = @p0 AND PRICLIST = @p1 AND CURRENCY = @p2 AND ITEMNO = @p3 AND UOM = @p4",
                    cmp, l.S("PRICELIST"), cust.S("CODECURN"), l.S("ITEMNO"), l.S("PUOM"));
                r["dPLbasePrice"] = basePrice == null ? 0 : basePrice.D("UNITPRICE"); r["dPLUOM"] = l.S("PUOM");
                r["PriceIncludedDist"] = basePrice == null || basePrice.D("UNITPRICE") == 0 ? 0 : (basePrice.D("UNITPRICE") - l.D("UNITPRICE")) / basePrice.D("UNITPRICE") * 100;
                t.Rows.Add(r);
                if (item != null && !itemNos.Contains(item.S("ITEMNO"))) itemNos.Add(item.S("ITEMNO"));
            }
            int n = 0;
            foreach (string docNo in docs)
                foreach (var p in Recs("SELECT * FROM Payments WHERE cmpName = @p0 AND DocNo = @p1 ORDER BY PaymentNo", cmp, docNo))
                {
                    var r = rowAt(n++);
                    r["PaymentCode"] = p.S("PaymCode"); r["PaymentNo"] = p.S("PaymentNo"); r["PaymentAmt"] = p.D("Amount"); r["PaymentDate"] = p.S("PayDate");
                    r["PaymentVsDocNo"] = docNo; r["PaymentCheckReceipt"] = p.S("CheckReceipt");
                }
            var top = rowAt(0);
            top["NETNOTXTotal"] = order.H.D("SUBTOTAL") - order.H.D("DISCAMT"); top["ETAXTOTTotal"] = order.H.D("TAX"); top["NETWTXTotal"] = order.H.D("TOTAL");
            int lotRow = 0, serialRow = 0, uomRow = 0;
            foreach (var l in doc.L)
            {
                var stock = Item(cmp, l.S("ITEMNO"));
                foreach (var lot in Lots(l))
                {
                    var info = stock == null ? null : One("SELECT * FROM Lots WHERE cmpName = @p0 AND ITEMNO = @p1 AND LotNo = @p2", cmp, stock.S("ITEMNO"), lot.Key);
                    var r = rowAt(lotRow++);
                    r["lotnum"] = lot.Key; r["lotqty"] = lot.Value; r["Ldetailnum"] = l.I("DetailNo");
                    r["LstockDate"] = info == null ? "" : info.S("StockDate"); r["LexpiryDate"] = info == null ? "" : info.S("ExpireDate");
                }
                foreach (string serial in Serials(l))
                {
                    var info = stock == null ? null : One("SELECT * FROM Serials WHERE cmpName = @p0 AND ITEMNO = @p1 AND SerialNo = @p2", cmp, stock.S("ITEMNO"), serial);
                    var r = rowAt(serialRow++);
                    r["serialnum"] = serial; r["Sdetailnum"] = l.I("DetailNo");
                    r["SstockDate"] = info == null ? "" : info.S("StockDate"); r["SexpiryDate"] = info == null ? "" : info.S("ExpireDate");
                }
            }
            foreach (string itemNo in itemNos)
                foreach (var u in Recs("SELECT i.FMTITEMNO, u.UOM, u.CONVFACTOR FROM ItemUoms u JOIN Items i ON i.cmpName = u.cmpName AND i.ITEMNO = u.ITEMNO " +
                    "WHERE u.cmpName = @p0 AND u.ITEMNO = @p1 ORDER BY u.CONVFACTOR", cmp, itemNo))
                {
                    var r = rowAt(uomRow++);
                    r["UOMItem"] = u.S("FMTITEMNO"); r["UOMList"] = u.S("UOM"); r["UOMConv"] = u.D("CONVFACTOR");
                }
            t.Rows[0]["PostFlag"] = flag;
            return t;
        }

        /// <summary>Open shipments (trantp 1) or unpaid invoices (2) of an order: docNo, tax, total.</summary>
        public DataTable SearchOrderRelatedDoc(string strOEOrderNo, int trantp, string cmpName, string strUser)
        {
            string sql = trantp == 1
                ? "SELECT DocNo AS docNo, CAST(TAX AS TEXT) AS tax, CAST(TOTAL AS TEXT) AS total FROM OEDocs s WHERE cmpName = @p0 AND ORDNUMBER = @p1 AND DocType = 'S' " +
                  "AND NOT EXISTS (SELECT 1 FROM OEDocs i WHERE i.cmpName = s.cmpName AND i.DocType = 'I' AND i.SOURCEDOC = s.DocNo) ORDER BY DocNo"
                : "SELECT d.DocNo AS docNo, CAST(d.TAX AS TEXT) AS tax, CAST(d.TOTAL AS TEXT) AS total FROM OEDocs d JOIN ARDocs a ON a.cmpName = d.cmpName AND a.IDINVC = d.DocNo " +
                  "WHERE d.cmpName = @p0 AND d.ORDNUMBER = @p1 AND d.DocType = 'I' AND a.BALANCE > 0 ORDER BY d.DocNo";
            return db.Table("RelatedDocs", sql, Trim(cmpName), Trim(strOEOrderNo));
        }

        /// <summary>An A/R invoice for the A/R inquiry: header on every row, lines and payments by row, at least two rows.</summary>
        public DataTable GetCusInfoAndInvInfo(string invoiceNo, string cmpName)
        {
            string cmp = Trim(cmpName);
            var ar = One("SELECT * FROM ARDocs WHERE cmpName = @p0 AND IDINVC = @p1", cmp, Trim(invoiceNo));
            if (ar == null) throw Fault("Error: invoice " + Trim(invoiceNo) + " does not exist.");
            var cust = Customer(cmp, ar.S("IDCUST"));
            var t = Shape("InvoiceInfo", "CustNo,CustName,CustAddr1,CustAddr2,CustAddr3,ContactName,Telephone,Currency,Decimals,TaxTotal:d,Totalb4tax:d,TotalAfterTax:d," +
                "cursymbol,decsep,thousep,creditnoteflag:b,item_no,item_desc,uom,s_QTY:d,u_px:d,ext_px:d,Discount,PaymentNo,PaymentCode,PaymentAmt:d");
            bool credited = Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM ARDocs WHERE cmpName = @p0 AND DocType = 'CN' AND SourceDoc = @p1", cmp, ar.S("IDINVC"))) > 0;
            var lines = Recs("SELECT l.*, IFNULL(i.FMTITEMNO, l.ITEMNO) AS FMT FROM ARLines l LEFT JOIN Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO " +
                "WHERE l.cmpName = @p0 AND l.IDINVC = @p1 ORDER BY l.LineNo", cmp, ar.S("IDINVC"));
            var payments = Recs("SELECT * FROM Payments WHERE cmpName = @p0 AND DocNo = @p1 ORDER BY PaymentNo", cmp, ar.S("IDINVC"));
            for (int i = 0; i < Math.Max(2, Math.Max(lines.Count, payments.Count)); i++)
            {
                var r = AddRow(t, cust.S("IDCUST"), cust.S("NAMECUST"), cust.S("TEXTSTRE1"), cust.S("TEXTSTRE2"), cust.S("TEXTSTRE3"), cust.S("NAMECTAC"), cust.S("TEXTPHON1"),
                    ar.S("CURRENCY"), cust.S("Decimals"), ar.D("TAX"), ar.D("AMTNOTAX"), ar.D("TOTAL"), cust.S("Symbol"), cust.S("DecSep"), cust.S("ThouSep"), credited);
                if (i < lines.Count)
                {
                    var l = lines[i];
                    r["item_no"] = l.S("FMT"); r["item_desc"] = l.S("DESC"); r["uom"] = l.S("UOM"); r["s_QTY"] = l.D("QTY"); r["u_px"] = l.D("UNITPRICE");
                    r["ext_px"] = l.D("AMOUNT"); r["Discount"] = l.D("DISCOUNT").ToString("0.####", Invariant) + "%";
                }
                if (i < payments.Count)
                {
                    r["PaymentNo"] = payments[i].S("PaymentNo"); r["PaymentCode"] = payments[i].S("PaymCode"); r["PaymentAmt"] = payments[i].D("Amount");
                }
            }
            return t;
        }

        /// <summary>
        /// The customer's A/R documents (invoices 1, credit notes 3, prepayments 10, receipts 11) after a first row
        /// that only carries the customer's salespersons; Inputs: custID, includedFullyPaid ("1" keeps paid ones).
        /// </summary>
        public DataTable GetCustARDocs(DataTable Inputs, string DBID, string cmpName)
        {
            string cmp = Trim(cmpName);
            var input = Inputs != null && Inputs.Rows.Count > 0 ? Inputs.Rows[0] : null;
            var cust = Customer(cmp, CellText(input, "custID"));
            bool all = CellText(input, "includedFullyPaid") == "1";
            var t = Shape("CustARDocs", "CODESLSP1,CODESLSP2,CODESLSP3,CODESLSP4,CODESLSP5,NAMESLSP1,NAMESLSP2,NAMESLSP3,NAMESLSP4,NAMESLSP5," +
                "PCTSASPLT1,PCTSASPLT2,PCTSASPLT3,PCTSASPLT4,PCTSASPLT5,TRXTYPETXT:i,IDINVC,CNTTOTPAYM:i,DATEINVC,DATEDUE,SWPAID:i,DESCINVC,AMTINVCTC:d,APPLIEDAMT:d," +
                "AMTDUETC:d,AMTDISCTC:d,AMTTAXTC:d,SWRTG:i,RTGOAMTTC:d,RTGAMTTC:d,SWJOB:i,DATEASOF,FISCYR,FISCPER,CODETERM,DATEDISC,RTGTERMS,RTGDATEDUE,RTGAPPLYTO," +
                "IDCUSTPO,IDORDERNBR,IDSHIPNBR,IDRMIT,CNTBTCH,CNTITEM,DECIMALS:i");
            var first = t.NewRow();
            foreach (var sp in Recs("SELECT c.Seq, c.Code, c.Pct, IFNULL(s.Name, '') AS Name FROM CustSalespersons c LEFT JOIN Salespersons s ON s.cmpName = c.cmpName " +
                "AND s.Code = c.Code WHERE c.cmpName = @p0 AND c.IDCUST = @p1 AND c.Seq <= 5", cmp, cust.S("IDCUST")))
            {
                first["CODESLSP" + sp.I("Seq")] = sp.S("Code"); first["NAMESLSP" + sp.I("Seq")] = sp.S("Name"); first["PCTSASPLT" + sp.I("Seq")] = sp.D("Pct").ToString(Invariant);
            }
            first["TRXTYPETXT"] = DBNull.Value;
            t.Rows.Add(first);
            foreach (var a in Recs("SELECT a.*, IFNULL(o.PONUMBER, '') AS PO, IFNULL(o.SOURCEDOC, '') AS SHIP, " +
                "(SELECT COUNT(*) FROM Payments p WHERE p.cmpName = a.cmpName AND (p.DocNo = a.IDINVC OR p.AppliedTo = a.IDINVC)) AS PAYS " +
                "FROM ARDocs a LEFT JOIN OEDocs o ON o.cmpName = a.cmpName AND o.DocNo = a.IDINVC WHERE a.cmpName = @p0 AND a.IDCUST = @p1 AND (@p2 = 1 OR a.BALANCE <> 0) " +
                "ORDER BY a.DocDate, a.IDINVC", cmp, cust.S("IDCUST"), all ? 1 : 0))
            {
                decimal total = a.D("TOTAL");
                AddRow(t, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, a.S("DocType") == "CN" ? 3 : 1, a.S("IDINVC"),
                    a.I("PAYS"), a.S("DocDate"), a.S("DueDate"), a.D("BALANCE") == 0 ? 1 : 0, a.S("DocType") == "CN" ? "Credit note " + a.S("SourceDoc") : "Invoice",
                    total, -(total - a.D("BALANCE")), a.D("BALANCE"), 0m, a.D("TAX"), 0, 0m, 0m, 0, a.S("DocDate"), a.S("DocDate").Substring(0, 4),
                    a.S("DocDate").Substring(4, 2), cust.S("CODETERM"), "0", "", "0", "", a.S("PO"), a.S("SourceDoc"), a.S("SHIP"), "", a.S("BatchNo"), "1", cust.I("Decimals"));
            }
            foreach (var p in Recs("SELECT * FROM Payments WHERE cmpName = @p0 AND IDCUST = @p1 AND (@p2 = 1 OR IFNULL(AppliedTo, '') = '') ORDER BY PayDate, PaymentNo",
                cmp, cust.S("IDCUST"), all ? 1 : 0))
            {
                bool applied = p.S("AppliedTo") != "" || Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM ARDocs WHERE cmpName = @p0 AND IDINVC = @p1", cmp, p.S("DocNo"))) > 0;
                if (applied && !all) continue;
                AddRow(t, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, p.S("AppliedTo") == "" && !applied ? 10 : 11,
                    p.S("PaymentNo"), 1, p.S("PayDate"), p.S("PayDate"), applied ? 1 : 0, p.S("PaymCode") + " on " + p.S("DocNo"), -p.D("Amount"),
                    applied ? p.D("Amount") : 0m, applied ? 0m : -p.D("Amount"), 0m, 0m, 0, 0m, 0m, 0, p.S("PayDate"), p.S("PayDate").Substring(0, 4),
                    p.S("PayDate").Substring(4, 2), cust.S("CODETERM"), "0", "", "0", "", "", p.S("DocNo"), "", p.S("CheckReceipt"), p.S("BatchNo"), "1", cust.I("Decimals"));
            }
            return t;
        }

        public int[] GetARAgingDates(string cmpName)
        {
            string days = Convert.ToString(db.Scalar("SELECT AgingDays FROM Companies WHERE LTDNAME = @p0", Trim(cmpName))) ?? "";
            return days.Split(',').Where(x => x.Trim() != "").Select(x => int.Parse(x.Trim(), Invariant)).ToArray();
        }

        /// <summary>The customer's overdue invoices, each in the aging band of its days overdue (Amount2 to Amount5, AgeSeq 1 to 4).</summary>
        public DataTable GetCustomerWithOutstanding(string custID, string cmpName)
        {
            string cmp = Trim(cmpName);
            var limits = GetARAgingDates(cmp);
            var t = Shape("Outstanding", "InvNo,Customer,DueDate,Amount:d,AgeSeq,Currency,Amount2:d,Amount3:d,Amount4:d,Amount5:d");
            foreach (var a in Recs("SELECT * FROM ARDocs WHERE cmpName = @p0 AND IDCUST = @p1 AND DocType = 'IN' AND BALANCE > 0 AND DueDate < @p2 ORDER BY DueDate",
                cmp, Trim(custID), TodayText))
            {
                int days = (int)(DateTime.Today - DateTime.ParseExact(a.S("DueDate"), "yyyyMMdd", Invariant)).TotalDays;
                int band = limits.Length < 3 ? 0 : days <= limits[0] ? 0 : days <= limits[1] ? 1 : days <= limits[2] ? 2 : 3;
                var r = AddRow(t, a.S("IDINVC"), a.S("IDCUST"), a.S("DueDate"), a.D("BALANCE"), (band + 1).ToString(Invariant), a.S("CURRENCY"));
                r["Amount" + (band + 2)] = a.D("BALANCE");
            }
            return t;
        }

        /// <summary>Sales of the user's O/E invoices in the date range, then one row per payment code received.</summary>
        public DataTable CheckOEFuncInvTotWithDateRange(string cmpName, string path, string dateFrom, string dateTo, string user)
        {
            return SalesTotals(cmpName, dateFrom, dateTo, user, true);
        }

        public DataTable CheckARFuncInvTotWithDateRange(string cmpName, string path, string dateFrom, string dateTo, string user)
        {
            return SalesTotals(cmpName, dateFrom, dateTo, user, false);
        }

        DataTable SalesTotals(string cmpName, string dateFrom, string dateTo, string user, bool oe)
        {
            string cmp = Trim(cmpName);
            string ccy = Convert.ToString(db.Scalar("SELECT HomeCurrency FROM Companies WHERE LTDNAME = @p0", cmp)) ?? "";
            var t = Shape("SalesTotal", "DayTotalSales:d,FuncCurn,PaymentType,TotalSalesOfPaymentType:d");
            object sales = oe
                ? db.Scalar("SELECT IFNULL(SUM(TOTAL), 0) FROM OEDocs WHERE cmpName = @p0 AND DocType = 'I' AND DOCDATE BETWEEN @p1 AND @p2 AND TRANUSER = @p3", cmp, dateFrom, dateTo, Trim(user))
                : db.Scalar("SELECT IFNULL(SUM(TOTAL), 0) FROM ARDocs WHERE cmpName = @p0 AND DocType = 'IN' AND SourceDoc = '' AND DocDate BETWEEN @p1 AND @p2 AND TRANUSER = @p3",
                    cmp, dateFrom, dateTo, Trim(user));
            AddRow(t, Num(Convert.ToString(sales, Invariant)), ccy, "", 0m);
            foreach (var p in Recs("SELECT PaymCode, SUM(Amount) AS Total FROM Payments WHERE cmpName = @p0 AND Source = @p1 AND PayDate BETWEEN @p2 AND @p3 AND TRANUSER = @p4 " +
                "GROUP BY PaymCode ORDER BY PaymCode", cmp, oe ? "OE" : "AR", dateFrom, dateTo, Trim(user)))
                AddRow(t, 0m, ccy, p.S("PaymCode"), p.D("Total"));
            return t;
        }
        #endregion

        #region Sales history and promotion statistics
        static string Param(DataTable parameters, string name)
        {
            return parameters != null && parameters.Rows.Count > 0 ? CellText(parameters.Rows[0], name) : "";
        }

        const string HistorySql =
            "SELECT d.CUSTOMER AS CustomerId, c.NAMECUST AS CustomerName, d.DOCDATE AS Date, d.DocNo AS DocNo, d.SALESPER1 AS SalesPerson, IFNULL(i.FMTITEMNO, l.ITEMNO) AS ItemNo, " +
            "l.[DESC] AS ItemDesc, l.LOCATION AS Location, l.QTY AS QtyInvoiced, IFNULL((SELECT SUM(r.QTY) FROM OEDocs x JOIN OELines r ON r.cmpName = x.cmpName AND r.DocNo = x.DocNo " +
            "WHERE x.cmpName = d.cmpName AND x.DocType = 'C' AND x.SOURCEDOC = d.DocNo AND r.DetailNo = l.DetailNo), 0) AS QtyReturned, l.UOM AS Uom, d.CURRENCY AS CusCur, " +
            "l.AMOUNT AS Amount, IFNULL(y.Decimals, 2) AS CurrencyDecimal, d.ORDNUMBER AS OrderNo, IFNULL(i.IsLot, 0) AS isLot, IFNULL(i.IsSerial, 0) AS isSerial " +
            "FROM OEDocs d JOIN OELines l ON l.cmpName = d.cmpName AND l.DocNo = d.DocNo JOIN Customers c ON c.cmpName = d.cmpName AND c.IDCUST = d.CUSTOMER " +
            "LEFT JOIN Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO LEFT JOIN Currencies y ON y.cmpName = d.cmpName AND y.Code = d.CURRENCY " +
            "WHERE d.cmpName = @p0 AND d.DocType = 'I' AND d.CUSTOMER LIKE @p1 AND c.NAMECUST LIKE @p2 AND (l.ITEMNO LIKE @p3 OR i.FMTITEMNO LIKE @p3) " +
            "AND l.[DESC] LIKE @p4 AND (@p5 = '' OR d.DOCDATE >= @p5) AND (@p6 = '' OR d.DOCDATE <= @p6)";

        object[] HistoryArgs(DataTable parameters, string cmpName)
        {
            return new object[] { Trim(cmpName), "%" + Param(parameters, "CustomerId") + "%", "%" + Param(parameters, "CustomerName") + "%",
                "%" + Param(parameters, "ItemNo") + "%", "%" + Param(parameters, "ItemDesc") + "%", Param(parameters, "InvDateFrom"), Param(parameters, "InvDateTo") };
        }

        /// <summary>Invoiced lines matching the filters, ordered and paged (Page counts from 0).</summary>
        public DataTable SearchSalesHistory(DataTable parameters, string cmpName)
        {
            var orders = new Dictionary<string, string> { { "CustomerId", "CustomerId" }, { "ItemNo", "ItemNo" }, { "PrimarySalesperson", "SalesPerson" },
                { "InvoiceDate", "Date" }, { "CustomerName", "CustomerName" } };
            string order;
            if (!orders.TryGetValue(Param(parameters, "OrderBy"), out order)) order = "Date";
            string direction = Flag(Param(parameters, "OrderByDesc")) ? " DESC" : "";
            int size = Math.Max(1, (int)Num(Param(parameters, "PageSize"))), page = Math.Max(0, (int)Num(Param(parameters, "Page")));
            var args = HistoryArgs(parameters, cmpName).Concat(new object[] { size, page * size }).ToArray();
            var table = db.Table("SalesHistory", HistorySql + " ORDER BY " + order + direction + ", DocNo" + direction + ", l.LineNo LIMIT @p7 OFFSET @p8", args);
            var result = Shape("SalesHistory", "CustomerId,CustomerName,Date,DocNo,SalesPerson,ItemNo,ItemDesc,Location,QtyInvoiced:d,QtyReturned:d,Uom,CusCur,Amount:d," +
                "CurrencyDecimal:i,OrderNo,isLot:b,isSerial:b");
            foreach (DataRow row in table.Rows)
                result.Rows.Add(result.Columns.Cast<DataColumn>().Select(c => c.DataType == typeof(bool) ? (object)Flag(CellText(row, c.ColumnName))
                    : c.DataType == typeof(string) ? (object)CellText(row, c.ColumnName) : Convert.ChangeType(Num(CellText(row, c.ColumnName)), c.DataType, Invariant)).ToArray());
            return result;
        }

        /// <summary>Suggestions for a history filter (FieldName CustomerID, CustomerName, ItemNo or ItemDesc): Field1 number, Field2 name.</summary>
        public DataTable GetSalesHistoryDropDown(DataTable parameters, string cmpName)
        {
            string field = Param(parameters, "FieldName");
            int size = Math.Max(1, (int)Num(Param(parameters, "PageSize"))), page = Math.Max(0, (int)Num(Param(parameters, "Page")));
            bool items = field.StartsWith("Item", StringComparison.OrdinalIgnoreCase);
            bool byName = field.EndsWith("Name", StringComparison.OrdinalIgnoreCase) || field.EndsWith("Desc", StringComparison.OrdinalIgnoreCase);
            string sql = items
                ? "SELECT FMTITEMNO AS Field1, [DESC] AS Field2 FROM Items WHERE cmpName = @p0 AND " + (byName ? "[DESC]" : "FMTITEMNO") + " LIKE @p1 ORDER BY Field" + (byName ? "2" : "1")
                : "SELECT IDCUST AS Field1, NAMECUST AS Field2 FROM Customers WHERE cmpName = @p0 AND " + (byName ? "NAMECUST" : "IDCUST") + " LIKE @p1 ORDER BY Field" + (byName ? "2" : "1");
            return db.Table("DropDown", sql + " LIMIT @p2 OFFSET @p3", Trim(cmpName), "%" + Param(parameters, "Keyword") + "%", size, page * size);
        }

        /// <summary>The lots and serials of an invoice line: Item, Type (0 lot, 1 serial), Number, Qty, Uom.</summary>
        public DataTable GetInvoiceSerialLot(DataTable parameters, string cmpName)
        {
            return db.Table("InvoiceSerialLot",
                "SELECT IFNULL(i.FMTITEMNO, l.ITEMNO) AS Item, CASE s.Kind WHEN 'L' THEN '0' ELSE '1' END AS Type, s.Number, CAST(s.Qty AS TEXT) AS Qty, l.UOM AS Uom " +
                "FROM OELotSerials s JOIN OELines l ON l.cmpName = s.cmpName AND l.DocNo = s.DocNo AND l.DetailNo = s.DetailNo " +
                "LEFT JOIN Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO WHERE s.cmpName = @p0 AND s.DocNo = @p1 " +
                "AND (l.ITEMNO = @p2 OR i.FMTITEMNO = @p2) AND (@p3 = '' OR l.LOCATION = @p3) ORDER BY l.LineNo, s.Kind, s.Number",
                Trim(cmpName), Param(parameters, "InvoiceNo"), Param(parameters, "ItemNo"), Param(parameters, "Location"));
        }

        public string PrintSalesHistory(DataTable parameters, string cmpName)
        {
            string cmp = Trim(cmpName);
            var text = new List<string> { CompanyName(cmp), "SALES HISTORY  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm", Invariant),
                "Customer " + Param(parameters, "CustomerId") + " " + Param(parameters, "CustomerName") + "  Item " + Param(parameters, "ItemNo") + " " + Param(parameters, "ItemDesc"),
                "Invoice dates " + Param(parameters, "InvDateFrom") + " - " + Param(parameters, "InvDateTo"), new string('-', 90) };
            foreach (DataRow r in db.Table("SalesHistory", HistorySql + " ORDER BY Date, DocNo, l.LineNo", HistoryArgs(parameters, cmp)).Rows)
                text.Add(string.Format(Invariant, "{0,-8} {1,-10} {2,-10} {3,-10} {4,-20} {5,8} {6,-4} {7,12} {8}", CellText(r, "Date"), CellText(r, "DocNo"), CellText(r, "CustomerId"),
                    CellText(r, "ItemNo"), CellText(r, "ItemDesc"), Num(CellText(r, "QtyInvoiced")).ToString("0.####", Invariant), CellText(r, "Uom"), Money(Num(CellText(r, "Amount"))), CellText(r, "CusCur")));
            return WriteFile(cmp, "output", "SALESHISTORY_" + DateTime.Now.ToString("yyyyMMddHHmmss", Invariant) + ".PDF", text);
        }

        public bool InsertPromotionStatistics(PromotionStats[] promotionStats, string customerNo, string orderNo, string cmpName)
        {
            foreach (var stat in promotionStats ?? new PromotionStats[0])
                Insert("PromotionStats", new Rec { { "cmpName", Trim(cmpName) }, { "PromoID", stat.PromoID }, { "IDCUST", Trim(customerNo) },
                    { "DocNo", Trim(orderNo) }, { "Amount", stat.Amount }, { "StatDate", TodayText } });
            return true;
        }
        #endregion

        #region Reports, receipts and letters (files under output/ and receipt/)
        /// <summary>The text of an O/E document or A/R invoice, as its report and receipt show it.</summary>
        List<string> DocumentText(string cmp, string docNo, string custNo)
        {
            var text = new List<string> { CompanyName(cmp) };
            var d = Load(cmp, docNo);
            var ar = One("SELECT * FROM ARDocs WHERE cmpName = @p0 AND IDINVC = @p1", cmp, Trim(docNo));
            if (d == null && ar == null)
                throw Fault("Error: document " + Trim(docNo) + " does not exist.");
            var cust = Customer(cmp, d != null ? d.H.S("CUSTOMER") : ar.S("IDCUST"));
            if (!string.IsNullOrEmpty(custNo) && Trim(custNo) != cust.S("IDCUST"))
                throw Fault("Error: document " + Trim(docNo) + " is not customer " + Trim(custNo) + "'s.");
            var h = d != null ? d.H : new Rec { { "DocType", "A" }, { "DOCDATE", ar.S("DocDate") }, { "SUBTOTAL", ar.D("AMTNOTAX") }, { "TAX", ar.D("TAX") }, { "TOTAL", ar.D("TOTAL") } };
            string title = new Dictionary<string, string> { { "Q", "QUOTATION" }, { "O", "ORDER" }, { "S", "SHIPMENT" }, { "I", "INVOICE" }, { "C", "CREDIT NOTE" }, { "A", "INVOICE" } }[h.S("DocType")];
            text.Add(title + " " + Trim(docNo) + "   Date " + h.S("DOCDATE"));
            if (d != null && d.H.S("ORDNUMBER") != "" && d.H.S("ORDNUMBER") != d.No) text.Add("Order " + d.H.S("ORDNUMBER") + (d.H.S("SOURCEDOC") != "" ? "   From " + d.H.S("SOURCEDOC") : ""));
            text.Add("Customer " + cust.S("IDCUST") + " " + cust.S("NAMECUST"));
            if (d != null)
            {
                text.Add("Ship to " + string.Join(", ", new[] { "SHPNAME", "SHPADDR1", "SHPADDR2", "SHPCITY", "SHPSTATE", "SHPZIP", "SHPCOUNTRY" }.Select(h.S).Where(x => x != "")));
                if (h.S("REFERENCE") + h.S("PONUMBER") != "") text.Add("Reference " + h.S("REFERENCE") + "   PO " + h.S("PONUMBER"));
            }
            text.Add(new string('-', 42));
            var lines = d != null ? d.L : Recs("SELECT * FROM ARLines WHERE cmpName = @p0 AND IDINVC = @p1 ORDER BY LineNo", cmp, ar.S("IDINVC"));
            foreach (var l in lines)
            {
                var item = Item(cmp, l.S("ITEMNO"));
                text.Add((item == null ? l.S("ITEMNO") : item.S("FMTITEMNO")) + " " + l.S("DESC"));
                text.Add(string.Format(Invariant, "{0,-28}{1,14}", "  " + l.D("QTY").ToString("0.####", Invariant) + " " + l.S("UOM") + " x " + Money(l.D("UNITPRICE")), Money(l.D("AMOUNT"))));
                foreach (var lot in Lots(l)) text.Add("    lot " + lot.Key + " qty " + lot.Value.ToString("0.####", Invariant));
                foreach (string serial in Serials(l)) text.Add("    serial " + serial);
                if (l.S("COMMENT") != "") text.Add("  " + l.S("COMMENT"));
            }
            text.Add(new string('-', 42));
            text.Add(string.Format(Invariant, "{0,-22}{1,20}", "Subtotal", Money(h.D("SUBTOTAL"))));
            if (h.D("DISCAMT") != 0) text.Add(string.Format(Invariant, "{0,-22}{1,20}", "Discount", "-" + Money(h.D("DISCAMT"))));
            text.Add(string.Format(Invariant, "{0,-22}{1,20}", "Tax", Money(h.D("TAX"))));
            text.Add(string.Format(Invariant, "{0,-22}{1,20}", "Total " + cust.S("CODECURN"), Money(h.D("TOTAL"))));
            foreach (var p in Recs("SELECT * FROM Payments WHERE cmpName = @p0 AND (DocNo = @p1 OR AppliedTo = @p1) ORDER BY PaymentNo", cmp, Trim(docNo)))
                text.Add(string.Format(Invariant, "{0,-22}{1,20}", "Paid " + p.S("PaymCode") + " " + p.S("PaymentNo"), Money(p.D("Amount"))));
            if (ar != null) text.Add(string.Format(Invariant, "{0,-22}{1,20}", "Balance due", Money(ar.D("BALANCE"))));
            if (d != null && h.S("COMMENT") != "") text.Add(h.S("COMMENT"));
            return text;
        }

        /// <summary>Writes a report into {folder}/{cmp}/ (a PDF, or a BMP image for .BMP) and returns its file name.</summary>
        string WriteFile(string cmp, string folder, string name, IList<string> text)
        {
            string dir = Path.Combine(FilesRoot, folder, cmp);
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            if (name.EndsWith(".BMP", StringComparison.OrdinalIgnoreCase)) WriteBmp(path, text);
            else WritePdf(path, text);
            return name;
        }

        /// <summary>A plain PDF 1.4 file: Courier 9 pt, 64 lines a page, text in WinAnsi (Latin-1) bytes.</summary>
        static void WritePdf(string path, IList<string> text)
        {
            var latin = Encoding.GetEncoding(28591);
            var pages = Enumerable.Range(0, Math.Max(1, (text.Count + 63) / 64)).Select(p => text.Skip(p * 64).Take(64).ToList()).ToList();
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>"
            };
            for (int i = 0; i < pages.Count; i++)
            {
                string content = "BT /F1 9 Tf 12 TL 36 806 Td\n" + string.Concat(pages[i].Select(line =>
                    "(" + new string((line ?? "").Select(c => c > 255 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*\n")) + "ET";
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + latin.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream");
            }
            var pdf = new MemoryStream();
            Action<string> write = s => { var b = latin.GetBytes(s); pdf.Write(b, 0, b.Length); };
            write("%PDF-1.4\n");
            var offsets = new List<long>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Position);
                write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = pdf.Position;
            write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10", Invariant) + " 00000 n \n")));
            write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            File.WriteAllBytes(path, pdf.ToArray());
        }

        /// <summary>A 24-bit BMP of the text, 384 pixels wide (a 58 mm receipt printer line), black on white.</summary>
        static void WriteBmp(string path, IList<string> text)
        {
            text = text.SelectMany(line => Enumerable.Range(0, Math.Max(1, (line.Length + 49) / 50)).Select(i => line.Substring(i * 50, Math.Min(50, line.Length - i * 50)))).ToList();
            using (var font = new Font(FontFamily.GenericMonospace, 12f, GraphicsUnit.Pixel))
            using (var bmp = new Bitmap(384, 16 * text.Count + 24, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    for (int i = 0; i < text.Count; i++)
                        g.DrawString(text[i], font, Brushes.Black, 4, 12 + 16 * i);
                }
                bmp.Save(path, ImageFormat.Bmp);
            }
        }

        /// <summary>Receipt bytes for a serial receipt printer: ESC @, the text lines, paper feed and a cut.</summary>
        static byte[] PrinterBytes(IList<string> text)
        {
            return Encoding.GetEncoding(28591).GetBytes("\x1b@" + string.Join("\n", text.Select(l => new string(l.Select(c => c > 255 ? '?' : c).ToArray()))) + "\n\n\n\n\x1dV\x01");
        }

        public string MSPrintOEReport(string docNo, int postFlag, string custNo, string cmpName)
        {
            return WriteFile(Trim(cmpName), "output", Trim(docNo) + ".PDF", DocumentText(Trim(cmpName), docNo, custNo));
        }

        /// <summary>The pick slip: the order's lines still to ship, with location and lots; {docNo}_PICKSLIP.pdf.</summary>
        public string MSPrintOEPickSlip(string docNo, int postFlag, string custNo, string cmpName)
        {
            string cmp = Trim(cmpName);
            var d = Load(cmp, docNo);
            if (d == null) throw Fault("Error: document " + Trim(docNo) + " does not exist.");
            var text = new List<string> { CompanyName(cmp), "PICKING SLIP " + d.No + "   Date " + TodayText, "Customer " + d.H.S("CUSTOMER") + " " + d.H.S("BILNAME"),
                "Ship via " + d.H.S("SHIPVIA") + "   Ship to " + d.H.S("SHPNAME") + ", " + d.H.S("SHPADDR1") + ", " + d.H.S("SHPCITY"), new string('-', 60) };
            foreach (var l in d.L.Where(l => l.I("ITEMTYPE") == 1))
            {
                decimal open = d.Type == "O" ? l.D("QTY") - l.D("QTYSHIPPED") : l.D("QTY");
                if (open <= 0) continue;
                var item = Item(cmp, l.S("ITEMNO"));
                text.Add(string.Format(Invariant, "{0,-6} {1,-10} {2,-24} {3,10} {4}", l.S("LOCATION"), item == null ? l.S("ITEMNO") : item.S("FMTITEMNO"), l.S("DESC"),
                    open.ToString("0.####", Invariant), l.S("UOM")));
                foreach (var lot in Lots(l)) text.Add("         lot " + lot.Key + " qty " + lot.Value.ToString("0.####", Invariant));
                foreach (string serial in Serials(l)) text.Add("         serial " + serial);
            }
            return WriteFile(cmp, "output", d.No + "_PICKSLIP.pdf", text);
        }

        public byte[] MSPrintCrystalReceipt(string sDocNum, int iPostFlag, string cmpName)
        {
            return PrinterBytes(DocumentText(Trim(cmpName), sDocNum, null));
        }

        public string MSPrintCrystalReceiptAsPdf(string sDocNum, int iPostFlag, string cmpName)
        {
            return WriteFile(Trim(cmpName), "receipt", Trim(sDocNum) + "_RECEIPT.PDF", DocumentText(Trim(cmpName), sDocNum, null));
        }

        public byte[] POSMSPrintCrystalReceipt(DataTable PrintTable, string cmpName)
        {
            return PrinterBytes(DocumentText(Trim(cmpName), Param(PrintTable, "strDocNum"), null));
        }

        /// <summary>The receipt as the image the app sends to a network printer: receipt/{cmp}/PrintReceipt.BMP.</summary>
        public string POSPrintGetFile(DataTable PrintTable, string cmpName)
        {
            return WriteFile(Trim(cmpName), "receipt", "PrintReceipt.BMP", DocumentText(Trim(cmpName), Param(PrintTable, "strDocNum"), null));
        }

        /// <summary>The user's receipts and prepayments in the date range, by payment code.</summary>
        public string PrintPaymentSummary(string user, string fromDate, string toDate, string cmpName)
        {
            string cmp = Trim(cmpName);
            var text = new List<string> { CompanyName(cmp), "PAYMENT SUMMARY " + Trim(user) + "  " + fromDate + " - " + toDate, new string('-', 70) };
            decimal total = 0;
            foreach (var p in Recs("SELECT * FROM Payments WHERE cmpName = @p0 AND TRANUSER = @p1 AND PayDate BETWEEN @p2 AND @p3 ORDER BY PaymCode, PayDate, PaymentNo",
                cmp, Trim(user), fromDate, toDate))
            {
                text.Add(string.Format(Invariant, "{0,-8} {1,-8} {2,-11} {3,-11} {4,-8} {5,-12} {6,12} {7}", p.S("PayDate"), p.S("PaymCode"), p.S("PaymentNo"), p.S("DocNo"),
                    p.S("IDCUST"), p.S("CheckReceipt"), Money(p.D("Amount")), p.S("CURRENCY")));
                total += p.D("Amount");
            }
            text.Add(new string('-', 70));
            text.Add(string.Format(Invariant, "{0,-62}{1,12}", "Total", Money(total)));
            return WriteFile(cmp, "output", "PAYMENT_" + Trim(user) + "_" + fromDate + "_" + toDate + ".PDF", text);
        }

        /// <summary>A dunning letter for the chosen invoices (comma separated) with the new due date and comment.</summary>
        public string PrintDunningLetterWithComment(int ageSeq, string invNOs, string newDueDate, string custNo, string cmpName, string comment)
        {
            string cmp = Trim(cmpName);
            var cust = Customer(cmp, custNo);
            var text = new List<string> { CompanyName(cmp), DateTime.Now.ToString("yyyy-MM-dd", Invariant), "", cust.S("NAMECUST"), cust.S("TEXTSTRE1"),
                (cust.S("NAMECITY") + " " + cust.S("CODESTTE") + " " + cust.S("CODEPSTL")).Trim(), "", "REMINDER " + ageSeq + ": OVERDUE INVOICES", "" };
            decimal total = 0;
            foreach (string inv in (invNOs ?? "").Split(',').Select(x => x.Trim()).Where(x => x != ""))
            {
                var ar = One("SELECT * FROM ARDocs WHERE cmpName = @p0 AND IDINVC = @p1 AND IDCUST = @p2", cmp, inv, cust.S("IDCUST"));
                if (ar == null) throw Fault("Error: invoice " + inv + " of customer " + cust.S("IDCUST") + " does not exist.");
                text.Add(string.Format(Invariant, "{0,-12} due {1}  total {2,12}  balance {3,12} {4}", inv, ar.S("DueDate"), Money(ar.D("TOTAL")), Money(ar.D("BALANCE")), ar.S("CURRENCY")));
                total += ar.D("BALANCE");
            }
            text.Add("");
            text.Add("Amount overdue: " + Money(total) + " " + cust.S("CODECURN"));
            text.Add("Please pay by " + newDueDate + ".");
            if (!string.IsNullOrEmpty(comment)) { text.Add(""); text.Add(comment); }
            return WriteFile(cmp, "output", "DUNNING_" + cust.S("IDCUST") + "_" + DateTime.Now.ToString("yyyyMMddHHmmss", Invariant) + ".PDF", text);
        }
        #endregion

        #region Offline data requests (bundles under output/{cmp}/{dbName}.zip, where the app fetches them)
        // The app's offline tables (the columns sqlite-net maps from Model/OfflineClass and those Localfunction's SQL reads),
        // each filled from the service's tables (src) of the company @cmp.
        static readonly string[] BundleTables = {
            "OfflineCustomer (customerId TEXT PRIMARY KEY, customerName TEXT, custType TEXT, averageDaysPay TEXT, cityName TEXT, acctSet TEXT, address1 TEXT, address2 TEXT, address3 TEXT, address4 TEXT, state TEXT, postal TEXT, country TEXT, contactName TEXT, telephone TEXT, fax TEXT, currency TEXT, decimals TEXT, priceList TEXT, defaultList TEXT, thousandSeparator TEXT, decimalSeparator TEXT, currencySymbol TEXT, terms TEXT, Territory TEXT, companyEmail TEXT, contactEmail TEXT, hasSetCreditLimit INTEGER, amtOfCreditLimit REAL, shipmentName TEXT, shipmentAddress1 TEXT, shipmentAddress2 TEXT, shipmentAddress3 TEXT, shipmentAddress4 TEXT, shipmentCity TEXT, shipmentState TEXT, shipmentPostal TEXT, shipmentCountry TEXT, description TEXT, IDTAXREGI1 TEXT, AMTBALDUET REAL, AMTBALDUEH REAL, AMTTOTCUST REAL, taxGroup TEXT, defShipVia TEXT, TaxClassCode1 INTEGER, TaxClassCode2 INTEGER, TaxClassCode3 INTEGER, TaxClassCode4 INTEGER, TaxClassCode5 INTEGER, SWHOLD INTEGER, IDNATACCT TEXT, AMTBALCUST REAL, AMTARPEND REAL, AMTOEPEND REAL, AMTXXPEND REAL, AMTTOTACCT REAL, CTACPHONE TEXT, CTACFAX TEXT, CODESLSP1 TEXT, CODESLSP2 TEXT, CODESLSP3 TEXT, CODESLSP4 TEXT, CODESLSP5 TEXT, SALESNAME1 TEXT, SALESNAME2 TEXT, SALESNAME3 TEXT, SALESNAME4 TEXT, SALESNAME5 TEXT, PCTSASPLT1 REAL, PCTSASPLT2 REAL, PCTSASPLT3 REAL, PCTSASPLT4 REAL, PCTSASPLT5 REAL, defaultPaymentCode TEXT)",
            "INSERT INTO OfflineCustomer (customerId, customerName, custType, averageDaysPay, cityName, acctSet, address1, address2, address3, address4, state, postal, country, contactName, telephone, fax, currency, decimals, priceList, defaultList, thousandSeparator, decimalSeparator, currencySymbol, terms, Territory, companyEmail, contactEmail, hasSetCreditLimit, amtOfCreditLimit, taxGroup, defShipVia, TaxClassCode1, SWHOLD, IDNATACCT, CTACPHONE, CTACFAX, CODESLSP1, SALESNAME1, PCTSASPLT1, defaultPaymentCode, AMTBALDUET, AMTBALDUEH) " +
            "SELECT c.IDCUST, c.NAMECUST, c.CUSTTYPE, c.AVGDAYSPAY, c.NAMECITY, c.IDACCTSET, c.TEXTSTRE1, c.TEXTSTRE2, c.TEXTSTRE3, c.TEXTSTRE4, c.CODESTTE, c.CODEPSTL, c.CODECTRY, c.NAMECTAC, c.TEXTPHON1, c.TEXTPHON2, c.CODECURN, y.Decimals, c.PRICLIST, c.PRICLIST, y.ThouSep, y.DecSep, y.Symbol, c.CODETERM, c.CODETERR, c.EMAIL1, c.EMAIL2, c.SWCHKLIMIT, c.AMTCRLIMT, c.CODETAXGRP, c.DEFSHIPVIA, c.TAXSTTS1, c.SWHOLD, c.IDNATACCT, c.CTACPHONE, c.CTACFAX, s.Code, p.Name, s.Pct, c.PAYMCODE, " +
            "(SELECT IFNULL(SUM(BALANCE), 0) FROM src.ARDocs a WHERE a.cmpName = c.cmpName AND a.IDCUST = c.IDCUST), (SELECT IFNULL(SUM(BALANCE), 0) FROM src.ARDocs a WHERE a.cmpName = c.cmpName AND a.IDCUST = c.IDCUST) " +
            "FROM src.Customers c LEFT JOIN src.Currencies y ON y.cmpName = c.cmpName AND y.Code = c.CODECURN LEFT JOIN src.CustSalespersons s ON s.cmpName = c.cmpName AND s.IDCUST = c.IDCUST AND s.Seq = 1 " +
            "LEFT JOIN src.Salespersons p ON p.cmpName = c.cmpName AND p.Code = s.Code WHERE c.cmpName = @cmp",
            "OffLocDetail (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, customerId TEXT, locCode TEXT, address1 TEXT, address2 TEXT, address3 TEXT, address4 TEXT, city TEXT, state TEXT, postalCode TEXT, country TEXT, description TEXT, telephone TEXT, fax TEXT, email TEXT, contactName TEXT, contactPhone TEXT, contactFax TEXT, contactEmail TEXT)",
            "INSERT INTO OffLocDetail (customerId, locCode, address1, address2, address3, address4, city, state, postalCode, country, description, telephone, fax, email, contactName, contactPhone, contactFax, contactEmail) " +
            "SELECT IDCUST, LocCode, addressA, addressB, addressC, addressD, city, State, PostalCode, Country, description, telephone, fax, email, contactName, contactPhone, contactFax, contactEmail FROM src.ShipTo WHERE cmpName = @cmp",
            "OffCSCCD (CURID TEXT PRIMARY KEY, CURNAME TEXT, SYMBOL TEXT, DECIMALS INTEGER, SYMBOLPOS INTEGER, THOUSSEP TEXT, DECSEP TEXT, NEGDISP INTEGER)",
            "INSERT INTO OffCSCCD SELECT Code, Code, Symbol, Decimals, 0, ThouSep, DecSep, 0 FROM src.Currencies WHERE cmpName = @cmp",
            "OffARPTP (PAYMCODE TEXT PRIMARY KEY, PAYMTYPE INTEGER)",
            "INSERT INTO OffARPTP SELECT PaymCode, PaymType FROM src.PaymentCodes WHERE cmpName = @cmp",
            "OffOEVIA (CODE TEXT PRIMARY KEY, NAME TEXT)",
            "INSERT INTO OffOEVIA SELECT Code, Name FROM src.ShipVias WHERE cmpName = @cmp",
            "OffOEItem (itemNo TEXT PRIMARY KEY, itemNoNumberFormat TEXT, category TEXT, description TEXT, stockUnit TEXT, oEPriceUom TEXT, imageurl TEXT, hasLot INTEGER, hasSerial INTEGER, stockItem INTEGER, AllowNegative INTEGER, display INTEGER, isKittingItem INTEGER, DefaultKittingNo TEXT)",
            "INSERT INTO OffOEItem SELECT ITEMNO, FMTITEMNO, idgrp, [DESC], StockUnit, DefaultUOM, url, IsLot, IsSerial, IsStockItem, AllowNegative, 1, IsKit, DefaultKitNo FROM src.Items WHERE cmpName = @cmp",
            "Offitemuom (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, itemNo TEXT, uom TEXT)",
            "INSERT INTO Offitemuom (itemNo, uom) SELECT ITEMNO, UOM FROM src.ItemUoms WHERE cmpName = @cmp",
            "Offitemuomconv (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, itemNo TEXT, unit TEXT, convertRate REAL)",
            "INSERT INTO Offitemuomconv (itemNo, unit, convertRate) SELECT ITEMNO, UOM, CONVFACTOR FROM src.ItemUoms WHERE cmpName = @cmp",
            "Offitemmanu (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, itemNo TEXT, manItemNo TEXT, itemDesc TEXT, unit TEXT)",
            "Offitemloc (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, itemNo TEXT, location TEXT)",
            "INSERT INTO Offitemloc (itemNo, location) SELECT i.ITEMNO, l.LOCATION FROM src.Items i JOIN src.Locations l ON l.cmpName = i.cmpName WHERE i.cmpName = @cmp",
            "Offitemlocdtl (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, itemNo TEXT, location TEXT, QtytAvailableToShip REAL, QtyOnHand REAL, QtyOnOrder REAL, QTYSALORDR REAL, QTYCOMMIT REAL, ErrorMsg TEXT)",
            "OffItemLotInfo (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, lotNum TEXT, itemNum TEXT, location TEXT, quartRelDT TEXT, stockDate TEXT, expiryDate TEXT, lotNumF TEXT, qtyAvail REAL, QTYORDED REAL)",
            "INSERT INTO OffItemLotInfo (lotNum, itemNum, location, quartRelDT, stockDate, expiryDate, lotNumF, qtyAvail, QTYORDED) " +
            "SELECT LotNo, ITEMNO, LOCATION, '0', StockDate, IFNULL(NULLIF(ExpireDate, ''), '0'), LotNo, QtyAvail, 0 FROM src.Lots WHERE cmpName = @cmp",
            "OffItemSerialInfo (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, serialNum TEXT, itemNum TEXT, location TEXT, stockDate TEXT, expiryDate TEXT, status INTEGER, serialNumF TEXT, RESVFORORD INTEGER)",
            "INSERT INTO OffItemSerialInfo (serialNum, itemNum, location, stockDate, expiryDate, status, serialNumF, RESVFORORD) " +
            "SELECT SerialNo, ITEMNO, LOCATION, StockDate, IFNULL(NULLIF(ExpireDate, ''), '0'), Available, SerialNo, 0 FROM src.Serials WHERE cmpName = @cmp",
            "OffKitInfo (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, ITEMNO TEXT, KITNO TEXT, LINENO INTEGER, ITEMDESC TEXT, COMPONENT TEXT, COMPONENTFMTNO TEXT, COMDDESC TEXT, QTY REAL, UNIT TEXT, DEFKITNO TEXT)",
            "INSERT INTO OffKitInfo (ITEMNO, KITNO, LINENO, ITEMDESC, COMPONENT, COMPONENTFMTNO, COMDDESC, QTY, UNIT, DEFKITNO) " +
            "SELECT k.ITEMNO, k.KittingNo, k.rowid, k.KitDescription, k.Component, i.FMTITEMNO, i.[DESC], k.CompQty, k.CompUom, t.DefaultKitNo FROM src.Kits k " +
            "LEFT JOIN src.Items i ON i.cmpName = k.cmpName AND i.ITEMNO = k.Component LEFT JOIN src.Items t ON t.cmpName = k.cmpName AND t.ITEMNO = k.ITEMNO WHERE k.cmpName = @cmp",
            "OffOEMISC (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, CURRENCY TEXT, MISCCHARGE TEXT, AUDTDATE INTEGER, AUDTTIME INTEGER, AUDTUSER TEXT, AUDTORG TEXT, [DESC] TEXT, MISCACCT TEXT, AMOUNT REAL, [VALUES] INTEGER, HASJOB INTEGER, EXTCOST REAL, MCCOSTEXP TEXT, MCCLEARING TEXT)",
            "INSERT INTO OffOEMISC (CURRENCY, MISCCHARGE, [DESC], AMOUNT) SELECT Currency, Code, Description, Amount FROM src.MiscCharges WHERE cmpName = @cmp",
            "OffICPRIC (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, CURRENCY TEXT, ITEMNO TEXT, PRICELIST TEXT, DSALESTART TEXT, DSALEEND TEXT, SPRICETYPE INTEGER, DSALEUNIT TEXT, DEFSUNIT TEXT, STOCKUNIT TEXT, BPRICETYPE INTEGER, DBASEUNIT TEXT, DEFBUNIT TEXT, PRICEDESC INTEGER)",
            "INSERT INTO OffICPRIC (CURRENCY, ITEMNO, PRICELIST, DSALESTART, DSALEEND, SPRICETYPE, DSALEUNIT, DEFSUNIT, STOCKUNIT, BPRICETYPE, DBASEUNIT, DEFBUNIT, PRICEDESC) " +
            "SELECT DISTINCT p.CURRENCY, p.ITEMNO, p.PRICLIST, '0', '0', 0, i.DefaultUOM, i.DefaultUOM, i.StockUnit, 1, i.DefaultUOM, i.DefaultUOM, 2 FROM src.ItemPrices p JOIN src.Items i ON i.cmpName = p.cmpName AND i.ITEMNO = p.ITEMNO WHERE p.cmpName = @cmp",
            "OffICPRICC (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, CURRENCY TEXT, ITEMNO TEXT, PRICELIST TEXT, USERID TEXT, LOCATION TEXT, CBASE INTEGER, CPRICETYPE INTEGER, CCHECK INTEGER, CCHECKBASE INTEGER, MARKUPCOST REAL, MARKUPUNIT TEXT, STOCKUNIT TEXT, [EXISTS] INTEGER, CGTPERCENT REAL, CLTPERCENT REAL, CGTAMOUNT REAL, CLTAMOUNT REAL, STDCOST REAL, RECENTCOST REAL, TOTALCOST REAL, QTYONHAND REAL, LASTCOST REAL, COST1 REAL, COST2 REAL, COSTUNIT TEXT)",
            "OffICPRICP (itemNo TEXT, QTYUNIT TEXT, currency TEXT, priceList TEXT, DPRICETYPE INTEGER, unitprice REAL)",
            "INSERT INTO OffICPRICP SELECT ITEMNO, UOM, CURRENCY, PRICLIST, 1, UNITPRICE FROM src.ItemPrices WHERE cmpName = @cmp",
            "OffICITMTX (ITEMNO TEXT, AUTHORITY TEXT, PURCHTAXCL INTEGER, SALESTAXCL INTEGER)",
            "INSERT INTO OffICITMTX SELECT DISTINCT i.ITEMNO, t.Authority, 1, i.TaxClass FROM src.Items i JOIN src.TaxGroups t ON t.cmpName = i.cmpName WHERE i.cmpName = @cmp",
            "OffICOPT (LSORTBY INTEGER, LFIRST INTEGER, SSORTBY INTEGER, SFIRST INTEGER, LALCQTYORD INTEGER, SALCQTYORD INTEGER, CheckIfLot INTEGER)",
            "INSERT INTO OffICOPT VALUES (0, 0, 0, 0, 0, 0, 0)",
            "OffYWOPT (DEFPRICE TEXT)",
            "INSERT INTO OffYWOPT SELECT DEFPRICE FROM src.Companies WHERE LTDNAME = @cmp",
            "OffYWHIST (DOCNUM TEXT, TRANUSER TEXT)",
            "INSERT INTO OffYWHIST SELECT DocNo, TRANUSER FROM src.OEDocs WHERE cmpName = @cmp",
            "OffOEORDH (ORDUNIQ INTEGER PRIMARY KEY, ORDNUMBER TEXT, CUSTOMER TEXT, INVNETNOTX REAL, INVNETWTX REAL, INVETAXTOT REAL, ORDDATE INTEGER, INVDISCPER REAL, INVDISCAMT REAL, INVSUBTOT REAL, IDISONMISC INTEGER DEFAULT 0, DISAMTOVER INTEGER DEFAULT 0, BILNAME TEXT, SHIPTO TEXT, SHPNAME TEXT, LASTINVNUM TEXT, LASTSHINUM TEXT, AUDTDATE INTEGER, AUDTTIME INTEGER, LOCATION TEXT, TYPE INTEGER, ONHOLD INTEGER, COMPLETE INTEGER, SHPADDR1 TEXT, SHPADDR2 TEXT, SHPADDR3 TEXT, SHPADDR4 TEXT, SHPCITY TEXT, SHPSTATE TEXT, SHPZIP TEXT, SHPCOUNTRY TEXT, COMMENT TEXT, SHPEMAIL TEXT, EXPDATE TEXT, REFERENCE TEXT, PONUMBER TEXT, ORSOURCURR TEXT, ORDTOTAL REAL, SHIPVIA TEXT, SHPCONTACT TEXT, SALESPER1 TEXT, SALESPER2 TEXT, SALESPER3 TEXT, SALESPER4 TEXT, SALESPER5 TEXT, SALES1NAME TEXT, SALES2NAME TEXT, SALES3NAME TEXT, SALES4NAME TEXT, SALES5NAME TEXT, SALESPLT1 REAL, SALESPLT2 REAL DEFAULT 0, SALESPLT3 REAL DEFAULT 0, SALESPLT4 REAL DEFAULT 0, SALESPLT5 REAL DEFAULT 0, SHPPHONE TEXT, SHPFAX TEXT, SHPPHONEC TEXT, SHPFAXC TEXT, SHPEMAILC TEXT, Posted INTEGER)",
            "INSERT INTO OffOEORDH (ORDUNIQ, ORDNUMBER, CUSTOMER, INVNETNOTX, INVNETWTX, INVETAXTOT, ORDDATE, INVDISCPER, INVDISCAMT, INVSUBTOT, BILNAME, SHPNAME, LASTSHINUM, LASTINVNUM, LOCATION, TYPE, ONHOLD, COMPLETE, SHPADDR1, SHPADDR2, SHPADDR3, SHPADDR4, SHPCITY, SHPSTATE, SHPZIP, SHPCOUNTRY, COMMENT, SHPEMAIL, EXPDATE, REFERENCE, PONUMBER, ORSOURCURR, ORDTOTAL, SHIPVIA, SHPCONTACT, SALESPER1, SALESPLT1, SHPPHONE, SHPFAX, Posted) " +
            "SELECT o.rowid, o.DocNo, o.CUSTOMER, o.SUBTOTAL - o.DISCAMT, o.TOTAL, o.TAX, o.DOCDATE, o.DISCPER, o.DISCAMT, o.SUBTOTAL, o.BILNAME, o.SHPNAME, " +
            "(SELECT MAX(DocNo) FROM src.OEDocs s WHERE s.cmpName = o.cmpName AND s.ORDNUMBER = o.DocNo AND s.DocType = 'S'), (SELECT MAX(DocNo) FROM src.OEDocs s WHERE s.cmpName = o.cmpName AND s.ORDNUMBER = o.DocNo AND s.DocType = 'I'), " +
            "o.LOCATION, CASE o.DocType WHEN 'Q' THEN 4 ELSE 1 END, o.ONHOLD, o.COMPLETED, o.SHPADDR1, o.SHPADDR2, o.SHPADDR3, o.SHPADDR4, o.SHPCITY, o.SHPSTATE, o.SHPZIP, o.SHPCOUNTRY, o.COMMENT, o.SHPEMAIL, o.EXPDATE, o.REFERENCE, o.PONUMBER, o.CURRENCY, o.TOTAL, o.SHIPVIA, o.SHPCONTACT, o.SALESPER1, o.SALESPLT1, o.SHPPHONE, o.SHPFAX, 0 " +
            "FROM src.OEDocs o WHERE o.cmpName = @cmp AND o.DocType IN ('Q', 'O')",
            "OffOESHIH (SHIUNIQ INTEGER PRIMARY KEY, SHINUMBER TEXT, ORDNUMBER TEXT, SHINETNOTX REAL, SHINETWTX REAL, SHIETAXTOT REAL, SHIDATE INTEGER, SHIDISCPER REAL, SHIDISCAMT REAL, SHISUBTOT REAL, SDISONMISC INTEGER DEFAULT 0, DISAMTOVER INTEGER DEFAULT 0, LOCATION TEXT, CUSTOMER TEXT, EXPDATE TEXT, REFERENCE TEXT, COMPLETE INTEGER, LASTINVNUM TEXT, SHIPTO TEXT, SHPNAME TEXT, SHPADDR1 TEXT, SHPADDR2 TEXT, SHPADDR3 TEXT, SHPADDR4 TEXT, SHPCITY TEXT, SHPSTATE TEXT, SHPZIP TEXT, SHPCOUNTRY TEXT, COMMENT TEXT, SHPEMAIL TEXT, SHIPVIA TEXT, PONUMBER TEXT, SALESPER1 TEXT, SALESPER2 TEXT, SALESPER3 TEXT, SALESPER4 TEXT, SALESPER5 TEXT, SALES1NAME TEXT, SALES2NAME TEXT, SALES3NAME TEXT, SALES4NAME TEXT, SALES5NAME TEXT, SALESPLT1 REAL DEFAULT 0, SALESPLT2 REAL DEFAULT 0, SALESPLT3 REAL DEFAULT 0, SALESPLT4 REAL DEFAULT 0, SALESPLT5 REAL DEFAULT 0, SHPPHONE TEXT, SHPFAX TEXT, SHPPHONEC TEXT, SHPFAXC TEXT, SHPEMAILC TEXT, Posted INTEGER, SHPCONTACT TEXT)",
            "INSERT INTO OffOESHIH (SHIUNIQ, SHINUMBER, ORDNUMBER, SHINETNOTX, SHINETWTX, SHIETAXTOT, SHIDATE, SHIDISCPER, SHIDISCAMT, SHISUBTOT, LOCATION, CUSTOMER, REFERENCE, COMPLETE, SHPNAME, COMMENT, SHIPVIA, PONUMBER, Posted, SHPCONTACT) " +
            "SELECT rowid, DocNo, ORDNUMBER, SUBTOTAL - DISCAMT, TOTAL, TAX, DOCDATE, DISCPER, DISCAMT, SUBTOTAL, LOCATION, CUSTOMER, REFERENCE, COMPLETED, SHPNAME, COMMENT, SHIPVIA, PONUMBER, 0, SHPCONTACT FROM src.OEDocs WHERE cmpName = @cmp AND DocType = 'S'",
            "OffOEINVH (INVUNIQ INTEGER PRIMARY KEY, INVNUMBER TEXT, SHINUMBER TEXT, ORDNUMBER TEXT, INVNETNOTX REAL, INVNETWTX REAL, INVETAXTOT REAL, INVDATE INTEGER, INVDISCPER REAL, INVDISCAMT REAL, INVSUBTOT REAL, IDISONMISC INTEGER DEFAULT 0, DISAMTOVER INTEGER DEFAULT 0, LOCATION TEXT, CUSTOMER TEXT, REFERENCE TEXT, TRXTYPEID INTEGER, SRCEAPPL TEXT, SWPAID INTEGER, SHIPTO TEXT, SHPNAME TEXT, SHPADDR1 TEXT, SHPADDR2 TEXT, SHPADDR3 TEXT, SHPADDR4 TEXT, SHPCITY TEXT, SHPSTATE TEXT, SHPZIP TEXT, SHPCOUNTRY TEXT, COMMENT TEXT, SHPEMAIL TEXT, SHIPVIA TEXT, SHPCONTACT TEXT, PONUMBER TEXT, SALESPER1 TEXT, SALESPER2 TEXT, SALESPER3 TEXT, SALESPER4 TEXT, SALESPER5 TEXT, SALES1NAME TEXT, SALES2NAME TEXT, SALES3NAME TEXT, SALES4NAME TEXT, SALES5NAME TEXT, SALESPLT1 REAL DEFAULT 0, SALESPLT2 REAL DEFAULT 0, SALESPLT3 REAL DEFAULT 0, SALESPLT4 REAL DEFAULT 0, SALESPLT5 REAL DEFAULT 0, SHPPHONE TEXT, SHPFAX TEXT, SHPPHONEC TEXT, SHPFAXC TEXT, SHPEMAILC TEXT)",
            "INSERT INTO OffOEINVH (INVUNIQ, INVNUMBER, SHINUMBER, ORDNUMBER, INVNETNOTX, INVNETWTX, INVETAXTOT, INVDATE, INVDISCPER, INVDISCAMT, INVSUBTOT, LOCATION, CUSTOMER, REFERENCE, SHPNAME, COMMENT, SHIPVIA, PONUMBER, SWPAID) " +
            "SELECT rowid, DocNo, (SELECT MAX(s.DocNo) FROM src.OEDocs s WHERE s.cmpName = o.cmpName AND s.ORDNUMBER = o.ORDNUMBER AND s.DocType = 'S'), ORDNUMBER, SUBTOTAL - DISCAMT, TOTAL, TAX, DOCDATE, DISCPER, DISCAMT, SUBTOTAL, LOCATION, CUSTOMER, REFERENCE, SHPNAME, COMMENT, SHIPVIA, PONUMBER, IFNULL((SELECT r.BALANCE <= 0 FROM src.ARDocs r WHERE r.cmpName = o.cmpName AND r.IDINVC = o.DocNo), 0) FROM src.OEDocs o WHERE cmpName = @cmp AND DocType = 'I'",
            "OffOEORDD (ORDUNIQ INTEGER, LINENUM INTEGER, DETAILNUM INTEGER, DDTLNO INTEGER, LINETYPE INTEGER, ITEM TEXT, MISCCHARGE TEXT, [DESC] TEXT, LOCATION TEXT, ORDUNIT TEXT, PRICEUNIT TEXT, QTYORDERED REAL, ORIGQTY REAL, QTYSHPTODT REAL, QTYCOMMIT REAL, UNITPRICE REAL, PRIUNTPRC REAL, PRIBASPRC REAL, DISCPER REAL, INVDISC REAL, EXTINVMISC REAL, PRICEOVER INTEGER, DtlSHIPVIA TEXT, EXPDATE TEXT, TRATE1 REAL, UNITPRCDEC INTEGER, PRICELIST TEXT, COMPLETE INTEGER)",
            "INSERT INTO OffOEORDD SELECT d.rowid, l.LineNo, l.DetailNo, l.DetailNo, CASE l.ITEMTYPE WHEN 2 THEN 2 ELSE 1 END, IFNULL(i.FMTITEMNO, l.ITEMNO), CASE l.ITEMTYPE WHEN 2 THEN l.ITEMNO ELSE '' END, l.[DESC], l.LOCATION, l.UOM, l.PUOM, " +
            "l.QTY, l.QTY, l.QTYSHIPPED, 0, l.UNITPRICE, l.UNITPRICE, l.UNITPRICE, l.DISCPER, l.DISCAMT, l.AMOUNT + l.DISCAMT, 0, '', '', 0, 2, l.PRICELIST, d.COMPLETED " +
            "FROM src.OELines l JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo LEFT JOIN src.Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO WHERE l.cmpName = @cmp AND d.DocType IN ('Q', 'O')",
            "OffOECOINO (ORDUNIQ INTEGER, DETAILNUM INTEGER, COIN TEXT)",
            "INSERT INTO OffOECOINO SELECT d.rowid, l.DetailNo, l.COMMENT FROM src.OELines l JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo WHERE l.cmpName = @cmp AND d.DocType IN ('Q', 'O') AND IFNULL(l.COMMENT, '') <> ''",
            "OffOEORDDL (ORDUNIQ INTEGER, DETAILNUM INTEGER, LOTNUMF TEXT, QTY REAL, ORDUNIT TEXT, FMTITEMNO TEXT, LOCATION TEXT, STOCKDATE TEXT, EXPIRYDATE TEXT)",
            "INSERT INTO OffOEORDDL SELECT d.rowid, l.DetailNo, s.Number, s.Qty, l.UOM, IFNULL(i.FMTITEMNO, l.ITEMNO), l.LOCATION, IFNULL(k.StockDate, ''), IFNULL(NULLIF(k.ExpireDate, ''), '0') FROM src.OELotSerials s " +
            "JOIN src.OELines l ON l.cmpName = s.cmpName AND l.DocNo = s.DocNo AND l.DetailNo = s.DetailNo JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo LEFT JOIN src.Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO " +
            "LEFT JOIN src.Lots k ON k.cmpName = l.cmpName AND k.ITEMNO = l.ITEMNO AND k.LotNo = s.Number AND k.LOCATION = l.LOCATION WHERE s.cmpName = @cmp AND s.Kind = 'L' AND d.DocType IN ('Q', 'O')",
            "OffOEORDDS (ORDUNIQ INTEGER, DETAILNUM INTEGER, SERIALNUMF TEXT, ORDUNIT TEXT, FMTITEMNO TEXT, LOCATION TEXT, STOCKDATE TEXT, EXPIRYDATE TEXT)",
            "INSERT INTO OffOEORDDS SELECT d.rowid, l.DetailNo, s.Number, l.UOM, IFNULL(i.FMTITEMNO, l.ITEMNO), l.LOCATION, IFNULL(k.StockDate, ''), IFNULL(NULLIF(k.ExpireDate, ''), '0') FROM src.OELotSerials s " +
            "JOIN src.OELines l ON l.cmpName = s.cmpName AND l.DocNo = s.DocNo AND l.DetailNo = s.DetailNo JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo LEFT JOIN src.Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO " +
            "LEFT JOIN src.Serials k ON k.cmpName = l.cmpName AND k.ITEMNO = l.ITEMNO AND k.SerialNo = s.Number WHERE s.cmpName = @cmp AND s.Kind = 'S' AND d.DocType IN ('Q', 'O')",
            "OffOESHID (SHIUNIQ INTEGER, LINENUM INTEGER, DETAILNUM INTEGER, DDTLNO INTEGER, LINETYPE INTEGER, ITEM TEXT, MISCCHARGE TEXT, [DESC] TEXT, LOCATION TEXT, ORDUNIT TEXT, PRICEUNIT TEXT, QTYSHIPPED REAL, ORDQTYORD REAL, QTYBACKORD REAL, QTYCOMMIT REAL, UNITPRICE REAL, PRIUNTPRC REAL, PRIBASPRC REAL, DISCPER REAL, SHIDISC REAL, EXTSHIMISC REAL, PRICEOVER INTEGER, DtlSHIPVIA TEXT, EXPDATE TEXT, TRATE1 REAL, UNITPRCDEC INTEGER, PRICELIST TEXT, COMPLETE INTEGER)",
            "INSERT INTO OffOESHID SELECT d.rowid, l.LineNo, l.DetailNo, l.DetailNo, CASE l.ITEMTYPE WHEN 2 THEN 2 ELSE 1 END, IFNULL(i.FMTITEMNO, l.ITEMNO), CASE l.ITEMTYPE WHEN 2 THEN l.ITEMNO ELSE '' END, l.[DESC], l.LOCATION, l.UOM, l.PUOM, " +
            "l.QTY, l.QTY, l.QTYSHIPPED, 0, l.UNITPRICE, l.UNITPRICE, l.UNITPRICE, l.DISCPER, l.DISCAMT, l.AMOUNT + l.DISCAMT, 0, '', '', 0, 2, l.PRICELIST, d.COMPLETED " +
            "FROM src.OELines l JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo LEFT JOIN src.Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO WHERE l.cmpName = @cmp AND d.DocType IN ('S')",
            "OffOECOINS (SHIUNIQ INTEGER, DETAILNUM INTEGER, COIN TEXT)",
            "INSERT INTO OffOECOINS SELECT d.rowid, l.DetailNo, l.COMMENT FROM src.OELines l JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo WHERE l.cmpName = @cmp AND d.DocType IN ('S') AND IFNULL(l.COMMENT, '') <> ''",
            "OffOESHIDL (SHIUNIQ INTEGER, DETAILNUM INTEGER, LOTNUMF TEXT, QTY REAL, ORDUNIT TEXT, FMTITEMNO TEXT, LOCATION TEXT, STOCKDATE TEXT, EXPIRYDATE TEXT)",
            "INSERT INTO OffOESHIDL SELECT d.rowid, l.DetailNo, s.Number, s.Qty, l.UOM, IFNULL(i.FMTITEMNO, l.ITEMNO), l.LOCATION, IFNULL(k.StockDate, ''), IFNULL(NULLIF(k.ExpireDate, ''), '0') FROM src.OELotSerials s " +
            "JOIN src.OELines l ON l.cmpName = s.cmpName AND l.DocNo = s.DocNo AND l.DetailNo = s.DetailNo JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo LEFT JOIN src.Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO " +
            "LEFT JOIN src.Lots k ON k.cmpName = l.cmpName AND k.ITEMNO = l.ITEMNO AND k.LotNo = s.Number AND k.LOCATION = l.LOCATION WHERE s.cmpName = @cmp AND s.Kind = 'L' AND d.DocType IN ('S')",
            "OffOESHIDS (SHIUNIQ INTEGER, DETAILNUM INTEGER, SERIALNUMF TEXT, ORDUNIT TEXT, FMTITEMNO TEXT, LOCATION TEXT, STOCKDATE TEXT, EXPIRYDATE TEXT)",
            "INSERT INTO OffOESHIDS SELECT d.rowid, l.DetailNo, s.Number, l.UOM, IFNULL(i.FMTITEMNO, l.ITEMNO), l.LOCATION, IFNULL(k.StockDate, ''), IFNULL(NULLIF(k.ExpireDate, ''), '0') FROM src.OELotSerials s " +
            "JOIN src.OELines l ON l.cmpName = s.cmpName AND l.DocNo = s.DocNo AND l.DetailNo = s.DetailNo JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo LEFT JOIN src.Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO " +
            "LEFT JOIN src.Serials k ON k.cmpName = l.cmpName AND k.ITEMNO = l.ITEMNO AND k.SerialNo = s.Number WHERE s.cmpName = @cmp AND s.Kind = 'S' AND d.DocType IN ('S')",
            "OffOEINVD (INVUNIQ INTEGER, LINENUM INTEGER, DETAILNUM INTEGER, DDTLNO INTEGER, LINETYPE INTEGER, ITEM TEXT, MISCCHARGE TEXT, [DESC] TEXT, LOCATION TEXT, ORDUNIT TEXT, PRICEUNIT TEXT, QTYSHIPPED REAL, ORDQTYORD REAL, QTYBACKORD REAL, QTYCOMMIT REAL, UNITPRICE REAL, PRIUNTPRC REAL, PRIBASPRC REAL, DISCPER REAL, INVDISC REAL, EXTINVMISC REAL, PRICEOVER INTEGER, DtlSHIPVIA TEXT, EXPDATE TEXT, TRATE1 REAL, UNITPRCDEC INTEGER, PRICELIST TEXT, COMPLETE INTEGER)",
            "INSERT INTO OffOEINVD SELECT d.rowid, l.LineNo, l.DetailNo, l.DetailNo, CASE l.ITEMTYPE WHEN 2 THEN 2 ELSE 1 END, IFNULL(i.FMTITEMNO, l.ITEMNO), CASE l.ITEMTYPE WHEN 2 THEN l.ITEMNO ELSE '' END, l.[DESC], l.LOCATION, l.UOM, l.PUOM, " +
            "l.QTY, l.QTY, l.QTYSHIPPED, 0, l.UNITPRICE, l.UNITPRICE, l.UNITPRICE, l.DISCPER, l.DISCAMT, l.AMOUNT + l.DISCAMT, 0, '', '', 0, 2, l.PRICELIST, d.COMPLETED " +
            "FROM src.OELines l JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo LEFT JOIN src.Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO WHERE l.cmpName = @cmp AND d.DocType IN ('I')",
            "OffOECOINI (INVUNIQ INTEGER, DETAILNUM INTEGER, COIN TEXT)",
            "INSERT INTO OffOECOINI SELECT d.rowid, l.DetailNo, l.COMMENT FROM src.OELines l JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo WHERE l.cmpName = @cmp AND d.DocType IN ('I') AND IFNULL(l.COMMENT, '') <> ''",
            "OffOEINVDL (INVUNIQ INTEGER, DETAILNUM INTEGER, LOTNUMF TEXT, QTY REAL, ORDUNIT TEXT, FMTITEMNO TEXT, LOCATION TEXT, STOCKDATE TEXT, EXPIRYDATE TEXT)",
            "INSERT INTO OffOEINVDL SELECT d.rowid, l.DetailNo, s.Number, s.Qty, l.UOM, IFNULL(i.FMTITEMNO, l.ITEMNO), l.LOCATION, IFNULL(k.StockDate, ''), IFNULL(NULLIF(k.ExpireDate, ''), '0') FROM src.OELotSerials s " +
            "JOIN src.OELines l ON l.cmpName = s.cmpName AND l.DocNo = s.DocNo AND l.DetailNo = s.DetailNo JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo LEFT JOIN src.Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO " +
            "LEFT JOIN src.Lots k ON k.cmpName = l.cmpName AND k.ITEMNO = l.ITEMNO AND k.LotNo = s.Number AND k.LOCATION = l.LOCATION WHERE s.cmpName = @cmp AND s.Kind = 'L' AND d.DocType IN ('I')",
            "OffOEINVDS (INVUNIQ INTEGER, DETAILNUM INTEGER, SERIALNUMF TEXT, ORDUNIT TEXT, FMTITEMNO TEXT, LOCATION TEXT, STOCKDATE TEXT, EXPIRYDATE TEXT)",
            "INSERT INTO OffOEINVDS SELECT d.rowid, l.DetailNo, s.Number, l.UOM, IFNULL(i.FMTITEMNO, l.ITEMNO), l.LOCATION, IFNULL(k.StockDate, ''), IFNULL(NULLIF(k.ExpireDate, ''), '0') FROM src.OELotSerials s " +
            "JOIN src.OELines l ON l.cmpName = s.cmpName AND l.DocNo = s.DocNo AND l.DetailNo = s.DetailNo JOIN src.OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo LEFT JOIN src.Items i ON i.cmpName = l.cmpName AND i.ITEMNO = l.ITEMNO " +
            "LEFT JOIN src.Serials k ON k.cmpName = l.cmpName AND k.ITEMNO = l.ITEMNO AND k.SerialNo = s.Number WHERE s.cmpName = @cmp AND s.Kind = 'S' AND d.DocType IN ('I')",
            "OffOECRDH (ORDNUMBER TEXT, INVNUMBER TEXT, CRDNUMBER TEXT)",
            "OffAllDocHead (ORDNUMBER TEXT PRIMARY KEY, CUSTOMER TEXT, INVNETNOTX REAL, INVNETWTX REAL, INVETAXTOT REAL, ORDUNIQ INTEGER, ORDDATE INTEGER, INVDISCAMT REAL, BILNAME TEXT, SHPNAME TEXT, LASTSHINUM TEXT, LASTINVNUM TEXT, AUDTDATE INTEGER, AUDTTIME INTEGER, LOCATION TEXT, TYPE INTEGER, ONHOLD INTEGER, COMPLETE INTEGER, Posted INTEGER)",
            "OffInvPaymentInfo (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, CODEPYMTYP TEXT, CNTBTCH INTEGER, CNTITEM INTEGER, CNTLINE INTEGER, CODEPAYM TEXT, DOCNBR TEXT, AMTRMITTC REAL, DATERMIT INTEGER, IDINVCMTCH TEXT, IDCUST TEXT, IDRMIT TEXT, IDINVC TEXT)",
            "INSERT INTO OffInvPaymentInfo (CODEPYMTYP, CNTBTCH, CNTITEM, CNTLINE, CODEPAYM, DOCNBR, AMTRMITTC, DATERMIT, IDINVCMTCH, IDCUST, IDRMIT, IDINVC) " +
            "SELECT 'CA', BatchNo, rowid, 1, PaymCode, PaymentNo, Amount, PayDate, DocNo, IDCUST, CheckReceipt, DocNo FROM src.Payments WHERE cmpName = @cmp AND Source = 'OE'",
            "OffNonInvPaymentInfo (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, CODEPYMTYP TEXT, CNTBTCH INTEGER, CNTITEM INTEGER, CODEPAYM TEXT, DOCNBR TEXT, AMTRMITTC REAL, DATERMIT INTEGER, IDINVCMTCH TEXT, IDCUST TEXT, IDRMIT TEXT)",
            "OEPriceInfo (puom TEXT, unitPrice REAL, amount REAL, locInStock TEXT, discount TEXT, convertFactor REAL, pricing INTEGER, uomUnitPrice REAL, priceDecimals INTEGER, priceList TEXT, basePrice REAL, dPLbasePrice REAL, dPLUOM TEXT, uom TEXT)",
            "Offitemprice (Uniq INTEGER PRIMARY KEY AUTOINCREMENT, customerId TEXT, itemNo TEXT, currency TEXT, priceList TEXT, pxdate INTEGER, location TEXT, uom TEXT, qty REAL, discount TEXT, stockUnit TEXT, priceBase INTEGER, unitprice REAL, pxuom TEXT, DEFBUNIT TEXT, priceDecs INTEGER, baseprice REAL, taxStatus TEXT, dPLbasePrice REAL, dPLUOM TEXT)" };

        // One price row per day of the period (pxdate = that day's ticks, as sqlite-net stores DateTime), customer, item unit and location,
        // of the customer's list and of the company's default list (the app's fallback, OffYWOPT.DEFPRICE).
        const string BundlePrices = "INSERT INTO Offitemprice (customerId, itemNo, currency, priceList, pxdate, location, uom, qty, discount, stockUnit, priceBase, unitprice, pxuom, DEFBUNIT, priceDecs, baseprice, taxStatus, dPLbasePrice, dPLUOM) " +
            "SELECT c.IDCUST, p.ITEMNO, p.CURRENCY, p.PRICLIST, @day, l.LOCATION, p.UOM, 0, '0', i.StockUnit, 1, p.UNITPRICE, p.UOM, i.DefaultUOM, 2, p.UNITPRICE, CAST(c.TAXSTTS1 AS TEXT), p.UNITPRICE, p.UOM " +
            "FROM src.Customers c JOIN src.Companies o ON o.LTDNAME = c.cmpName JOIN src.ItemPrices p ON p.cmpName = c.cmpName AND p.PRICLIST IN (c.PRICLIST, o.DEFPRICE) AND p.CURRENCY = c.CODECURN " +
            "JOIN src.Items i ON i.cmpName = p.cmpName AND i.ITEMNO = p.ITEMNO JOIN src.Locations l ON l.cmpName = p.cmpName WHERE c.cmpName = @cmp";

        /// <summary>
        /// Records the request and builds its bundle at once: a zip holding {cmp}-{user}.db, the app's offline tables
        /// filled from the company's rows of the service's tables. Answers [request id or "Error: ...", request time].
        /// </summary>
        public DataTable PrepareOfflineData(string strUser, string cmpName, string DBID, int period, string FBToken)
        {
            string cmp = Trim(cmpName), user = Trim(strUser).ToUpperInvariant();
            var result = Shape("OfflineRequest", "Uuid,RequestTime:t");
            var now = DateTime.Now;
            if (db.Scalar("SELECT u.userId FROM Users u JOIN Companies c ON c.LTDNAME = u.cmpName WHERE u.cmpName = @p0 AND u.userId = @p1 AND c.DBID = @p2", cmp, user, Trim(DBID)) == null)
            {
                AddRow(result, "Error: user " + user + " of " + cmp + " (" + Trim(DBID) + ") does not exist.", now);
                return result;
            }
            // the app names the bundle by its request id (UserDbInfo.Uuid): the push tag and CheckDBCanDownload carry it as dbName
            string uuid = Guid.NewGuid().ToString("N"), dbName = uuid;
            db.Exec("INSERT INTO OfflineRequests (Uuid, cmpName, userId, DBID, period, RequestTime, Status, dbName, fileSize, FBToken, PushLast, Notified, Downloaded) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 0, @p6, 0, @p7, 0, 0, 0)", uuid, cmp, user, Trim(DBID), period, now.ToString("yyyyMMddHHmmss", Invariant), dbName, FBToken ?? "");
            try
            {
                string dir = Path.Combine(FilesRoot, "output", cmp), copy = Path.Combine(dir, dbName + ".db"), zip = Path.Combine(dir, dbName + ".zip");
                Directory.CreateDirectory(dir);
                using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = copy, Pooling = false }.ToString()))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = "ATTACH DATABASE @file AS src";
                    command.Parameters.AddWithValue("@file", FilesRoot.Substring(0, FilesRoot.Length - ".files".Length));
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@cmp", cmp);
                    foreach (string sql in BundleTables)
                    {
                        command.CommandText = sql.StartsWith("INSERT") ? sql : "CREATE TABLE main." + sql;
                        command.ExecuteNonQuery();
                    }
                    // stock as the online answer gives it (moved by the stored documents); its tables are the attached ones
                    command.Parameters.AddWithValue("@p0", cmp);
                    command.CommandText = "INSERT INTO Offitemlocdtl (itemNo, location, QtytAvailableToShip, QtyOnHand, QtyOnOrder, QTYSALORDR, QTYCOMMIT, ErrorMsg) " +
                        "SELECT i.ITEMNO, s.Location, s.QtytAvailableToShip, s.QtyOnHand, s.QtyOnOrder, s.QTYSALORDR, s.QTYCOMMIT, '' FROM (" + StockSql + "1 = 1) s " +
                        "JOIN src.Items i ON i.cmpName = @p0 AND i.FMTITEMNO = s.FMTITEMNO";
                    command.ExecuteNonQuery();
                    command.CommandText = BundlePrices;
                    var day = command.Parameters.Add("@day", SqliteType.Integer);
                    for (int i = 0; i < Math.Max(period, 1); i++)
                    {
                        day.Value = now.Date.AddDays(i).Ticks;
                        command.ExecuteNonQuery();
                    }
                    command.Parameters.Clear();
                    command.CommandText = "DETACH DATABASE src";
                    command.ExecuteNonQuery();
                }
                using (var file = File.Create(zip))
                using (var archive = new ZipArchive(file, ZipArchiveMode.Create))
                using (var entry = archive.CreateEntry(cmp + "-" + user + ".db").Open())
                using (var source = File.OpenRead(copy))
                    source.CopyTo(entry);
                File.Delete(copy);
                db.Exec("UPDATE OfflineRequests SET Status = 100, fileSize = @p1 WHERE Uuid = @p0", uuid, new FileInfo(zip).Length);
            }
            catch (Exception e)
            {
                db.Exec("UPDATE OfflineRequests SET Status = -1 WHERE Uuid = @p0", uuid);
                Console.Error.WriteLine("offline bundle " + dbName + ": " + e.Message);
            }
            AddRow(result, uuid, now);
            return result;
        }

        /// <summary>The request's status: 0 queued, 100 ready, -1 failed, -10 no such request.</summary>
        public int CheckOffDBStatus(string Uuid, string cmpName, string strUser)
        {
            object status = db.Scalar("SELECT Status FROM OfflineRequests WHERE Uuid = @p0 AND cmpName = @p1 AND userId = @p2", Uuid ?? "", Trim(cmpName), Trim(strUser));
            return status == null ? -10 : Convert.ToInt32(status);
        }

        /// <summary>"dbName|fileSize|period" of the first ready, not yet downloaded request among the ids, else "None".</summary>
        public string CheckDBCanDownload(string[] Uuids, string cmpName, string strUser)
        {
            foreach (string uuid in Uuids ?? new string[0])
            {
                var r = One("SELECT dbName, fileSize, period FROM OfflineRequests WHERE Uuid = @p0 AND cmpName = @p1 AND userId = @p2 AND Status = 100 AND Downloaded = 0",
                    uuid, Trim(cmpName), Trim(strUser));
                if (r != null) return r.S("dbName") + "|" + r.S("fileSize") + "|" + r.S("period");
            }
            return "None";
        }

        /// <summary>The app got the ready notice of a bundle (named by its dbName or request id).</summary>
        public bool NotificationRcvd(string Uuid, string cmpName, string strUser)
        {
            return db.Exec("UPDATE OfflineRequests SET Notified = 1 WHERE (Uuid = @p0 OR dbName = @p0) AND cmpName = @p1 AND userId = @p2", Uuid ?? "", Trim(cmpName), Trim(strUser)) > 0;
        }

        /// <summary>The bundle was downloaded; the listed older requests and their files are removed.</summary>
        public bool ZipDownloaded(string Uuid, string[] UuidsToBeDeleted, string cmpName, string strUser)
        {
            string cmp = Trim(cmpName), user = Trim(strUser);
            foreach (string old in (UuidsToBeDeleted ?? new string[0]).Where(x => x != Uuid))
            {
                var r = One("SELECT dbName FROM OfflineRequests WHERE Uuid = @p0 AND cmpName = @p1 AND userId = @p2", old, cmp, user);
                if (r == null) continue;
                File.Delete(Path.Combine(FilesRoot, "output", cmp, r.S("dbName") + ".zip"));
                db.Exec("DELETE FROM OfflineRequests WHERE Uuid = @p0", old);
            }
            return db.Exec("UPDATE OfflineRequests SET Downloaded = 1 WHERE (Uuid = @p0 OR dbName = @p0) AND cmpName = @p1 AND userId = @p2", Uuid ?? "", cmp, user) > 0;
        }
        #endregion
    }
}
