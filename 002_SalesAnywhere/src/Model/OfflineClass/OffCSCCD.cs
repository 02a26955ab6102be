using SQLite;
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.Generic;

namespace SalesAnywhere.Model.OfflineClass
{
    /// <summary>
    /// Offline currency row keyed by CURID. It carries the formatting rules (decimals, separators,
    /// symbol position, negative style) used to display amounts.
    /// </summary>
    public class OffCSCCD : SQLObjBase
    {
        /// <summary>
        /// Currency code
        /// </summary>
        [PrimaryKey]
        public string CURID { get; set; }
        /// <summary>
        /// Currency description
        /// </summary>
        public string CURNAME { get; set; }
        /// <summary>
        /// Currency symbol, e.g. $ for currency code USD
        /// </summary>
        public string SYMBOL { get; set; }

        /// <summary>
        /// Controlling decimal places (i.e. 3 decimals, 2 decimals or zero decimals)
        /// </summary>
        public int DECIMALS { get; set; }
        /// <summary>
        /// 1 Before Amount, 2 after amount, 3 Before unsigned amount, 4 After unsigned amount
        /// </summary>
        public int SYMBOLPOS { get; set; }
        /// <summary>
        /// Thousand separator e.g. in 1,000.00 the , is the thousand separator
        /// </summary>
        public string THOUSSEP { get; set; }
        /// <summary>
        /// Decimal separator e.g. in 1,000.00 the . is the decimal separator
        /// </summary>
        public string DECSEP { get; set; }
        /// <summary>
        /// Negative display i.e. 1 - -123, 2 -123-, 3 (123), 4 0-007
        /// </summary>
        public int NEGDISP { get; set; }

        public OffCSCCD() { }

        #region Functional

        /// <summary>
        /// Errors and open failures both return an empty list, so a missing table looks the same as
        /// having no currencies.
        /// </summary>
        public static List<OffCSCCD> Query(string dataBasePath, string query)
        {
            if (Open(dataBasePath))
            {
                try
                {
                    // Queries are serialised and the connection is always closed afterwards.
                    lock (syncer)
                    {
                        return Db.Query<OffCSCCD>(query);
                    }
                }
                catch
                {
                    return new List<OffCSCCD>();
                }
                finally
                {
                    Close();
                }
            }
            return new List<OffCSCCD>();
        }

        /// <summary>
        /// Returns true once the table exists. Calling it again keeps existing rows.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffCSCCD>();
                Close();
                return true;
            }
            return false;
        }

        public static string dbpath()
        {
            // The file name depends on the current company and user, so it must be read after
            // login sets them.
            string filename = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + filename);
        }

        #endregion Functional
    }
}
