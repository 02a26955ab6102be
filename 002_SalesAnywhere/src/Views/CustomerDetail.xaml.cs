/*
 * Fills a customer detail page from the shared selectedCustomer record and the current Sale state,
 * then decides which fields the user may edit or see. The constructor does all the work in one
 * pass while a progress indicator is shown. It copies the billing and ship-to addresses, and each
 * phone or fax number is either split into three parts or put in one field, depending on
 * PHONEFMTED. It then locks fields by document stage or the AllDisable flag, and hides the ship-to
 * block for the AR sale type. Last, it shows up to five salesperson rows taken from the customer,
 * which Sale.invInfo overrides when it names a first salesperson.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Plugin.DeviceSensors;
using static SalesAnywhere.Model.Functional.Utility;
using static SalesAnywhere.Model.Functional.WS;

namespace SalesAnywhere.Views
{
	public partial class CustomerDetail : ContentPage
	{
        /// <summary>
        /// Progress indicator tied to this page; the constructor switches it on before filling any
        /// control and off as its last step.
        /// </summary>
        ProgressHelper progress;
        /// <summary>
        /// Holds the constructor argument; when true, every ship-to and contact field is disabled
        /// and okButton is hidden, whatever the document stage.
        /// </summary>
        bool AllDisable;

        /// <summary>
        /// Reads selectedCustomer and the Sale fields at construction time, so they must be set
        /// before the page is created. The default false leaves locking to the document-stage
        /// checks below.
        /// </summary>
        public CustomerDetail (bool AllDisable = false)
		{
			// Must run first: it creates the named controls that every later assignment uses.
			InitializeComponent ();
            progress = new ProgressHelper(this);
            progress.On();
            // Inside the constructor the name AllDisable refers to the parameter, which shadows
            // this field; both hold the same value.
            this.AllDisable = AllDisable;
            Title = selectedCustomer.customerId;
            Cust_Name.Text = selectedCustomer.customerName;
            // The ?? "" turns a null field into an empty entry. The three billing address lines
            // are always disabled here, so they are display only.
            Cust_Address1.Text = selectedCustomer.address1 ?? "";
            Cust_Address1.IsEnabled = false;
            Cust_Address2.Text = selectedCustomer.address2 ?? "";
            Cust_Address2.IsEnabled = false;
            Cust_Address3.Text = selectedCustomer.address3 ?? "";
            Cust_Address3.IsEnabled = false;
            Cust_STName.Text = selectedCustomer.shipmentName ?? "";
            // With a null shipLocation the picker stays empty. Codes are added in list order, so a
            // picker index matches the position in shipLocation.
            if (selectedCustomer.shipLocation != null)
            {
                foreach (LocationDetail location in selectedCustomer.shipLocation)
                {
                    Cust_STLoc.Items.Add(location.locCode);
                }
            }
            // Subscribed after the loop, so filling the items runs without the handler attached;
            // the SelectedIndex assignment further down runs with it attached.
            Cust_STLoc.SelectedIndexChanged += STLocChanged;
            // Ship-to address, city, state, country and postal code are copied as they are, with
            // null shown as empty.
            Cust_STAddress1.Text = selectedCustomer.shipmentAddress1 ?? "";
            Cust_STAddress2.Text = selectedCustomer.shipmentAddress2 ?? "";
            Cust_STAddress3.Text = selectedCustomer.shipmentAddress3 ?? "";
            Cust_STAddress4.Text = selectedCustomer.shipmentAddress4 ?? "";
            Cust_STCity.Text = selectedCustomer.shipmentCity ?? "";
            Cust_STState.Text = selectedCustomer.shipmentState ?? "";
            Cust_STCountry.Text = selectedCustomer.shipmentCountry ?? "";
            Cust_STZip.Text = selectedCustomer.shipmentPostal ?? "";
            // In formatted mode the number is cut 3-3-rest. For example, "5551234567" gives "555",
            // "123", "4567". A 5-character "55512" gives "555" and "12" and leaves Telephone3
            // untouched. A 2-character value goes only to Telephone1. The inner Length > 0 test
            // always holds, because the outer check has already ruled out empty strings.
            if (!string.IsNullOrEmpty(selectedCustomer.shipmentPhone))
            {
                if (PHONEFMTED)
                {
                    if (selectedCustomer.shipmentPhone.Length > 6)
                    {
                        Telephone1.Text = selectedCustomer.shipmentPhone.Substring(0, 3).Trim();
                        Telephone2.Text = selectedCustomer.shipmentPhone.Substring(3, 3).Trim();
                        Telephone3.Text = selectedCustomer.shipmentPhone.Substring(6).Trim();
                    }
                    else if (selectedCustomer.shipmentPhone.Length > 3)
                    {
                        Telephone1.Text = selectedCustomer.shipmentPhone.Substring(0, 3).Trim();
                        Telephone2.Text = selectedCustomer.shipmentPhone.Substring(3).Trim();
                    }
                    else if (selectedCustomer.shipmentPhone.Length > 0) Telephone1.Text = selectedCustomer.shipmentPhone.Substring(0).Trim();
                }
                else
                {
                    // Unformatted mode puts the whole string, untrimmed, in the single field; the
                    // split fields are not touched.
                    Cust_Telephone.Text = selectedCustomer.shipmentPhone;
                }
            }
            else
            {
                // An empty or null phone clears both the split and the single fields, so neither
                // layout shows stale text.
                Telephone1.Text = "";
                Telephone2.Text = "";
                Telephone3.Text = "";
                Cust_Telephone.Text = "";
            }
            // Same 3-3-rest split as the telephone. For example, the 7-character "1234567" gives
            // "123", "456", "7".
            if (!string.IsNullOrEmpty(selectedCustomer.shipmentFax))
            {
                if (PHONEFMTED)
                {
                    if (selectedCustomer.shipmentFax.Length > 6)
                    {
                        Fax1.Text = selectedCustomer.shipmentFax.Substring(0, 3).Trim();
                        Fax2.Text = selectedCustomer.shipmentFax.Substring(3, 3).Trim();
                        Fax3.Text = selectedCustomer.shipmentFax.Substring(6).Trim();
                    }
                    else if (selectedCustomer.shipmentFax.Length > 3)
                    {
                        Fax1.Text = selectedCustomer.shipmentFax.Substring(0, 3).Trim();
                        Fax2.Text = selectedCustomer.shipmentFax.Substring(3).Trim();
                    }
                    else if (selectedCustomer.shipmentFax.Length > 0) Fax1.Text = selectedCustomer.shipmentFax.Substring(0).Trim();
                }
                else
                {
                    Cust_Fax.Text = selectedCustomer.shipmentFax;
                }
            }
            else
            {
                Fax1.Text = "";
                Fax2.Text = "";
                Fax3.Text = "";
                Cust_Fax.Text = "";
            }
            Cust_Email.Text = selectedCustomer.shipmentEmail ?? "";

            Cust_Contact.Text = selectedCustomer.shipmentContact ?? "";
            // The contact name is editable only when CompareWebServiceVer returns 0 or more for
            // currentVersion against VerForCreativeUAT. The locking block further down can still
            // disable it afterwards.
            if(CompareWebServiceVer(currentVersion, VerForCreativeUAT) >= 0)
            {
                Cust_Contact.IsEnabled = true;
            }
            else
            {
                Cust_Contact.IsEnabled = false;
            }
            // The contact phone follows the same split-or-single rule as the main telephone, with
            // the same length cut points of 3 and 6.
            if (!string.IsNullOrEmpty(selectedCustomer.shipmentContactPhone))
            {
                if (PHONEFMTED)
                {
                    if (selectedCustomer.shipmentContactPhone.Length > 6)
                    {
                        ContactPhone1.Text = selectedCustomer.shipmentContactPhone.Substring(0, 3).Trim();
                        ContactPhone2.Text = selectedCustomer.shipmentContactPhone.Substring(3, 3).Trim();
                        ContactPhone3.Text = selectedCustomer.shipmentContactPhone.Substring(6).Trim();
                    }
                    else if (selectedCustomer.shipmentContactPhone.Length > 3)
                    {
                        ContactPhone1.Text = selectedCustomer.shipmentContactPhone.Substring(0, 3).Trim();
                        ContactPhone2.Text = selectedCustomer.shipmentContactPhone.Substring(3).Trim();
                    }
                    else if (selectedCustomer.shipmentContactPhone.Length > 0) ContactPhone1.Text = selectedCustomer.shipmentContactPhone.Substring(0).Trim();
                }
                else
                {
                    Cust_ContactPhone.Text = selectedCustomer.shipmentContactPhone;
                }
            }
            else
            {
                ContactPhone1.Text = "";
                ContactPhone2.Text = "";
                ContactPhone3.Text = "";
                Cust_ContactPhone.Text = "";
            }
            // The contact fax also uses the 3-3-rest split. A 4-character value gives "123" and
            // "4" and leaves ContactFax3 as it was.
            if (!string.IsNullOrEmpty(selectedCustomer.shipmentContactFax))
            {
                if (PHONEFMTED)
                {
                    if (selectedCustomer.shipmentContactFax.Length > 6)
                    {
                        ContactFax1.Text = selectedCustomer.shipmentContactFax.Substring(0, 3).Trim();
                        ContactFax2.Text = selectedCustomer.shipmentContactFax.Substring(3, 3).Trim();
                        ContactFax3.Text = selectedCustomer.shipmentContactFax.Substring(6).Trim();
                    }
                    else if (selectedCustomer.shipmentContactFax.Length > 3)
                    {
                        ContactFax1.Text = selectedCustomer.shipmentContactFax.Substring(0, 3).Trim();
                        ContactFax2.Text = selectedCustomer.shipmentContactFax.Substring(3).Trim();
                    }
                    else if (selectedCustomer.shipmentContactFax.Length > 0) ContactFax1.Text = selectedCustomer.shipmentContactFax.Substring(0).Trim();
                }
                else
                {
                    Cust_ContactFax.Text = selectedCustomer.shipmentContactFax;
                }
            }
            else
            {
                ContactFax1.Text = "";
                ContactFax2.Text = "";
                ContactFax3.Text = "";
                Cust_ContactFax.Text = "";
            }
            // The contact email and comment use the same null-to-empty rule as the address fields.
            Cust_ContactEmail.Text = selectedCustomer.shipmentContactEmail ?? "";
            Cust_Comment.Text = selectedCustomer.comment ?? "";

            // This is the same flag as the unqualified PHONEFMTED above, brought in through the
            // static import of WS. It shows the three-part containers or the single entries,
            // matching the way the text was filled.
            if (WS.PHONEFMTED)
            {
                Cust_Telephone_Fmt.IsVisible = true;
                Cust_Telephone.IsVisible = false;
                Cust_Fax_Fmt.IsVisible = true;
                Cust_Fax.IsVisible = false;
                Cust_ContactPhone_Fmt.IsVisible = true;
                Cust_ContactPhone.IsVisible = false;
                Cust_ContactFax_Fmt.IsVisible = true;
                Cust_ContactFax.IsVisible = false;
            }
            else
            {
                Cust_Telephone_Fmt.IsVisible = false;
                Cust_Telephone.IsVisible = true;
                Cust_Fax_Fmt.IsVisible = false;
                Cust_Fax.IsVisible = true;
                Cust_ContactPhone_Fmt.IsVisible = false;
                Cust_ContactPhone.IsVisible = true;
                Cust_ContactFax_Fmt.IsVisible = false;
                Cust_ContactFax.IsVisible = true;
            }
            // When a document type is set (not -1) and the ship location has not been edited, the
            // picker selection is cleared, so no location code appears chosen. With -1 the
            // selection is left as it is.
            if(Sale.currentDocType != -1 && !selectedCustomer.ShipLocEdited)
            {
                Cust_STLoc.SelectedIndex = -1;
            }
			// Locks the page for invoice or shipment stages, for no document type while
			// Sale.invoice exists, or when AllDisable is set. Because this runs after the version
			// check, it overrides the enabling of Cust_Contact. Hiding okButton means no changes
			// can be confirmed from here.
			if (Sale.currentDocType == SALE_STAGE_INVOICE ||
			    Sale.currentDocType == SALE_STAGE_SHIPMENT ||
			    ( Sale.currentDocType == -1 && Sale.invoice != null ) || AllDisable )
			{
				Cust_STLoc.IsEnabled = false;
				Cust_STAddress1.IsEnabled = false;
				Cust_STAddress2.IsEnabled = false;
				Cust_STAddress3.IsEnabled = false;
				Cust_STAddress4.IsEnabled = false;
				Cust_STCity.IsEnabled = false;
				Cust_STState.IsEnabled = false;
				Cust_STCountry.IsEnabled = false;
				Cust_STZip.IsEnabled = false;
				Cust_STName.IsEnabled = false;

                // Both the split and single variants of each number are disabled, so the rule
                // holds whichever layout PHONEFMTED made visible.
                Cust_Comment.IsEnabled = false;
                Cust_Contact.IsEnabled = false;
                Telephone1.IsEnabled = false;
                Telephone2.IsEnabled = false;
                Telephone3.IsEnabled = false;
                Cust_Telephone.IsEnabled = false;
                Fax1.IsEnabled = false;
                Fax2.IsEnabled = false;
                Fax3.IsEnabled = false;
                Cust_Fax.IsEnabled = false;
                Cust_Email.IsEnabled = false;
                ContactPhone1.IsEnabled = false;
                ContactPhone2.IsEnabled = false;
                ContactPhone3.IsEnabled = false;
                Cust_ContactPhone.IsEnabled = false;
                ContactFax1.IsEnabled = false;
                ContactFax2.IsEnabled = false;
                ContactFax3.IsEnabled = false;
                Cust_ContactFax.IsEnabled = false;
                Cust_ContactEmail.IsEnabled = false;
                okButton.IsVisible = false;
			}
			// For the AR sale type the ship-to labels and fields, the comment and okButton are
			// hidden, independent of the locking above. The controls keep the values filled
			// earlier; they are only made invisible.
			if (Utility.currentType == SALE_TYPE_AR)
			{

				lbl_STName.IsVisible = false;
				Cust_STName.IsVisible = false;
				lbl_STLOC.IsVisible = false;
				Cust_STLoc.IsVisible = false;
				lbl_STAddress.IsVisible = false;
				Cust_STAddress1.IsVisible = false;
				Cust_STAddress2.IsVisible = false;
				Cust_STAddress3.IsVisible = false;
				Cust_STAddress4.IsVisible = false;
				lbl_STCity.IsVisible = false;
				Cust_STCity.IsVisible = false;
				lbl_STState.IsVisible = false;
				Cust_STState.IsVisible = false;
				lbl_STCountry.IsVisible = false;
				Cust_STCountry.IsVisible = false;
				lbl_STZip.IsVisible = false;
				Cust_STZip.IsVisible = false;

				lbl_comment.IsVisible = false;
				Cust_Comment.IsVisible = false;

				okButton.IsVisible = false;
			}
            // The salesperson section is processed only for a "CREATIVE" customization or a web
            // service version at or past Ver6900. Otherwise the salesperson controls keep the
            // visibility they have at creation.
            if(customizations.Contains("CREATIVE") || CompareWebServiceVer(currentVersion, Ver6900) >= 0)
            {
                // Rows are only shown here, never hidden. Row 1 needs salesPersonCode1. Rows 2 to
                // 5 are each checked on their own code, so row 3 can appear while row 2 stays in
                // its initial state if code 2 is empty.
                if(!string.IsNullOrEmpty(selectedCustomer.salesPersonCode1))
                {
                    lbl_SalesPerson.IsVisible = true;
                    Cust_SalesPersonCode1.Text = selectedCustomer.salesPersonCode1;
                    Cust_SalesPersonName1.Text = selectedCustomer.salesPersonName1;
                    // The percentage is shown through ToString, so its text form is that type's
                    // default formatting.
                    Cust_SalesPersonPCT1.Text = selectedCustomer.salesPersonPCT1.ToString();

                    lbl_SalesPersonCode1.IsVisible = true;
                    Cust_SalesPersonCode1.IsVisible = true;

                    lbl_SalesPersonName1.IsVisible = true;
                    Cust_SalesPersonName1.IsVisible = true;

                    lbl_SalesPersonPCT1.IsVisible = true;
                    Cust_SalesPersonPCT1.IsVisible = true;

                    if (!string.IsNullOrEmpty(selectedCustomer.salesPersonCode2))
                    {
                        Cust_SalesPersonCode2.Text = selectedCustomer.salesPersonCode2;
                        Cust_SalesPersonName2.Text = selectedCustomer.salesPersonName2;
                        Cust_SalesPersonPCT2.Text = selectedCustomer.salesPersonPCT2.ToString();

                        lbl_SalesPersonCode2.IsVisible = true;
                        Cust_SalesPersonCode2.IsVisible = true;

                        lbl_SalesPersonName2.IsVisible = true;
                        Cust_SalesPersonName2.IsVisible = true;

                        lbl_SalesPersonPCT2.IsVisible = true;
                        Cust_SalesPersonPCT2.IsVisible = true;
                    }
                    if (!string.IsNullOrEmpty(selectedCustomer.salesPersonCode3))
                    {
                        Cust_SalesPersonCode3.Text = selectedCustomer.salesPersonCode3;
                        Cust_SalesPersonName3.Text = selectedCustomer.salesPersonName3;
                        Cust_SalesPersonPCT3.Text = selectedCustomer.salesPersonPCT3.ToString();

                        lbl_SalesPersonCode3.IsVisible = true;
                        Cust_SalesPersonCode3.IsVisible = true;

                        lbl_SalesPersonName3.IsVisible = true;
                        Cust_SalesPersonName3.IsVisible = true;

                        lbl_SalesPersonPCT3.IsVisible = true;
                        Cust_SalesPersonPCT3.IsVisible = true;
                    }
                    if (!string.IsNullOrEmpty(selectedCustomer.salesPersonCode4))
                    {
                        Cust_SalesPersonCode4.Text = selectedCustomer.salesPersonCode4;
                        Cust_SalesPersonName4.Text = selectedCustomer.salesPersonName4;
                        Cust_SalesPersonPCT4.Text = selectedCustomer.salesPersonPCT4.ToString();

                        lbl_SalesPersonCode4.IsVisible = true;
                        Cust_SalesPersonCode4.IsVisible = true;

                        lbl_SalesPersonName4.IsVisible = true;
                        Cust_SalesPersonName4.IsVisible = true;

                        lbl_SalesPersonPCT4.IsVisible = true;
                        Cust_SalesPersonPCT4.IsVisible = true;
                    }
                    if (!string.IsNullOrEmpty(selectedCustomer.salesPersonCode5))
                    {
                        Cust_SalesPersonCode5.Text = selectedCustomer.salesPersonCode5;
                        Cust_SalesPersonName5.Text = selectedCustomer.salesPersonName5;
                        Cust_SalesPersonPCT5.Text = selectedCustomer.salesPersonPCT5.ToString();

                        lbl_SalesPersonCode5.IsVisible = true;
                        Cust_SalesPersonCode5.IsVisible = true;

                        lbl_SalesPersonName5.IsVisible = true;
                        Cust_SalesPersonName5.IsVisible = true;

                        lbl_SalesPersonPCT5.IsVisible = true;
                        Cust_SalesPersonPCT5.IsVisible = true;
                    }
                }
                // Runs after the customer rows, so invoice salespeople replace the customer's
                // whenever invInfo has a first code. Unlike the branch above, rows 2 to 5 are
                // hidden when their code is empty, so customer rows cannot linger. For example, a
                // customer with three salespeople and an invoice with one shows only the invoice's
                // row 1. A null invInfo, or an empty first code, leaves the customer values in
                // place.
                if((Sale.invInfo != null) && (!string.IsNullOrEmpty(Sale.invInfo.salesPersonCode1)))
                {
                    lbl_SalesPerson.IsVisible = true;
                    Cust_SalesPersonCode1.Text = Sale.invInfo.salesPersonCode1;
                    Cust_SalesPersonName1.Text = Sale.invInfo.salesPersonName1;
                    Cust_SalesPersonPCT1.Text = Sale.invInfo.salesPersonPCT1.ToString();

                    lbl_SalesPersonCode1.IsVisible = true;
                    Cust_SalesPersonCode1.IsVisible = true;

                    lbl_SalesPersonName1.IsVisible = true;
                    Cust_SalesPersonName1.IsVisible = true;

                    lbl_SalesPersonPCT1.IsVisible = true;
                    Cust_SalesPersonPCT1.IsVisible = true;

                    if (!string.IsNullOrEmpty(Sale.invInfo.salesPersonCode2))
                    {
                        Cust_SalesPersonCode2.Text = Sale.invInfo.salesPersonCode2;
                        Cust_SalesPersonName2.Text = Sale.invInfo.salesPersonName2;
                        Cust_SalesPersonPCT2.Text = Sale.invInfo.salesPersonPCT2.ToString();

                        lbl_SalesPersonCode2.IsVisible = true;
                        Cust_SalesPersonCode2.IsVisible = true;

                        lbl_SalesPersonName2.IsVisible = true;
                        Cust_SalesPersonName2.IsVisible = true;

                        lbl_SalesPersonPCT2.IsVisible = true;
                        Cust_SalesPersonPCT2.IsVisible = true;
                    }
                    else
                    {
                        // Hiding here matters because the customer branch may already have made
                        // row 2 visible with the customer's data.
                        lbl_SalesPersonCode2.IsVisible = false;
                        Cust_SalesPersonCode2.IsVisible = false;

                        lbl_SalesPersonName2.IsVisible = false;
                        Cust_SalesPersonName2.IsVisible = false;

                        lbl_SalesPersonPCT2.IsVisible = false;
                        Cust_SalesPersonPCT2.IsVisible = false;
                    }
                    if (!string.IsNullOrEmpty(Sale.invInfo.salesPersonCode3))
                    {
                        Cust_SalesPersonCode3.Text = Sale.invInfo.salesPersonCode3;
                        Cust_SalesPersonName3.Text = Sale.invInfo.salesPersonName3;
                        Cust_SalesPersonPCT3.Text = Sale.invInfo.salesPersonPCT3.ToString();

                        lbl_SalesPersonCode3.IsVisible = true;
                        Cust_SalesPersonCode3.IsVisible = true;

                        lbl_SalesPersonName3.IsVisible = true;
                        Cust_SalesPersonName3.IsVisible = true;

                        lbl_SalesPersonPCT3.IsVisible = true;
                        Cust_SalesPersonPCT3.IsVisible = true;
                    }
                    else
                    {
                        lbl_SalesPersonCode3.IsVisible = false;
                        Cust_SalesPersonCode3.IsVisible = false;

                        lbl_SalesPersonName3.IsVisible = false;
                        Cust_SalesPersonName3.IsVisible = false;

                        lbl_SalesPersonPCT3.IsVisible = false;
                        Cust_SalesPersonPCT3.IsVisible = false;
                    }
                    if (!string.IsNullOrEmpty(Sale.invInfo.salesPersonCode4))
                    {
                        Cust_SalesPersonCode4.Text = Sale.invInfo.salesPersonCode4;
                        Cust_SalesPersonName4.Text = Sale.invInfo.salesPersonName4;
                        Cust_SalesPersonPCT4.Text = Sale.invInfo.salesPersonPCT4.ToString();

                        lbl_SalesPersonCode4.IsVisible = true;
                        Cust_SalesPersonCode4.IsVisible = true;

                        lbl_SalesPersonName4.IsVisible = true;
                        Cust_SalesPersonName4.IsVisible = true;

                        lbl_SalesPersonPCT4.IsVisible = true;
                        Cust_SalesPersonPCT4.IsVisible = true;
                    }
                    else
                    {
                        lbl_SalesPersonCode4.IsVisible = false;
                        Cust_SalesPersonCode4.IsVisible = false;

                        lbl_SalesPersonName4.IsVisible = false;
                        Cust_SalesPersonName4.IsVisible = false;

                        lbl_SalesPersonPCT4.IsVisible = false;
                        Cust_SalesPersonPCT4.IsVisible = false;
                    }
                    if (!string.IsNullOrEmpty(Sale.invInfo.salesPersonCode5))
                    {
                        Cust_SalesPersonCode5.Text = Sale.invInfo.salesPersonCode5;
                        Cust_SalesPersonName5.Text = Sale.invInfo.salesPersonName5;
                        Cust_SalesPersonPCT5.Text = Sale.invInfo.salesPersonPCT5.ToString();

                        lbl_SalesPersonCode5.IsVisible = true;
                        Cust_SalesPersonCode5.IsVisible = true;

                        lbl_SalesPersonName5.IsVisible = true;
                        Cust_SalesPersonName5.IsVisible = true;

                        lbl_SalesPersonPCT5.IsVisible = true;
                        Cust_SalesPersonPCT5.IsVisible = true;
                    }
                    else
                    {
                        lbl_SalesPersonCode5.IsVisible = false;
                        Cust_SalesPersonCode5.IsVisible = false;

                        lbl_SalesPersonName5.IsVisible = false;
                        Cust_SalesPersonName5.IsVisible = false;

                        lbl_SalesPersonPCT5.IsVisible = false;
                        Cust_SalesPersonPCT5.IsVisible = false;
                    }
                }
            }
            // Turned off only after every control is filled and every visibility rule is applied,
            // so the indicator covers the whole setup.
            progress.Off();
        }
    }
}
