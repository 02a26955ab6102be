/*
 * Order-entry hub page where the user picks a working location and starts sales, quotation, POS,
 * inquiry, dunning, pending-document and offline-data flows. The constructor and TextChange set
 * which buttons are enabled from the WS permission flags and the current offline state.
 * OnAppearing reloads the location picker, the last download time and the server version, and can
 * jump straight into POS. Each button handler sets the shared static Utility.currentType, and
 * often Sale.currentDocType, before pushing the next page, so those pages start from that state.
 * Tablets and UWP get POS-style pages, while phones get the plain search pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SQLite;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Views;
using SalesAnywhere.Views.OE;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPage_OE : ContentPage
    {
        /// <summary>
        /// Location codes bound to picker_OE; InitPicker replaces the whole collection each time
        /// rather than changing its items.
        /// </summary>
        private ObservableCollection<string> _LocationList = new ObservableCollection<string>();
        public ObservableCollection<string> LocationList
        {
            get => _LocationList;
            set
            {
                // Assigning the same collection again raises no notification.
                if (Equals(LocationList, value))
                {
                    return;
                }
                _LocationList = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<Customer> searchResult;
        /// <summary>
        /// Raises change notification through this page's own PropertyChanged event, as
        /// LocationList does.
        /// </summary>
        private ObservableCollection<Customer> _CustomerList;
        public ObservableCollection<Customer> CustomerList
        {
            get => _CustomerList;
            set
            {
                if (Equals(CustomerList, value))
                {
                    return;
                }

                _CustomerList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shared busy overlay; handlers turn it on before network calls or navigation and off
        /// afterwards.
        /// </summary>
        private ProgressHelper progress;

        /// <summary>
        /// Hides the inherited event, so only subscribers holding a TabbedPage_OE reference receive
        /// the notifications raised below.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, for example "LocationList" when
        /// called from that setter.
        /// </summary>
        private new void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        OfflineData_Page offline = new OfflineData_Page();

        string posModeMinServerVersion = "6.7.1.0";
        /// <summary>
        /// Compared through Utility.CompareWebServiceVer in OnAppearing to decide whether the
        /// offline section stays on the page.
        /// </summary>
        string offlineModeMinServerVersion = "6.7.2.0";

        public TabbedPage_OE()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            progress.On();
            // TextChange runs first and sets the offline-dependent buttons; the permission checks
            // below can then only disable more buttons.
            TextChange();

            // Sales entry needs either of the two order permissions, so it is disabled only when
            // both are false.
            if (!WS.OEORDAL && !WS.OEPOORD)
            {
                salesButton.IsEnabled = false;
            }

            if (!WS.OEQUOT)
            {
                quotationButton.IsEnabled = false;
            }

            if (!WS.OEDUNN)
            {
                dunningButton.IsEnabled = false;
            }

            if (!WS.OETOTINQ)
            {
                salesAndPaymentButton.IsEnabled = false;
            }

            // Document inquiry needs OEORDINQ plus at least one of the eleven document-level
            // permissions listed here.
            if (!WS.OEORDINQ || (!WS.OEQUOT && !WS.OEQUOTV && !WS.OEQUOTD && !WS.OEORDAL && !WS.OEPOORD && !WS.OEORDV && !WS.OESHIPAL && !WS.OESHIPV && !WS.OEINVAL && !WS.OEINVV && !WS.OEPAYMAL))
            {
                documentButton.IsEnabled = false;
            }
            progress.Off();

        }

        async void Sales_Button_Clicked(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is chosen, for example when no locations could be
            // loaded.
            if (picker_OE.SelectedIndex < 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_selectDefaultLocation, StringResources.prompt_ok);
                return;
            }
            // Continues when online, or when offline with a valid local database; offline without
            // a valid database offers a download instead.
            if (GetofflineOrOnlineData.getoffline() == false || (GetofflineOrOnlineData.getoffline() == true && Localfunction.DBVaild()))
            {
                progress.On();
                // The short delay yields to the UI loop so the overlay can draw before the next
                // page is built.
                await Task.Delay(10);
                Sale.currentDocType = -1;
                Utility.currentType = Utility.SALE_TYPE_OE;
                // Tablets and UWP use PosCustPage and phones use SearchCustomer_Page; the argument
                // is 4 for sales, 3 for quotations and 5 for POS without a default customer.
                if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform.Equals("UWP"))
                {
                    await Navigation.PushAsync(new SalesAnywhere.Views.OE.PosCustPage(4));
                }
                else
                {
                    await Navigation.PushAsync(new SearchCustomer_Page(4));
                }
                progress.Off();
            }
            else
            {
                AskAndGoToDownload();
            }

        }

        /// <summary>
        /// Unlike sales and quotations, this flow does not check offline database validity.
        /// </summary>
        async void Document_Inquiry_Button_Clicked(object sender, EventArgs e)
        {
            if (picker_OE.SelectedIndex < 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_selectDefaultLocation, StringResources.prompt_ok);
                return;
            }
            progress.On();
            await Task.Delay(10);
            Utility.currentType = Utility.SALE_TYPE_OE;
            if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform.Equals("UWP"))
            {
                await Navigation.PushAsync(new SalesAnywhere.Views.OE.PosDocumentInquiry_OE(1));
            }
            else
            {
                await Navigation.PushAsync(new DocumentInquiry_OE());
            }
            progress.Off();
        }

        /// <summary>
        /// No location check here; TextChange disables this button while offline.
        /// </summary>
        async void Sales_And_Payment_Inquiry_Button_Clicked(object sender, EventArgs e)
        {
            progress.On();
            await Task.Delay(10);
            Utility.currentType = Utility.SALE_TYPE_OE;

            await Navigation.PushAsync(new SalesAnywhere.Views.OE.SalesAndPaymentInquiry_OE());
            progress.Off();
        }

        async void Dunning_Button_Clicked(object sender, EventArgs e)
        {
            progress.On();
            await Task.Delay(10);
            Utility.currentType = Utility.SALE_TYPE_DUNNING;
            // Aging periods are fetched and stored in Utility before the dunning search page
            // opens.
            Utility.agingPeriod = await WS.GetAgingPeriods(WS.currentCompanyName);
            await Navigation.PushAsync(new SearchCustomer_Dunning());
            progress.Off();
        }

        async void Quotation_Button_Clicked(object sender, EventArgs e)
        {

            if (picker_OE.SelectedIndex < 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_selectDefaultLocation, StringResources.prompt_ok);
                return;
            }

            // Same online/offline gate as sales entry.
            if (GetofflineOrOnlineData.getoffline() == false || (GetofflineOrOnlineData.getoffline() == true && Localfunction.DBVaild()))
            {
                progress.On();
                await Task.Delay(10);
                Sale.currentDocType = -1;
                Utility.currentType = Utility.SALE_TYPE_QUOTE;
                if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform.Equals("UWP"))
                {
                    await Navigation.PushAsync(new SalesAnywhere.Views.OE.PosCustPage(3));
                }
                else
                {
                    await Navigation.PushAsync(new SearchCustomer_Page(3));
                }
                progress.Off();
            }
            else
            {
                AskAndGoToDownload();
            }
        }

        async void Pos_Button_Clicked(object sender, EventArgs e)
        {
            if (picker_OE.SelectedIndex < 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_selectDefaultLocation, StringResources.prompt_ok);
                return;
            }
            // GoToPOS is shared with the DirectToPOS path in OnAppearing; only this button path
            // checks for a selected location.
            await GoToPOS();
        }
        /// <summary>
        /// Without a default customer code, the user picks a customer in PosCustPage(5). Otherwise
        /// the customer and its ship-to locations are loaded and stored as the selected and default
        /// customer, and PosPage opens directly.
        /// </summary>
        private async Task GoToPOS()
        {
            //Handle Customer
            if (string.IsNullOrEmpty(WS.defaultCustomerCode))
            {
                progress.On();
                await Task.Delay(10);
                Sale.currentDocType = -1;

                await Navigation.PushAsync(new SalesAnywhere.Views.OE.PosCustPage(5));
                progress.Off();
            }

            else
            {
                try
                {
                    progress.On();
                    // Both web calls run in sequence; any exception is shown as an alert, and the
                    // finally block turns the overlay off.
                    Customer customerWithInfo = await WS.GetCustomerInfoWithPXList(WS.defaultCustomerCode, WS.currentCompanyName);
                    customerWithInfo.shipLocation = await WS.GetCustomerShipToLocation(WS.defaultCustomerCode, WS.currentCompanyName, WS.currentDBID);
                    // Only the first ship-to location is copied into the shipment fields; with
                    // none, those fields keep what GetCustomerInfoWithPXList returned.
                    if (customerWithInfo.shipLocation.Count >= 1)
                    {
                        customerWithInfo.shipmentAddress1 = customerWithInfo.shipLocation[0].address1;
                        customerWithInfo.shipmentAddress2 = customerWithInfo.shipLocation[0].address2;
                        customerWithInfo.shipmentAddress3 = customerWithInfo.shipLocation[0].address3;
                        customerWithInfo.shipmentAddress4 = customerWithInfo.shipLocation[0].address4;
                        customerWithInfo.shipmentState = customerWithInfo.shipLocation[0].state;
                        customerWithInfo.shipmentCountry = customerWithInfo.shipLocation[0].country;
                        customerWithInfo.shipmentCity = customerWithInfo.shipLocation[0].city;
                        customerWithInfo.shipmentPostal = customerWithInfo.shipLocation[0].postalCode;
                        customerWithInfo.shipmentName = customerWithInfo.shipLocation[0].description;
                        customerWithInfo.shipmentPhone = customerWithInfo.shipLocation[0].telephone;
                        customerWithInfo.shipmentFax = customerWithInfo.shipLocation[0].fax;
                        customerWithInfo.shipmentEmail = customerWithInfo.shipLocation[0].email;
                        customerWithInfo.shipmentContact = customerWithInfo.shipLocation[0].contactName;
                        customerWithInfo.shipmentContactPhone = customerWithInfo.shipLocation[0].contactPhone;
                        customerWithInfo.shipmentContactFax = customerWithInfo.shipLocation[0].contactFax;
                        customerWithInfo.shipmentContactEmail = customerWithInfo.shipLocation[0].contactEmail;
                    }
                    Utility.selectedCustomer = customerWithInfo;
                    // A code made only of spaces passes the outer IsNullOrEmpty check but is not
                    // stored as the default customer here.
                    if (!string.IsNullOrWhiteSpace(WS.defaultCustomerCode))
                    {
                        Utility.defaultCustomer = Utility.selectedCustomer;
                    }

                    // Clears the shared invoice so PosPage is not handed one left over from an
                    // earlier flow.
                    Sale.invoice = null;
                    Sale.currentDocType = -1;
                    Utility.currentType = Utility.SALE_TYPE_OE;
                    await Navigation.PushAsync(new SalesAnywhere.Views.OE.PosPage(false, false, false, false));

                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
                finally { progress.Off(); }
            }
        }

        async void Offline_Data_Button_Clicked(object sender, EventArgs e)
        {
            progress.On();

            // Reads this company and user's past download requests that have a UUID, newest first,
            // then closes the connection before the network call.
            var db = new SQLiteConnection(UserDbInfo.dbpath());
            List<UserDbInfo> userDbInfos = db.Query<UserDbInfo>("select * from UserDbInfo where cmpName = ? and userId = ? and Uuid IS NOT NULL order by RequestTime DESC", WS.currentCompanyName, WS.currentUser);

            db.Close();

            List<string> uuids = new List<string>();
            foreach (var value in userDbInfos)
            {
                uuids.Add(value.Uuid);
            }

            string response = "None";
            response = await WS.CheckDBCanDownload(uuids, WS.currentCompanyName, WS.currentUser);

            await Task.Delay(10);
            Utility.currentType = Utility.SALE_TYPE_OE;

            // "None" or an empty reply means the server reports nothing resumable, so a fresh
            // OfflineData_Page opens.
            if (response == "None" || string.IsNullOrEmpty(response))
            {
                await Navigation.PushAsync(new OfflineData_Page());
            }
            else
            {
                // A reply is split on "|" into UUID, request id and table count; for example
                // "x|42|17" gives Uuid "x", requestid 42 and totaltable 17. Fewer than three
                // parts, or non-numeric ids, make these lines throw.
                string[] resultArray = response.Split(new string[] { "|" }, StringSplitOptions.None);

                string Uuid = resultArray[0];
                long requestid = Convert.ToInt64(resultArray[1]);
                int totaltable = Convert.ToInt32(resultArray[2]);
                await Navigation.PushAsync(new OfflineData_Page(Uuid, requestid, totaltable));
            }
            progress.Off();


        }

        async void Pending_Doc_Button_Clicked(object sender, EventArgs e)
        {            
            progress.On();
            await Task.Delay(10);
            Sale.currentDocType = -1;
            Utility.currentType = Utility.SALE_TYPE_OE;
            await Navigation.PushAsync(new PendingPage());
            progress.Off();
        }

        /// <summary>
        /// Declared async void, so callers continue without waiting for the dialog's answer.
        /// </summary>
        async void AskAndGoToDownload()
        {

            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_DBnotVaildGoToDownload, StringResources.prompt_confirm, StringResources.prompt_cancel))
            {
                progress.On();
                await Task.Delay(10);
                Utility.currentType = SalesAnywhere.Model.Functional.Utility.SALE_TYPE_OE;
                await Navigation.PushAsync(new OfflineData_Page());
                progress.Off();
            }
        }

        async void OnToggled(object sender, ToggledEventArgs e)
        {
            //The event triggers twice
            switch1.Toggled -= OnToggled;
            // Properties key for the per-company, per-user offline flag; company "C1" and user
            // "U1" give "C1-U1online".
            string TextboxName = WS.currentCompanyName + "-" + WS.currentUser + "online";

            // The local database is the file "<company>-<user>.db" in LocalApplicationData. If it
            // is missing, turning the switch on only warns and saves nothing, and TextChange below
            // then resets the switch from the stored state.
            if (!System.IO.File.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), WS.currentCompanyName + "-" + WS.currentUser + ".db")))
            {
                if (e.Value == true)
                {
                    await DisplayAlert(StringResources.prompt_warn, StringResources.NoDatabase_error, StringResources.prompt_ok);
                }
            }
            else if (e.Value == true && !Localfunction.DBVaild())
            {
                // POS stays disabled while the local database is not valid, whichever answer the
                // user gives.
                posButton.IsEnabled = false;

                if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_DBnotVaildGoToDownload, StringResources.prompt_ok, StringResources.prompt_cancel) == true) /// 如果使用者選是
                {
                    progress.On();
                    await Task.Delay(10);
                    Utility.currentType = SalesAnywhere.Model.Functional.Utility.SALE_TYPE_OE;
                    await Navigation.PushAsync(new OfflineData_Page());
                    progress.Off();
                }
                else
                {
                    // The handler is detached at this point, so this reset does not call OnToggled
                    // again.
                    switch1.IsToggled = false;
                    Application.Current.Properties[TextboxName] = false;
                    await Application.Current.SavePropertiesAsync();
                }
            }
            else
            {
                // Stores the new state; TextChange below reads the offline state back through
                // getoffline.
                Application.Current.Properties[TextboxName] = e.Value;
                await Application.Current.SavePropertiesAsync();
            }
            // TextChange also sets switch1.IsToggled, which is why the handler stays detached
            // until the end.
            TextChange();

            // Only a HomePage parent is told to hide its AR tab and change the logout item; any
            // other parent is ignored.
            bool isOffline = GetofflineOrOnlineData.getoffline();
            (Parent as HomePage)?.HiddenARTab(isOffline);
            (Parent as HomePage)?.EnableLogoutItem(isOffline);
            switch1.Toggled += OnToggled;

        }

        /// <summary>
        /// Offline mode disables the online-only buttons. Online mode restores them from the
        /// permission flags, with POS and offline data always enabled, and the switch is then
        /// synced to the offline state.
        /// </summary>
        public void TextChange()
        {
            bool isOffline = GetofflineOrOnlineData.getoffline();
            if (isOffline)
            {
                salesAndPaymentButton.IsEnabled = false;
                dunningButton.IsEnabled = false;
                salesHistoryButton.IsEnabled = false;
                posButton.IsEnabled = false;
                offlineData.IsEnabled = false;
            }
            else
            {

                salesAndPaymentButton.IsEnabled = WS.OETOTINQ;
                dunningButton.IsEnabled = WS.OEDUNN;
                salesHistoryButton.IsEnabled = WS.SALESHIST;
                posButton.IsEnabled = true;
                offlineData.IsEnabled = true;
            }

            switch1.IsToggled = isOffline;
        }

        public void SetDownloadTime()
        {
            UserDbVension version = Localfunction.getDownloadTime();
            if (version != null)
            {
                // A date within one day of DateTime.MinValue, such as an unset default(DateTime),
                // is shown as no offline data.
                if (version.DownloadDate < DateTime.MinValue.AddDays(1))
                {
                    lastDownloadTime.Text = StringResources.lbl_NoOfflineDataFound;
                }
                else
                {
                    // Shows month/day/year and 24-hour time, followed by the period in
                    // parentheses.
                    lastDownloadTime.Text = version.DownloadDate.ToString("MM/dd/yyyy HH:mm") + " (" + version.period.ToString() + ")";
                }

            }
            else
            {
                lastDownloadTime.Text = StringResources.lbl_NoOfflineDataFound;
            }


        }
        // 每次切換Tab時檢查目前的資料庫，以免設定沒刷新
        protected override async void OnAppearing()
        {

            // The picker is loaded first so a location is set before the DirectToPOS navigation
            // below.
            base.OnAppearing();
            Utility.defaultLocation = PropertyHelper.GetDefaultLocationProperties();
            await InitPicker();
            SetDownloadTime();

            Utility.InitGlobalFlagAndObjects();
            // Hidden here and shown again below only on tablets and UWP.
            posButton.IsVisible = false;

            Utility.currentVersion = await WS.GetVersion();
            // The offline UI is removed when the server is below the offline minimum version or
            // the setting is off; a repeat Remove on a later appearance finds nothing and changes
            // nothing.
            if (Utility.CompareWebServiceVer(Utility.currentVersion, offlineModeMinServerVersion) < 0 || !Setting.IsEnableOffline())
            {
                {
                    MainStack.Children.Remove(OfflineStack);
                    MainStack.Children.Remove(OfflineSection);
                }
            }

            //自動轉到POS模式
            if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform.Equals("UWP"))
            {
                posButton.IsVisible = true;
            }

            // The flag is cleared before navigating, so the automatic POS jump happens once per
            // request.
            if (Utility.DirectToPOS)
            {
                Utility.DirectToPOS = false;
                await GoToPOS();
            }

            // Sales history appears on tablets and UWP only, when the customizations include
            // "CREATIVE" or the server is at least WS.Ver6900.
            if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform.Equals("UWP"))
                {
                    salesHistoryButton.IsVisible = true;
                }
            }
        }




        /// <summary>
        /// The handler is detached while ItemsSource and the selection are set in code, so those
        /// changes do not trigger the persisting handler. Locations come from the
        /// WS.CanAccessLocation cache, or are loaded and cached when the cache is empty.
        /// </summary>
        private async Task InitPicker()
        {
            picker_OE.SelectedIndexChanged -= Picker_OE_SelectedIndexChanged;
            if (WS.CanAccessLocation == null || WS.CanAccessLocation.Count == 0) {
                try
                {
                    // On failure an alert is shown and the cache stays empty, so the next
                    // appearance tries the load again.
                    LocationList = await GetofflineOrOnlineData.LoadAllPhyLoc(WS.currentDBID);
                    WS.CanAccessLocation = LocationList.ToList();

                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
            }
            else
            {
                LocationList = new ObservableCollection<string>(WS.CanAccessLocation);

            }

            picker_OE.ItemsSource = LocationList;
            if (picker_OE.Items.Count > 0)
            {
                // The saved default is kept if it is still in the list; otherwise the first entry
                // is selected, trimmed and becomes the default.
                if (!string.IsNullOrEmpty(Utility.defaultLocation) && picker_OE.ItemsSource.Contains(Utility.defaultLocation))
                {
                    picker_OE.SelectedItem = Utility.defaultLocation;
                }
                else
                {
                    picker_OE.SelectedIndex = 0;
                    Utility.defaultLocation = ((string)picker_OE.SelectedItem).Trim();
                }

                // Writes the chosen location back to stored properties so it is restored on the
                // next visit.
                PropertyHelper.UpdateDefaultLocationProperties(Utility.defaultLocation);
            }

            picker_OE.SelectedIndexChanged += Picker_OE_SelectedIndexChanged;
        }
        private void Picker_OE_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each user selection becomes the new trimmed default and is saved at once.
            Utility.defaultLocation = ((string)picker_OE.SelectedItem).Trim();
            PropertyHelper.UpdateDefaultLocationProperties(Utility.defaultLocation);
        }

        /// <summary>
        /// Lets other code read the switch state directly instead of recomputing it through
        /// getoffline.
        /// </summary>
        public bool IsOfflineToggled()
        {
            return switch1.IsToggled;
        }

        /// <summary>
        /// Opens without a location check or the busy overlay.
        /// </summary>
        private async void Sales_History_Inquiry_Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SalesHistoryPage());
        }
    }
}
