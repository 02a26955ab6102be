/*
 * Keeps the app's offline state in local SQLite files. It deletes a pending document with its
 * serial, lot, item and payment rows, reads and writes the per-user download record that decides
 * whether offline data is still valid, and rebuilds the selected customer from offline tables. It
 * also merges pay-before-post payments recorded against an order, its shipments and its invoices
 * into the current sale. Each method that reads or writes the database opens its own connection
 * and closes it before opening the next, so no connection outlives a call. The download and sale
 * methods key their data on WS.currentCompanyName and WS.currentUser, so both must be set before
 * those methods run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.OfflineClass;
using SQLite;
using SQLiteNetExtensions.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {
        /// <summary>
        /// clear pending, pending related recored by pending doc number
        /// </summary>
        public static async Task ClearOnePendingDocAndRelatedPayment(string pendingNo)
        {
            //clear serial
            var conn = new SQLiteConnection(Pending_serial.dbpath(), true);
            // Child rows are matched on pendingid and deleted one by one by their key; when
            // nothing matches, the loop is skipped and the connection is just closed.
            var sList = conn.Table<Pending_serial>().Where(x => x.pendingid == pendingNo).ToList();
            if (sList.Count > 0)
            {
                foreach (var s in sList)
                {
                    conn.Delete<Pending_serial>(s.lineid);
                }
            }
            conn.Close();
            //clear lot
            conn = new SQLiteConnection(Pending_lot.dbpath(), true);
            var lList = conn.Table<Pending_lot>().Where(x => x.pendingid == pendingNo).ToList();
            if (lList.Count > 0)
            {
                foreach (var l in lList)
                {
                    conn.Delete<Pending_lot>(l.lineid);
                }
            }
            conn.Close();
            //clear item added record
            Pending_item_added.CreateTables(Pending_item_added.dbpath());
            conn = new SQLiteConnection(Pending_item_added.dbpath(), true);
            var addedList = conn.Table<Pending_item_added>().Where(x => x.pendingid == pendingNo).ToList();
            if (addedList.Count > 0)
            {
                foreach (var a in addedList)
                {
                    conn.Delete<Pending_item_added>(a.id);
                }
            }
            conn.Close();


            //clear item changed record
            Pending_item_deleted.CreateTables(Pending_item_deleted.dbpath());
            conn = new SQLiteConnection(Pending_item_deleted.dbpath(), true);
            var delList = conn.Table<Pending_item_deleted>().Where(x => x.pendingid == pendingNo).ToList();
            if (delList.Count > 0)
            {
                foreach (var d in delList)
                {
                    conn.Delete<Pending_item_deleted>(d.id);
                }
            }
            conn.Close();


            //clear item record
            conn = new SQLiteConnection(Pending_item.dbpath(), true);
            var itemList = conn.Table<Pending_item>().Where(x => x.pendingid == pendingNo).ToList();
            if (itemList.Count > 0)
            {
                foreach (var a in itemList)
                {
                    conn.Delete<Pending_item>(a.id);
                }
            }
            conn.Close();

            //clear payment before post record
            conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
            // Only payments already saved against this pending document are removed. Rows still
            // marked isNew, and rows whose DocNo is empty or the literal "N/A", stay in the table.
            var payList = conn.Table<Pending_PaymentInfo>().Where(x => x.pendingDoc == pendingNo && x.isNew == false && string.IsNullOrEmpty(x.DocNo) == false && x.DocNo != "N/A").ToList();
            HashSet<string> masterNoForDeleteSet = new HashSet<string>();
            if (payList.Count > 0)
            {
                foreach (var p in payList)
                {
                    masterNoForDeleteSet.Add(p.pendingid);
                    conn.Delete<Pending_PaymentInfo>(p.id);
                }
            }
            conn.Close();
            // A master is deleted only when no payment row still points to it. For example, a
            // master with one row for this document and one for another keeps its Pending record,
            // because the second row remains after the loop above.
            foreach (var payPendingID in masterNoForDeleteSet)
            {
                conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                var paymasterList = conn.Table<Pending_PaymentInfo>().Where(x => x.pendingid == payPendingID).ToList();
                conn.Close();
                // The query returns an empty list rather than null when nothing matches, so the
                // Count test is what decides the deletion.
                if (paymasterList == null || paymasterList.Count == 0)
                {
                    conn = new SQLiteConnection(Pending.dbpath(), true);
                    conn.Delete<Pending>(payPendingID);
                    conn.Close();
                }
            }

            //clear current pending
            conn = new SQLiteConnection(Pending.dbpath(), true);
            conn.Delete<Pending>(pendingNo);
            conn.Close();
        }

        /// <summary>
        /// clear pending payment record
        /// </summary>
        public static async Task ClearOneMasterPaymentRecord(string payPendingNo)
        {
            // Only the Pending row keyed by payPendingNo is deleted; payment rows that reference
            // it are left untouched.
            var conn = new SQLiteConnection(Pending.dbpath(), true);
            conn.Delete<Pending>(payPendingNo);
            conn.Close();
        }

        /// <summary>
        /// Returns the newest request record for the current company and user, ordered by
        /// RequestTime, or null when there is none. CreateTable first creates the table if it is
        /// missing, so a first run gets null instead of a missing-table error.
        /// </summary>
        public static UserDbInfo getLastRequest()
        {
            var conn = new SQLiteConnection(UserDbInfo.dbpath(), true);
            conn.CreateTable<UserDbInfo>();
            string sql = "Select * From UserDbInfo where cmpName = ? AND userId = ? Order by RequestTime DESC Limit 1";

            // The two values bind in order to the two ? placeholders, company first and then user.
            UserDbInfo result = conn.Query<UserDbInfo>(sql, WS.currentCompanyName, WS.currentUser).FirstOrDefault();
            conn.Close();

            return result;
        }

        /// <summary>
        /// The key is the company name joined directly to the user name, the same key that
        /// getDownloadTime and DBVaild use. Only an existing record is updated; nothing is inserted
        /// when no record matches.
        /// </summary>
        public static void SetDownloadTime(DateTime requestDateTime, int period)
        {
            string userDbUuid = WS.currentCompanyName + WS.currentUser;
            var conn = new SQLiteConnection(UserDbVension.dbpath(), true);
            conn.CreateTable<UserDbVension>();

            var dbVension = conn.Table<UserDbVension>().Where(x => x.UuId == userDbUuid).FirstOrDefault();

            if (dbVension != null)
            {
                dbVension.DownloadDate = requestDateTime;
                dbVension.period = period;
                conn.Update(dbVension);
            }
            conn.Close();
        }

        /// <summary>
        /// Returns the current user's download record, or null when none has been stored.
        /// </summary>
        public static UserDbVension getDownloadTime()
        {
            string userDbUuid = WS.currentCompanyName + WS.currentUser;
            var conn = new SQLiteConnection(UserDbVension.dbpath(), true);
            conn.CreateTable<UserDbVension>();
            UserDbVension dbVension = conn.Table<UserDbVension>().Where(x => x.UuId == userDbUuid).FirstOrDefault();
            conn.Close();
            return dbVension;
        }

        /// <summary>
        /// Offline data counts as valid while today falls within the period days that start on the
        /// download day.
        /// </summary>
        public static bool DBVaild()
        {
            bool isVaild = false;
            string userDbUuid = WS.currentCompanyName + WS.currentUser;
            var conn = new SQLiteConnection(UserDbVension.dbpath(), true);
            conn.CreateTable<UserDbVension>();
            var dbVension = conn.Table<UserDbVension>().Where(x => x.UuId == userDbUuid).FirstOrDefault();

            conn.Close();
            if (dbVension != null)
            {
                DateTime downloadDate = dbVension.DownloadDate;
                // The last valid day is the download date plus period minus one, with the time of
                // day dropped. For a period of 3, a download today gives days = 2. A download two
                // days ago gives 0 and is still valid, while one three days ago gives -1 and
                // fails.
                downloadDate = downloadDate.AddDays(dbVension.period - 1);
                downloadDate = downloadDate.Date;
                int days = downloadDate.Subtract(DateTime.Today).Days;
                // The upper bound rejects download dates after today: with a period of 3, a
                // download dated tomorrow gives days = 3. A period of 0 or less never passes,
                // because no days value can be both at least 0 and below it.
                if (days >= 0 && days < dbVension.period)
                {
                    isVaild = true;
                }
            }

            return isVaild;
        }


        /// <summary>
        /// Builds a Customer from the offline customer row and its ship-to locations and stores it
        /// in Utility.selectedCustomer. The customer must exist offline, because f is dereferenced
        /// below without a null check.
        /// </summary>
        public static void SetUtilitySelectedCustomer(string customerID)
        {
            var conn = new SQLiteConnection(OfflineCustomer.dbpath(), true);
            OfflineCustomer f = conn.Table<OfflineCustomer>().Where(x => x.customerId == customerID).FirstOrDefault();
            conn.Close();
            conn = new SQLiteConnection(OffLocDetail.dbpath(), true);
            List<OffLocDetail> shipList = conn.Table<OffLocDetail>().Where(x => x.customerId == customerID).ToList();
            conn.Close();

            Customer t = new Customer();

            t.customerId = f.customerId;
            t.customerName = f.customerName;
            t.custType = f.custType;
            t.averageDaysPay = f.averageDaysPay;
            t.cityName = f.cityName;


            t.acctSet = f.acctSet;


            t.address1 = f.address1;
            t.address2 = f.address2;
            t.address3 = f.address3;
            t.address4 = f.address4;


            t.state = f.state;
            t.postal = f.postal;
            t.country = f.country;
            t.contactName = f.contactName;
            // The shipment contact takes the customer's main contact name.
            t.shipmentContact = f.contactName;
            t.telephone = f.telephone;
            t.fax = f.fax;


            t.currency = f.currency;
            t.decimals = f.decimals;
            t.priceList = f.priceList;
            t.defaultList = f.defaultList;
            t.thousandSeparator = f.thousandSeparator;
            t.decimalSeparator = f.decimalSeparator;
            t.currencySymbol = f.currencySymbol;


            t.terms = f.terms;
            t.Territory = f.Territory;

            t.companyEmail = f.companyEmail;
            t.contactEmail = f.contactEmail;


            t.shipmentName = f.shipmentName;
            t.shipmentAddress1 = f.shipmentAddress1;
            t.shipmentAddress2 = f.shipmentAddress2;
            t.shipmentAddress3 = f.shipmentAddress3;
            t.shipmentAddress4 = f.shipmentAddress4;
            t.shipmentCity = f.shipmentCity;
            t.shipmentState = f.shipmentState;
            t.shipmentPostal = f.shipmentPostal;
            t.shipmentCountry = f.shipmentCountry;

            t.description = f.description;

            t.cityName = f.cityName;
            t.state = f.state;
            t.postal = f.postal;
            t.country = f.country;

            t.fax = f.fax;


            t.terms = f.terms;


            t.custType = f.custType;
            t.Territory = f.Territory;
            t.companyEmail = f.companyEmail;
            t.contactEmail = f.contactEmail;

            t.hasSetCreditLimit = f.hasSetCreditLimit;
            t.amtOfCreditLimit = f.amtOfCreditLimit;
            t.amtOfBalance = f.AMTTOTCUST;
            t.defShipVia = f.defShipVia;


            // taxGroup, and defaultPaymentCode below, are copied only when non-empty. An empty
            // offline value leaves the Customer's own initial value in place.
            if (!string.IsNullOrEmpty(f.taxGroup))
            {
                t.taxGroup = f.taxGroup;
            }
            t.TaxClassCode1 = f.TaxClassCode1;
            t.TaxClassCode2 = f.TaxClassCode2;
            t.TaxClassCode3 = f.TaxClassCode3;
            t.TaxClassCode4 = f.TaxClassCode4;
            t.TaxClassCode5 = f.TaxClassCode5;

            t.onHold = Convert.ToBoolean(f.SWHOLD);

            if (!string.IsNullOrEmpty(f.defaultPaymentCode))
            {
                t.defaultPaymentCode = f.defaultPaymentCode;
            }
            t.NatAcctNo = f.IDNATACCT;
            t.OutARBalance = f.AMTBALCUST;
            t.ARPendBalance = f.AMTARPEND;
            t.OEPendBalance = f.AMTOEPEND;
            t.OtherPendBalance = f.AMTXXPEND;
            t.NatOutARBalance = f.AMTTOTACCT;


            t.salesPersonCode1 = f.CODESLSP1;
            t.salesPersonCode2 = f.CODESLSP2;
            t.salesPersonCode3 = f.CODESLSP3;
            t.salesPersonCode4 = f.CODESLSP4;
            t.salesPersonCode5 = f.CODESLSP5;
            t.salesPersonName1 = f.SALESNAME1;
            t.salesPersonName2 = f.SALESNAME2;
            t.salesPersonName3 = f.SALESNAME3;
            t.salesPersonName4 = f.SALESNAME4;
            t.salesPersonName5 = f.SALESNAME5;
            t.salesPersonPCT1 = f.PCTSASPLT1;
            t.salesPersonPCT2 = f.PCTSASPLT2;
            t.salesPersonPCT3 = f.PCTSASPLT3;
            t.salesPersonPCT4 = f.PCTSASPLT4;
            t.salesPersonPCT5 = f.PCTSASPLT5;
            t.ContactPhone = f.CTACPHONE;
            t.ContactFax = f.CTACFAX;
            // Each ship-to location becomes one LocationDetail, in the order the query returned
            // them. A customer without locations gets an empty list, not null.
            List<LocationDetail> cl = new List<LocationDetail>();
            foreach (OffLocDetail s in shipList)
            {
                LocationDetail l = new LocationDetail();
                l.Uniq = s.Uniq;
                l.customerId = s.customerId;
                l.locCode = s.locCode;
                l.address1 = s.address1;
                l.address2 = s.address2;
                l.address3 = s.address3;
                l.address4 = s.address4;
                l.city = s.city;
                l.state = s.state;
                l.postalCode = s.postalCode;
                l.country = s.country;
                l.description = s.description;
                l.telephone = s.telephone;
                l.fax = s.fax;
                l.email = s.email;
                l.contactName = s.contactName;
                l.contactPhone = s.contactPhone;
                l.contactFax = s.contactFax;
                l.contactEmail = s.contactEmail;
                cl.Add(l);
            }
            t.shipLocation = cl;

            Utility.selectedCustomer = t;
        }

        /// <summary>
        /// Adds to Sale.invInfo.payments the pay-before-post payments stored offline for each
        /// document of the order behind the current sale: the order itself, its shipments and its
        /// invoices.
        /// </summary>
        public static void AddPendingPayment()
        {
            // Only stage codes 0 to 2 are handled, and only when the per-company, per-user
            // database file exists in local application data; otherwise the method changes
            // nothing.
            if (Sale.currentDocType >= 0 && Sale.currentDocType <= 2)
            {
                if (File.Exists(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), WS.currentCompanyName + "-" + WS.currentUser + ".db")))
                {
                    // refDoc becomes the order number that the current document comes from. A
                    // shipment or invoice finds it through its header row; if the header is
                    // missing, refDoc stays empty and the rest is skipped.
                    string refDoc = string.Empty;

                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                    {
                        refDoc = Sale.invoice.orderNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                    {
                        var conn = new SQLiteConnection(OffOESHIH.dbpath(), true);
                        // All shipment headers are loaded with their children and then filtered in
                        // memory by shipment number.
                        var offListHeader = conn.GetAllWithChildren<OffOESHIH>().Where(x => x.SHINUMBER == Sale.invoice.shipNo).FirstOrDefault();
                        if (offListHeader != null)
                        {
                            refDoc = offListHeader.ORDNUMBER;
                        }
                        conn.Close();

                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                    {

                        var conn = new SQLiteConnection(OffOESHIH.dbpath(), true);
                        var offListHeader = conn.GetAllWithChildren<OffOEINVH>().Where(x => x.INVNUMBER == Sale.invoice.invoiceNo).FirstOrDefault();
                        if (offListHeader != null)
                        {
                            refDoc = offListHeader.ORDNUMBER;
                        }
                        conn.Close();
                    }

                    if (!string.IsNullOrEmpty(refDoc))
                    {
                        // The union lists the order as TRANTP 0, each of its shipments as 1 and
                        // each of its invoices as 2, with DOCNUM holding that document's number.
                        // The joins keep shipments only when the order exists, and invoices only
                        // when both their shipment and the order exist. UNION also drops duplicate
                        // rows.
                        string SQLStatement =
                        "SELECT 0 AS TRANTP, a.ORDNUMBER as DOCNUM, a.INVNETNOTX, a.INVETAXTOT, a.INVNETWTX FROM OffOEORDH a WHERE a.ORDNUMBER = @refDoc UNION " +
                        "SELECT 1 AS TRANTP, a.SHINUMBER as DOCNUM, a.SHINETNOTX as INVNETNOTX, a.SHIETAXTOT as INVETAXTOT, a.SHINETWTX as INVNETWTX FROM OffOESHIH a INNER JOIN OffOEORDH c on c.ORDNUMBER = a.ORDNUMBER WHERE a.ORDNUMBER = @refDoc UNION " +
                        "SELECT 2 AS TRANTP, a.INVNUMBER as DOCNUM, a.INVNETNOTX, a.INVETAXTOT, a.INVNETWTX FROM OffOEINVH a INNER JOIN OffOESHIH c on c.SHINUMBER = a.SHINUMBER INNER JOIN OffOEORDH e on e.ORDNUMBER = c.ORDNUMBER WHERE a.ORDNUMBER = @refDoc ";

                        // The query runs through Microsoft.Data.Sqlite against the offline
                        // customer database file. The rows are loaded into a DataTable so the
                        // connection can close before the payment tables are read.
                        SqliteConnection Connection = new SqliteConnection("Data Source=" + OfflineCustomer.dbpath() + "");
                        SqliteCommand Command = new SqliteCommand(SQLStatement, Connection);
                        Command.Parameters.AddWithValue("@refDoc", refDoc);
                        Connection.Open();
                        SqliteDataReader rs = Command.ExecuteReader();
                        DataTable dt = new DataTable();
                        dt.Load(rs);
                        Connection.Close();

                        // The payment table must exist before the per-document lookups below query
                        // it.
                        Pending_PaymentInfo.CreateTables(Pending_PaymentInfo.dbpath());
                        foreach (DataRow dr in dt.Rows)
                        {
                            var conn1 = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
                            // Payments match when their pendingid contains "_P", their DocNo
                            // equals the trimmed DOCNUM, and payBeforePost is set.
                            var payinPendGp = conn1.GetAllWithChildren<Pending_PaymentInfo>().Where(x => x.pendingid.Contains("_P") && x.DocNo == dr["DOCNUM"].ToString().Trim() && x.payBeforePost == true).ToList();
                            conn1.Close();

                            foreach (var payinPend in payinPendGp)
                            {
                                // A payment without a number is always added as new, since there
                                // is nothing to match it on. A numbered payment is added as
                                // existing only when the sale does not already hold that number,
                                // so a number listed under both the order and its invoice appears
                                // once.
                                if (string.IsNullOrEmpty(payinPend.paymentNo))
                                {
                                    PaymentInfo nPay = new PaymentInfo();
                                    nPay.paymentNo = payinPend.paymentNo;
                                    nPay.paymentCode = payinPend.paymentCode;
                                    nPay.amount = payinPend.amount;
                                    nPay.paymentVsDocNo = payinPend.paymentVsDocNo;
                                    nPay.isNew = true;
                                    Sale.invInfo.payments.Add(nPay);
                                }
                                else if (Sale.invInfo.payments.Where(x => x.paymentNo == payinPend.paymentNo).FirstOrDefault() == null)
                                {
                                    PaymentInfo nPay = new PaymentInfo();
                                    nPay.paymentNo = payinPend.paymentNo;
                                    nPay.paymentCode = payinPend.paymentCode;
                                    nPay.amount = payinPend.amount;
                                    nPay.paymentVsDocNo = payinPend.paymentVsDocNo;
                                    nPay.isNew = false;
                                    Sale.invInfo.payments.Add(nPay);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks through the reader's schema rows for a column with exactly this name, case
        /// included, and returns false when none matches.
        /// </summary>
        public static bool SqlLiteReaderHasColumn(SqliteDataReader Reader, string ColumnName)
        {
            foreach (DataRow row in Reader.GetSchemaTable().Rows)
            {
                if (row["ColumnName"].ToString() == ColumnName)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Holds only static fields, so one set of customization values is shared by the whole process.
    /// </summary>
    class MainActivity
    {
        public static bool getCustomization;
        public static List<String> customizations;
        public static bool runCodeCustomization;
        public static string runCode;
    }
}
