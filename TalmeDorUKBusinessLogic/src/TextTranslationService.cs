using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// This class provides the methods to perform text translation functionality
    /// </summary>
    public class TextTranslationService : BaseService
    {
        #region Constructor

        /// <summary>
        /// Constructor of TextTranslationService class
        /// </summary>
        public TextTranslationService() { }

        #endregion
        #region Private Methods

        //Declare private constants
        private const string _FILE_NAME = "TextTranslationService";

        #endregion

        #region Public Methods
        /// <summary>
        /// This method syncs the text translations from server
        /// </summary>
        /// <param name="returnResult">returnResult of type BaseDTO</param>
        /// <param name="httpClient">httpClient of type HttpClient</param>
        /// <param name="lastSyncDateTime">lastSyncDateTime of type DateTimeOffset</param>
        /// <param name="cancellationToken">cancellationToken of type CancellationToken</param>
        /// <returns>Task</returns>
        public async Task SyncTextTranslationsFromServerAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset? lastSyncDateTime, CancellationToken cancellationToken)
        {
            // Any failure, including a cancelled token or a bad number in the data, leaves
            // returnResult as ErrorWhileDataSynchroniztion; nothing is rethrown to the caller.
            try
            {
                ServiceDTO response = new ServiceDTO();
                HttpService httpService = new HttpService();
                // When lastSyncDateTime is null, ModifiedSince carries a null value, so the
                // request is a full download instead of one limited to changes since the last
                // sync.
                var httpRequestModel = new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    CancellationToken = cancellationToken,
                    AuthType = AuthorizationType.Basic,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetTextTranslationsUrlKey"),
                    QueryParameters = new Dictionary<string, string>() { { "MobileApp", Preferences.Get("AppName", null) },
                        { "LanguageCode", Preferences.Get("UserPrefLanguage", string.Empty) }, {"page[size]", "500"},
                        {"ModifiedSince", lastSyncDateTime?.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")}}
                };

                // The call fills response rather than returning a value; its ErrorCode is copied
                // to returnResult before any data is read.
                await httpService.GetAsync<List<KeyValuePair<string, string>>>(response, httpRequestModel);

                returnResult.ErrorCode = response.ErrorCode;
                if (returnResult.ErrorCode == ErrorCodes.NoError)
                {
                    // An empty or missing data array is not an error: ErrorCode stays NoError and
                    // RecordCount is left untouched.
                    var dataArray = CheckServiceResponseDataAsync(response.Response);
                    if (dataArray != null && dataArray.HasValues)
                    {
                        // Each item needs a numeric "id"; a missing or non-numeric id throws from
                        // Convert.ToInt32 and the whole batch is reported as a sync failure with
                        // nothing saved.
                        TextTranslationDTO textTranslations = new TextTranslationDTO { TextTranslations = dataArray.Select(dataItem => new TextTranslationModel
                        {
                            TextTranslationId = Convert.ToInt32(Convert.ToString(dataItem["id"])),
                            Locale = Convert.ToString(dataItem["Culture"]),
                            ContentTitle = Convert.ToString(dataItem["ContentTitle"]),
                            TranslatedContent = Convert.ToString(dataItem["TranslatedContent"])
                        }).ToList() };
                        if (textTranslations.TextTranslations?.Count > 0)
                        {
                            // Only the single page requested (page size 500) is saved here; no
                            // further pages are fetched in this method.
                            await (new TextTranslationsDatabase()).SaveTextTranslationAsync(textTranslations);

                            // RecordCount is the number of rows received in this call, for example
                            // 500 when the page is full.
                            returnResult.RecordCount = textTranslations.TextTranslations.Count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;

                LogErrors("TextTranslationService.SyncTextTranslationsFromServerAsync", ex);
            }
        }

        /// <summary>
        /// This method gets text translations by content title
        /// </summary>
        /// <param name="contentTitle">contentTitle of type string</param>
        /// <returns>Task<TextTranslationModel></returns>
        public async Task<TextTranslationModel> GetTextTranslationsByContentTitleAsync(string contentTitle)
        {
            // Starting from an empty model means a failure still returns a non-null result
            // carrying the error code.
            TextTranslationModel textTranslationData = new TextTranslationModel();
            try
            {
                //Get Locale
                string locale = (new UserPreferencesService()).GetPreferencesByKey("UserPrefLanguage").Value;

                //Get Text translation from db
                using (TextTranslationsDatabase textTranslationsDB = new TextTranslationsDatabase())
                {
                    // The locale comes from the stored UserPrefLanguage, which is an empty string
                    // when no language has been chosen.
                    textTranslationData = await textTranslationsDB.GetTextTranslationAsync(contentTitle, locale);
                }
                // If the database returns null here, setting ErrorCode throws and the catch
                // reports ErrorWhileRetrievingRecords, but the method then returns null.
                textTranslationData.ErrorCode = ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                textTranslationData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;

                LogErrors("TextTranslationService.GetTextTranslationsByContentTitleAsync", ex);
            }
            return textTranslationData;
        }
        #endregion
    }
}
