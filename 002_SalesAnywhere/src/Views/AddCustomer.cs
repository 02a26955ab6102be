/*
 * A Xamarin.Forms page for entering a new customer, with a tablet and a phone copy of each
 * control. OnAppearing fills both copies' pickers and lists with lookup data fetched through WS.
 * It fetches each lookup only while its cached list is null or empty, so later calls retry only
 * what failed or came back empty. On non-phone devices, OnSizeAllocated switches layouts by
 * orientation and calls OnAppearing again. The import button reads device contacts through a
 * dependency service and pushes an import page. OnAppearing copies the name of
 * Utility.selectedContact into the Contact fields.
 */
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Extensions;
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    public partial class AddCustomer : ContentPage
    {
       
        /// <summary>
        /// Some lookups are cached twice: as full objects and as a list of code strings projected
        /// from them, and the pickers bind to the code strings.
        /// </summary>
        List<CustomerGroup> CustomerGroupList = null;
        List<string> CustomerGroupCodeList = null;

        List<TaxGroup> TaxGroupList = null;
        List<string> TaxGroupCodeList = null;

        List<AcctSet> AccountSetList = null;
        List<string> AccountSetCodeList = null;

        /// <summary>
        /// These lookups arrive from WS as plain strings and are bound to the pickers unchanged.
        /// </summary>
        List<string> TermsCodeList = null;
        List<string> BillCycleList = null;
        List<string> IntProfileList = null;
        List<string> PricelistList = null;

        List<SalesPerson> SalesPersonList = null;
        /// <summary>
        /// Customer groups the current user may use; after loading, the first entry's Selected flag
        /// is read as the all-groups setting.
        /// </summary>
        List<SalesAnywhereCustomerGroup> UserSalesAnywhereCustGroups = null;

        private ProgressHelper progress;

        /// <summary>
        /// Display strings for the customer type pickers; OnAppearing defaults the tablet picker to
        /// index 0 when nothing is chosen.
        /// </summary>
        List<string> CustTypeList = new List<string>
        {
            StringResources.sage_customerType0, StringResources.sage_customerType1, StringResources.sage_customerType2,
            StringResources.sage_customerType3, StringResources.sage_customerType4, StringResources.sage_customerType5
        };
        List<string> AcctTypeList = new List<string>
        {
            StringResources.sage_customerAcctType0, StringResources.sage_customerAcctType1
        };
        /// <summary>
        /// Public values a caller can pass to the second constructor, which stores the chosen one
        /// in toGo.
        /// </summary>
        public const int toQuotation_OE = 3;
        public const int toSales_OE = 4;
        public const int toSales_AR = 8;
        public const int fromPosPage = 9;
        private int toGo = 0;
        /// <summary>
        /// Taken from the Selected flag of the first fetched group, just before that flag is
        /// cleared.
        /// </summary>
        private bool UserForAllGroup = false;
        /// <summary>
        /// Last size handled by OnSizeAllocated, so the layout switch runs only on a real change;
        /// both start at 0.
        /// </summary>
        double width;
        double height;
        /// <summary>
        /// True on phones, and on larger devices in portrait; OnAppearing uses it to pick which
        /// bottom bar to show.
        /// </summary>
        bool isPhone = false;

        public AddCustomer()
        {
            InitializeComponent();
            // One template object is assigned to both the tablet and phone lists, so both render
            // items the same way.
            SalesPersonListView.ItemTemplate = SalesPersonListView_Phone.ItemTemplate = SalesPersonItemTemplate();
            SalesAnywhere_CustomerGroup.ItemTemplate = SalesAnywhere_CustomerGroup_Phone.ItemTemplate = CreateGroupTemplate();
            progress = new ProgressHelper(this);
            errMsg = "";
            // Clears any contact chosen earlier so OnAppearing does not fill Contact with a stale
            // name.
            Utility.selectedContact = null;
            // Empty collections keep the group lists non-null until OnAppearing binds the fetched
            // groups.
            SalesAnywhere_CustomerGroup.ItemsSource = new ObservableCollection<SalesAnywhereCustomerGroup>();
            SalesAnywhere_CustomerGroup_Phone.ItemsSource = new ObservableCollection<SalesAnywhereCustomerGroup>();
        }
        public AddCustomer(int toGo)
        {
            InitializeComponent();
            SalesPersonListView.ItemTemplate = SalesPersonListView_Phone.ItemTemplate = SalesPersonItemTemplate();
            SalesAnywhere_CustomerGroup.ItemTemplate = SalesAnywhere_CustomerGroup_Phone.ItemTemplate = CreateGroupTemplate();
            progress = new ProgressHelper(this);
            this.toGo = toGo;
            errMsg = "";

            // Exactly one telephone entry per layout stays visible: the formatted one when
            // WS.PHONEFMTED is set, otherwise the plain one. The parameterless constructor leaves
            // these visibilities unchanged.
            if (WS.PHONEFMTED)
            {
                Telephone_Fmt.IsVisible = true;
                Telephone_Phone_Fmt.IsVisible = true;
                Telephone.IsVisible = false;
                Telephone_Phone.IsVisible = false;
            }
            else
            {
                Telephone_Fmt.IsVisible = false;
                Telephone_Phone_Fmt.IsVisible = false;
                Telephone.IsVisible = true;
                Telephone_Phone.IsVisible = true;
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Each fetch below has its own try/catch, so one failure shows an alert and loading
            // continues with the next lookup.
            progress.On();
            //get cust group data
            if(UserSalesAnywhereCustGroups == null || UserSalesAnywhereCustGroups.Count == 0)
            {
                try
                {
                    // If this throws, the list stays null and the whole block runs again on the
                    // next appearance.
                    UserSalesAnywhereCustGroups = await WS.CheckUserCustomerGroup(WS.currentUser, WS.currentCompanyName, WS.currentDBID);
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
                if(UserSalesAnywhereCustGroups != null && UserSalesAnywhereCustGroups.Count > 0)
                {
                    // Example: fetched [{groupID:"", Selected:true}, {groupID:"G1"}] gives
                    // UserForAllGroup = true, and the list becomes [G1] once the empty-ID entry is
                    // removed.
                    UserForAllGroup = UserSalesAnywhereCustGroups[0].Selected;
                    UserSalesAnywhereCustGroups[0].Selected = false;
                    if (String.IsNullOrEmpty(UserSalesAnywhereCustGroups[0].groupID))
                    {
                        UserSalesAnywhereCustGroups.RemoveAt(0);
                    }
                }

                SalesAnywhere_CustomerGroup.ItemsSource = UserSalesAnywhereCustGroups;
                SalesAnywhere_CustomerGroup_Phone.ItemsSource = UserSalesAnywhereCustGroups;

                // Both group sections are hidden only when the list is empty; a null list from a
                // failed fetch leaves them as they are.
                if(UserSalesAnywhereCustGroups != null && UserSalesAnywhereCustGroups.Count == 0)
                {
                    tablet_bottom1.IsVisible = false;
                    phone_bottom1.IsVisible = false;
                }
                    
                // The bottom bar is set here only while groups were still unloaded;
                // OnSizeAllocated also sets it directly on size changes.
                if (!isPhone)
                {
                    tablet_bottom.IsVisible = true;
                    phone_bottom.IsVisible = false;
                }
                else
                {
                    tablet_bottom.IsVisible = false;
                    phone_bottom.IsVisible = true;
                }
            }

            if (CustomerGroupList == null || CustomerGroupList.Count == 0)
            {
                try
                {
                    CustomerGroupList = await WS.GetCustomerGroupList(WS.currentCompanyName);
                    // If the fetch throws, the code list keeps its previous value, which is null
                    // on first load, and the pickers below are bound to it.
                    CustomerGroupCodeList = CustomerGroupList.Select(items => items.groupID).ToList();
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }

                // Binding happens even after a failure, so the pickers show whatever the code list
                // holds.
                GroupCodePicker.ItemsSource = CustomerGroupCodeList;
                GroupCodePicker_Phone.ItemsSource = CustomerGroupCodeList;
            }

            if (TaxGroupList == null || TaxGroupList.Count == 0)
            {
                try
                {
                    TaxGroupList = await WS.GetTaxCodeList(WS.currentCompanyName);
                    TaxGroupCodeList = TaxGroupList.Select(items => items.TaxGroupID).ToList();
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }

                TaxGroupCodePicker.ItemsSource = TaxGroupCodeList;
                TaxGroupCodePicker_Phone.ItemsSource = TaxGroupCodeList;
            }
            
            if (AccountSetList == null || AccountSetList.Count == 0)
            {
                try
                {
                    AccountSetList = await WS.GetAcctSetList(WS.currentCompanyName);
                    AccountSetCodeList = AccountSetList.Select(items => items.AcctSetID).ToList();
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }

                AcctSetCodePicker.ItemsSource = AccountSetCodeList;
                AcctSetCodePicker_Phone.ItemsSource = AccountSetCodeList;
            }
            

            // Same pattern as above: fetch only while the cache is empty, then rebind both
            // pickers.
            if (TermsCodeList == null || TermsCodeList.Count == 0)
            {
                try
                {
                    TermsCodeList = await WS.GetTermsCodeList(WS.currentCompanyName);
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }

                TermsCodePicker.ItemsSource = TermsCodeList;
                TermsCodePicker_Phone.ItemsSource = TermsCodeList;
            }
            if (BillCycleList == null || BillCycleList.Count == 0)
            {
                try
                {
                    BillCycleList = await WS.GetBillCycleList(WS.currentCompanyName);
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }

                BillCyclePicker.ItemsSource = BillCycleList;
                BillCyclePicker_Phone.ItemsSource = BillCycleList;
            }
            if (IntProfileList == null || IntProfileList.Count == 0)
            {
                try
                {
                    IntProfileList = await WS.GetIntProfileList(WS.currentCompanyName);
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }

                IntProfilePicker.ItemsSource = IntProfileList;
                IntProfilePicker_Phone.ItemsSource = IntProfileList;
            }

            if (PricelistList == null || PricelistList.Count == 0)
            {
                try
                {
                    PricelistList = await WS.GetPriceList(WS.currentCompanyName);
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }

                PriceListPicker.ItemsSource = PricelistList;
                PriceListPicker_Phone.ItemsSource = PricelistList;
            }

            if (SalesPersonList == null || SalesPersonList.Count == 0)
            {
                try
                {
                    // Utility.SalesPeople keeps the full fetched list for other code; this page
                    // shows only entries with IsUserOnly set. If none match, the list is empty and
                    // is fetched again on each appearance.
                    Utility.SalesPeople = await WS.GetSalePersonList(WS.currentCompanyName);

                    SalesPersonList = Utility.SalesPeople.Where(p => p.IsUserOnly == true).ToList();
                    (SalesPersonListView).ItemsSource = SalesPersonList;
                    (SalesPersonListView_Phone).ItemsSource = SalesPersonList;
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
            }

            // The fixed lists are bound once; if either copy is null, both are rebound.
            if (AcctTypePicker.ItemsSource == null || AcctTypePicker_Phone.ItemsSource == null)
            {
                AcctTypePicker.ItemsSource = AcctTypeList;
                AcctTypePicker_Phone.ItemsSource = AcctTypeList;
            }
            if (CustTypePicker.ItemsSource == null || CustTypePicker_Phone.ItemsSource == null)
            {
                CustTypePicker.ItemsSource = CustTypeList;
                CustTypePicker_Phone.ItemsSource = CustTypeList;
            }
            if(CustTypePicker.SelectedIndex == -1)
            {
                CustTypePicker.SelectedIndex = 0;
            }

            // The parameterless constructor clears selectedContact, so a name appears only when
            // selectedContact has been set since then.
            if(Utility.selectedContact != null)
            {
                Contact.Text = Utility.selectedContact.Name;
                Contact_Phone.Text = Utility.selectedContact.Name;
            }

            progress.Off();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // On phones the layout never switches; isPhone is simply set to true.
            if (Device.Idiom != TargetIdiom.Phone)
            {
                // Layout fires this repeatedly, and repeats of the same size are ignored.
                if (width != this.width || height != this.height)
                {
                    this.width = width;
                    this.height = height;

                    // Example: 1280x800 is wider than tall, so the tablet layout is shown;
                    // 800x1280 shows the phone layout.
                    if (width > height)
                    {
                        forTablet.IsVisible = true;
                        tablet_bottom.IsVisible = true;
                        forPhone.IsVisible = false;
                        phone_bottom.IsVisible = false;
                        isPhone = false;
                        // OnAppearing is async void and is not awaited here; it refreshes
                        // bottom-bar visibility and retries any lookup still empty, while loaded
                        // lookups are skipped.
                        OnAppearing();
                    }
                    else
                    {
                        forTablet.IsVisible = false;
                        tablet_bottom.IsVisible = false;
                        forPhone.IsVisible = true;
                        phone_bottom.IsVisible = true;
                        isPhone = true;
                        OnAppearing();
                    }
                }
            }
            else
                isPhone = true;
        }

        private async void ImportButtonClicked(object sender, EventArgs ev)
        {
            progress.On();

            try
            {
                // DependencyService resolves the platform implementation of IUserContactsService;
                // the contacts are copied into an ObservableCollection for the import page.
                var contacts = await Xamarin.Forms.DependencyService.Get<IUserContactsService>().GetAllContacts();
                await this.Navigation.PushAsync(new ImportContactsPage(new ObservableCollection<PhoneContact>(contacts.ToList())));
            }
            catch(Exception)
            {
                // Any failure, including a missing service registration that makes Get return
                // null, ends here with the same generic import error.
                await DisplayAlert(StringResources.prompt_error, StringResources.err_importFailed, StringResources.prompt_ok);
            }

			// Runs after the push finishes or after the alert is dismissed, so the progress
			// indicator is cleared on both paths.
			progress.Off();
        }
    }
}
