// The A/R invoice (items by search and scan, A/R prices, post with tax, view, share, void), the A/R document
// inquiry with its void, and the O/E and A/R sales and payment inquiries over a date range.
using System.IO;
using Xunit;

namespace SalesAnywhere.Tests
{
    public class ARTests
    {
        [Fact]
        public void ARInvoiceIsPostedWithTaxViewedSharedAndVoided()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                // A1-100 is picked once in the multi-select list and scanned once, so one line is
                // expected with quantity 2, and 2 × 24.99 = 49.98.
                app.Do("tab 0", "tap salesButton", "item Customer_List C1100", "toolbar Add", "tap A1-100", "tap B2-100", "tap MutiSelectButton",
                    "toolbar Scan", "scan A1-100");
                Assert.Contains("A1-100 | Hammer | UOM: EA | Unit Price | 2.0000 | 24.99 | 49.98", app.Last);
                Assert.Contains("B2-100 | Wood screws | UOM: BOX | Unit Price | 1.0000 | 10.00 | 10.00", app.Last);
                // ARI0001001 already exists in the seeded data (the inquiry test reads it back),
                // so the new invoice is expected to take ARI0001002.
                Assert.Contains(string.Format(StringResources.prompt_successPost_ord, "ARI0001002"), app.Do("tap Post", "answer Confirm"));
                var screen = app.Do("answer OK");
                // 59.98 plus 7.80 tax (59.98 × 0.13 = 7.7974) gives 67.78, and with nothing paid
                // the balance equals the total.
                Assert.Contains("Label: \"59.98\"\n  Label: \"Tax\"\n  Label: \"7.80\"\n  Label: \"Total\"\n  Label: \"67.78\"\n  Label: \"Balance\"\n  Label: \"67.78\"", screen);
                Assert.Equal(67.78, (double)app.Query("SELECT TOTAL FROM ARDocs WHERE IDINVC = 'ARI0001002' AND IDCUST = 'C1100' AND TRANUSER = 'ADMIN'"));
                // Two lines, not three, show that the scanned hammer joined its existing line.
                Assert.Equal(2L, app.Query("SELECT COUNT(*) FROM ARLines WHERE IDINVC = 'ARI0001002'"));

                app.Do("tap View", "tap Share");
                var intents = File.ReadAllText(Path.Combine(app.DataDir, "intents.log"));
                Assert.Contains("action.VIEW | type=application/pdf | data=content://com.SalesAnywhere.fileprovider" + Path.Combine(app.DataDir, "Downloads", "ARI0001002.PDF"), intents);
                Assert.Contains("SEND_MULTIPLE | type=application/pdf", intents);
                Assert.Contains("Total CAD                            67.78", File.ReadAllText(Path.Combine(app.DataDir, "Downloads", "ARI0001002.PDF")));

