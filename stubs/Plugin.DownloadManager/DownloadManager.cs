// Stand-in for Plugin.DownloadManager (package not served here): only the setting the Android head makes,
// PathNameForDownloadedFile (where a downloaded file is saved). The app's own AndroidDownloader does the
// downloads, so nothing here downloads.
using System;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager.Abstractions
{
    public interface IDownloadFile
    {
        string Url { get; }
    }
}

namespace Plugin.DownloadManager
{
    public class DownloadManagerStandIn
    {
        public Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }
    }

    public static class CrossDownloadManager
    {
        public static DownloadManagerStandIn Current { get; } = new DownloadManagerStandIn();
    }
}
