/*
 * Holds an invoice header for offline use as one row of a SQLite table keyed by INVUNIQ. The
 * static dbpath names the database file from the current company and user, so each class here that
 * calls it points at the same file within one session. CreateTables relies on the base class's
 * Open, Db and Close. The table is created only when Open succeeds, and the connection is closed
 * before true is returned.
 */
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.IO;

namespace SalesAnywhere.Model.OfflineClass
{
    /// <summary>
    /// INVUNIQ is a plain primary key without AutoIncrement, so the caller must set it. A plain
    /// insert with a value already stored breaks the primary key constraint instead of adding a
    /// row.
    /// </summary>
    public class OffOEINVH : SQLObjBase
    {
        //SKEY
        [PrimaryKey]
        public long INVUNIQ { get; set; }

        //SRCEFLD
        public string INVNUMBER { get; set; }

        //SRCEFLD
        public string SHINUMBER { get; set; }

        //SRCEFLD
        public string ORDNUMBER { get; set; }

        //AMT
        public double INVNETNOTX { get; set; }

        //AMT
        public double INVNETWTX { get; set; }

        //AMT
        public double INVETAXTOT { get; set; }

        public int INVDATE { get; set; }

        public double INVDISCPER { get; set; }

        //AMT
        public double INVDISCAMT { get; set; }

        //AMT
        public double INVSUBTOT { get; set; }

        public int IDISONMISC { get; set; }

        public int DISAMTOVER { get; set; }

        public string LOCATION { get; set; }

        public string CUSTOMER { get; set; }

        public string REFERENCE { get; set; }

        public int TRXTYPEID { get; set; }

        public string SRCEAPPL { get; set; }

        public int SWPAID { get; set; }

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

        public string SHPCONTACT { get; set; }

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
        /// Path.Combine gets one already-joined string here and returns it unchanged, so the
        /// separator is the literal "/". With company C1 and user U1, the result is the local
        /// application data folder followed by /C1-U1.db.
        /// </summary>
        public static string dbpath()
        {
            
            var dbname = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbname);
        }

        public static bool CreateTables(string dataBasePath)
        {
            // When Open reports failure, nothing is created and false goes back to the caller.
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffOEINVH>();
                Close();

                return true;
            }
            else
            {
                return false;
            }
        }
        public OffOEINVH()
        {
        }
    }
}
