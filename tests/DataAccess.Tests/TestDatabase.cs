using System;
using System.Threading.Tasks;
using Tests.Shared;

namespace DataAccess.Tests
{
    /// <summary>Gives TalmeDorUKDataAccess what the platform gives it: an app-data folder, Xamarin.Forms services and a SQLite file.</summary>
    internal static class TestDatabase
    {
        private static readonly Lazy<Task> _started = new Lazy<Task>(() => TestPlatform.StartWithDatabaseAsync("da-tests-"));

        public static Task EnsureStartedAsync() => _started.Value;
    }
}
