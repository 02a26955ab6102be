/*
 * The app's single launcher activity. It initialises Xamarin.Forms and its plugins, registers the
 * Android implementations with DependencyService, requests runtime permissions, and loads App. It
 * also hosts platform callbacks that other code depends on. Card.io results arrive in
 * OnActivityResult and go to InfoShareHelper for CardService. Intents carrying title, body and tag
 * extras go to the registered notification manager. Pages switch orientation through
 * MessagingCenter messages.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;


using AndroidX.Core.Content;

using AndroidX.Core.App;

using SalesAnywhere;
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Webkit;
using System.IO;
using SalesAnywhere.Views.OE;
using Android.Net;

using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Forms;

using FFImageLoading.Forms.Platform;
using System.Linq;

namespace SalesAnywhere.Droid
{
    /// <summary>
    /// ConfigurationChanges keeps the activity alive through rotation instead of recreating it.
    /// SingleTop sends a notification tap to OnNewIntent while this activity is on top. The
    /// Portrait orientation set here is replaced later in OnCreate.
    /// </summary>
    [Activity(Label = "SalesAnywhere", Icon = "@mipmap/Icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Layouts that the Forms activity uses for its tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            var builder = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(builder.Build());
            builder.DetectFileUriExposure();

            base.OnCreate(savedInstanceState);

            // Essentials must be initialised before its APIs are used. Permission results are
            // forwarded to it in OnRequestPermissionsResult.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Sets up the download file path and registers the file services before Forms is
            // initialised.
            Download();
            // These registrations happen before LoadApplication, so App code can resolve them. The
            // notification manager registered here is the one CreateNotificationFromIntent
            // retrieves.
            DependencyService.Register<SalesAnywhere.Droid.Platform.UserContactsService>();
            DependencyService.Register<SalesAnywhere.Droid.WebService>();
            DependencyService.Register<SalesAnywhere.Droid.Platform.AndroidDownloader>();
            DependencyService.Register<SalesAnywhere.Droid.Platform.AndroidBlueToothService>();
            DependencyService.Register<SalesAnywhere.Droid.CardService>();
            DependencyService.Register<SalesAnywhere.Droid.AndroidNotificationManager>();

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this, savedInstanceState);

            CachedImageRenderer.Init(true);
            Xamarin.Forms.FormsMaterial.Init(this, savedInstanceState);

            // Each flag is true when the permission has not been granted yet.
            var cameraNeedsPermission = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted;
            var writeNeedsPermission = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted;
            var readNeedsPermission = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted;

            var bleNeedsPermission = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.BluetoothPrivileged) != Android.Content.PM.Permission.Granted;
            var bluetoothNeedsPermission = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Bluetooth) != Android.Content.PM.Permission.Granted;
            var locationNeedsPermission = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted;
            var locationCoarseNeedsPermission = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted;
            var BluetoothAdminNeedsPermission = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.BluetoothAdmin) != Android.Content.PM.Permission.Granted;

            var WriteContactsNeedsPermission = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteContacts) != Android.Content.PM.Permission.Granted;
            var ReadContactsNeedsPermission = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadContacts) != Android.Content.PM.Permission.Granted;

            // If even one permission is missing, the whole list is requested at once with request
            // code 100. The request does not block, so loading continues and the answers come
            // later.
            if (cameraNeedsPermission || writeNeedsPermission || readNeedsPermission || bleNeedsPermission || bluetoothNeedsPermission || locationNeedsPermission
                || locationCoarseNeedsPermission || BluetoothAdminNeedsPermission || WriteContactsNeedsPermission || ReadContactsNeedsPermission)
            {
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Camera
                    , Android.Manifest.Permission.WriteExternalStorage
                    , Android.Manifest.Permission.ReadExternalStorage
                    , Android.Manifest.Permission.AccessCoarseLocation
                    , Android.Manifest.Permission.BluetoothAdmin
                    , Android.Manifest.Permission.AccessFineLocation
                    , Android.Manifest.Permission.Bluetooth
                    , Android.Manifest.Permission.BluetoothPrivileged
                    , Android.Manifest.Permission.ReadContacts
                    , Android.Manifest.Permission.WriteContacts
                 }, 100);
            }


            // After loading, orientation is freed from the Portrait declared in the attribute.
            LoadApplication(new App());
            this.RequestedOrientation = ScreenOrientation.Unspecified;
            // PosPage and SalesHistoryPage each send the same two messages. allowLandScapePortrait
            // locks the screen to landscape, and preventLandScape returns it to unspecified.
            MessagingCenter.Subscribe<SalesAnywhere.Views.OE.PosPage>(this, "allowLandScapePortrait", (sender) =>
            {
                // UserLandscape allows either landscape direction, following the user's rotation
                // setting.
                this.RequestedOrientation = ScreenOrientation.UserLandscape;
            });

            MessagingCenter.Subscribe<SalesAnywhere.Views.OE.PosPage>(this, "preventLandScape", (sender) =>
            {
                this.RequestedOrientation = ScreenOrientation.Unspecified;
            });


            MessagingCenter.Subscribe<SalesAnywhere.Views.OE.SalesHistoryPage>(this, "allowLandScapePortrait", (sender) =>
            {
                this.RequestedOrientation = ScreenOrientation.UserLandscape;
            });

            MessagingCenter.Subscribe<SalesAnywhere.Views.OE.SalesHistoryPage>(this, "preventLandScape", (sender) =>
            {
                this.RequestedOrientation = ScreenOrientation.Unspecified;
            });

            // Handles a launch caused by tapping a notification that carries title, body and tag
            // extras.
            CreateNotificationFromIntent(Intent);

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);


            // Icons for the notifications that the Firebase plugin displays itself.
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.IconResource = Resource.Drawable.butterfly;
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.LargeIconResource = Resource.Drawable.butterfly;
            // Lets the plugin process any push data carried in the launch intent.
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.ProcessIntent(this, Intent);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data); 


            // Null data is treated as a cancelled scan, and any earlier CardInfo is kept.
            if (data != null)
            {
                // GetParcelableExtra returns a Java object, so JavaCast is needed to reach the
                // bound CreditCard type.
                InfoShareHelper.Instance.CardInfo = data.GetParcelableExtra(Card.IO.CardIOActivity.ExtraScanResult).JavaCast<Card.IO.CreditCard>();
            }
            else
            {
                Console.WriteLine("Scanning Canceled!");
            }
        }

        public void Download()
        {
            // Saves a download under the last segment of its URL path in the public Downloads
            // folder. For example, a path of /files/report.pdf becomes Downloads/report.pdf. A
            // path ending in / gives an empty name, so the result is the Downloads folder itself.
            CrossDownloadManager.Current.PathNameForDownloadedFile = file =>
            {
                var fileName = Android.Net.Uri.Parse(file.Url).Path.Split(new char[] { '/' }).Last();
                return Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, fileName);
            };

            DependencyService.Register<SalesAnywhere.Droid.Platform.FileStore>();
            DependencyService.Register<SalesAnywhere.Droid.Platform.Share>();
            DependencyService.Register<SalesAnywhere.Droid.Platform.OpenFile>();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passing results to Essentials lets its pending permission requests complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // With SingleTop, a notification tap while the activity is on top arrives here and is
            // handled the same way as in OnCreate.
            CreateNotificationFromIntent(intent);
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.ProcessIntent(this, intent);
        }

        void CreateNotificationFromIntent(Intent intent)
        {
            // Any intent with extras reaches ReceiveNotification. Keys that are missing come
            // through as null strings.
            if (intent?.Extras != null)
            {
                string title = intent.Extras.GetString("title");
                string body = intent.Extras.GetString("body");
                string tag = intent.Extras.GetString("tag");
                DependencyService.Get<Interface.INotificationManager>().ReceiveNotification(title, body, tag);
            }
        }
    }
}
