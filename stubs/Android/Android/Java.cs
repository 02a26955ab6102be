// Stand-in for the Java class library types that 001_SalesAnywhereDroid calls (java.lang.String,
// java.io.File, java.util.Locale and UUID), mapped onto .NET.
namespace Java.Lang
{
    public partial interface ICharSequence : Android.Runtime.IJavaObject { }

    public sealed partial class String : Object, ICharSequence
    {
        readonly string value;
        public String(string s) { value = s; }
        public override string ToString() => value;
    }
}

namespace Java.IO
{
    /// <summary>A path on this machine's file system.</summary>
    public partial class File : Java.Lang.Object
    {
        readonly string path;
        public File(string path) { this.path = path; }
        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public bool SetReadable(bool readable) => System.IO.File.Exists(AbsolutePath);
    }
}

namespace Java.Util
{
    public sealed partial class Locale : Java.Lang.Object
    {
        readonly string name;
        Locale(string name) { this.name = name; }
        /// <summary>The current .NET culture in Android's spelling (en_US); en_US when it is the invariant culture.</summary>
        public static Locale Default
        {
            get
            {
                var n = System.Globalization.CultureInfo.CurrentCulture.Name;
                return new Locale(string.IsNullOrEmpty(n) ? "en_US" : n.Replace('-', '_'));
            }
        }
        public override string ToString() => name;
    }

    public sealed partial class UUID : Java.Lang.Object
    {
        readonly System.Guid value;
        UUID(System.Guid value) { this.value = value; }
        public static UUID FromString(string s) => new UUID(System.Guid.Parse(s));
        public override string ToString() => value.ToString();
    }
}
