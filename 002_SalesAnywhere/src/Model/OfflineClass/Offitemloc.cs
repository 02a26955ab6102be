/*
 * Defines two SQLite-mapped tables keyed to items. Offitemloc only pairs an item with a location.
 * Offitemlocdtl adds that location's stock figures and an error message. Only Offitemlocdtl has
 * query helpers: each opens the database at the given path, runs under lock (syncer) and closes in
 * finally, returning an empty list, false, -1 or null on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SalesAnywhere.Model.OfflineClass
{
    /// <summary>
    /// Has no access modifier, so it is internal to the assembly. It only offers table creation and
    /// the path helper.
    /// </summary>
    class Offitemloc : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }

        /// <summary>
        /// Foreign key to OffOEItem, keeping the column name itemNo.
        /// </summary>
        [Column("itemNo"), ForeignKey(typeof(OffOEItem))]
        public string itemNo { get; set; }
        public string location { get; set; }

        public Offitemloc()
        {

        }

        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<Offitemloc>();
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



    /// <summary>
    /// One row per item and location, holding available, on-hand, on-order, sales-order and
    /// committed quantities.
    /// </summary>
    public class Offitemlocdtl : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }

        [Column("itemNo"), ForeignKey(typeof(OffOEItem))]
        public string itemNo { get; set; }

        public string location { get; set; }
        public double QtytAvailableToShip { get; set; }
        public double QtyOnHand { get; set; }
        public double QtyOnOrder { get; set; }
        public double QTYSALORDR { get; set; }
        public double QTYCOMMIT { get; set; }
        public string ErrorMsg { get; set; }
        public Offitemlocdtl()
        {

        }

        /// <summary>
        /// Runs the given SQL text unparameterised. Any failure, including a failed Open, yields an
        /// empty list.
        /// </summary>
        public static List<Offitemlocdtl> Query(string databasePath, String query)
        {
            if (Open(databasePath))
            {
                try
                {
                    lock (syncer)
                        return Db.Query<Offitemlocdtl>(query);
                }
                catch
                {
                    return new List<Offitemlocdtl>(); ;
                }
                finally
                {
                    Close();
                }
            }
            else
            {
                return new List<Offitemlocdtl>(); ;
            }
        }

        /// <summary>
        /// Returns false only when Open fails; CreateTable is not wrapped in try.
        /// </summary>
        public static bool CreateTables(string databasePath)
        {
            if (Open(databasePath))
            {
                Db.CreateTable<Offitemlocdtl>();
                Close();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when a row with this Uniq exists. Open or query failure reads as false.
        /// </summary>
        public static bool existed(string databasePath, int id)
        {
            List<Offitemlocdtl> stores = new List<Offitemlocdtl>();
            bool result = false;

            if (Open(databasePath))
            {
                try
                {
                    lock (syncer)
                        stores = Db.Query<Offitemlocdtl>("select * from Offitemlocdtl where Uniq = ?", id);
                }
                catch
                {
                    stores = new List<Offitemlocdtl>(); ;
                }
                finally
                {
                    Close();
                }
            }

            if (stores.Count != 0)
            {

                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Finds the stock row for an item at a location. It returns the first match's Uniq, or -1
        /// when none matches or the read fails. Example: item X at location L stored as Uniq 3
        /// returns 3, and a later insert can be skipped by checking for -1.
        /// </summary>
        public static int existed(string databasePath, String itemNo, String location)
        {
            List<Offitemlocdtl> stores = new List<Offitemlocdtl>();
            int result = -1;

            if (Open(databasePath))
            {
                try
                {
                    lock (syncer)
                        stores = Db.Query<Offitemlocdtl>("select * from Offitemlocdtl where itemNo = ? and location = ?", itemNo, location);
                }
                catch
                {
                    stores = new List<Offitemlocdtl>(); ;
                }
                finally
                {
                    Close();
                }
            }

            if (stores.Count != 0)
            {

                result = stores[0].Uniq;

            }

            return result;
        }

        /// <summary>
        /// Null covers a missing key, a thrown lookup and a failed Open alike.
        /// </summary>
        public static Offitemlocdtl Get(string databasePath, string Uniq)
        {
            if (Open(databasePath))
            {
                try
                {
                    lock (syncer)
                        return (Db.Get<Offitemlocdtl>(Uniq));
                }
                catch
                {
                    return null;
                }
                finally
                {
                    Close();
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// True means the base-class Delete was called, not that a row existed.
        /// </summary>
        public static bool Delete(string databasePath, string Uniq)
        {
            if (Open(databasePath))
            {
                Delete<Offitemlocdtl>(databasePath, Uniq);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Per-company, per-user database path under local application data.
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
