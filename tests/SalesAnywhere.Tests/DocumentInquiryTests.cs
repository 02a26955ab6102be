// The O/E document inquiry (phone and tablet) and the actions on a chosen document: ship, invoice, edit,
// copy, delete a quotation, void an invoice; the user condition of the search and the action popup's own check.
using SalesAnywhere.Model.Functional;
using Xunit;

namespace SalesAnywhere.Tests
{
    public class DocumentInquiryTests
    {
        /// <summary>
        /// Steps shared by most inquiry tests: open the document inquiry and toggle the date-range
        /// checkbox. The tablet test uses neither and moves its order's date to today instead.
        /// </summary>
        static readonly string[] OpenInquiry = { "tap documentButton", "toggle IncludedDateRangeCheckBox" };

        // SAMINC: open order ORD0000801 for Northwind (two lines, nothing shipped), to ship, invoice, edit or copy from the
        // document inquiry; order ORD0000802, shipped and invoiced in full (SHI0000802, INV0000802), unpaid, to void.
        const string Documents = @"
INSERT INTO OEDocs (cmpName, DocNo, DocType, ORDNUMBER, CUSTOMER, BILNAME, SHPNAME, SHPLOCN, SHPADDR1, SHPCITY, SHPSTATE, SHPZIP, SHPCOUNTRY,
  REFERENCE, PONUMBER, COMMENT, SHIPVIA, PRICELIST, LOCATION, TRANUSER, CURRENCY, DOCDATE, EXPDATE, SUBTOTAL, DISCPER, DISCAMT, TAX, TOTAL,
  ONHOLD, COMPLETED, SIGNATURE, SALESPER1, SALESPLT1, SOURCEDOC) VALUES
 ('SAMINC', 'ORD0000801', 'O', 'ORD0000801', 'C1100', 'Northwind Traders', 'Northwind warehouse', 'WAREHOUSE', '300 Dock Street', 'Toronto', 'ON', 'M5A 1B2', 'Canada',
  'Summer stock', 'PO-801', '', 'COURIER', 'STD', 'WH1', 'ADMIN', 'CAD', '20250320', '20250325', 94.97, 0, 0, 12.35, 107.32, 0, 0, '', 'JS', 100, ''),
 ('SAMINC', 'ORD0000802', 'O', 'ORD0000802', 'C1100', 'Northwind Traders', 'Northwind warehouse', 'WAREHOUSE', '300 Dock Street', 'Toronto', 'ON', 'M5A 1B2', 'Canada',
  'Tools', '', '', 'COURIER', 'STD', 'WH1', 'ADMIN', 'CAD', '20250322', '20250322', 39.50, 0, 0, 5.14, 44.64, 0, 1, '', 'JS', 100, ''),
 ('SAMINC', 'SHI0000802', 'S', 'ORD0000802', 'C1100', 'Northwind Traders', 'Northwind warehouse', 'WAREHOUSE', '300 Dock Street', 'Toronto', 'ON', 'M5A 1B2', 'Canada',
  'Tools', '', '', 'COURIER', 'STD', 'WH1', 'ADMIN', 'CAD', '20250322', '20250322', 39.50, 0, 0, 5.14, 44.64, 0, 1, '', 'JS', 100, ''),
 ('SAMINC', 'INV0000802', 'I', 'ORD0000802', 'C1100', 'Northwind Traders', 'Northwind warehouse', 'WAREHOUSE', '300 Dock Street', 'Toronto', 'ON', 'M5A 1B2', 'Canada',
  'Tools', '', '', 'COURIER', 'STD', 'WH1', 'ADMIN', 'CAD', '20250322', '20250322', 39.50, 0, 0, 5.14, 44.64, 0, 1, '', 'JS', 100, 'SHI0000802');
INSERT INTO OELines (cmpName, DocNo, LineNo, DetailNo, ITEMNO, DESC, LOCATION, UOM, PUOM, QTY, QTYSHIPPED, UNITPRICE, DISCPER, DISCAMT, AMOUNT,
  CONVFACTOR, PRICELIST, COMMENT, ITEMTYPE, KITTINGNO, TaxClass) VALUES
 ('SAMINC', 'ORD0000801', 1, 1, 'A1100', 'Hammer', 'WH1', 'EA', 'EA', 3, 0, 24.99, 0, 0, 74.97, 1, 'STD', '', 1, '', 1),
 ('SAMINC', 'ORD0000801', 2, 2, 'B2100', 'Wood screws', 'WH1', 'BOX', 'BOX', 2, 0, 10.00, 0, 0, 20.00, 100, 'STD', '', 1, '', 1),
 ('SAMINC', 'ORD0000802', 1, 1, 'A1200', 'Screwdriver set', 'WH1', 'EA', 'EA', 1, 1, 39.50, 0, 0, 39.50, 1, 'STD', '', 1, '', 1),
 ('SAMINC', 'SHI0000802', 1, 1, 'A1200', 'Screwdriver set', 'WH1', 'EA', 'EA', 1, 1, 39.50, 0, 0, 39.50, 1, 'STD', '', 1, '', 1),
 ('SAMINC', 'INV0000802', 1, 1, 'A1200', 'Screwdriver set', 'WH1', 'EA', 'EA', 1, 1, 39.50, 0, 0, 39.50, 1, 'STD', '', 1, '', 1);
INSERT INTO ARDocs VALUES
 ('SAMINC', 'INV0000802', 'C1100', 'IN', 'ORD0000802', 3, '20250322', '20250421', 'CAD', 39.50, 5.14, 44.64, 44.64, 'ADMIN');
INSERT INTO ARLines VALUES
 ('SAMINC', 'INV0000802', 1, 'A1200', 'Screwdriver set', 'EA', 1, 39.50, 0, 39.50);";

