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

namespace DataAccess.Tests
{
    /// <summary>Gives 004 what the platform gives it: an app-data folder, Xamarin.Forms services and a SQLite file.</summary>
    internal static class TestDatabase
    {
        private static readonly Lazy<Task> _started = new Lazy<Task>(StartAsync);

        public static Task EnsureStartedAsync() => _started.Value;

        private static async Task StartAsync()
        {
            var folder = Path.Combine(Path.GetTempPath(), "da-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("TALMEDOR_APPDATA", folder);
            Device.PlatformServices = new TestPlatformServices();
            DependencyService.Register<ISqliteDatabase, TestSqliteDatabase>();
            await new DataBaseConnection().InitializeDatabaseAsync();
        }
    }

    public class TestSqliteDatabase : ISqliteDatabase
    {
        public Task<SQLiteAsyncConnection> GetNativeSqlConnectionAsync() =>
            Task.FromResult(new SQLiteAsyncConnection(Path.Combine(Environment.GetEnvironmentVariable("TALMEDOR_APPDATA"), "app.db3")));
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
