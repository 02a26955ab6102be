/*
 * Event data carrying a single flag that tells handlers whether a file was saved.
 */
using System;

namespace SalesAnywhere.Interface
{
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved;
        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }
    }
}
