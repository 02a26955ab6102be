/*
 * Opens a local file in another app through an ACTION_VIEW intent, exposing it as a FileProvider
 * content URI with a MIME type chosen from its extension. Before that, it reads the file's bytes,
 * writes them back unchanged and marks the file readable. Every exception is caught and written to
 * the console, so the caller gets no error signal.
 */
using System;
using System.IO;
using Android.Net;
using Android.Webkit;
using SalesAnywhere.Interface;
using Android;
using Android.App;
using Android.Content;
using Android.OS;

namespace SalesAnywhere.Droid.Platform
{
    public class OpenFile:IOpenFile
    {
        public void OpenFilePath(string filePath)
        {
            try
            {
                // A missing or unreadable file throws here and ends in the catch below, so nothing
                // is opened.
                byte[] buffer = File.ReadAllBytes(filePath);
                string state = Android.OS.Environment.ExternalStorageState;
                File.WriteAllBytes(filePath, buffer);
                Java.IO.File file = new Java.IO.File(filePath);
                file.SetReadable(true);
                String mimeType = "";
                switch (Path.GetExtension(filePath).ToLower())
                {
                    case ".txt":
                        mimeType = "text/plain";
                        break;
                    case ".doc":
                    case ".docx":
                        mimeType = "application/msword";
                        break;
                    case ".pdf":
                        mimeType = "application/pdf";
                        break;
                    case ".xls":
                    case ".xlsx":
                        mimeType = "application/vnd.ms-excel";
                        break;
                    case ".jpg":
                    case ".jpeg":
                    case ".png":
                        mimeType = "image/jpeg";
                        break;
                    default:
                        mimeType = "*/*";
                        break;
                }
                string providerName ="com.SalesAnywhere.fileprovider";
                // The authority must match a FileProvider configured for the app; GetUriForFile
                // throws otherwise, or when the file lies outside its configured paths, and that
                // throw lands in the catch.
                Android.Net.Uri path= AndroidX.Core.Content.FileProvider.GetUriForFile(Android.App.Application.Context, providerName, file);
                Intent intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(path, mimeType);
                // Gives the receiving app read access to this one content URI.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.AddFlags(ActivityFlags.NoHistory);
                // NewTask is required because the activity is started from the application context
                // rather than from an activity.
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }
    }
}
