// Stand-in for the SalesAnywhere web service's methods (the back-office side of Service1.asmx). Each public
// method answers the proxy operation of the same name from the SQLite data; an operation without a method here
// answers the fault "not implemented yet".
using System;
using System.Data;
using System.IO;
using System.Web.Services.Protocols;
using SalesAnywhere.Droid.localhost;

namespace SalesAnywhere.Service1StandIn
{
    public sealed partial class Service
    {
        /// <summary>Version the service reports; the app's version gates go up to 6.9.0.1.</summary>
        const string Version = "6.9.0.1";

        readonly Db db;

        /// <summary>Folder the service writes its files to; GET /MS/{path} serves them.</summary>
        public readonly string FilesRoot;

        /// <summary>The soap:Header AuthHeader of the call being answered (null when none was sent).</summary>
        public AuthHeader Auth;

        internal Service(string dbFile, string seedFile)
        {
            db = new Db(dbFile, seedFile);
            FilesRoot = Path.GetFullPath(dbFile + ".files");
            Directory.CreateDirectory(FilesRoot);
        }

        static SoapException Fault(string message)
        {
            return new SoapException(message, SoapException.ServerFaultCode);
        }

        static string Trim(string value)
        {
            return (value ?? "").Trim();
        }

        #region Configure server
        public string GetVersion() { return Version; }

        public bool IsHttps() { return false; }

        public string[] getCustomizations()
        {
            return db.Strings("SELECT Name FROM Customizations ORDER BY Name").ToArray();
        }
        #endregion

        #region Licence server's part: it always refuses (trial, expired, full, no licensee, nothing allowed)
        public bool istrial() { return true; }

        public bool CheckIfExpired() { return true; }

        public bool isFull() { return true; }

        public string CnName() { return ""; }

        public DataTable TrialPermission(string cmpName)
        {
            var table = new DataTable("TrialPermission");
            table.Columns.Add("transaction", typeof(string));
            table.Columns.Add("allow", typeof(string));
            foreach (string transaction in new[] { "ARInv", "ARpaym", "OEOrder", "OEPaym" })
                table.Rows.Add(transaction, "false");
            return table;
        }
        #endregion

        #region Log in and session
        public DataTable getCmpList()
        {
            return db.Table("Company", "SELECT LTDNAME, LTDDESC FROM Companies ORDER BY LTDNAME");
        }

        public string getDBID(string cmpName)
        {
            var dbID = db.Scalar("SELECT DBID FROM Companies WHERE LTDNAME = @p0", Trim(cmpName));
            if (dbID == null)
                throw Fault("Company " + Trim(cmpName) + " does not exist.");
            return (string)dbID;
        }

        /// <summary>One row when the user exists in the company; CorPass says whether the password matched.</summary>
        public DataTable LoadUser(string userId, string cmpName, string dbID, string userPW)
        {
            var users = db.Table("User",
                "SELECT u.password = @p3 AS CorPass, u.Permission, u.MaxDocDisPer, u.MaxLineDisPer, u.LocsQtySumBy " +
                "FROM Users u JOIN Companies c ON c.LTDNAME = u.cmpName WHERE u.userId = @p0 AND u.cmpName = @p1 AND c.DBID = @p2",
                Trim(userId), Trim(cmpName), Trim(dbID), userPW ?? "");
            var result = users.Clone();
            result.Columns["CorPass"].DataType = typeof(bool);
            foreach (DataRow row in users.Rows)
                result.Rows.Add(Convert.ToInt32(row["CorPass"]) == 1, row["Permission"], row["MaxDocDisPer"], row["MaxLineDisPer"], row["LocsQtySumBy"]);
            return result;
        }

        /// <summary>The user id when the user has any session, else "".</summary>
        public string isUserExistWithNoKey(string userId)
        {
            return (string)db.Scalar("SELECT userId FROM Sessions WHERE userId = @p0 LIMIT 1", Trim(userId)) ?? "";
        }

