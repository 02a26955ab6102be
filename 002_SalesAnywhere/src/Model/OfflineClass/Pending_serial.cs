/*
 * Maps serial numbers of a pending item line to the Pending_serial SQLite table through
 * sqlite-net. It follows the same layout as the lot table: an auto-increment lineid key, the
 * owning item line in column id, and the Pending record in pendingNo. Static helpers open the
 * database at the supplied path and, for queries and lookups, lock on syncer and close in a
 * finally block. Errors come back as an empty list, null, false or -1 instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SalesAnywhere.Model.OfflineClass
{
    public class Pending_serial : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int lineid { get; set; }

        /// <summary>
        /// Mapped to column id, so SQL filters on id refer to the owning item line; this row's own
        /// key is lineid.
        /// </summary>
        [Column("id")]
        [ForeignKey(typeof(Pending_item))]   // Specify the foreign key
        public int itemlineid { get; set; }

        [Column("pendingNo")]
        [ForeignKey(typeof(Pending))]   // Specify the foreign key
        public string pendingid { get; set; }

        /// <summary>
        /// One serial number per row, so an item line with three serials has three rows sharing the
        /// same id and pendingNo.
        /// </summary>
        public string serial { get; set; }

        public Pending_serial()
        {
        }


        /// <summary>
        /// Passes the caller's SQL straight to sqlite-net; returns an empty list if opening fails
        /// or the query throws.
        /// </summary>
        public static List<Pending_serial> Query(string dataBasePath, string query)
        {
            if (Pending_serial.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        return Db.Query<Pending_serial>(query);
                    }

                }
                catch (Exception)
                {
                    return new List<Pending_serial>();
                }
                finally
                {
                    Pending_serial.Close();
                }
            }

            return new List<Pending_serial>();

        }

        /// <summary>
        /// Without a try block, a CreateTable exception propagates; the false result covers only a
        /// failed Open.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Pending_serial.Open(dataBasePath))
            {

                Db.CreateTable<Pending_serial>();
                Pending_serial.Close();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks by primary key lineid; query or open failures count as not existing.
        /// </summary>
        public static bool existed(string dataBasePath, int lineid)
        {
            List<Pending_serial> list = new List<Pending_serial>();
            bool retVal = false;

            if (Pending_serial.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        list = Db.Query<Pending_serial>("select * from Pending_serial where lineid = ?", lineid);
                    }

                }
                catch (Exception)
                {
                    list = new List<Pending_serial>();
                }
                finally
                {
                    Pending_serial.Close();
                }
            }

            if (list.Count > 0)
                retVal = true;
            else
                retVal = false;

            return retVal;
        }

        /// <summary>
        /// Finds a specific serial on one item line of one pending document and returns its lineid,
        /// or -1 when absent or on failure. Callers can use the -1 to tell whether inserting the
        /// serial would repeat an existing one.
        /// </summary>
        public static int existed(string dataBasePath, int itemlineid, string pendingid, string serial)
        {
            List<Pending_serial> list = new List<Pending_serial>();

            int retVal = -1;

            if (Pending_serial.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        list = Db.Query<Pending_serial>("select * from Pending_serial where id = ? and pendingNo = ? and serial = ?", itemlineid, pendingid, serial);
                    }

                }
                catch (Exception)
                {
                    list = new List<Pending_serial>();
                }
                finally
                {
                    Pending_serial.Close();
                }
            }

            if (list.Count > 0)
            {
                retVal = list[0].lineid;
            }

            return retVal;
        }

        /// <summary>
        /// Because sqlite-net Get throws on an unknown key, null here means either not found or a
        /// failed open or query.
        /// </summary>
        public static Pending_serial Get(string dataBasePath, int lineid)
        {
            if (Pending_serial.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        return Db.Get<Pending_serial>(lineid);
                    }

                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    Pending_serial.Close();
                }
            }

            return null;
        }



        /// <summary>
        /// Gives true once Open succeeds, without checking what the inherited Delete did.
        /// </summary>
        public static bool Delete(string dataBasePath, int lineid)
        {

            if (Pending_serial.Open(dataBasePath))
            {
                Pending_serial.Delete<Pending_serial>(dataBasePath, lineid);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Yields the shared pending database file for the current company and user, the same path
        /// the other pending tables use.
        /// </summary>
        public static string dbpath()
        {
            string fileName = WS.currentCompanyName + "-" + WS.currentUser + "-pending" + ".db";
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + fileName);
        }

    }
}
