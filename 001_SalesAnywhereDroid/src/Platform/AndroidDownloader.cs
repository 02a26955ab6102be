/*
 * Downloads a URL into the device's public Downloads folder with WebClient and reports the outcome
 * through OnFileDownloaded with a success flag. The saved name is DefineFileName when set,
 * otherwise the last segment of the URL. Failures that the await throws are caught and reported as
 * false instead of being rethrown, and the WebClient completion handler reports true or false from
 * the error it carries.
 */
using System;
using Android.OS;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using SalesAnywhere.Interface;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using System.ComponentModel;
using Android.Media;

namespace SalesAnywhere.Droid.Platform
{
    public class AndroidDownloader : IDownloader
    {
        public Exception exception = null;
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;
        #region DefineFileName
        /// <summary>
        /// When non-null, this replaces the name taken from the URL, and it stays in effect for
        /// later downloads until it is cleared.
        /// </summary>
        public string DefineFileName
        {
            get;
            set;
        }
        #endregion
        public async Task DownloadFile(string url)
        {
            try
            {
                var webClient = new WebClient();
                webClient.DownloadFileCompleted += Completed;
                string fileName;
                if (DefineFileName != null)
                {
                    fileName = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, DefineFileName);
                }
                else
                {
                    fileName = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, Path.GetFileName(url));
                }
                // A malformed url makes new Uri throw, and the catch below reports that as a
                // failed download.
                await webClient.DownloadFileTaskAsync(new Uri(url), fileName);
            }
            catch (Exception)
            {

                // The exception is swallowed, so a caller awaiting DownloadFile finishes normally
                // and learns of the failure only from the event.
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(false));
                }
            }
        }

        /// <summary>
        /// Reports success unless the completion arguments carry an error.
        /// </summary>
        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(false));
                }
            }
            else
            {
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(true));
                }
            }
        }
    }
}
