// Stand-in for Android.App: activities, the application, and notifications. A notification that is
// shown is recorded as a line of notifications.log in the stand-in's data folder.
namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : System.Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed partial class ApplicationAttribute : System.Attribute { }

    public partial class Activity
    {
        /// <summary>The activity that is created is the app's context (Application.Context).</summary>
        public Activity() { Application.Context = this; }

        /// <summary>The launcher's intent: action MAIN, no extras.</summary>
        public virtual Android.Content.Intent Intent { get; set; } = new Android.Content.Intent(Android.Content.Intent.ActionMain);

        /// <summary>Records the intent in intents.log ("StartActivityForResult(code) " and the intent); no result comes back.</summary>
        public virtual void StartActivityForResult(Android.Content.Intent intent, int requestCode) =>
            StandInData.Log("intents.log", "StartActivityForResult(" + requestCode + ") " + intent);

        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Android.Content.Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        protected virtual void OnNewIntent(Android.Content.Intent intent) { }

        /// <summary>Android hands the running activity a new intent (a tapped notification).</summary>
        public void PerformNewIntent(Android.Content.Intent intent) => OnNewIntent(intent);
    }

    public partial class Application : Android.Content.Context
    {
        public Application(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        /// <summary>The app's context: the activity the Host created.</summary>
        public static Android.Content.Context Context { get; set; }

        public virtual void OnCreate() { }
    }

    public partial class Notification : Java.Lang.Object
    {
        internal string Title, Text;
        internal PendingIntent ContentIntent;
    }

    public enum NotificationImportance { Default = 3 }

    [System.Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2 }

    [System.Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, UpdateCurrent = 0x08000000 }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance) { }
        public string Description { get; set; }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        public virtual void CancelAll() { }

        /// <summary>Records the notification in notifications.log: id, title and text, tab-separated.</summary>
        public virtual void Notify(int id, Notification notification)
        {
            StandInData.Log("notifications.log", id + "\t" + notification.Title + "\t" + notification.Text);
            LastContentIntent = notification.ContentIntent?.Intent;
        }

        /// <summary>The intent the last notification starts when the user taps it (the Host's push command).</summary>
        public static Android.Content.Intent LastContentIntent { get; set; }

        public virtual void CreateNotificationChannel(NotificationChannel channel) { }
    }

    public sealed partial class PendingIntent : Java.Lang.Object
    {
        internal Android.Content.Intent Intent;
        public static PendingIntent GetActivity(Android.Content.Context context, int requestCode, Android.Content.Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
    }
}
