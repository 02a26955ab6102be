/*
 * Maps one customer in the OfflineCustomer SQLite table: billing address, contacts, currency
 * formatting, credit and balance amounts, tax class codes, and up to five salespersons with their
 * split percentages. Its ship-to addresses live in OffLocDetail rows, linked through customerId.
 * The one-to-many relation with cascade on all operations lets SQLiteNetExtensions read and write
 * the customer and its locations together. The class itself only creates the table and builds the
 * per-company, per-user database path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SalesAnywhere.Model.OfflineClass
{
    public class OfflineCustomer : SQLObjBase
    {
        /// <summary>
        /// The customer id is the natural primary key, not auto-incremented, so inserting the same
        /// id twice conflicts.
        /// </summary>
        [PrimaryKey]
        public string customerId { get; set; }
        public string customerName { get; set; }
        public string custType { get; set; }
        /// <summary>
        /// A public field rather than a property; sqlite-net maps properties to columns, so this
        /// flag is not stored in the table.
        /// </summary>
        public bool ShipLocEdited;

        public string averageDaysPay { get; set; }
        public string cityName { get; set; }

        public string acctSet { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string address4 { get; set; }
        public string state { get; set; }
        public string postal { get; set; }
        public string country { get; set; }
        public string contactName { get; set; }
        public string telephone { get; set; }
        public string fax { get; set; }
        public string currency { get; set; }
        public string decimals { get; set; }
        public string priceList { get; set; }
        public string defaultList { get; set; }
        public string thousandSeparator { get; set; }
        public string decimalSeparator { get; set; }
        public string currencySymbol { get; set; }
        public string terms { get; set; }
        public string Territory { get; set; }
        public string companyEmail { get; set; }
        public string contactEmail { get; set; }
        public bool hasSetCreditLimit { get; set; }
        public double amtOfCreditLimit { get; set; }
        public string shipmentName { get; set; }
        public string shipmentAddress1 { get; set; }
        public string shipmentAddress2 { get; set; }
        public string shipmentAddress3 { get; set; }
        public string shipmentAddress4 { get; set; }
        public string shipmentCity { get; set; }
        public string shipmentState { get; set; }
        public string shipmentPostal { get; set; }
        public string shipmentCountry { get; set; }
        public string description { get; set; }

        public string IDTAXREGI1 { get; set; }
        public double AMTBALDUET { get; set; }
        public double AMTBALDUEH { get; set; }
        public double AMTTOTCUST { get; set; }
        public string taxGroup { get; set; }
        public string defShipVia { get; set; }
        public int TaxClassCode1 { get; set; }
        public int TaxClassCode2 { get; set; }
        public int TaxClassCode3 { get; set; }
        public int TaxClassCode4 { get; set; }
        public int TaxClassCode5 { get; set; }
        public int SWHOLD { get; set; }
        public string IDNATACCT { get; set; }
        public double AMTBALCUST { get; set; }
        public double AMTARPEND { get; set; }
        public double AMTOEPEND { get; set; }
        public double AMTXXPEND { get; set; }
        public double AMTTOTACCT { get; set; }
        public string CTACPHONE { get; set; }
        public string CTACFAX { get; set; }
        public string CODESLSP1 { get; set; }
        public string CODESLSP2 { get; set; }
        public string CODESLSP3 { get; set; }
        public string CODESLSP4 { get; set; }
        public string CODESLSP5 { get; set; }
        public string SALESNAME1 { get; set; }
        public string SALESNAME2 { get; set; }
        public string SALESNAME3 { get; set; }
        public string SALESNAME4 { get; set; }
        public string SALESNAME5 { get; set; }
        public double PCTSASPLT1 { get; set; }
        public double PCTSASPLT2 { get; set; }
        public double PCTSASPLT3 { get; set; }
        public double PCTSASPLT4 { get; set; }
        public double PCTSASPLT5 { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, so a new customer has a non-null payment
        /// code until one is set.
        /// </summary>
        public string defaultPaymentCode { get; set; } = string.Empty;


        /// <summary>
        /// Filled from OffLocDetail rows whose customerId matches this key. The cascade only
        /// applies through the SQLiteNetExtensions WithChildren calls; plain insert or get leaves
        /// it untouched.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)] public List<OffLocDetail> shipLocation { get; set; }


        public OfflineCustomer()
        {
            // Starts the list empty so a new customer never has a null shipLocation.
            shipLocation = new List<OffLocDetail>();
        }


        /// <summary>
        /// Returns false only when Open fails. It creates only this table; OffLocDetail has its own
        /// CreateTables.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OfflineCustomer>();
                Close();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Company and user names form the file name under local application data.
        /// </summary>
        public static string dbpath()
        {
            string dbName = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            var dbPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbName);

            return dbPath;
        }


    }
}
