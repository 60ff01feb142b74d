/*
 * Reads and writes localized text resources in ResourceModel, each joined with any matching
 * ValidationModel row that holds field rules such as required, disabled, range and regular
 * expression. Reads filter on the locale stored in the UserPrefLanguage preference, which yields
 * an empty string when unset. SaveResourcesAsync applies a synced batch in one transaction. Inside
 * that same transaction it calls VerifyResourcesConfigAsync, which recounts the stored resources
 * and passes the count to VerifyConfig. VerifyResourcesConfigAsync can also be called on its own,
 * and then it opens its own transaction for the count.
 */
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TalmeDor.UK.DataAccess
{
    public class ResourceDatabase : BaseDatabase
    {
        /// <summary>
        /// Gets the resource asynchronous.
        /// </summary>
        /// <param name="resourceData">The resource data.</param>
        /// <param name="groupList">The group list.</param>
        /// <param name="getCommonResources">if set to <c>true</c> [get common resources].</param>
        /// <returns></returns>
        public async Task GetResourceAsync(ResourceDTO resourceData, List<string> groupList, bool getCommonResources)
        {
            // This changes the caller's list. Reusing the list adds CommonGroup again, though a
            // repeated value inside IN returns no extra rows.
            if (getCommonResources)
            {
                groupList.Add("CommonGroup");
            }

            // The locale comes first to match the R.Locale placeholder, followed by one value per
            // group in list order.
            List<object> parameters = new List<object> { Preferences.Get("UserPrefLanguage", string.Empty) };
            parameters.AddRange(groupList);

            // One ? is generated per group: groups A, B and CommonGroup give IN (?,?,?), with four
            // parameters once the locale is counted. The LEFT JOIN keeps resources that have no
            // validation row, leaving their validation columns null.
            resourceData.Resources = await DataBaseConnection.SqlConnection.QueryAsync<ResourceModel>("SELECT R.ResourceGroup, R.ResourceKey, R.ResourceValue, V.IsRequired, V.IsDisabled , V.MinimumValue, V.MaximumValue, V.RegularExpression FROM ResourceModel R " +
                    "LEFT JOIN ValidationModel V ON V.GroupName = R.ResourceGroup AND V.Field = R.ResourceKey " +
                    "WHERE R.Locale = ? " +
                    "AND R.ResourceGroup IN (" + string.Join(",", groupList.Select(x => "?")) + ")", parameters.ToArray());

            resourceData.ErrorCode = ErrorCodes.NoError;
        }

        /// <summary>
        /// Gets the resource value asynchronous.
        /// </summary>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns></returns>
        public async Task<ResourceModel> GetResourceValueAsync(string resourceKey)
        {
            // A key may exist in several groups of one locale; this returns the first row found,
            // or null when none matches.
            return await DataBaseConnection.SqlConnection.FindWithQueryAsync<ResourceModel>("SELECT R.ResourceGroup, R.ResourceKey, R.ResourceValue, V.IsRequired, V.IsDisabled ,V.MinimumValue, V.MaximumValue, V.RegularExpression FROM ResourceModel R " +
                    "LEFT JOIN ValidationModel V ON V.GroupName = R.ResourceGroup AND V.Field = R.ResourceKey " +
                    "WHERE R.Locale = ? AND R.ResourceKey = ? ", Preferences.Get("UserPrefLanguage", string.Empty), resourceKey);
        }

        /// <summary>
        /// Saves the resources asynchronous.
        /// </summary>
        /// <param name="resources">The resources.</param>
        /// <param name="lastSyncedDate">The last synced date.</param>
        /// <returns></returns>
        public async Task SaveResourcesAsync(ResourceDTO resources, DateTimeOffset lastSyncedDate)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(transaction =>
            {
                // A default sync date means a full sync, so all stored resources are removed
                // before the batch is applied.
                if (lastSyncedDate == Utilities.GenericMethods.GetDefaultDateTime())
                {
                    transaction.Execute("DELETE FROM ResourceModel");
                }

                // The batch timestamp is kept only on the DTO; the resource statements below write
                // no timestamp columns.
                resources.LastModifiedOn = Utilities.GenericMethods.GetUTCDateTime();

                foreach (ResourceModel resource in resources.Resources)
                {
                    // Rows flagged IsDeleted are removed by ResourceId and are not inserted again
                    // in the same pass.
                    if (resource.IsDeleted)
                    {
                        transaction.Execute("DELETE FROM ResourceModel WHERE ResourceId = ?", resource.ResourceId);
                    }
                    else
                    {
                        // A row is identified by locale, group and key. The update targets the
                        // stored row's ResourceId, so an incoming row with a different ResourceId
                        // leaves the stored ID unchanged.
                        ResourceModel existingResource = transaction.FindWithQuery<ResourceModel>("SELECT * FROM ResourceModel WHERE Locale = ? AND ResourceGroup = ? AND ResourceKey = ?",
                        resource.Locale, resource.ResourceGroup, resource.ResourceKey);

                        if (existingResource == null)
                        {
                            //Insert Record
                            transaction.Execute("INSERT INTO ResourceModel(ResourceId, Locale, ResourceGroup, ResourceKey, ResourceValue) VALUES (?, ?, ?, ?, ?)",
                                resource.ResourceId, resource.Locale, resource.ResourceGroup, resource.ResourceKey, resource.ResourceValue);
                        }
                        else
                        {
                            //Update Record
                            transaction.Execute("UPDATE ResourceModel SET ResourceValue = ? WHERE ResourceId = ?",
                                resource.ResourceValue, existingResource.ResourceId);
                        }
                    }
                }

                // The lambda is synchronous, so the task is blocked on here. With a non-null
                // connection, VerifyResourcesConfigAsync takes the branch with no await and
                // completes before it returns. Passing transaction makes the count include this
                // batch's uncommitted rows.
                VerifyResourcesConfigAsync(resources, transaction).GetAwaiter().GetResult();
            });
        }

        /// <summary>
        /// Checks the resource based on language.
        /// </summary>
        /// <param name="userLanguage">The user language.</param>
        /// <returns></returns>
        public async Task<int> CheckResourceBasedOnLanguage(string userLanguage)
        {
            // Returns how many rows are stored for the locale; 0 means there are no resources for
            // that language.
            return await DataBaseConnection.SqlConnection.ExecuteScalarAsync<int>("SELECT Count(1) FROM ResourceModel WHERE Locale = ? ", userLanguage);
        }

        /// <summary>
        /// Verifies the resources configuration asynchronous.
        /// </summary>
        /// <param name="configData">The configuration data.</param>
        /// <param name="transaction">The transaction.</param>
        /// <returns></returns>
        public async Task VerifyResourcesConfigAsync(BaseDTO configData, SQLite.SQLiteConnection transaction = null)
        {
            // When no connection is passed, a separate transaction is opened just for the count.
            if (transaction == null)
            {
                await DataBaseConnection.SqlConnection.RunInTransactionAsync(resourceTransaction =>
                {
                    configData.RecordCount = GetAllResourcesCount(resourceTransaction);
                });
            }
            else
            {
                configData.RecordCount = GetAllResourcesCount(transaction);
            }

            //Verify Resource Details from SyncConfiguration table
            VerifyConfig(configData, DataSyncFor.LocalizationResource);
        }

        /// <summary>
        /// Gets all resources count.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <returns></returns>
        private int GetAllResourcesCount(SQLite.SQLiteConnection transaction)
        {
            // InformedConsentGroup and MenuGroup rows are left out of the count: 120 rows with 15
            // in those groups give 105.
            return transaction.Table<ResourceModel>().Where(x => x.ResourceGroup != "InformedConsentGroup" && x.ResourceGroup != "MenuGroup").Count();
        }
    }
}
