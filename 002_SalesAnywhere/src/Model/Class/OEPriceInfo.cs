/*
 * Price result for an order line that is also mapped to a SQLite table through SQLObjBase.
 * CreateTables opens the database at the given path, creates the OEPriceInfo table and closes it
 * again, while dbpath builds a per-company, per-user database file path under local application
 * data.
 */
using System;
using SalesAnywhere.Model.Functional;
using System.IO;

namespace SalesAnywhere.Model.Class
{
    public class OEPriceInfo : SQLObjBase
    {
        public string puom { get; set; }
        public double unitPrice { get; set; }
        public double amount { get; set; }
        public string locInStock { get; set; }
        public string discount { get; set; } 
        public double convertFactor { get; set; }
        public bool pricing { get; set; }
        public double uomUnitPrice { get; set; } 
        public int priceDecimals { get; set; }

        public string priceList { get; set; }
        public double basePrice { get; set; } // base price
        public double dPLbasePrice { get; set; } // base price
        public string dPLUOM { get; set; }
        public string uom { get; set; }
        /// <summary>
        /// Left out of the table, so the UOM list exists only in memory and is not stored.
        /// </summary>
        [SQLite.Ignore]
        public System.Collections.Generic.List<UomItemInfo> arUomList { get; set; }

        public static bool CreateTables(string dataBasePath)
        { 
            if (Open(dataBasePath))
            {
                Db.CreateTable<OEPriceInfo>();

                Close();
                return true;
            }
            // Returned when Open fails, in which case no table is created.
            return false;
        }

        public static string dbpath()
        {
            // local rdbms database
            var sqliteFilename = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            // For company C1 and user U1 this gives the local application data folder followed by
            // "/C1-U1.db".
            string libraryPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + sqliteFilename;
            // With a single argument Path.Combine returns it as is, so the result is the
            // concatenated path above.
            var path = Path.Combine(libraryPath);

            return path;
        }
    }
}
