// Customers. Search (phone O/E, A/R, tablet), add a customer, import a phone contact, and the
// customer's detail pages (phone ship-to, tablet A/R documents and saved changes).
using System.IO;
using Xunit;

namespace SalesAnywhere.Tests
{
    public class CustomerTests
    {
        /// <summary>
        /// Builds the add-customer steps from the customer list's toolbar, so it assumes the sales
        /// search page is already open. Only the number, name and email vary. The email parameter
        /// lets a test pass an empty string to leave one required field blank.
        /// </summary>
        static string[] NewCustomer(string id, string name, string email = "orders@lakeside.example") => new[]
        {
            "toolbar addCustButton", "type Customer_No_Phone " + id, "type Name_Phone " + name, "type Address1_Phone 10 Lake Road",
            "type Contact_Phone Pat Green", "type Telephone_Phone 416-555-0200", "type Email_Phone " + email, "pick GroupCodePicker_Phone RETAIL",
        };

        [Fact]
        public void SearchByNameOrNumberAndChooseOpensTheSale()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                // Searching for "north" in lower case finds "Northwind Traders", so the name match
                // does not depend on case.
                var screen = app.Do("tap salesButton", "type Customer_Name north", "tap Search");
                Assert.Contains("Customer_List: 1 rows\n    [0] C1100 | Northwind Traders", screen);
                // The name filter is cleared by typing an empty value, so only the number filter
                // "zzz" applies, and it matches no customer.
                Assert.Contains("Customer_List: 0 rows", app.Do("type Customer_Name ", "type Cust_ID zzz", "tap Search"));
                // Lower-case "c11" still finds C1100, with the name filter still empty. Choosing
                // row 0 opens the phone sale page for that customer, filled with its name and
                // price list.
                screen = app.Do("type Cust_ID c11", "tap Search", "item Customer_List 0");
                Assert.Contains("Page: CustomerItem", screen);
                Assert.Contains("CustomerName_phone: \"Northwind Traders\"", screen);
                Assert.Contains("CustomerPriceList_phone: \"STD\"", screen);
            }
        }

        [Fact]
        public void ArAndTabletSearchesOpenTheirSalePages()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                // The A/R tab is chosen before the sales button, so choosing a customer opens
                // SalesPage_AR rather than the O/E CustomerItem page.
                var screen = app.Do("tab AR", "tap salesButton", "type Cust_ID C12", "tap Search", "item Customer_List 0");
                Assert.Contains("Page: SalesPage_AR", screen);
                Assert.Contains("Label: \"Blue Lake Wholesale\"", screen);
            }
            // The tablet case uses a second driver, started with tablet: true, so no state carries
            // over from the phone session.
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start(tablet: true);
                var screen = app.Do("tap salesButton", "type Customer_Name blue", "tap SearchButton");
                // The tablet list row shows more columns than the phone row: number, name, then
                // four codes. The price list WHS is the one the sale page shows after OK.
                Assert.Contains("Customer_List: 1 rows\n    [0] C1200 | Blue Lake Wholesale | A | WHS | NET30 | WEST", screen);
                screen = app.Do("item Customer_List 0", "tap OK");
                Assert.Contains("CustomerName_tablet: \"Blue Lake Wholesale\"", screen);
                Assert.Contains("CustomerPriceList_tablet: \"WHS\"", screen);
            }
        }

        [Fact]
        public void AddedCustomerIsStoredAndFoundBySearch()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                app.Do("tap salesButton");
                var screen = app.Do(NewCustomer("C2000", "Lakeside Foods"));
                // The terms picker is never touched by NewCustomer, yet it already shows COD; the
                // stored row checked below also holds COD.
                Assert.Contains("TermsCodePicker_Phone: \"COD\"", screen);
                // Two salespeople share the customer at 60 and 40 percent. These reappear in the
                // database as "BL 60,JS 40", one code and percent per CustSalespersons row, joined
                // by group_concat.
                app.Do("tap btn_AddModifySalesPerson_Phone", "toggle unchecked", "toggle unchecked", "type \"Bob Lee/Entry\" 60", "type \"Jane Smith/Entry\" 40", "tap btn_OK");
                Assert.Contains(StringResources.msg_addCust_succ, app.Do("tap SaveButton"));
                // Confirming the success message goes straight to the new customer's sale page,
                // with HomePage and the search page still on the navigation stack.
                screen = app.Do("answer OK");
                Assert.Contains("Navigation: HomePage > SearchCustomer_Page > CustomerItem", screen);
                Assert.Contains("CustomerName_phone: \"Lakeside Foods\"", screen);
                // The tax group ONTARIO was never typed or picked in NewCustomer, yet the saved
                // row holds it.
                Assert.Equal("Lakeside Foods|Pat Green|416-555-0200|RETAIL|COD|ONTARIO|BL 60,JS 40", app.Query("SELECT NAMECUST || '|' || NAMECTAC || '|' || TEXTPHON1 || '|' || IDGRP || '|' || " +
                    "CODETERM || '|' || CODETAXGRP || '|' || (SELECT group_concat(Code || ' ' || Pct) FROM CustSalespersons s WHERE s.IDCUST = c.IDCUST) FROM Customers c WHERE IDCUST = 'C2000'"));
                // Going up one page returns to the search, where the new customer is found by name
                // together with its phone number.
                Assert.Contains("[0] C2000 | Lakeside Foods | 416-555-0200", app.Do("toolbar up", "type Customer_Name lakeside", "tap Search"));
            }
        }

        [Fact]
        public void AddCustomerStopsOnAnEmptyFieldATakenNumberOrARefusedWarning()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                app.Do("tap salesButton");
                app.Do(NewCustomer("C2000", "Cash Sales", email: ""));
                // NewCustomer left the email empty, so saving stops with the all-fields-required
                // error before any other check.
                Assert.Contains(StringResources.err_allTextRedisRequired, app.Do("tap SaveButton"));
                // The prompt is dismissed, the email is filled, and the number is changed to the
                // existing C1100. Saving then fails on the duplicate number.
                Assert.Contains("Error: Customer No. C1100 already exists.", app.Do("answer " + StringResources.prompt_confirm, "type Email_Phone a@b.example", "type Customer_No_Phone C1100", "tap SaveButton"));
                var screen = app.Do("answer " + StringResources.prompt_confirm, "type Customer_No_Phone C2000", "tap SaveButton");
                // With a free number, saving shows the existing customer C1000, which has the same
                // name "Cash Sales", and asks whether to continue.
                Assert.Contains("C1000 Cash Sales", screen);
                Assert.Contains(StringResources.msg_ContinuetoAddCustomer, screen);
                Assert.Contains("Page: AddCustomer", app.Do("answer " + StringResources.prompt_cancel));
                // Cancelling that question leaves the add page open, and no C2000 row is written.
                Assert.Equal(0L, app.Query("SELECT COUNT(*) FROM Customers WHERE IDCUST = 'C2000'"));
            }
        }

        [Fact]
        public void ImportedContactFillsTheNewCustomer()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                // The contacts file is written into the driver's data folder before Start. The
                // import list below shows its two lines in file order, name then phone.
                File.WriteAllText(Path.Combine(app.DataDir, "contacts.csv"), "Pat Green,416-555-0200\nLee Wong,905-555-0300\n");
                app.Start();
                var screen = app.Do("tap salesButton", "toolbar addCustButton", "toolbar Import");
                Assert.Contains("Contact_ListView: 2 rows\n    [0] Pat Green | 416-555-0200\n    [1] Lee Wong | 905-555-0300", screen);
                // The contact is chosen by its text, so the second row is taken. Its name fills
                // the contact field of the add page.
                screen = app.Do("item Contact_ListView Lee Wong");
                Assert.Contains("Page: AddCustomer", screen);
                Assert.Contains("Contact_Phone: \"Lee Wong\"", screen);
            }
        }

        [Fact]
        public void CustomerDetailKeepsTheEditedShipTo()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                // Tapping the customer info area on the phone sale page opens the ship-to details,
                // filled from C1100's stored ship-to location.
                var screen = app.Do("tap salesButton", "type Cust_ID C1100", "tap Search", "item Customer_List 0", "tap CustomerInfoStack_phone");
                Assert.Contains("Cust_STLoc: \"WAREHOUSE\"", screen);
                Assert.Contains("Cust_STAddress1: \"300 Dock Street\"", screen);
                // okButton returns to the sale page. Opening the details again shows that the
                // edited second address line was kept.
                screen = app.Do("type Cust_STAddress2 Gate 3", "tap okButton");
                Assert.Contains("Page: CustomerItem", screen);
                Assert.Contains("Cust_STAddress2: \"Gate 3\"", app.Do("tap CustomerInfoStack_phone"));
            }
        }

        [Fact]
        public void TabletDetailListsArDocumentsAndSavesTheCustomer()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start(tablet: true);
                var screen = app.Do("tap salesButton", "type Cust_ID C1100", "tap SearchButton", "tap ➤", "tap DocumentsTab");
                // The detail page first shows the customer number and name as two labels.
                Assert.Contains("Label: \"C1100\"\n  Label: \"Northwind Traders\"", screen);
                // The invoice row's last three amounts follow 169.48 − 100.00 = 69.48.
                Assert.Contains("DocumentList: 1 rows\n    [0] Invoice | INV0001001 | 1 | 03/03/2025 | 04/02/2025 | No | Invoice | 169.48 | 100.00 | 69.48", screen);
                // Toggling fullPaidCheckBox and reloading adds a receipt row, so the first load
                // left it out.
                screen = app.Do("toggle fullPaidCheckBox", "tap \"Load documents\"");
                Assert.Contains("DocumentList: 2 rows", screen);
                Assert.Contains("[1] Receipt | RCP0001001 |", screen);
                app.Do("tap CustomerInfoTab", "tap EditButton", "type TelephoneTxt 416-555-0999");
                // After saving, the phone field shows the new value but is disabled again.
                Assert.Contains("TelephoneTxt: \"416-555-0999\" [disabled]", app.Do("tap SaveButton"));
                // The contact shown is the one searched, so saving keeps it.
                Assert.Equal("416-555-0999|Mary Jones", app.Query("SELECT TEXTPHON1 || '|' || NAMECTAC FROM Customers WHERE IDCUST = 'C1100'"));
            }
        }

        [Fact]
        public void TabletSaleDetailShowsAndKeepsTheContactAndFormatsTheBalance()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start(tablet: true);
                // Unlike the phone's CustomerItem page, the tablet reaches the customer details
                // through OK on the chosen row, then CustomerInfoStack_tablet.
                var screen = app.Do("tap salesButton", "type Cust_ID C1200", "tap SearchButton", "item Customer_List 0", "tap OK", "tap CustomerInfoStack_tablet");
                Assert.Contains("ContactTxt: \"Tom Brown\"", screen);
                // The credit tab shows the outstanding A/R balance with two decimals.
                Assert.Contains("Label: \"Outstanding AR balance\"\n  Label: \"565.00\"", app.Do("tap CreditStatusTab"));
                app.Do("tap CustomerInfoTab", "tap EditButton", "type Address2Txt Unit 4", "tap SaveButton");
                // Only the second address line was edited, yet the stored contact is still Tom
                // Brown.
                Assert.Equal("Unit 4|Tom Brown", app.Query("SELECT TEXTSTRE2 || '|' || NAMECTAC FROM Customers WHERE IDCUST = 'C1200'"));
            }
        }
    }
}
