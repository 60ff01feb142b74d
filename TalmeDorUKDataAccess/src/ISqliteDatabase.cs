/*
 * Declares one asynchronous method that hands back the SQLite-net async connection the data
 * classes run their queries on.
 */
using System.Threading.Tasks;
using SQLite;

namespace TalmeDor.UK.DataAccess
{
    public interface ISqliteDatabase
    {
        Task<SQLiteAsyncConnection> GetNativeSqlConnectionAsync();
    }
}
