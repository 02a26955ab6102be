/*
 * Contract for notifications: initialization, scheduling from a title and message or from push
 * data, receiving with a tag, and a NotificationReceived event. Both scheduling methods return an
 * int.
 */
using Plugin.FirebasePushNotification;
using System;

namespace SalesAnywhere.Interface
{
    public interface INotificationManager
    {
        event EventHandler NotificationReceived;

        void Initialize();

        int ScheduleNotification(object source, FirebasePushNotificationDataEventArgs e);
        int ScheduleNotification(string title, string message);

        void ReceiveNotification(string title, string message, string tag);
    }
}
