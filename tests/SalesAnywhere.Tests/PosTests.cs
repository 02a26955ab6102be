// The tablet POS sale, the stock inquiry, printer setup and receipt printing, through the Host with --tablet.
// The session carries what login keeps from the stand-in (WithPosSettings): SAMINC's default POS customer C1000
// and its default document type, an order.
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SalesAnywhere.Model.Functional;
using Xunit;

namespace SalesAnywhere.Tests
{
    /// <summary>
    /// Every test starts from Pos() and drives the tablet layout through Start(tablet: true).
    /// </summary>
    public class PosTests
    {
        /// <summary>ADMIN in POS; orderAndShip adds the order-and-ship right OEPOORD that shipments and invoices need.</summary>
        static AppDriver Pos(bool orderAndShip = false)
        {
            var app = new AppDriver().PointAtService();
            // The right is appended to the service's Users row before LoggedIn, so the session
            // picks it up at login; each entry in the list ends with |.
            if (orderAndShip) app.Query("UPDATE Users SET Permission = Permission || 'OEPOORD|' WHERE userId = 'ADMIN'");
            return app.LoggedIn("ADMIN").WithPosSettings();
        }

        /// <summary>From the home page straight into POS with the default customer, two items added by search.</summary>
        static void SaleOfTwoItems(AppDriver app)
        {
            app.Start(tablet: true);
            // Right after entering POS, the action label shows the default document type, an
            // order.
            Assert.Contains("Label ActionLabel: \"Action • Order\"", app.Do("tap posButton"));
            // Each item is found by number, given a quantity in the entry named after its
            // description, and added with OK.
            app.Do("type ItemNo A1-100", "tap SearchButton", "type Hammer/Entry 2", "tap OKButton");
            // The description holds a space, so the entry name is quoted.
            var screen = app.Do("type ItemNo B2-100", "tap SearchButton", "type \"Wood screws/Entry\" 3", "tap OKButton");
            Assert.Contains("[1] B2-100 | Wood screws | Comment | 3 | BOX | 10.00 | BOX | 30.00", screen);
            // 79.98 is two hammers at 24.99 (49.98) plus three boxes at 10.00 (30.00).
            Assert.Contains("Label Sub_Total_phone: \"79.98\"", screen);
        }

        /// <summary>Post, confirm: the number of the stored order is shown, then the payment popup.</summary>
        static string Post(AppDriver app)
        {
            app.Do("tap PostButton");
            // The expected number ORD0001002 holds only when no other order was posted earlier in
            // the same test.
            Assert.Contains("Document ORD0001002 was posted.", app.Do("answer Confirm"));
            return app.Do("answer OK");
        }

        [Fact]
        public void PosSaleIsPostedAndPaid()
        {
            using (var app = Pos())
            {
                SaleOfTwoItems(app);
                // a miscellaneous charge, and an item from the image view of its item group
                app.Do("tap ItemMiscSwitch", "tap SearchButton", "item Misc_Listview FREIGHT", "tap OKButton", "tap ItemMiscSwitch");
                app.Do("tap GridViewButton", "tap PARTS", "tap B2-200", "type 0 4");
                // Four at 8.75 give 35.00; the row index is left unchecked.
                Assert.Contains("] B2-200 | Sealant (lot) | Comment | 4 | EA | 8.75 | EA | 35.00", app.Do("tap OKButton"));
                // the QR code scanner opens from the sale
                Assert.Contains("Page: ZXingScannerPage", app.Do("tap \"Scan QR code\""));
                // toolbar up leaves the scanner page and returns to the sale.
                app.Do("toolbar up");
                var screen = Post(app);
                Assert.Contains("Page: PaymentPage", screen);
                // 129.98 is 79.98 for the two items, 35.00 for the sealant and 15.00 for FREIGHT.
                Assert.Contains("Label PaymentPage_SubTotal: \"129.98\"", screen);
                Assert.Equal("O|C1000|129.98", app.Query("SELECT DocType || '|' || CUSTOMER || '|' || SUBTOTAL FROM OEDocs WHERE DocNo = 'ORD0001002'"));
                // Ordering by ITEMNO sorts the stored numbers, which have no dashes,
                // alphabetically.
                Assert.Equal("A1100 2,B2100 3,B2200 4,FREIGHT 1", app.Query("SELECT group_concat(ITEMNO || ' ' || QTY) FROM (SELECT * FROM OELines WHERE DocNo = 'ORD0001002' ORDER BY ITEMNO)"));
                app.Do("tap PostButton");
                Assert.Contains("Payment_List: 1 rows", app.Do("answer Confirm"));
                // The CASH amount is checked against the stored TOTAL, not against the subtotal.
                Assert.Equal(app.Query("SELECT TOTAL FROM OEDocs WHERE DocNo = 'ORD0001002'"), app.Query("SELECT Amount FROM Payments WHERE DocNo = 'ORD0001002' AND PaymCode = 'CASH'"));
                // Closing the payment page opens the print and send popup.
                Assert.Contains("Page: PosPrintSendPopup", app.Do("tap btnClose"));
            }
        }

