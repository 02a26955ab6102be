// Entering and posting a quotation, order, shipment or invoice on the phone (CustomerItem), and viewing,
// sharing and printing the posted document.
using System.IO;
using Xunit;

namespace SalesAnywhere.Tests
{
    public class DocumentEntryTests
    {
        /// <summary>ADMIN (with the order-and-ship right OEPOORD and more rights when asked) behind the licence check.</summary>
        static AppDriver Admin(bool orderAndShip = false, string more = "")
        {
            // Each test builds its own driver. The rights update runs between PointAtService and
            // LoggedIn, so the user row already holds the extra rights when ADMIN logs in.
            var app = new AppDriver().PointAtService();
            // Permission is a pipe-separated list, and this appends to it rather than replacing
            // it. 'OEPOORD|' is added, then the more argument passed as $0, so more must end with
            // its own pipe, as "REQSIGN|" does. With the default empty more, only OEPOORD is
            // added.
            if (orderAndShip) app.Query("UPDATE Users SET Permission = Permission || 'OEPOORD|' || $0 WHERE userId = 'ADMIN'", more);
            return app.LoggedIn("ADMIN");
        }

        /// <summary>
        /// The same success prompt serves every kind of document, so quotation, shipment and
        /// invoice numbers are checked through it as well as order numbers.
        /// </summary>
        static string Posted(string docNo) => string.Format(StringResources.prompt_successPost_ord, docNo);

        [Fact]
        public void OrderOfTwoItemsIsPricedTaxedAndPosted()
        {
            using (var app = Admin())
            {
                app.Start();
                // Opens sales entry for customer C1100, adds items and searches with no filter.
                // Each result row shows the item's price list STD and its unit price.
                var screen = app.Do("tap salesButton", "item Customer_List C1100", "toolbar addItemButton", "tap SearchButton");
                Assert.Contains("[0] A1-100 | Hammer | STD | 24.99/EA\n", screen);
                // Both items are ticked and added at once. Each new line starts at 1 of the item's
                // own unit, so its amount equals its unit price.
                screen = app.Do("tap A1-100", "tap B2-100", "tap MutiSelectButton");
                Assert.Contains("[0] A1-100 | Hammer | 1 EA | 24.99 / EA | 24.99 | 24.99", screen);
                Assert.Contains("[1] B2-100 | Wood screws | 1 BOX | 10.00 / BOX | 10.00 | 10.00", screen);
                // Only row 0 changes: 3 × 24.99 = 74.97, which with the 10.00 screw line gives the
                // 84.97 subtotal checked after OK.
                app.Do("item SaleItemList_phone 0", "type Quantity 3");
                Assert.Contains("Sub_Total_BeforeDisc_phone_Item_Tab: \"84.97\"", app.Do("tap OKButton"));
                // Tax is worked out on the total tab: 84.97 × 13% = 11.0461, which rounds to
                // 11.05.
                Assert.Contains("Tax_phone: \"11.05\"", app.Do("tap TotalTabLabel", "tap AutoCalcTaxFrame_phone"));
                app.Do("tap ItemTotalTabLabel", "tap PostButton");
                // Posting first asks for confirmation. Only the answer to it brings the success
                // prompt with the new number ORD0001002.
                Assert.Contains(Posted("ORD0001002"), app.Do("answer " + StringResources.prompt_confirm));
                Assert.Contains("CurrentDocNo: \"ORD0001002\"", app.Do("answer OK"));
                // The stored header holds the figures shown on screen: 84.97 + 11.05 = 96.02.
                Assert.Equal("C1100|84.97|11.05|96.02", app.Query("SELECT CUSTOMER||'|'||SUBTOTAL||'|'||TAX||'|'||TOTAL FROM OEDocs WHERE DocNo = 'ORD0001002' AND DocType = 'O'"));
                // Item numbers are stored without the hyphen shown on screen, so A1-100 is stored
                // as A1100. The subquery orders by LineNo so group_concat lists lines in entry
                // order. SQLite returns the 10.00 amount as 10.
                Assert.Equal("A1100|3|74.97;B2100|1|10", app.Query("SELECT group_concat(ITEMNO||'|'||QTY||'|'||AMOUNT, ';') FROM (SELECT * FROM OELines WHERE DocNo = 'ORD0001002' ORDER BY LineNo)"));
            }
        }

