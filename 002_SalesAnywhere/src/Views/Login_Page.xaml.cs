/*
 * Runs the login screen. Each time the page appears it asks the web service for its version,
 * customizations, company list, trial state and licensee name, then fills the company picker and
 * the label texts. The login button is enabled only when the service version is new enough. Login
 * sends the entered ID, password and selected company to UserLoginTask.loginTask and branches on
 * the integer it returns. On success it stores the company, user and session in PropertyHelper,
 * sets up Utility's cache and locations, registers the push token through UpdateToken and pushes
 * HomePage. State that later pages read is kept in the static members of Utility, WS and
 * PropertyHelper.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System.Net.Mail;
using SalesAnywhere.ViewModel;
using System.Net.Http;
using Rg.Plugins.Popup.Services;
using System.Linq;
using System.Threading.Tasks;
using Plugin.DeviceSensors;

using Plugin.FirebasePushNotification;
namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login_Page : ContentPage
    {
        /// <summary>
        /// CheckDemo copies these into the entry fields only when Setting.IsDemo() reports demo
        /// mode.
        /// </summary>
        private static readonly string DEMO_USERID = "ADMIN"; //FOR DEMO LOGIN
        private static readonly string DEMO_USERPW = "ADMIN"; //FOR DEMO LOGIN
        /// <summary>
        /// Prefix of the version label; the constructor appends the app version from
        /// VersionTracking to it.
        /// </summary>
        private static readonly string Version = "2021";
        private ProgressHelper progress;
        /// <summary>
        /// Set once a login succeeds; OnDisappearing reads it to drop this page from the navigation
        /// stack.
        /// </summary>
        private bool isSuccessLogin = false;
        /// <summary>
        /// Static, so the licensee name fetched by one OnAppearing is still there for a new
        /// instance of the page; the constructor shows it before the server is asked again.
        /// </summary>
        private static string LicensedTo = "" ;
        /// <summary>
        /// Filled from WS.IsTrial in OnAppearing. In trial mode CheckDemo shows the trial label and
        /// Login accepts only two company IDs.
        /// </summary>
        private bool isTrial = false;
        /// <summary>
        /// Keeps the plain version label so CheckDemo can restore it after the demo description was
        /// appended in an earlier pass.
        /// </summary>
        private string versionString = "";

        /// <summary>
        /// Builds the version label and restores the saved toggle states; the company list and
        /// server data are loaded later, in OnAppearing.
        /// </summary>
        public Login_Page()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            progress.DisableToolbarItems = false;
            string verStr = Version + " " + VersionTracking.CurrentVersion;

            if (Device.RuntimePlatform == "UWP")
            {
                var versionNumber = VersionTracking.CurrentVersion.Split('.');

                if (versionNumber.Count() > 3)
                    verStr = Version + " " + versionNumber[0] + "." + versionNumber[1] + "." + versionNumber[2];
            }
            EnableOfflineToggle.IsToggled = PropertyHelper.GetIsEnableOfflineProperties();
            DirectToPosPageToggle.IsToggled = PropertyHelper.GetIsDirectToPosPageProperties();

            Version_Text.Text = StringResources.lbl_version + verStr;
            versionString = Version_Text.Text;
            LicensedTo_Text.Text = StringResources.lbl_LicensedTo + " " + LicensedTo;
            // Notifications are cleared only off UWP, the same split GenerateToken uses when it
            // chooses between a Firebase token and a GUID.
            if (!Device.RuntimePlatform.Equals("UWP"))
            {
                CrossFirebasePushNotification.Current.ClearAllNotifications();
            }
            // The direct-to-POS option is made visible only on tablets or UWP; on other devices
            // the stack keeps the visibility its XAML gives it.
            if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform.Equals("UWP"))
            {
                DirectToPosStack.IsVisible = true;
            }
        }

  

        /// <summary>
        /// Selects the previously used company, falling back to the first item. ItemsSource must
        /// already be a List&lt;Company&gt;, which OnAppearing sets before calling this.
        /// </summary>
        private void InitPicker()
        {
            if (picker.Items.Count > 0)
            {
                int index = 0;
                if(PropertyHelper.CheckCompanyProperties())
                {
                    string previousCmp = PropertyHelper.GetCompanyProperties();
                    // FindIndex gives -1 when the saved company is no longer in the list; the
                    // check below turns that into index 0.
                    index = ((List<Company>)picker.ItemsSource).FindIndex(x => x.CompanyID.Equals(previousCmp));
                }                

                if (index >= 0) picker.SelectedIndex = index;
                else picker.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Updates the license label, then fills or clears the credentials depending on demo mode.
        /// It must run after ItemsSource is set, because the demo branch searches that list.
        /// </summary>
        private void CheckDemo()
        {
            if(isTrial) {
                LicensedTo_Text.Text = StringResources.lbl_TrailVersion;
            } else {
                LicensedTo_Text.Text = StringResources.lbl_LicensedTo + " " + LicensedTo;
            }
            if (Setting.IsDemo())
            {
                UserID.Text = DEMO_USERID; 
                UserPW.Text = DEMO_USERPW;
                // The demo company is selected by its name on the main thread; First needs an item
                // with CompanyName "SAML68" to be in the list.
                Device.BeginInvokeOnMainThread(() =>
                {
                    picker.SelectedItem = ((List<Company>)picker.ItemsSource).Where(a => a.CompanyName == "SAML68").First();
                });
                // In demo mode the version label carries two extra description lines and the
                // licensee label is hidden.
                Version_Text.Text = versionString + "\r\n" + StringResources.str_demoDesc + "\r\n" + StringResources.str_demoDesc2;
                LicensedTo_Text.IsVisible = false;
            }
            else
            {
                // Outside demo mode the entries are cleared, so each appearance of the page starts
                // with empty credentials.
                UserID.Text = "";
                UserPW.Text = "";
                Version_Text.Text = versionString;
                LicensedTo_Text.IsVisible = true;
            }

        }

        /// <summary>
        /// Runs on every appearance of the page. The version check is posted to the main thread and
        /// proceeds alongside the company and licence queries below. The progress overlay is
        /// switched off on every path, and the finally block does it once more.
        /// </summary>
        protected async override void OnAppearing() 
        {            
            try
            {
                progress.On();

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // The version is cached in the static Utility.currentVersion, so the
                        // server is asked here only while it is still null.
                        if (Utility.currentVersion == null)
                        {
                            Utility.currentVersion = await WS.GetVersion();
                        }
                        WebServiceVersion_Text.Text = StringResources.lblWebServiceVersion + ": " + Utility.currentVersion;
                        try
                        {
                            var customizations = await WS.getCustomizations();
                            // Only the first customization entry is appended to the version label.
                            if (customizations != null && customizations.Count > 0)
                            {
                                WebServiceVersion_Text.Text = WebServiceVersion_Text.Text + " " + customizations[0];
                            }
                        }
                        // A failed customization query still lets the version check run, unless the
                        // version is unknown too (no server answered); then the block ends here.
                        catch when (Utility.currentVersion != WS.VersionUnknown) { }
                        if (Utility.CompareWebServiceVer(Utility.currentVersion, "6.8.0.0") < 0)
                        {
                            await DisplayAlert(StringResources.prompt_error, String.Format(StringResources.errWebServiceNotSupported, Utility.currentVersion), StringResources.btn_ok);
                            LoginButton.IsEnabled = false;
                        }
                        else
                        {
                            LoginButton.IsEnabled = true;
                        }
                    }
                    catch { }
                });    

                // Awaited outside the posted block, so the company list can arrive before or after
                // the version check has finished.
                var cmpList = await WS.getCmpList();

                // A licensee name ending in DEMO in any case, such as "Shop demo", becomes "SHOP
                // DEMO" and counts as demo for the HTTPS flag. In trial mode the licensee query is
                // skipped, and the static LicensedTo keeps its previous value.
                bool licensedToDemo = false;
                isTrial = await WS.IsTrial();
                if (!isTrial)
                {
                    LicensedTo = await WS.CnName();
                    licensedToDemo = LicensedTo.ToUpper().EndsWith("DEMO");
                }
                progress.Off();

                // Must be set before CheckDemo and InitPicker, because both cast ItemsSource to
                // List<Company>.
                picker.ItemsSource = cmpList;
                
                CheckDemo();
                InitPicker();
                // Stores the trial flag and licensee name so later pages can read them from the
                // saved properties.
                PropertyHelper.UpdateIsTrialProperties(isTrial);
                PropertyHelper.UpdateLicensedToProperties(LicensedTo);
                // True if any of four conditions holds: the service reports HTTPS, trial mode,
                // demo mode, or a licensee ending in DEMO. WS.IsHttps is the first operand, so it
                // is queried every time.
                Utility.AdjustedIsHttps = (await WS.IsHttps() || isTrial || Setting.IsDemo()) || licensedToDemo;
                await VEHelper.SetFocus(UserID);
            }
            catch (Exception e)
            {
                // The overlay is switched off before the alert so the message is not covered.
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }
            finally
            {
                // On Android the toolbar items are copied after a 10 ms delay off the UI thread.
                // They are then cleared and added back in the same order on the main thread, which
                // rebuilds the toolbar after the page has appeared.
                if (Device.RuntimePlatform == "Android")
                {
                    await Task.Run(async () =>
                    {
                        await Task.Delay(10);
                        var items = ToolbarItems.ToList();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ToolbarItems.Clear();
                            foreach (var i in items)
                                ToolbarItems.Add(i);
                        });
                    });
                }

                progress.Off();
            }
        }

        /// <summary>
        /// Removes the user's other session with WS.RemoveUserWithNoKey, then repeats loginTask. It
        /// returns true only for result 0, and then leaves the overlay on for the caller to switch
        /// off. Known error codes show a message and return false; any other code returns false
        /// silently.
        /// </summary>
        private async Task<bool> DeleteAndLogin(string userId, string userPW, string cmpName)
        {
            progress.On();
            try
            {
                await WS.RemoveUserWithNoKey(userId);
                int check = await UserLoginTask.loginTask(userId, cmpName, userPW);

                if (check == 0) { isSuccessLogin = true; return true; }
                else if (check == -1) await DisplayAlert(StringResources.prompt_error, StringResources.err_wrongPW, StringResources.prompt_ok);
                else if (check == 2) await DisplayAlert(StringResources.prompt_error, StringResources.err_maxUser, StringResources.prompt_ok);
                else if (check == 3) await DisplayAlert(StringResources.prompt_error, StringResources.err_userNotFound, StringResources.prompt_ok);
                else if (check == UserLoginTask.TRIAL_LICENSE) await DisplayAlert(StringResources.prompt_error, StringResources.err_trialLicense, StringResources.prompt_ok);
                else if (check == UserLoginTask.EXPIRED_LICENSE) await DisplayAlert(StringResources.prompt_error, StringResources.err_licenseExpired, StringResources.prompt_ok);
                progress.Off();
                return false;
            }
            catch (Exception e)
            {
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                return false;
            }
        }

        /// <summary>
        /// Handles a tap made while no version is cached yet, for example when the check in
        /// OnAppearing failed. A service that is too old stops here before any login. The button
        /// stays disabled during Login so a second tap cannot start a parallel attempt.
        /// </summary>
        private async void LoginButton_Clicked(object sender, System.EventArgs args)
        {
            if (Utility.currentVersion == null)
            {
                Utility.currentVersion = await WS.GetVersion();
                if (Utility.CompareWebServiceVer(Utility.currentVersion, "6.8.0.0") < 0)
                {
                    await DisplayAlert(StringResources.prompt_error, String.Format(StringResources.errWebServiceNotSupported, Utility.currentVersion), StringResources.btn_ok);
                    return;
                }
            }
            LoginButton.IsEnabled = false;
            await Login();
            LoginButton.IsEnabled = true;
        }

        /// <summary>
        /// Checks run in this order: the trial company limit, empty fields, a missing company, then
        /// the server call. Results 0 and -2 both count as success; -1, 1, 2 and 3 each get their
        /// own message or prompt. Any other value only switches the overlay off at the end.
        /// </summary>
        private async Task Login()
        {
            progress.On();
            string userID = UserID.Text;
            string userPW = UserPW.Text;

            // In trial mode only the company IDs SAMINC and SAMLTD get past this point.
            if (isTrial && ((Company)picker.SelectedItem).CompanyID != "SAMINC" && ((Company)picker.SelectedItem).CompanyID != "SAMLTD")
            {
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, StringResources.err_DemoLimit, StringResources.prompt_ok);
                return;
            }

            if (!String.IsNullOrEmpty(userID) && !String.IsNullOrEmpty(userPW))
            {
                // The last default location is read before login so it can be put back into
                // Utility.defaultLocation once the session is set up.
                string previousCmp = string.Empty;
                string previousUser = string.Empty;
                string lastDefaultLocation = string.Empty;

                if(PropertyHelper.CheckCompanyProperties())
                {
                    previousCmp = PropertyHelper.GetCompanyProperties();
                }                

                if(PropertyHelper.CheckSaleAnywhereUserProperties())
                {
                    previousUser = PropertyHelper.GetSaleAnywhereUserProperties();
                }
               
                if(PropertyHelper.CheckDefaultLocationProperties())
                {
                    lastDefaultLocation = PropertyHelper.GetDefaultLocationProperties();
                }

                if (picker.SelectedItem == null)
                {
                    progress.Off();
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_login_emptyEntry, StringResources.prompt_ok);
                    return;
                }
                // The CompanyID, not the display name, is what loginTask, the saved property, the
                // cache and the token records receive.
                string cmpName = ((Company)picker.SelectedItem).CompanyID;
                int check = 0;
                try
                {                   
                    check = await UserLoginTask.loginTask(userID, cmpName, userPW);
                }
                catch (Exception e)
                {
                    progress.Off();
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                    return;
                }

                // -2 is handled exactly like 0, so it goes through the full session setup and
                // navigation.
                if (check == 0 || check == -2) 
                {
                    isSuccessLogin = true;

                    // Saved so that InitPicker preselects this company on the next visit.
                    PropertyHelper.UpdateCompanyProperties(cmpName);
                    PropertyHelper.UpdateSaleAnywhereUserProperties(userID);
                    PropertyHelper.SessionInfo = WS.Session;

                    Localfunction.setcurrent();
                    // UpdateToken is async void and is not awaited, so token registration
                    // continues in the background while login carries on; its exceptions do not
                    // reach this method.
                    UpdateToken(cmpName, userID);
                    Utility.defaultLocation = lastDefaultLocation;
                    Utility.Cache = new Cache(cmpName); //LOAD CACHE

                    // The version is fetched again so the cached value belongs to the session just
                    // opened.
                    Utility.currentVersion = await WS.GetVersion();

                    // The physical locations of WS.currentDBID become the list of locations the
                    // user may access.
                    var locs = await WS.LoadAllPhyLoc(WS.currentDBID);
                    WS.CanAccessLocation = locs.ToList();

                    // Direct-to-POS needs at least one of five OE flags and a default customer
                    // code. If either is missing, the toggle and its saved property are switched
                    // off, an error is shown and navigation is skipped, although the session is
                    // already set up by then.
                    if (DirectToPosPageToggle.IsToggled)
                    {
                        if (!WS.OEORDAL && !WS.OEQUOT && !WS.OEDUNN && !WS.OETOTINQ && !WS.OEORDINQ)
                        {                            
                            DirectToPosPageToggle.IsToggled = false;
                            PropertyHelper.UpdateIsDirectToPosPageProperties(false);
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_CantGoToPOSSinceNoOEAccessRight, StringResources.prompt_ok);
                            progress.Off();
                            return;
                        }
                        if(string.IsNullOrEmpty(WS.defaultCustomerCode))
                        {
                            DirectToPosPageToggle.IsToggled = false;
                            PropertyHelper.UpdateIsDirectToPosPageProperties(false);
                            await DisplayAlert(StringResources.prompt_error, StringResources.defaultCustomernotSet, StringResources.prompt_ok);
                            progress.Off();
                            return;
                        }
                        // A saved location that is empty or not accessible is replaced by the
                        // first location, trimmed. For example, a saved "" with locations {"MAIN
                        // ", "WH2"} gives "MAIN".
                        if (string.IsNullOrEmpty(Utility.defaultLocation) || !locs.Contains(Utility.defaultLocation))
                        {
                            Utility.defaultLocation = locs.ToList()[0].Trim();
                        }
                        Utility.DirectToPOS = true;
                    }
                    // Once HomePage covers this page, OnDisappearing sees isSuccessLogin and
                    // removes the login page from the stack.
                    await Navigation.PushAsync(new HomePage());
                    progress.Off();
                }
                else if (check == -1)
                {
                    progress.Off();
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_wrongPW, StringResources.prompt_ok);
                }
                else if (check == 1)
                {
                    progress.Off();
                    // Answering No leaves the page as it was; Yes takes over the other session.
                    if (await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_userLoggedIn, StringResources.prompt_yes, StringResources.prompt_no))
                    {
                        try
                        {
                            progress.On();
                            // DeleteAndLogin sets isSuccessLogin itself. The block below repeats
                            // the same session setup and direct-to-POS checks as the ordinary
                            // success path.
                            if (await DeleteAndLogin(userID, userPW, cmpName))
                            {
                                PropertyHelper.SessionInfo = WS.Session;
                                PropertyHelper.UpdateCompanyProperties(cmpName);
                                PropertyHelper.UpdateSaleAnywhereUserProperties(userID);
                                Localfunction.setcurrent();
                                UpdateToken(cmpName, userID);
                                Utility.defaultLocation = lastDefaultLocation;
                                Utility.Cache = new Cache(cmpName); //LOAD CACHE

                                Utility.currentVersion = await WS.GetVersion();

                                var locs = await WS.LoadAllPhyLoc(WS.currentDBID);
                                WS.CanAccessLocation = locs.ToList();

                                if (DirectToPosPageToggle.IsToggled)
                                {
                                    if (!WS.OEORDAL && !WS.OEQUOT && !WS.OEDUNN && !WS.OETOTINQ && !WS.OEORDINQ)
                                    {
                                        DirectToPosPageToggle.IsToggled = false;
                                        PropertyHelper.UpdateIsDirectToPosPageProperties(false);
                                        await DisplayAlert(StringResources.prompt_error, StringResources.err_CantGoToPOSSinceNoOEAccessRight, StringResources.prompt_ok);
                                        progress.Off();
                                        return;
                                    }
                                    if (string.IsNullOrEmpty(WS.defaultCustomerCode))
                                    {
                                        DirectToPosPageToggle.IsToggled = false;
                                        PropertyHelper.UpdateIsDirectToPosPageProperties(false);
                                        await DisplayAlert(StringResources.prompt_error, StringResources.defaultCustomernotSet, StringResources.prompt_ok);
                                        progress.Off();
                                        return;
                                    }
                                    if (string.IsNullOrEmpty(Utility.defaultLocation) || !locs.Contains(Utility.defaultLocation))
                                    {
                                        Utility.defaultLocation = locs.ToList()[0].Trim();
                                    }
                                    Utility.DirectToPOS = true;
                                }
                                await Navigation.PushAsync(new HomePage());
                            }
                            progress.Off();
                        }
                        catch (Exception e)
                        {
                            // Errors from the takeover or the session setup are shown here; the
                            // overlay is switched off after the alert.
                            await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                            progress.Off();
                        }
                    }
                }
                else if (check == 2)
                {
                    progress.Off();
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_maxUser, StringResources.prompt_ok);
                }
                else if (check == 3)
                {
                    progress.Off();
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_userNotFound, StringResources.prompt_ok);
                }
            }
            else
            {
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, StringResources.err_login_emptyEntry, StringResources.prompt_ok);
            }
            // A final Off for paths that set no message, such as an unlisted result code.
            progress.Off();
        }

        private async void Setting_Clicked(object sender, System.EventArgs args)
        {
            progress.On();
            // The settings page gets a reference to this page.
            await Navigation.PushAsync(new Setting_Page(this));
            progress.Off();
        }

        /// <summary>
        /// After a successful login the page removes itself, so going back from HomePage does not
        /// return here. When the settings page is pushed, isSuccessLogin is false and the page
        /// stays.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (isSuccessLogin)
            {
                Navigation.RemovePage(this);
            }
        }

        /// <summary>
        /// On UWP the token is a new GUID with its hyphens removed, giving 32 hex characters.
        /// Elsewhere it is "a" on Android or "i" otherwise, followed by the Firebase token with its
        /// colons removed: a token "x1:y2" on Android gives "ax1y2".
        /// </summary>
        public static string GenerateToken()
        {
            string s;
            if (Device.RuntimePlatform == "UWP")
            {
                var guid = Guid.NewGuid();
                string sguid = guid.ToString();
                s = "";

                foreach (char c in sguid)
                {
                    if (c != '-')
                        s += c;
                }
            }
            else
            {
                string fbToken = CrossFirebasePushNotification.Current.Token; 

                string tkn = "";
                if (Device.RuntimePlatform == "Android")
                    tkn += "a";
                else
                    tkn += "i";

                foreach (char c in fbToken)
                {
                    if (c != ':')
                        tkn += c;
                }
                s = tkn;
            }
            return s;
        }

        /// <summary>
        /// Runs only when the token is longer than 2 characters; an empty Firebase token gives just
        /// "a" or "i" and is skipped. Rows for this company and user that have a Uuid are sent to
        /// WS.UpdateTokenRecord first. Every later local write depends on that call succeeding, so
        /// with no Uuid rows nothing else is written.
        /// </summary>
        public static async void UpdateToken(string cmpName, string userID)
        {
            var NewFBToken = GenerateToken();
            if (NewFBToken.Length > 2)
            {
                UserDbInfo.CreateTables(UserDbInfo.dbpath());

                bool successUpdate = false;
                var dbInfos = UserDbInfo.Query(UserDbInfo.dbpath(), "select * from UserDbInfo");

                SQLite.SQLiteConnection Db = new SQLite.SQLiteConnection(UserDbInfo.dbpath(), true);
                var userDbInfos = Db.Query<UserDbInfo>("select * from UserDbInfo where cmpName = ? and userId = ? and Uuid IS NOT NULL", new object[] { cmpName, userID });
                if (userDbInfos.Count > 0)
                {
                    List<string> UuidList = new List<string>();
                    foreach (UserDbInfo userDbInfo in userDbInfos)
                    {
                        UuidList.Add(userDbInfo.Uuid);
                    }
                    successUpdate = await WS.UpdateTokenRecord(NewFBToken, UuidList, cmpName, userID, true);
                    // Local rows are updated only after the server has accepted the new token.
                    if(successUpdate)
                    {
                        foreach (UserDbInfo userDbInfo in userDbInfos)
                        {
                            userDbInfo.FBToken = NewFBToken;
                            SQLObjBase.Update(UserDbInfo.dbpath(), userDbInfo);
                        }
                    }
                }
                if(successUpdate)
                {
                    // The two joined strings form "Uuid IS NULL"; this selects the rows without a
                    // Uuid that still hold an older token.
                    var userWithDiffToken = Db.Query<UserDbInfo>("select * from UserDbInfo where cmpName = ? and userId = ? and FBToken != ? and Uuid IS" +
                        " NULL", new object[] { cmpName, userID, NewFBToken });
                    if (userWithDiffToken.Count > 0)
                    {
                        foreach (UserDbInfo userDbInfo in userWithDiffToken)
                        {
                            userDbInfo.FBToken = NewFBToken;
                            SQLObjBase.Update(UserDbInfo.dbpath(), userDbInfo);
                        }
                    }
                    var userExist = Db.Query<UserDbInfo>("select * from UserDbInfo where cmpName = ? and userId = ? and FBToken = ? and Uuid IS" +
                        " NULL", new object[] { cmpName, userID, NewFBToken });
                    // Ensures there is a row without a Uuid that holds the new token for this
                    // company and user.
                    if(userExist.Count == 0)
                    {
                        UserDbInfo userInfo = new UserDbInfo();
                        userInfo.cmpName = cmpName;
                        userInfo.userId = userID;
                        userInfo.FBToken = NewFBToken;
                        SQLObjBase.Insert(UserDbInfo.dbpath(), userInfo);
                    }
                }
                // Db serves only the reads; the writes above go through SQLObjBase with the same
                // database path.
                Db.Close();
            }
        }

        /// <summary>
        /// Setting Text raises TextChanged again, but the second pass gives the same value, so it
        /// stops there: "ab" becomes "AB" once.
        /// </summary>
        private void UserID_TextChanged(object sender, TextChangedEventArgs e)
        {
            UserID.Text = e.NewTextValue.ToUpper();
        }
        /// <summary>
        /// The password is stored upper-case in the entry as well, so loginTask always receives
        /// upper-case text.
        /// </summary>
        private void UserPW_TextChanged(object sender, TextChangedEventArgs e)
        {
            UserPW.Text = e.NewTextValue.ToUpper();
        }


        /// <summary>
        /// Saves the toggle state, which the constructor restores and Login checks.
        /// </summary>
        private async void DirectToPosPageOnToggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                PropertyHelper.UpdateIsDirectToPosPageProperties(true);
            }
            else
            {
                PropertyHelper.UpdateIsDirectToPosPageProperties(false);
            }
        } 
        
        private async void EnableOfflineOnToggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                // The version is fetched fresh on every switch-on rather than taken from
                // Utility.currentVersion. Setting IsToggled to false below raises this handler
                // again with false, which stores false once more.
                var version = await WS.GetVersion();
                // The versions are compared as web service versions. If the service is
                // older than the offline-compatible version, the toggle is switched back off and a
                // message is shown.
                if (Utility.CompareWebServiceVer(version, WS.OfflineCompatibleVer) >= 0)
                {
                    PropertyHelper.UpdateIsEnableOfflineProperties(true);
                }
                else
                {
                    EnableOfflineToggle.IsToggled = false;
                    PropertyHelper.UpdateIsEnableOfflineProperties(false);
                    await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.webservicenotcompatible, version, WS.OfflineCompatibleVer), StringResources.prompt_ok);
                }
            }
            else
            {
                // Switching off needs no server check.
                PropertyHelper.UpdateIsEnableOfflineProperties(false);
            }
        }

        /// <summary>
        /// Pressing Enter in the password field logs in only while the button is enabled. The
        /// handler is detached during Login so another Enter cannot start a second attempt, then
        /// attached again afterwards.
        /// </summary>
        private async void UserPW_Completed(object sender, System.EventArgs e)
        {
            if (!LoginButton.IsEnabled) return;
            UserPW.Completed -= UserPW_Completed;
            LoginButton.IsEnabled = false;

            await Login();

            UserPW.Completed += UserPW_Completed;
            LoginButton.IsEnabled = true;
        }
    }
}
