// Stand-in for Plugin.FirebasePushNotification (package not served here): no push service is reached.
// FirebasePushNotificationManager.Initialize gives the device a locally made token, and a host or test
// delivers a push message with FirebasePushNotificationManager.Deliver, which raises OnNotificationReceived.
// The Android-only members take `object` where the package takes Android types.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationClient
    {
        public string Token { get; internal set; }
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        /// <summary>Nothing to clear: this stand-in shows no notifications itself.</summary>
        public void ClearAllNotifications() { }

        /// <summary>A new app process (each Host session) starts with no handlers.</summary>
        internal void Reset() => OnNotificationReceived = null;

        internal void Receive(IDictionary<string, object> data)
            => OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
    }

    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationClient Current { get; } = new FirebasePushNotificationClient();
    }

    public static class FirebasePushNotificationManager
    {
        public static int IconResource { get; set; }
        public static int LargeIconResource { get; set; }
        public static string DefaultNotificationChannelId { get; set; }
        public static string DefaultNotificationChannelName { get; set; }

        public static void Initialize(object context, bool resetToken, bool createDefaultNotificationChannel)
        {
            CrossFirebasePushNotification.Current.Reset();
            // The device keeps its token across starts (a file in the data folder) until the app asks for a new one.
            var data = Environment.GetEnvironmentVariable("SALESANYWHERE_DATA");
            var file = string.IsNullOrEmpty(data) ? null : System.IO.Path.Combine(data, "firebase.token");
            if (!resetToken && file != null && System.IO.File.Exists(file))
                CrossFirebasePushNotification.Current.Token = System.IO.File.ReadAllText(file);
            if (resetToken || CrossFirebasePushNotification.Current.Token == null)
                CrossFirebasePushNotification.Current.Token = "local-" + Guid.NewGuid().ToString("N");
            if (file != null) System.IO.File.WriteAllText(file, CrossFirebasePushNotification.Current.Token);
        }

        /// <summary>The package reads a tapped notification out of the intent; here no intent carries one.</summary>
        public static void ProcessIntent(object activity, object intent) { }

        /// <summary>Delivers a push message as if it came from the push service.</summary>
        public static void Deliver(IDictionary<string, object> data) => CrossFirebasePushNotification.Current.Receive(data);
    }
}
