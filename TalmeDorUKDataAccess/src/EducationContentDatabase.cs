/*
 * Reads and writes education content rows in the local SQLite store through the connection from
 * BaseDatabase. Results go back by filling an EducationDTO rather than as return values. The two
 * readers set Educations, and one also sets RecordCount, from a filtered select. The saver upserts
 * every row in Educations, keyed on ID, inside one transaction. It either rewrites all content
 * columns of an existing row or, for a URL update, touches only URL and LastModifiedOn, so the
 * caller chooses how much of a stored row to overwrite.
 */
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// Holds the database methods for the Educational Content utility.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.DataAccess.BaseDatabase" />
    public class EducationContentDatabase : BaseDatabase
    {
        /// <summary>
        /// Fills educationData.Educations with library items, meaning AssignedFrom equals
        /// ActivityAssignedFrom.Default and ShowLibrary is true, optionally narrowed to one
        /// category. A noOfRecordsToDisplay above -1 becomes a LIMIT clause: 5 gives "LIMIT 5" and
        /// 0 gives "LIMIT 0", which returns no rows. A value of -1 or lower leaves the result
        /// unbounded.
        /// </summary>
        public async Task GetEducationsAsync(EducationDTO educationData, int noOfRecordsToDisplay, string educationCategory)
        {
            // A null, empty or whitespace category means no category filter and takes the
            // random-order branch.
            if (string.IsNullOrWhiteSpace(educationCategory))
            {
                // ORDER BY RANDOM() draws a fresh sample on each call when a LIMIT applies, so
                // repeated calls with 3 can return three different items.
                educationData.Educations = await DataBaseConnection.SqlConnection.QueryAsync<EducationContentModel>($"Select * from {nameof(EducationContentModel)}" +
                $" Where {nameof(EducationContentModel.AssignedFrom)} = ?" +
                $" and {nameof(EducationContentModel.ShowLibrary)} = ? ORDER BY RANDOM() " +
                $"{(noOfRecordsToDisplay > -1 ? $"LIMIT {noOfRecordsToDisplay}" : string.Empty)}", ActivityAssignedFrom.Default, true, noOfRecordsToDisplay);
            }
            else
            {
                // With a category, rows are also filtered on CategoryName and no ORDER BY is
                // given. The order, and under a LIMIT which rows come back, are left to SQLite.
                educationData.Educations = await DataBaseConnection.SqlConnection.QueryAsync<EducationContentModel>($"Select * from {nameof(EducationContentModel)}" +
                                $" Where {nameof(EducationContentModel.AssignedFrom)} = ?" +
                                $" and {nameof(EducationContentModel.ShowLibrary)} = ?" +
                                $" and {nameof(EducationContentModel.CategoryName)} = ? " +
                                $"{(noOfRecordsToDisplay > -1 ? $"LIMIT {noOfRecordsToDisplay}" : string.Empty)}", ActivityAssignedFrom.Default, true, educationCategory, noOfRecordsToDisplay);
            }
        }

        /// <summary>
        /// Looks up content by one identifier and reports how many rows matched. The same
        /// educationId is compared against Notification when isTaskDetailRequest is true and
        /// against ServerId otherwise, so the caller must pass the kind of id the flag selects.
        /// </summary>
        public async Task GetEducationContentAsync(string educationId, bool isTaskDetailRequest, EducationDTO educationData)
        {
            educationData.Educations = await DataBaseConnection.SqlConnection.QueryAsync<EducationContentModel>($"Select * from {nameof(EducationContentModel)}" +
                $" Where {(isTaskDetailRequest ? nameof(EducationContentModel.Notification) : nameof(EducationContentModel.ServerId))} = ?", educationId);
            // RecordCount becomes the row count, or 0 when the query gives an empty list or null.
            educationData.RecordCount = educationData.Educations?.Count > 0 ? educationData.Educations.Count : 0;
        }

        /// <summary>
        /// Inserts each item of educationData.Educations whose ID is not yet stored and updates the
        /// rest. Everything runs in one transaction, so a failing statement rolls back every row
        /// written in this call.
        /// </summary>
        public async Task SaveEducationContentAsync(EducationDTO educationData, bool isURLUpdateRequest = false)
        {
            // One timestamp from GenericMethods.GetDefaultDateTime is stored on the DTO and reused
            // for every row, so all rows written by one call share the same LastModifiedOn.
            educationData.LastModifiedOn = GenericMethods.GetDefaultDateTime();
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                foreach (EducationContentModel item in educationData.Educations)
                {
                    // Existence is checked per item by ID inside the same transaction. An ID
                    // repeated within Educations is therefore inserted the first time and updated
                    // the second time.
                    if (transaction.FindWithQuery<EducationContentModel>($"Select * from {nameof(EducationContentModel)} Where {nameof(EducationContentModel.ID)} = ?", item.ID) == null)
                    {
                        // A new row gets the batch timestamp as both CreatedOn and LastModifiedOn.
                        // The 23 placeholders match the 23 listed columns in order.
                        transaction.Execute($"INSERT INTO {nameof(EducationContentModel)}" +
                            $"({nameof(EducationContentModel.ID)} ," +
                            $" {nameof(EducationContentModel.URL)} ," +
                            $" {nameof(EducationContentModel.AssignedFrom)} ," +
                            $" {nameof(EducationContentModel.ServerId)} ," +
                            $" {nameof(EducationContentModel.Notification)} ," +
                            $" {nameof(EducationContentModel.CategoryName)} ," +
                            $" {nameof(EducationContentModel.ContentItem)} ," +
                            $" {nameof(EducationContentModel.ContentItemName)} ," +
                            $" {nameof(EducationContentModel.Name)} ," +
                            $" {nameof(EducationContentModel.Type)} ," +
                            $" {nameof(EducationContentModel.Explanation)} ," +
                            $" {nameof(EducationContentModel.Culture)} ," +
                            $" {nameof(EducationContentModel.ShowLibrary)} ," +
                            $" {nameof(EducationContentModel.Text)} ," +
                            $"{nameof(EducationContentModel.VideoData)} ," +
                            $"{nameof(EducationContentModel.URLCaption)} ," +
                            $"{nameof(EducationContentModel.URLDescription)} ," +
                            $"{nameof(EducationContentModel.DocumentType)} ," +
                            $"{nameof(EducationContentModel.DocumentName)}," +
                            $"{nameof(EducationContentModel.DocumentURL)} ," +
                            $"{nameof(EducationContentModel.DocumentContentBase64)} ," +
                            $"{nameof(EducationContentModel.LastModifiedOn)} ," +
                            $"{nameof(EducationContentModel.CreatedOn)})" +
                            $"VALUES(?, ?, ?, ?, ?, ?, ?,?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                            item.ID, item.URL, item.AssignedFrom, item.ServerId, item.Notification, item.CategoryName, item.ContentItem, item.ContentItemName, item.Name, item.Type, item.Explanation,
                            item.Culture, item.ShowLibrary, item.Text, item.VideoData, item.URLCaption, item.URLDescription, item.DocumentType, item.DocumentName, item.DocumentURL,
                            item.DocumentContentBase64, educationData.LastModifiedOn, educationData.LastModifiedOn);
                    }
                    else
                    {
                        // With isURLUpdateRequest set, only URL and the timestamp change. Every
                        // other stored column keeps its value even when the incoming item differs.
                        if (isURLUpdateRequest)
                        {
                            transaction.Execute($" UPDATE {nameof(EducationContentModel)} SET {nameof(EducationContentModel.URL)} = ? , {nameof(EducationContentModel.LastModifiedOn)} = ? WHERE {nameof(EducationContentModel.ID)} = ?",
                            item.URL, educationData.LastModifiedOn, item.ID);
                        }
                        else
                        {
                            // The full update rewrites every content column from the item but
                            // leaves ID and CreatedOn alone, so the original creation time
                            // survives later saves.
                            transaction.Execute($" UPDATE {nameof(EducationContentModel)} SET" +
                            $" {nameof(EducationContentModel.URL)} = ?," +
                            $" {nameof(EducationContentModel.AssignedFrom)} = ? ," +
                            $" {nameof(EducationContentModel.ServerId)} = ? ," +
                            $" {nameof(EducationContentModel.Notification)} = ? ," +
                            $" {nameof(EducationContentModel.CategoryName)} = ? ," +
                            $" {nameof(EducationContentModel.ContentItem)} = ? ," +
                            $" {nameof(EducationContentModel.ContentItemName)} = ? ," +
                            $" {nameof(EducationContentModel.Name)} = ? ," +
                            $" {nameof(EducationContentModel.Type)} = ? ," +
                            $" {nameof(EducationContentModel.Explanation)} = ? ," +
                            $" {nameof(EducationContentModel.Culture)} = ? ," +
                            $" {nameof(EducationContentModel.ShowLibrary)} = ? ," +
                            $" {nameof(EducationContentModel.Text)} = ? ," +
                            $"{nameof(EducationContentModel.VideoData)} = ? ," +
                            $"{nameof(EducationContentModel.URLCaption)} = ? ," +
                            $"{nameof(EducationContentModel.URLDescription)} = ? ," +
                            $"{nameof(EducationContentModel.DocumentType)} = ? ," +
                            $"{nameof(EducationContentModel.DocumentName)} = ? ," +
                            $"{nameof(EducationContentModel.DocumentURL)} = ? ," +
                            $"{nameof(EducationContentModel.DocumentContentBase64)} = ? ," +
                            $"{nameof(EducationContentModel.LastModifiedOn)} = ? " +
                            $"WHERE {nameof(EducationContentModel.ID)} = ?",
                            item.URL, item.AssignedFrom, item.ServerId, item.Notification, item.CategoryName, item.ContentItem, item.ContentItemName, item.Name, item.Type, item.Explanation,
                            item.Culture, item.ShowLibrary, item.Text, item.VideoData, item.URLCaption, item.URLDescription, item.DocumentType, item.DocumentName, item.DocumentURL,
                            item.DocumentContentBase64, educationData.LastModifiedOn, item.ID);
                        }
                    }
                }
            });
        }
    }
}