        /// <summary>
        /// Runs the whole seed batch through Execute, unlike the single-result Query, before
        /// PointAtService, LoggedIn and Start. It returns the same driver so it can head each
        /// test's chain.
        /// </summary>
        static AppDriver WithDocuments(AppDriver app)
        {
            app.Execute(Documents);
            return app;
        }

        [Fact]
        public void InquiryFiltersDocumentsAndOpensAnInvoice()
        {
            using (var app = WithDocuments(new AppDriver()).PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                app.Do(OpenInquiry);
                // Orders with completed ones included give three rows: the two seeded orders
                // (ORD0000802 completed) and ORD0001001.
                var screen = app.Do("pick completePicker Order", "toggle IncludeCompletedCheckBox", "tap Search_Button");
                Assert.Contains("ListView Document_List: 3 rows", screen);
                Assert.Contains("ORD0001001 | Northwind warehouse | C1100 | Northwind Traders", screen);
                // 0801 is only part of the number, yet it narrows the list to ORD0000801.
                Assert.Contains("ListView Document_List: 1 rows\n    [0] ORD0000801", app.Do("type Order_No 0801", "tap Search_Button"));
                // Invoiced switches the results to a second list, Document_List_NewForShipInv,
                // narrowed here to customer C1100.
                screen = app.Do("pick completePicker Invoiced", "type Customer_No C1100", "tap Search_Button");
                Assert.Contains("ListView Document_List_NewForShipInv: 2 rows", screen);
                screen = app.Do("item Document_List_NewForShipInv INV0001001");
                Assert.Contains("Label CurrentDocNo: \"INV0001001\"", screen);
                // An invoice opens with the payment-only choice. The B2-100 line shows its comment
                // between the amount and the total.
                Assert.Contains("MyPicker picker: \"" + StringResources.sale_picker_paymentOnly + "\"", screen);
                Assert.Contains("[0] A1-100 | Hammer | 2 EA | 24.99 / EA | 49.98 | 49.98", screen);
                Assert.Contains("[1] B2-100 | Wood screws | 10 BOX | 10.00 / BOX | 100.00 | Deliver to dock | 100.00", screen);
                // 49.98 + 100.00 = 149.98.
                Assert.Contains("Sub_Total_BeforeDisc_phone_Item_Tab: \"149.98\"", screen);
            }
        }

        [Fact]
        public void UserWithoutAllUsersSeesOnlyOwnDocuments()
        {
            using (var app = WithDocuments(new AppDriver()).PointAtService().LoggedIn("SALES1"))
            {
                app.Start();
                app.Do(OpenInquiry);
                // Without the all-users right, only SALES1's own quotation is found. The seeded
                // orders have ADMIN as TRANUSER, so none of them shows.
                Assert.Contains("ListView Document_List: 1 rows\n    [0] QUO0001001", app.Do("tap Search_Button"));
                Assert.Contains("ListView Document_List: 0 rows", app.Do("pick completePicker Order", "tap Search_Button"));
            }
        }

