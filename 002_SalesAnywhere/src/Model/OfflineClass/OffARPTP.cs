/*
 * Maps a payment-code row to a SQLite table keyed by PAYMCODE and offers static helpers over the
 * inherited Db connection: Query runs raw SQL, CreateTables creates the table, and dbpath builds a
 * per-company, per-user file path. Each helper opens the database at the path it is given and
 * closes it again before returning.
 */
using SQLite;
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.Generic;

namespace SalesAnywhere.Model.OfflineClass
{
    public class OffARPTP : SQLObjBase
    {
        [PrimaryKey]
        public string PAYMCODE { get; set; }
        /// <summary>
        /// 1 - Credit card, 2 - Cash, 3 - Cheque, 4 - Other
        /// </summary>
        public int PAYMTYPE { get; set; }

        public OffARPTP() { }

        #region Functional

        public static List<OffARPTP> Query(string dataBasePath, string query)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    // The query runs under the shared syncer lock; an exception gives an empty
                    // list, as does a failed Open, and Close runs in finally on both paths.
                    lock (syncer)
                    {
                        return Db.Query<OffARPTP>(query);
                    }
                }
                catch
                {
                    return new List<OffARPTP>();
                }
                finally
                {
                    Close();
                }
            }
            return new List<OffARPTP>();
        }

        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffARPTP>();
                Close();
                return true;
            }
            return false;
        }

        public static string dbpath()
        {
            // Company C1 and user U1 give the file C1-U1.db in the local application data folder.
            string filename = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + filename);
        }

        #endregion Functional
    }
}
