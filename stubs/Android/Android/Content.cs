// Stand-in for Android.Content (Context, Intent, ContentResolver), Android.Content.PM and
// Android.Content.Res. Starting an activity records the intent as a line of intents.log in the
// stand-in's data folder: there is no other app to hand it to.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content.PM
{
    [System.Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum ScreenOrientation { Unspecified = -1, Portrait = 1, UserLandscape = 11 }

    public enum LaunchMode { SingleTop = 1 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object { }
}

namespace Android.Content
{
    [System.Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearWhenTaskReset = 0x80000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
    }

    public abstract partial class Context
    {
        public const string NotificationService = "notification";

        public virtual Res.Resources Resources { get; } = new Res.Resources();
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == NotificationService ? Android.App.NotificationManager.Instance : null;

        /// <summary>Records the intent in intents.log ("StartActivity " and the intent).</summary>
        public virtual void StartActivity(Intent intent) => StandInData.Log("intents.log", "StartActivity " + intent);
    }

    public partial class ContentResolver : Java.Lang.Object
    {
        /// <summary>The phone contacts (contacts.csv) for the phones URI; an empty cursor for any other.</summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
            uri?.ToString() == Android.Provider.ContactsContract.CommonDataKinds.Phone.ContentUri.ToString()
                ? Android.Provider.ContactsContract.QueryPhones(projection)
                : new Android.Database.ListCursor(projection, new List<string[]>());
    }

    public partial class Intent : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly string action;
        readonly System.Type component;
        string type;
        Android.Net.Uri data;
        ActivityFlags flags;
        Android.OS.Bundle extras;

        public Intent(string action) { this.action = action; }
        public Intent(Context packageContext, System.Type type) { component = type; }

        /// <summary>Null when nothing was put, as on Android.</summary>
        public virtual Android.OS.Bundle Extras => extras;

        Intent Put(string name, object value)
        {
            (extras ?? (extras = new Android.OS.Bundle()))[name] = value;
            return this;
        }

        public virtual Intent PutExtra(string name, bool value) => Put(name, value);
        public virtual Intent PutExtra(string name, string value) => Put(name, value);
        public virtual Intent PutExtra(string name, string[] value) => Put(name, value);
        public virtual Intent PutParcelableArrayListExtra(string name, IList<Android.OS.IParcelable> value) => Put(name, value);
        public virtual Android.OS.IParcelable GetParcelableExtra(string name) => extras?[name] as Android.OS.IParcelable;

        public virtual Intent SetType(string type) { this.type = type; return this; }
        public virtual Intent SetFlags(ActivityFlags flags) { this.flags = flags; return this; }
        public virtual Intent AddFlags(ActivityFlags flags) { this.flags |= flags; return this; }
        public virtual Intent SetDataAndType(Android.Net.Uri data, string type) { this.data = data; this.type = type; return this; }

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);

        /// <summary>
        /// "action | type=... | data=... | component=... | flags=... | extra=value | ...", parts that
        /// are unset left out; a list is [a, b], an intent inside {...}.
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (action != null) parts.Add(action);
            if (type != null) parts.Add("type=" + type);
            if (data != null) parts.Add("data=" + data);
            if (component != null) parts.Add("component=" + component.FullName);
            if (flags != 0) parts.Add("flags=" + flags);
            if (extras != null)
                parts.AddRange(extras.Entries.Select(e => e.Key + "=" + Show(e.Value)));
            return string.Join(" | ", parts);
        }

        static string Show(object value) =>
            value is Intent i ? "{" + i + "}"
            : value is IEnumerable list && !(value is string) ? "[" + string.Join(", ", list.Cast<object>()) + "]"
            : value is bool b ? (b ? "true" : "false")
            : value?.ToString();
    }
}
