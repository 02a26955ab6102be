/*
 * Maps lot allocations of a pending item line to the Pending_lot SQLite table through sqlite-net.
 * Each row has its own auto-increment lineid and points to an item line through column id and to a
 * Pending record through pendingNo. Static helpers open the database at the supplied path and, for
 * queries and lookups, run under the shared syncer lock. They close in a finally block and turn
 * errors into an empty list, null, false or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SalesAnywhere.Model.OfflineClass
{
    public class Pending_lot : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int lineid { get; set; }

        /// <summary>
        /// The property is itemlineid but the column is id, so SQL that filters on id selects by
        /// owning item line, not by this row's key, which is lineid.
        /// </summary>
        [Column("id")]
        [ForeignKey(typeof(Pending_item))]   // Specify the foreign key
        public int itemlineid { get; set; }

        [Column("pendingNo")]
        [ForeignKey(typeof(Pending))]   // Specify the foreign key
        public string pendingid { get; set; }

        public string lot { get; set; }
        /// <summary>
        /// Quantity allocated to this lot on the item line.
        /// </summary>
        public double quantity { get; set; }

        public Pending_lot()
        {
        }


        /// <summary>
        /// Runs the given SQL text verbatim; an open failure or query exception yields an empty
        /// list.
        /// </summary>
        public static List<Pending_lot> Query(string dataBasePath, string query)
        {
            if (Pending_lot.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        return Db.Query<Pending_lot>(query);
                    }

                }
                catch (Exception)
                {
                    return new List<Pending_lot>();
                }
                finally
                {
                    Pending_lot.Close();
                }
            }

            return new List<Pending_lot>();

        }

        /// <summary>
        /// CreateTable is not wrapped in try, so its exceptions reach the caller; false signals
        /// only an open failure.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Pending_lot.Open(dataBasePath))
            {

                Db.CreateTable<Pending_lot>();
                Pending_lot.Close();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks by the primary key lineid; any failure is reported as false, the same as not
        /// found.
        /// </summary>
        public static bool existed(string dataBasePath, int lineid)
        {
            List<Pending_lot> list = new List<Pending_lot>();
            bool retVal = false;

            if (Pending_lot.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        list = Db.Query<Pending_lot>("select * from Pending_lot where lineid = ?", lineid);
                    }

                }
                catch (Exception)
                {
                    list = new List<Pending_lot>();
                }
                finally
                {
                    Pending_lot.Close();
                }
            }

            if (list.Count > 0)
                retVal = true;
            else
                retVal = false;

            return retVal;
        }

        public static int existed(string dataBasePath, int itemlineid, string pendingid, string lot)
        {
            List<Pending_lot> list = new List<Pending_lot>();

            int retVal = -1;

            if (Pending_lot.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        list = Db.Query<Pending_lot>("select * from Pending_lot where id = ? and pendingNo = ? and lot = ?", itemlineid, pendingid, lot);
                    }

                }
                catch (Exception)
                {
                    list = new List<Pending_lot>();
                }
                finally
                {
                    Pending_lot.Close();
                }
            }

            if (list.Count > 0)
            {
                retVal = list[0].lineid;
            }

            return retVal;
        }

        /// <summary>
        /// A missing key makes sqlite-net Get throw, so the catch returns null for not found and
        /// for any other error alike.
        /// </summary>
        public static Pending_lot Get(string dataBasePath, int lineid)
        {
            if (Pending_lot.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        return Db.Get<Pending_lot>(lineid);
                    }

                }
                catch (Exception) {
                    return null;
                }
                finally
                {
                    Pending_lot.Close();
                }
            }

            return null;
        }



        /// <summary>
        /// True whenever Open succeeds; the result of the inherited Delete is not examined.
        /// </summary>
        public static bool Delete(string dataBasePath, int lineid)
        {

            if (Pending_lot.Open(dataBasePath))
            {
                Pending_lot.Delete<Pending_lot>(dataBasePath, lineid);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same company-and-user file name as the other pending tables, so lots sit in the shared
        /// pending database.
        /// </summary>
        public static string dbpath()
        {
            string fileName = WS.currentCompanyName + "-" + WS.currentUser + "-pending" + ".db";
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + fileName);
        }

    }
}
