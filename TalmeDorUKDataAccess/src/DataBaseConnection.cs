/*
 * Holds the single SQLite connection that the data-access classes use, and prepares the schema
 * when first called. InitializeDatabaseAsync gets a platform connection through the Xamarin.Forms
 * DependencyService, then creates the app's tables along with those of an optional client
 * initializer, all running at once. The connection lives in a static property, so it is shared
 * across instances, and once it is set, later calls do nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalmeDor.UK.Models;
using SQLite;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// DataBaseConnection - singleton to create database connection, close database.
    /// Class to hold the common database connection across the application 
    /// </summary>
    public class DataBaseConnection
    {
        #region Properties

        /// <summary>
        /// static variables to hold database connection
        /// </summary>
        public static SQLiteAsyncConnection SqlConnection { get; private set; }
        #endregion

        #region Initialization methods
        /// <summary>
        /// Initializes the database asynchronous.
        /// </summary>
        public async Task InitializeDatabaseAsync()
        {
            // Once the connection is set, later calls return at once without creating tables
            // again.
            if (SqlConnection == null)
            {
                //establish connection
                SqlConnection = await DependencyService.Get<ISqliteDatabase>().GetNativeSqlConnectionAsync().ConfigureAwait(false);
                //initialize tables
                await InitializeTables();
            }
        }

        /// <summary>
        /// Create the tables for DB.
        /// </summary>
        private static async Task InitializeTables()
        {
            // All CreateTableAsync calls start immediately and are awaited together below. In
            // SQLite-net, each call creates the model's table if it is absent, or adds any columns
            // it lacks.
            List<Task> initializeTasks = new List<Task>()
            {
                SqlConnection.CreateTableAsync<SettingsModel>(),
                SqlConnection.CreateTableAsync<ValidationModel>(),
                SqlConnection.CreateTableAsync<PrivacyMessageSettingModel>(),
                SqlConnection.CreateTableAsync<SyncConfigurationModel>(),
                SqlConnection.CreateTableAsync<DashboardSettingModel>(),
                SqlConnection.CreateTableAsync<ResourceModel>(),
                SqlConnection.CreateTableAsync<LanguageModel>(),
                SqlConnection.CreateTableAsync<AppointmentModel>(),
                SqlConnection.CreateTableAsync<DataSyncModel>(),
                SqlConnection.CreateTableAsync<DynamicPageModel>(),
                SqlConnection.CreateTableAsync<MenuModel>(),
                SqlConnection.CreateTableAsync<EducationContentModel>(),
                SqlConnection.CreateTableAsync<TasksModel>(),
                SqlConnection.CreateTableAsync<UserModel>(),
                SqlConnection.CreateTableAsync<ChatModel>(),
                SqlConnection.CreateTableAsync<TextTranslationModel>(),
                SqlConnection.CreateTableAsync<InformedConsentModel>(),
                SqlConnection.CreateTableAsync<DiaryModel>(),
                SqlConnection.CreateTableAsync<ChatConversationModel>(),
                SqlConnection.CreateTableAsync<HiddenMenuModel>(),
                SqlConnection.CreateTableAsync<CareNetworkModel>(),
                SqlConnection.CreateTableAsync<CareTeamIndividualModel>(),
                SqlConnection.CreateTableAsync<FileModel>(),
                SqlConnection.CreateTableAsync<FileAttachmentModel>()
        };

            //call client database initializer
            if (ClientIntializer.DatabaseInitializer != null)
            {
                // DatabaseInitializer holds a Type, which is instantiated through its
                // parameterless constructor and cast to IDatabaseInitializer. The cast throws if
                // the type does not implement that interface. Its table setup joins the same
                // WhenAll as the built-in tables.
                var dbIntializer = (IDatabaseInitializer)System.Activator.CreateInstance(ClientIntializer.DatabaseInitializer);
                initializeTasks.Add(dbIntializer.InitializeTables(SqlConnection));
            }

            //wait for all models to be initialized
            await Task.WhenAll(initializeTasks);
        }
        #endregion
    }
}
