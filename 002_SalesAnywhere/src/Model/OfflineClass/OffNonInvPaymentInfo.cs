/*
 * Maps one non-invoice payment row to a SQLite table in the offline database for the current
 * company and user. dbpath builds that database's file path from the session values in WS.
 * CreateTables opens a given path through the base class, creates the table and closes the
 * connection.
 */
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.IO;

namespace SalesAnywhere.Model.OfflineClass
{
    public class OffNonInvPaymentInfo : SQLObjBase
    {
        /// <summary>
        /// SQLite assigns Uniq on insert, so a new row needs no key value of its own.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }

        //ENM(NONINVOICEPYMTYP)
        public string CODEPYMTYP { get; set; }

        public int CNTBTCH { get; set; }

        public int CNTITEM { get; set; }

        public string CODEPAYM { get; set; }

        public string DOCNBR { get; set; }

        //AMT
        public double AMTRMITTC { get; set; }

        public int DATERMIT { get; set; }

        public string IDINVCMTCH { get; set; }

        public string IDCUST { get; set; }

        public string IDRMIT { get; set; }
        public static string dbpath()
        {
            var dbname = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbname);
        }

        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffNonInvPaymentInfo>();
                Close();

                return true;
            }
            else
            {
                return false;
            }
        }
        public OffNonInvPaymentInfo()
        {
        }
    }
}
