/*
 * Keeps one SQLite record per company and user pair, with a period number and a download date.
 * CreateUser opens the file at dbpath, makes sure the table exists and inserts a record.
 * CreateTables sets up the same table in another database through the shared SQLObjBase
 * connection.
 */
using System;
using System.IO;
using SalesAnywhere.Model.Functional;
using SQLite;

namespace SalesAnywhere.Model.Class
{
    class UserDbVension : SQLObjBase
    {
        [PrimaryKey]
        public string UuId { get; set; }

        public string cmpName { get; set; }

        public string userId { get; set; }

        public int period { get; set; }

        public DateTime DownloadDate { get; set; } = DateTime.MinValue;


        public UserDbVension()
        {
        }

        public static void CreateUser(string userid, string cmpName)
        {

            SQLiteConnection db = new SQLiteConnection(dbpath());
            db.CreateTable<UserDbVension>();

            // The key is the company name followed directly by the user id, so "SAM" and "U1" give
            // "SAMU1". Inserting the same pair again breaks the primary key.
            UserDbVension user = new UserDbVension
            {
                UuId = cmpName + userid,
                cmpName = cmpName,
                userId = userid
            };

            db.Insert(user);


        }

        public static bool CreateTables(string databasePath)
        {
            // Returns false without touching the database when Open fails.
            if (SQLObjBase.Open(databasePath))
            {
                SQLObjBase.Db.CreateTable<UserDbVension>();

                SQLObjBase.Close();

                return true;
            }
            else
                return false;
        }

        public static string dbpath()
        {
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/UserDbInfo.db";
            var path = Path.Combine(documentsPath);
            return path;
        }
    }
}
