using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>Gives 001's controls what the phone gives them: Xamarin.Forms services and an application with the styles they look up.</summary>
    internal static class TestHost
    {
        private static readonly Lazy<bool> _started = new Lazy<bool>(Start);

        public static void EnsureStarted() => _ = _started.Value;

        private static bool Start()
        {
            Device.PlatformServices = new TestPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, TestSystemResources>();
            Application.Current = new Application();
            foreach (var key in new[] { "zenlaFenCheckBoxButtonStyle", "zenlaFenRadioButtonStyle", "zenlaFenRadioImageStyle", "LightBackgroundSecondaryMediumLeftLabelStyle", "DarkBackgroundErrorSmallLeftLabelStyle" })
            {
                Application.Current.Resources[key] = new Style(typeof(View));
            }
            return true;
        }
    }

    /// <summary>The application's system resources: none.</summary>
    public sealed class TestSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The least of Xamarin.Forms' platform services that the controls need.</summary>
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
