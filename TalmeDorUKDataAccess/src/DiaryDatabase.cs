/*
 * Stores diary entries in a local table and keeps them in step with the server. Entries from the
 * server are matched by ServerID, and entries saved on the device are matched by EntryID or by a
 * non-zero ServerID. Removing an entry the server already has is a soft delete with IsSynced
 * cleared, so GetDiaryForSyncToServerAsync returns it with other unsent rows. After upload,
 * UpdateDiarySyncStatusAsync deletes accepted removals and marks the other accepted rows as
 * synced, storing the server's ServerID. Reads for display skip soft-deleted and future-dated
 * entries.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// DiaryDatabase
    /// </summary>
    public class DiaryDatabase : BaseDatabase
    {
        #region Get Diary 
        /// <summary>
        /// Gets diary entries 
        /// </summary>
        /// <param name="diaryData">diaryData</param>
        /// <returns>Diary entries of user</returns>
        public async Task GetDiaryEntriesAsync(DiaryDTO diaryData)
        {
            // Soft-deleted rows and entries dated after the current UTC time are left out, the
            // rest come newest first, and the result replaces Diaries on the DTO.
            diaryData.Diaries = await DataBaseConnection.SqlConnection.QueryAsync<DiaryModel>("SELECT * FROM DiaryModel WHERE IsDeleted = 0 AND DateTime <= ? ORDER BY DateTime DESC" , new object[] { GenericMethods.GetUTCDateTime() });

        }
        /// <summary>
        /// Save Diary
        /// </summary>
        /// <param name="diaryData">diaryData</param>
        public async Task SaveDiaryAsync(DiaryDTO diaryData)
        {
            // All entries are written in one transaction, so a failure part-way leaves none of
            // them saved; matching here is by ServerID only, since these records come from the
            // server.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(transaction =>
            {
                foreach (var diary in diaryData.Diaries)
                {
                    if (diary.IsDeleted)
                    {
                        // The subquery maps the server's id to the local EntryID; when no local
                        // row has that ServerID it yields NULL and nothing is deleted.
                        transaction.Execute("DELETE FROM DiaryModel WHERE EntryID = (SELECT EntryID FROM DiaryModel WHERE ServerID = ?)", new object[] { diary.ServerID });
                    }
                    else
                    {
                        var record = transaction.Table<DiaryModel>().FirstOrDefault(x => x.ServerID == diary.ServerID);
                        if (record == null)
                        {
                            // A ServerID not yet known locally becomes a new row stamped with the
                            // current UTC time.
                            diary.CreatedOn = GenericMethods.GetUTCDateTime();
                            transaction.Insert(diary);
                        }
                        else
                        {
                            // The incoming object takes the local key and then replaces the stored
                            // row in full, so every column is overwritten with the server's
                            // values.
                            diary.EntryID = record.EntryID;
                            record = diary;
                            record.LastModifiedOn = GenericMethods.GetUTCDateTime();
                            transaction.Update(record);
                        }
                    }
                }
            });
            // Set only after the transaction completes; an exception from it skips this line.
            diaryData.ErrorCode = ErrorCodes.NoError;
        }

        /// <summary>
        /// Gets diary info for server sync
        /// </summary>
        /// <param name="diariesData"></param>
        /// <returns></returns>
        public async Task GetDiaryForSyncToServerAsync(DiaryDTO diariesData)
        {
            // Returns every row not yet confirmed by the server, including soft-deleted ones, so
            // removals are uploaded too.
            diariesData.Diaries = await DataBaseConnection.SqlConnection.QueryAsync<DiaryModel>("SELECT * FROM DiaryModel WHERE IsSynced = 0");
        }
        /// <summary>
        /// Update sync status in diary info in server sync
        /// </summary>
        /// <param name="diariesData"></param>
        /// <returns></returns>
        public async Task UpdateDiarySyncStatusAsync(System.Collections.Generic.List<DiaryModel> diariesData)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(transaction =>
            {
                // One timestamp is taken for the whole batch, so every updated row gets the same
                // LastModifiedOn.
                DateTimeOffset lastModifiedOn = GenericMethods.GetUTCDateTime();
                // Only entries the caller flagged IsSynced are applied; the rest stay pending and
                // are returned again by GetDiaryForSyncToServerAsync.
                foreach (var diary in diariesData.Where(x=>x.IsSynced).ToList())
                {
                    if (diary.IsDeleted)
                    {
                        // A soft delete the server has accepted is now removed for good.
                        transaction.Execute("DELETE FROM DiaryModel WHERE EntryID = ?", new object[] { diary.EntryID });
                    }
                    else
                    {
                        // Stores the ServerID and attachment fields returned by the server and
                        // marks the row synced, keyed by the local EntryID.
                        transaction.Execute("UPDATE DiaryModel SET IsSynced = 1, " +
                            "DiaryAttachmentName = ?, " +
                            "PatientDiaryPhotoOperation = ?, " +
                            "ServerID = ?, " +
                            "LastModifiedOn = ? WHERE EntryID = ?",
                            new object[] { diary.DiaryAttachmentName, diary.PatientDiaryPhotoOperation, (object)diary.ServerID, (object)lastModifiedOn, (object)diary.EntryID });
                    }
                }
            });
        }
        /// <summary>
        /// Gets the diary
        /// </summary>
        /// <param name="diaryId">diaryId</param>
        /// <returns></returns>
        public async Task<DiaryModel> GetDiaryAsync(int diaryId)
        {
            // Returns null when no row has that EntryID.
            return (await DataBaseConnection.SqlConnection.QueryAsync<DiaryModel>("SELECT * FROM DiaryModel WHERE EntryID = ?", new object[] { diaryId })).FirstOrDefault();
        }

        /// <summary>
        /// Sync diary record to diary table
        /// </summary>
        /// <param name="diaryData"></param>
        /// <returns></returns>
        public async Task SaveDiaryAsync(DiaryModel diaryData)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(transaction =>
            {
                // A ServerID of 0 means the entry has no server copy yet, so it is matched by
                // EntryID alone; otherwise every unsent row with ServerID 0 would match.
                var record = transaction.Table<DiaryModel>().FirstOrDefault(f => f.EntryID == diaryData.EntryID || (diaryData.ServerID != 0 && f.ServerID == diaryData.ServerID));
                diaryData.LastModifiedOn = GenericMethods.GetUTCDateTime();
                if (record == null)
                {
                    diaryData.CreatedOn = diaryData.LastModifiedOn;
                    transaction.Insert(diaryData);
                }
                else
                {
                    // A ServerID already stored is kept, so an edit made before the caller knows
                    // the server id does not reset it to 0.
                    if (record.ServerID > 0)
                    {
                        diaryData.ServerID = record.ServerID;
                    }
                    diaryData.EntryID = record.EntryID;
                    // The whole row is overwritten with the caller's values under the existing
                    // EntryID.
                    record = diaryData;
                    transaction.Update(record);
                }
                diaryData.ErrorCode = ErrorCodes.NoError;
            });
        }

        /// <summary>
        /// Remove diary entry
        /// </summary>
        /// <param name="entryId">diary entry id</param>
        /// <returns></returns>
        public async Task RemoveDiaryAsync(int entryId)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync(transaction =>
            {
                var record = transaction.Table<DiaryModel>().FirstOrDefault(s => s.EntryID == entryId);
                // An entry the server never received (no ServerID) is removed at once. Any other
                // gets a soft delete that keeps the row until the server confirms it through
                // UpdateDiarySyncStatusAsync.
                if (record.ServerID == 0)
                {
                    transaction.Delete(record);
                    return;
                }
                record.IsDeleted = true;
                record.LastModifiedOn = GenericMethods.GetUTCDateTime();
                // Clearing IsSynced queues the deletion for the next upload.
                record.IsSynced = false;
                transaction.Update(record);
            });
        }
        #endregion
    }
}
