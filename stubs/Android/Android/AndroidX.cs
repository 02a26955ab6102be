// Stand-in for the AndroidX support libraries (core, appcompat): permissions (always granted),
// FileProvider content URIs, notification building, and the toolbar view.
namespace AndroidX.Core.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        /// <summary>Every permission is granted here.</summary>
        public static Android.Content.PM.Permission CheckSelfPermission(Android.Content.Context context, string permission) =>
            Android.Content.PM.Permission.Granted;
    }

    public partial class FileProvider : Java.Lang.Object
    {
        /// <summary>content://AUTHORITY/FULL-PATH; its Path is the file's full path.</summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file) =>
            new Android.Net.Uri("content://" + authority + file.AbsolutePath, file.AbsolutePath);
    }
}

namespace AndroidX.Core.App
{
    public partial class ActivityCompat : Java.Lang.Object
    {
        /// <summary>Grants all of them at once: the activity gets its result straight away.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            activity.OnRequestPermissionsResult(requestCode, permissions,
                System.Array.ConvertAll(permissions, p => Android.Content.PM.Permission.Granted));
    }

    public partial class NotificationCompat : Java.Lang.Object
    {
        public partial class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification notification = new Android.App.Notification();

            public Builder(Android.Content.Context context, string channelId) { }
            public Builder SetContentIntent(Android.App.PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            /// <summary>
            /// The icons, defaults and auto-cancel flag are ignored in this stub, while the
            /// AndroidX builder keeps them for the notification it builds.
            /// </summary>
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetDefaults(int defaults) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            /// <summary>
            /// Each call returns the same Notification object in this stub, while the AndroidX
            /// builder builds a new one on each call.
            /// </summary>
            public Android.App.Notification Build() => notification;
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public partial class Toolbar : Android.Views.View
    {
        public Toolbar(Android.Content.Context context) : base(context) { }
    }
}
