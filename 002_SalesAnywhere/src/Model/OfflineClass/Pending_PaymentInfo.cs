/*
 * Maps one payment line of a pending document to a SQLite table through sqlite-net and offers
 * static helpers that open the database at a given path, run one operation and release it. Query,
 * existed and Get run under the inherited syncer lock and close in a finally block. They turn any
 * exception into an empty list, false or null, so callers cannot tell a failure from a missing
 * row. Rows link to a Pending record through the pendingNo column, and the FMT properties only
 * format the stored numbers for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SalesAnywhere.Model.OfflineClass
{
    public class Pending_PaymentInfo : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        /// <summary>
        /// Stored in column pendingNo; holds the key of the owning Pending record rather than an
        /// int id.
        /// </summary>
        [Column("pendingNo")]
        [ForeignKey(typeof(Pending))]   // Specify the foreign key
        public string pendingid { get; set; }

        public string DocNo { get; set; }
        public string pendingDoc { get; set; }
        public string paymentNo { get; set; }
        public string paymentCode { get; set; }
        public double amount { get; set; }

        /// <summary>
        /// Recomputed from amount on every read; the empty setter discards any value assigned to
        /// it, so the formatted text always follows amount.
        /// </summary>
        public string amountFMT
        {
            get
            {
                return Utility.GetFormatedNumber(amount);
            }
            set { }
        }

        public double beforePostamount { get; set; }

        public string beforePostamountFMT
        {
            get
            {
                return Utility.GetFormatedNumber(beforePostamount);
            }
            set { }
        }
        public bool IsVisbeforePostAmt { get; set; }
        public string str_CheckReceipt { get; set; }

        public bool payBeforePost { get; set; }
        public int oearFlag { get; set; }
        public bool Prepayment { get; set; }
        public string paymentVsDocNo { get; set; }
        public string paymentInfoStr { get; set; }
        public bool isNew { get; set; }


        public Pending_PaymentInfo()
        {
        }


        /// <summary>
        /// Runs the caller's SQL text as given and maps each row to this type; returns an empty
        /// list when the database will not open or the query throws.
        /// </summary>
        public static List<Pending_PaymentInfo> Query(string dataBasePath, string query)
        {
            if (Pending_PaymentInfo.Open(dataBasePath))
            {
                try
                {
                    // Db is shared across helpers, so the call is serialized on syncer; the
                    // finally block still runs Close after the result has been taken.
                    lock (syncer)
                    {
                        return Db.Query<Pending_PaymentInfo>(query);
                    }

                }
                catch (Exception)
                {
                    return new List<Pending_PaymentInfo>();
                }
                finally
                {
                    Pending_PaymentInfo.Close();
                }
            }

            return new List<Pending_PaymentInfo>();

        }

        /// <summary>
        /// Has no try block, so an exception from CreateTable reaches the caller; returns false
        /// only when Open fails.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Pending_PaymentInfo.Open(dataBasePath))
            {

                Db.CreateTable<Pending_PaymentInfo>();
                Pending_PaymentInfo.Close();
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when at least one row has this primary key; an open or query failure also yields
        /// false, the same as a missing row.
        /// </summary>
        public static bool existed(string dataBasePath, int id)
        {
            List<Pending_PaymentInfo> list = new List<Pending_PaymentInfo>();
            bool retVal = false;

            if (Pending_PaymentInfo.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        list = Db.Query<Pending_PaymentInfo>("select * from Pending_PaymentInfo where id = ?", id);
                    }

                }
                catch (Exception)
                {
                    list = new List<Pending_PaymentInfo>();
                }
                finally
                {
                    Pending_PaymentInfo.Close();
                }
            }

            if (list.Count > 0)
                retVal = true;
            else
                retVal = false;

            return retVal;
        }


        /// <summary>
        /// sqlite-net Get throws when no row has the key, and the catch turns that into null, as it
        /// does for any other error.
        /// </summary>
        public static Pending_PaymentInfo Get(string dataBasePath, int id)
        {
            if (Pending_PaymentInfo.Open(dataBasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        return Db.Get<Pending_PaymentInfo>(id);
                    }

                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    Pending_PaymentInfo.Close();
                }
            }

            return null;
        }



        /// <summary>
        /// Returns true whenever Open succeeds; the outcome of the inherited Delete call is not
        /// inspected.
        /// </summary>
        public static bool Delete(string dataBasePath, int id)
        {

            if (Pending_PaymentInfo.Open(dataBasePath))
            {
                Pending_PaymentInfo.Delete<Pending_PaymentInfo>(dataBasePath, id);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a per-company, per-user file name, e.g. company C1 and user U1 give
        /// C1-U1-pending.db under the LocalApplicationData folder.
        /// </summary>
        public static string dbpath()
        {
            string fileName = WS.currentCompanyName + "-" + WS.currentUser + "-pending" + ".db";
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + fileName);
        }

    }
}
