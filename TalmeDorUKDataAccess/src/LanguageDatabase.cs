using TalmeDor.UK.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// Local store for the languages list, upserted per language inside one transaction.
    /// </summary>
    public class LanguageDatabase : BaseDatabase
    {
        /// <summary>
        /// Saves the languages asynchronous.
        /// </summary>
        /// <param name="languagesData">The languages data.</param>
        /// <param name="lastSyncedDate">The last synced date.</param>
        /// <returns></returns>
        public async Task SaveLanguagesAsync(LanguageDTO languagesData, DateTimeOffset lastSyncedDate)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(transaction =>
            {
                // A default sync date means no earlier sync, so the table is emptied first and the
                // batch becomes the full contents.
                if (lastSyncedDate == Utilities.GenericMethods.GetDefaultDateTime())
                {
                    transaction.Execute("DELETE FROM LanguageModel");
                }

                // One timestamp is taken per batch so every row written in this call gets the same
                // CreatedOn or LastModifiedOn.
                languagesData.LastModifiedOn = Utilities.GenericMethods.GetUTCDateTime();

                foreach (LanguageModel language in languagesData.Languages)
                {
                    // Existence is checked on SystemId and LanguageCode. LanguageCode is the
                    // primary key, so the update below touches only that row.
                    LanguageModel existingLanguage = transaction.FindWithQuery<LanguageModel>("SELECT * FROM LanguageModel WHERE SystemId = ? AND LanguageCode = ? ",
                        language.SystemId, language.LanguageCode);

                    if (existingLanguage == null)
                    {
                        //Insert Record
                        transaction.Execute("INSERT INTO LanguageModel (LanguageCode, SystemId, Language, IsLeftAligned, Selected, CreatedOn, LastModifiedOn) VALUES (?, ?, ?, ?, ?, ?, ?)",
                            language.LanguageCode, language.SystemId, language.Language, language.IsLeftAligned, language.Selected, languagesData.LastModifiedOn, languagesData.LastModifiedOn);
                    }
                    else
                    {
                        //Update Record
                        transaction.Execute("UPDATE LanguageModel SET Language = ?, IsLeftAligned = ?, Selected = ?, LastModifiedOn = ? WHERE LanguageCode = ? ",
                            language.Language, language.IsLeftAligned, language.Selected, languagesData.LastModifiedOn, language.LanguageCode);
                    }
                }
            });

            // Set only after the transaction completes; if it throws, ErrorCode is left untouched.
            languagesData.ErrorCode = Utilities.Enums.ErrorCodes.NoError;
        }


        /// <summary>
        /// Gets the supported languages asynchronous.
        /// </summary>
        /// <param name="languageData">The language data.</param>
        /// <returns></returns>
        public async Task GetSupportedLanguagesAsync(LanguageDTO languageData)
        {
            languageData.Languages = await DataBaseConnection.SqlConnection.QueryAsync<LanguageModel>("SELECT * FROM LanguageModel");
        }

        /// <summary>
        /// Gets the language by language code asynchronous.
        /// </summary>
        /// <param name="userPreferredLang">The user preferred lang.</param>
        /// <returns></returns>
        public async Task<LanguageModel> GetLanguageByLanguageCodeAsync(string userPreferredLang)
        {
            // Returns null when no row has that code.
            return await DataBaseConnection.SqlConnection.FindWithQueryAsync<LanguageModel>("SELECT * FROM LanguageModel WHERE LanguageCode = ?",
                userPreferredLang);
        }
    }
}