        /// <summary>The user id when this session (user, key, company) exists, else "".</summary>
        public string isUserExist(string userId, string key, string cmpName)
        {
            return (string)db.Scalar("SELECT userId FROM Sessions WHERE userId = @p0 AND key = @p1 AND cmpName = @p2 LIMIT 1",
                Trim(userId), key ?? "", Trim(cmpName)) ?? "";
        }

        /// <summary>Opens a session for a user whose password matches and returns its key.</summary>
        public string addUser(string userId, string cmpName, string dbName, string strPW)
        {
            var found = db.Scalar("SELECT userId FROM Users WHERE userId = @p0 AND cmpName = @p1 AND password = @p2",
                Trim(userId), Trim(cmpName), (strPW ?? "").ToUpperInvariant());
            if (found == null)
                throw Fault("User " + Trim(userId) + " cannot log in to " + Trim(cmpName) + ".");
            string key = Guid.NewGuid().ToString("N");
            db.Exec("INSERT INTO Sessions (userId, key, cmpName, dbID, uuid, loginTime) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                (string)found, key, Trim(cmpName), Trim(dbName), Auth == null ? null : Auth.UUID, DateTime.Now.ToString("yyyyMMddHHmmss"));
            return key;
        }

        public void removeUserWithNOkey(string userID)
        {
            db.Exec("DELETE FROM Sessions WHERE userId = @p0", Trim(userID));
        }

        public void removeUser(string userId, string key)
        {
            db.Exec("DELETE FROM Sessions WHERE userId = @p0 AND key = @p1", Trim(userId), key ?? "");
        }

        public DataTable GetPaymCodes(string cmpName)
        {
            return db.Table("Payment", "SELECT PaymCode, PaymType FROM PaymentCodes WHERE cmpName = @p0 ORDER BY PaymCode", Trim(cmpName));
        }

        public DataTable GetVariousSettingValue(string cmpName)
        {
            return db.Table("Setting", "SELECT defaultPOSCustomer, DEFPOSQ, DEFPOSO, DEFPOSS, DEFPOSI, isAutoCreatInv FROM Companies WHERE LTDNAME = @p0", Trim(cmpName));
        }

        public bool isICFracQty(string cmpName)
        {
            return Convert.ToInt32(db.Scalar("SELECT FracQty FROM Companies WHERE LTDNAME = @p0", Trim(cmpName)) ?? 0) == 1;
        }

        /// <summary>
        /// The company's locations that the calling user (from the auth header's session) may use:
        /// all of them when the user's Locations is empty.
        /// </summary>
        public string[] LoadAllPhyLoc(string dbID)
        {
            return db.Strings(
                "SELECT l.LOCATION FROM Locations l JOIN Companies c ON c.LTDNAME = l.cmpName " +
                "LEFT JOIN Users u ON u.cmpName = l.cmpName AND u.userId = @p1 " +
                "WHERE c.DBID = @p0 AND (IFNULL(u.Locations, '') = '' OR u.Locations LIKE '%|' || l.LOCATION || '|%') ORDER BY l.LOCATION",
                Trim(dbID), Auth == null ? "" : Trim(Auth.User)).ToArray();
        }

        /// <summary>Stores the push token on the user's offline-data requests; true when any was updated.</summary>
        public bool UpdateTokenRecord(string newToken, string[] uuids, string cmpName, string strUser, bool alwaysPushLast)
        {
            int updated = 0;
            foreach (string uuid in uuids ?? new string[0])
                updated += db.Exec("UPDATE OfflineRequests SET FBToken = @p0, PushLast = @p1 WHERE Uuid = @p2 AND cmpName = @p3 AND userId = @p4",
                    newToken, alwaysPushLast ? 1 : 0, uuid, Trim(cmpName), Trim(strUser));
            return updated > 0;
        }
        #endregion
    }
}