        [Fact]
        public void OrderWithoutARightIsRefusedAfterAViewedQuotation()
        {
            using (var app = WithDocuments(new AppDriver()).PointAtService())
            {
                // The rights are replaced, not appended: inquiry, all users, shipment and
                // quotation view, with no OEPOORD.
                app.Query("UPDATE Users SET Permission = '|OEORDINQ|OEALLUSER|OESHIPAL|OEQUOTV|' WHERE userId = 'ADMIN'");
                app.LoggedIn("ADMIN").Start();
                app.Do(OpenInquiry);
                // The quotation opens read-only. toolbar up then returns to the inquiry.
                Assert.Contains("picker: \"" + StringResources.sale_picker_readonly + "\"", app.Do("tap Search_Button", "item Document_List QUO0001001"));
                var screen = app.Do("toolbar up", "pick completePicker Order", "toggle IncludeCompletedCheckBox", "tap Search_Button", "item Document_List ORD0000802");
                // Opening the order is refused, and the inquiry page stays current.
                Assert.Contains(StringResources.err_noSecurityRightToDoFurtherAction, screen);
                Assert.Contains("Page: DocumentInquiry_OE", screen);
            }
        }

        [Fact]
        public void ShipPartOfAnOrderThenInvoiceTheShipment()
        {
            using (var app = WithDocuments(new AppDriver()).PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                app.Do(OpenInquiry);
                // Ticking Shipment in the action popup opens the order for shipping.
                app.Do("pick completePicker Order", "tap Search_Button", "item Document_List ORD0000801", "toggle ShipmentCheckbox", "tap OK");
                // Ship all is tapped first, then row 0 is set to 2 hammers.
                app.Do("tap ShipAllButton", "item SaleItemList_phone 0", "type Quantity 2", "tap OKButton", "tap PostButton");
                Assert.Contains("SHI0001002", app.Do("answer " + StringResources.prompt_confirm));
                // The order records the two hammers shipped, the screw line stays at 0, and the
                // order total does not change.
                Assert.Equal(2.0, System.Convert.ToDouble(app.Query("SELECT QTYSHIPPED FROM OELines WHERE DocNo = 'ORD0000801' AND LineNo = 1")));
                Assert.Equal(0.0, System.Convert.ToDouble(app.Query("SELECT QTYSHIPPED FROM OELines WHERE DocNo = 'ORD0000801' AND LineNo = 2")));
                Assert.Equal(107.32, System.Convert.ToDouble(app.Query("SELECT TOTAL FROM OEDocs WHERE DocNo = 'ORD0000801'")));
                // The shipment totals 2 × 24.99 = 49.98, plus 49.98 × 13% = 6.4974 rounded to
                // 6.50, for 56.48.
                Assert.Equal(56.48, System.Convert.ToDouble(app.Query("SELECT TOTAL FROM OEDocs WHERE DocNo = 'SHI0001002'")));
                var screen = app.Do("answer OK");
                // After OK the page holds the shipment, so the next post invoices it.
                Assert.Contains("Label CurrentDocNo: \"SHI0001002\"", screen);
                app.Do("tap PostButton");
                Assert.Contains("INV0001002", app.Do("answer " + StringResources.prompt_confirm));
                // The invoice points back at the shipment and opens an AR balance equal to the
                // shipment total.
                Assert.Equal("SHI0001002", app.Query("SELECT SOURCEDOC FROM OEDocs WHERE DocNo = 'INV0001002'"));
                Assert.Equal(56.48, System.Convert.ToDouble(app.Query("SELECT BALANCE FROM ARDocs WHERE IDINVC = 'INV0001002'")));
            }
        }

        [Fact]
        public void TabletInquiryOpensAnOrderToShip()
        {
            using (var app = WithDocuments(new AppDriver()).PointAtService())
            {
                // strftime gives today's date as yyyyMMdd, the form DOCDATE holds. The tablet
                // search, run without the date toggle, then finds the order.
                app.Query("UPDATE OEDocs SET DOCDATE = strftime('%Y%m%d', 'now') WHERE DocNo = 'ORD0000801'");
                app.LoggedIn("ADMIN").Start(tablet: true);
                // On the tablet, the document-kind picker is named Quotation and set to Order.
                var screen = app.Do("tap documentButton", "pick Quotation Order", "tap Search");
                Assert.Contains("[0] ORD0000801 | C1100 | Northwind Traders | PO-801", screen);
                screen = app.Do("item 0 ORD0000801", "toggle ShipmentCheckbox", "tap OK");
                Assert.Contains("Page: CustomerItem", screen);
                // The line shows the 2 BOX ordered, with an amount of 2 × 10.00 = 20.00.
                Assert.Contains("[1] B2-100 | Wood screws | on | 2 BOX | 10.00 / BOX | 20.00 | 20.00", screen);
            }
        }

