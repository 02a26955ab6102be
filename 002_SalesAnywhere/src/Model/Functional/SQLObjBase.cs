/*
 * Runs single SQLite operations against a database file through static helpers. Each public method
 * opens a connection into the shared static Db, performs one delete, update or insert, then closes
 * it. The whole sequence runs under the static syncer lock, and the inner locks on the same object
 * re-enter it because C# Monitor locks are reentrant. Failures are reported as false, or -1 from
 * Insert.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace SalesAnywhere.Model.Functional
{
    public class SQLObjBase
    {
        /// <summary>
        /// Shared by every caller in the process; the outer lock in each public method holds it
        /// from Open through Close.
        /// </summary>
        protected static object syncer = new object();
        protected static SQLiteConnection Db { get; set; }

        protected static bool Open(string dataBasePath)
        {
            try
            {
                // Each call replaces Db without closing the previous connection; callers hold
                // syncer around the whole open, use and close.
                Db = new SQLiteConnection(dataBasePath, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// When Db is already null the lock is skipped and true is returned, so calling Close twice
        /// returns true both times.
        /// </summary>
        protected static bool Close()
        {
            try
            {
                if (Db != null)
                {
                    lock (syncer)
                    {
                        Db.Close();
                    }
                }
                Db = null;
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool Delete<T>(string databasePath, object Key)
        {
            lock (syncer)
            if (Open(databasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        // A failed delete returns false; true does not mean that a row with the
                        // key existed.
                        Db.Delete<T>(Key);
                    }
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Runs in finally, so the connection is also closed on the path that returns
                    // false.
                    Close();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows the same open, delete, close sequence as Delete&lt;T&gt;, but passes the object
        /// itself rather than a key.
        /// </summary>
        public static bool Delete(string databasePath, object obj)
        {
            lock (syncer)
            if (Open(databasePath))
            {
                try
                {
                    lock (syncer)
                    {
                        Db.Delete(obj);
                    }
                }
                catch
                {
                    return false;
                }
                finally
                {
                    Close();
                }
                return true;
            }
            return false;
        }

        public static bool Update(string databasePath, object obj)
        {
            lock (syncer)
            if (Open(databasePath))
            {
                lock (syncer)
                {
                    Db.Update(obj);
                }
                Close();
                // True is returned whatever number of rows Db.Update changed.
                return true;
            }
            return false;
        }

        public static int Insert(string databasePath, object obj)
        {
            // Stays -1 only when Open fails; otherwise it holds whatever Db.Insert returns.
            int id = -1;
            lock (syncer)
            if (Open(databasePath))
            {
                lock (syncer)
                {
                    id = Db.Insert(obj);
                }
                Close();
            }
            return id;
        }

        public static bool InsertAll<T>(string databasePath, List<T> obj)
        {
            // An empty list still opens and closes the connection and returns true.
            lock (syncer)
            if (Open(databasePath))
            {
                lock (syncer)
                {
                    Db.InsertAll(obj);
                }
                Close();
                return true;
            }
            return false;
        }
    }
}
