// Test helper: runs the program as a user meets it. It starts the web-service stand-in (stubs/Service1) on a
// free loopback port with a fresh database, and the app through the Host (stubs/Host) in a fresh data folder.
// Jobs behind the licence check begin the way DESIGN.md sets: the test writes a session row into the
// stand-in's database and the app's saved session property before the app starts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using Microsoft.Data.Sqlite;
using SalesAnywhere.Host;
using SalesAnywhere.Model.Functional;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SalesAnywhere.Tests
{
    public sealed class AppDriver : IDisposable
    {
        static readonly string Root = FindRoot();
        readonly Process service;
        HostSession host;
        AppDomain domain;
        public readonly int Port;
        public readonly string Folder, DbFile, DataDir;
        public string Last { get; private set; } = "";

        public AppDriver()
        {
            Folder = Path.Combine(Path.GetTempPath(), "sa-test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            DataDir = Path.Combine(Folder, "app");
            DbFile = Path.Combine(Folder, "service1.db");
            Directory.CreateDirectory(DataDir);
            Port = FreePort();
            var exe = Path.Combine(Root, "stubs", "Service1", "bin", "Debug", "net48", "Service1.exe");
            if (!File.Exists(exe)) exe = exe.Replace(Path.Combine("bin", "Debug"), Path.Combine("bin", "Release"));
            service = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {Port} \"{DbFile}\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            service.OutputDataReceived += (s, e) => { };
            service.ErrorDataReceived += (s, e) => { };
            service.BeginOutputReadLine();
            service.BeginErrorReadLine();
            for (int i = 0; i < 100 && !Listening(Port); i++) Thread.Sleep(100);
        }

        /// <summary>Saves what the settings page would: this machine's stand-in as the server.</summary>
        public AppDriver PointAtService(int? port = null)
        {
            SetProperty("ip", "127.0.0.1");
            SetProperty("port", port ?? Port);
            SetProperty("isHttps", "False");
            return this;
        }

        /// <summary>A user already logged in: a session row in the stand-in and the app's saved session.</summary>
        public AppDriver LoggedIn(string user, string company = "SAMINC", string key = null)
        {
            key = key ?? AddSession(user, company);
            var permission = (string)Query("SELECT Permission FROM Users WHERE userId = $0 AND cmpName = $1", user, company);
            var session = new SessionInfo { currentUser = user, currentUserKey = key, currentCompanyName = company, currentDBID = company, currentUserPermission = permission, customizations = new List<string>() };
            // the payment codes a login loads (GetPaymCodes)
            var codes = (string)Query("SELECT group_concat(PaymCode || ':' || PaymType) FROM (SELECT * FROM PaymentCodes WHERE cmpName = $0 ORDER BY PaymCode)", company);
            session.currentPaymCodeList = codes.Split(',').Select(c => new SalesAnywhere.Model.Class.PaymCode { paymCode = c.Split(':')[0], paymType = c.Split(':')[1] }).ToList();
            foreach (var field in typeof(SessionInfo).GetFields())
                if (field.FieldType == typeof(bool) && field.Name.ToUpperInvariant() == field.Name && permission.Contains("|" + field.Name + "|"))
                    field.SetValue(session, true);
            SetProperty("sessionInfo", Newtonsoft.Json.JsonConvert.SerializeObject(session));
            SetProperty("company", company);
            SetProperty("salesanywhereuser", user);
            return this;
        }

        /// <summary>A live session of the user in the stand-in's database; returns its key.</summary>
        public string AddSession(string user, string company = "SAMINC")
        {
            var key = Guid.NewGuid().ToString("N");
            Query("INSERT INTO Sessions(userId, key, cmpName, dbID, uuid, loginTime) VALUES ($0, $1, $2, $2, NULL, '20260101000000')", user, key, company);
            return key;
        }

        /// <summary>Runs SQL statements on the stand-in's database.</summary>
        public void Execute(string sql)
        {
            using (var db = new SqliteConnection("Data Source=" + DbFile))
            {
                db.Open();
                var command = db.CreateCommand();
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>Runs SQL on the stand-in's database ($0, $1, ... are the values) and returns the first value.</summary>
        public object Query(string sql, params object[] values)
        {
            using (var db = new SqliteConnection("Data Source=" + DbFile))
            {
                db.Open();
                var command = db.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("$" + i, values[i]);
                return command.ExecuteScalar();
            }
        }

        /// <summary>Starts the app through the Host (as Android starts MainActivity) and returns the first screen.</summary>
        public string Start(bool tablet = false)
        {
            // Each start is a fresh app process, as on a device: its own AppDomain, so the app's statics start anew.
            domain = AppDomain.CreateDomain("app", null, AppDomain.CurrentDomain.SetupInformation);
            host = (HostSession)domain.CreateInstanceAndUnwrap(typeof(HostSession).Assembly.FullName, typeof(HostSession).FullName,
                false, 0, null, new object[] { DataDir, tablet }, null, null);
            host.Start();
            return Last = host.Screen();
        }

        /// <summary>Runs Host commands, one a line, and returns the screen after the last.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                Last = host.Do(command);
                Log?.Invoke("> " + command + "\n" + Last);
            }
            return Last;
        }

        /// <summary>Runs a test's own call inside the running app (a stand-in's test switch).</summary>
        public void InApp(CrossAppDomainDelegate call) => domain.DoCallBack(call);

        /// <summary>Where each command and the screen after it are written (a test's output).</summary>
        public System.Action<string> Log;

        /// <summary>A port on this machine where nothing listens.</summary>
        public static int ClosedPort() => FreePort();

        /// <summary>Ends the app as Android would when it goes away (Properties saved).</summary>
        public void Stop()
        {
            host?.Dispose();
            host = null;
            domain = null; // not unloaded: Mono fails to unload a domain whose threads are still parked
        }

        void SetProperty(string key, object value)
        {
            var file = Path.Combine(DataDir, "PropertyStore.forms");
            var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
            var properties = new Dictionary<string, object>();
            if (File.Exists(file))
                using (var stream = File.OpenRead(file)) properties = (Dictionary<string, object>)serializer.ReadObject(stream);
            properties[key] = value;
            using (var stream = File.Create(file)) serializer.WriteObject(stream, properties);
        }

        public void Dispose()
        {
            Stop();
            try { service.Kill(); service.WaitForExit(5000); } catch (InvalidOperationException) { }
            try { Directory.Delete(Folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static bool Listening(int port)
        {
            try { using (var client = new TcpClient()) { client.Connect(IPAddress.Loopback, port); return true; } }
            catch (SocketException) { return false; }
        }

        static string FindRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !Directory.Exists(Path.Combine(dir, "stubs", "Service1"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>What login also keeps from the stand-in: GetVariousSettingValue's default POS customer,
        /// document type and isAutoCreatInv, and GetPaymCodes' payment codes, added to the saved session of LoggedIn.</summary>
        public AppDriver WithPosSettings(string company = "SAMINC")
        {
            var file = Path.Combine(DataDir, "PropertyStore.forms");
            var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
            Dictionary<string, object> properties;
            using (var stream = File.OpenRead(file)) properties = (Dictionary<string, object>)serializer.ReadObject(stream);
            var session = Newtonsoft.Json.JsonConvert.DeserializeObject<SessionInfo>((string)properties["sessionInfo"]);
            var row = ((string)Query("SELECT defaultPOSCustomer || '|' || DEFPOSQ || DEFPOSO || DEFPOSS || DEFPOSI || isAutoCreatInv FROM Companies WHERE LTDNAME = $0", company)).Split('|');
            session.defaultCustomerCode = row[0];
            session.defaultPOSQuot = row[1][0] == '1';
            session.defaultPOSOrder = row[1][1] == '1';
            session.defaultPOSShip = row[1][2] == '1';
            session.defaultPOSInv = row[1][3] == '1';
            session.isAutoCreateInvoice = row[1][4] == '1';
            session.currentPaymCodeList = new List<SalesAnywhere.Model.Class.PaymCode>();
            foreach (var code in ((string)Query("SELECT group_concat(PaymCode || ':' || PaymType) FROM PaymentCodes WHERE cmpName = $0", company)).Split(','))
                session.currentPaymCodeList.Add(new SalesAnywhere.Model.Class.PaymCode { paymCode = code.Split(':')[0], paymType = code.Split(':')[1] });
            SetProperty("sessionInfo", Newtonsoft.Json.JsonConvert.SerializeObject(session));
            return this;
        }

        /// <summary>What logging in with Enable offline on leaves: the saved switch and the user's
        /// UserDbVension row (Localfunction.setcurrent) in the app's UserDbInfo.db, no download yet.</summary>
        public AppDriver OfflineEnabled(string user, string company = "SAMINC")
        {
            SetProperty("isEnableOffline", "True");
            using (var db = new SqliteConnection("Data Source=" + Path.Combine(DataDir, "UserDbInfo.db")))
            {
                db.Open();
                var command = db.CreateCommand();
                command.CommandText = "CREATE TABLE UserDbVension (UuId varchar PRIMARY KEY NOT NULL, cmpName varchar, userId varchar, period integer, DownloadDate bigint); " +
                    "INSERT INTO UserDbVension VALUES ($id, $cmp, $user, 0, 0)";
                command.Parameters.AddWithValue("$id", company + user);
                command.Parameters.AddWithValue("$cmp", company);
                command.Parameters.AddWithValue("$user", user);
                command.ExecuteNonQuery();
            }
            return this;
        }
    }
}
