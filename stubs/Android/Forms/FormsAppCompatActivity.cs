// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity, the activity the app derives from:
// LoadApplication hands the app to the headless platform and starts it as Android would after OnCreate.
// Also the entry through which the Host runs an activity's OnCreate, as Android does.
using Xamarin.Forms;

namespace Android.App
{
    public partial class Activity
    {
        /// <summary>What Android does to create the activity: runs its OnCreate.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>Kept only: the Host's screen has no orientation.</summary>
        public global::Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }

        /// <summary>No Android views exist here: null.</summary>
        public T FindViewById<T>(int id) where T : global::Android.Views.View => null;

        public void SetSupportActionBar(global::AndroidX.AppCompat.Widget.Toolbar toolbar) { }

        /// <summary>Makes the app Application.Current and, once OnCreate has returned (Android's OnStart),
        /// sends it Start; the platform then shows its MainPage (HeadlessPlatform.Sync).</summary>
        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            MainLoop.Main.Post(_ => application.SendStart(), null);
        }
    }
}
