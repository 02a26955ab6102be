// Receiving a payment on a posted O/E or A/R document (PaymentPage: NewOEPrepayment, MSPostReceipt)
// and paying by card (PaymentRequest, CreditCardPage, the Stripe stand-in, CreditCardPopupPage).
using System.IO;
using Xunit;

namespace SalesAnywhere.Tests
{
    /// <summary>
    /// Tests receipts on posted O/E and A/R documents and card payments. Each test reaches a
    /// payment page through one of the step arrays or a shipment search, enters an amount and posts
    /// after confirmation. It then checks the balance and change labels on screen and the Payments
    /// or ARDocs rows through Query. Card tests start with TrialSession, since a plain session
    /// leaves the charge button disabled. Before tapping "Pay now" they set
    /// Stripe.StripeStandIn.NextConfirmStatus inside the app to choose the outcome.
    /// </summary>
    public class PaymentTests
    {
        /// <summary>
        /// The step array is passed whole to Do. It opens invoiced INV0001001 from the document
        /// search and ends on its payment page.
        /// </summary>
        static readonly string[] OEInvoicePayment = { "tap documentButton", "toggle IncludedDateRangeCheckBox", "pick completePicker Invoiced",
            "tap Search_Button", "item Document_List_NewForShipInv INV0001001", "tap PaymentButton" };
        /// <summary>
        /// This array goes through the A/R tab to ARI0001001's payment page, which the tests reach
        /// as AR1.
        /// </summary>
        static readonly string[] ARInvoicePayment = { "tab AR", "tap documentButton", "item Invoice_List ARI0001001", "tap Payment_Button" };

