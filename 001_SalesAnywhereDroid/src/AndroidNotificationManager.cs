/*
 * Shows Android notifications built from Firebase push data, and raises an event when the app is
 * opened from one. ScheduleNotification clears any notifications already shown and posts one new
 * notification. Tapping it relaunches MainActivity with title, body and tag extras. MainActivity
 * reads those extras back and passes them to ReceiveNotification, which raises
 * NotificationReceived. The manager field stays null until CreateNotificationChannel runs, either
 * through Initialize or lazily on the first schedule.
 */
using Plugin.FirebasePushNotification;
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;

using Android.Graphics;

namespace SalesAnywhere.Droid
{
    public class AndroidNotificationManager: Interface.INotificationManager
    {
        /// <summary>
        /// The builder in ScheduleNotification posts to this same id, so it has to match the
        /// channel created in CreateNotificationChannel.
        /// </summary>
        const string channelId = "default";
        const string channelName = "Default";
        const string channelDescription = "The default channel for notifications.";
        const int pendingIntentId = 0;
        public event EventHandler NotificationReceived;
        public const string TitleKey = "title";
        public const string MessageKey = "body";
        public const string TagKey = "tag";
        bool channelInitialized = false;
        /// <summary>
        /// Starts at -1 so that the pre-increment in ScheduleNotification gives 0 as the first id,
        /// then 1, 2 and so on.
        /// </summary>
        int messageId = -1;
        NotificationManager manager;

        public   void Initialize()
        {
            CreateNotificationChannel();
        }

        public int ScheduleNotification(object source, FirebasePushNotificationDataEventArgs e)
        {
            if (!channelInitialized)
                CreateNotificationChannel();

            // Removes every notification this app has posted, so only the newest one stays
            // visible.
            manager.CancelAll();
            int tempMessageId = ++messageId;
            Intent intent = new Intent(Application.Context, typeof(MainActivity));
            // Title, body and tag must all be present with non-null values, because each value is
            // converted with ToString.
            intent.PutExtra(TitleKey, e.Data[TitleKey].ToString());
            intent.PutExtra(MessageKey, e.Data[MessageKey].ToString());

            intent.PutExtra(TagKey, e.Data[TagKey].ToString());

            // A fixed request code combined with UpdateCurrent makes each new notification's
            // intent overwrite the extras of the previous one, and OneShot lets it fire only once.
            PendingIntent pendingIntent = PendingIntent.GetActivity(Application.Context, pendingIntentId, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
            Notification notification = new NotificationCompat.Builder(Application.Context, channelId)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(e.Data[TitleKey].ToString())
                .SetContentText(e.Data[MessageKey].ToString())
                .SetLargeIcon(BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.butterfly))
                .SetSmallIcon(Resource.Drawable.butterfly)
                .SetDefaults((int)NotificationDefaults.Sound | (int)NotificationDefaults.Vibrate)
                .SetAutoCancel(true)
                .Build();

            manager.Notify(messageId, notification);
            return tempMessageId;
        }

        public void ReceiveNotification(string title, string message, string tag)
        {
            var args = new global::NotificationEventArgs()
            {
                Title = title,
                Message = message,
                Tag = tag
            };
            // Subscribers receive a null sender and read the values from the
            // NotificationEventArgs.
            NotificationReceived?.Invoke(null, args);
        }

        void CreateNotificationChannel()
        {
            manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);

            // Notification channels exist only from API 26 (O). Older versions just keep the
            // manager reference.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.O)
            {
                // The NotificationChannel constructor takes a Java char sequence, so the name is
                // wrapped first.
                var channelNameJava = new Java.Lang.String(channelName);
                var channel = new NotificationChannel(channelId, channelNameJava, NotificationImportance.Default)
                {
                    Description = channelDescription
                };
                manager.CreateNotificationChannel(channel);
            }

            // This is set even below O, so the check in ScheduleNotification does not fetch the
            // manager again.
            channelInitialized = true;
        }

        /// <summary>
        /// On Android, only the Firebase-driven overload posts notifications.
        /// </summary>
        public int ScheduleNotification(string title, string message)
        {
            throw new NotSupportedException();
        }
    }
}
