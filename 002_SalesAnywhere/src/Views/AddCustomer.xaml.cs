/*
 * Code-behind for a form that creates a receivables customer through the web service.
 * ConfirmButtonClicked checks the required fields in whichever control set is active (tablet or
 * _Phone, chosen by isPhone) and in one of two telephone layouts (three parts when WS.PHONEFMTED,
 * one field otherwise). It then gathers the selected customer groups and salesperson percentages,
 * builds a Customer, asks the service about matches, adds the customer and moves on according to
 * toGo. The other handlers keep the two control sets in step: group defaults, telephone text and
 * sales people are written to both. CheckMatchCurrency warns when the chosen account set and tax
 * group differ in currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using System.Timers;
using static SalesAnywhere.Model.Functional.Utility;
using Rg.Plugins.Popup.Pages;

namespace SalesAnywhere.Views
{
    public partial class AddCustomer : ContentPage
    {
        /// <summary>
        /// Runs validation, the pre-add check, the add call and the navigation in that order; each
        /// failed step shows an alert and returns, leaving the form open with its input.
        /// </summary>
        async void ConfirmButtonClicked(object sender, EventArgs ev)
        {
            // Each early return before the try turns the indicator off itself; returns inside the
            // try rely on the finally block further down.
            progress.On();
            bool notAllEntryInputted = true;
            // With formatted phones the number is split over Telephone1..3, and one non-empty part
            // is enough; otherwise the single Telephone entry is required.
            if (WS.PHONEFMTED)
            {
                if (!isPhone)
                {
                    // Seven pickers are required here; customer type and price list are not
                    // checked and may stay unselected.
                    notAllEntryInputted = string.IsNullOrEmpty(Customer_No.Text) || string.IsNullOrEmpty(Name.Text) || (string.IsNullOrEmpty(Telephone1.Text) && string.IsNullOrEmpty(Telephone2.Text) && string.IsNullOrEmpty(Telephone3.Text)) || string.IsNullOrEmpty(Address1.Text) || string.IsNullOrEmpty(Contact.Text) || string.IsNullOrEmpty(Email.Text) || GroupCodePicker.SelectedIndex == -1 || AcctTypePicker.SelectedIndex == -1 || AcctSetCodePicker.SelectedIndex == -1 || TermsCodePicker.SelectedIndex == -1 || BillCyclePicker.SelectedIndex == -1 || IntProfilePicker.SelectedIndex == -1 || TaxGroupCodePicker.SelectedIndex == -1;
                }
                else
                {
                    notAllEntryInputted = string.IsNullOrEmpty(Customer_No_Phone.Text) || string.IsNullOrEmpty(Name_Phone.Text) || (string.IsNullOrEmpty(Telephone1_Phone.Text) && string.IsNullOrEmpty(Telephone2_Phone.Text) && string.IsNullOrEmpty(Telephone3_Phone.Text)) || string.IsNullOrEmpty(Address1_Phone.Text) || string.IsNullOrEmpty(Contact_Phone.Text) || string.IsNullOrEmpty(Email_Phone.Text) || GroupCodePicker_Phone.SelectedIndex == -1 || AcctTypePicker_Phone.SelectedIndex == -1 || AcctSetCodePicker_Phone.SelectedIndex == -1 || TermsCodePicker_Phone.SelectedIndex == -1 || BillCyclePicker_Phone.SelectedIndex == -1 || IntProfilePicker_Phone.SelectedIndex == -1 || TaxGroupCodePicker_Phone.SelectedIndex == -1;
                }
            }
            else
            {
                if (!isPhone)
                {
                    notAllEntryInputted = string.IsNullOrEmpty(Customer_No.Text) || string.IsNullOrEmpty(Name.Text) || string.IsNullOrEmpty(Telephone.Text) || string.IsNullOrEmpty(Address1.Text) || string.IsNullOrEmpty(Contact.Text) || string.IsNullOrEmpty(Email.Text) || GroupCodePicker.SelectedIndex == -1 || AcctTypePicker.SelectedIndex == -1 || AcctSetCodePicker.SelectedIndex == -1 || TermsCodePicker.SelectedIndex == -1 || BillCyclePicker.SelectedIndex == -1 || IntProfilePicker.SelectedIndex == -1 || TaxGroupCodePicker.SelectedIndex == -1;
                }
                else
                {
                    notAllEntryInputted = string.IsNullOrEmpty(Customer_No_Phone.Text) || string.IsNullOrEmpty(Name_Phone.Text) || string.IsNullOrEmpty(Telephone_Phone.Text) || string.IsNullOrEmpty(Address1_Phone.Text) || string.IsNullOrEmpty(Contact_Phone.Text) || string.IsNullOrEmpty(Email_Phone.Text) || GroupCodePicker_Phone.SelectedIndex == -1 || AcctTypePicker_Phone.SelectedIndex == -1 || AcctSetCodePicker_Phone.SelectedIndex == -1 || TermsCodePicker_Phone.SelectedIndex == -1 || BillCyclePicker_Phone.SelectedIndex == -1 || IntProfilePicker_Phone.SelectedIndex == -1 || TaxGroupCodePicker_Phone.SelectedIndex == -1;
                }
            }

            // One alert covers every missing field; it does not name which one is empty.
            if (notAllEntryInputted)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_allTextRedisRequired, StringResources.prompt_confirm);
                progress.Off();
                return;

            }

            // Only items of type SalesAnywhereCustomerGroup with Selected set contribute their
            // groupID; other items in ItemsSource are skipped.
            var AddToSalesAnywhereCustGroup = new List<string>();
            if (!isPhone)
            {
                foreach (var m in SalesAnywhere_CustomerGroup.ItemsSource)
                    if (m is SalesAnywhereCustomerGroup)
                    {
                        SalesAnywhereCustomerGroup sageGroup = (SalesAnywhereCustomerGroup)m;
                        if (sageGroup.Selected)
                            AddToSalesAnywhereCustGroup.Add(sageGroup.groupID);
                    }
            }
            else
            {
                foreach (var m in SalesAnywhere_CustomerGroup_Phone.ItemsSource)
                    if (m is SalesAnywhereCustomerGroup)
                    {
                        SalesAnywhereCustomerGroup sageGroup = (SalesAnywhereCustomerGroup)m;
                        if (sageGroup.Selected)
                            AddToSalesAnywhereCustGroup.Add(sageGroup.groupID);
                    }
            }
            // A user not flagged UserForAllGroup must put the customer in at least one group; a
            // user with the flag may select none.
            if (!UserForAllGroup && AddToSalesAnywhereCustGroup.Count == 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_atLeastSelectOneSageCustGroup, StringResources.prompt_confirm);
                progress.Off();
                return;
            }

            var SalesPercentage = new Dictionary<string, double>();
            // SalesPersonList holds the people picked in the popup (see AfterModifySalesPerson).
            // Dictionary.Add throws if two entries share a SalesPersonID.
            foreach (SalesPerson sales in SalesPersonList)
            {
                SalesPercentage.Add(sales.SalesPersonID, sales.Percentage);
            }

            // A salesperson becomes mandatory when the customizations include CREATIVE or when the
            // current service version compares at or above WS.Ver6900; otherwise an empty map is
            // sent.
            if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                if (SalesPercentage.Count == 0)
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_SalesPersonNeedToAdd, StringResources.prompt_confirm);
                    progress.Off();
                    return;
                }
            }

            // Fields are copied from the control set matching isPhone; optional entries such as
            // Address2..4 or City may be null or empty.
            var newCust = new Customer();
            if (!isPhone)
            {
                newCust.customerId = Customer_No.Text;
                newCust.customerName = Name.Text;
                newCust.address1 = Address1.Text;
                newCust.address2 = Address2.Text;
                newCust.address3 = Address3.Text;
                newCust.address4 = Address4.Text;
                newCust.cityName = City.Text;
                newCust.country = Country.Text;
                newCust.state = State.Text;
                newCust.postal = Postal.Text;
                newCust.contactName = Contact.Text;
                newCust.companyEmail = Email.Text;
                // These steps write back into the Entry controls, so the form shows the padded
                // parts after Confirm.
                if (WS.PHONEFMTED)
                {
                    // The first two parts are trimmed and right-padded to three characters, so the
                    // later parts keep fixed offsets in the joined string.
                    if (!string.IsNullOrEmpty(Telephone1.Text))
                        Telephone1.Text = Telephone1.Text.Trim().PadRight(3);
                    // A later part forces each earlier empty part to three spaces; trailing empty
                    // parts add nothing.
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
                    // Example: "12", empty, "4567" gives "12 " + "   " + "4567" = "12    4567",
                    // with the third part at offset 6; "123" alone gives "123".
                    newCust.telephone = Telephone1.Text + Telephone2.Text + Telephone3.Text;
                }
                else
                {
                    // In the single-field layout the number is only trimmed; no padding is added.
                    if (!string.IsNullOrEmpty(Telephone.Text))
                        Telephone.Text = Telephone.Text.Trim();
                    newCust.telephone = Telephone.Text;
                }
                // Each code list is indexed by the picker position, so the lists must hold their
                // codes in the same order as the picker items.
                newCust.Group = CustomerGroupCodeList[GroupCodePicker.SelectedIndex];
                // Account type is stored as the picker index itself, e.g. the third item becomes
                // "2"; GroupCodeChanged sets this picker from a group's numeric accountType the
                // same way.
                newCust.acctType = AcctTypePicker.SelectedIndex.ToString();
                newCust.acctSet = AccountSetCodeList[AcctSetCodePicker.SelectedIndex];
                newCust.termsCode = TermsCodeList[TermsCodePicker.SelectedIndex];
                newCust.billCycle = BillCycleList[BillCyclePicker.SelectedIndex];
                newCust.intProfile = IntProfileList[IntProfilePicker.SelectedIndex];
                if (TaxGroupCodePicker.SelectedIndex != -1)
                {
                    newCust.taxGroup = TaxGroupCodeList[TaxGroupCodePicker.SelectedIndex];
                }
                else
                {

                    newCust.taxGroup = string.Empty;
                }
                // Customer type is also the picker index as text, or an empty string when nothing
                // is chosen.
                if (CustTypePicker.SelectedIndex != -1)
                {
                    newCust.custType = CustTypePicker.SelectedIndex.ToString();
                }
                else
                {
                    newCust.custType = string.Empty;
                }

                // No price list selected sends an empty string rather than null.
                if (PriceListPicker.SelectedIndex != -1)
                {
                    newCust.priceList = PricelistList[PriceListPicker.SelectedIndex];
                }
                else
                {
                    newCust.priceList = string.Empty;
                }
            }
            else
            {
                newCust.customerId = Customer_No_Phone.Text;
                newCust.customerName = Name_Phone.Text;
                newCust.address1 = Address1_Phone.Text;
                newCust.address2 = Address2_Phone.Text;
                newCust.address3 = Address3_Phone.Text;
                newCust.address4 = Address4_Phone.Text;
                newCust.cityName = City_Phone.Text;
                newCust.country = Country_Phone.Text;
                newCust.state = State_Phone.Text;
                newCust.postal = Postal_Phone.Text;
                newCust.contactName = Contact_Phone.Text;
                newCust.companyEmail = Email_Phone.Text;
                // The phone layout also reads the tablet telephone entries; the Unfocused handlers
                // below copy each trimmed part into both the tablet and the _Phone entry, so both
                // hold the same text.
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
                    newCust.telephone = Telephone1.Text + Telephone2.Text + Telephone3.Text;
                }
                else
                {
                    if (!string.IsNullOrEmpty(Telephone.Text))
                        Telephone.Text = Telephone.Text.Trim();
                    newCust.telephone = Telephone.Text;
                }
                // Same index-to-code mapping as the tablet branch, using the _Phone pickers.
                newCust.Group = CustomerGroupCodeList[GroupCodePicker_Phone.SelectedIndex];
                newCust.acctType = AcctTypePicker_Phone.SelectedIndex.ToString();
                newCust.acctSet = AccountSetCodeList[AcctSetCodePicker_Phone.SelectedIndex];
                newCust.termsCode = TermsCodeList[TermsCodePicker_Phone.SelectedIndex];
                newCust.billCycle = BillCycleList[BillCyclePicker_Phone.SelectedIndex];
                newCust.intProfile = IntProfileList[IntProfilePicker_Phone.SelectedIndex];
                // Validation above requires a tax group here, so the index is not -1 at this
                // point.
                newCust.taxGroup = TaxGroupCodeList[TaxGroupCodePicker_Phone.SelectedIndex];
                if (CustTypePicker_Phone.SelectedIndex != -1)
                {
                    newCust.custType = CustTypePicker_Phone.SelectedIndex.ToString();
                }
                else
                {
                    newCust.custType = string.Empty;
                }

                if (PriceListPicker_Phone.SelectedIndex != -1)
                {
                    newCust.priceList = PricelistList[PriceListPicker_Phone.SelectedIndex];
                }
                else
                {
                    newCust.priceList = string.Empty;
                }
            }

            try
            {
                var user = WS.currentUser;
                // The check is sent the ID, name and joined telephone with the current company and
                // database; user is not used afterwards.
                var checkStatus = await WS.CheckARCustomerExist(newCust.customerId, newCust.customerName, newCust.telephone, WS.currentCompanyName, WS.currentDBID);
                // An empty result means nothing was reported and the add goes ahead without
                // asking.
                if (!string.IsNullOrEmpty(checkStatus))
                {
                    // A result starting with "Error:" stops the add; the finally block still turns
                    // the progress indicator off.
                    if (checkStatus.StartsWith("Error:"))
                    {
                        await DisplayAlert(StringResources.prompt_error, checkStatus, StringResources.prompt_confirm);
                        return;
                    }
                    else
                    {
                        // Any other text is shown as a warning with confirm and cancel; cancel
                        // returns without adding.
                        if (!await DisplayAlert(StringResources.prompt_warn, checkStatus + Environment.NewLine + StringResources.msg_ContinuetoAddCustomer, StringResources.prompt_confirm, StringResources.prompt_cancel))
                            return;
                    }
                }
                
                // The selected group IDs and the salesperson-to-percentage map are sent with the
                // customer in one call.
                if (await WS.AddCustomer(newCust, AddToSalesAnywhereCustGroup, SalesPercentage, WS.currentCompanyName))
                {
                    await DisplayAlert(StringResources.prompt_message, StringResources.msg_addCust_succ, StringResources.prompt_ok);
                    // For toGo 9 the form just closes. For other values the new customer is loaded
                    // into Utility.selectedCustomer, and the shared sale items and Sale.invoice
                    // are reset, so the next sales page starts empty for this customer.
                    if (toGo != 9)
                    {
                        Utility.selectedCustomer = await WS.GetCustomerInfoWithPXList(newCust.customerId, WS.currentCompanyName);

                        Utility.saleItemCollection = new ObservableCollection<SaleItem>();
                        Sale.invoice = null;
                    }

                    // Values 4, 8 and 3 set Utility.currentType and push the order, receivables or
                    // quote page; a value not listed here opens nothing.
                    switch (toGo)
                    {
                        case 4:
                            Utility.currentType = Utility.SALE_TYPE_OE;
                            await Navigation.PushAsync(new OE.CustomerItem(false, false, false, false));
                            break;
                        case 8:
                            Utility.currentType = Utility.SALE_TYPE_AR;
                            await Navigation.PushAsync(new AR.SalesPage_AR());
                            break;
                        case 3:
                            Utility.currentType = Utility.SALE_TYPE_QUOTE;
                            await Navigation.PushAsync(new OE.SearchItem(false));
                            break;
                        // Pops this form and returns to the page beneath it.
                        case 9:
                            await Navigation.PopAsync();
                            break;
                    }
                }
                else
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_addCust_failed, StringResources.prompt_ok);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors from the check, the add or the customer lookup are shown through
                // Utility.ParseError; the page stays open.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                return;
            }
            finally
            {
                progress.Off();
            }

            // Reached only after a successful add. It removes this form from beneath the newly
            // pushed page, so going back skips it; with toGo 9 the page was already popped.
            if (toGo != 9)
                Navigation.RemovePage(this);
        }

        /// <summary>
        /// Fills the dependent pickers with the chosen group's defaults, setting the tablet and
        /// phone pickers alike so either layout shows the same values.
        /// </summary>
        void GroupCodeChanged(object sender, EventArgs e)
        {
            var groupID = ((Picker)sender).SelectedItem.ToString();
            // First throws if no group in CustomerGroupList has the selected ID.
            var selectedGroup = CustomerGroupList.Where(x => x.groupID == groupID).First();

            // An accountType of -1 means the group has no default and the current selection is
            // kept; any other value is used directly as the picker index.
            if (selectedGroup.accountType != -1)
            {
                AcctTypePicker.SelectedIndex = selectedGroup.accountType;
                AcctTypePicker_Phone.SelectedIndex = selectedGroup.accountType;
            }
            if (!string.IsNullOrEmpty(selectedGroup.accountSetID))
            {
                // If the group's code is not in the list, IndexOf gives -1, which clears the
                // picker selection; an empty code on the group leaves the selection unchanged.
                var idx = AccountSetCodeList.IndexOf(selectedGroup.accountSetID);
                AcctSetCodePicker.SelectedIndex = idx;
                AcctSetCodePicker_Phone.SelectedIndex = idx;
            }
            if (!string.IsNullOrEmpty(selectedGroup.termsCode))
            {
                var idx = TermsCodeList.IndexOf(selectedGroup.termsCode);
                TermsCodePicker.SelectedIndex = idx;
                TermsCodePicker_Phone.SelectedIndex = idx;
            }
            if (!string.IsNullOrEmpty(selectedGroup.billCycle))
            {
                var idx = BillCycleList.IndexOf(selectedGroup.billCycle);
                BillCyclePicker.SelectedIndex = idx;
                BillCyclePicker_Phone.SelectedIndex = idx;
            }
            if (!string.IsNullOrEmpty(selectedGroup.intProfile))
            {
                var idx = IntProfileList.IndexOf(selectedGroup.intProfile);
                IntProfilePicker.SelectedIndex = idx;
                IntProfilePicker_Phone.SelectedIndex = idx;
            }
            if (!string.IsNullOrEmpty(selectedGroup.taxGroupCode))
            {
                var idx = TaxGroupCodeList.IndexOf(selectedGroup.taxGroupCode);
                TaxGroupCodePicker.SelectedIndex = idx;
                TaxGroupCodePicker_Phone.SelectedIndex = idx;
            }
        }

        /// <summary>
        /// Trims the first telephone part when its entry loses focus and writes it into both the
        /// tablet and phone entries; null or empty text becomes "" in both.
        /// </summary>
        void Tel1Unfocused(object sender, FocusEventArgs e)
        {
            // The handler is detached while the two entries are rewritten and attached again at
            // the end, so its subscription count stays unchanged.
            var text = (sender as Entry);
            text.Unfocused -= Tel1Unfocused;
            // e.VisualElement is the entry that lost focus, whichever layout it belongs to.
            if (!string.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Telephone1.Text = ((Entry)e.VisualElement).Text.Trim();
                Telephone1_Phone.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Telephone1.Text = "";
                Telephone1_Phone.Text = "";
            }
            text.Unfocused += Tel1Unfocused;
        }
        /// <summary>
        /// Same mirroring as Tel1Unfocused, for the second telephone part.
        /// </summary>
        void Tel2Unfocused(object sender, FocusEventArgs e)
        {
            var text = (sender as Entry);
            text.Unfocused -= Tel2Unfocused;
            if (!string.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Telephone2.Text = ((Entry)e.VisualElement).Text.Trim();
                Telephone2_Phone.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Telephone2.Text = "";
                Telephone2_Phone.Text = "";
            }
            text.Unfocused += Tel2Unfocused;
        }
        /// <summary>
        /// Same mirroring as Tel1Unfocused, for the third telephone part.
        /// </summary>
        void Tel3Unfocused(object sender, FocusEventArgs e)
        {
            var text = (sender as Entry);
            text.Unfocused -= Tel3Unfocused;
            if (!string.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Telephone3.Text = ((Entry)e.VisualElement).Text.Trim();
                Telephone3_Phone.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Telephone3.Text = "";
                Telephone3_Phone.Text = "";
            }
            text.Unfocused += Tel3Unfocused;
        }

        /// <summary>
        /// Single-field variant used when phones are not formatted; keeps Telephone and
        /// Telephone_Phone equal.
        /// </summary>
        void TelFullUnfocused(object sender, FocusEventArgs e)
        {
            var text = (sender as Entry);
            text.Unfocused -= TelFullUnfocused;
            if (!string.IsNullOrEmpty(((Entry)e.VisualElement).Text))
            {
                Telephone.Text = ((Entry)e.VisualElement).Text.Trim();
                Telephone_Phone.Text = ((Entry)e.VisualElement).Text.Trim();
            }
            else
            {
                Telephone.Text = "";
                Telephone_Phone.Text = "";
            }
            text.Unfocused += TelFullUnfocused;
        }

        /// <summary>
        /// Warns when the selected account set and tax group have different currencies; the warning
        /// does not block saving.
        /// </summary>
        async void CheckMatchCurrency(object sender, EventArgs e)
        {
            bool passChecking = false;
            // While the check runs and its alert is open, index changes on either account-set
            // picker do not start a second check; the handler is attached again at the end.
            AcctSetCodePicker.SelectedIndexChanged -= CheckMatchCurrency;
            AcctSetCodePicker_Phone.SelectedIndexChanged -= CheckMatchCurrency;
            if (!isPhone)
            {
                // The check needs both an account set and a tax group in the active layout; if
                // either is unselected it does nothing.
                passChecking = AcctSetCodePicker.SelectedIndex != -1 && TaxGroupCodePicker.SelectedIndex != -1;
            }
            else
            {
                passChecking = AcctSetCodePicker_Phone.SelectedIndex != -1 && TaxGroupCodePicker_Phone.SelectedIndex != -1;
            }
            if (passChecking)
            {
                string AcctSetID = string.Empty;
                string AcctSetCcy = string.Empty;
                string TaxGroupID = string.Empty;
                string TaxGroupCcy = string.Empty;
                if (!isPhone)
                {
                    // AccountSetList and TaxGroupList are read at the picker's index, so they must
                    // list their entries in picker order.
                    AcctSetID = AccountSetList[AcctSetCodePicker.SelectedIndex].AcctSetID;
                    AcctSetCcy = AccountSetList[AcctSetCodePicker.SelectedIndex].AcctSetCcy;
                    TaxGroupID = TaxGroupList[TaxGroupCodePicker.SelectedIndex].TaxGroupID;
                    TaxGroupCcy = TaxGroupList[TaxGroupCodePicker.SelectedIndex].TaxGroupCcy;
                }
                else
                {
                    AcctSetID = AccountSetList[AcctSetCodePicker_Phone.SelectedIndex].AcctSetID;
                    AcctSetCcy = AccountSetList[AcctSetCodePicker_Phone.SelectedIndex].AcctSetCcy;
                    TaxGroupID = TaxGroupList[TaxGroupCodePicker_Phone.SelectedIndex].TaxGroupID;
                    TaxGroupCcy = TaxGroupList[TaxGroupCodePicker_Phone.SelectedIndex].TaxGroupCcy;
                }
                // Equals is case-sensitive, so codes differing only in letter case also trigger
                // the warning.
                if (!AcctSetCcy.Equals(TaxGroupCcy))
                {
                    await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_CurrencyNotMatch, AcctSetID, AcctSetCcy, TaxGroupID, TaxGroupCcy) , StringResources.prompt_ok);
                }
            }
            // These lines attach the handler even if it was not attached to one of the pickers
            // before.
            AcctSetCodePicker.SelectedIndexChanged += CheckMatchCurrency;
            AcctSetCodePicker_Phone.SelectedIndexChanged += CheckMatchCurrency;
        }

        /// <summary>
        /// Prepares the shared Utility.SalesPeople entries for editing and opens the salesperson
        /// popup.
        /// </summary>
        async void AddModifySalesPerson(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            //prevent double click
            ((Button)sender).Clicked -= AddModifySalesPerson;
            // The preparation and popup run on the main thread; the button is detached and
            // disabled until the push completes, so a second tap cannot open another popup.
            Device.BeginInvokeOnMainThread(async () => {
                foreach (var p in Utility.SalesPeople)
                {
                    // A non-zero share is copied into PercentageInputed and shown as text
                    // formatted by Utility.GetFormattedNumber; a zero share leaves the input box
                    // blank.
                    if (p.Percentage != 0)
                    {
                        p.PercentageInputed = p.Percentage;
                        p.InputPercentage = Utility.GetFormattedNumber(p.Percentage, 5);
                    }
                    else
                    {
                        p.PercentageInputed = 0;
                        p.InputPercentage = string.Empty;
                    }
                }
                
                // Button state is restored once PushAsync completes.
                await PopupNavigation.Instance.PushAsync(new OE.ModifySalesPerson(), true);
                
                ((Button)sender).Clicked += AddModifySalesPerson;
                ((Button)sender).IsEnabled = true;
            });
        }

        /// <summary>
        /// Rebuilds the salesperson list from Utility.SalesPeople after editing and shows it in
        /// both layouts.
        /// </summary>
        public void AfterModifySalesPerson()
        {
            // Both list views are cleared before the new list is assigned.
            SalesPersonListView.ItemsSource = null;
            SalesPersonListView_Phone.ItemsSource = null;
            // Only people marked Selected are kept; ConfirmButtonClicked builds its percentage map
            // from this list.
            SalesPersonList = Utility.SalesPeople.Where(f => f.Selected).ToList();
            SalesPersonListView.ItemsSource = SalesPersonList;
            SalesPersonListView_Phone.ItemsSource = SalesPersonList;
            // Runs the page's OnAppearing logic again after the list changes.
            OnAppearing();

        }

        /// <summary>
        /// Opens the customer search popup.
        /// </summary>
        async void Search_Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new OE.SearchAllCustomerPopup(), true);
        }
    }
}