        [Fact]
        public void StockInquiryFollowsAPostedOrder()
        {
            using (var app = Pos())
            {
                app.Start(tablet: true);
                app.Do("tap posButton", "type ItemNo A1-100", "tap SearchButton");
                var screen = app.Do("item Item_Listview 0");
                Assert.Contains("Label CurrentQtySalesOrder: \"0\"", screen);
                // Before any order nothing is on sales order; the 148 on hand is 118 in WH1 plus
                // 30 in WH2, as the later rows show.
                Assert.Contains("Label AllQoH: \"148\"", screen);
                Assert.Contains("[1] WH2 | 30 | 30", app.Do("tap LocationLabel"));
                Assert.Contains("[0] 04/15/2025 | WH1 | 50 | PO0000101 | 02/20/2025 | V100 | Acme Tool Supply", app.Do("tap Done", "tap CurQtyPurchaseOrderDrillDownButton"));
                // the order's kit K4-100 holds one A1-100 too
                app.Do("back", "type Hammer/Entry 2", "tap OKButton", "type ItemNo K4-100", "tap SearchButton", "type \"Starter tool kit/Entry\" 1", "tap OKButton",
                    "tap PostButton", "answer Confirm", "answer OK", "tap btnClose", "answer Yes", "tap Done");
                screen = app.Do("type ItemNo A1-100", "tap SearchButton", "item Item_Listview 0");
                Assert.Contains("Label CurrentQtySalesOrder: \"3\"", screen);
                // 148 on hand less the 3 committed leaves 145 available.
                Assert.Contains("Label AllQtyAvailable: \"145\"", screen);
                Assert.Contains("| WH1 | 3 | ORD0001002 |", app.Do("tap AllQtyCommittedDrillDownButton"));
                screen = app.Do("back", "tap Detail");
                Assert.Contains("Page: ItemDetailPage \"A1-100\"", screen);
                // On-hand stock in WH1 stays 118, because posting the order commits stock without
                // taking it.
                Assert.Contains("[0] WH1 | Qty on Hand | 118 | Qty on Sales Order | 3 |", screen);
            }
        }

        [Fact]
        public void BluetoothPrinterIsChosenAndPrintsTheReceipt()
        {
            using (var app = Pos())
            {
                app.Start(tablet: true);
                // A Bluetooth connection is chosen and UsePrinterWithoutAsking is toggled before a
                // device is selected.
                app.Do("toolbar Settings", "pick PrinterConnection Bluetooth", "toggle UsePrinterWithoutAsking", "tap SelectPrinterButton");
                // After selection, the button shows the chosen device name.
                Assert.Contains("Button SelectPrinterButton: \"BT-Printer\"", app.Do("item DeviceList BT-Printer"));
                app.Do("toolbar up");
                SaleOfTwoItems(app);
                Post(app);
                app.Do("tap btnClose", "answer Yes", "tap butPrintReceipt");
                // What the app sends to the Bluetooth printer ends up in bluetooth.out in the data
                // directory.
                var receipt = File.ReadAllText(Path.Combine(app.DataDir, "bluetooth.out"));
                Assert.Contains("ORDER ORD0001002", receipt);
                Assert.Contains("B2-100 Wood screws", receipt);
            }
        }

