// Stand-in of Mono.Android's Android.App (but Activity, in Host/), Android.OS (but Bundle) and
// Android.Resource for TalmeDorUK.Droid: the application object, services, the manifest attributes, the
// notification manager that keeps the notifications the app posts, pending intents
// that deliver what they wrap when sent, and the date picker dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    /// <summary>android.app.Application: the process's one application object.</summary>
    public class Application : ContextWrapper
    {
        private static Application _current;
        private static readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { _current = this; }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _current = this; }

        /// <summary>The application context: the app's Application object, made on first use.</summary>
        public static Context Context => _current ?? new Application();

        public override Context ApplicationContext => this;

        /// <summary>The lifecycle callbacks the app registered, which Activity calls.</summary>
        internal static IActivityLifecycleCallbacks[] LifecycleCallbacks
        {
            get { lock (Callbacks) return Callbacks.ToArray(); }
        }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (Callbacks) Callbacks.Add(callback); }
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (Callbacks) Callbacks.Remove(callback); }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public enum NotificationImportance { Default = 3, High = 4 }

    public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 0x8000000, CancelCurrent = 0x10000000 }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// Android keeps a channel's id, name and importance and reports them back, but this stub
        /// ignores all three.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { }

        public string Description { get; set; }
        public string Group { get; set; }
        public int LightColor { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }

        public void EnableLights(bool lights) { }
        public void EnableVibration(bool vibration) { }
        public void SetShowBadge(bool showBadge) { }
    }

    /// <summary>A posted notification as the builder made it; title and text are in Extras as on Android.</summary>
    public class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";

        public string ChannelId { get; internal set; }
        public int Number { get; internal set; }
        public Bundle Extras { get; } = new Bundle();
        public PendingIntent ContentIntent { get; internal set; }
        public Action[] Actions { get; internal set; } = new Action[0];

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent) { Icon = icon; Title = title; ActionIntent = intent; }
            public int Icon { get; }
            public string Title { get; }
            public PendingIntent ActionIntent { get; }
        }
    }

    /// <summary>The status bar: notifications by id.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<int, Notification> _active = new Dictionary<int, Notification>();

        /// <summary>
        /// Android registers the channel, and from API 26 a notification posted to an unregistered
        /// channel is not shown; this stub keeps no channels, so Notify stores a notification
        /// whatever its ChannelId.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }

        public void Notify(int id, Notification notification) { lock (_active) _active[id] = notification; }
        public void Cancel(int id) { lock (_active) _active.Remove(id); }
        public void CancelAll() { lock (_active) _active.Clear(); }

        public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications()
        {
            lock (_active) return _active.Select(n => new Android.Service.Notification.StatusBarNotification(n.Key, n.Value)).ToArray();
        }
    }

    /// <summary>An intent to start an activity or broadcast to a receiver later; Send delivers it.</summary>
    public class PendingIntent : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Intent _intent;
        private readonly bool _broadcast;

        private PendingIntent(Context context, Intent intent, bool broadcast) { _context = context; _intent = intent; _broadcast = broadcast; }

        /// <summary>
        /// Android uses requestCode and flags to match an existing PendingIntent and, for
        /// UpdateCurrent, to replace its extras; this stub ignores both and wraps the given intent
        /// in a new object on each call.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, false);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, true);

        public void Send()
        {
            if (!_broadcast) _context.StartActivity(_intent);
            else if (_intent.ComponentType != null) ((BroadcastReceiver)Activator.CreateInstance(_intent.ComponentType)).OnReceive(_context, _intent);
            else _context.SendBroadcast(_intent);
        }
    }

    public class Dialog : Java.Lang.Object
    {
        /// <summary>
        /// Android puts the dialog on screen; here Show and Hide do nothing.
        /// </summary>
        public void Show() { }
        public void Hide() { }
    }

    public class AlertDialog : Dialog
    {
        /// <summary>
        /// Android calls the handler when the button is tapped; this stub drops it, so it is never
        /// called.
        /// </summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) { }
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) { }
    }

    /// <summary>The date dialog: its picker starts on the date given (month from 0, as in Java).</summary>
    public class DatePickerDialog : AlertDialog
    {
        /// <summary>
        /// Android raises callBack when the user sets a date; this stub ignores it, so only the
        /// picker's starting date is kept.
        /// </summary>
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
        {
            DatePicker = new Android.Widget.DatePicker(context) { DateTime = new DateTime(year, monthOfYear + 1, dayOfMonth) };
        }

        public Android.Widget.DatePicker DatePicker { get; }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }
            public DateTime Date { get; }
        }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        public StatusBarNotification(int id, Android.App.Notification notification) { Id = id; Notification = notification; }
        public int Id { get; }
        public Android.App.Notification Notification { get; }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { M = 23, O = 26, R = 30 }

    public static class Build
    {
        /// <summary>The phone runs Android 11 (API 30).</summary>
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
    }

    public interface IBinder : IJavaObject { }
}

namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int StateEnabled = 16842910;
            public const int StateChecked = 16842912;
        }
    }
}
