using SQLite;
using SalesAnywhere.Model.Functional;
using System;

namespace SalesAnywhere.Model.OfflineClass
{
    public class OffICPRIC : SQLObjBase
    {
        /// <summary>
        /// Unique number
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }
        /// <summary>
        /// Currency code
        /// </summary>
        public string CURRENCY { get; set; }
        /// <summary>
        /// Item Number
        /// </summary>
        public string ITEMNO { get; set; }
        /// <summary>
        /// Price list code
        /// </summary>
        public string PRICELIST { get; set; }
        /// <summary>
        /// Start date of price list validity, format : YYYYMMDD
        /// </summary>
        public string DSALESTART { get; set; }
        /// <summary>
        /// End date of price list validity, format : YYYYMMDD
        /// </summary>
        public string DSALEEND { get; set; }      
        /// <summary>
        /// 1 - Amount, 2 - Discount
        /// </summary>
        public int SPRICETYPE { get; set; }
        /// <summary>
        /// Item stock unit
        /// </summary>
        public string DSALEUNIT { get; set; }
        /// <summary>
        /// Default sell unit
        /// </summary>
        public string DEFSUNIT { get; set; }
        /// <summary>
        /// Stock unit of a price code
        /// </summary>
        public string STOCKUNIT { get; set; }
        /// <summary>
        /// 1 - Amount, 2 - Discount
        /// </summary>
        public int BPRICETYPE { get; set; }
        /// <summary>
        /// Item purchase unit
        /// </summary>
        public string DBASEUNIT { get; set; }
        /// <summary>
        /// Default purchase unit
        /// </summary>
        public string DEFBUNIT { get; set; }
        /// <summary>
        /// 0 - Normal
        /// 1 - Off Price
        /// 2- Credit Memo
        /// </summary>
        public int PRICEDESC { get; set; }
     

        public OffICPRIC() { }

        #region Functional

        /// <summary>
        /// Returns false if the database cannot be opened. Otherwise it creates the table or adds
        /// missing columns.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffICPRIC>();
                Close();
                return true;
            }
            return false;
        }
   
        public static string dbpath()
        {
            // Same database file as the other offline tables for this company and user.
            string filename = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + filename);
        }

        #endregion Functional
    }
}
