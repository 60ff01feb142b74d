/*
 * Declares asynchronous operations that create tables and clear the user or master tables on a
 * given SQLite-net async connection.
 */
using System.Threading.Tasks;
using SQLite;

namespace TalmeDor.UK.DataAccess
{
    public interface IDatabaseInitializer
    {
        Task InitializeTables(SQLiteAsyncConnection sqlConnection);
        Task ClearUserTables(SQLiteAsyncConnection sqlConnection);
        Task ClearMasterTables(SQLiteAsyncConnection sqlConnection);
    }
}
