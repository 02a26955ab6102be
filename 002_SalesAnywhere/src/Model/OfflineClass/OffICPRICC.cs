using SQLite;
using SalesAnywhere.Model.Functional;
using System;

namespace SalesAnywhere.Model.OfflineClass
{
    /// <summary>
    /// Offline price cost-check row. The auto-increment key does not stop duplicate item, price
    /// list and location entries.
    /// </summary>
    public class OffICPRICC : SQLObjBase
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
        /// Item number
        /// </summary>
        public string ITEMNO { get; set; }
        /// <summary>
        /// Price list code
        /// </summary>
        public string PRICELIST { get; set; }
        /// <summary>
        /// User ID
        /// </summary>
        public string USERID { get; set; }
        /// <summary>
        /// location id
        /// </summary>
        public string LOCATION { get; set; }
        /// <summary>
        /// 0 - Compare Cost Based on Item's Base Uom
        /// 1 - Compare Based from Price Code Base Uom
        /// </summary>
        public int CBASE { get; set; }
        /// <summary>
        /// 1 - Amount
        /// 2 - Markup
        /// </summary>
        public int CPRICETYPE { get; set; }
        /// <summary>
        /// 0 - Check Positive GP 
        /// 1 - Check Positive MU 
        /// 2 - Check Negative GP 
        /// 3 - Check Negative MU
        /// </summary>
        public int CCHECK { get; set; }
        /// <summary>
        /// Check Cost Base 
        /// 0 - Estandar Cost 
        /// 1 - Recent Cost 
        /// 2 - Recalculated Cost 
        /// 3 - Last Cost 
        /// 4 - Item Costing 1 
        /// 5 - Item Costing 2 
        /// 6 - Fixed Cost
        /// </summary>
        public int CCHECKBASE { get; set; }
        /// <summary>
        /// Markup Cost Price in amount
        /// </summary>
        public double MARKUPCOST { get; set; }
        /// <summary>
        /// Markup Cost Unit
        /// </summary>
        public string MARKUPUNIT { get; set; }
        /// <summary>
        /// Item Unit
        /// </summary>
        public string STOCKUNIT { get; set; }
        /// <summary>
        /// On Hand Quantity Exists during check
        /// </summary>
        public int EXISTS { get; set; }
        /// <summary>
        /// Recalculated Cost Percentage Based from Item's Unit
        /// </summary>
        public double CGTPERCENT { get; set; }
        /// <summary>
        /// Recalculated Cost Percentage Based from Price Code Base UOM
        /// </summary>
        public double CLTPERCENT { get; set; }
        /// <summary>
        /// Recalculated Cost Amount Based from Item's Unit
        /// </summary>
        public double CGTAMOUNT { get; set; }
        /// <summary>
        /// Recalculated Cost Amount Based from Price Code Base UOM
        /// </summary>
        public double CLTAMOUNT { get; set; }
        /// <summary>
        /// Standard Cost
        /// </summary>
        public double STDCOST { get; set; }
        /// <summary>
        /// Recent Cost
        /// </summary>
        public double RECENTCOST { get; set; }
        /// <summary>
        /// MISCCOST 1 + MISCCOST 2 + MISCCOST 3 + MISCCOST 4 + MISCCOST 5
        /// </summary>
        public double TOTALCOST { get; set; }
        /// <summary>
        /// On Hand Quantity
        /// </summary>
        public double QTYONHAND { get; set; }
        /// <summary>
        /// Last Cost
        /// </summary>
        public double LASTCOST { get; set; }
        /// <summary>
        /// Misc Cost 1
        /// </summary>
        public double COST1 { get; set; }
        /// <summary>
        /// Misc Cost 2
        /// </summary>
        public double COST2 { get; set; }
        /// <summary>
        /// Item's Unit
        /// </summary>
        public string COSTUNIT { get; set; }

        public OffICPRICC() { }

        #region Functional

        /// <summary>
        /// Creates or migrates the table. Existing data is kept.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffICPRICC>();
                Close();
                return true;
            }
            return false;
        }

        public static string dbpath()
        {
            // Builds the same per-company, per-user path as the other tables.
            string filename = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + filename);
        }

        #endregion Functional
    }
}
