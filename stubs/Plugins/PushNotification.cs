// Stand-in for Plugin.PushNotification (not served by any registry): only the members the app
// calls, plus what the phone (or a test) does as the push service: Receive raises a received
// notification with its data and keeps it shown until ClearAllNotifications; SetToken gives the
// device a new token and raises OnTokenRefresh.
using System;
using System.Collections.Generic;

namespace Plugin.PushNotification
{
    public class PushNotificationDataEventArgs : EventArgs
    {
        public PushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public class PushNotificationResponseEventArgs : EventArgs
    {
        public PushNotificationResponseEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public class PushNotificationErrorEventArgs : EventArgs
    {
        public PushNotificationErrorEventArgs(string message) { Message = message; }
        public string Message { get; }
    }

    public class PushNotificationTokenEventArgs : EventArgs
    {
        public PushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public interface IPushNotification
    {
        event EventHandler<PushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<PushNotificationResponseEventArgs> OnNotificationOpened;
        event EventHandler<PushNotificationDataEventArgs> OnNotificationDeleted;
        event EventHandler<PushNotificationResponseEventArgs> OnNotificationAction;
        event EventHandler<PushNotificationErrorEventArgs> OnNotificationError;
        event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;
        string Token { get; }
        void RegisterForPushNotifications();
        void ClearAllNotifications();
    }

    public static class CrossPushNotification
    {
        public static IPushNotification Current => Phone;
        public static readonly PhonePushNotification Phone = new PhonePushNotification();
    }

    public class PhonePushNotification : IPushNotification
    {
        public event EventHandler<PushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<PushNotificationResponseEventArgs> OnNotificationOpened;
        public event EventHandler<PushNotificationDataEventArgs> OnNotificationDeleted;
        public event EventHandler<PushNotificationResponseEventArgs> OnNotificationAction;
        public event EventHandler<PushNotificationErrorEventArgs> OnNotificationError;
        public event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;
        public string Token { get; private set; }
        public bool Registered { get; private set; }
        public readonly List<IDictionary<string, object>> Shown = new List<IDictionary<string, object>>();

        public void RegisterForPushNotifications() => Registered = true;

        // The phone starts the app anew (a new process on a real phone): no handlers of an earlier app.
        public void Reset() { OnNotificationReceived = null; OnNotificationOpened = null; OnNotificationDeleted = null; OnNotificationAction = null; OnNotificationError = null; OnTokenRefresh = null; lock (Shown) Shown.Clear(); }
        public void ClearAllNotifications() { lock (Shown) Shown.Clear(); }

        // The phone / tests: a notification arrives while the app runs.
        public void Receive(IDictionary<string, object> data)
        {
            lock (Shown) Shown.Add(data);
            OnNotificationReceived?.Invoke(this, new PushNotificationDataEventArgs(data));
        }

        // The phone / tests: the push service hands the device a new token.
        public void SetToken(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new PushNotificationTokenEventArgs(token));
        }
    }
}
