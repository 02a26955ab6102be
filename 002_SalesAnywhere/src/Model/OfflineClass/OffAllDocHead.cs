/*
 * Maps a document header row, with order number, customer, totals, dates, type and hold flags, to
 * a SQLite table keyed by ORDNUMBER. Static helpers work on the inherited Db connection: each
 * opens the database at the path it is given and closes it again, so callers hold no connection of
 * their own. Query returns the rows for a raw SQL string, CreateTables creates the table, and
 * dbpath builds the file path.
 */
using SQLite;
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.Generic;

namespace SalesAnywhere.Model.OfflineClass
{
    public class OffAllDocHead : SQLObjBase
    {
        /// <summary>
        /// As the primary key, ORDNUMBER allows at most one header row per order number in the
        /// table.
        /// </summary>
        [PrimaryKey]
        public string ORDNUMBER { get; set; }
        public string CUSTOMER { get; set; }
        /// <summary>
        /// Amounts are stored as double, so totals carry binary floating-point rounding.
        /// </summary>
        public double INVNETNOTX { get; set; }
        public double INVNETWTX { get; set; }
        public double INVETAXTOT { get; set; }
        /// <summary>
        /// unique number for document header
        /// </summary>
        public long ORDUNIQ { get; set; }
        /// <summary>
        /// Document date in 8 digit number (i.e. 20190313, YYYYMMDD)
        /// </summary>
        public int ORDDATE { get; set; }
        public double INVDISCAMT { get; set; }
        public string BILNAME { get; set; }
        public string SHPNAME { get; set; }
        public string LASTSHINUM { get; set; }
        public string LASTINVNUM { get; set; }
        /// <summary>
        /// Audit date in 8 digit number (i.e. 20190313, YYYYMMDD)
        /// </summary>
        public int AUDTDATE { get; set; }
        /// <summary>
        /// Audit time in integer
        /// </summary>
        public int AUDTTIME { get; set; }
        public string LOCATION { get; set; }
        /// <summary>
        /// Order type: 1 - Order, 2 - Quotation, 3 - Credit Memo, 4 - Invoice
        /// </summary>
        public int TYPE { get; set; }
        /// <summary>
        /// 0 - not on hold, 1 - on hold
        /// </summary>
        public int ONHOLD { get; set; }
        public int COMPLETE { get; set; }
        public bool Posted { get; set; }

        public OffAllDocHead() { }

        #region Functional

        public static List<OffAllDocHead> Query(string dataBasePath, string query)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    // The query runs inside the syncer lock; an exception or a failed Open gives
                    // an empty list rather than null, and Close runs in finally.
                    lock (syncer)
                    {
                        return Db.Query<OffAllDocHead>(query);
                    }
                }
                catch
                {
                    return new List<OffAllDocHead>();
                }
                finally
                {
                    Close();
                }
            }
            return new List<OffAllDocHead>();
        }

        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffAllDocHead>();
                Close();
                return true;
            }
            return false;
        }

        public static string dbpath()
        {
            // The file name is the company, a hyphen, the user, then .db, placed in the local
            // application data folder.
            string filename = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + filename);
        }

        #endregion Functional
    }
}
