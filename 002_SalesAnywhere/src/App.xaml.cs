/*
 * Starts the Xamarin.Forms app and sends push notifications about prepared offline data to the
 * offline data page. The constructor applies the saved language and sets up notifications outside
 * UWP. It then loads settings and the web service, and opens the home page when a saved session
 * exists or the login page otherwise. OnStart subscribes to the local notification manager and to
 * the Firebase plugin. The Firebase handler sets the static recieved flag, and OnClickNotification
 * acts only while that flag is set, clearing it when done.
 */
using Plugin.FirebasePushNotification;
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static SalesAnywhere.Model.Functional.PropertyHelper;
using static SalesAnywhere.Model.Functional.Setting;
using static SalesAnywhere.Model.Functional.WS;
using static SalesAnywhere.Model.Functional.Utility;

namespace SalesAnywhere
{
    public partial class App : Application
    {
        /// <summary>
        /// Lock object held in OnStart while the notification manager is initialised and the
        /// Firebase handler is attached.
        /// </summary>
        protected static readonly object syncer = new object();

        /// <summary>
        /// Assigned in OnStart, so it stays null on UWP and before OnStart runs.
        /// </summary>
        public INotificationManager notificationManager;

        public App()
        {
            InitializeComponent();

            // A saved language preference wins; with none, the default language is applied before
            // any page is built.
            var culture = LanguagePreference;
            if (culture != null)
                Languages.SetLanguage(culture);
            else
                Languages.SetDefaultLanguage();

            if (Device.RuntimePlatform != "UWP")
            {
                DependencyService.Get<INotificationManager>().Initialize();
            }

            // Runs before the saved session below is copied into WS and the auth header is set.
            InitSetting();

            NewWS();

            SessionInfo Session = PropertyHelper.SessionInfo;
            // A saved session skips login: WS gets the session and auth header, and the cache is
            // created per company name before the home page opens.
            if (Session != null)
            {
                WS.Session = Session;
                SetAuthHeader();
                Utility.Cache = new Cache(Session.currentCompanyName);
                MainPage = new NavigationPage(new Views.HomePage());
            }            
            else
            {
                MainPage = new NavigationPage(new Views.Login_Page());
            }
        }
        /// <summary>
        /// Shows the edit page of the line (item, at index in saleItemCollection): the EditItem tab of the
        /// line's page on top of the navigation stack, as SerialPage finds its EditItem.
        /// </summary>
        public void GotoEditPage(Model.Class.SaleItem item, int index)
        {
            // Casts the top of the navigation stack to TabbedPage, which throws if the top page is
            // not tabbed; First throws if no EditItem child exists.
            var linePage = (TabbedPage)MainPage.Navigation.NavigationStack[MainPage.Navigation.NavigationStack.Count - 1];
            linePage.CurrentPage = linePage.Children.Where(a => a is Views.OE.EditItem).First();
        }
        // Change Localization
        const string keyLanguage = "language";

