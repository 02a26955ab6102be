/*
 * Maps an internal table pairing an item number, linked to OffOEItem, with one unit of measure per
 * row. The class only creates the table and builds the shared database path.
 */
using System;
using System.IO;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms;

namespace SalesAnywhere.Model.OfflineClass
{
    class Offitemuom : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }

        /// <summary>
        /// Foreign key to OffOEItem; several rows can share an itemNo, one per unit.
        /// </summary>
        [Column("itemNo"), ForeignKey(typeof(OffOEItem))]
        public string itemNo { get; set; }
        public string uom { get; set; }

        public Offitemuom()
        {

        }

        /// <summary>
        /// Returns false only when Open fails.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<Offitemuom>();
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
