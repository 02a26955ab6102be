// Offline data (request, check, download, go offline), working offline on the downloaded database,
// the push token and the "offline data prepared" notice.
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.OfflineClass;
using Xunit;

namespace SalesAnywhere.Tests
{
    /// <summary>
    /// Each test builds its own driver inside a using block, so the app and its data are disposed
    /// when the test ends and no state carries over to the next fact.
    /// </summary>
    public class OfflineTests
    {
        /// <summary>
        /// Every test here starts from this chain: the driver points at the service, ADMIN is
        /// logged in and offline use is enabled for ADMIN; each test still has to call Start
        /// itself.
        /// </summary>
        static AppDriver OfflineUser() => new AppDriver().PointAtService().LoggedIn("ADMIN").OfflineEnabled("ADMIN");

        /// <summary>
        /// Runs one scalar SQL statement against a SQLite file in the app's data directory, while
        /// app.Query reads the service's tables. Values bind by position, so Local(app,
        /// "UserDbInfo.db", "... WHERE Uuid = $0", uuid) binds uuid to $0. Callers ignore the
        /// result for ALTER and UPDATE statements.
        /// </summary>
        static object Local(AppDriver app, string file, string sql, params object[] values)
        {
            // The connection is disposed when the block ends, so the file is closed before the app
            // touches it again.
            using (var db = new SqliteConnection("Data Source=" + Path.Combine(app.DataDir, file)))
            {
                db.Open();
                var command = db.CreateCommand();
                command.CommandText = sql;
                // Parameter names come from the array index and so match the $0, $1 placeholders
                // in the SQL.
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("$" + i, values[i]);
                // Callers compare the returned object directly, so its type matters: COUNT comes
                // back as a long (3L) and a REAL column as a double (118.0).
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void DownloadedDataTurnsOfflineOnAndServesTheCustomerSearch()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                app.Do("tap offlineData", "type dateLength 3", "tap requestButton");
                // The status check must report 100 before the download is offered; its prompt is
                // answered with OK in the next step.
                Assert.Contains("\"Offline database status: 100\"", app.Do("tap checkButton"));
                var screen = app.Do("answer OK", "tap downloadButton");
                Assert.Contains("OfflineReady: \"" + StringResources.lbl_OfflineDBisReady + "\"", screen);
                // Exactly one request row for ADMIN must be flagged as downloaded on the service.
                Assert.Equal(1L, app.Query("SELECT COUNT(*) FROM OfflineRequests WHERE Downloaded = 1 AND userId = 'ADMIN'"));
                // The local file is named after company and user (SAMINC-ADMIN.db), and its
                // customer table must hold as many rows as the service has for SAMINC.
                Assert.Equal(app.Query("SELECT COUNT(*) FROM Customers WHERE cmpName = 'SAMINC'"), Local(app, "SAMINC-ADMIN.db", "SELECT COUNT(*) FROM OfflineCustomer"));
                // The request above was made with a date length of 3, and the price table must
                // hold three distinct price dates.
                Assert.Equal(3L, Local(app, "SAMINC-ADMIN.db", "SELECT COUNT(DISTINCT pxdate) FROM Offitemprice"));
                // stock as online: the seeded invoice INV0001001 has taken 2 hammers from WH1
                Assert.Equal(118.0, Local(app, "SAMINC-ADMIN.db", "SELECT QtyOnHand FROM Offitemlocdtl WHERE itemNo = 'A1100' AND location = 'WH1'"));

                // Going back and toggling switch1 turns offline mode on; while offline, the
                // Offline data button and Logout are disabled.
                screen = app.Do("back", "toggle switch1");
                Assert.Contains("Switch switch1: on", screen);
                Assert.Contains("CustButton offlineData: \"Offline data\" [disabled]", screen);
                Assert.Contains("[LogoutItem \"Logout\" disabled]", screen);

                // offline, the customer search reads the downloaded database: a customer added on the server since is not there
                app.Query("INSERT INTO Customers (cmpName, IDCUST, NAMECUST, CODECURN, PRICLIST) VALUES ('SAMINC', 'C9999', 'Added Later', 'CAD', 'STD')");
                screen = app.Do("tap salesButton");
                Assert.Contains("C1100 | Northwind Traders", screen);
                Assert.DoesNotContain("C9999", screen);
                // the start of a formatted item number finds its items, as online
                screen = app.Do("item Customer_List C1200", "toolbar addItemButton", "type ItemNo A1-", "tap SearchButton");
                Assert.Contains("A1-100", screen);
                Assert.Contains("A1-200", screen);
                Assert.DoesNotContain("B2-100", screen);
                // A1-200 is not on Blue Lake's list WHS: it is priced from the company's default list STD; the service
                // item S9-100, stocked nowhere, is priced at the location too
                screen = app.Do("type ItemNo \"\"", "tap SearchButton", "tap A1-200", "tap S9-100", "tap MutiSelectButton");
                // At quantity 1 with no discount, the unit price and the two amounts after it are
                // all the same value.
                Assert.Contains("A1-200 | Screwdriver set | 1 EA | 39.50 / EA | 39.50 | 39.50", screen);
                Assert.Contains("S9-100 | Installation service | 1 HR | 85.00 / HR | 85.00 | 85.00", screen);
            }
        }

