/*
 * Initializes the database through the data-access connection and reports success as a boolean.
 * Any exception is logged, and the method returns false.
 */
using System;
using System.Threading.Tasks;
using TalmeDor.UK.DataAccess;

namespace TalmeDor.UK.BusinessLogic
{
    public class DatabaseService : BaseService
    {
        private const string _FILE_NAME = "DatabaseService";
        public async Task<bool> InitializeDatabaseAsync()
        {
            try
            {
                await new DataBaseConnection().InitializeDatabaseAsync();
                return true;
            }
            catch (Exception ex)
            {
                LogErrors("DatabaseService.InitializeDatabase()", ex);
            }
            return false;
        }
    }
}
