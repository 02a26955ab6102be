/*
 * Shows a popup with one customer's contact details, credit status and accounts-receivable
 * documents, each in its own tab. The constructor picks the visible tabs and phone layout from WS
 * flags, keeps the customer and document table in fields, and lists every document. Reload_Clicked
 * filters the held documentTable by the checked transaction types and the paid flag; the first
 * time fully paid documents are requested, it replaces the table with a web-service fetch. Edit
 * and Save unlock the entries, copy them back into the customer, send it through
 * WS.UpdateCustomer, and redraw through RefreshCustInfoAndCreditStatusScreen, which
 * RefreshButtonClicked also calls after reloading the customer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;

using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosCustDtlPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Shared by the refresh, edit and save handlers; it is replaced by a fresh search result
        /// on refresh and mutated in place on save.
        /// </summary>
        private Customer customer;
        /// <summary>
        /// Source for every document filter. It starts as the table passed in and is replaced once
        /// when fully paid documents are first fetched.
        /// </summary>
        private DataTable documentTable;
        /// <summary>
        /// Set only after a successful fetch that includes fully paid documents, so later reloads
        /// filter locally instead of calling the web service again.
        /// </summary>
        private bool isIncludedFullyPaid;

        public PosCustDtlPage(Customer selectedCust, DataTable documentTable)
        {
            InitializeComponent();
            // Each list row is built from the row template's data template, bound to a
            // CustomerARDocment.
            DocumentList.ItemTemplate = new DataTemplate(new DocumentRowTemplate().LoadDataTemplate);

            // Credit status and documents tabs can appear only for the CREATIVE customization or
            // when the web-service version comparison against Ver6900 is not negative; each then
            // also needs its own flag.
            if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                if (WS.VCREDSTAT)
                {
                    CreditStatusTab.IsVisible = true;
                }

                // Documents are not offered when working offline.
                if (WS.VCUSTDOC && !GetofflineOrOnlineData.getoffline())
                {
                    DocumentsTab.IsVisible = true;
                }
            }

            // Exactly one phone layout is visible: three split entries when phone formatting is
            // on, otherwise a single entry.
            if (WS.PHONEFMTED)
            {
                Telephone_Fmt.IsVisible = true;
                TelephoneTxt.IsVisible = false;
            }
            else
            {
                Telephone_Fmt.IsVisible = false;
                TelephoneTxt.IsVisible = true;
            }

            this.customer = selectedCust;
            this.documentTable = documentTable;

            // The always-true filter returns every row, so the list first shows all documents
            // regardless of the filter check boxes.
            DataRow[] documentRows = this.documentTable.Select("1=1");

            DocumentList.ItemsSource = ConvertTableToList(documentRows);

            RefreshCustInfoAndCreditStatusScreen();
        }

        /// <summary>
        /// Closes this popup by popping it off the popup navigation stack.
        /// </summary>
        async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// The three tab handlers all follow one pattern: show the chosen panel and its underline,
        /// hide the other two, and shade the chosen tab FCFCFC and the others E0E0E0.
        /// </summary>
        void CustomerInfoTabClicked(object sender, EventArgs e)
        {
            CustomerInfo.IsVisible = true;
            CustomerInfoTabLine.IsVisible = true;

            CreditStatus.IsVisible = false;
            CreditStatusTabLine.IsVisible = false;

            Documents.IsVisible = false;
            DocumentsTabLine.IsVisible = false;

            CustomerInfoTab.BackgroundColor = Color.FromHex("FCFCFC");
            CreditStatusTab.BackgroundColor = Color.FromHex("E0E0E0");
            DocumentsTab.BackgroundColor = Color.FromHex("E0E0E0");
        }

        void CreditStatusTabClicked(object sender, EventArgs e)
        {
            CustomerInfo.IsVisible = false;
            CustomerInfoTabLine.IsVisible = false;

            CreditStatus.IsVisible = true;
            CreditStatusTabLine.IsVisible = true;

            Documents.IsVisible = false;
            DocumentsTabLine.IsVisible = false;

            CustomerInfoTab.BackgroundColor = Color.FromHex("E0E0E0");
            CreditStatusTab.BackgroundColor = Color.FromHex("FCFCFC");
            DocumentsTab.BackgroundColor = Color.FromHex("E0E0E0");
        }

        void DocumentsTabClicked(object sender, EventArgs e)
        {
            CustomerInfo.IsVisible = false;
            CustomerInfoTabLine.IsVisible = false;

            CreditStatus.IsVisible = false;
            CreditStatusTabLine.IsVisible = false;

            Documents.IsVisible = true;
            DocumentsTabLine.IsVisible = true;

            CustomerInfoTab.BackgroundColor = Color.FromHex("E0E0E0");
            CreditStatusTab.BackgroundColor = Color.FromHex("E0E0E0");
            DocumentsTab.BackgroundColor = Color.FromHex("FCFCFC");
        }

        /// <summary>
        /// Rebuilds the document list from documentTable using the check boxes. If fully paid
        /// documents are wanted and not yet loaded, it first fetches them; a failed fetch shows the
        /// error and leaves the list as it was.
        /// </summary>
        async void Reload_Clicked(object sender, System.EventArgs e)
        {
            if (fullPaidCheckBox.IsChecked && !isIncludedFullyPaid)
            {
                try
                {
                    // The web call takes its arguments as a one-row table with the customer ID and
                    // the include-fully-paid flag as strings.
                    DataTable parameters = new DataTable("parameters")
                    {
                        Columns =
                            {
                                { "custID", typeof(string) },
                                { "includedFullyPaid", typeof(string) }
                            }
                    };

                    DataRow newRow = parameters.NewRow();

                    newRow["custID"] = customer.customerId;
                    newRow["includedFullyPaid"] = "1";

                    parameters.Rows.Add(newRow);

                    DataTable docTable = await WS.GetCustARDocs(parameters, WS.currentDBID, WS.currentCompanyName);

                    documentTable = docTable;

                    isIncludedFullyPaid = true;
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, ex.Message, StringResources.prompt_ok);
                    return;
                }
            }

            // Each checked type box appends an equality test on TRXTYPETXT followed by " OR ".
            string filterText = string.Empty;

            if (inCheckBox.IsChecked)
            {
                filterText += "TRXTYPETXT = 1 OR ";
            }

            if (dbCheckBox.IsChecked)
            {
                filterText += "TRXTYPETXT = 2 OR ";
            }

            if (crCheckBox.IsChecked)
            {
                filterText += "TRXTYPETXT = 3 OR ";
            }

            if (itCheckBox.IsChecked)
            {
                filterText += "TRXTYPETXT = 4 OR ";
            }

            if (pyCheckBox.IsChecked)
            {
                filterText += "TRXTYPETXT = 11 OR ";
            }

            if (ppCheckBox.IsChecked)
            {
                filterText += "TRXTYPETXT = 10 OR ";
            }

            if (ucCheckBox.IsChecked)
            {
                filterText += "TRXTYPETXT = 5 OR ";
            }

            if (mcCheckBox.IsChecked)
            {
                filterText += "TRXTYPETXT = 20 OR ";
            }

            if (rfCheckBox.IsChecked)
            {
                filterText += "TRXTYPETXT = 29 OR ";
            }

            // The trailing " OR " is four characters long. With the first and third boxes checked,
            // "TRXTYPETXT = 1 OR TRXTYPETXT = 3 OR " becomes "TRXTYPETXT = 1 OR TRXTYPETXT = 3".
            // With no box checked, "1=0" matches no row.
            if (!string.IsNullOrEmpty(filterText))
            {
                filterText = filterText.Substring(0, (filterText.Length) - 4);
            }
            else
            {
                filterText = "1=0";
            }

            // The parentheses keep the OR chain grouped, so the SWPAID test applies to every type.
            // When the box is checked, paid and unpaid rows both pass.
            if (!fullPaidCheckBox.IsChecked)
            {
                filterText = "(" + filterText + ") AND SWPAID = 0";
            }

            DataRow[] documentRows = documentTable.Select(filterText);

            DocumentList.ItemsSource = ConvertTableToList(documentRows);
        }

        /// <summary>
        /// Empties the shown list; documents return only when Reload_Clicked filters documentTable
        /// again.
        /// </summary>
        void SelectedCheckBoxChanged(object sender, CheckedChangedEventArgs e)
        {
            DocumentList.ItemsSource = new List<CustomerARDocment>();
        }

        /// <summary>
        /// Maps each row into a CustomerARDocment. Every named column must exist, and numeric and
        /// boolean columns must hold convertible values, or the Convert calls throw.
        /// </summary>
        List<CustomerARDocment> ConvertTableToList(DataRow[] TableToBeConverted)
        {
            List<CustomerARDocment> customerDocList = new List<CustomerARDocment>();

            foreach (DataRow row in TableToBeConverted)
            {
                CustomerARDocment customerDoc = new CustomerARDocment();

                customerDoc.DocType = Convert.ToInt32(row["TRXTYPETXT"]);
                customerDoc.DocNo = row["IDINVC"].ToString();
                customerDoc.NoOfPayment = Convert.ToInt32(row["CNTTOTPAYM"]);

                // Dates arrive as eight-digit year-month-day strings, and "0" means no date and
                // becomes DateTime.MinValue. Any other value that is not in that exact format
                // throws a FormatException.
                customerDoc.DocDate = row["DATEINVC"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(row["DATEINVC"].ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                customerDoc.DueDate = row["DATEDUE"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(row["DATEDUE"].ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);

                customerDoc.FullyPaid = Convert.ToBoolean(row["SWPAID"]);
                customerDoc.Desc = row["DESCINVC"].ToString();
                customerDoc.DocTotal = Convert.ToDouble(row["AMTINVCTC"]);
                // The applied amount is stored with the opposite sign, so a stored -150 shows as
                // 150.
                customerDoc.AppliedAmt = -Convert.ToDouble(row["APPLIEDAMT"]);
                customerDoc.CurrentBalance = Convert.ToDouble(row["AMTDUETC"]);
                customerDoc.DiscountAvail = Convert.ToDouble(row["AMTDISCTC"]);
                customerDoc.TaxAmount = Convert.ToDouble(row["AMTTAXTC"]);
                customerDoc.Retainage = Convert.ToBoolean(row["SWRTG"]);
                customerDoc.OrigRtg = Convert.ToDouble(row["RTGOAMTTC"]);
                customerDoc.OutstandRtg = Convert.ToDouble(row["RTGAMTTC"]);
                customerDoc.JobRelated = Convert.ToBoolean(row["SWJOB"]);
                customerDoc.PostDate = row["DATEASOF"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(row["DATEASOF"].ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                customerDoc.FiscYear = row["FISCYR"].ToString();
                customerDoc.FiscPeriod = row["FISCPER"].ToString();
                customerDoc.Terms = row["CODETERM"].ToString();
                customerDoc.DiscountDate = row["DATEDISC"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(row["DATEDISC"].ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                customerDoc.RtgTerms = row["RTGTERMS"].ToString();
                customerDoc.RtgDueDate = row["RTGDATEDUE"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(row["RTGDATEDUE"].ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                customerDoc.OrigDocument = row["RTGAPPLYTO"].ToString();
                customerDoc.PONumber = row["IDCUSTPO"].ToString();
                customerDoc.OrdNumber = row["IDORDERNBR"].ToString();
                customerDoc.ShipNumber = row["IDSHIPNBR"].ToString();
                customerDoc.CheckReceiptNo = row["IDRMIT"].ToString();
                customerDoc.CNTBTCH = row["CNTBTCH"].ToString();
                customerDoc.CNTITEM = row["CNTITEM"].ToString();
                customerDoc.Decimals = Convert.ToInt32(row["DECIMALS"]);

                customerDocList.Add(customerDoc);
            }

            return customerDocList;
        }

        /// <summary>
        /// Reloads the customer by ID from the search, takes the first match, and redraws the info
        /// and credit status from it.
        /// </summary>
        async void RefreshButtonClicked(object sender, EventArgs e)
        {
            // The array holds the customer ID followed by fixed search arguments for the remaining
            // positions.
            customer = (await SearchActivity.SearchCustomer(new[] { customer.customerId, "", "0", "0", "", "" }))[0];
            RefreshCustInfoAndCreditStatusScreen();
        }

        /// <summary>
        /// Shows the customer's address, phone and e-mails in the entries; the header and the
        /// credit status bind to the customer itself.
        /// </summary>
        void RefreshCustInfoAndCreditStatusScreen()
        {
            Address1Txt.Text = customer.address1;
            Address2Txt.Text = customer.address2;
            Address3Txt.Text = customer.address3;
            Address4Txt.Text = customer.address4;
            TelephoneTxt.Text = customer.telephone;
            // The formatted phone is stored as 3 + 3 + rest characters, as SaveButtonClicked writes it.
            string phone = (customer.telephone ?? "").PadRight(6);
            // With a stored phone of "12    4567", the three parts are "12", "" and "4567".
            // PadRight(6) makes the first two substrings valid even when the phone is shorter than
            // six characters or null.
            Telephone1.Text = phone.Substring(0, 3).Trim();
            Telephone2.Text = phone.Substring(3, 3).Trim();
            Telephone3.Text = phone.Substring(6).Trim();
            CompanyEmailTxt.Text = customer.companyEmail;
            ContactTxt.Text = customer.contactPerson;
            ContactEmailTxt.Text = customer.contactEmail;
            // Resetting the binding context makes the bound header and credit status fields pick
            // up a replaced customer object.
            BindingContext = customer;
        }

        /// <summary>
        /// Unlocks the address, phone and e-mail entries and swaps which of Edit and Save is
        /// enabled. Only the phone entries of the active layout are unlocked.
        /// </summary>
        async void EditButtonClicked(object sender, EventArgs e)
        {
            EditButton.IsEnabled = false;
            SaveButton.IsEnabled = true;

            Address1Txt.IsEnabled = true;
            Address2Txt.IsEnabled = true;
            Address3Txt.IsEnabled = true;
            Address4Txt.IsEnabled = true;
            if (WS.PHONEFMTED)
            {
                Telephone1.IsEnabled = true;
                Telephone2.IsEnabled = true;
                Telephone3.IsEnabled = true;
            }
            else
            {
                TelephoneTxt.IsEnabled = true;
            }

            CompanyEmailTxt.IsEnabled = true;
            ContactTxt.IsEnabled = true;
            ContactEmailTxt.IsEnabled = true;
        }

        /// <summary>
        /// Copies the entries into the held customer before the web call. If the call fails, the
        /// in-memory customer already holds the edits and the entries stay enabled for another try.
        /// </summary>
        async void SaveButtonClicked(object sender, EventArgs e)
        {
            customer.address1 = Address1Txt.Text;
            customer.address2 = Address2Txt.Text;
            customer.address3 = Address3Txt.Text;
            customer.address4 = Address4Txt.Text;
            // Pads the split phone parts so each of the first two takes exactly three characters;
            // a later part that has text forces blank earlier parts to three spaces. For example,
            // "12", empty and "4567" are stored as "12    4567", which the refresh splits back
            // apart. These writes also change the visible entry text.
            if (WS.PHONEFMTED)
            {
                if (!string.IsNullOrEmpty(Telephone1.Text))
                    Telephone1.Text = Telephone1.Text.Trim().PadRight(3);

                if (!string.IsNullOrEmpty(Telephone2.Text))
                {
                    if (string.IsNullOrEmpty(Telephone1.Text))
                        Telephone1.Text = "   ";

                    Telephone2.Text = Telephone2.Text.Trim().PadRight(3);
                }

                if (!string.IsNullOrEmpty(Telephone3.Text))
                {
                    if (string.IsNullOrEmpty(Telephone1.Text))
                        Telephone1.Text = "   ";
                    if (string.IsNullOrEmpty(Telephone2.Text))
                        Telephone2.Text = "   ";

                    Telephone3.Text = Telephone3.Text.Trim();
                }

                customer.telephone = Telephone1.Text + Telephone2.Text + Telephone3.Text;

            }
            else
            {
                if (!string.IsNullOrEmpty(TelephoneTxt.Text))
                    TelephoneTxt.Text = TelephoneTxt.Text.Trim();

                customer.telephone = TelephoneTxt.Text;
            }

            customer.companyEmail = CompanyEmailTxt.Text;
            // The contact entry feeds both contactName and contactPerson, and the refresh reads
            // contactPerson back.
            customer.contactName = ContactTxt.Text;
            customer.contactPerson = ContactTxt.Text;
            customer.contactEmail = ContactEmailTxt.Text;

            try
            {
                // The entries are relocked and redrawn only after the update call succeeds.
                await WS.UpdateCustomer(customer, WS.currentCompanyName);

                EditButton.IsEnabled = true;
                SaveButton.IsEnabled = false;

                Address1Txt.IsEnabled = false;
                Address2Txt.IsEnabled = false;
                Address3Txt.IsEnabled = false;
                Address4Txt.IsEnabled = false;

                if (WS.PHONEFMTED)
                {
                    Telephone1.IsEnabled = false;
                    Telephone2.IsEnabled = false;
                    Telephone3.IsEnabled = false;
                }
                else
                {
                    TelephoneTxt.IsEnabled = false;
                }

                CompanyEmailTxt.IsEnabled = false;
                ContactTxt.IsEnabled = false;
                ContactEmailTxt.IsEnabled = false;

                RefreshCustInfoAndCreditStatusScreen();
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, ex.Message, StringResources.prompt_ok);
            }
        }
    }
}