        [Fact]
        public void OrderKeptOfflineIsPostedBackOnlineAndCleared()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                // The whole download sequence runs in one Do call and ends with offline mode on.
                app.Do("tap offlineData", "tap requestButton", "tap checkButton", "answer OK", "tap downloadButton", "back", "toggle switch1");
                // offline: customer, two items priced from the downloaded database, posted as a pending order
                var screen = app.Do("tap salesButton", "item Customer_List C1100", "toolbar addItemButton", "tap SearchButton", "tap A1-100", "tap B2-100", "tap MutiSelectButton");
                Assert.Contains("A1-100 | Hammer | 1 EA | 24.99 / EA | 24.99 | 24.99", screen);
                // 34.99 is 24.99 for the hammer plus 10.00 for the B2-100 line.
                Assert.Contains("Sub_Total_BeforeDisc_phone_Item_Tab: \"34.99\"", screen);
                // The first Post is answered No and the second is confirmed; the document number
                // starts with ADMIN_O, and the service has no document with that reference yet, so
                // the order is pending locally.
                screen = app.Do("tap PostButton", "tap No", "tap PostButton", "answer Confirm");
                Assert.Contains("Document ADMIN_O", screen);
                Assert.Equal(0L, app.Query("SELECT COUNT(*) FROM OEDocs WHERE REFERENCE LIKE 'ADMIN_O%'"));
                // the offline stock of the lines' locations is reduced in stocking units (a BOX of B2-100 is 100 EA)
                Assert.Equal(3900.0, Local(app, "SAMINC-ADMIN.db", "SELECT QtytAvailableToShip FROM Offitemlocdtl WHERE itemNo = 'B2100' AND location = 'WH1'"));

                // a payment taken offline on the pending order
                app.Do("answer OK", "tap pendingDocButton", "tab Order", "item view 0", "tap Payment", "pick PaymentCodePicker CASH", "type AmountEntry 20", "tap AddButton");
                Assert.Contains("CASH | Document No. | Check receipt | Receipt amount | 20.00", app.Do("answer Confirm"));

