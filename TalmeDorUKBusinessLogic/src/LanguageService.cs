/*
 * Keeps a local table of languages in step with the server and serves it to the UI.
 * SyncLanguagesFromServerAsync fetches languages changed since the last sync for the fixed
 * MasterCompany system and saves them with that sync time. GetSupportedLanguagesAsync reads the
 * saved list and colours the entry matching the user's language preference so it stands out, and
 * GetLanguagesByLanguageCodeAsync looks up one entry. Failures are logged and reported through
 * ErrorCode on the object passed in or returned, rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;

namespace TalmeDor.UK.BusinessLogic
{
    public class LanguageService : BaseService
    {
        #region Sync data to Local DB
        /// <summary>
        /// Prefix for the method name in every error logged by this class.
        /// </summary>
        private const string _FILE_NAME = "LanguageService";

        /// <summary>
        /// The result flows through returnResult. ErrorCode starts as the HTTP call's code, is
        /// replaced by the save's code when rows are stored, and RecordCount is set only then; a
        /// null or empty payload leaves the HTTP code and no count.
        /// </summary>
        internal async Task SyncLanguagesFromServerAsync(BaseDTO returnResult, HttpClient httpClient,
            DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            try
            {
                var response = new ServiceDTO();
                var httpService = new HttpService();

                // Set data
                await httpService.GetAsync(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    AuthType = Enums.AuthorizationType.Basic,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetLanguagesUrlKey"),
                    QueryParameters = new Dictionary<string, string>
                    {
                        {"ModifiedSince", lastSyncedDate.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")},
                        {"SystemId", "MasterCompany"}
                    },
                    CancellationToken = cancellationToken
                });

                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == Enums.ErrorCodes.NoError)
                {
                    JToken dsLanguages = CheckServiceResponseDataAsync(response.Response);
                    if (dsLanguages != null && dsLanguages.HasValues)
                    {
                        // A blank or missing IsLeftAligned counts as left-aligned, so "" gives
                        // true while "false" gives false; any text Convert.ToBoolean cannot read
                        // throws, and the catch reports a sync error.
                        var languageData = new LanguageDTO
                        {
                            Languages = dsLanguages.Select(dataItem => new LanguageModel
                            {
                                SystemId = "MasterCompany",
                                LanguageCode = (string)dataItem["LanguageCode"],
                                Language = (string)dataItem["Language"],
                                IsLeftAligned = string.IsNullOrWhiteSpace((string)dataItem["IsLeftAligned"]) || Convert.ToBoolean(dataItem["IsLeftAligned"])
                            }).ToList()
                        };

                        if (languageData.Languages?.Count > 0)
                        {
                            await new LanguageDatabase().SaveLanguagesAsync(languageData, lastSyncedDate);
                            returnResult.ErrorCode = languageData.ErrorCode;
                            returnResult.RecordCount = languageData.Languages.Count;
                        }
                    }
                }
            }
            catch (Exception exce)
            {
                // Parse and save failures land here too, so the code reported is the sync error
                // even if the HTTP call had succeeded.
                returnResult.ErrorCode = Enums.ErrorCodes.ErrorWhileDataSynchroniztion;

                LogErrors($"{_FILE_NAME}.SyncLanguagesFromServerAsync()", exce);
            }
        }
        #endregion


        /// <summary>
        /// Fills languageData from the database, then sets TextColor and CellBackgroundColor on
        /// each entry. The one whose code equals the UserPrefLanguage preference gets the dark
        /// highlight colours; every other one gets a light text colour on a transparent cell.
        /// </summary>
        public async Task GetSupportedLanguagesAsync(LanguageDTO languageData)
        {
            try
            {
                using (var languagesDB = new LanguageDatabase())
                {
                    var userPreference = new UserPreferencesService();

                    await languagesDB.GetSupportedLanguagesAsync(languageData);

                    if (languageData.Languages?.Count > 0)
                    {
                        string selectedLanguageCode = userPreference.GetPreferencesByKey("UserPrefLanguage").Value;

                        languageData.Languages.ForEach(language =>
                        {
                            if (language.LanguageCode == selectedLanguageCode)
                            {
                                // The resource keys must exist in the application resources, or
                                // the indexer throws and the catch sets Error.
                                language.TextColor = Color.FromHex(Application.Current.Resources["darkPrimaryBackgroundColor"].ToString());
                                language.CellBackgroundColor = Color.FromHex(Application.Current.Resources["darkBackgroundListItemTitle1RowColor"].ToString());
                            }
                            else
                            {
                                language.TextColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString());
                                language.CellBackgroundColor = Color.Transparent;
                            }
                        });
                    }

                    // Set after the colouring so success is reported even for an empty list,
                    // replacing any code the database read left.
                    languageData.ErrorCode = Enums.ErrorCodes.NoError;
                }
            }
            catch (Exception exce)
            {
                languageData.ErrorCode = Enums.ErrorCodes.Error;
                LogErrors($"{_FILE_NAME}.GetSupportedLanguagesAsync()", exce);
            }
        }

        /// <summary>
        /// Returns the database's result for the code. On an exception it returns a new model whose
        /// ErrorCode is Error, so the caller gets an object instead of the exception.
        /// </summary>
        public async Task<LanguageModel> GetLanguagesByLanguageCodeAsync(string userPreferredlang)
        {
            try
            {
                using (var languagesDB = new LanguageDatabase())
                {
                    return await languagesDB.GetLanguageByLanguageCodeAsync(userPreferredlang);
                }
            }
            catch (Exception exce)
            {
                LogErrors($"{_FILE_NAME}.GetLanguagesByLanguageCodeAsync()", exce);
                return new LanguageModel { ErrorCode = Enums.ErrorCodes.Error };
            }
        }
    }
}
