/*
 * Maps one row of the OffItemLotInfo SQLite table: an item's lot at a location, with its dates and
 * quantities. Static helpers wrap access to that table. Each query helper calls Open with a
 * database path, runs one statement inside lock (syncer), then calls Close in a finally block.
 * Failures are not thrown; they come back as an empty list, false, -1 or null. dbpath builds a
 * per-company, per-user file path that can serve as databasePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SalesAnywhere.Model.OfflineClass
{
    public class OffItemLotInfo : SQLObjBase
    {

        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }
        public string lotNum { get; set; }
        public string itemNum { get; set; }
        public string location { get; set; }
        public string quartRelDT { get; set; }
        public string stockDate { get; set; }
        public string expiryDate { get; set; }
        public string lotNumF { get; set; }
        public double qtyAvail { get; set; }

        public double QTYORDED { get; set; }

        public OffItemLotInfo()
        {

        }

        /// <summary>
        /// Runs the caller's SQL text as is, with no parameters, and maps result columns onto
        /// properties by name. A failed Open and any exception both return an empty list, so an
        /// empty result looks the same as an error.
        /// </summary>
        public static List<OffItemLotInfo> Query(string databasePath, String query)
        {
            if (Open(databasePath))
            {
                try
                {
                    lock (syncer)
                        return Db.Query<OffItemLotInfo>(query);
                }
                catch
                {
                    return new List<OffItemLotInfo>(); ;
                }
                finally
                {
                    Close();
                }
            }
            else
            {
                return new List<OffItemLotInfo>(); ;
            }
        }

        /// <summary>
        /// Creates the table for this type and returns false only when Open fails. An exception
        /// from CreateTable is not caught here.
        /// </summary>
        public static bool CreateTables(string databasePath)
        {
            if (Open(databasePath))
            {
                Db.CreateTable<OffItemLotInfo>();
                Close();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when at least one row has the given Uniq. A failed Open and a thrown query both
        /// leave stores empty, so they report false, the same as a missing row.
        /// </summary>
        public static bool existed(string databasePath, int id)
        {
            List<OffItemLotInfo> stores = new List<OffItemLotInfo>();
            bool result = false;

            if (Open(databasePath))
            {
                try
                {
                    lock (syncer)
                        stores = Db.Query<OffItemLotInfo>("select * from OffItemLotInfo where Uniq = ?", id);
                }
                catch
                {
                    stores = new List<OffItemLotInfo>(); ;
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
        /// Returns the Uniq of a row whose lot, item and location all match, or -1 for no match, a
        /// failed Open or an exception. With duplicates the first returned row wins, and the query
        /// has no ORDER BY. Example: a match stored as Uniq 7 returns 7.
        /// </summary>
        public static int existed(string databasePath, String lotNum, String itemNum, String location)
        {
            List<OffItemLotInfo> stores = new List<OffItemLotInfo>();
            int result = -1;

            if (Open(databasePath))
            {
                try
                {
                    lock (syncer)
                        stores = Db.Query<OffItemLotInfo>("select * from OffItemLotInfo where lotNum = ? and itemNum = ? and location = ?", lotNum, itemNum, location);
                }
                catch
                {
                    stores = new List<OffItemLotInfo>(); ;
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
        /// A failed Open and any exception from the key lookup both yield null, so callers must
        /// check for null.
        /// </summary>
        public static OffItemLotInfo Get(string databasePath, string Uniq)
        {
            if (Open(databasePath))
            {
                try
                {
                    lock (syncer)
                        return (Db.Get<OffItemLotInfo>(Uniq));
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

        public static bool Delete(string databasePath, string Uniq)
        {
            if (Open(databasePath))
            {
                Delete<OffItemLotInfo>(databasePath, Uniq);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Joins the local application-data folder, a slash and "company-user.db"; company A and
        /// user B give folder/A-B.db.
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
