/*
 * Describes a stock item for offline storage in SQLite, keyed by item number, with four child
 * lists linked through SQLiteNetExtensions one-to-many relations. The constructor starts every
 * list empty, so a new item can be filled without null checks. dbpath and CreateTables follow the
 * same pattern as the other offline tables: one database file per company and user, and a table
 * created only after the base class opens that file.
 */
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;


namespace SalesAnywhere.Model.OfflineClass
{

    class OffOEItem : SQLObjBase
    {
        /// <summary>
        /// The item number is the table key, so each item is stored once per database file.
        /// </summary>
        [PrimaryKey]
        public string itemNo { get; set; }

        public string itemNoNumberFormat { get; set; }

        public string category { get; set; }

        public string description { get; set; }

        public string stockUnit { get; set; }

        public string oEPriceUom { get; set; }

        public string imageurl { get; set; }

        public bool hasLot { get; set; }

        public bool hasSerial { get; set; }

        public bool stockItem { get; set; }

        public bool AllowNegative { get; set; }

        public bool display { get; set; }

        public bool isKittingItem { get; set; }

        public string DefaultKittingNo { get; set; }

        /// <summary>
        /// The relationship attributes keep these list properties from being stored as columns.
        /// With CascadeOperation.All, the lists are read and written together with the item through
        /// the extension's WithChildren calls. CreateTable below builds only the item table, not
        /// the child tables.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]//one item can have many uom      
        public List<Offitemuom> uomList { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]//one item can have many uom      
        public List<Offitemuomconv> uomListConv { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]//one item can have many location
        public List<Offitemloc> locationList { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]//one item can have multiple manufacturer
        public List<Offitemmanu> manuitems { get; set; }
        public static string dbpath()
        {
            var dbname = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbname);
        }
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffOEItem>();
                Close();
                return true;
            }
            else
            {
                return false;
            }
        }
        public OffOEItem()
        {
            uomList = new List<Offitemuom>();
            uomListConv = new List<Offitemuomconv>();
            locationList = new List<Offitemloc>();
            manuitems = new List<Offitemmanu>();
        }
    }
}