        [Fact]
        public void OrderEditedOfflineIsPostedBackOnline()
        {
            using (var app = WithDocuments(new AppDriver()).PointAtService())
            {
                app.Query("UPDATE Users SET Permission = Permission || 'OEPOORD|' WHERE userId = 'ADMIN'");
                // Offline use is enabled for ADMIN before Start.
                app.LoggedIn("ADMIN").OfflineEnabled("ADMIN").Start();
                // Downloads the offline data, then switch1 switches the device to work offline.
                app.Do("tap offlineData", "tap requestButton", "tap checkButton", "answer OK", "tap downloadButton", "back", "toggle switch1");
                app.Do(OpenInquiry);
                // The stored B2-100 line is deleted and A1-200 scanned in. The first post is
                // answered No; the second keeps the order number ORD0000801.
                app.Do("pick completePicker Order", "tap Search_Button", "item Document_List ORD0000801", "toggle EditCheckbox", "tap OK",
                    "hold SaleItemList_phone B2-100 " + StringResources.mi_delete, "answer OK", "type entScan A1-200", "tap PostButton", "tap No");
                Assert.Contains("ORD0000801", app.Do("tap PostButton"));
                // the first pending document on the device is an edit: its details open and it is posted
                app.Do("answer OK", "toolbar up", "toolbar up", "toggle switch1", "tap pendingDocButton", "tab Order", "item view 0", "tap Post");
                Assert.Contains("ORD0000801", app.Do("answer " + StringResources.prompt_confirm));
                // The edit kept the three hammers, dropped B2100 and added one A1200.
                Assert.Equal("A1100 3,A1200 1", app.Query("SELECT group_concat(x) FROM (SELECT ITEMNO || ' ' || QTY AS x FROM OELines WHERE DocNo = 'ORD0000801' ORDER BY LineNo)"));
            }
        }

        [Fact]
        public void EditOrderStoresChangedRemovedAndAddedLines()
        {
            using (var app = WithDocuments(new AppDriver()).PointAtService())
            {
                app.Query("UPDATE Users SET Permission = Permission || 'OEPOORD|' WHERE userId = 'ADMIN'");
                app.LoggedIn("ADMIN").Start();
                app.Do(OpenInquiry);
                app.Do("pick completePicker Order", "tap Search_Button", "item Document_List ORD0000801", "toggle EditCheckbox", "tap OK");
                // Row 0 becomes 5 hammers at 22.50, giving an amount of 112.50.
                app.Do("item SaleItemList_phone 0", "type Quantity 5", "type Unit_Price 22.50", "tap OKButton");
                // A B2-100 line added and deleted again first must not keep the stored B2-100 line from being removed.
                app.Do("toggle NewLineSwitch", "type entScan 0012345678912", "hold SaleItemList_phone 2 " + StringResources.mi_delete, "answer OK");
                app.Do("hold SaleItemList_phone B2-100 " + StringResources.mi_delete, "answer OK", "type entScan A1-200", "tap PostButton");
                // Confirming with yes brings the message prompt, and the asserts below read the
                // stored order.
                Assert.Contains(StringResources.prompt_message, app.Do("answer " + StringResources.prompt_yes));
                Assert.Equal(2L, app.Query("SELECT COUNT(*) FROM OELines WHERE DocNo = 'ORD0000801'"));
                // The changed price is kept: 5 × 22.50 stored as 112.5.
                Assert.Equal(112.5, System.Convert.ToDouble(app.Query("SELECT AMOUNT FROM OELines WHERE DocNo = 'ORD0000801' AND ITEMNO = 'A1100' AND QTY = 5")));
                // The added A1-200 line takes one unit at 39.5.
                Assert.Equal("1 39.5", app.Query("SELECT QTY || ' ' || UNITPRICE FROM OELines WHERE DocNo = 'ORD0000801' AND ITEMNO = 'A1200'"));
                // Query returns null because no B2100 line is left.
                Assert.Null(app.Query("SELECT QTY FROM OELines WHERE DocNo = 'ORD0000801' AND ITEMNO = 'B2100'"));
            }
        }

