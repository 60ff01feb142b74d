/*
 * Stores translated titles and content per locale and reads them back by content title.
 * SaveTextTranslationAsync upserts the whole batch in one transaction and stamps every row with a
 * single timestamp. It sets the DTO's error code inside that transaction. GetTextTranslationAsync
 * returns an empty model rather than null when no translation exists for the locale and title
 * pair.
 */
using System;
using System.Threading.Tasks;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// Text Translations database class
    /// </summary>
    public class TextTranslationsDatabase : BaseDatabase
    {
        /// <summary>
        /// Save TextTranslations to local database
        /// </summary>
        /// <param name="textTranslations">TextTranslations Data model</param>
        public async Task SaveTextTranslationAsync(TextTranslationDTO textTranslations)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(
                transaction =>
                {
                    // One timestamp serves the whole batch; it is kept on the DTO and used for
                    // both CreatedOn and LastModifiedOn of every row written.
                    textTranslations.LastModifiedOn = GenericMethods.GetUTCDateTime();
                    foreach (var translation in textTranslations.TextTranslations)
                    {
                        // Existence is tested on Locale together with TextTranslationId, while the
                        // update below selects its row by TextTranslationId alone.
                        var translationData = transaction.FindWithQuery<TextTranslationModel>("SELECT * FROM TextTranslationModel WHERE Locale = ? AND TextTranslationId = ?", translation.Locale, translation.TextTranslationId);
                        if (translationData == null)
                        {
                            transaction.Execute(
                                    "INSERT INTO TextTranslationModel (TextTranslationId, ContentTitle, Locale, TranslatedTitle, TranslatedContent, CreatedOn, LastModifiedOn) VALUES (?, ?, ?, ?, ?, ?, ?)", translation.TextTranslationId, translation.ContentTitle, translation.Locale, translation.TranslatedTitle, translation.TranslatedContent, textTranslations.LastModifiedOn, textTranslations.LastModifiedOn);
                        }
                        else
                        {
                            // TextTranslationId is the primary key, so only the row found above
                            // takes these values.
                            transaction.Execute(
                                   "UPDATE TextTranslationModel SET ContentTitle = ?, Locale = ?, TranslatedTitle = ?, TranslatedContent = ?, LastModifiedOn = ? WHERE TextTranslationId = ? ", translation.ContentTitle, translation.Locale, translation.TranslatedTitle, translation.TranslatedContent, textTranslations.LastModifiedOn, translation.TextTranslationId);
                        }
                    }
                    // This line is reached only if every statement succeeded, because an exception
                    // leaves the lambda before it runs.
                    textTranslations.ErrorCode = ErrorCodes.NoError;
                });
        }

        /// <summary>
        /// Get text translation
        /// </summary>
        /// <param name="contentTitle">Content Title</param>
        /// <param name="usersLanguage">User selected language</param>
        /// <returns>TextTranslationModel Task</returns>
        public async Task<TextTranslationModel> GetTextTranslationAsync(string contentTitle, string usersLanguage)
        {
            // Matches on both locale and content title; when more than one row fits, the first one
            // found is used.
            var translations = await DataBaseConnection.SqlConnection.FindWithQueryAsync<TextTranslationModel>(
                                              @"SELECT * FROM TextTranslationModel WHERE Locale = ? AND ContentTitle = ?", usersLanguage, contentTitle);

            // A new model stands in for a missing row, so callers need no null check. Its
            // properties then hold whatever defaults TextTranslationModel gives them.
            return translations ?? new TextTranslationModel();
        }
    }
}
