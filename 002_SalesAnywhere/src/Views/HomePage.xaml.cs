/*
 * Runs the main tabbed screen after login. On each appearance it does one-time setup, checks that
 * the session user still exists, syncs the token from Login_Page.GenerateToken into a local SQLite
 * table and the server, and opens any pending page. setToolbarItems rebuilds the toolbar, and
 * ScanQRCodeToolbarItemHandle then enables, disables or removes items based on the current tab and
 * on Utility.currentVersion, which CommonInit sets. A scanned code is looked up as a promotion and
 * shown in a popup. Logging out and a lost session both clear PropertyHelper.SessionInfo and
 * replace this page with the login page.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;


namespace SalesAnywhere.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : TabbedPage
    {
        //tab order in Children
        public const int AR = 0;
        public const int OE = 1;

        /// <summary>
        /// Pending navigation that the next OnAppearing carries out once. A null type means there
        /// is nothing to open, and toGo of -1 means the type is created directly instead of opening
        /// SearchCustomer_Page.
        /// </summary>
        Type targetPageType = null;
        int toGo = -1;

        private ProgressHelper _progress;

        public ProgressHelper progress
        {
            get => _progress;
            set
            {
                // Reference equality on the helper, so assigning the same instance raises no
                // change notification.
                if (Equals(_progress, value))
                {
                    return;
                }
                _progress = value;
                OnPropertyChanged("progress");
            }
        }

        public ObservableCollection<Customer> CustomerList
        {
            get => customerList;
            set
            {
                if (Equals(CustomerList, value))
                {
                    return;
                }
                customerList = value;
                OnPropertyChanged("CustomerList");
            }
        }

        private ObservableCollection<Customer> searchResult;

        private ObservableCollection<Customer> customerList;
        private Scanner scanner;
        private Scanner Docscanner;
        public const string promotionMinServerVersion = "6.7.2.0";
        /// <summary>
        /// Set only after CommonInit finishes without throwing, so a failed first setup is retried
        /// on the next appearance.
        /// </summary>
        private bool IsInitialized;

        public HomePage()
        {
            InitializeComponent();
            ToolbarItems.Clear();

            progress = new ProgressHelper(this);
            // The scanner is bound to whichever child is current at this point, which is the first
            // tab before any reselection below.
            scanner = new Scanner(this.CurrentPage as ContentPage);
            scanner.ScanResult += Scanner_ScanResult;
            // If any of these flags is set, the second child (index OE) becomes the starting tab
            // instead of the first.
            if (WS.OEORDAL || WS.OEQUOT || WS.OEDUNN || WS.OETOTINQ || WS.OEORDINQ)
            {
                CurrentPage = Children[1];
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            progress.On();
            try
            {
                if (!IsInitialized)
                {
                    // Awaited before the user check so the version and https settings exist before
                    // the toolbar rules and later calls use them.
                    await CommonInit();
                    IsInitialized = true;
                }
                bool isUserExist = await GetofflineOrOnlineData.IsUserExist(WS.currentUser, WS.currentUserKey, WS.currentCompanyName);
                if (Xamarin.Forms.Device.RuntimePlatform != "UWP")
                {
                    // Not awaited, so the token sync runs alongside the rest of this method, and
                    // its errors never reach the catch below.
                    checkTokenandUpdate();
                }
                progress.Off();
                // A user that is no longer registered ends the session here. The login page is
                // pushed before this page is removed so the stack is never empty.
                if (!isUserExist)
                {
                    PropertyHelper.SessionInfo = null;
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_session_lost, StringResources.prompt_ok);
                    await Navigation.PushAsync(new Login_Page());
                    Navigation.RemovePage(this);
                }
            }
            catch (Exception e)
            {
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }
            progress.On();
            if (targetPageType != null)
            {
                // Both branches reset the pending state after pushing, so the same page is not
                // opened again when this page reappears.
                if (toGo == -1)
                { await Navigation.PushAsync((Page)Activator.CreateInstance(targetPageType)); targetPageType = null; }
                else
                { await Navigation.PushAsync(new SearchCustomer_Page(toGo)); targetPageType = null; toGo = -1; }
            }
            // Re-adds all three items, then reapplies the scan and per-tab rules so a scan item
            // removed for an old server stays hidden.
            setToolbarItems();
            // Skipped when CommonInit threw, since the version it compares against may not be set
            // yet.
            if (IsInitialized)
            {
                ScanQRCodeToolbarItemHandle();
            }
            progress.Off();
        }

        public async Task CommonInit()
        {

            //White-listed https bypasses checking
            Utility.AdjustedIsHttps = (await WS.IsHttps()) || PropertyHelper.GetIsTrialProperties() || Setting.IsDemo() || PropertyHelper.GetLicensedToProperties().ToUpper().EndsWith("DEMO");

            Utility.currentVersion = await WS.GetVersion();

            // Needs Utility.currentVersion from the line above to decide whether the scan item
            // stays.
            ScanQRCodeToolbarItemHandle();
        }

        private async void OnLogoutClicked(object sender, EventArgs args)
        {
            if (await DisplayAlert(StringResources.prompt_confirm, StringResources.prompt_confirmLogout, StringResources.prompt_yes, StringResources.prompt_cancel))
            {
                progress.On();
                try
                {
                    if (!await WS.RemoveUser(WS.currentUser, WS.currentUserKey))
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_logout_failed, StringResources.prompt_ok);
                    }
                }
                catch (Exception e)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                }
                finally
                {
                    // In finally, so the session is dropped and the login page shown even when the
                    // server removal fails or throws.
                    PropertyHelper.SessionInfo = null;
                    progress.Off();
                    await Navigation.PushAsync(new Login_Page());
                    Navigation.RemovePage(this);
                }
            }
        }


        public void HiddenARTab(bool offline)
        {
            if (offline)
                TabbedAR.IsVisible = false;
            else
                TabbedAR.IsVisible = true;
        }

        public void EnableLogoutItem(bool offline)
        {
            if (offline)
                LogoutItem.IsEnabled = false;
            else
                LogoutItem.IsEnabled = true;
        }

        public async void checkTokenandUpdate()
        {
            try
            {
                // get logined token
                string checkToken = Login_Page.GenerateToken();

                // A token of two characters or fewer is treated as absent, and nothing is synced.
                if (checkToken.Length > 2)
                {
                    int period = 3;
                    if (Xamarin.Forms.Device.RuntimePlatform != "UWP")
                    {
                        UserDbInfo.CreateTables(UserDbInfo.dbpath());

                        bool Success = false;
                        // Stale rows are purged before querying, so only requests from the last
                        // three days take part.
                        cleanupUserDbInfo(period);
                        SQLiteConnection Db = new SQLiteConnection(UserDbInfo.dbpath(), true);
                        // Selects this company and user's rows that carry a Uuid but hold a
                        // different token. Their Uuids are sent to the server so each one is moved
                        // to the new token.
                        List<UserDbInfo> DbUserInfo = Db.Query<UserDbInfo>("select * from UserDbInfo where cmpName = ? and userId = ? and FBToken != ? and Uuid IS NOT NULL", WS.currentCompanyName, WS.currentUser, checkToken);
                        if (DbUserInfo.Count > 0)
                        {
                            List<string> Uuids = new List<string>();
                            foreach (UserDbInfo us in DbUserInfo)
                            {
                                Uuids.Add(us.Uuid);
                            }
                            Success = await WS.UpdateTokenRecord(checkToken, Uuids, WS.currentCompanyName, WS.currentUser, false);
                        }
                        // Local rows change only after the server accepts the update. If no row
                        // had a Uuid, Success stays false and nothing below runs, not even the
                        // insert.
                        if (Success)
                        {
                            foreach (UserDbInfo us in DbUserInfo)
                            {
                                us.FBToken = checkToken;
                                SQLObjBase.Update(UserDbInfo.dbpath(), us);
                            }
                            List<UserDbInfo> UserInfoWithoutUuid = Db.Query<UserDbInfo>("select * from UserDbInfo where cmpName = ? and userId = ? and FBToken != ? and Uuid IS NULL", WS.currentCompanyName, WS.currentUser, checkToken);
                            if (UserInfoWithoutUuid.Count > 0)
                            {
                                foreach (UserDbInfo us in UserInfoWithoutUuid)
                                {
                                    us.FBToken = checkToken;
                                    SQLObjBase.Update(UserDbInfo.dbpath(), us);
                                }
                            }
                            // Makes sure exactly one Uuid-less row already holds the current
                            // token. For example, after two old rows are rewritten above, this
                            // query finds one and no insert happens.
                            if (Db.Query<UserDbInfo>("select * from UserDbInfo where cmpName = ? and userId = ? and FBToken = ? and Uuid IS NULL", WS.currentCompanyName, WS.currentUser, checkToken).Count == 0)
                            {
                                UserDbInfo userDb = new UserDbInfo();
                                userDb.cmpName = WS.currentCompanyName;
                                userDb.userId = WS.currentUser;
                                userDb.FBToken = checkToken;
                                SQLObjBase.Insert(UserDbInfo.dbpath(), userDb);
                            }
                        }

                        Db.Close();
                    }
                }
            }
            catch (Exception)
            {
                // A failed token refresh is ignored; it runs again on the next appearance.
            }
        }

        async void btnScanQRCode_Clicked(object sender, EventArgs e)
        {
            scanner.Scan();
        }

        private async void Scanner_ScanResult(object sender, ScannerEventArgs e)
        {
            // Wraps the raw scan result so that its Data can be passed to the promotion lookup.
            ScannedData data = new ScannedData(e.Result);
            try
            {
                progress.On();
                Promotion promotion = await Utility.GetPromotion(data.Data, null);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PromotionPopupPage(promotion, this.CurrentPage), true);
            }
            catch (Exception ex)
            {
                _ = ex;
                // Any failure, whether in the lookup or in showing the popup, is reported as the
                // code not being a promotion.
                await DisplayAlert(StringResources.prompt_error, StringResources.err_NotPromotion, StringResources.prompt_ok);
            }
            finally
            {
                progress.Off();
            }
        }

        private void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            // Tab switches during construction come before setup, so the version check would not
            // be meaningful yet.
            if (IsInitialized)
            {
                ScanQRCodeToolbarItemHandle();
            }
        }

        public void cleanupUserDbInfo(int period)
        {
            SQLiteConnection Db = new SQLiteConnection(UserDbInfo.dbpath(), true);
            // Deletes rows whose RequestTime is more than period days before now. Rows left at
            // DateTime.MinValue, which were never stamped, are kept. With a period of 3, a row
            // stamped four days ago is removed.
            List<UserDbInfo> DbUserInfo = Db.Query<UserDbInfo>("select * from UserDbInfo where RequestTime < ? and RequestTime != ?", DateTime.Now.AddDays(-period), DateTime.MinValue);
            foreach (UserDbInfo us in DbUserInfo)
            {
                UserDbInfo.Delete(UserDbInfo.dbpath(), us.Uniq);
            }
            Db.Close();
        }

        private void ScanQRCodeToolbarItemHandle()
        {
            // An empty version skips the removal, so the item is kept and the per-tab rules below
            // apply instead.
            if (!string.IsNullOrEmpty(Utility.currentVersion) && Utility.CompareWebServiceVer(Utility.currentVersion, promotionMinServerVersion) < 0)
            {
                foreach (var toolbarItem in ToolbarItems)
                {
                    if (toolbarItem.Text == StringResources.lbl_ScanQRCode)
                    {
                        this.ToolbarItems.Remove(toolbarItem);
                        // Returns right after removing, because changing ToolbarItems while the
                        // foreach runs would invalidate the enumerator. Items are matched by their
                        // displayed text.
                        return;
                    }
                }
            }
            else if (CurrentPage is TabbedPage_OE)
            {
                foreach (var toolbarItem in ToolbarItems)
                {
                    if (toolbarItem.Text == StringResources.lbl_ScanQRCode)
                    {
                        toolbarItem.IsEnabled = true;
                    }
                    else if (toolbarItem.Text == StringResources.btn_logout)
                    {
                        // The logout item follows the offline toggle of the OE child whichever tab
                        // is showing. While offline, logging out is blocked.
                        if (((TabbedPage_OE)Children.Where(a => a is TabbedPage_OE).First()).IsOfflineToggled())
                        {
                            toolbarItem.IsEnabled = false;
                        }
                        else
                        {
                            toolbarItem.IsEnabled = true;
                        }
                    }
                }
            }
            else if (CurrentPage is TabbedPage_AR)
            {
                foreach (var toolbarItem in ToolbarItems)
                {
                    if (toolbarItem.Text == StringResources.lbl_ScanQRCode)
                    {
                        // Scanning is disabled, not removed, on this tab, so switching back to the
                        // OE tab enables it again.
                        toolbarItem.IsEnabled = false;
                    }
                    else if (toolbarItem.Text == StringResources.btn_logout)
                    {
                        if (((TabbedPage_OE)Children.Where(a => a is TabbedPage_OE).First()).IsOfflineToggled())
                        {
                            toolbarItem.IsEnabled = false;
                        }
                        else
                        {
                            toolbarItem.IsEnabled = true;
                        }
                    }
                }
            }
        }

        private async void SettingsItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoggedInSettingsPage());
        }

        public void setToolbarItems()
        {
            // Clearing first and adding in a fixed order undoes any earlier removal of the scan
            // item. Because of this, the scan rules have to be applied again after each call.
            this.ToolbarItems.Clear();
            this.ToolbarItems.Add(this.btnScanQRCode);
            this.ToolbarItems.Add(this.SettingsItem);
            this.ToolbarItems.Add(this.LogoutItem);
        }
    }
}
