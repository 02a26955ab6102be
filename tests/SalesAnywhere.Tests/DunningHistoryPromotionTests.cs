// Issue 11: dunning letters and overdue invoices, sales history, promotion QR.
using System.IO;
using Xunit;

namespace SalesAnywhere.Tests
{
    public class DunningHistoryPromotionTests
    {
        [Fact]
        public void ExploreHistory()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                File.WriteAllText("/tmp/i11/history.txt", "");
                app.Log = s => File.AppendAllText("/tmp/i11/history.txt", s + "\n");
                app.Query("INSERT INTO OELines(cmpName, DocNo, LineNo, DetailNo, ITEMNO, DESC, LOCATION, UOM, PUOM, QTY, QTYSHIPPED, UNITPRICE, DISCPER, DISCAMT, AMOUNT, CONVFACTOR, PRICELIST, COMMENT, ITEMTYPE, KITTINGNO, TaxClass) " +
                    "VALUES ('SAMINC', 'INV0001001', 3, 3, 'B2200', 'Sealant (lot)', 'WH1', 'EA', 'EA', 3, 3, 8, 0, 0, 24, 1, 'STD', '', 1, '', 1)");
                app.Query("INSERT INTO OELotSerials VALUES ('SAMINC', 'INV0001001', 3, 'L', 'LOT-A', 2), ('SAMINC', 'INV0001001', 3, 'L', 'LOT-B', 1)");
                app.Log(app.Start(tablet: true));
                app.Do("tap salesHistoryButton", "toggle InvDateFrom", "tap Search", "pick OrderByPicker 2", "toggle DescendingCheckBox", "tap SearchButton", "tap B2-200", "back", "type CustomerId C12", "show", "type CustomerId C11", "tap PrintButton");
                foreach (var f in Directory.GetFiles(app.DataDir, "*", SearchOption.AllDirectories)) app.Log(f + "\n" + File.ReadAllText(f));
            }
        }

        [Fact]
        public void Explore()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                File.WriteAllText("/tmp/i11/explore.txt", "");
                app.Log = s => File.AppendAllText("/tmp/i11/explore.txt", s + "\n");
                var today = System.DateTime.Today;
                app.Query("INSERT INTO ARDocs VALUES ('SAMINC', 'ARI0001005', 'C1200', 'IN', '', 2, $0, $1, 'CAD', 100, 13, 113, 113, 'AR1')", today.AddDays(-80).ToString("yyyyMMdd"), today.AddDays(-45).ToString("yyyyMMdd"));
                app.Query("INSERT INTO ARDocs VALUES ('SAMINC', 'ARI0001006', 'C1200', 'IN', '', 2, $0, $1, 'CAD', 200, 26, 226, 150, 'AR1')", today.AddDays(-80).ToString("yyyyMMdd"), today.AddDays(-50).ToString("yyyyMMdd"));
                app.Log(app.Start());
                app.Do("tab AR", "tap DunningButton", "item Customer_List C1200", "tab 1", "tap ARI0001005", "tap ARI0001006", "pick orderPicker 1", "tab 3", "tap ARI0001001", "toolbar OK");
                app.Do("type CommentEntry \"Please pay soon\"", "pick newDueDatePicker " + today.AddDays(-3).ToString("yyyy-MM-dd"), "answer OK", "pick newDueDatePicker " + today.AddDays(14).ToString("yyyy-MM-dd"), "tap PostButton", "answer Confirm", "tap ViewButton", "tap ShareButton");
                foreach (var f in Directory.GetFiles(app.DataDir, "*", SearchOption.AllDirectories)) app.Log(f);
                foreach (var f in Directory.GetFiles(app.Folder, "*.PDF", SearchOption.AllDirectories)) app.Log(File.ReadAllText(f));
            }
        }
    }
}
