// The dunning letter of chosen overdue invoices, the sales history of invoiced lines (tablet) and the
// promotion QR scan from the home page.
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SalesAnywhere.Tests
{
    /// <summary>
    /// Tests three flows by driving the app with AppDriver: the dunning letter for chosen overdue
    /// invoices, the tablet sales history, and the promotion QR scan. Each test gets a fresh driver
    /// inside a using block, adds rows with Query before Start, then runs named UI steps through
    /// Do. Each Do call returns the screen as text, and the test asserts on that text. Generated
    /// PDFs are found under the data directory's Downloads folder and read as raw text, and the
    /// viewer and share requests are read from intents.log. The test then checks the database with
    /// Query.
    /// </summary>
    public class DunningHistoryPromotionTests
    {
        /// <summary>
        /// Gives a date offset from today as eight digits, year first. Day(-45) is 45 days ago and
        /// Day(0) is today, which is the form the ARDocs rows take and the letter prints.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyyMMdd");

        /// <summary>
        /// Single throws when none or more than one file matches, so each pattern must pick out
        /// exactly one generated file. Because this method is named File, the class's reads of file
        /// contents spell out System.IO.File.
        /// </summary>
        static string File(AppDriver app, string pattern) => Directory.GetFiles(Path.Combine(app.DataDir, "Downloads"), pattern).Single();

        [Fact]
        public void DunningLetterListsTheChosenOverdueInvoices()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("AR1"))
            {
                // Both invoices are for C1200, dated 80 days ago, with due dates 45 and 50 days
                // ago. The letter's "Amount overdue: 828.00" is 113 + 150 + 565: the last amount
                // of each inserted row plus ARI0001001's 565.00 balance, which PaymentTests shows.
                app.Query("INSERT INTO ARDocs VALUES ('SAMINC', 'ARI0001005', 'C1200', 'IN', '', 2, $0, $1, 'CAD', 100, 13, 113, 113, 'AR1')", Day(-80), Day(-45));
                app.Query("INSERT INTO ARDocs VALUES ('SAMINC', 'ARI0001006', 'C1200', 'IN', '', 2, $0, $1, 'CAD', 200, 26, 226, 150, 'AR1')", Day(-80), Day(-50));
                app.Start();
                app.Do("tab AR", "tap DunningButton");
                // Due dates 45 and 50 days back both fall in the "31 - 60" bucket on tab 1, and
                // ARI0001006, the longer overdue, is listed first.
                var screen = app.Do("item Customer_List C1200", "tab 1");
                Assert.Contains("Page: Overdue \"31 - 60\"", screen);
                Assert.Contains("ListView Overdue_listview: 2 rows\n    [0] ARI0001006", screen);
                // Tapping both rows marks them as chosen before tab 3 is opened. The seeded
                // ARI0001001 then appears on tab 3.
                Assert.Contains("[0] ARI0001001", app.Do("tap ARI0001005", "tap ARI0001006", "tab 3"));
                screen = app.Do("tap ARI0001001", "toolbar OK");
                // The three rows are the two invoices chosen on tab 1 and ARI0001001 chosen on tab
                // 3.
                Assert.Contains("Payment_listview: 3 rows", screen);
                app.Do("type CommentEntry \"Please pay soon\"", "pick newDueDatePicker " + DateTime.Today.AddDays(14).ToString("yyyy-MM-dd"));
                Assert.Contains(StringResources.msg_DunnSucc, app.Do("tap PostButton"));
                // After the confirmation, the letter is viewed and shared, and the Post button
                // stays disabled on the resulting screen.
                screen = app.Do("answer " + StringResources.prompt_confirm, "tap ViewButton", "tap ShareButton");
                Assert.Contains("PostButton: \"Post\" [disabled]", screen);

                var letter = System.IO.File.ReadAllText(File(app, "DUNNING_C1200_*.PDF"));
                // PDF text operators hold literal strings in parentheses, so each expected phrase
                // is matched with its surrounding parentheses.
                Assert.Contains("(Blue Lake Wholesale)", letter);
                Assert.Contains("(REMINDER 2: OVERDUE INVOICES)", letter);
                Assert.Contains("(ARI0001005   due " + Day(-45), letter);
                Assert.Contains("(ARI0001001   due 20250214", letter);
                Assert.Contains("(Amount overdue: 828.00 CAD)", letter);
                Assert.Contains("(Please pay by " + Day(14) + ".)", letter);
                Assert.Contains("(Please pay soon)", letter);
                var intents = System.IO.File.ReadAllText(Path.Combine(app.DataDir, "intents.log"));
                // The viewer URI is the file provider's authority followed directly by the PDF's
                // full path. Only one DUNNING file exists, so the wider pattern still finds
                // exactly that file.
                Assert.Contains("VIEW | type=application/pdf | data=content://com.SalesAnywhere.fileprovider" + File(app, "DUNNING_*"), intents);
                Assert.Contains("SEND_MULTIPLE", intents);
            }
        }

        [Fact]
        public void DunningRefusesADueDateBeforeToday()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("AR1"))
            {
                app.Start();
                app.Do("tab AR", "tap DunningButton", "item Customer_List C1200", "tab 3", "tap ARI0001001", "toolbar OK");
                // Picking yesterday raises the invalid-due-date message instead of accepting the
                // date.
                Assert.Contains(StringResources.err_invalidDueDate, app.Do("pick newDueDatePicker " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")));
                // After the message is dismissed, the picker holds today, and the posted letter
                // asks for payment by Day(0).
                Assert.Contains("newDueDatePicker: " + DateTime.Today.ToString("yyyy-MM-dd"), app.Do("answer OK"));
                app.Do("tap PostButton", "answer " + StringResources.prompt_confirm, "tap ViewButton");
                Assert.Contains("(Please pay by " + Day(0) + ".)", System.IO.File.ReadAllText(File(app, "DUNNING_C1200_*.PDF")));
            }
        }

        [Fact]
        public void SalesHistorySearchesOrdersShowsLotsAndPrints()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Query("INSERT INTO OELines(cmpName, DocNo, LineNo, DetailNo, ITEMNO, DESC, LOCATION, UOM, PUOM, QTY, QTYSHIPPED, UNITPRICE, DISCPER, DISCAMT, AMOUNT, " +
                    "CONVFACTOR, PRICELIST, COMMENT, ITEMTYPE, KITTINGNO, TaxClass) VALUES ('SAMINC', 'INV0001001', 3, 3, 'B2200', 'Sealant (lot)', 'WH1', 'EA', 'EA', 3, 3, 8, 0, 0, 24, 1, 'STD', '', 1, '', 1)");
                // The two lots, 2 + 1, make up the line's quantity of 3.
                app.Query("INSERT INTO OELotSerials VALUES ('SAMINC', 'INV0001001', 3, 'L', 'LOT-A', 2), ('SAMINC', 'INV0001001', 3, 'L', 'LOT-B', 1)");
                app.Start(tablet: true);
                // A search with the default settings finds nothing. Toggling CheckBox brings up
                // the three lines of INV0001001.
                Assert.Contains("No results to show.", app.Do("tap salesHistoryButton", "tap Search"));
                var screen = app.Do("toggle CheckBox", "tap Search");
                Assert.Contains("ListView: 3 rows\n    [0] C1100\nNorthwind Traders | 03/03/2025 | INV0001001/ ORD0001001 | JS | A1-100\nHammer | WH1 | 2 | 0 | EA | CAD | 49.98", screen);
                // Once item number is picked and Order by is toggled, row 0 becomes B2-200, the
                // highest of A1-100, B2-100 and B2-200.
                screen = app.Do("pick Picker " + StringResources.lbl_itemNo, "toggle Order by/CheckBox", "tap Search");
                Assert.Contains("[0] C1100\nNorthwind Traders | 03/03/2025 | INV0001001/ ORD0001001 | JS | B2-200\nSealant (lot) | WH1 | 3 | 0 | EA | CAD | 24.00", screen);
                screen = app.Do("tap B2-200");
                Assert.Contains("Page: SalesHistorySerialLotPopUp", screen);
                Assert.Contains("ListView LotList: 2 rows\n    [0] LOT-A | 2 | EA\n    [1] LOT-B | 1 | EA", screen);
                // The printed report is filtered by "B2-1", which matches B2-100. The report
                // therefore holds the wood screws line and not the hammer.
                app.Do("tap " + StringResources.btn_done, "type \"Item No.\" B2-1", "tap Print");

                var report = System.IO.File.ReadAllText(File(app, "SALESHISTORY_*.PDF"));
                Assert.Contains("INV0001001 C1100      B2-100     Wood screws                10 BOX        100.00 CAD", report);
                Assert.DoesNotContain("Hammer", report);
                Assert.Contains("VIEW | type=application/pdf", System.IO.File.ReadAllText(Path.Combine(app.DataDir, "intents.log")));
            }
        }

        [Fact]
        public void SalesHistoryIsForTabletsWithTheRight()
        {
            // A phone start shows no sales history button even for ADMIN. On a tablet, SALES1 sees
            // the button disabled.
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
                Assert.DoesNotContain("salesHistoryButton", app.Start());
            using (var app = new AppDriver().PointAtService().LoggedIn("SALES1"))
                Assert.Contains("salesHistoryButton: \"Sales history\" [disabled]", app.Start(tablet: true));
        }

        [Fact]
        public void PromotionScanOpensThePopupAndCountsTheOrder()
        {
            // The seed stores PM001's QR text; a text that does not decrypt to "<P>...</P>" is not a promotion.
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                // The first scanned text does not give a promotion, so only an error alert
                // appears.
                var screen = app.Do("toolbar btnScanQRCode", "scan 9F2C4A7B1E0D3C56");
                Assert.Contains("Alert: \"" + StringResources.prompt_error + "\" \"" + StringResources.err_NotPromotion + "\"", screen);
                app.Do("answer OK");
                screen = app.Do("toolbar btnScanQRCode", "scan 129C58DA7E36A2F9F0ABBB3C");
                Assert.Contains("Page: PromotionPopupPage", screen);
                Assert.Contains("Hammer week", screen);
                // "Order now" goes through customer search. The order for C1200 then already holds
                // the promoted A1-100.
                Assert.Contains("Page: SearchCustomer_Page", app.Do("tap " + StringResources.lbl_order_now));
                screen = app.Do("item Customer_List C1200");
                Assert.Contains("A1-100", screen);
                screen = app.Do("tap PostButton", "answer " + StringResources.prompt_confirm);
                Assert.Contains("ORD0001002", screen);
                // The SQLite || operator joins promotion, customer and order number. This shows
                // the posted order is counted against PM001.
                Assert.Equal("PM001|C1200|ORD0001002", app.Query("SELECT PromoID || '|' || IDCUST || '|' || DocNo FROM PromotionStats"));
            }
        }
    }
}
