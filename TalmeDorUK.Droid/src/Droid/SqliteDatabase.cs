using System.IO;
using System.Threading.Tasks;
using SQLite;
using TalmeDor.UK.DataAccess;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(TalmeDor.UK.Droid.SqliteDatabase))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Android implementation of ISqliteDatabase: the app's database file in its private data
    /// folder.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.DataAccess.ISqliteDatabase" />
    public class SqliteDatabase : ISqliteDatabase
    {
        const string DATABASE_FILE_NAME = "TalmeDorUK.db3";

        /// <summary>
        /// Opens (creating it if needed) the connection to the app's database file.
        /// </summary>
        public Task<SQLiteAsyncConnection> GetNativeSqlConnectionAsync()
        {
            string path = Path.Combine(FileSystem.AppDataDirectory, DATABASE_FILE_NAME);
            // Without FullMutex the async connection locks around each call, so a write and its
            // row count are read together while the parallel syncs share the connection.
            return Task.FromResult(new SQLiteAsyncConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create));
        }
    }
}
