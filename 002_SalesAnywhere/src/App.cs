/*
 * Stores per-company, per-user records in a local SQLite table and wraps barcode scanning for
 * Xamarin.Forms pages. UserDbInfo's static helpers each call the base Open with a path, run one
 * statement under the shared syncer lock and call Close, so every call stands alone. Scanner
 * pushes a ZXing scanner page; each result either pops the page and raises ScanResult, or in
 * quick-scan mode shows a toast and keeps the page open. Static flags, a toast counter and an
 * optional accelerometer timer decide when the next quick scan is accepted. ScannedData splits an
 * AIM prefix from the payload and tries GS1 parsing, and SearchBarHelper raises Completed when a
 * scanner appends a newline.
 */
using Plugin.FirebasePushNotification;
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Reflection.Emit;
using SkiaSharp;
using System.Runtime;
using SQLite;
using MonkeyCache;
using System.Web.Services;
using ZXing.Net.Mobile.Forms;

namespace SalesAnywhere
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
#region iOs Data Root
class UserDbInfo : SQLObjBase

{
    /// <summary>
    /// SQLite assigns Uniq on insert; Get, Delete and the first existed overload look rows up by
    /// it.
    /// </summary>
    [PrimaryKey, AutoIncrement]
    public int Uniq { get; set; }
    public string cmpName { get; set; }
    public string userId { get; set; }
    public string Uuid { get; set; }
    public DateTime RequestTime { get; set; }
    public string FBToken { get; set; }
    public string NoteReceived { get; set; }
    public string Downloaded { get; set; }
    public string key { get; set; }
    public int period { get; set; }