        [Fact]
        public void QuotationIsPostedThenViewedAndShared()
        {
            using (var app = Admin())
            {
                app.Start();
                // For customer C1200 the hammer costs 19.99 rather than the 24.99 charged to
                // C1100, so the price follows the customer.
                app.Do("tap quotationButton", "item Customer_List C1200", "tap SearchButton", "tap A1-100", "tap C3-100");
                Assert.Contains("[0] A1-100 | Hammer | 1 EA | 19.99 / EA | 19.99 | 19.99", app.Do("tap MutiSelectButton"));
                app.Do("tap PostButton");
                Assert.Contains(Posted("QUO0001002"), app.Do("answer " + StringResources.prompt_confirm));
                app.Do("answer OK", "tap ViewButton", "tap ShareButton");
                // DocType Q marks a quotation. The 168.99 subtotal is the 19.99 hammer plus 149.00
                // from the C3-100 line, and 168.99 × 13% rounds to 21.97.
                Assert.Equal("Q|168.99|21.97|190.96", app.Query("SELECT DocType||'|'||SUBTOTAL||'|'||TAX||'|'||TOTAL FROM OEDocs WHERE DocNo = 'QUO0001002'"));
                // View writes the PDF under DataDir/Downloads, named after the document number.
                // Share is recorded in intents.log, and that entry must name the same file and use
                // SEND_MULTIPLE with a PDF type.
                var download = Path.Combine(app.DataDir, "Downloads", "QUO0001002.PDF");
                Assert.True(File.Exists(download));
                var intents = File.ReadAllText(Path.Combine(app.DataDir, "intents.log"));
                Assert.Contains(download, intents);
                Assert.Contains("action.SEND_MULTIPLE | type=application/pdf", intents);
            }
        }

        [Fact]
        public void LotItemIsShippedOnlyWithItsLots()
        {
            using (var app = Admin(orderAndShip: true))
            {
                app.Start();
                // picker 1 sets the document kind so that posting yields a shipment number. B2-200
                // is the item that needs lots.
                app.Do("tap salesButton", "item Customer_List C1100", "pick picker 1", "toolbar addItemButton", "tap SearchButton", "tap B2-200", "tap MutiSelectButton");
                // With no lot assigned, posting is refused with err_lotNotMatch.
                Assert.Contains(StringResources.err_lotNotMatch, app.Do("tap PostButton"));
                // DocNo is compared as text, so this counts any shipment numbered after
                // SHI0001001. SQLite returns COUNT as a long, hence 0L.
                Assert.Equal(0L, app.Query("SELECT COUNT(*) FROM OEDocs WHERE DocNo LIKE 'SHI%' AND DocNo > 'SHI0001001'"));
                // The error is dismissed and the page left. The question asked on leaving is
                // answered yes, and the item list is still there for the next step.
                app.Do("answer OK", "back", "answer " + StringResources.prompt_yes);
                // On the line's second tab the lot is filled in by auto-assign, then added and
                // saved.
                var screen = app.Do("item SaleItemList_phone 0", "tab 1", "tap SelectLot", "tap btn_AutoAssign", "tap btn_Add", "tap Save_Button");
                // After saving, the lot page closes back to EditItem, with no modal or popup left
                // open.
                Assert.Contains("CustomerItem > Lot_Serial_TabbedPage\nModal: (none)\nPopups: (none)\nPage: EditItem", screen);
                app.Do("tap OKButton", "tap PostButton");
                Assert.Contains(Posted("SHI0001002"), app.Do("answer " + StringResources.prompt_confirm));
                // Kind 'L' selects lot rows. The single line ships one unit from LOT-0001.
                Assert.Equal("LOT-0001|1", app.Query("SELECT Number||'|'||Qty FROM OELotSerials WHERE DocNo = 'SHI0001002' AND Kind = 'L'"));
            }
        }

