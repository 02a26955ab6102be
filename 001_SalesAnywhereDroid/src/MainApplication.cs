/*
 * The process-level Application. It configures and initialises the Firebase push plugin before any
 * activity starts.
 */
using System;
using Android.App;
using Android.Runtime;
using Plugin.FirebasePushNotification;

namespace SalesAnywhere.Droid
{
    //You can specify additional application information in this attribute
    [Application]
    public class MainApplication : Application
    {
        /// <summary>
        /// Android's runtime uses this handle constructor to create the managed instance.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          :base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // The default channel id and name are set only on API 26 and above, where notification
            // channels exist.
            if ((int) Android.OS.Build.VERSION.SdkInt >= 26)
            {   
                FirebasePushNotificationManager.DefaultNotificationChannelId = "FirebasePushNotificationChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }
            // Runs on every process start, after the channel defaults above are set.
            FirebasePushNotificationManager.Initialize(this,false,true);
        }
    }
}
