/*
 * Keeps offline sales documents and their line items in a per-company, per-user SQLite file, using
 * sqlite-net tables and SQLiteNetExtensions relationships. Pending is the document header, keyed
 * by a generated pendingNo string, and owns cascading child collections; Pending_item and
 * Pending_item_added are line-item tables that point back to it through a pendingNo column. The
 * query helpers share one pattern: Open the database through SQLObjBase, run the Db call inside
 * the shared syncer lock, turn any exception into an empty list, null, false or -1, and Close in
 * finally. GetPendingNo and GetPendingNoForPaymentOnly build new document numbers from counters
 * kept in Application.Current.Properties rather than from rows in the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Services.Description;
using SalesAnywhere.Model.Functional;
using static SalesAnywhere.Model.Functional.PendingNoKey;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.ObjectModel;
using SkiaSharp;
using System.Data.Common;
using Xamarin.Forms;

namespace SalesAnywhere.Model.OfflineClass
{
    /// <summary>
    /// Header row of one offline document: customer, shipping address, discounts, salesperson
    /// split, the totals as posted next to their estimate* counterparts, and the child item and
    /// payment collections.
    /// </summary>
    class Pending : SQLObjBase
    {
        /// <summary>
        /// Primary key, normally produced by GetPendingNo or GetPendingNoForPaymentOnly; Get and
        /// Delete look documents up by this string.
        /// </summary>
        [PrimaryKey]
        public string pendingNo { get; set; }
        public string DocNo { get; set; }
        public string pendingDoc { get; set; }
        public string customerNo { get; set; }
        public string customerName { get; set; }
        public string priceList { get; set; }
        

        /// <summary>
        /// Compared by GetPendingNo against the Utility SALE_STAGE_* or INQ_STAGE_* constants,
        /// depending on postFlag, to choose the numbering series.
        /// </summary>
        public int currentStage { get; set; }
        public string shipmentName { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string address4 { get; set; }

        public string city { get; set; }
        public string state { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
        public bool posted { get; set; }
        public string comment { get; set; }
        public string SignString { get; set; }
        public bool Edited { get; set; }

        public bool PostForEdit { get; set; }
        public string ExpShipDate { get; set; }
        public string Reference { get; set; }
        public string poNumber { get; set; }
        public string shipVia { get; set; }
        public bool disAmtOver { get; set; }
        public bool docDiscIncludedMisc { get; set; }
        public decimal docDiscPer { get; set; }
        public decimal docDiscAmt { get; set; }
        public string docShipDate { get; set; }
        public string shipLocation { get; set; }
        public string docLocation { get; set; }
        public bool isQuotToOrder { get; set; }

        //shipment_info
        public string shipContact { get; set; }
        public string shipment_phone { get; set; }
        public string shipment_fax { get; set; }
        public string shipment_email { get; set; }
        public string shipment_contactphone { get; set; }
        public string shipment_contactfax { get; set; }
        public string shipment_contactemail { get; set; }

        //docSalespersoninfo
        public bool IsAddDocSalesPerInfo { get; set; }
        public string salesPersonCode1 { get; set; }
        public string salesPersonCode2 { get; set; }
        public string salesPersonCode3 { get; set; }
        public string salesPersonCode4 { get; set; }
        public string salesPersonCode5 { get; set; }
        public double salesPersonPCT1 { get; set; }
        public double salesPersonPCT2 { get; set; }
        public double salesPersonPCT3 { get; set; }
        public double salesPersonPCT4 { get; set; }
        public double salesPersonPCT5 { get; set; }

        public string currency { get; set; }
        public int docDecimal { get; set; }
        /// <summary>
        /// Defaults to an empty string instead of null, so a new header that is saved without this
        /// value stores an empty string.
        /// </summary>
        public string originOrderNo { get; set; } = string.Empty;
        /// <summary>
        /// Same empty-string default as originOrderNo.
        /// </summary>
        public string originDocNo { get; set; } = string.Empty;
        public double tax { get; set; }
        public double estimateTax { get; set; }
        public double subtotal { get; set; }
        public double estimateSubtotal { get; set; }
        public double totalQty { get; set; }
        public double total { get; set; }
        public double estimateTotal { get; set; }
        public double balance { get; set; }
        public double estimateBalance { get; set; }
        public double changes { get; set; }
        public double estimateChanges { get; set; }
        public int postFlag { get; set; }
        public bool hadEdited { get; set; }

        public string invoice_orderNo { get; set; }
        public string invoice_shipNo { get; set; }

        public string invInfo_orderNo { get; set; }



        /// <summary>
        /// Recomputed on every read by CheckDiffAfterPost; the empty setter throws away any
        /// assigned value, including one read back from the table if sqlite-net maps this property
        /// as a column.
        /// </summary>
        public bool DiffAfterPost
        {
            get
            {
                return CheckDiffAfterPost();
            }
            set
            {}
        }
        /// <summary>
        /// Shows estimateTotal minus total, rounded to docDecimal places by Utility; for example,
        /// an estimate of 120 against a total of 100 gives 20 in that format, and a lower estimate
        /// gives a negative figure.
        /// </summary>
        public string DiffAmt
        {
            get
            {
                return Utility.GetFormattedNumber((estimateTotal - total), docDecimal);
            }
            set
            { }
        }

        public double taxTotalAll { get; set; }
        public double netTotalAll { get; set; }
        public double totalAll { get; set; }
        public double subTotalBeforeDisc { get; set; }
        public double estimateSubTotalBeforeDisc { get; set; }
        public decimal estimateDocDiscPer { get; set; }
        public decimal estimateDocDiscAmt { get; set; }
        

        public bool onHold { get; set; }

        /// <summary>
        /// [Ignore] keeps this out of the table; it exists only for display, red while onHold is
        /// set and black otherwise.
        /// </summary>
        [Ignore]
        public Xamarin.Forms.Color OnHoldColor
        {
            get
            {
                if (onHold)
                {
                    return Xamarin.Forms.Color.Red;
                }
                else
                {
                    return Xamarin.Forms.Color.Black;
                }
            }
            set
            { }
        }
        
        /// <summary>
        /// Visible only when PostFailMessage holds text; since that message defaults to an empty
        /// string, a fresh header reports false.
        /// </summary>
        [Ignore]
        public bool PostErrBtnVisible
        {
            get
            {
                if (string.IsNullOrEmpty(PostFailMessage))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set
            {}
        }

        /// <summary>
        /// An empty string means no post failure is recorded; PostErrBtnVisible relies on this.
        /// </summary>
        public string PostFailMessage { get; set; } = string.Empty;

        /// <summary>
        /// CascadeOperation.All lets SQLiteNetExtensions' WithChildren calls read, insert and
        /// delete these children together with the header, matched through each child's ForeignKey
        /// to Pending.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public ObservableCollection<Pending_item> Pending_item { get; set; }
        /// <summary>
        /// Rows of a separate table, held in their own collection apart from Pending_item.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public ObservableCollection<Pending_item_deleted> removedItems { get; set; }
        /// <summary>
        /// Pending_item_added rows, linked to this header through their pendingNo column.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public ObservableCollection<Pending_item_added> addedItems { get; set; }
        /// <summary>
        /// Payments use a List rather than an ObservableCollection.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Pending_PaymentInfo> payments { get; set; }

        public Pending()
        {
        }

        /// <summary>
        /// Returns true only when the document is posted and at least one of four pairs differs:
        /// subtotal before discount, subtotal, tax or total against its estimate. An unposted
        /// document always yields false, however far the figures differ.
        /// </summary>
        private bool CheckDiffAfterPost()
        {
            bool result = false;

            // The pairs are compared through their default ToString text, so 10.5 and 10.50 match
            // because both print as "10.5".
            if (subTotalBeforeDisc.ToString() != estimateSubTotalBeforeDisc.ToString())
            {
                result = true;
            }

            if (subtotal.ToString() != estimateSubtotal.ToString())
            {
                result = true;
            }

            if (tax.ToString() != estimateTax.ToString())
            {
                result = true;
            }

            if (total.ToString() != estimateTotal.ToString())
            {
                result = true;
            }

            // The four checks only set a flag; the posted state decides at the end whether that
            // flag is returned.
            if (result && posted)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the caller's SQL text as given and maps the rows onto Pending. A failed query and a
        /// failed Open both give an empty list, so a caller cannot tell an error from an empty
        /// result.
        /// </summary>
        public static List<Pending> Query(string dataBasePath, string query)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    // syncer is shared with the other helpers in this document, so only one of
                    // them uses Db at a time.
                    lock (syncer)
                    {

                        return Db.Query<Pending>(query);

                    }
                }
                catch
                {
                    return new List<Pending>();
                }
                finally
                {
                    // Close runs in finally, so the database is closed after both a normal return
                    // and a caught exception.
                    Close();
                }
            }
            else
            {
                return new List<Pending>();
            }
        }

        /// <summary>
        /// Creates the Pending table in the given file; it returns false only when Open fails.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<Pending>();
                Close();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Tells whether a header with this pendingNo exists. A failed Open or query leaves the
        /// list empty, so false can mean either "absent" or "unreadable".
        /// </summary>
        public static bool existed(string dataBasePath, string pendingNo)
        {
            List<Pending> result = new List<Pending>();
            bool returnresult = false;
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        // The key is passed as a bound parameter, not pasted into the SQL text.
                        result = Db.Query<Pending>("select * from Pending where pendingNo = ?", pendingNo);
                    }
                }
                catch
                {
                    result = new List<Pending>();
                }
                finally
                {
                    Close();
                }
            }
            if (result.Count != 0)
            {
                returnresult = true;
            }
            else
            {
                returnresult = false;
            }
            return returnresult;
        }
        /// <summary>
        /// Loads one header by primary key; the relationship collections are not requested here.
        /// sqlite-net's Get throws when no row matches, and the catch turns that into null.
        /// </summary>
        public static Pending Get(string dataBasePath, string pendingNo)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        return Db.Get<Pending>(pendingNo);
                    }
                }
                catch
                {
                    return null;
                }
                finally
                {
                    Close();
                }
            }
            else
                return null;
        }
        /// <summary>
        /// Removes the header through SQLObjBase's generic Delete; the result is true once Open
        /// succeeds and says nothing about whether a row was found.
        /// </summary>
        public static bool Delete(string dataBasePath, string pendingNo)
        {
            if (Open(dataBasePath))
            {
                Delete<Pending>(dataBasePath, pendingNo);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Every class here builds the same file name, company-user-pending.db under
        /// LocalApplicationData, so all their tables live in one database per company and user; for
        /// company C and user U the file is C-U-pending.db.
        /// </summary>
        public static string dbpath()
        {
            string dbname = WS.currentCompanyName + "-" + WS.currentUser + "-pending" + ".db";
            // Path.Combine is given a single, already joined string, so it returns that string
            // unchanged.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbname);
        }
        /// <summary>
        /// Returns the next document number for a stage, shaped as user, a two-character series
        /// tag, the date as yyyyMMdd and a four-digit counter. Each series keeps its counter under
        /// its own Properties key, so orders and invoices count separately. The database is opened
        /// and syncer taken although no table is read, which keeps numbering in step with the other
        /// helpers that lock syncer.
        /// </summary>
        public static string GetPendingNo(string dataBasePath, int postFlag, int currentStage)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        string pendingkeyname = string.Empty;
                        string type = string.Empty;
                        string pendingprekey = "";
                        string year = DateTime.Now.Year.ToString();
                        // Month and day are padded to two digits, so 3 becomes "03" while 11 stays
                        // "11", which keeps the date part eight characters long.
                        string month = (DateTime.Now.Month < 10 ? "0" + DateTime.Now.Month.ToString() : DateTime.Now.Month.ToString());
                        string day = (DateTime.Now.Day < 10 ? "0" + DateTime.Now.Day.ToString() : DateTime.Now.Day.ToString());


                        // postFlag -1 picks numbering from the SALE_STAGE_* constants; any other
                        // value uses the INQ_STAGE_* set. A stage that matches none of them leaves
                        // the key name and tag empty, which still produces a number under the bare
                        // company-user key.
                        if (postFlag == -1)
                        {
                            if (currentStage == Utility.SALE_STAGE_QUOTATION)
                            {
                                pendingkeyname = nameof(Pending_QuotationNo);
                                type = "_Q";
                            }
                            else if (currentStage == Utility.SALE_STAGE_ORDER)
                            {
                                pendingkeyname = nameof(Pending_OrderNo);
                                type = "_O";
                            }
                            else if (currentStage == Utility.SALE_STAGE_SHIPMENT)
                            {
                                pendingkeyname = nameof(Pending_ShipmentNo);
                                type = "_S";
                            }
                            else if (currentStage == Utility.SALE_STAGE_INVOICE)
                            {
                                pendingkeyname = nameof(Pending_InvoiceNo);
                                type = "_I";
                            }
                        }
                        else
                        {
                            if (currentStage == Utility.INQ_STAGE_SHIP)
                            {
                                pendingkeyname = nameof(Pending_ShipmentNo);
                                type = "_S";
                            }
                            else if (currentStage == Utility.INQ_STAGE_INVOICE || currentStage == Utility.INQ_STAGE_SHIP_INVOICE)
                            {
                                pendingkeyname = nameof(Pending_InvoiceNo);
                                type = "_I";
                            }
                            else if (currentStage == Utility.INQ_STAGE_ORDER)
                            {
                                pendingkeyname = nameof(Pending_OrderNo);
                                type = "_O";
                            }
                        }
                        // The counter key joins company, user and the name of the PendingNoKey
                        // member, so each company, user and series has its own counter.
                        string key = WS.currentCompanyName + "-" + WS.currentUser + pendingkeyname;
                        string tail = "1";
                        // Starting value when no counter is stored yet: the counter "1" padded to
                        // "0001", giving user, tag, today's yyyyMMdd, then 0001.
                        pendingprekey = WS.currentUser + type + year + month + day + (tail.PadLeft(4, '0'));
                        if (Application.Current.Properties.ContainsKey(key))
                        {
                            // Once a counter exists, the whole stored string is reused, date
                            // included, and only the last four characters change; today's date is
                            // read only when no value is stored.
                            pendingprekey = Application.Current.Properties[key].ToString();
                            // Worked example: a stored number ending in 0041 gives 41 + 1 = 42,
                            // padded to 0042. At 9999 the sum is 10000, and PadLeft does not
                            // shorten a five-digit value, so the number gains a character.
                            string x = Convert.ToString(Convert.ToInt32(pendingprekey.Substring(pendingprekey.Length - 4)) + 1);

                            pendingprekey = pendingprekey.Substring(0, pendingprekey.Length - 4) + (x.PadLeft(4, '0'));

                        }
                        // The new number is stored before it is returned, so the next call
                        // continues from it.
                        Application.Current.Properties[key] = pendingprekey;
                        // SavePropertiesAsync writes Properties to storage so the counters remain
                        // after a restart.
                        Application.Current.SavePropertiesAsync();
                        return pendingprekey;
                    }
                }
                catch
                {
                    return null;
                }
                finally
                {
                    Close();
                }
            }
            else
                return null;
        }
        /// <summary>
        /// Same numbering scheme as GetPendingNo, but fixed to the payment series with tag _P and
        /// its own counter key, so payment numbers never draw from a document series counter.
        /// </summary>
        public static string GetPendingNoForPaymentOnly(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        string pendingkeyname = string.Empty;
                        string type = string.Empty;
                        string pendingprekey = "";
                        
                        string year = DateTime.Now.Year.ToString();
                        string month = (DateTime.Now.Month < 10 ? "0" + DateTime.Now.Month.ToString() : DateTime.Now.Month.ToString());
                        string day = (DateTime.Now.Day < 10 ? "0" + DateTime.Now.Day.ToString() : DateTime.Now.Day.ToString());


                        
                        pendingkeyname = nameof(Pending_PaymentNo);
                        type = "_P";
                        
                        string key = WS.currentCompanyName + "-" + WS.currentUser + pendingkeyname;
                        string tail = "1";
                        // First payment number for a company and user: user, _P, today's yyyyMMdd,
                        // then 0001.
                        pendingprekey = WS.currentUser + type + year + month + day + (tail.PadLeft(4, '0'));
                        if (Application.Current.Properties.ContainsKey(key))
                        {
                            pendingprekey = Application.Current.Properties[key].ToString();
                            // Increments the last four digits of the stored number, for example
                            // 0007 to 0008, keeping the stored prefix and its date.
                            string x = Convert.ToString(Convert.ToInt32(pendingprekey.Substring(pendingprekey.Length - 4)) + 1);

                            pendingprekey = pendingprekey.Substring(0, pendingprekey.Length - 4) + (x.PadLeft(4, '0'));

                        }
                        Application.Current.Properties[key] = pendingprekey;
                        Application.Current.SavePropertiesAsync();
                        return pendingprekey;
                    }
                }
                catch
                {
                    return null;
                }
                finally
                {
                    Close();
                }
            }
            else
                return null;
        }
    }
    /// <summary>
    /// One line of a document, stored in the Pending_item table, with lot and serial detail held in
    /// cascading child lists.
    /// </summary>
    public class Pending_item : SQLObjBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        /// <summary>
        /// The property is named pendingid but the column is pendingNo, so the raw SQL in this
        /// class filters on pendingNo.
        /// </summary>
        [Column("pendingNo")]
        [ForeignKey(typeof(Pending))]
        public string pendingid { get; set; }
        /// <summary>
        /// Goes with pendingNo, lineNo and ordUniq in the lookup done by the four-argument existed,
        /// and with location and uom in existedfornewdoc.
        /// </summary>
        public string itemNo { get; set; }
        public string description { get; set; }
        public string location { get; set; }
        /// <summary>
        /// Defaults to an empty string, so a line saved without a value is still matched by the
        /// lineNo = ? test in existed when an empty string is passed.
        /// </summary>
        public string lineNo { get; set; } = string.Empty;
        public string uom { get; set; }
        public string puom { get; set; }
        public double quantity { get; set; }
        public double outStandingQty { get; set; }
        public string discount { get; set; }
        /// <summary>
        /// discount is kept as text; this getter reformats it through Utility every time it is
        /// read, and the empty setter ignores assigned values.
        /// </summary>
        public string discountFMT
        {
            get
            {
                return Utility.GetFormatedNumber_fromString(discount);
            }
            set
            { }
        }
        /// <summary>
        /// Text-valued like discount, shown through discountAmtFMT.
        /// </summary>
        public string discountAmt { get; set; }
        public string discountAmtFMT
        {
            get
            {
                return Utility.GetFormatedNumber_fromString(discountAmt);
            }
            set
            { }
        }
        public double unitPrice { get; set; }
        public double amount { get; set; }
        /// <summary>
        /// Formats amount with Utility's default number format; unitPriceFMT instead uses a
        /// per-line count of decimals.
        /// </summary>
        public string amountFMT
        {
            get
            {
                return Utility.GetFormatedNumber(amount);
            }
            set
            { }
        }
        public bool hasLot { get; set; }
        public bool hasSerial { get; set; }
        public double convertFactor { get; set; }
        public string ordUniq { get; set; }
        public bool Override { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Pending_serial> serialNo { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Pending_lot> lotNo { get; set; }

        public double ori_u_px { get; set; }
        public string comment { get; set; }
        public string itemType { get; set; }
        public int unitPriceDecimals { get; set; }
        /// <summary>
        /// Rounds unitPrice to unitPriceDecimals places for display, so the same price can show
        /// with different precision on different lines.
        /// </summary>
        public string unitPriceFMT
        {
            get
            {
                return Utility.GetFormattedNumber(unitPrice, unitPriceDecimals);
            }
            set
            { }
        }

        public bool isNew { get; set; }
        public string detailNo { get; set; }

        public bool isCompleted { get; set; }
        public string LinePriceList { get; set; }
        
        public bool IsKittingItem { get; set; }
        public string KittingNo { get; set; }

        public DateTime lineExpectedShipDate { get; set; }
        public string lineShipVia { get; set; }
        public double quantityCommit { get; set; }
        public bool lineDisAmtOver { get; set; }

        /// <summary>
        /// Starts the lot and serial lists empty so they are never null, even before any children
        /// are loaded.
        /// </summary>
        public Pending_item()
        {
            serialNo = new List<Pending_serial>();
            lotNo = new List<Pending_lot>();
        }
        /// <summary>
        /// Runs caller-supplied SQL against Pending_item; filter on the pendingNo column, not on
        /// the pendingid property name. An error gives an empty list, just as no match would.
        /// </summary>
        public static List<Pending_item> Query(string dataBasePath, string query)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {

                        return Db.Query<Pending_item>(query);

                    }
                }
                catch
                {
                    return new List<Pending_item>();
                }
                finally
                {
                    Close();
                }
            }
            else
            {
                return new List<Pending_item>();
            }
        }

        /// <summary>
        /// Creates the Pending_item table; it returns false only when Open fails.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<Pending_item>();
                Close();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks for a line by its auto-increment id; a failed Open or query reads as not found.
        /// </summary>
        public static bool existed(string dataBasePath, int id)
        {
            List<Pending_item> result = new List<Pending_item>();
            bool returnresult = false;
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        result = Db.Query<Pending_item>("select * from Pending_item where id = ?", id);
                    }
                }
                catch
                {
                    result = new List<Pending_item>();
                }
                finally
                {
                    Close();
                }
            }
            if (result.Count != 0)
            {
                returnresult = true;
            }
            else
            {
                returnresult = false;
            }
            return returnresult;
        }
        /// <summary>
        /// Finds a line by document, item, line number and ordUniq, and returns the id of the first
        /// match, or -1 when nothing matches or the lookup fails. With duplicates, the row order
        /// SQLite returns decides which id comes back.
        /// </summary>
        public static int existed(string dataBasePath, string pendingid, string itemNo, string lineNo, string ordUniq)
        {
            List<Pending_item> result = new List<Pending_item>();
            int returnresult = -1;
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        // All four values are bound parameters; a null argument becomes SQL NULL,
                        // and "= NULL" matches no row, so the result is -1.
                        result = Db.Query<Pending_item>("select * from Pending_item where pendingNo = ? and itemNo = ? and lineNo = ? and ordUniq = ?", pendingid, itemNo, lineNo,ordUniq);
                    }
                }
                catch
                {
                    result = new List<Pending_item>();
                }
                finally
                {
                    Close();
                }
            }
            if (result.Count != 0)
            {
                returnresult = result[0].id;
            }
            return returnresult;
        }

        /// <summary>
        /// Match used for new documents, by item, location and unit of measure instead of line
        /// number; returns the first matching id or -1.
        /// </summary>
        public static int existedfornewdoc(string dataBasePath, string pendingid, string itemNo, string location, string uom)
        {
            List<Pending_item> result = new List<Pending_item>();
            int returnresult = -1;
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        result = Db.Query<Pending_item>("select * from Pending_item where pendingNo = ? and itemNo = ? and location = ? and uom = ?", pendingid, itemNo, location,uom);
                    }
                }
                catch
                {
                    result = new List<Pending_item>();
                }
                finally
                {
                    Close();
                }
            }
            if (result.Count != 0)
            {
                returnresult = result[0].id;
            }
            return returnresult;
        }
        /// <summary>
        /// Loads one line by id; sqlite-net's Get throws when the id is missing, and that turns
        /// into null here.
        /// </summary>
        public static Pending_item Get(string dataBasePath, int id)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        return Db.Get<Pending_item>(id);
                    }
                }
                catch
                {
                    return null;
                }
                finally
                {
                    Close();
                }
            }
            else
                return null;
        }
        /// <summary>
        /// Deletes through SQLObjBase's generic Delete and reports true once Open succeeds, whether
        /// or not the id existed.
        /// </summary>
        public static bool Delete(string dataBasePath, int id)
        {
            if (Open(dataBasePath))
            {
                Delete<Pending_item>(dataBasePath, id);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Gives the same file as Pending.dbpath, so lines and headers sit in one database.
        /// </summary>
        public static string dbpath()
        {
            string dbname = WS.currentCompanyName + "-" + WS.currentUser + "-pending" + ".db";
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbname);
        }
    }
    /// <summary>
    /// Item rows kept in their own Pending_item_added table, linked to a header by pendingNo. The
    /// class repeats most of Pending_item's columns and helpers, without the outstanding quantity,
    /// price-decimal, kitting, completion and line shipping fields.
    /// </summary>
    public class Pending_item_added : SQLObjBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        /// <summary>
        /// The property pendingid is stored in the pendingNo column, so the SQL in this class
        /// filters on pendingNo, as in Pending_item.
        /// </summary>
        [Column("pendingNo")]
        [ForeignKey(typeof(Pending))]
        public string pendingid { get; set; }
        public string itemNo { get; set; }
        public string description { get; set; }
        public string location { get; set; }
        public string lineNo { get; set; } = string.Empty;
        public string uom { get; set; }
        public string puom { get; set; }
        public double quantity { get; set; }
        public string discount { get; set; }
        public string discountFMT
        {
            get
            {
                return Utility.GetFormatedNumber_fromString(discount);
            }
            set
            { }
        }
        public string discountAmt { get; set; }
        public string discountAmtFMT
        {
            get
            {
                return Utility.GetFormatedNumber_fromString(discountAmt);
            }
            set
            { }
        }
        public double unitPrice { get; set; }
        public double amount { get; set; }
        public string amountFMT
        {
            get
            {
                return Utility.GetFormatedNumber(amount);
            }
            set
            { }
        }
        public bool hasLot { get; set; }
        public bool hasSerial { get; set; }
        public double convertFactor { get; set; }
        public string ordUniq { get; set; }
        public bool Override { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Pending_serial> serialNo { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Pending_lot> lotNo { get; set; }

        public double ori_u_px { get; set; }
        public string comment { get; set; }
        public string itemType { get; set; }

        /// <summary>
        /// Sets the lot and serial lists to empty lists so they are non-null before any children
        /// are loaded.
        /// </summary>
        public Pending_item_added()
        {
            serialNo = new List<Pending_serial>();
            lotNo = new List<Pending_lot>();
        }
        /// <summary>
        /// Runs caller-supplied SQL against Pending_item_added; an error returns an empty list, the
        /// same as no match.
        /// </summary>
        public static List<Pending_item_added> Query(string dataBasePath, string query)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {

                        return Db.Query<Pending_item_added>(query);

                    }
                }
                catch
                {
                    return new List<Pending_item_added>();
                }
                finally
                {
                    Close();
                }
            }
            else
            {
                return new List<Pending_item_added>();
            }
        }

        /// <summary>
        /// Creates the Pending_item_added table; it returns false only when Open fails.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<Pending_item_added>();
                Close();
                return true;
            }
            return false;
        }
        /// <summary>
        /// True when a row with this id exists; a failed Open or query returns false.
        /// </summary>
        public static bool existed(string dataBasePath, int id)
        {
            List<Pending_item_added> result = new List<Pending_item_added>();
            bool returnresult = false;
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        result = Db.Query<Pending_item_added>("select * from Pending_item_added where id = ?", id);
                    }
                }
                catch
                {
                    result = new List<Pending_item_added>();
                }
                finally
                {
                    Close();
                }
            }
            if (result.Count != 0)
            {
                returnresult = true;
            }
            else
            {
                returnresult = false;
            }
            return returnresult;
        }
        /// <summary>
        /// Same four-field lookup as Pending_item.existed, but against Pending_item_added; returns
        /// the first matching id or -1.
        /// </summary>
        public static int existed(string dataBasePath, string pendingid, string itemNo, string lineNo, string ordUniq)
        {
            List<Pending_item_added> result = new List<Pending_item_added>();
            int returnresult = -1;
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        result = Db.Query<Pending_item_added>("select * from Pending_item_added where pendingNo = ? and itemNo = ? and lineNo = ? and ordUniq = ?", pendingid, itemNo, lineNo,ordUniq);
                    }
                }
                catch
                {
                    result = new List<Pending_item_added>();
                }
                finally
                {
                    Close();
                }
            }
            if (result.Count != 0)
            {
                returnresult = result[0].id;
            }
            return returnresult;
        }

        /// <summary>
        /// Lookup by item, location and unit of measure within one document; returns the first
        /// matching id or -1 on no match or error.
        /// </summary>
        public static int existedfornewdoc(string dataBasePath, string pendingid, string itemNo, string location, string uom)
        {
            List<Pending_item_added> result = new List<Pending_item_added>();
            int returnresult = -1;
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        result = Db.Query<Pending_item_added>("select * from Pending_item_added where pendingNo = ? and itemNo = ? and location = ? and uom = ?", pendingid, itemNo, location, uom);
                    }
                }
                catch
                {
                    result = new List<Pending_item_added>();
                }
                finally
                {
                    Close();
                }
            }
            if (result.Count != 0)
            {
                returnresult = result[0].id;
            }
            return returnresult;
        }
        /// <summary>
        /// Loads a row by id; a missing id makes Db.Get throw, which comes back as null.
        /// </summary>
        public static Pending_item_added Get(string dataBasePath, int id)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        return Db.Get<Pending_item_added>(id);
                    }
                }
                catch
                {
                    return null;
                }
                finally
                {
                    Close();
                }
            }
            else
                return null;
        }
        /// <summary>
        /// Reports true once Open succeeds, whatever the generic Delete finds.
        /// </summary>
        public static bool Delete(string dataBasePath, int id)
        {
            if (Open(dataBasePath))
            {
                Delete<Pending_item_added>(dataBasePath, id);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Gives the same company-user-pending.db path as the other two classes.
        /// </summary>
        public static string dbpath()
        {
            string dbname = WS.currentCompanyName + "-" + WS.currentUser + "-pending" + ".db";
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbname);
        }
    }
}
