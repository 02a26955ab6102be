/*
 * Maps one row of the Offitemprice SQLite table: a price record for a customer and item in a
 * currency, price list, location and unit. It holds unit and base prices, decimals, discount and
 * tax status, plus a price-list base price and unit in dPLbasePrice and dPLUOM. The class only
 * creates the table and builds the database path.
 */
using System;
using System.IO;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms;

namespace SalesAnywhere.Model.OfflineClass
{
    public class Offitemprice : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }

        public string customerId { get; set; }
        public string itemNo { get; set; }
        public string currency { get; set; }
        public string priceList { get; set; }
        /// <summary>
        /// Stored as a DateTime, while the lot and serial tables keep their dates as strings.
        /// </summary>
        public DateTime pxdate { get; set; }

        public string location { get; set; }
        public string uom { get; set; }
        public double qty { get; set; }
        public string discount { get; set; }
        public string stockUnit { get; set; }
        public int priceBase { get; set; }
        public double unitprice { get; set; }
        public string pxuom { get; set; }
        public string DEFBUNIT { get; set; }
        public int priceDecs { get; set; }
        public double baseprice { get; set; }
        public string taxStatus { get; set; }

        public double dPLbasePrice { get; set; }
        public string dPLUOM { get; set; }

        public Offitemprice()
        {

        }

        /// <summary>
        /// Returns false only when Open fails.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<Offitemprice>();
                Close();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Same company-user file path as the other offline tables.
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