        [Fact]
        public void DocumentIsCopiedToANewOneOrAQuotationDeleted()
        {
            using (var app = WithDocuments(new AppDriver()).PointAtService())
            {
                // ORD0000801 holds the hammer on a second line too, and every line is committed
                app.Query("UPDATE OELines SET QTYCOMMIT = QTY WHERE DocNo = 'ORD0000801'");
                // A third line of two hammers, also fully committed.
                app.Query("INSERT INTO OELines (cmpName, DocNo, LineNo, DetailNo, ITEMNO, DESC, LOCATION, UOM, PUOM, QTY, QTYSHIPPED, UNITPRICE, DISCPER, DISCAMT, AMOUNT, " +
                    "CONVFACTOR, PRICELIST, COMMENT, ITEMTYPE, KITTINGNO, TaxClass, QTYCOMMIT) VALUES ('SAMINC', 'ORD0000801', 3, 3, 'A1100', 'Hammer', 'WH1', 'EA', 'EA', 2, 0, 24.99, 0, 0, 49.98, 1, 'STD', '', 1, '', 1, 2)");
                app.Query("UPDATE Users SET Permission = Permission || 'OEPOORD|' WHERE userId = 'ADMIN'");
                app.LoggedIn("ADMIN").Start();
                app.Do(OpenInquiry);
                // Copy opens a new document filled from QUO0001001.
                var screen = app.Do("tap Search_Button", "item Document_List QUO0001001", "toggle CopyCheckbox", "tap OK");
                Assert.Contains("[0] A1-100 | Hammer | 10 EA | 19.99 / EA | 199.90 | 199.90", screen);
                Assert.Contains("QUO0001002", app.Do("tap PostButton", "answer " + StringResources.prompt_confirm));
                // The copy is stored for C1200: 199.90 × 1.13 = 225.887, rounded to 225.89.
                Assert.Equal(225.89, System.Convert.ToDouble(app.Query("SELECT TOTAL FROM OEDocs WHERE DocNo = 'QUO0001002' AND CUSTOMER = 'C1200'")));
                app.Do("answer OK", "toolbar up");
                // Delete asks for confirmation, answered OK. The next OK dismisses the result and
                // returns to the list, which now holds only the copy.
                app.Do("tap Search_Button", "item Document_List QUO0001001", "toggle DeleteCheckbox", "tap OK", "answer OK");
                Assert.Contains("ListView Document_List: 1 rows\n    [0] QUO0001002", app.Do("answer OK"));
                Assert.Equal(0L, app.Query("SELECT COUNT(*) FROM OEDocs WHERE DocNo = 'QUO0001001'"));
                // the copy of an order is a new order: none of its lines keeps the source's commitment
                app.Do("pick completePicker Order", "tap Search_Button", "item Document_List ORD0000801", "toggle CopyCheckbox", "tap OK");
                // Copying the order and posting it makes ORD0001002.
                Assert.Contains("ORD0001002", app.Do("tap PostButton", "answer " + StringResources.prompt_confirm));
                // The sum over all three copied lines is 0.
                Assert.Equal(0.0, System.Convert.ToDouble(app.Query("SELECT SUM(QTYCOMMIT) FROM OELines WHERE DocNo = 'ORD0001002'")));
            }
        }

        [Fact]
        public void VoidInvoiceWritesACreditNote()
        {
            using (var app = WithDocuments(new AppDriver()).PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                app.Do(OpenInquiry);
                // INV0000802 is seeded unpaid, with a balance of 44.64 in ARDocs, and its page
                // offers a Void button.
                var screen = app.Do("pick completePicker Invoiced", "tap Search_Button", "item Document_List_NewForShipInv INV0000802");
                Assert.Contains("Button VoidButton: \"Void\"\n", screen);
                app.Do("tap VoidButton");
                // The void result names the new credit note CRN0001001.
                Assert.Contains(StringResources.msg_voidSucc + "CRN0001001", app.Do("answer OK"));
                // The credit note has type C and points at the voided invoice, and the invoice
                // balance drops to 0.
                Assert.Equal("INV0000802", app.Query("SELECT SOURCEDOC FROM OEDocs WHERE DocNo = 'CRN0001001' AND DocType = 'C'"));
                Assert.Equal(0.0, System.Convert.ToDouble(app.Query("SELECT BALANCE FROM ARDocs WHERE IDINVC = 'INV0000802'")));
            }
        }

        [Fact]
        public void ActionPopupRefusesNoChoice()
        {
            using (var app = WithDocuments(new AppDriver()).PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                app.Do(OpenInquiry);
                // OK is tapped with no action ticked.
                var screen = app.Do("pick completePicker Order", "tap Search_Button", "item Document_List ORD0000801", "tap OK");
                Assert.Contains(StringResources.msg_nothingHaveChoose, screen);
                // Dismissing the message leaves the action popup open for a choice.
                Assert.Contains("Popups: ChooseOEOrderAction", app.Do("answer OK"));
                // Nothing was shipped from the order.
                Assert.Equal(0.0, System.Convert.ToDouble(app.Query("SELECT QTYSHIPPED FROM OELines WHERE DocNo = 'ORD0000801' AND LineNo = 1")));
            }
        }
    }
}