        async Task OnClickNotification(string message, string tag)
        {
            // Both notification paths call this method, but it only acts after the Firebase
            // handler has set recieved.
            if (recieved)
            {
                string CustTrxNo = string.Empty;
                string strCompany = string.Empty;
                string strUser = string.Empty;
                string strDBName = string.Empty;
                long FileSize = 0;
                int period = 0;

                if (message.Contains(StringResources.msg_offlineDataPrepared))
                {

                    // A message shaped like "Ready: Acme|bob|x|T100" splits into five parts,
                    // giving company Acme, user bob and CustTrxNo T100; fewer than five parts
                    // throws.
                    string[] strArr3 = message.Split(new string[] { ": ", "|" }, StringSplitOptions.None);

                    strCompany = strArr3[1];
                    strUser = strArr3[2];
                    CustTrxNo = strArr3[4];

                    // A tag "abc|2048|3" gives database abc, FileSize 2048 and period 3;
                    // non-numeric size or period makes Convert throw.
                    string[] strArr4 = tag.Split(new string[] { "|" }, StringSplitOptions.None);

                    strDBName = strArr4[0];
                    FileSize = Convert.ToInt64(strArr4[1]);
                    period = Convert.ToInt32(strArr4[2]);


                    UserDbInfo.CreateTables(UserDbInfo.dbpath());

                    SQLite.SQLiteConnection sqlconn2 = new SQLite.SQLiteConnection(UserDbInfo.dbpath(), true);

                    // Looks up the row by the signed-in company and user from WS, not by the
                    // company and user parsed from the message.
                    List<UserDbInfo> udi = sqlconn2.Query<UserDbInfo>("select * from UserDbInfo where cmpName = ? and userId = ? and Uuid = ?", WS.currentCompanyName, WS.currentUser, strDBName);

                    sqlconn2.Close();

                    // The receipt time is stamped only when exactly one row matches; with zero or
                    // duplicate rows nothing is updated.
                    if (udi.Count == 1)
                    {
                        var columns = udi[0];

                        columns.NoteReceived = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                        SQLObjBase.Update(UserDbInfo.dbpath(), columns);
                    }

                    // Navigation happens only when NotificationRcvd returns true, the message is
                    // for the signed-in company and user, and CheckNoticeRecord passes.
                    if (await NotificationRcvd(strDBName, strCompany, strUser))
                    {
                        if (strCompany == WS.currentCompanyName && strUser == WS.currentUser)
                        {

                            UserDbInfo.Query(UserDbInfo.dbpath(), "Select * from UserDbInfo");

                            if (UserDbInfo.CheckNoticeRecord(strDBName, strCompany, strUser))
                            {

                                int currPageIndex = Current.MainPage.Navigation.NavigationStack.Count - 1;
                                Page currPage = Current.MainPage.Navigation.NavigationStack[currPageIndex];

                                // When an offline page is already on top, a new one is pushed and
                                // the old one, now second from top, is removed, so exactly one
                                // offline page holds the new database, size and period.
                                if (!(currPage is Views.OfflineData_Page))
                                {
                                    await currPage.Navigation.PushAsync(new Views.OfflineData_Page(strDBName, FileSize, period));
                                }
                                else
                                {
                                    await currPage.Navigation.PushAsync(new Views.OfflineData_Page(strDBName, FileSize, period));
                                    currPage.Navigation.RemovePage(currPage.Navigation.NavigationStack[(currPage.Navigation.NavigationStack.Count - 2)]);
                                }
                            }
                        }
                    }
                }
                // Cleared even when the message did not match, so later calls do nothing until
                // Firebase sets the flag again.
                recieved = false;
            }
        }


        async Task NotificationRecieved()
        {
        }


        protected override void OnStart()
        {
            if (Device.RuntimePlatform != "UWP")
            {
                notificationManager = DependencyService.Get<INotificationManager>();
                // On iOS in the foreground, the notification is shown again locally; on Android,
                // its message and tag go to OnClickNotification.
                notificationManager.NotificationReceived += async (sender, eventArgs) =>
                {
                    var evtData = (NotificationEventArgs)eventArgs;
                    if (Device.RuntimePlatform == "iOS" && !isBackground)
                    {
                        notificationManager.ScheduleNotification(evtData.Title, evtData.Message);
                    }
                    if (Device.RuntimePlatform == "Android")
                    {
                        await OnClickNotification(evtData.Message, evtData.Tag);
                    }
                };
                lock (syncer)
                {
                    notificationManager.Initialize();

                    // On iOS the body and tag are read from fixed keys, and a missing key throws;
                    // elsewhere a payload with click_action clears shown notifications and is
                    // rescheduled through the manager.
                    CrossFirebasePushNotification.Current.OnNotificationReceived += async (s, p) =>
                    {
                        recieved = true;
                        if (Device.RuntimePlatform == "iOS")
                        {
                            await OnClickNotification(p.Data["aps.alert.body"].ToString(), p.Data["tag"].ToString());
                        }
                        else
                        {
                            if (p.Data.TryGetValue("click_action", out var action))
                            {
                                if (p.Data.Count == 0)
                                {
                                    return;
                                }

                                CrossFirebasePushNotification.Current.ClearAllNotifications();

                                notificationManager.ScheduleNotification(s, p);

                            }
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Lets the iOS handler know the app is in the background.
        /// </summary>
        protected override void OnSleep()
        {
            isBackground = true;
        }

        /// <summary>
        /// Back in the foreground, iOS notifications are shown again as local notifications.
        /// </summary>
        protected override void OnResume()
        {
            isBackground = false;
        }

        /// <summary>
        /// Static flags shared by the event handlers and OnClickNotification.
        /// </summary>
        public static bool isBackground = false;
        public static bool recieved = false;

    }
}