                // back online: the pending order and its payment are posted with the usual web methods, then cleared
                app.Do("back", "toolbar up", "toolbar up", "toggle switch1", "tap pendingDocButton", "tab Order");
                Assert.Contains("Northwind Traders", app.Do("item view 0"));
                Assert.Contains("was posted", app.Do("tap Post", "answer Confirm"));
                // Both lines of the offline order arrive as OELines joined to a type O document
                // for C1100 that carries the ADMIN_O reference.
                Assert.Equal(2L, app.Query("SELECT COUNT(*) FROM OELines l JOIN OEDocs d ON d.cmpName = l.cmpName AND d.DocNo = l.DocNo WHERE d.CUSTOMER = 'C1100' AND d.DocType = 'O' AND d.REFERENCE LIKE 'ADMIN_O%'"));
                Assert.Equal("CASH 20", app.Query("SELECT p.PaymCode || ' ' || p.Amount FROM Payments p JOIN OEDocs d ON d.cmpName = p.cmpName AND d.DocNo = p.DocNo WHERE d.REFERENCE LIKE 'ADMIN_O%'"));
                // Clearing all posted entries leaves the pending order list empty.
                Assert.Contains("ListView view: 0 rows", app.Do("answer OK", "toolbar up", "tap clearAllPost", "answer Confirm"));
            }
        }

        [Fact]
        public void DownloadedQuotationIsFoundAndOpenedOffline()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                app.Do("tap offlineData", "tap requestButton", "tap checkButton", "answer OK", "tap downloadButton", "back", "toggle switch1");
                // The quotation search runs against the downloaded order headers and finds the
                // quotation QUO0001001.
                var screen = app.Do("tap documentButton", "toggle IncludedDateRangeCheckBox", "pick completePicker Quotation", "tap Search_Button");
                // Carriage returns are stripped, so the expected text with \n matches whichever
                // line ending the screen dump uses.
                Assert.Contains("ListView Document_List: 1 rows\n    [0] QUO0001001 | Blue Lake main store | C1200 | Blue Lake Wholesale", screen.Replace("\r", ""));
                // After the order option and OK, the quotation's customer and its line at 19.99
                // appear on the sale page.
                screen = app.Do("item Document_List QUO0001001", "toggle OrderCheckbox", "tap OK");
                Assert.Contains("Label CustomerName_phone: \"Blue Lake Wholesale\"", screen);
                Assert.Contains("[0] A1-100 | Hammer | 10 EA | 19.99 / EA | 199.90 | 199.90", screen);
                // order headers downloaded without a column that the search returns: the search says so, for all users' documents and for one's own
                Local(app, "SAMINC-ADMIN.db", "ALTER TABLE OffOEORDH DROP COLUMN PONUMBER");
                // The expected text is the tail of the error alert (the exception message naming
                // PONUMBER) followed by its OK button, with \n kept literally as the screen
                // renders it.
                const string missingColumn = "ArgumentOutOfRangeException' was thrown.\\nParameter name: name\\nActual value was PONUMBER.\" [OK]";
                Assert.Contains(missingColumn, app.Do("toolbar up", "pick completePicker Order", "tap Search_Button"));
                // The first alert is dismissed with OK before the same search runs again with
                // OEALLUSER off.
                app.InApp(() => WS.OEALLUSER = false);
                Assert.Contains(missingColumn, app.Do("answer OK", "tap Search_Button"));
            }
        }

        [Fact]
        public void ADownloadedDocumentThatCannotBeReadIsReported()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                app.Do("tap offlineData", "tap requestButton", "tap checkButton", "answer OK", "tap downloadButton", "back", "toggle switch1");
                // the I/C options row without its serial setting: the quotation's lines cannot be read in full
                Local(app, "SAMINC-ADMIN.db", "UPDATE OffICOPT SET SALCQTYORD = NULL");
                var screen = app.Do("tap documentButton", "toggle IncludedDateRangeCheckBox", "pick completePicker Quotation", "tap Search_Button", "item Document_List QUO0001001", "toggle OrderCheckbox", "tap OK");
                Assert.Contains("Alert: \"Error\" \"Object cannot be cast from DBNull to other types.\"", screen);
                // The error stops the page from opening, so no customer label appears.
                Assert.DoesNotContain("CustomerName_phone", screen);
            }
        }

        [Fact]
        public void PostAllSendsEveryPendingOrderBackOnline()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                app.Do("tap offlineData", "tap requestButton", "tap checkButton", "answer OK", "tap downloadButton", "back", "toggle switch1");
                // Each sale is posted offline as its own pending order; the trailing OK closes the
                // alert with the document number.
                app.Do("tap salesButton", "item Customer_List C1100", "toolbar addItemButton", "tap SearchButton", "tap A1-100", "tap MutiSelectButton", "tap PostButton", "tap No", "tap PostButton", "answer Confirm", "answer OK");
                app.Do("tap salesButton", "item Customer_List C1200", "toolbar addItemButton", "tap SearchButton", "tap B2-100", "tap MutiSelectButton", "tap PostButton", "tap No", "tap PostButton", "answer Confirm", "answer OK");
                // Toggling switch1 here goes back online, and both pending orders are listed.
                Assert.Contains("ListView view: 2 rows", app.Do("toggle switch1", "tap pendingDocButton", "tab Order"));
                Assert.Contains(StringResources.msg_postAllSucc, app.Do("tap postAll", "answer Confirm"));
                // The subquery is ordered by REFERENCE, so group_concat puts C1100's order first;
                // the string checks both customers and the single item each order kept.
                Assert.Equal("C1100 A1100;C1200 B2100", app.Query("SELECT group_concat(x, ';') FROM (SELECT d.CUSTOMER || ' ' || l.ITEMNO AS x FROM OEDocs d JOIN OELines l ON l.cmpName = d.cmpName AND l.DocNo = d.DocNo WHERE d.DocType = 'O' AND d.REFERENCE LIKE 'ADMIN_O%' ORDER BY d.REFERENCE)"));
            }
        }

        [Fact]
        public void ChangesOfAnInquiredOrderSendTheirAddedLines()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                // This test needs no download and no offline mode; only the pending Order tab is
                // opened first.
                app.Do("tap pendingDocButton", "tab Order");
                // pending changes of ORD0001001: its shipped line unchanged (nothing outstanding) and one added line each,
                // sent from the pending details (E1) and by post-all (E2)
                app.InApp(() =>
                {
                    var db = new SQLite.SQLiteConnection(Pending_item_added.dbpath(), true);
                    // The three item tables are created if missing before rows go in; the Pending
                    // header rows are written with raw SQL.
                    db.CreateTable<Pending_item>();
                    db.CreateTable<Pending_item_added>();
                    db.CreateTable<Pending_item_deleted>();
                    // Both pending records point at the same order, ORD0001001.
                    db.Execute("INSERT INTO Pending (pendingNo, invInfo_orderNo) VALUES ('E1', 'ORD0001001'), ('E2', 'ORD0001001')");
                    foreach (var id in new[] { "E1", "E2" })
                        db.Insert(new Pending_item { pendingid = id, itemNo = "A1-100", location = "WH1", uom = "EA", discount = "0", discountAmt = "0", lineNo = "1", detailNo = "1", ordUniq = "ORD0001001", itemType = "1" });
                    db.Insert(new Pending_item_added { pendingid = "E1", itemNo = "A1-200", location = "WH1", uom = "EA", quantity = 1, unitPrice = 39.5, discount = "0", discountAmt = "0", itemType = "1" });
                    db.Insert(new Pending_item_added { pendingid = "E2", itemNo = "S9-100", location = "WH1", uom = "HR", quantity = 2, unitPrice = 85, discount = "0", discountAmt = "0", itemType = "1" });
                    db.Close();
                    // Both web methods run on the thread pool and are waited on through Result; a
                    // null result from either one fails the test.
                    if (Task.Run(() => WS.InqDocChangedPostToWeb("E1")).Result == null || Task.Run(() => WS.InqDocChangedPostToWebForPostAll("E2")).Result == null)
                        throw new System.InvalidOperationException("an edit brought back no totals");
                });
                // A1100 2 and B2100 10 are ORD0001001's existing lines, left unchanged; A1200 1
                // from E1 and S9100 2 from E2 follow them in LineNo order.
                Assert.Equal("A1100 2,B2100 10,A1200 1,S9100 2", app.Query("SELECT group_concat(x) FROM (SELECT ITEMNO || ' ' || QTY AS x FROM OELines WHERE DocNo = 'ORD0001001' ORDER BY LineNo)"));
            }
        }

        [Fact]
        public void ReceiptTakenOfflineOnADownloadedInvoiceIsPostedFromItsDetails()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                app.Do("tap offlineData", "tap requestButton", "tap checkButton", "answer OK", "tap downloadButton", "back", "toggle switch1");
                // The invoice is found with the Invoiced filter and opened from
                // Document_List_NewForShipInv, and a CASH receipt of 30 is posted on it while
                // offline.
                app.Do("tap documentButton", "toggle IncludedDateRangeCheckBox", "pick completePicker Invoiced", "tap Search_Button", "item Document_List_NewForShipInv INV0001001",
                    "tap PaymentButton", "pick PaymentCodePicker CASH", "type AmountEntry 30", "tap PostButton", "answer Confirm");
                // No CASH payment reaches the service while the app is offline.
                Assert.Equal(0L, app.Query("SELECT COUNT(*) FROM Payments WHERE PaymCode = 'CASH'"));

                // back online: the standalone pending payment is listed on its own tab and posted from its details
                var screen = app.Do("tap btnClose", "toolbar up", "toolbar up", "toggle switch1", "tap pendingDocButton", "tab Pymt");
                // Standalone pending payments carry an ADMIN_P reference.
                Assert.Contains("ADMIN_P", screen);
                Assert.Contains("was posted", app.Do("item view 0", "tap Btn_post", "answer Confirm"));
                // Once posted, the receipt is tied to INV0001001 with source OE.
                Assert.Equal("INV0001001 CASH 30 OE", app.Query("SELECT DocNo || ' ' || PaymCode || ' ' || Amount || ' ' || Source FROM Payments WHERE PaymCode = 'CASH'"));
            }
        }

        [Fact]
        public void OfflineWithoutADownloadedDatabaseIsRefused()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                // Offline mode cannot be turned on before any download; the error appears as soon
                // as switch1 is toggled.
                Assert.Contains(StringResources.NoDatabase_error, app.Do("toggle switch1"));
                var screen = app.Do("answer OK");
                Assert.Contains("Switch switch1: off", screen);
                // The switch stays off, and the button line ends right after its label, which
                // shows that it is not disabled.
                Assert.Contains("CustButton offlineData: \"Offline data\"\n", screen.Replace("\r", ""));
            }
        }

        [Fact]
        public void HomePageSendsTheNewTokenAndThePreparedNoticeOpensTheBundle()
        {
            using (var app = OfflineUser())
            {
                app.Start();
                // Only a request is made here; nothing is downloaded.
                app.Do("tap offlineData", "tap requestButton", "back");
                var uuid = (string)app.Query("SELECT Uuid FROM OfflineRequests");
                // The expected token is "a" followed by the content of firebase.token with every
                // colon removed, and it must match the token stored with the request.
                var token = "a" + File.ReadAllText(Path.Combine(app.DataDir, "firebase.token")).Replace(":", "");
                Assert.Equal(token, app.Query("SELECT FBToken FROM OfflineRequests"));

                // the request was made with an older token: the home page sends the current one
                app.Stop();
                Local(app, "UserDbInfo.db", "UPDATE UserDbInfo SET FBToken = 'aold'");
                app.Query("UPDATE OfflineRequests SET FBToken = 'aold'");
                app.Start();
                Assert.Equal(token, app.Query("SELECT FBToken FROM OfflineRequests"));

                // The push tag is the request's Uuid, its fileSize and 1, joined by |.
                var tag = uuid + "|" + app.Query("SELECT fileSize FROM OfflineRequests") + "|1";
                // The message text is the prepared notice followed by company, user, Uuid and 1.
                var screen = app.Do("push " + tag + " \"" + StringResources.msg_offlineDataPrepared + ": SAMINC|ADMIN|" + uuid + "|1\"");
                Assert.Contains("Page: OfflineData_Page", screen);
                Assert.Contains("OfflineReady: \"" + StringResources.lbl_OfflineDBisReady + "\"", screen);
                // Handling the notice flags the request as notified on the service and stores a
                // NoteReceived value locally for that Uuid.
                Assert.Equal(1L, app.Query("SELECT Notified FROM OfflineRequests"));
                Assert.NotNull(Local(app, "UserDbInfo.db", "SELECT NoteReceived FROM UserDbInfo WHERE Uuid = $0", uuid));
            }
        }
    }
}
