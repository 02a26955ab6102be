// Stand-in for Android.OS, Android.Net, Android.Database and Android.Provider: bundles, build version,
// StrictMode, the public Downloads folder (a folder in the stand-in's data folder), URIs, and the
// contacts provider (read from contacts.csv in the data folder).
using System.Collections.Generic;

namespace Android.OS
{
    public partial interface IParcelable : Android.Runtime.IJavaObject { }

    public partial class Bundle
    {
        internal object this[string key]
        {
            get => values.TryGetValue(key, out var v) ? v : null;
            set => values[key] = value;
        }

        internal IEnumerable<KeyValuePair<string, object>> Entries => values;
    }

    public enum BuildVersionCodes { O = 26 }

    public static partial class Build
    {
        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }

    public sealed partial class StrictMode : Java.Lang.Object
    {
        public static void SetVmPolicy(VmPolicy policy) { }

        public sealed partial class VmPolicy : Java.Lang.Object
        {
            public sealed partial class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
                public Builder DetectFileUriExposure() => this;
            }
        }
    }

    public partial class Environment : Java.Lang.Object
    {
        public const string DirectoryDownloads = "Downloads";
        public static string ExternalStorageState => "mounted";

        /// <summary>The folder of that name in the stand-in's data folder, created if missing.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = System.IO.Path.Combine(StandInData.Folder, type);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;
        internal Uri(string text, string path) { this.text = text; Path = path; }

        public virtual string Path { get; }

        public static Uri Parse(string uriString)
        {
            System.Uri u;
            return new Uri(uriString, System.Uri.TryCreate(uriString, System.UriKind.Absolute, out u)
                ? System.Uri.UnescapeDataString(u.AbsolutePath) : uriString);
        }

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath, file.AbsolutePath);

        public override string ToString() => text;
    }
}

namespace Android.Database
{
    public partial interface ICursor : Android.Runtime.IJavaObject
    {
        bool MoveToFirst();
        bool MoveToNext();
        string GetString(int columnIndex);
        int GetColumnIndex(string columnName);
    }

    /// <summary>A cursor over rows held in memory.</summary>
    internal sealed class ListCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<string[]> rows;
        int position = -1;

        public ListCursor(string[] columns, List<string[]> rows) { this.columns = columns; this.rows = rows; }

        public bool MoveToFirst() { position = 0; return rows.Count > 0; }
        public bool MoveToNext() => ++position < rows.Count;
        public string GetString(int columnIndex) => rows[position][columnIndex];
        public int GetColumnIndex(string columnName) => System.Array.IndexOf(columns, columnName);
    }
}

namespace Android.Provider
{
    public sealed partial class ContactsContract : Java.Lang.Object
    {
        public sealed partial class CommonDataKinds : Java.Lang.Object
        {
            public sealed partial class Phone : Java.Lang.Object
            {
                public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/data/phones");
                public const string Number = "data1";
            }
        }

        public sealed partial class Contacts : Java.Lang.Object
        {
            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
            }
        }

        /// <summary>
        /// The phone's contacts: contacts.csv in the data folder, one contact a line, "name,number"
        /// (the number is what follows the last comma; blank lines are skipped). No file, no contacts.
        /// </summary>
        internal static Android.Database.ICursor QueryPhones(string[] projection)
        {
            var rows = new List<string[]>();
            var file = System.IO.Path.Combine(StandInData.Folder, "contacts.csv");
            if (System.IO.File.Exists(file))
            {
                foreach (var line in System.IO.File.ReadAllLines(file))
                {
                    if (line.Trim().Length == 0) continue;
                    int comma = line.LastIndexOf(',');
                    var contact = new Dictionary<string, string>
                    {
                        [Contacts.InterfaceConsts.Id] = (rows.Count + 1).ToString(),
                        [Contacts.InterfaceConsts.DisplayName] = comma < 0 ? line.Trim() : line.Substring(0, comma).Trim(),
                        [CommonDataKinds.Phone.Number] = comma < 0 ? "" : line.Substring(comma + 1).Trim(),
                    };
                    rows.Add(System.Array.ConvertAll(projection, c => contact.TryGetValue(c, out var v) ? v : null));
                }
            }
            return new Android.Database.ListCursor(projection, rows);
        }
    }
}
