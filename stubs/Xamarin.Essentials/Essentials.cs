// Stand-in for Xamarin.Essentials (the served package's portable build throws NotImplementedInReferenceAssembly
// on this host): the members 002 names.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        /// <summary>The installed app's version: here the version of the program that runs it.</summary>
        public static string CurrentVersion => (Assembly.GetEntryAssembly() ?? typeof(VersionTracking).Assembly).GetName().Version.ToString();
    }

    /// <summary>Named by an alias in PendingDetails.Post; nothing calls it.</summary>
    public static class Connectivity
    {
    }
}
