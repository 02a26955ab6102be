/*
 * Maps one row of the OffItemSerialInfo SQLite table: a serial number of an item at a location,
 * with dates, a status flag and a reservation flag. The static helpers work like the lot table's.
 * Each query opens the database at the given path, runs inside lock (syncer) and closes in
 * finally. Errors turn into empty lists, false, -1 or null. Unlike lots, a serial is matched by
 * serial number and item only, without location.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SalesAnywhere.Model.OfflineClass
{
    public class OffItemSerialInfo :SQLObjBase
    {

            [PrimaryKey, AutoIncrement]
            public int Uniq { get; set; }
            public string serialNum { get; set; }
            public string itemNum { get; set; }
            public string location { get; set; }
            public string stockDate { get; set; }
            public string expiryDate { get; set; }
            public bool status { get; set; }
            public string serialNumF { get; set; }
            public bool RESVFORORD { get; set; }

        public OffItemSerialInfo()
            {

            }

            /// <summary>
            /// Executes raw SQL exactly as given. A failed Open and a thrown query both return an
            /// empty list rather than raising.
            /// </summary>
            public static List<OffItemSerialInfo> Query(string databasePath, String query)
            {
                if (Open(databasePath))
                {
                    try
                    {
                        lock (syncer)
                            return Db.Query<OffItemSerialInfo>(query);
                    }
                    catch
                    {
                        return new List<OffItemSerialInfo>(); ;
                    }
                    finally
                    {
                        // Runs after the return value is computed, on both the success and the
                        // exception path.
                        Close();
                    }
                }
                else
                {
                    return new List<OffItemSerialInfo>(); ;
                }
            }

            /// <summary>
            /// Returns false only when Open fails. Table creation runs outside try and the lock, so
            /// its exceptions reach the caller.
            /// </summary>
            public static bool CreateTables(string databasePath)
            {
                if (Open(databasePath))
                {
                    Db.CreateTable<OffItemSerialInfo>();
                    Close();
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// True when a row with this Uniq exists. A failed Open and a failed query are both
            /// reported as false.
            /// </summary>
            public static bool existed(string databasePath, int id)
            {
                List<OffItemSerialInfo> stores = new List<OffItemSerialInfo>();
                bool result = false;

                if (Open(databasePath))
                {
                    try
                    {
                        lock (syncer)
                            stores = Db.Query<OffItemSerialInfo>("select * from OffItemSerialInfo where Uniq = ?", id);
                    }
                    catch
                    {
                        stores = new List<OffItemSerialInfo>(); ;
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
            /// Looks up by serial number and item number only. It returns the first matching row's
            /// Uniq, or -1 when nothing matches or the database cannot be read. If the same serial
            /// is stored at two locations, only one Uniq comes back.
            /// </summary>
            public static int existed(string databasePath, String serialNum, String itemNum)
            {
                List<OffItemSerialInfo> stores = new List<OffItemSerialInfo>();
                int result = -1;

                if (Open(databasePath))
                {
                    try
                    {
                        lock (syncer)
                            stores = Db.Query<OffItemSerialInfo>("select * from OffItemSerialInfo where serialNum = ? and itemNum = ?", serialNum, itemNum);
                    }
                    catch
                    {
                        stores = new List<OffItemSerialInfo>(); ;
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
            /// Primary-key lookup. Null means the row was not found, the lookup threw, or Open
            /// failed.
            /// </summary>
            public static OffItemSerialInfo Get(string databasePath, string Uniq)
            {
                if (Open(databasePath))
                {
                    try
                    {
                        lock (syncer)
                            return (Db.Get<OffItemSerialInfo>(Uniq));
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
            /// Reports true after calling the base-class Delete, without checking that a row was
            /// removed.
            /// </summary>
            public static bool Delete(string databasePath, string Uniq)
            {
                if (Open(databasePath))
                {
                    Delete<OffItemSerialInfo>(databasePath, Uniq);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        /// <summary>
        /// Builds the company-and-user database file path from the WS values.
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
