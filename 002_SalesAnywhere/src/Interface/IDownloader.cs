/*
 * Contract for downloading a file from a URL, with a settable file name and a completion event.
 */
using System;
using System.Threading.Tasks;

namespace SalesAnywhere.Interface
{
    public interface IDownloader
    {
        string DefineFileName { get; set; }

        event EventHandler<DownloadEventArgs> OnFileDownloaded;

        Task DownloadFile(string url);
    }

}
