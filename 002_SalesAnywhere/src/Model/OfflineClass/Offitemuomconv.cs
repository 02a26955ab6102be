/*
 * Maps an internal table of unit conversion rates per item: each row gives an item, linked to
 * OffOEItem, a unit and its convertRate. The class only creates the table and builds the database
 * path.
 */
using System;
using System.IO;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms;

namespace SalesAnywhere.Model.OfflineClass
{
    class Offitemuomconv : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }

        /// <summary>
        /// Foreign key to OffOEItem under the column name itemNo.
        /// </summary>
        [Column("itemNo"), ForeignKey(typeof(OffOEItem))]
        public string itemNo { get; set; }

        public string unit { get; set; }
        public double convertRate { get; set; }

        public Offitemuomconv()
        {

        }

        /// <summary>
        /// Returns false only when Open fails.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<Offitemuomconv>();
                Close();
                return true;
            }
            else
                return false;
        }

        public static string dbpath()
        {
            string dbName = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            var dbPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbName);

            return dbPath;
        }
    }
}