        [Fact]
        public void LotsOfAnItemSoldByTheBoxAreCountedInStockingUnits()
        {
            using (var app = Admin(orderAndShip: true))
            {
                // B2-200 sold by the box of 12
                app.Query("UPDATE Items SET DefaultUOM = 'BOX' WHERE cmpName = 'SAMINC' AND ITEMNO = 'B2200'");
                // Conversion factor 12 makes one BOX of B2200 equal 12 of its stocking unit, and
                // the next row prices a BOX at 100.
                app.Query("INSERT INTO ItemUoms VALUES ('SAMINC', 'B2200', 'BOX', 12)");
                app.Query("INSERT INTO ItemPrices VALUES ('SAMINC', 'STD', 'CAD', 'B2200', 'BOX', 100)");
                app.Start();
                // The first post is expected to fail on the missing lots, as in the test above.
                // Its error and the leave question are answered so the line can be edited.
                app.Do("tap salesButton", "item Customer_List C1100", "pick picker 1", "toolbar addItemButton", "tap SearchButton", "tap B2-200", "tap MutiSelectButton",
                    "tap PostButton", "answer OK", "back", "answer " + StringResources.prompt_yes);
                // The line is 1 BOX, which is 12 stocking units. A lot quantity of 1 is counted
                // against 12, not against 1, which gives the label 1 / 12.
                var screen = app.Do("item SaleItemList_phone 0", "tab 1", "type Lot_Entry LOT-0001", "type Quantity_Entry 1", "tap Add_Button");
                Assert.Contains("Label: \"Quantity: 1 / 12\"", screen);
                // Saving with only 1 of the 12 units assigned is refused.
                Assert.Contains(StringResources.err_lotAssignedIncompletely, app.Do("tap Save_Button"));
            }
        }

        [Fact]
        public void ShipmentOverStockIsRefusedWhereStockMayNotGoNegative()
        {
            using (var app = Admin(orderAndShip: true))
            {
                app.Start();
                app.Do("tap salesButton", "item Customer_List C1100", "pick picker 1", "toolbar addItemButton", "tap SearchButton", "tap A1-100", "tap MutiSelectButton");
                // 500 hammers exceed stock. The stock check only appears after the post is
                // confirmed.
                app.Do("item SaleItemList_phone 0", "type Quantity 500", "tap OKButton", "tap PostButton");
                var screen = app.Do("answer " + StringResources.prompt_confirm);
                // The refusal names the short item, and no order numbered after ORD0001001 is
                // written.
                Assert.Contains(StringResources.err_followingItemNotEnoughStock, screen);
                Assert.Contains("A1-100", screen);
                Assert.Equal(0L, app.Query("SELECT COUNT(*) FROM OEDocs WHERE DocNo > 'ORD0001001' AND DocType = 'O'"));
            }
        }

        [Fact]
        public void ServiceItemIsInvoicedAfterTheNegativeStockWarnings()
        {
            using (var app = Admin(orderAndShip: true))
            {
                app.Start();
                // picker 2 sets the invoice kind, and the service item S9-100 is ticked.
                app.Do("tap salesButton", "item Customer_List C1100", "pick picker 2", "toolbar addItemButton", "tap SearchButton", "tap S9-100");
                // The first warning comes as soon as the line is added, with the item number
                // formatted into it.
                Assert.Contains(string.Format(StringResources.warn_ShipItemWithNoQtyBelowZero, "S9-100"), app.Do("tap MutiSelectButton"));
                // A second warning, that stock will go negative, follows the post confirmation.
                // Answering it with OK completes the post.
                Assert.Contains(StringResources.warn_followingItemWillbeNegative, app.Do("answer OK", "tap PostButton", "answer " + StringResources.prompt_confirm));
                Assert.Contains(Posted("INV0001002"), app.Do("answer OK"));
                // One unit at 85; SQLite returns the whole amount without cents.
                Assert.Equal("S9100|1|85", app.Query("SELECT ITEMNO||'|'||QTY||'|'||AMOUNT FROM OELines WHERE DocNo = 'INV0001002'"));
            }
        }