        [Fact]
        public void ReceiptOnAnOEInvoiceLowersItsBalance()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                Assert.Contains("lbl_Balance: \"69.48\"", app.Do(OEInvoicePayment));
                // A payment of 30 by cheque CHQ-9 uses the default CHECK code, and the screen
                // shows it as receipt RCP0001002.
                app.Do("type AmountEntry 30", "type CheckReceipt CHQ-9", "tap PostButton");
                Assert.Contains("| RCP0001002 | CHECK |", app.Do("answer " + StringResources.prompt_confirm));
                Assert.Equal("INV0001001 CHECK CHQ-9 30 OE", app.Query("SELECT DocNo || ' ' || PaymCode || ' ' || CheckReceipt || ' ' || Amount || ' ' || Source FROM Payments WHERE PaymentNo = 'RCP0001002'"));
                app.Stop();
                // After a restart the balance is read back as 69.48 - 30 = 39.48, with the receipt
                // listed.
                app.Start();
                var screen = app.Do(OEInvoicePayment);
                Assert.Contains("lbl_Balance: \"39.48\"", screen);
                Assert.Contains("| RCP0001002 | CHECK |", screen);
                // the rest pays it off: the balance is 0, not a rounding remainder
                app.Do("type AmountEntry 39.48", "type CheckReceipt CHQ-10", "tap PostButton", "answer " + StringResources.prompt_confirm);
                Assert.Equal(0.0, System.Convert.ToDouble(app.Query("SELECT BALANCE FROM ARDocs WHERE IDINVC = 'INV0001001'")));
            }
        }

        [Fact]
        public void CashOnAShipmentShowsChangeAndPrepaysTheBalance()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                // The copies are inserted before Start, so the shipped document can be found.
                OpenOrderAndShipment(app);
                app.Start();
                app.Do("tap documentButton", "toggle IncludedDateRangeCheckBox", "pick completePicker Shipped", "tap Search_Button",
                    "item Document_List_NewForShipInv SHI0009001", "tap PaymentButton", "pick PaymentCodePicker CASH");
                // The shipment balance is 169.48, so 200 in cash leaves 200 - 169.48 = 30.52 in
                // change.
                Assert.Contains("lbl_Changes: \"30.52\"", app.Do("type AmountEntry 200"));
                app.Do("tap PostButton");
                var screen = app.Do("answer " + StringResources.prompt_confirm);
                Assert.Contains("| PRE0001001 | CASH |", screen);
                Assert.Contains("lbl_Balance: \"0.00\"", screen);
                // The receipt records 169.48, the balance, not the 200 tendered.
                Assert.Equal("SHI0009001 CASH 169.48 OE", app.Query("SELECT DocNo || ' ' || PaymCode || ' ' || Amount || ' ' || Source FROM Payments WHERE PaymentNo = 'PRE0001001'"));
            }
        }

        [Fact]
        public void ReceiptOnAnARInvoiceShowsInALaterInquiry()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("AR1"))
            {
                app.Start();
                Assert.Contains("lbl_Balance: \"565.00\"", app.Do(ARInvoicePayment));
                // A receipt of 200 on the 565.00 balance leaves 365.00, which the invoice inquiry
                // shows on reopening.
                app.Do("type AmountEntry 200", "tap PostButton", "answer " + StringResources.prompt_confirm, "tap btnClose", "toolbar up");
                Assert.Contains("Label Balance: \"365.00\"", app.Do("item Invoice_List ARI0001001"));
                Assert.Equal("ARI0001001 CHECK 200 AR", app.Query("SELECT DocNo || ' ' || PaymCode || ' ' || Amount || ' ' || Source FROM Payments WHERE PaymentNo = 'RCP0001002'"));
            }
        }

        [Fact]
        public void OverpaymentOtherThanCashIsRefused()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("AR1"))
            {
                app.Start();
                app.Do(ARInvoicePayment);
                // 600 by the default CHECK code exceeds the 565.00 balance, so posting is refused
                // and no Payments row is written.
                Assert.Contains(StringResources.err_overPay, app.Do("type AmountEntry 600", "tap PostButton"));
                Assert.Equal(0L, app.Query("SELECT COUNT(*) FROM Payments WHERE DocNo = 'ARI0001001'"));
            }
        }

        [Fact]
        public void CashOverTheBalanceOfAnARInvoiceIsReceivedAsTheBalance()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("AR1"))
            {
                app.Start();
                app.Do(ARInvoicePayment);
                app.Do("pick PaymentCodePicker CASH", "type AmountEntry 600", "tap PostButton");
                var screen = app.Do("answer " + StringResources.prompt_confirm);
                // The same 600 in CASH is accepted but recorded as the 565.00 balance.
                Assert.Contains("| RCP0001002 | Receipt amount | 565.00", screen);
                Assert.Contains("lbl_Balance: \"0.00\"", screen);
                Assert.Equal("ARI0001001 CASH 565 AR", app.Query("SELECT DocNo || ' ' || PaymCode || ' ' || Amount || ' ' || Source FROM Payments WHERE PaymentNo = 'RCP0001002'"));
            }
        }

        [Fact]
        public void CardPaymentPostsTheReceiptOnlyWhenThePaymentServiceSaysPaid()
        {
            using (var app = TrialSession())
            {
                app.Do(OEInvoicePayment);
                app.Do("pick PaymentCodePicker VISA", "type AmountEntry 40");
                // Charging shows the amount with its currency and creates one PaymentIntents row
                // for SAMINC.
                Assert.Contains("Label DisplayAmount: \"CAD 40.00\"", app.Do("tap ChargePayment"));
                Assert.Equal(1L, app.Query("SELECT COUNT(*) FROM PaymentIntents WHERE cmpName = 'SAMINC'"));
                app.Do("tap ScanCreditCardButton");
                Assert.Contains("component=Card.IO.CardIOActivity", File.ReadAllText(Path.Combine(app.DataDir, "intents.log")));
                Assert.Contains("CreditCardNumber: \"4242-4242-4242-4242\"", app.Do("type CreditCardNumber 4242424242424242", "type ExpiryDate 1230"));
                // With no status set, Pay now opens no popup and adds no receipt, so Payments
                // still holds only its one existing row.
                Assert.Contains("Popups: (none)", app.Do("tap \"Pay now\""));
                Assert.Equal(1L, app.Query("SELECT COUNT(*) FROM Payments"));
                // NextConfirmStatus is set inside the app. The next Pay now therefore succeeds,
                // and OK posts receipt RCP0001002.
                app.InApp(() => Stripe.StripeStandIn.NextConfirmStatus = "succeeded");
                Assert.Contains(StringResources.lbl_paymentSuccessful, app.Do("tap \"Pay now\""));
                Assert.Contains("| RCP0001002 | VISA |", app.Do("tap OK"));
                Assert.Equal("INV0001001 VISA 40 OE", app.Query("SELECT DocNo || ' ' || PaymCode || ' ' || Amount || ' ' || Source FROM Payments WHERE PaymentNo = 'RCP0001002'"));
            }
        }

        [Fact]
        public void CardVerificationOpensTheReturnPageAndAmexNumbersGetTheirMask()
        {
            using (var app = TrialSession())
            {
                app.Do(OEInvoicePayment);
                app.Do("pick PaymentCodePicker VISA", "tap ChargePayment");
                Assert.Contains("CreditCardNumber: \"3782-822463-10005\"", app.Do("type CreditCardNumber 378282246310005", "type ExpiryDate 1230"));
                // A status of requires_action gives the unsuccessful popup. OK returns to
                // CreditCardPage without adding a receipt.
                app.InApp(() => Stripe.StripeStandIn.NextConfirmStatus = "requires_action");
                var screen = app.Do("tap \"Pay now\"");
                Assert.Contains("Popups: CreditCardPopupPage", screen);
                Assert.Contains(StringResources.lbl_paymentUnsuccessful, screen);
                Assert.Contains("Page: CreditCardPage", app.Do("tap OK"));
                Assert.Equal(1L, app.Query("SELECT COUNT(*) FROM Payments"));
            }
        }

        [Fact]
        public void CardChargeNeedsHttps()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                app.Start();
                app.Do(OEInvoicePayment);
                var screen = app.Do("pick PaymentCodePicker VISA");
                // Without the trial answer saved, the VISA code shows the charge button disabled
                // along with the HTTPS warning.
                Assert.Contains("Button ChargePayment: \"" + StringResources.lbl_chargePayment + "\" [disabled]", screen);
                Assert.Contains(StringResources.lbl_https_warning_payment, screen);
            }
        }

        /// <summary>ADMIN's session after the login page has appeared once: the licence server's trial answer is
        /// saved there, and the app counts a trial as HTTPS for card payments.</summary>
        static AppDriver TrialSession()
        {
            var app = new AppDriver().PointAtService();
            // Starting and stopping once before login lets the login page appear, so the trial
            // answer is saved before ADMIN's session starts.
            app.Start();
            app.Stop();
            app.LoggedIn("ADMIN").Start();
            return app;
        }

        /// <summary>An open order ORD0009001 of Northwind and its shipment SHI0009001, not invoiced (copies of the seeded ones).</summary>
        static void OpenOrderAndShipment(AppDriver app)
        {
            // Makes temporary copies of the seeded order and shipment and renames them with
            // replace. ORD0001001 becomes ORD0009001 and SHI0001001 becomes SHI0009001. COMPLETED
            // is cleared, and the copies are inserted back beside the originals.
            app.Query("CREATE TEMP TABLE d AS SELECT * FROM OEDocs WHERE cmpName = 'SAMINC' AND DocNo IN ('ORD0001001', 'SHI0001001');" +
                "CREATE TEMP TABLE l AS SELECT * FROM OELines WHERE cmpName = 'SAMINC' AND DocNo IN ('ORD0001001', 'SHI0001001');" +
                "UPDATE d SET DocNo = replace(DocNo, '1001', '9001'), ORDNUMBER = 'ORD0009001', COMPLETED = 0; UPDATE l SET DocNo = replace(DocNo, '1001', '9001');" +
                "INSERT INTO OEDocs SELECT * FROM d; INSERT INTO OELines SELECT * FROM l");
        }
    }
}
