/*
 * Keeps an order header offline as one SQLite row keyed by ORDUNIQ. The row carries totals, the
 * ship-to address, up to five salespeople with their split values, and a Posted flag. dbpath
 * derives the database file from the current company and user held in WS, which is the same file
 * the other offline tables here use. CreateTables takes a path of its own, so it can be passed
 * dbpath(). It opens that path through the base class, creates the order table and closes the
 * connection before reporting success.
 */
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.IO;

namespace SalesAnywhere.Model.OfflineClass
{
    /// <summary>
    /// ORDUNIQ has no AutoIncrement, so its value has to be supplied before insert and must be
    /// unique within the table.
    /// </summary>
    public class OffOEORDH : SQLObjBase
    {
        //SKEY
        [PrimaryKey]
        public long ORDUNIQ { get; set; }

        //SRCEFLD
        public string ORDNUMBER { get; set; }

        public string CUSTOMER { get; set; }

        //AMT
        public double INVNETNOTX { get; set; }

        //AMT
        public double INVNETWTX { get; set; }

        //AMT
        public double INVETAXTOT { get; set; }

        public int ORDDATE { get; set; }

        public double INVDISCPER { get; set; }

        //AMT
        public double INVDISCAMT { get; set; }

        //AMT
        public double INVSUBTOT { get; set; }

        public int IDISONMISC { get; set; }

        public int DISAMTOVER { get; set; }

        public string BILNAME { get; set; }

        public string SHIPTO { get; set; }

        public string SHPNAME { get; set; }

        public string LASTINVNUM { get; set; }

        public string LASTSHINUM { get; set; }

        public int AUDTDATE { get; set; }

        public int AUDTTIME { get; set; }

        public string LOCATION { get; set; }

        //ENM(ORDEROTYPE)
        public int TYPE { get; set; }

        public int ONHOLD { get; set; }

        public int COMPLETE { get; set; }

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

        public string EXPDATE { get; set; }

        public string REFERENCE { get; set; }

        public string PONUMBER { get; set; }

        //enm
        public string ORSOURCURR { get; set; }

        //AMT
        public double ORDTOTAL { get; set; }

        public string SHIPVIA { get; set; }

        public string SHPCONTACT { get; set; }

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
        /// sqlite-net stores a bool property as an integer column holding 0 or 1.
        /// </summary>
        public bool Posted { get; set; }

        /// <summary>
        /// Path.Combine receives one string, so the separator comes from the literal "/". Company
        /// C1 and user U1 give the local application data folder plus /C1-U1.db.
        /// </summary>
        public static string dbpath()
        {
            var dbname = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbname);
        }

        public static bool CreateTables(string databasePath)
        {
            // If Open fails, the method returns false and the table is not created.
            if (Open(databasePath))
            {
                Db.CreateTable<OffOEORDH>();
                Close();
                return true;
            }
            else
            {
                return false;
            }
        }

        public OffOEORDH()
        {
        }
    }
}
