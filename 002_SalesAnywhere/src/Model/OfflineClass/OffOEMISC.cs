/*
 * Stores one miscellaneous charge per row in the offline SQLite database named from the current
 * company and user. CreateTables opens the given path through the base class, creates the table
 * and closes it. If the open fails, it returns false without creating anything.
 */
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.IO;

namespace SalesAnywhere.Model.OfflineClass
{
    public class OffOEMISC : SQLObjBase
    {
        /// <summary>
        /// SQLite fills Uniq on insert, so several rows may share the same MISCCHARGE code without
        /// clashing on the key.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }

        //OESETTINGS.CURRENCY
        public string CURRENCY { get; set; }

        public string MISCCHARGE { get; set; }

        public int AUDTDATE { get; set; }

        public int AUDTTIME { get; set; }

        public string AUDTUSER { get; set; }

        public string AUDTORG { get; set; }

        public string DESC { get; set; }

        public string MISCACCT { get; set; }

        public double AMOUNT { get; set; }

        public int VALUES { get; set; }

        public int HASJOB { get; set; }

        public double EXTCOST { get; set; }

        public string MCCOSTEXP { get; set; }

        public string MCCLEARING { get; set; }

        /// <summary>
        /// Each call rebuilds the name from WS, so a change of company or user yields a different
        /// file.
        /// </summary>
        public static string dbpath()
        {
            var dbname = WS.currentCompanyName + "-" + WS.currentUser + ".db";
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/" + dbname);
        }

        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffOEMISC>();
                Close();

                return true;
            }
            else
            {
                return false;
            }
        }
        public OffOEMISC()
        {
        }
    }
}
