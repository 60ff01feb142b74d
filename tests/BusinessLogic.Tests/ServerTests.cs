/*
 * Runs the app's business-logic services against a separately started server whose address comes
 * from TALMEDOR_SERVER_URL. StartAsync repeats a first launch: it stores the address and client
 * credentials, prepares the database and clears secure storage, then syncs server time, settings,
 * languages and localization resources. LoginAsync repeats the two-step login, an environment
 * check followed by the token call. Each test calls StartAsync first, so it starts from the same
 * stored state.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xunit;
using static TalmeDor.UK.Utilities.Enums;

namespace BusinessLogic.Tests
{
    /// <summary>TalmeDorUKBusinessLogic's services against the running server replacement (stubs/Server), whose address is in env var TALMEDOR_SERVER_URL.</summary>
    public class ServerTests
    {
        /// <summary>A first launch: address and client credentials stored as the ServerUrl page stores them, then the calls InitializationPage makes.</summary>
        private static async Task<(BaseDTO Time, BaseDTO Settings, BaseDTO Languages, BaseDTO Resources)> StartAsync()
        {
            string serverUrl = Environment.GetEnvironmentVariable("TALMEDOR_SERVER_URL");
            if (string.IsNullOrWhiteSpace(serverUrl))
            {
                // Assert.Fail throws, so the rest of the start never runs without a server
                // address.
                Assert.Fail("TALMEDOR_SERVER_URL is not set: start stubs/Server (README) and set it to the server's address, e.g. http://127.0.0.1:5080/");
            }
            await TestApp.EnsureStartedAsync();
            // These preferences are set after the platform start and before any service reads
            // them.
            Preferences.Set(PreferencesAndSecureStorageConstants.PR_TEMP_URL, serverUrl);
            Preferences.Set(PreferencesAndSecureStorageConstants.PR_TEMP_CLIENT_ID, "patient-app");
            Preferences.Set(PreferencesAndSecureStorageConstants.PR_TEMP_CLIENT_SECRET, "patient-app-secret");
            Assert.True(await new DatabaseService().InitializeDatabaseAsync());
            await new AuthService().ClearSecureStorage();
            Assert.Equal(ErrorCodes.NoError, (await new DataSyncService().InitializeDefaultsInDbAsync()).ErrorCode);

            var time = new BaseDTO();
            await new UTCDateTimeService().SyncUTCDateTimeFromServerAsync(time, new HttpClient());
            var settings = await SyncAsync(DataSyncFor.Setting);
            var languages = await SyncAsync(DataSyncFor.Languages);
            var supported = new LanguageDTO();
            await new LanguageService().GetSupportedLanguagesAsync(supported);
            // A null list makes the lifted comparison false, so no language preference is saved.
            if (supported.Languages?.Count > 0)
            {
                // The first supported language is saved before the localization resources are
                // synced.
                new UserPreferencesService().SaveUserPreference(new UserPreferencesModel { Key = "UserPrefLanguage", Value = supported.Languages[0].LanguageCode });
            }
            return (time, settings, languages, await SyncAsync(DataSyncFor.LocalizationResource));
        }

        private static async Task<BaseDTO> SyncAsync(DataSyncFor syncFor)
        {
            var result = new BaseDTO();
            await new DataSyncService().SyncDataAsync(result, ServiceSyncGroups.SyncFromServerGroup, syncFor, new HttpClient(), CancellationToken.None);
            return result;
        }

        /// <summary>Logs in as BaseContentPage.LoginAuthAsync does: environment check, then the token call.</summary>
        private static async Task<BaseDTO> LoginAsync(string userName, string password)
        {
            var response = new BaseDTO();
            await new AuthService().CheckEnvironmentAsync(response, userName);
            if (response.ErrorCode == ErrorCodes.NoError)
            {
                // The check reports environment change as text in ErrorDescription, and a blank
                // value counts as false. Convert.ToBoolean accepts only "True" or "False" in any
                // case and throws on other text.
                bool isEnvironmentChanged = !string.IsNullOrWhiteSpace(response.ErrorDescription) && Convert.ToBoolean(response.ErrorDescription);
                // The login name is the CreatedBy value from the environment check, not the
                // userName argument.
                await new AuthService().LoginAsync(response.CreatedBy, password, isEnvironmentChanged, response, new HttpClient());
            }
            return response;
        }

        [Fact]
        public async Task Start_SyncsServerTimeSettingsLanguagesAndResources()
        {
            var (time, settings, languages, resources) = await StartAsync();

            Assert.Equal(ErrorCodes.NoError, time.ErrorCode);
            // CreatedOn must be set; .Value throws when it is null. The synced time must lie
            // within one minute of the local UTC clock.
            Assert.InRange((time.CreatedOn.Value - DateTimeOffset.UtcNow).TotalSeconds, -60, 60);
            Assert.Equal(ErrorCodes.NoError, settings.ErrorCode);
            Assert.True(settings.RecordCount > 0);
            // With the synced settings, no app update is reported as needed.
            Assert.False(await new SettingsService().CheckAppUpdateAsync());
            Assert.Equal(ErrorCodes.NoError, languages.ErrorCode);
            Assert.True(languages.RecordCount > 0);
            Assert.Equal(ErrorCodes.NoError, resources.ErrorCode);
            Assert.True(resources.RecordCount > 0);
        }

        [Fact]
        public async Task Login_WrongPasswordIsInvalidCredentials_RightPasswordStoresTokenAndAsksForPincode()
        {
            await StartAsync();

            // The wrong password is tried first and must not store a token.
            Assert.Equal(ErrorCodes.InvalidCredentials, (await LoginAsync("patient", "wrong-password")).ErrorCode);
            // The Pincode error code is the expected outcome of a good login, since the next step
            // is the pincode.
            Assert.Equal(ErrorCodes.Pincode, (await LoginAsync("patient", "Patient2024")).ErrorCode);
            // A token stored under this key shows that the right password succeeded.
            Assert.False(string.IsNullOrWhiteSpace(await new SecureStorageService().Retrieve("AccessTokenKey")));
        }
    }
}