        [Fact]
        public void WifiPrinterIsTestedSavedAndGetsTheReceiptImage()
        {
            // Port 0 lets the system pick a free loopback port, which is read back after Start and
            // entered as the printer port.
            var printer = new TcpListener(IPAddress.Loopback, 0);
            printer.Start();
            try
            {
                using (var app = Pos())
                {
                    var port = ((IPEndPoint)printer.LocalEndpoint).Port.ToString();
                    app.Start(tablet: true);
                    app.Do("toolbar Settings", "pick PrinterConnection 0", "toggle UsePrinterWithoutAsking", "type IPInput 127.0.0.1", "type PortInput " + port);
                    Assert.Contains(StringResources.prompt_PrinterConnectionOK, app.Do("tap " + StringResources.lbl_testPrinter));
                    // The test connection was made during the tap, so it is already queued; it is
                    // accepted and closed at once.
                    printer.AcceptTcpClient().Dispose();
                    app.Do("answer OK", "tap " + StringResources.lbl_save, "answer OK", "toolbar up");
                    SaleOfTwoItems(app);
                    Post(app);
                    app.Do("tap btnClose", "answer Yes");
                    // The popup checks the printer (one connection), downloads the receipt image, then prints (another).
                    var check = printer.AcceptTcpClientAsync();
                    app.Do("tap butPrintReceipt");
                    Assert.True(check.Wait(10000));
                    check.Result.Dispose();
                    var job = printer.AcceptTcpClientAsync();
                    Assert.True(job.Wait(10000));
                    var bytes = new MemoryStream();
                    // CopyTo reads until the app closes its side, so the whole print job ends up
                    // in data.
                    using (var client = job.Result) client.GetStream().CopyTo(bytes);
                    var data = bytes.ToArray();
                    // ESC @, ESC 3 24, then the image bands (ESC * 33 and 570 columns) and the cut (GS V 1)
                    Assert.Equal(new byte[] { 0x1B, 0x40, 0x1B, 0x33, 24, 0x1B, 0x2A, 33, 0x3A, 0x02 }, data.Take(10));
                    // The cut sequence starts 9 bytes before the end, so 6 more bytes follow it.
                    Assert.Equal(new byte[] { 0x1D, 0x56, 0x01 }, data.Skip(data.Length - 9).Take(3));
                }
            }
            finally { printer.Stop(); }
        }

        [Fact]
        public void NewDocumentNeedsADocumentType()
        {
            using (var app = Pos())
            {
                app.Start(tablet: true);
                // without OEPOORD only the quotation and order rows are shown
                var screen = app.Do("tap posButton", "toolbar addItemButton");
                // Without OEPOORD, the shipment and invoice rows are not shown.
                Assert.Contains("CheckBox OrderCheckbox", screen);
                Assert.DoesNotContain("CheckBox ShipmentCheckbox", screen);
                Assert.DoesNotContain("CheckBox InvoiceCheckbox", screen);
                // After OrderCheckbox is tapped, OK reports that no type is chosen.
                Assert.Contains(StringResources.msg_nothingHaveChoose, app.Do("tap OrderCheckbox", "tap OK"));
                app.Do("answer OK", "tap QuotationCheckbox");
                screen = app.Do("tap OK");
                Assert.Contains("Label ActionLabel: \"Action • Quotation\"", screen);
                // Once a type is chosen, no popup is left open.
                Assert.Contains("Popups: (none)", screen);
            }
        }

