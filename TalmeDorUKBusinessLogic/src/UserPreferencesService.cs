using TalmeDor.UK.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static TalmeDor.UK.Utilities.Enums;
using static TalmeDor.UK.Utilities.GenericMethods;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// This class provides the methods to perform functionality related to user preferences
    /// </summary>
    public class UserPreferencesService : BaseService
    {

        #region Constructor

        /// <summary>
        /// Constructor of UserPreferencesService class
        /// </summary>
        public UserPreferencesService() { }

        #endregion

        #region Private Methods
        //Declare private constants
        private const string _FILE_NAME = "UserPreferencesService";

        #endregion
        #region Public Methods
        /// <summary>
        /// This method used to save preferences
        /// </summary>
        /// <param name="userPreferences">userPreferences of type UserPreferencesDTO</param>

        public void SaveUserPreferences(UserPreferencesDTO userPreferences)
        {
            // Keys are written one at a time, so a failure partway leaves the earlier keys saved
            // while the whole call reports ErrorWhileInsertingRecords.
            try
            {
                foreach (var item in userPreferences.Preferences)
                {
                    Preferences.Set(item.Key, item.Value);
                }
                userPreferences.ErrorCode = ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                userPreferences.ErrorCode = ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors("UserPreferencesService.SaveUserPreferencesAsync()", ex);
            }
        }

        /// <summary>
        /// This methos is used to save user preference
        /// </summary>
        /// <param name="userPreferenceData">userPreferenceData of type UserPreferencesModel</param>
        public void SaveUserPreference(UserPreferencesModel userPreferenceData)
        {
            try
            {
                //Save selected user preference
                Preferences.Set(userPreferenceData.Key, userPreferenceData.Value);
                userPreferenceData.ErrorCode = ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                userPreferenceData.ErrorCode = ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors("UserPreferencesService.SaveUserPreferenceAsync()", ex);
            }
        }

        /// <summary>
        /// This method used to get user preferences
        /// </summary>
        /// <param name="key">key of type string</param>
        /// <returns>UserPreferencesModel</returns>
        public UserPreferencesModel GetPreferencesByKey(string key)
        {
            UserPreferencesModel userPreferenceData = new UserPreferencesModel
            {
                Key = key
            };
            try
            {
                // A key that has never been saved reads as an empty string, not null, so callers
                // test with IsNullOrWhiteSpace.
                userPreferenceData.Value = Preferences.Get(key, string.Empty);
                userPreferenceData.ErrorCode = ErrorCodes.NoError;
                
            }
            catch (Exception ex)
            {
                userPreferenceData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;

                LogErrors("UserPreferencesService.GetPreferencesByKey()", ex);
            }
            return userPreferenceData;
        }

        /// <summary>
        /// This method used to check app launch status
        /// </summary>
        /// <returns>AppLaunchStatus</returns>
        public AppLaunchStatus CheckAppLaunchStatus()
        {
            var userPreferencesData = GetPreferencesByKey("AppLaunchStatus");
            // With no stored status or a read error, launch restarts at language selection. A
            // stored value that is not a number makes Convert.ToInt16 throw to the caller, because
            // this line has no catch.
            if (userPreferencesData == null || userPreferencesData.ErrorCode != ErrorCodes.NoError || string.IsNullOrWhiteSpace(userPreferencesData.Value))
                return AppLaunchStatus.Startup;
            else
                return (AppLaunchStatus)(Convert.ToInt16(userPreferencesData.Value));
        }

        /// <summary>
        /// This method saves the selected language
        /// </summary>
        /// <param name="selectedLanguage">selectedLanguage of type string</param>
        /// <param name="resultData">resultData of type BaseDTO</param>
        /// <returns>Task</returns>
        public async Task SaveSelectedLanguageAsync(string selectedLanguage, BaseDTO resultData)
        {
            try
            {
                UserPreferencesModel userPreferenceData = new UserPreferencesModel
                {
                    Key = "UserPrefLanguage",
                    Value = selectedLanguage
                };
                // SaveUserPreference catches its own errors, so its result is read from the
                // model's ErrorCode.
                SaveUserPreference(userPreferenceData);

                resultData.ErrorCode = userPreferenceData.ErrorCode;
                // The resource and text translation sync dates are reset only after the language
                // is saved. The next syncs then send the default date and download the texts for
                // the new language.
                if (userPreferenceData.ErrorCode == ErrorCodes.NoError)
                {
                    //Set LastSyncDateTime as empty
                    await new DataSyncService().UpdateDateSyncedFromServerAsync(resultData, DataSyncFor.LocalizationResource, GetDefaultDateTime());
                    await new DataSyncService().UpdateDateSyncedFromServerAsync(resultData, DataSyncFor.TextTranslations, GetDefaultDateTime());
                }
            }
            catch (Exception ex)
            {
                resultData.ErrorCode = ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors("UserPreferencesService.SaveSelectedLanguageAsync()", ex);
            }
        }

        /// <summary>
        /// This method sets health status for user
        /// </summary>
        /// <param name="observationType">observationType of type ObservationType</param>
        /// <param name="count">count of type int</param>
        public void SetHealthStatusForUser(ObservationType observationType, int count)
        {
            UserPreferencesModel userPreferenceData = new UserPreferencesModel();

            try
            {
                //Get preference value
                userPreferenceData = GetPreferencesByKey($"{observationType.ToString()}EnabledStatus");
                //Set health status for user
                if (userPreferenceData != null)
                {
                    //When count is greater than 0, will directly point to records found
                    if (count > 0)
                        userPreferenceData.Value = "5";
                    //When no status is stored yet, start with the first status
                    else if (string.IsNullOrWhiteSpace(userPreferenceData.Value))
                        userPreferenceData.Value = "1";
                    //When count is 0, will point to the message that no data found
                    else if (userPreferenceData.Value != "4" && userPreferenceData.Value != "5")
                        userPreferenceData.Value = Convert.ToString(Convert.ToInt16(userPreferenceData.Value) + 1);
                }
                else
                {
                    // GetPreferencesByKey always returns a model, so this branch does not run for
                    // the shown code. If it did, userPreferenceData would be null here and these
                    // lines would throw.
                    userPreferenceData.Key = $"{observationType.ToString()}EnabledStatus";
                    userPreferenceData.Value = count > 0 ? "5" : "1";
                }
                // The key on this model is "<ObservationType>EnabledStatus", for example
                // "BodyWeightEnabledStatus".
                SaveUserPreference(userPreferenceData);
            }
            catch (Exception ex)
            {
                userPreferenceData.ErrorCode = ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors("UserPreferencesService.SetHealthStatusForUser()", ex);
            }
        }

        /// <summary>
        /// This method clears health status for user
        /// </summary>
        public void ClearUsersHealthStatus()
        {
            //Clear Body Weight status
            UpdateHealthStatus(ObservationType.Weight, "0");

            //Clear Oxygen saturation status
            UpdateHealthStatus(ObservationType.OxygenSaturation, "0");
        }

        /// <summary>
        /// This method updates health status
        /// </summary>
        /// <param name="observationType">observationType of type ObservationType</param>
        /// <param name="status">status of type string</param>
        public void UpdateHealthStatus(ObservationType observationType, string status)
        {
            UserPreferencesModel userPreferenceData = new UserPreferencesModel();
            try
            {
                //Get preference value
                userPreferenceData = GetPreferencesByKey($"{observationType.ToString()}EnabledStatus");
                //Set health status for user
                if (userPreferenceData != null)
                {
                    // The status string is stored as given. "0" is one of the values
                    // IsAppConnectedToHealthAccount reads as not connected.
                    userPreferenceData.Value = status;
                }
                SaveUserPreference(userPreferenceData);
            }
            catch (Exception ex)
            {
                userPreferenceData.ErrorCode = ErrorCodes.ErrorWhileInsertingRecords;
                LogErrors("UserPreferencesService.UpdateHealthStatusAsync()", ex);
            }
        }

        /// <summary>
        /// This method updates app launch status
        /// </summary>
        /// <param name="appLaunchStatus">appLaunchStatus of type AppLaunchStatus</param>
        /// <returns>bool</returns>
        public bool UpdateAppLaunchStatus(AppLaunchStatus appLaunchStatus)
        {
            try
            {
                var appLaunchStatusData = new UserPreferencesModel
                {
                    Key = "AppLaunchStatus",
                    Value = Convert.ToString((int)appLaunchStatus)
                };
                SaveUserPreference(appLaunchStatusData);

                //Set IsFirstSyncComplete key value to update the user of the start of the app
                if (appLaunchStatus == AppLaunchStatus.AfterDashboard)
                {
                    // IsFirstSyncComplete is true only while the stored launch status is
                    // AfterDashboard; any other status turns it back to false.
                    Preferences.Set("IsFirstSyncComplete", true);
                }
                else
                {
                    Preferences.Set("IsFirstSyncComplete", false);
                }
                return true;
            }
            catch
            {
                // The bool reflects only exceptions thrown from this block; a save failure caught
                // inside SaveUserPreference still returns true.
                return false;
            }
        }

        /// <summary>
        /// This method used to check health status
        /// </summary>
        /// <param name="observationType">observationType of type ObservationType</param>
        public bool IsAppConnectedToHealthAccount(ObservationType observationType)
        {
            var userPreferencesData = GetPreferencesByKey($"{observationType.ToString()}EnabledStatus");
            // A read error, an empty value and statuses 1 to 3 or 5 all count as connected here;
            // only "0" and "4" return false.
            if ((userPreferencesData.ErrorCode == ErrorCodes.NoError) && (userPreferencesData != null))
            {
                if ((userPreferencesData.Value == "0") || (userPreferencesData.Value == "4"))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
