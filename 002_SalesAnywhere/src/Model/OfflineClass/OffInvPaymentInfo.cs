using SQLite;
using SalesAnywhere.Model.Functional;
using System;

namespace SalesAnywhere.Model.OfflineClass
{
    /// <summary>
    /// Offline invoice payment row. Uniq is assigned by SQLite on insert, so leave it 0 on new
    /// rows.
    /// </summary>
    public class OffInvPaymentInfo : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }
        /// <summary>
        /// Payment Code Version 2007
        /// It's the same code as CODEPAYM
        /// </summary>
        public string CODEPYMTYP { get; set; }
        /// <summary>
        /// Count of payment batch (use fix value of 1
        /// </summary>
        public int CNTBTCH { get; set; }
        /// <summary>
        /// Count of payment item (use fix value of 1
        /// </summary>
        public int CNTITEM { get; set; }
        /// <summary>
        /// Count of payment lines (use fix value of 1
        /// </summary>
        public int CNTLINE { get; set; }
        /// <summary>
        /// Payment Code, refer to table ARPTP
        /// </summary>
        public string CODEPAYM { get; set; }
        /// <summary>
        /// Payment Number, refer to table ARPTP
        /// it is the same with iduser
        /// </summary>
        public string DOCNBR { get; set; }
        /// <summary>
        /// Amount Remitted in Transaction Currency
        /// </summary>
        public double AMTRMITTC { get; set; }
        /// <summary>
        /// Invoice Date, Format : YYYYMMDD
        /// </summary>
        public int DATERMIT { get; set; }
        /// <summary>
        /// Invoice Match ID
        /// </summary>
        public string IDINVCMTCH { get; set; }
        /// <summary>
        /// Customer ID
        /// </summary>
        public string IDCUST { get; set; }
        /// <summary>
        /// Payment ID
        /// </summary>
        public string IDRMIT { get; set; }
        /// <summary>
        /// Invoice ID
        /// </summary>
        public string IDINVC { get; set; }

        public OffInvPaymentInfo() { }

        #region Functional

        /// <summary>
        /// Returns false when the database cannot be opened. Otherwise the table is created or its
        /// columns are updated.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffInvPaymentInfo>();
                Close();
                return true;
            }
            return false;
        }

        public static string dbpath()
        {
            // Shares the per-company, per-user database file with the other offline tables.
            string filename = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + filename);
        }

        #endregion Functional
    }
}
