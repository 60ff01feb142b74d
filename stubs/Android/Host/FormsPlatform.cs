// Host part of the Android stand-in: what Xamarin.Forms.Platform.Android gives Xamarin.Forms on a
// phone (platform services, device info, animation ticker, system styles), here without a device:
// the main thread is Stubs.Android.MainLooper, sizes are those of a 1080x2340 phone at density 2.75,
// text is measured from its length and font size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Android
{
    /// <summary>Device.PlatformServices of the phone.</summary>
    public sealed class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly MainLooper _looper;

        public PlatformServices(MainLooper looper) { _looper = looper; }

        /// <summary>Uris the app asked the phone to open (a browser, the dialer ...), newest last.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>Set when the app asked to quit.</summary>
        public static bool QuitRequested { get; private set; }

        public bool IsInvokeRequired => !_looper.IsMainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light; on a phone the answer follows the system's dark-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _looper.Post(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => _looper.StartTimer(interval, callback);
        public Ticker CreateTicker() => new LooperTicker(_looper);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input)));

        /// <summary>Font sizes of Xamarin.Forms on Android, in device-independent units.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public void OpenUriAction(Uri uri)
        {
            // Only records the Uri; a phone would start an activity to open it.
            lock (OpenedUris) OpenedUris.Add(uri);
        }

        public void QuitApplication() => QuitRequested = true;

        /// <summary>The size a native control would ask for: text by its length and font size, others a fixed size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var fontSize = view.GetType().GetProperties().FirstOrDefault(p => p.Name == "FontSize" && p.PropertyType == typeof(double))?.GetValue(view) as double? ?? 14;
            var text = view is Label label ? label.FormattedText?.ToString() ?? label.Text : (view as Button)?.Text;
            double lineHeight = Math.Ceiling(fontSize * 1.3);
            double width, height;
            if (view is Label || view is Button)
            {
                // Each character counts 0.55 of the font size: "Hello" at size 14 gives ceil(38.5)
                // = 39 wide and one line of ceil(18.2) = 19 high; a width constraint of 20 gives 2
                // lines, 38 high; a Button then adds 32 to the width and 24 to the height.
                double textWidth = Math.Ceiling((text ?? string.Empty).Length * fontSize * 0.55);
                width = double.IsInfinity(widthConstraint) ? textWidth : Math.Min(textWidth, widthConstraint);
                int lines = width > 0 ? Math.Max(1, (int)Math.Ceiling(textWidth / width)) : 1;
                height = lines * lineHeight + (view is Button ? 24 : 0);
                width += view is Button ? 32 : 0;
            }
            else if (view is InputView)
            {
                width = double.IsInfinity(widthConstraint) ? 200 : widthConstraint;
                height = view is Editor ? lineHeight * 3 : lineHeight + 24;
            }
            else
            {
                width = double.IsInfinity(widthConstraint) ? 40 : Math.Min(40, widthConstraint);
                height = 40;
            }
            return new SizeRequest(new Size(width, height));
        }

        private static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));
    }

    /// <summary>Device.Info of the phone: 1080x2340 pixels at density 2.75, portrait.</summary>
    public sealed class PhoneDeviceInfo : DeviceInfo
    {
        public const double Density = 2.75;

        /// <summary>
        /// Orientation stays Portrait; nothing here changes it, unlike a phone that is rotated.
        /// </summary>
        public PhoneDeviceInfo() { CurrentOrientation = DeviceOrientation.Portrait; }

        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(1080 / Density, 2340 / Density);
        public override double ScalingFactor => Density;
    }

    /// <summary>The animation ticker: a 16 ms timer on the main looper while animations run.</summary>
    internal sealed class LooperTicker : Ticker
    {
        private readonly MainLooper _looper;
        private bool _running;

        public LooperTicker(MainLooper looper) { _looper = looper; }

        protected override void EnableTimer()
        {
            if (_running) return;
            _running = true;
            // Ticks come from a fixed 16 ms looper timer, not from the display's frames; returning
            // false once DisableTimer has run ends this timer at its next tick.
            _looper.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (_running) SendSignals(-1);
                return _running;
            });
        }

        protected override void DisableTimer() => _running = false;
    }

    /// <summary>The system styles (Device.Styles) of Android.</summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // Fixed Label font sizes, not ones read from the phone's theme.
            var styles = new ResourceDictionary();
            void Add(string key, double fontSize) =>
                styles[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return styles;
        }
    }

    /// <summary>The app's isolated storage: the "isolated" folder of the app-data folder.</summary>
    internal sealed class AppStorage : IIsolatedStorageFile
    {
        private static string Full(string path)
        {
            var root = Path.Combine(Stubs.Common.AppData.Folder, "isolated");
            Directory.CreateDirectory(root);
            return Path.Combine(root, path.TrimStart('/', '\\'));
        }

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