        [Fact]
        public void PostedOrderIsViewedSharedAndPrintedOverBluetooth()
        {
            using (var app = Admin())
            {
                app.Start();
                // The Bluetooth printer is chosen and set to be used without asking, before any
                // document exists. back leaves the settings.
                app.Do("toolbar SettingsItem", "pick PrinterConnection Bluetooth", "tap SelectPrinterButton", "item DeviceList BT-Printer",
                    "toggle UsePrinterWithoutAsking", "back");
                // Posts one hammer and one box of screws: 24.99 + 10.00 = 34.99, plus 4.55 tax,
                // for a total of 39.54.
                app.Do("tap salesButton", "item Customer_List C1100", "toolbar addItemButton", "tap SearchButton", "tap A1-100", "tap B2-100",
                    "tap MutiSelectButton", "tap PostButton", "answer " + StringResources.prompt_confirm, "answer OK");
                // Print opens the send popup instead of printing at once.
                Assert.Contains("Popups: PosPrintSendPopup", app.Do("tap PrintButton"));
                // Between them, the popup's buttons write a receipt PDF and a document PDF, record
                // a view intent and a share intent, and send the document to the printer.
                app.Do("tap butView", "tap butSend", "tap butPrint", "tap butPrintReceipt");
                var downloads = Path.Combine(app.DataDir, "Downloads");
                Assert.True(File.Exists(Path.Combine(downloads, "ORD0001002_RECEIPT.PDF")));
                Assert.True(File.Exists(Path.Combine(downloads, "ORD0001002.PDF")));
                var intents = File.ReadAllText(Path.Combine(app.DataDir, "intents.log"));
                Assert.Contains("action.VIEW | type=application/pdf | data=content://com.SalesAnywhere.fileprovider" + Path.Combine(downloads, "ORD0001002_RECEIPT.PDF"), intents);
                Assert.Contains("android.intent.extra.STREAM=[content://com.SalesAnywhere.fileprovider" + Path.Combine(downloads, "ORD0001002.PDF") + "]", intents);
                // Printer output is captured in bluetooth.out, and the total line must match
                // exactly, spacing included.
                var printed = File.ReadAllText(Path.Combine(app.DataDir, "bluetooth.out"));
                Assert.Contains("ORDER ORD0001002", printed);
                Assert.Contains("Total CAD                            39.54", printed);
            }
        }

        [Fact]
        public void ScanButtonOpensTheScannerAndAddsTheScannedItem()
        {
            using (var app = Admin())
            {
                app.Start();
                // The plain Button on the entry page opens the ZXing scanner page.
                Assert.Contains("Page: ZXingScannerPage", app.Do("tap salesButton", "item Customer_List C1300", "tap Button"));
                // The scanned code adds the item as a new line at C1300's price of 18.99.
                Assert.Contains("[0] A1-100 | Hammer | 1 EA | 18.99 / EA | 18.99 | 18.99", app.Do("scan A1-100"));
            }
        }

        [Fact]
        public void ScannedKitWithoutADefaultKitTakesItsOnlyKit()
        {
            using (var app = Admin())
            {
                // Empties K4100's default kit number. The line below shows that a scan still adds
                // it at 199.00.
                app.Query("UPDATE Items SET DefaultKitNo = '' WHERE cmpName = 'SAMINC' AND ITEMNO = 'K4100'");
                app.Start();
                // Typing into entScan acts as a scan, and each scan adds its own line in order.
                var screen = app.Do("tap salesButton", "item Customer_List C1100", "type entScan K4-100", "type entScan A1-100");
                Assert.Contains("[0] K4-100 | Starter tool kit | 1 EA | 199.00 / EA | 199.00 | 199.00", screen);
                Assert.Contains("[1] A1-100 | Hammer | 1 EA | 24.99 / EA | 24.99 | 24.99", screen);
            }
        }

        [Fact]
        public void ScanAtAnotherPriceThanTheItemsCommentedLineIsRefused()
        {
            using (var app = Admin())
            {
                app.Start();
                // The barcode 0012345678912 adds B2-100 in boxes, as the invoice test below shows.
                // Row 1 is therefore the screw line, and it gets a comment.
                app.Do("tap salesButton", "item Customer_List C1100", "type entScan A1-100", "type entScan 0012345678912",
                    "item SaleItemList_phone 1", "type Comment Deliver to dock", "tap OKButton");
                // Scanning B2-100 again, while its line carries a comment, shows the price-changed
                // warning naming the item and its unit.
                var screen = app.Do("type entScan B2-100");
                Assert.Contains(string.Format(StringResources.prompt_warn_unit_price_changed_pos, "B2-100 with UoM BOX"), screen);
                // The list still has two rows, so this scan adds no third line.
                Assert.Contains("SaleItemList_phone: 2 rows", screen);
            }
        }