    /// <summary>
    /// Runs the caller's SQL text as given, with no parameters. It returns an empty list both when
    /// Open fails and when the query throws, so callers cannot tell "no rows" from "error".
    /// </summary>
    public static List<UserDbInfo> Query(string databasePath, string query)
    {
        if (Open(databasePath))
        {
            try
            {
                lock (syncer)
                {
                    return Db.Query<UserDbInfo>(query);
                }
            }
            catch
            {
                return new List<UserDbInfo>();
            }
            finally
            {
                Close();
            }
        }
        else
        {
            return new List<UserDbInfo>();
        }
    }
    /// <summary>
    /// There is no try block here, so an exception from CreateTable propagates to the caller.
    /// </summary>
    public static bool CreateTables(string databasePath)
    {
        if (Open(databasePath))
        {
            Db.CreateTable<UserDbInfo>(CreateFlags.None);
            Close();
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Returns false for a missing row, for a failed Open and for a query that throws, because q
    /// stays empty in all three cases.
    /// </summary>
    public static bool existed(string databasePath, int Uniq)
    {
        List<UserDbInfo> q = new List<UserDbInfo>();
        bool existed = false;
        if (Open(databasePath))
        {
            try
            {
                lock (syncer)
                {
                    q = Db.Query<UserDbInfo>("select * from UserDbInfo where Uniq = ?", Uniq);
                }
            }
            catch
            {
                q = new List<UserDbInfo>();
            }
            finally
            {
                Close();
            }
        }
        if (q.Count != 0)
        {
            existed = true;
        }
        else
        {
            existed = false;
        }
        return existed;
    }
    /// <summary>
    /// Returns the Uniq of the first matching row, or -1 if there is none or on failure. With no
    /// ORDER BY, which of several duplicates comes first is up to SQLite.
    /// </summary>
    public static int existed(string databasePath, string cmpName, string userId)
    {
        List<UserDbInfo> q = new List<UserDbInfo>();
        int Uniq = -1;
        if (Open(databasePath))
        {
            try
            {
                lock (syncer)
                {
                    q = Db.Query<UserDbInfo>("select * from UserDbInfo where cmpName = ? and userId = ?", cmpName, userId);
                }
            }
            catch
            {
                q = new List<UserDbInfo>();
            }
            finally
            {
                Close();
            }
        }
        if (q.Count != 0)
        {
            Uniq = q[0].Uniq;
        }
        return Uniq;
    }
    /// <summary>
    /// With sqlite-net, Get throws when no row has that key, so the catch turns a missing row into
    /// null, the same as a failed Open.
    /// </summary>
    public static UserDbInfo Get(string databasePath, int Uniq)
    {
        if (Open(databasePath))
        {
            try
            {
                lock (syncer)
                {
                    return Db.Get<UserDbInfo>(Uniq);
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                Close();
            }
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Returns true whenever Open succeeds, whatever the base Delete&lt;UserDbInfo&gt; call does
    /// with the row.
    /// </summary>
    public static bool Delete(string databasePath, int Uniq)
    {
        if (Open(databasePath))
        {
            Delete<UserDbInfo>(databasePath, Uniq);
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// success means "the table is empty afterwards", not "the DELETE ran". If Execute throws, the
    /// catch checks the table again and can still report true; an exception from that second query
    /// is not caught here.
    /// </summary>
    public static bool DeleteAll(string databasePath)
    {
        bool success = false;
        if (Open(databasePath))
        {
            try
            {
                lock (syncer)
                {
                    Db.Execute("DELETE FROM UserDbInfo");
                }
                var temp = new List<UserDbInfo>();
                lock (syncer)
                {
                    temp = Db.Query<UserDbInfo>("SELECT * FROM UserDbInfo");
                }
                if (temp.Count == 0)
                {
                    success = true;
                }
            }
            catch
            {
                var temp = new List<UserDbInfo>();
                lock (syncer)
                {
                    temp = Db.Query<UserDbInfo>("SELECT * FROM UserDbInfo");
                }
                if (temp.Count == 0)
                {
                    success = true;
                }
            }
            finally
            {
                Close();
            }
        }
        return success;
    }
    public static string dbpath()
    {
        // Builds LocalApplicationData plus "UserDbInfo.db"; CheckNoticeRecord uses it instead of a
        // caller-supplied path.
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UserDbInfo.db");
        return path;
    }
    public static bool CheckNoticeRecord(string DBname, string Company, string User)

    {
        bool tag = false;
        // Only the active company/user pair, as held in WS, is checked; any other pair returns
        // false without touching the database.
        if (Company == WS.currentCompanyName && User == WS.currentUser)
        {
            try
            {
                // Opens its own connection rather than going through Open and the syncer lock; the
                // second argument stores DateTime values as ticks.
                var SQLCon = new SQLiteConnection(dbpath(), true);
                List<UserDbInfo> fUserDbInfo = SQLCon.Query<UserDbInfo>("select * from UserDbInfo where Uuid = ? and cmpName = ? and userId = ? ", DBname, Company, User);
                // Requires exactly one match: zero rows or duplicates both give false. The DBname
                // argument is compared against the Uuid column.
                if (fUserDbInfo.Count == 1)
                {
                    tag = true;
                }
            }
            catch (Exception ex) // If the tables don't exist, query return error
            {
                string SQLextablesERR = ex.Message;
            }
        }
        return tag;
    }
}
#endregion
#region ScanTool

/// <summary>
/// AIM identifiers are three characters, "]" followed by a symbology code and a modifier. For
/// example, "]C1010..." becomes prefix "]C1" and data "010...".
/// </summary>
public class ScannedData
{
    private const string AIMMarker = "]";
    private const int AIMLength = 3;
    private const string GS1DataMatrixAIMID = "]d2";

    private ZXing.Result scanResult;

    private GS1 gs1 = null;

    private ScannedType type = ScannedType.Unknown;

    public enum ScannedType
    {
        Unknown,

        Barcode,

        GS1
    }

    private string prefix = string.Empty;

    public string Prefix
    {
        get { return prefix; }
    }

    private string data = string.Empty;

    public string Data
    {
        get { return data; }
    }

    public ScannedType Type
    {
        get { return type; }
    }

    public GS1 GS1
    {
        get { return gs1; }
    }

    /// <summary>
    /// Order matters: the Android filler has to be stripped before DetectAimID checks whether the
    /// text starts with "]".
    /// </summary>
    public ScannedData(string text)
    {
        text = RemoveAndroidPrefix(text);
        DetectAimID(text);
        DetectComplexCodes();
    }

    private string RemoveAndroidPrefix(string text)
    {
        if (Device.RuntimePlatform == Device.Android)
        {
            if (text.Length > 0)
            {
                // Replace removes every zero-width filler in the text, not only a leading one, so
                // text typed through SearchBarHelper arrives clean.
                return text.Replace(SearchBarHelper.AndroidFiller, string.Empty);
            }
        }

        return text;
    }

    public ScannedData(ZXing.Result result)
    {
        scanResult = result;

        // When no AIM prefix is present, DetectAimID has already copied the whole text into data,
        // which the next lines trim.
        if (!DetectAimID(result.Text))
        {
            if (scanResult.BarcodeFormat == ZXing.BarcodeFormat.DATA_MATRIX)
            {
                // ZXing can report a DataMatrix whose text opens with a GS (0x1D) character. That
                // case is given the GS1 DataMatrix prefix and the GS is dropped, e.g.
                // "\x1D0104..." gives prefix "]d2" and data "0104...". Type stays Unknown unless
                // the GS1 parse succeeds.
                if (scanResult.Text.StartsWith(((char)0x1D).ToString()))
                {
                    prefix = GS1DataMatrixAIMID;
                    data = data.Remove(0, 1);
                }
            }
        }

        DetectComplexCodes();
    }

    private bool DetectAimID(string text)
    {
        bool detected = false;

        if (!string.IsNullOrEmpty(text))
        {
            // Text that starts with "]" but is shorter than three characters, such as "]A", falls
            // to the else branch and is kept whole as data.
            if (text.StartsWith(AIMMarker) && text.Length >= AIMLength)
            {
                prefix = text.Substring(0, AIMLength);
                data = text.Remove(0, AIMLength);
                type = ScannedType.Barcode;
                detected = true;
            }
            else
            {
                data = text;
                detected = false;
            }
        }

        return detected;
    }

    /// <summary>
    /// GS1 parsing is tried only when there is a prefix and GS1.IsGS1 accepts it, so plain text
    /// never produces a GS1 object.
    /// </summary>
    private void DetectComplexCodes()
    {
        if (!string.IsNullOrEmpty(prefix))
        {
            if (GS1.IsGS1(prefix))
            {
                ParseGS1();
            }
        }
    }

    private void ParseGS1()
    {
        var gs1 = new GS1(data);

        // On a failed parse, the GS1 property stays null and Type keeps its earlier value.
        if (gs1.Parse())
        {
            type = ScannedType.GS1;
            this.gs1 = gs1;
        }
    }
}
public class ScannerEventArgs : EventArgs
{
    private ZXing.Result result;
    public ScannerEventArgs(ZXing.Result result)
    {
        this.result = result;
    }

    public ZXing.Result Result
    {
        get { return result; }
    }

    public string ResultText
    {
        get
        {
            // Dereferences result directly, so this property throws if the args were built with a
            // null result.
            return result.Text;
        }
    }

}
class Scanner
{
    public event ScannerEventHandler ScanResult;

    private ContentPage page;
    private TabbedPage tabbedPage;
    private ZXing.Net.Mobile.Forms.ZXingScannerPage scanPage;
    private ZXing.Result result;
    private System.Timers.Timer timer;

    /// <summary>
    /// These static fields are shared by every Scanner instance, so quick-scan state carries over
    /// between scanner pages.
    /// </summary>
    private static bool IsMoved = false;
    private static bool IsQuickScanned = false;

    private static int NotifyCount = 0;

    public bool IsAccelOn { get; set; }
    public bool QuickScan { get; set; }
    public bool isScanning = false;

    public Scanner(ContentPage page)
    {
        this.page = page;
    }

    public Xamarin.Forms.ContentPage ScanPage()
    {
        return scanPage;
    }

    private void Scanner_ScanExit(object sender, bool e)
    {
        // Pop out scanner page
        scanPage.Navigation.PopAsync();
    }

    private void DocuBatchSerial_UpdatedBSQty(object sender, double e)
    {
        if (scanPage != null)
        {
            scanPage.IsAnalyzing = false;
            scanPage.IsScanning = true;
        }
    }

    private void Scanner_ScanDone(object sender, bool e)
    {
        if (scanPage != null)
        {
            scanPage.IsAnalyzing = false;
            scanPage.IsScanning = true;
        }
    }

    /// <summary>
    /// The accelerometer timer is stopped only after subscribers have run, so it keeps ticking from
    /// Scan until the first result is delivered. Exceptions from Stop are swallowed.
    /// </summary>
    protected virtual void OnScanResult(ScannerEventArgs e)
    {
        if (ScanResult != null)
        {
            ScanResult(this, e);
        }

        try
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }
        catch (Exception)
        {
        }
    }

    public ZXing.Result Result
    {
        get
        {
            return result;
        }
    }

    /// <summary>
    /// Each call builds a new scanner page and timer. isScanning is cleared once PushAsync
    /// completes, meaning the page is on the stack, not when scanning ends; it only blocks a second
    /// push while one is still pending.
    /// </summary>
    public async void Scan()
    {
        if (IsAccelOn)
        {
            timer = new System.Timers.Timer();
            timer.Interval = 200;
            timer.Elapsed += GetAccelerometer;
            timer.Start();
        }

        ZXing.Mobile.MobileBarcodeScanningOptions scanOption = new ZXing.Mobile.MobileBarcodeScanningOptions();
        scanOption.UseCode39ExtendedMode = false;
        scanOption.TryHarder = true;
        scanOption.AssumeGS1 = true;
        scanPage = new ZXingScannerPage(scanOption);

        scanPage.Appearing += ScanPage_Appearing;

        scanPage.OnScanResult += ScanPage_OnScanResult;

        if (!isScanning)
        {
            isScanning = true;
            if (page != null)
            {
                await page.Navigation.PushAsync(scanPage);
            }
            else if (tabbedPage != null)
            {
                await tabbedPage.Navigation.PushAsync(scanPage);
            }
            isScanning = false;
        }
    }

    /// <summary>
    /// IsAnalyzing is used as a busy flag: while it is true, ScanPage_OnScanResult ignores results.
    /// This handler, Scanner_ScanDone and DocuBatchSerial_UpdatedBSQty reset it and restart the
    /// camera.
    /// </summary>
    private void ScanPage_Appearing(object sender, EventArgs e)
    {
        scanPage.IsAnalyzing = false;
        scanPage.IsScanning = true;
    }

    private void ScanPage_OnScanResult(ZXing.Result result)
    {
        if (page != null)
        {
            // Results that arrive while a modal page covers the host are dropped, so a dialog
            // opened by a subscriber is not interrupted by more scans.
            if (page.Navigation.ModalStack.Count > 0)
            {
                return;
            }
        }
        else if (tabbedPage != null)
        {
            if (tabbedPage.Navigation.ModalStack.Count > 0)
            {
                return;
            }
        }

        if (scanPage.IsAnalyzing)
        {
            return;
        }

        // The camera is stopped before the result is stored; only the normal branch pops the page,
        // while the quick-scan branch leaves it in place.
        Device.BeginInvokeOnMainThread(() => {
            scanPage.IsScanning = false;
        });
        this.result = result;
        Device.BeginInvokeOnMainThread(async () => {
            if (!QuickScan)
            {
                // Pop out scanner page
                if (page != null)
                {
                    await page.Navigation.PopAsync();
                }
                else if (tabbedPage != null)
                {
                    await tabbedPage.Navigation.PopAsync();
                }

                OnScanResult(new ScannerEventArgs(result));

            }
            else
            {
                // In quick-scan mode, one result is accepted and then IsQuickScanned and
                // IsAnalyzing block the rest. IsQuickScanned is cleared later by FinishNotify or
                // by detected movement in GetAccelerometer.
                if (!IsQuickScanned)
                {
                    IsQuickScanned = true;
                    scanPage.IsAnalyzing = true;

                    var notificator = DependencyService.Get<Plugin.Toasts.IToastNotificator>();
                    var options = new Plugin.Toasts.NotificationOptions()
                    {
                        Title = "Scanned",
                        Description = result.Text,
                        ClearFromHistory = true
                    };
                    notificator.Notify(FinishNotify, options);
                    NotifyCount += 1;
                    OnScanResult(new ScannerEventArgs(result));

                    IsMoved = false;



                }
            }
        });

    }

    /// <summary>
    /// Each toast decrements the counter. The flag resets only when the last outstanding toast ends
    /// as Clicked or ApplicationHidden. For example, with two toasts, the first ending leaves the
    /// count at 1 and changes nothing, and a click on the second brings it to 0 and resets. Any
    /// other ending leaves IsQuickScanned set.
    /// </summary>
    void FinishNotify(Plugin.Toasts.INotificationResult obj)
    {
        NotifyCount -= 1;
        if (NotifyCount <= 0)
        {
            if (obj.Action == Plugin.Toasts.NotificationAction.Clicked || obj.Action == Plugin.Toasts.NotificationAction.ApplicationHidden)
            {
                IsQuickScanned = false;
            }
        }
    }

    private static void GetAccelerometer(object sender, System.Timers.ElapsedEventArgs e)
    {
        if (Plugin.DeviceSensors.CrossDeviceSensors.Current.Accelerometer.IsSupported)
        {
            Plugin.DeviceSensors.CrossDeviceSensors.Current.Accelerometer.OnReadingChanged +=
                (s, a) =>
               {
                   // Do nothing, just to enable sensor
               };

            Plugin.DeviceSensors.CrossDeviceSensors.Current.Accelerometer.StartReading(-1);
            var reading = Plugin.DeviceSensors.CrossDeviceSensors.Current.Accelerometer.LastReading;
            // This is the magnitude of the reading. For example, (0, 0, 9.8) gives 9.8, which
            // counts as not moved, while (8, 8, 9.8) gives sqrt(64 + 64 + 96.04) ≈ 14.97, which is
            // above 13 and counts as moved.
            double totalAcceleration = Math.Sqrt(Math.Pow(Math.Abs(reading.X), 2) + Math.Pow(Math.Abs(reading.Y), 2) + Math.Pow(Math.Abs(reading.Z), 2));
            Console.WriteLine(totalAcceleration);
            IsMoved = (totalAcceleration > 13);
            // Movement clears IsQuickScanned so the next quick-scan result is accepted; without
            // movement the flag keeps its value.
            IsQuickScanned = !IsMoved && IsQuickScanned;
        }
    }
}
class SearchBarHelper
{
    public static string AndroidFiller = "\u200B";
    private const string CarriageReturn = "\n";

    public event SearchBarHelperEventHandler Completed;

    SearchBar searchBar;

    public SearchBarHelper(SearchBar searchBar)
    {
        this.searchBar = searchBar;
        this.searchBar.TextChanged += SearchBar_TextChanged;

        this.searchBar.Focused += SearchBar_Focused;
    }

    /// <summary>
    /// The handler is detached while the filler is assigned, so setting it does not run
    /// SearchBar_TextChanged.
    /// </summary>
    private void SearchBar_Focused(object sender, FocusEventArgs e)
    {
        if (Device.RuntimePlatform == Device.Android)
        {
            if (string.IsNullOrEmpty(searchBar.Text))
            {
                //If the SearchBar has no text, 
                // then assign it the "filler" which 
                // is an invisible character
                searchBar.TextChanged -= SearchBar_TextChanged;
                searchBar.Text = AndroidFiller;
                searchBar.TextChanged += SearchBar_TextChanged;
            }
        }
    }

    public SearchBar SearchBar
    {
        get
        {
            return searchBar;
        }
    }
    protected virtual void OnCompleted(SearchBarHelperEventArgs e)
    {
        if (Completed != null)
        {
            Completed(this, e);
        }
    }

    private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
    {
        string text = searchBar.Text;
        if (!string.IsNullOrEmpty(text))
        {
            // Assigning the trimmed text fires TextChanged again, which stops once no newline is
            // left. "abc\n\n" therefore becomes "abc\n" and then "abc", and Completed is raised
            // twice. Any Android filler is still in the text passed to Completed.
            if (text.EndsWith(CarriageReturn))
            {
                //Remove carriage return (some scanners send it)
                text = text.Remove(text.Length - 1);

                Device.BeginInvokeOnMainThread(() => {
                    searchBar.Text = text;
                    OnCompleted(new SearchBarHelperEventArgs(text));
                });
            }
        }
    }
}
public class SearchBarHelperEventArgs : EventArgs
{
    private string text;

    public string Text
    {
        get { return text; }
    }

    public SearchBarHelperEventArgs(string text)
    {
        this.text = text;
    }
}
#endregion
}
