/*
 * Maps item lines of a pending document, covering item, location, unit, quantity, price, discount
 * and lot or serial detail, to the Pending_item_deleted SQLite table through sqlite-net. Each row
 * has an auto-increment id and links to a Pending record through the pendingNo column. Static
 * helpers open the database at the supplied path and run one query or lookup under the shared
 * syncer lock. They close it in a finally block and turn failures into an empty list, null, false
 * or -1. The two int-returning lookups find a line's id by a natural key, so callers can decide
 * whether a matching line is already stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SalesAnywhere.Model.OfflineClass
{
    public class Pending_item_deleted : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        /// <summary>
        /// Stored in column pendingNo, which is the name the lookup queries below filter on.
        /// </summary>
        [Column("pendingNo")]
        [ForeignKey(typeof(Pending))]   // Specify the foreign key
        public string pendingid { get; set; }

        /// <summary>
        /// Defaults to an empty string rather than null, so a lookup that passes string.Empty can
        /// match; a NULL column would never satisfy lineNo = ?.
        /// </summary>
        public string lineNo { get; set; } = string.Empty;

        public string itemNo { get; set; }
        public string description { get; set; }
        public string location { get; set; }
        public string uom { get; set; }
        public string puom { get; set; }
        public double quantity { get; set; }

        public string discount { get; set; }

        /// <summary>
        /// discount is kept as text, so it is formatted through the string overload on every read;
        /// the empty setter discards assignments.
        /// </summary>
        public string discountFMT {
            get
            {
                return Utility.GetFormatedNumber_fromString(discount);
            }
            set { }
        }

        public string discountAmt { get; set; }

        /// <summary>
        /// Same pattern as discountFMT, applied to the text in discountAmt.
        /// </summary>
        public string discountAmtFMT {
            get
            {
                return Utility.GetFormatedNumber_fromString(discountAmt);
            }
            set { }
        }

        public double unitPrice { get; set; }
        public double amount { get; set; }

        /// <summary>
        /// Derived from amount on each read; any value written here is dropped.
        /// </summary>
        public string amountFMT
        {
            get
            {
                return Utility.GetFormatedNumber(amount);
            }
            set { }
        }
        public bool hasLot { get; set; }
        public bool hasSerial { get; set; }

        /// <summary>
        /// Relationship attributes come from SQLiteNetExtensions; cascade operations apply through
        /// that library's child-aware calls, not through the plain Query and Get helpers here.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]      // One to many relationship with Child
        public List<Pending_serial> serialNo { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]      // One to many relationship with Child
        public List<Pending_lot> lotNo { get; set; }

        public double convertFactor { get; set; }
        public string ordUniq { get; set; }
        public bool Override { get; set; }
        public double ori_u_px { get; set; }
        public string comment { get; set; }
        public string itemType { get; set; }
        public string detailNo { get; set; }
        public bool isCompleted { get; set; }

        public bool IsKittingItem { get; set; }
        public string KittingNo { get; set; }
        public DateTime lineExpectedShipDate { get; set; }

        public string lineShipVia { get; set; }
        public double quantityCommit { get; set; }
        public bool lineDisAmtOver { get; set; }

        /// <summary>
        /// Starts both child lists empty, so callers can add serials or lots without a null check.
        /// </summary>
        public Pending_item_deleted()
        {
            serialNo = new List<Pending_serial>();
            lotNo = new List<Pending_lot>();
        }


        /// <summary>
        /// Executes caller-supplied SQL unchanged; yields an empty list when the database will not
        /// open or the query throws.
        /// </summary>
        public static List<Pending_item_deleted> Query(string dataBasePath, string query)
        {
            if (Pending_item_deleted.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        return Db.Query<Pending_item_deleted>(query);
                    }

                }
                catch (Exception)
                {
                    return new List<Pending_item_deleted>();
                }
                finally
                {
                    Pending_item_deleted.Close();
                }
            }

            return new List<Pending_item_deleted>();

        }

        /// <summary>
        /// No try block here, so a CreateTable exception propagates to the caller; false means only
        /// that Open failed.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Pending_item_deleted.Open(dataBasePath))
            {

                Db.CreateTable<Pending_item_deleted>();
                Pending_item_deleted.Close();
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when a row with this primary key exists; open or query failures report false,
        /// indistinguishable from absence.
        /// </summary>
        public static bool existed(string dataBasePath, int id)
        {
            List<Pending_item_deleted> list = new List<Pending_item_deleted>();
            bool retVal = false;

            if (Pending_item_deleted.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        list = Db.Query<Pending_item_deleted>("select * from Pending_item_deleted where id = ?", id);
                    }

                }
                catch (Exception)
                {
                    list = new List<Pending_item_deleted>();
                }
                finally
                {
                    Pending_item_deleted.Close();
                }
            }

            if (list.Count > 0)
                retVal = true;
            else
                retVal = false;

            return retVal;
        }

        /// <summary>
        /// Matches on pendingNo, itemNo, lineNo and ordUniq together and returns the id of the
        /// first hit, or -1 when nothing matches or the lookup fails. With no ORDER BY, if several
        /// rows match, the one returned depends on SQLite's row order.
        /// </summary>
        public static int existed(string dataBasePath, string pendingid, string itemNo, string lineNo, string ordUniq)
        {
            List<Pending_item_deleted> list = new List<Pending_item_deleted>();

            int retVal = -1;

            if (Pending_item_deleted.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        list = Db.Query<Pending_item_deleted>("select * from Pending_item_deleted where pendingNo = ? and itemNo = ? and lineNo = ? and ordUniq = ?", pendingid, itemNo, lineNo, ordUniq);
                    }

                }
                catch (Exception)
                {
                    list = new List<Pending_item_deleted>();
                }
                finally
                {
                    Pending_item_deleted.Close();
                }
            }

            if (list.Count > 0)
            {
                retVal = list[0].id;
            }

            return retVal;
        }

        /// <summary>
        /// Same lookup keyed on item, location and unit instead of line number and ordUniq. For
        /// example, a line for item I1 at location L1 in unit EA matches any stored row with those
        /// values under the same pendingNo, whatever its lineNo; -1 means no match or a failure.
        /// </summary>
        public static int existedfornewdoc(string dataBasePath, string pendingid, string itemNo, string location, string uom)
        {
            List<Pending_item_deleted> list = new List<Pending_item_deleted>();

            int retVal = -1;

            if (Pending_item_deleted.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        list = Db.Query<Pending_item_deleted>("select * from Pending_item_deleted where pendingNo = ? and itemNo = ? and location = ? and uom = ?", pendingid, itemNo, location, uom);
                    }

                }
                catch (Exception)
                {
                    list = new List<Pending_item_deleted>();
                }
                finally
                {
                    Pending_item_deleted.Close();
                }
            }

            if (list.Count > 0)
            {
                retVal = list[0].id;
            }

            return retVal;
        }

        /// <summary>
        /// sqlite-net Get throws for an unknown key, so both a missing row and any other error come
        /// back as null.
        /// </summary>
        public static Pending_item_deleted Get(string dataBasePath, int id)
        {
            if (Pending_item_deleted.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        return Db.Get<Pending_item_deleted>(id);
                    }

                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    Pending_item_deleted.Close();
                }
            }

            return null;
        }



        /// <summary>
        /// Reports true as soon as Open succeeds; what the inherited Delete does with the id is not
        /// checked.
        /// </summary>
        public static bool Delete(string dataBasePath, int id)
        {

            if (Pending_item_deleted.Open(dataBasePath))
            {
                Pending_item_deleted.Delete<Pending_item_deleted>(dataBasePath, id);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Produces the same file name as the other pending helpers, so these tables share one
        /// database per company and user.
        /// </summary>
        public static string dbpath()
        {
            string fileName = WS.currentCompanyName + "-" + WS.currentUser + "-pending" + ".db";
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + fileName);
        }

    }
}
