// Issue 12: offline data (request, check, download, go offline), working offline on the downloaded database,
// the push token and the "offline data prepared" notice.
using System.IO;
using Microsoft.Data.Sqlite;
using Plugin.FirebasePushNotification;
using Xunit;

namespace SalesAnywhere.Tests
{
    public class OfflineTests
    {
        static AppDriver OfflineUser() => new AppDriver().PointAtService().LoggedIn("ADMIN").OfflineEnabled("ADMIN");

        static object Local(AppDriver app, string file, string sql, params object[] values)
        {
            using (var db = new SqliteConnection("Data Source=" + Path.Combine(app.DataDir, file)))
            {
                db.Open();
                var command = db.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("$" + i, values[i]);
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void DownloadedDataTurnsOfflineOnAndServesTheCustomerSearch()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                app.Do("tap offlineData", "tap requestButton");
                Assert.Contains("\"Offline database status: 100\"", app.Do("tap checkButton"));
                var screen = app.Do("answer OK", "tap downloadButton");
                Assert.Contains("OfflineReady: \"" + StringResources.lbl_OfflineDBisReady + "\"", screen);
                Assert.Equal(1L, app.Query("SELECT COUNT(*) FROM OfflineRequests WHERE Downloaded = 1 AND userId = 'ADMIN'"));
                Assert.Equal(app.Query("SELECT COUNT(*) FROM Customers WHERE cmpName = 'SAMINC'"), Local(app, "SAMINC-ADMIN.db", "SELECT COUNT(*) FROM OfflineCustomer"));

                screen = app.Do("back", "toggle switch1");
                Assert.Contains("Switch switch1: on", screen);
                Assert.Contains("CustButton offlineData: \"Offline data\" [disabled]", screen);
                Assert.Contains("[LogoutItem \"Logout\" disabled]", screen);

                // offline, the customer search reads the downloaded database: a customer added on the server since is not there
                app.Query("INSERT INTO Customers (cmpName, IDCUST, NAMECUST, CODECURN, PRICLIST) VALUES ('SAMINC', 'C9999', 'Added Later', 'CAD', 'STD')");
                screen = app.Do("tap salesButton");
                Assert.Contains("C1100 | Northwind Traders", screen);
                Assert.DoesNotContain("C9999", screen);
            }
        }

        [Fact]
        public void OfflineWithoutADownloadedDatabaseIsRefused()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                Assert.Contains(StringResources.NoDatabase_error, app.Do("toggle switch1"));
                var screen = app.Do("answer OK");
                Assert.Contains("Switch switch1: off", screen);
                Assert.Contains("CustButton offlineData: \"Offline data\"\n", screen.Replace("\r", ""));
            }
        }

        [Fact]
        public void HomePageSendsTheNewTokenAndThePreparedNoticeOpensTheBundle()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                app.Do("tap offlineData", "tap requestButton", "back");
                var uuid = (string)app.Query("SELECT Uuid FROM OfflineRequests");
                var token = "a" + CrossFirebasePushNotification.Current.Token.Replace(":", "");
                Assert.Equal(token, app.Query("SELECT FBToken FROM OfflineRequests"));

                // the request was made with an older token: the home page sends the current one
                app.Stop();
                Local(app, "UserDbInfo.db", "UPDATE UserDbInfo SET FBToken = 'aold'");
                app.Query("UPDATE OfflineRequests SET FBToken = 'aold'");
                app.Start();
                Assert.Equal(token, app.Query("SELECT FBToken FROM OfflineRequests"));

                var tag = uuid + "|" + app.Query("SELECT fileSize FROM OfflineRequests") + "|1";
                var screen = app.Do("push " + tag + " \"" + StringResources.msg_offlineDataPrepared + ": SAMINC|ADMIN|" + uuid + "|1\"");
                Assert.Contains("Page: OfflineData_Page", screen);
                Assert.Contains("OfflineReady: \"" + StringResources.lbl_OfflineDBisReady + "\"", screen);
                Assert.Equal(1L, app.Query("SELECT Notified FROM OfflineRequests"));
                Assert.NotNull(Local(app, "UserDbInfo.db", "SELECT NoteReceived FROM UserDbInfo WHERE Uuid = $0", uuid));
            }
        }
    }
}
