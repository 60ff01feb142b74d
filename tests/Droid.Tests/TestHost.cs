using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Droid.Tests
{
    /// <summary>Gives 002 what the phone gives it: an app-data folder and Xamarin.Forms services over the loaded assemblies.</summary>
    internal static class TestHost
    {
        private static readonly Lazy<bool> _started = new Lazy<bool>(Start);

        public static void EnsureStarted() => _ = _started.Value;

        private static bool Start()
        {
            var folder = Path.Combine(Path.GetTempPath(), "droid-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("TALMEDOR_APPDATA", folder);
            // DependencyService finds the [assembly: Dependency] registrations in the loaded assemblies.
            _ = typeof(TalmeDor.UK.Droid.MainActivity).Assembly;
            Device.PlatformServices = new TestPlatformServices();
            return true;
        }
    }

    /// <summary>The least of Xamarin.Forms' platform services that DependencyService needs.</summary>
    internal sealed class TestPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => throw new NotSupportedException();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => input;
        public string GetMD5Hash(string input) => input;
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) { }
        public void StartTimer(TimeSpan interval, Func<bool> callback) { }
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => default(SizeRequest);
    }
}