        [Fact]
        public void KitInCasesShortOfAComponentShowsItsStockUnitAndMayGoNegative()
        {
            using (var app = Admin(orderAndShip: true))
            {
                // K4100 is sold by the case and may go negative, so a component shortage gives a
                // warning rather than an error.
                app.Query("UPDATE Items SET DefaultUOM = 'CS', AllowNegative = 1 WHERE cmpName = 'SAMINC' AND ITEMNO = 'K4100'");
                // A case is 10 kits, priced at 1900.
                app.Query("INSERT INTO ItemUoms VALUES ('SAMINC', 'K4100', 'CS', 10)");
                app.Query("INSERT INTO ItemPrices VALUES ('SAMINC', 'STD', 'CAD', 'K4100', 'CS', 1900)");
                // KIT2 takes 20 EA of A1100 per kit, which is 200 hammers for a case of 10 kits.
                app.Query("INSERT INTO Kits VALUES ('SAMINC', 'K4100', 'KIT2', 'Big kit', 'A1100', 20, 'EA')");
                app.Start();
                app.Do("tap salesButton", "item Customer_List C1100", "pick picker 1", "toolbar addItemButton", "tap SearchButton", "tap K4-100",
                    "tap MutiSelectButton", "item SaleItemList_phone 0");
                // Choosing the kit on the line checks its components at once.
                var screen = app.Do("pick kitPicker KIT2");
                Assert.Contains("Alert: \"Warning\"", screen);
                // The shortage is stated in the component's stock unit EA, not in the kit's case.
                // The screen dump shows the alert's line break as an escaped \n, hence the doubled
                // backslash.
                Assert.Contains("EA of component A1-100 in stock.\\n" + StringResources.msg_itemsStockWillBeNegative, screen);
            }
        }

        [Fact]
        public void ScannedItemsAreInvoicedWithTheSignature()
        {
            // REQSIGN| is appended after OEPOORD|, so posting also requires a signature.
            using (var app = Admin(orderAndShip: true, more: "REQSIGN|"))
            {
                app.Start();
                app.Do("tap salesButton", "item Customer_List C1100", "pick picker 2");
                // Scanning ] matches no item and raises the invalid-item error.
                Assert.Contains("Alert: \"Error\" \"" + StringResources.err_invalidItem + "\"", app.Do("type entScan ]"));
                app.Do("answer OK", "type entScan A1-100");
                // The barcode resolves to B2-100 in boxes, added as row 1 after the hammer.
                var screen = app.Do("type entScan 0012345678912");
                Assert.Contains("[1] B2-100 | Wood screws | 1 BOX | 10.00 / BOX | 10.00 | 10.00", screen);
                // With the signature right, Post opens the signature popup before the confirm
                // question.
                Assert.Contains("Popups: SignaturePage", app.Do("tap PostButton"));
                // Signature strokes are given as x,y points. Confirm closes the popup and leads on
                // to the confirm question.
                app.Do("type signatureView 10,10 60,40 120,15", "tap ConfirmButton");
                Assert.Contains(Posted("INV0001002"), app.Do("answer " + StringResources.prompt_confirm));
                // 34.99 + 4.55 = 39.54, the same figures as the printed order, but stored as type
                // I.
                Assert.Equal("I|34.99|4.55|39.54", app.Query("SELECT DocType||'|'||SUBTOTAL||'|'||TAX||'|'||TOTAL FROM OEDocs WHERE DocNo = 'INV0001002'"));
                // The signature is stored as Base64 text, and iVBORw0KGgo is how an encoded PNG
                // begins.
                Assert.StartsWith("iVBORw0KGgo", (string)app.Query("SELECT SIGNATURE FROM OEDocs WHERE DocNo = 'INV0001002'"));
            }
        }
    }
}
