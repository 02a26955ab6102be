using System.IO;
using SalesAnywhere.Interface;

namespace SalesAnywhere.Droid.Platform
{
    /// <summary>
    /// Gives the local path of a downloaded file: AndroidDownloader saves into the public Downloads
    /// folder, so a file name maps to that folder.
    /// </summary>
    public class FileStore : IFileStore
    {
        public string GetFilePath(string fileName)
        {
            return Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, fileName);
        }
    }
}
