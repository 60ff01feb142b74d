/*
 * Reads and saves informed consent rows in the local SQLite store, keyed by ConsentTypeName. Saves
 * upsert one consent, or every consent in an InformedConsentDTO, in a transaction and stamp each
 * with the current UTC time. For syncing, one method reads rows with IsSynced '0' and another
 * later marks the consents the caller reports as synced.
 */
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// Holds the database methods for the Informed Gonsent utility.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.DataAccess.BaseDatabase" />
    public class InformedConsentDatabase : BaseDatabase
    {
        /// <summary>
        /// Gets the consents asynchronous.
        /// </summary>
        public async Task GetConsentsAsync(InformedConsentDTO consentData)
        {
            // Loads every stored consent, with no filter or ordering.
            consentData.Consents = await DataBaseConnection.SqlConnection.QueryAsync<InformedConsentModel>($"SELECT * FROM {nameof(InformedConsentModel)}");
        }
		
		 /// <summary>
		 /// Returns primary consents not yet granted (open or revoked).
		 /// </summary>
		 public async Task GetApprovalPendingConsentsAsync(InformedConsentDTO consentData)
        {
            // Selects primary consents whose Status is anything other than ConsentStatus.Granted.
            consentData.Consents = await DataBaseConnection.SqlConnection.QueryAsync<InformedConsentModel>($"SELECT * FROM {nameof(InformedConsentModel)} WHERE {nameof(InformedConsentModel.IsPrimary)} = ? AND {nameof(InformedConsentModel.Status)} != ?",true,ConsentStatus.Granted);
        }

        /// <summary>
        /// Saves the consent data asynchronous.
        /// </summary>
        public async Task SaveConsentDataAsync(InformedConsentDTO consentData)
        {
            // All consents are saved in one transaction, so one failure rolls back the whole
            // batch.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                foreach (InformedConsentModel item in consentData.Consents)
                {
                    SaveConsentData(transaction, item);
                }
            });
            // Set only after the transaction completes without throwing.
            consentData.ErrorCode = ErrorCodes.NoError;
        }

        /// <summary>
        /// Saves the consent data asynchronous.
        /// </summary>
        /// <param name="consentData">The consent data.</param>
        public async Task SaveConsentDataAsync(InformedConsentModel consentData)
        {
            // Single-consent overload with the same upsert rule; ErrorCode is then set on the
            // model itself.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                SaveConsentData(transaction, consentData);
            });
            consentData.ErrorCode = ErrorCodes.NoError;
        }

        /// <summary>
        /// Marks as synced, by ConsentTypeName, each consent in the DTO whose IsSynced is already
        /// true. Consents with IsSynced false are left unchanged in storage.
        /// </summary>
        public async Task UpdateConsentsSyncStatusAsync(InformedConsentDTO conscentData)
        {
            foreach (InformedConsentModel item in conscentData.Consents.Where(c => c.IsSynced).ToList())
            {
                // Each update is a separate statement outside any transaction, so a failure
                // partway through leaves the earlier consents marked. Every row sharing the
                // ConsentTypeName is marked.
                await DataBaseConnection.SqlConnection.QueryAsync<InformedConsentModel>($"UPDATE {nameof(InformedConsentModel)} SET {nameof(item.IsSynced)} = 1 WHERE {nameof(item.ConsentTypeName)} = ?", item.ConsentTypeName);
            }
        }

        public async Task GetConsentForSyncToServerAsync(InformedConsentDTO consentData)
        {
            // Picks the consents still flagged unsynced, for upload.
            consentData.Consents = await DataBaseConnection.SqlConnection.QueryAsync<InformedConsentModel>($"SELECT * FROM {nameof(InformedConsentModel)} WHERE {nameof(InformedConsentModel.IsSynced)} = '0'");
        }

        /// <summary>
        /// Saves the consent data.
        /// </summary>
        private void SaveConsentData(SQLiteConnection transaction, InformedConsentModel item)
        {
            // The stamp is written onto the caller's item as well as into the row.
            item.LastModifiedOn = GenericMethods.GetUTCDateTime();
            // ConsentTypeName is the match key; ConsentLineId plays no part in finding rows.
            if (transaction.FindWithQuery<InformedConsentModel>($"SELECT * FROM { nameof(InformedConsentModel)} WHERE {nameof(InformedConsentModel.ConsentTypeName)} = ?", item.ConsentTypeName) == null)
            {
                // The insert sets CreatedOn and LastModifiedOn to the same stamp and does not
                // write IsSynced.
                transaction.Execute($"INSERT INTO {nameof(InformedConsentModel)} ({nameof(InformedConsentModel.ConsentLineId)}, {nameof(InformedConsentModel.ConsentTypeName)}, {nameof(InformedConsentModel.Status)}, {nameof(InformedConsentModel.IsPrimary)}, {nameof(InformedConsentModel.AllowedActions)}, {nameof(InformedConsentModel.RequiredReasonForAction)}, {nameof(InformedConsentModel.ReasonTextGranted)}, {nameof(InformedConsentModel.ReasonTextRevoked)}, {nameof(InformedConsentModel.ConsentOrganisationName)}, {nameof(InformedConsentModel.CreatedOn)}, {nameof(InformedConsentModel.LastModifiedOn)}) VALUES (?,?,?,?,?,?,?,?,?,?,?)",
                item.ConsentLineId, item.ConsentTypeName, item.Status, item.IsPrimary, item.AllowedActions, item.RequiredReasonForAction, item.ReasonTextGranted, item.ReasonTextRevoked, item.ConsentOrganisationName, item.LastModifiedOn, item.LastModifiedOn);
            }
            else
            {
                // The update writes IsSynced from the item but never changes ConsentLineId or
                // CreatedOn.
                transaction.Execute($"UPDATE {nameof(InformedConsentModel)}" +
                    $" SET {nameof(InformedConsentModel.IsSynced)} = ?, {nameof(InformedConsentModel.IsPrimary)} = ?, {nameof(InformedConsentModel.AllowedActions)} = ?," +
                    $" {nameof(InformedConsentModel.RequiredReasonForAction)} = ?, {nameof(InformedConsentModel.Status)} = ?, {nameof(InformedConsentModel.ReasonTextGranted)} = ?," +
                    $" {nameof(InformedConsentModel.ReasonTextRevoked)} = ?, {nameof(InformedConsentModel.ConsentOrganisationName)} = ?, {nameof(InformedConsentModel.LastModifiedOn)} = ? " +
                    $" WHERE {nameof(InformedConsentModel.ConsentTypeName)} = ?",
                 item.IsSynced, item.IsPrimary, item.AllowedActions, item.RequiredReasonForAction, item.Status, item.ReasonTextGranted, item.ReasonTextRevoked, item.ConsentOrganisationName, item.LastModifiedOn, item.ConsentTypeName);
            }

        }
    }
}
