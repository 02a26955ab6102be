/*
 * Builds an ACTION_SEND_MULTIPLE intent that carries files as FileProvider content URIs together
 * with a recipient, subject and body text, then launches a chooser from the application context.
 * Files that cannot be turned into URIs are left out without notice. The returned task is already
 * complete when the chooser is started.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Java.IO;
using SalesAnywhere.Interface;
using System.Collections.Generic;
using System.Threading.Tasks;
using File = Java.IO.File;

namespace SalesAnywhere.Droid.Platform
{
    public class Share : IShare
    {
        /// <summary>
        /// The application context is captured once at construction and used both for the URIs and
        /// to start the chooser.
        /// </summary>
        private readonly Context _context;

        public Share()
        {
            _context = Application.Context;
        }

        public ActivityFlags FLAG_GRANT_READ_URI_PERMISSION { get; private set; }
        public ActivityFlags FLAG_GRANT_WRITE_URI_PERMISSION { get; private set; }

        /// <summary>
        /// title heads the chooser, message becomes the subject and MainContent the body. A null
        /// filePaths makes the foreach throw.
        /// </summary>
        public Task Show(string title, string message, string MainContent,string Customer_Email, List<string> filePaths)
        {
            var AttachmentMail = string.Empty;
            Intent intent = new Intent(Intent.ActionSendMultiple);
            // Every attachment is sent as application/pdf, whatever its actual type.
            intent.SetType("application/pdf");
            var uris = new List<IParcelable>();
            foreach (var filePath in filePaths)
            {
                File file = new File(filePath);
                Android.Net.Uri uri = null;
                try
                {
                    // A path that FileProvider rejects is dropped, and the remaining files are
                    // still attached.
                    uri = AndroidX.Core.Content.FileProvider.GetUriForFile(_context, "com.SalesAnywhere.fileprovider", file);
                    uris.Add(uri);
                }
                catch (Exception e)
                {

                }

            }
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            intent.PutExtra(Intent.ExtraEmail, new string[] { Customer_Email ?? string.Empty });
            intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
            // This ExtraText is replaced two lines below, so the body ends up as MainContent, or
            // empty when MainContent is null.
            intent.PutExtra(Intent.ExtraText, string.Empty);
            intent.PutExtra(Intent.ExtraSubject, message ?? string.Empty);
            intent.PutExtra(Intent.ExtraText, MainContent ?? string.Empty);

            Intent chooserIntent = Intent.CreateChooser(intent, title ?? string.Empty);
            chooserIntent.SetFlags(ActivityFlags.ClearTop);
            // NewTask is required because the chooser is started from the application context, not
            // from an activity.
            chooserIntent.SetFlags(ActivityFlags.NewTask);
            _context.StartActivity(chooserIntent);
            return Task.FromResult(true);
        }
    }
}
