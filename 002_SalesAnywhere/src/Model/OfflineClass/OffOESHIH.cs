/*
 * Holds a shipment header offline as one SQLite row keyed by SHIUNIQ. It refers to its order only
 * by the ORDNUMBER text, with no relation attribute. dbpath gives the per-company, per-user
 * database file from the session values in WS. CreateTables opens the given path through the base
 * class, creates the shipment table and closes the connection. A false result means Open failed
 * and no table was created.
 */
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.IO;

namespace SalesAnywhere.Model.OfflineClass
{
    /// <summary>
    /// SHIUNIQ is not auto-incremented, so the caller has to set each shipment's key and keep it
    /// unique.
    /// </summary>
    public class OffOESHIH : SQLObjBase
    {
        //SKEY
        [PrimaryKey]
        public long SHIUNIQ { get; set; }

        //SRCEFLD
        public string SHINUMBER { get; set; }

        public string ORDNUMBER { get; set; }

        //AMT
        public double SHINETNOTX { get; set; }

        //AMT
        public double SHINETWTX { get; set; }

        //AMT
        public double SHIETAXTOT { get; set; }

        public int SHIDATE { get; set; }

        public double SHIDISCPER { get; set; }

        //AMT
        public double SHIDISCAMT { get; set; }

        //AMT
        public double SHISUBTOT { get; set; }

        public int SDISONMISC { get; set; }

        public int DISAMTOVER { get; set; }

        public string LOCATION { get; set; }

        public string CUSTOMER { get; set; }

        public string EXPDATE { get; set; }

        public string REFERENCE { get; set; }

        public int COMPLETE { get; set; }

        public string LASTINVNUM { get; set; }

        public string SHIPTO { get; set; }

        public string SHPNAME { get; set; }

        public string SHPADDR1 { get; set; }

        public string SHPADDR2 { get; set; }

        public string SHPADDR3 { get; set; }

        public string SHPADDR4 { get; set; }

        public string SHPCITY { get; set; }

        public string SHPSTATE { get; set; }

        public string SHPZIP { get; set; }

        public string SHPCOUNTRY { get; set; }

        public string COMMENT { get; set; }

        public string SHPEMAIL { get; set; }

        public string SHIPVIA { get; set; }

        public string PONUMBER { get; set; }

        public string SALESPER1 { get; set; }

        public string SALESPER2 { get; set; }

        public string SALESPER3 { get; set; }

        public string SALESPER4 { get; set; }

        public string SALESPER5 { get; set; }

        public string SALES1NAME { get; set; }

        public string SALES2NAME { get; set; }

        public string SALES3NAME { get; set; }

        public string SALES4NAME { get; set; }

        public string SALES5NAME { get; set; }

        public double SALESPLT1 { get; set; }

        public double SALESPLT2 { get; set; }

        public double SALESPLT3 { get; set; }

        public double SALESPLT4 { get; set; }

        public double SALESPLT5 { get; set; }

        public string SHPPHONE { get; set; }

        public string SHPFAX { get; set; }

        public string SHPPHONEC { get; set; }

        public string SHPFAXC { get; set; }

        public string SHPEMAILC { get; set; }

        /// <summary>
        /// sqlite-net keeps this bool as an integer column holding 0 or 1.
        /// </summary>
        public bool Posted { get; set; }

        /// <summary>
        /// Each call reads WS again, so the path follows whichever company and user are current.
        /// Company C1 and user U1 give the local application data folder plus /C1-U1.db.
        /// </summary>
        public static string dbpath()
        {
            var dbname = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbname);
        }

        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                // sqlite-net's CreateTable creates the table when it is absent and adds columns
                // for properties the existing table lacks. Rerunning it after new fields are added
                // therefore keeps existing rows.
                Db.CreateTable<OffOESHIH>();
                Close();

                return true;
            }
            else
            {
                return false;
            }
        }

        public OffOESHIH()
        {
        }
    }
}
