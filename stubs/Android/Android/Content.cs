// Stand-in of Mono.Android's Android.Content (+ .PM, .Res), Android.Database, Android.Net,
// Android.Locations, Android.Provider and Xamarin.Android.Net for TalmeDorUK.Droid: the context the app asks for
// system services, storage folders, intents and receivers, on this machine's files and a
// phone-sized display.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Runtime;

namespace Android.Content
{
    /// <summary>android.content.Context: system services are one per process, as on a phone.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        public const string NotificationService = "notification";
        public const string ConnectivityService = "connectivity";
        public const string LocationService = "location";
        public const string InputMethodService = "input_method";

        /// <summary>The package name of the app, as its AndroidManifest.xml names it.</summary>
        internal const string AppPackageName = "talmedor.uk.droid";

        private static readonly Dictionary<string, Java.Lang.Object> SystemServices = new Dictionary<string, Java.Lang.Object>();
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        private static readonly Res.Resources AppResources = new Res.Resources();

        protected Context() { }
        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public string PackageName => AppPackageName;
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Res.Resources Resources => AppResources;

        public Java.Lang.Object GetSystemService(string name)
        {
            lock (SystemServices)
            {
                if (!SystemServices.TryGetValue(name, out var service))
                {
                    switch (name)
                    {
                        case AudioService: service = new Android.Media.AudioManager(); break;
                        case NotificationService: service = new Android.App.NotificationManager(); break;
                        case ConnectivityService: service = new Android.Net.ConnectivityManager(); break;
                        case LocationService: service = new Android.Locations.LocationManager(); break;
                        case InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
                        default: return null;
                    }
                    SystemServices[name] = service;
                }
                return service;
            }
        }

        /// <summary>Creates the service named by the intent and calls its OnCreate, as Android does.</summary>
        public void StartService(Intent service)
        {
            if (service.ComponentType != null && Activator.CreateInstance(service.ComponentType) is Android.App.Service started)
            {
                started.OnCreate();
            }
        }

        /// <summary>Activities started by the app, newest last (the host that runs the app reads them).</summary>
        public static List<Intent> StartedActivities { get; } = new List<Intent>();

        /// <summary>Records the intent; the host that runs the app opens what it names.</summary>
        public void StartActivity(Intent intent)
        {
            lock (StartedActivities) StartedActivities.Add(intent);
        }

        /// <summary>Registers the receiver; returns the last sticky broadcast of the filter's action (none was sent here).</summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null) lock (Receivers) Receivers.Add((receiver, filter));
            return null;
        }

        /// <summary>Removes every registration of the receiver.</summary>
        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers) Receivers.RemoveAll(registered => registered.Receiver == receiver);
        }

        /// <summary>Delivers the intent to every registered receiver whose filter names its action.</summary>
        public void SendBroadcast(Intent intent)
        {
            List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers;
            lock (Receivers) receivers = new List<(BroadcastReceiver, IntentFilter)>(Receivers);
            foreach (var registered in receivers)
            {
                if (registered.Filter.Action == intent.Action) registered.Receiver.OnReceive(this, intent);
            }
        }

        /// <summary>The app's folder on the shared storage: "external/&lt;type&gt;" under the app-data folder.</summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            var folder = Path.Combine(Stubs.Common.AppData.Folder, "external", type ?? string.Empty);
            Directory.CreateDirectory(folder);
            return new Java.IO.File(folder);
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
    }

    /// <summary>android.content.Intent with its extras kept in a Bundle.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionHeadsetPlug = "android.intent.action.HEADSET_PLUG";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }

        /// <summary>The activity, service or receiver class the intent names.</summary>
        public Type ComponentType { get; }
        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Android.OS.Bundle Extras { get; private set; }

        public string GetStringExtra(string name) => Extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);

        public Intent PutExtra(string name, string value)
        {
            (Extras ?? (Extras = new Android.OS.Bundle())).PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            (Extras ?? (Extras = new Android.OS.Bundle())).PutInt(name, value);
            return this;
        }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Action = action; }
        internal string Action { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { public bool Enabled { get; set; } = true; public bool Exported { get; set; } }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    /// <summary>Opens file: and content: uris of files of this machine; there is no media store to query.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Sensor = 4 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    /// <summary>The app's resources: one configuration and the display metrics of a 1080x2340 phone.</summary>
    public class Resources : Java.Lang.Object
    {
        // Ids that Android assigns to the framework views TalmeDorUK.Droid looks up by name.
        private static readonly Dictionary<string, int> FrameworkIds = new Dictionary<string, int>
        {
            ["android:id/search_plate"] = 0x1020361,
            ["android:id/search_src_text"] = 0x1020366,
            ["android:id/search_mag_icon"] = 0x1020363,
            ["android:id/search_close_btn"] = 0x102035e,
        };

        public Configuration Configuration { get; private set; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; private set; } = Android.Util.DisplayMetrics.Phone();

        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics)
        {
            Configuration = config;
            if (metrics != null) DisplayMetrics = metrics;
        }

        /// <summary>The id of a resource by its full name ("package:type/name"), 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            FrameworkIds.TryGetValue(name, out var id) ? id : 0;

        internal static int FrameworkId(string name) => FrameworkIds[name];
    }

    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1;
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }

        internal int[][] States { get; }
        internal int[] Colors { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new int[] { color });
    }
}

namespace Android.Database
{
    public interface ICursor : IJavaObject
    {
        int Count { get; }
        bool MoveToFirst();
        int GetInt(int columnIndex);
    }
}

namespace Android.Net
{
    /// <summary>android.net.Uri of a file of this machine (file: or content: of a file provider).</summary>
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        internal Uri(string text, string path) { _text = text; Path = path; }

        public string Path { get; }

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path, file.Path);

        public override string ToString() => _text;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
    }

    public class NetworkInfo : Java.Lang.Object { }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object { }
}

namespace Android.Locations
{
    /// <summary>Location services are on, as on most phones.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        public bool IsProviderEnabled(string provider) => provider == GpsProvider;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Xamarin.Android.Net
{
    /// <summary>The Android HTTP handler: here the platform's HttpClientHandler.</summary>
    public class AndroidClientHandler : System.Net.Http.HttpClientHandler { }
}
