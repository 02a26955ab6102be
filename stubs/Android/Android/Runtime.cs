// Stand-in for Android.Runtime (the Java interop layer of Mono.Android) and the Android.Manifest permission names.
namespace Android.Runtime
{
    public partial interface IJavaObject : System.IDisposable { }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [System.AttributeUsage(System.AttributeTargets.Parameter | System.AttributeTargets.ReturnValue | System.AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : System.Attribute { }

    public static partial class Extensions
    {
        /// <summary>There is no Java side: the object already is the .NET object, so this is a cast.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)instance;
    }

    public static partial class ResourceIdManager
    {
        /// <summary>Resource ids are the constants of the generated Resource class; nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android
{
    public sealed partial class Manifest
    {
        public static partial class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothPrivileged = "android.permission.BLUETOOTH_PRIVILEGED";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteContacts = "android.permission.WRITE_CONTACTS";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    /// <summary>
    /// The stand-in's data folder, where device features keep their files: the SALESANYWHERE_DATA
    /// environment variable (the Host sets it), else SalesAnywhere under the temp folder.
    /// </summary>
    internal static class StandInData
    {
        static readonly object gate = new object();

        public static string Folder
        {
            get
            {
                var folder = System.Environment.GetEnvironmentVariable("SALESANYWHERE_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SalesAnywhere");
                System.IO.Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Appends one line (line breaks inside it written as \n) to a file in the data folder.</summary>
        public static void Log(string fileName, string line)
        {
            lock (gate)
                System.IO.File.AppendAllText(System.IO.Path.Combine(Folder, fileName),
                    line.Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n") + "\n");
        }
    }
}
