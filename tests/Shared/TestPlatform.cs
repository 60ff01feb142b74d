// Shared by the test projects (linked in by each csproj): what the phone gives the app's parts,
// an app-data folder, Xamarin.Forms' platform services and a SQLite file.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using TalmeDor.UK.DataAccess;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Shared
{
    /// <summary>Starts the platform the parts under test expect.</summary>
    internal static class TestPlatform
    {
        /// <summary>Sets Xamarin.Forms' platform services; with a prefix, first a fresh app-data folder named after it.</summary>
        public static void Start(string appDataPrefix = null)
        {
            if (appDataPrefix != null)
            {
                var folder = Path.Combine(Path.GetTempPath(), appDataPrefix + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                Environment.SetEnvironmentVariable("TALMEDOR_APPDATA", folder);
            }
            Device.PlatformServices = new TestPlatformServices();
        }

        /// <summary>As <see cref="Start"/>, then the SQLite file in the app-data folder with TalmeDorUKDataAccess's tables.</summary>
        public static async Task StartWithDatabaseAsync(string appDataPrefix)
        {
            Start(appDataPrefix);
            DependencyService.Register<ISqliteDatabase, TestSqliteDatabase>();
            await new DataBaseConnection().InitializeDatabaseAsync();
        }
    }

    public class TestSqliteDatabase : ISqliteDatabase
    {
        public Task<SQLiteAsyncConnection> GetNativeSqlConnectionAsync() =>
            Task.FromResult(new SQLiteAsyncConnection(Path.Combine(Environment.GetEnvironmentVariable("TALMEDOR_APPDATA"), "app.db3")));
    }

    /// <summary>The least of Xamarin.Forms' platform services that DependencyService and the controls need.</summary>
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
