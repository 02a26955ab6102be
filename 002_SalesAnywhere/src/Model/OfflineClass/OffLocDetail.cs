/*
 * Maps one ship-to location of a customer, with address and contact details, in the OffLocDetail
 * SQLite table. The customerId foreign key ties each row to an OfflineCustomer, whose shipLocation
 * list holds these rows.
 */
using System;
using System.IO;
using SalesAnywhere.Model.Functional;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SalesAnywhere.Model.OfflineClass
{
    public class OffLocDetail : SQLObjBase
    {
        [PrimaryKey, AutoIncrement]
        public int Uniq { get; set; }

        /// <summary>
        /// Holds the owning customer's key. SQLiteNetExtensions uses this ForeignKey to fill
        /// OfflineCustomer.shipLocation. The column name is fixed to customerId.
        /// </summary>
        [Column("customerId"), ForeignKey(typeof(OfflineCustomer))]
        public string customerId { get; set; }
        public string locCode { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string address4 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
        public string description { get; set; }
        public string telephone { get; set; }
        public string fax { get; set; }
        public string email { get; set; }
        public string contactName { get; set; }
        public string contactPhone { get; set; }
        public string contactFax { get; set; }
        public string contactEmail { get; set; }



        public OffLocDetail()
        {

        }

        /// <summary>
        /// Returns false only when Open fails.
        /// </summary>
        public static bool CreateTables(string dataBasePath)
        {
            if (Open(dataBasePath))
            {
                Db.CreateTable<OffLocDetail>();
                Close();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Same per-company, per-user path as the other offline tables.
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
