/*
 * Maps an internal-only OffOEItem child table. Each row links an item number to a manufacturer
 * item number with a description and unit. The class only offers table creation and the shared
 * database path helper.
 */
using System;
using System.IO;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms;

namespace SalesAnywhere.Model.OfflineClass
{
    class Offitemmanu : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }

        /// <summary>
        /// Foreign key to OffOEItem under the column name itemNo.
        /// </summary>
        [Column("itemNo"), ForeignKey(typeof(OffOEItem))]
        public string itemNo { get; set; }

        public string manItemNo { get; set; }
        public string itemDesc { get; set; }
        public string unit { get; set; }

        public Offitemmanu()
        {

        }

        /// <summary>
        /// Returns false only when Open fails.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<Offitemmanu>();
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
