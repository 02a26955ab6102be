// Stand-in for the core Android and Java types that 001_SalesAnywhereDroid builds on (Mono.Android is not
// available off a device). Classes are partial so that other files of this stand-in can add the members
// that 001 calls.
namespace Java.Lang
{
    public partial class Object : System.IDisposable, Android.Runtime.IJavaObject
    {
        public virtual void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Android.OS
{
    /// <summary>A key/value bundle, as Android hands to OnCreate.</summary>
    public partial class Bundle : Java.Lang.Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public void PutString(string key, string value) => values[key] = value;
    }
}

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
    }
}

namespace Android.App
{
    public partial class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
    }
}

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatActivity : Android.App.Activity
    {
    }
}
