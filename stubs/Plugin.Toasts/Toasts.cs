// Stand-in for Toasts.Forms.Plugin (package not served here): the notificator interface and its option and
// result types. No implementation is registered: DependencyService.Get<IToastNotificator>() gives null.
using System;

namespace Plugin.Toasts
{
    public enum NotificationAction { Clicked, ApplicationHidden }

    public interface INotificationResult
    {
        NotificationAction Action { get; }
    }

    public interface INotificationOptions
    {
        string Title { get; }
        string Description { get; }
        bool ClearFromHistory { get; }
    }

    public class NotificationOptions : INotificationOptions
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public bool ClearFromHistory { get; set; }
    }

    public interface IToastNotificator
    {
        void Notify(Action<INotificationResult> callback, INotificationOptions options);
    }
}
