/*
 * Maps one row of the OffKitInfo SQLite table, describing a component line of an item's kit with
 * its quantity and unit. Besides the row properties, the class only offers table creation and the
 * database path helper.
 */
using System;
using System.IO;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SalesAnywhere.Model.OfflineClass
{
    public class OffKitInfo: SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }
        public string ITEMNO { get; set; }

        public string KITNO { get; set;}
        public int LINENO { get; set; }
        public string ITEMDESC { get; set; }
        public string COMPONENT { get; set; }
        public string COMPONENTFMTNO { get; set; }
        public string COMDDESC { get; set; }
        public double QTY { get; set; }
        public string UNIT { get; set; }
        public string DEFKITNO { get; set; }


        public OffKitInfo()
        {

        }
        /// <summary>
        /// Returns false only when Open fails; exceptions from CreateTable are not caught.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffKitInfo>();
                Close();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Gives each company and user pair its own file under local application data.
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