                // Voiding records a credit note: a CN row that names the invoice as its source and
                // carries the negated total, as checked below.
                Assert.Contains(StringResources.msg_voidSucc + "CRN0001001", app.Do("tap Void", "answer OK"));
                // Once the void is confirmed, the button is disabled, so the invoice cannot be
                // voided again from this screen.
                Assert.Contains("Button: \"Void\" [disabled]", app.Do("answer Confirm"));
                Assert.Equal("ARI0001002", app.Query("SELECT SourceDoc FROM ARDocs WHERE IDINVC = 'CRN0001001' AND DocType = 'CN' AND TOTAL = -67.78"));
            }
        }

        [Fact]
        public void ARLineIsRepricedForTheCustomersListWhenItsUnitAndQuantityChange()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                var screen = app.Do("tab 0", "tap salesButton", "item Customer_List C1200", "toolbar Scan", "scan B2-100");
                // C1200 gets 8.00 per BOX where C1100 gets 10.00 in the first test, so the price
                // follows the customer.
                Assert.Contains("B2-100 | Wood screws | UOM: BOX | Unit Price | 1.0000 | 8.00 | 8.00", screen);
                // Switching to EA and quantity 50 reprices from the list: 50 × 0.08 = 4.00.
                screen = app.Do("item 0 B2-100", "pick UOMPicker EA", "type Quantity 50");
                Assert.Contains("Entry Unit_Price: \"0.08\"", screen);
                Assert.Contains("Entry Ext_Amount: \"4.00\"", screen);
                Assert.Contains("B2-100 | Wood screws | UOM: EA | Unit Price | 50.0000 | 0.08 | 4.00", app.Do("tap OK"));
                // A price typed over the list price (ARPXEDIT) is kept and posted.
                Assert.Contains("Entry Ext_Amount: \"3.50\"", app.Do("item 0 B2-100", "type Unit_Price 0.07"));
                app.Do("tap OK", "tap Post", "answer Confirm");
                // 50 × 0.07 = 3.50, which SQLite renders as 3.5 when concatenating, so the typed
                // price was posted instead of the list's 0.08.
                Assert.Equal("0.07|3.5", app.Query("SELECT UNITPRICE || '|' || AMOUNT FROM ARLines WHERE IDINVC = 'ARI0001002'"));
            }
        }

        [Fact]
        public void ARInvoiceOnALandscapeTabletShowsItsLinesAndPostsOnce()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start(tablet: true);
                var screen = app.Do("tab 0", "tap salesButton", "item Customer_List C1100", "toolbar Scan", "scan A1-100");
                Assert.Contains("ListView: 1 rows\n    [0] A1-100 | Hammer | UOM: EA | Unit Price | 1.0000 | 24.99 | 24.99", screen);
                // 24.99 plus 3.2487 tax gives 28.2387, shown as 28.24.
                Assert.Contains("Label: \"Total\"\n  Label: \"28.24\"", app.Do("tap Post", "answer Confirm", "answer OK"));
                // Post is disabled after the single posting, which keeps the invoice from being
                // posted twice.
                Assert.Contains("Button: \"Post\" [disabled]", app.Last);
            }
        }

        [Fact]
        public void ARInquiryReadsBackTheUsersInvoiceAndVoidsIt()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("AR1"))
            {
                app.Start();
                var screen = app.Do("tab 0", "tap documentButton", "type Customer_No C1200", "tap Search");
                Assert.Contains("Invoice_List: 1 rows\n    [0] ARI0001001 | C1200", screen);
                screen = app.Do("item Invoice_List ARI0001001");
                // 5 × 100.00 = 500.00, plus 65.00 tax, gives the 565.00 balance.
                Assert.Contains("S9-100 | Installation service | UOM: HR | Unit Price | 5.0000 | 100.00 | 500.00", screen);
                Assert.Contains("Tax: \"65.00\"", screen);
                Assert.Contains("Balance: \"565.00\"", screen);
                // The credit note is again CRN0001001 because each test starts from a fresh
                // database.
                Assert.Contains(StringResources.msg_voidSucc + "CRN0001001", app.Do("tap Void_Button", "answer OK"));
                app.Do("answer Confirm", "toolbar up");
                Assert.Equal(0.0, System.Convert.ToDouble(app.Query("SELECT BALANCE FROM ARDocs WHERE IDINVC = 'ARI0001001' AND cmpName = 'SAMINC'")));
                screen = app.Do("item Invoice_List ARI0001001");
                Assert.Contains("Payment_Button: \"Payment\" [disabled]", screen);
                Assert.Contains("Void_Button: \"Void\" [disabled]", screen);
            }
        }

        [Fact]
        public void OESalesAndPaymentsOfADateRangeAndTheirReport()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                var screen = app.Start();
                screen = app.Do("tap salesAndPaymentButton");
                // Before any search, both totals read 0 CAD and the payment list is empty.
                Assert.Contains("Label: \"0 CAD\"\n  Label: \"Payment Amount\"\n  Label: \"0 CAD\"\n  ListView Payment_List: 0 rows", screen);
                screen = app.Do("pick FromPicker 2025-03-01", "pick ToPicker 2025-03-31", "tap Search_Button");
                Assert.Contains("Label: \"169.48 CAD\"\n  Label: \"Payment Amount\"\n  Label: \"100 CAD\"\n  ListView Payment_List: 1 rows\n    [0] CHECK | 100.00", screen);
                app.Do("tap btnView");
                // The report's name is built from the user and the From and To dates as yyyyMMdd.
                var report = Path.Combine(app.DataDir, "Downloads", "PAYMENT_ADMIN_20250301_20250331.PDF");
                Assert.Contains("RCP0001001  INV0001001  C1100    CHQ 5521           100.00 CAD", File.ReadAllText(report));
                Assert.Contains("action.VIEW | type=application/pdf | data=content://com.SalesAnywhere.fileprovider" + report, File.ReadAllText(Path.Combine(app.DataDir, "intents.log")));
            }
        }

        [Fact]
        public void ARSalesAndPaymentsOfADateRange()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("AR1"))
            {
                // Adds a CASH receipt of 65 by AR1 against ARI0001001, dated inside the range
                // searched below; the values follow the Payments table's column order.
                app.Query("INSERT INTO Payments VALUES ('SAMINC', 'RCP0001002', 'ARI0001001', 'C1200', 'CASH', '', 65, 'CAD', '20250120', 'AR1', 'AR', 3, 'ARI0001001')");
                app.Start();
                var screen = app.Do("tab 0", "tap salesAndPaymentButton", "pick FromPicker 2025-01-01", "pick ToPicker 2025-01-31", "tap Search_Button");
                // 565 is ARI0001001's total: 500 plus 65 tax.
                Assert.Contains("Total_Sales: \"565\"", screen);
                Assert.Contains("PaymentAmount: \"65\"\n  ListView Payment_List: 1 rows\n    [0] CASH | 65.00", screen);
            }
        }

        [Fact]
        public void RangeEndingBeforeItsStartIsRefused()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                // A To date earlier than the From date is refused as soon as it is picked.
                Assert.Contains(StringResources.err_dateTooEarly, app.Do("tap salesAndPaymentButton", "pick FromPicker 2025-03-01", "pick ToPicker 2025-02-01"));
                // After OK, the To picker is reset to today.
                Assert.Contains("ToPicker: " + System.DateTime.Today.ToString("yyyy-MM-dd"), app.Do("answer OK"));
            }
        }
    }
}