        [Fact]
        public void ScanToSearchIsNotRepeatedByAScanIntoTheSale()
        {
            using (var app = Pos())
            {
                app.Start(tablet: true);
                // the left Scan button searches by the scanned code, the right one (cameraButton) adds the item
                Assert.Contains("[0] A1-100 | Hammer | STD | EA | 24.99", app.Do("tap posButton", "tap Scan", "scan A1-100"));
                // Searching for B2-100 first lets the list show that the scan into the sale did
                // not run another search.
                var screen = app.Do("type ItemNo B2-100", "tap SearchButton", "tap cameraButton", "scan A1-100");
                Assert.Contains("SaleItemList_phone: 1 rows\n    [0] A1-100 | Hammer |", screen);
                Assert.Contains("Item_Listview: 1 rows\n    [0] B2-100 | Wood screws |", screen);
            }
        }

        [Fact]
        public void ServiceItemIsInvoicedAfterTheNegativeStockWarnings()
        {
            // orderAndShip adds OEPOORD, which makes the Invoice row available.
            using (var app = Pos(orderAndShip: true))
            {
                app.Start(tablet: true);
                app.Do("tap posButton", "toolbar addItemButton", "tap InvoiceCheckbox", "tap OK", "type ItemNo S9-100", "tap SearchButton", "type \"Installation service/Entry\" 1");
                Assert.Contains("[0] S9-100 | Installation service | Comment | 1 | HR | 85.00 | HR | 85.00", app.Do("tap OKButton"));
                // Confirming gives a warning that stock will go negative; the service item is
                // invoiced anyway.
                Assert.Contains(StringResources.warn_followingItemWillbeNegative, app.Do("tap PostButton", "answer Confirm"));
                Assert.Contains("Document INV0001002 was posted.", app.Do("answer OK"));
                // The invoice has one line: S9-100 at quantity 1 for 85.
                Assert.Equal("S9100|1|85", app.Query("SELECT ITEMNO||'|'||QTY||'|'||AMOUNT FROM OELines WHERE DocNo = 'INV0001002'"));
            }
        }

        [Fact]
        public void PostedOrderIsLoadedForShipmentAndInvoice()
        {
            using (var app = Pos())
            {
                SaleOfTwoItems(app);
                Post(app);
                // After posting, closing and Done, the order is loaded back through the Order type
                // of the load picker.
                app.Do("tap btnClose", "answer Yes", "tap Done", "toolbar loadDocButton", "pick MyPicker Order");
                // The total of 90.38 is the 79.98 subtotal plus the 10.40 shown before it.
                Assert.Contains("[0] ORD0001002 | C1000 | Cash Sales | Cash Sales | 0 | 10.40 | $ 90.38 | ADMIN", app.Do("tap Search"));
                app.Do("item 0 ORD0001002", "tap InvoiceCheckbox");
                var screen = app.Do("tap OK");
                // Choosing the invoice option on the loaded order sets the action to go through a
                // shipment to an invoice.
                Assert.Contains("Label ActionLabel: \"Action • Shipment ▸ Invoice\"", screen);
                Assert.Contains("SaleItemList_phone: 2 rows", screen);
                Assert.Contains("[0] A1-100 | Hammer | on | Comment | 2 | EA |", screen);
                Assert.Contains("[1] B2-100 | Wood screws | on | Comment | 3 | BOX | 10.00 | BOX | 30.00", screen);
                app.Do("tap PostButton");
                // INV0001002 is the invoice number that follows INV0001001, the invoice already
                // present.
                Assert.Contains("Document INV0001002 was posted.", app.Do("answer Confirm"));
                Assert.Contains("Label PaymentPage_SubTotal: \"79.98\"", app.Do("answer OK"));
                // 49.98 is 2 × 24.99, and 30 is 3 boxes at 10.00.
                Assert.Equal("A1100 2 49.98,B2100 3 30", app.Query("SELECT group_concat(ITEMNO || ' ' || QTY || ' ' || AMOUNT) FROM (SELECT * FROM OELines WHERE DocNo = 'INV0001002' ORDER BY ITEMNO)"));
            }
        }
    }
}
