/*
 * Keeps patient files and their attachments in the local SQLite store, exchanging data through a
 * FilesDTO whose Files, File, Attachments and RecordCount fields each method fills or reads.
 * Saving runs in one transaction: files are upserted by PatientFileID first, and an existing file
 * has all its attachments flagged deleted. The incoming attachments are then inserted or
 * un-flagged, so only attachments present in the latest save stay visible. Readers skip rows
 * flagged deleted, and RecordCount serves as a limit, a file id or an unread count depending on
 * the method.
 */
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// Holds the database methods for the Files utility.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.DataAccess.BaseDatabase" />
    public class FileDatabase : BaseDatabase
    {
        /// <summary>
        /// Saves the files asynchronous.
        /// </summary>
        public async Task SaveFilesAsync(FilesDTO filesData)
        {
            // Files must be saved before attachments. SaveFileData flags every attachment of an
            // existing file as deleted and the attachment loop then restores only the ones sent,
            // so swapping the loops would leave the sent attachments flagged too.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                foreach (FileModel item in filesData.Files)
                {
                    SaveFileData(transaction, item);
                }

                foreach (FileAttachmentModel attachement in filesData.Attachments)
                {
                    SaveAttachmentData(transaction, attachement);
                }
            });
            // Reached only after the transaction commits; if it throws, the exception propagates
            // and ErrorCode is not set here.
            filesData.ErrorCode = ErrorCodes.NoError;
        }

        /// <summary>
        /// Saves the attachment data.
        /// </summary>
        private void SaveAttachmentData(SQLiteConnection transaction, FileAttachmentModel attachment)
        {
            // An attachment is matched by AttachementID alone, whatever its FileID.
            if (transaction.FindWithQuery<FileAttachmentModel>($"SELECT 1 " +
       $"FROM {nameof(FileAttachmentModel)} " +
       $"WHERE AttachementID = ?", attachment.AttachementID) == null)
            {
                // New attachments start with IsDeleted false. Base64Data is not written here;
                // AddFileBase64Async is the method in this class that writes it.
                transaction.Execute($"INSERT INTO " +
                $"{nameof(FileAttachmentModel)} ({nameof(FileAttachmentModel.FileID)}, {nameof(FileAttachmentModel.AttachementID)}, {nameof(FileAttachmentModel.FileName)}, {nameof(FileAttachmentModel.IsDeleted)})" +
                $" VALUES (?, ?, ?, ? )", attachment.FileID, attachment.AttachementID, attachment.FileName, false);
            }
            else
            {
                // An existing attachment only has its deleted flag cleared; its stored FileID and
                // FileName are not changed.
                transaction.Execute($"Update {nameof(FileAttachmentModel)}" +
                $" SET {nameof(FileAttachmentModel.IsDeleted)} = '0' WHERE {nameof(FileAttachmentModel.AttachementID)} = ?", attachment.AttachementID);
            }
        }

        /// <summary>
        /// Saves the file data.
        /// </summary>
        private void SaveFileData(SQLiteConnection transaction, FileModel fileData)
        {
            // The existing file is found by PatientFileID; if several rows share it, the first
            // match is the one updated.
            FileModel file = transaction.Table<FileModel>().FirstOrDefault((s => s.PatientFileID == fileData.PatientFileID));

            if (file == null)
            {
                // A new file is inserted whole, and no attachments are flagged deleted for it.
                transaction.Insert(fileData);
            }
            else
            {
                // Only these seven fields are copied, so stored values such as IsRead and
                // CreatedTime survive an update.
                file.ReportSubject = fileData.ReportSubject;
                file.ReportDescription = fileData.ReportDescription;
                file.FileName = fileData.FileName;
                file.CreatedBy = fileData.CreatedBy;
                file.IsSynced = fileData.IsSynced;
                file.IsDeleted = fileData.IsDeleted;
                file.FileType = fileData.FileType;

                transaction.Update(file);

                // Flags every attachment of this file deleted so the attachment pass in
                // SaveFilesAsync can un-flag only the ones still sent. An attachment missing from
                // the save stays hidden.
                transaction.Execute($"UPDATE {nameof(FileAttachmentModel)} SET {nameof(FileAttachmentModel.IsDeleted)} = '1' WHERE {nameof(FileAttachmentModel.FileID)} = ?", file.PatientFileID);
            }

        }

        /// <summary>
        /// Returns every file with IsSynced '0', including ones flagged deleted, since no IsDeleted
        /// filter is applied.
        /// </summary>
        public async Task GetFilesForSyncToServerAsync(FilesDTO filesData)
        {
            filesData.Files = await DataBaseConnection.SqlConnection.QueryAsync<FileModel>($"SELECT * FROM {nameof(FileModel)} WHERE {nameof(FileModel.IsSynced)} = '0'");
        }

        /// <summary>
        /// Gets the file asynchronous.
        /// </summary>
        public async Task GetFileAsync(FilesDTO fileData)
        {
            // RecordCount carries the PatientFileID to load. Only the listed columns are selected,
            // so other FileModel properties keep their defaults, and File is null when no row
            // matches.
            fileData.File = await DataBaseConnection.SqlConnection.FindWithQueryAsync<FileModel>($"SELECT {nameof(FileModel.PatientFileID)}, {nameof(FileModel.ReportSubject)} ," +
                $" {nameof(FileModel.ReportDescription)}, {nameof(FileModel.FileType)}, {nameof(FileModel.CreatedBy)}, {nameof(FileModel.CreatedTime)}, " +
                $" {nameof(FileModel.NumberOfFiles)} " +
                $" FROM {nameof(FileModel)} WHERE {nameof(FileModel.PatientFileID)} = ?",
                fileData.RecordCount);

            // Loads that file's attachments with their Base64Data, leaving out those flagged
            // deleted.
            fileData.Attachments = await DataBaseConnection.SqlConnection.QueryAsync<FileAttachmentModel>($"SELECT {nameof(FileAttachmentModel.FileID)}, {nameof(FileAttachmentModel.FileName)}, {nameof(FileAttachmentModel.Base64Data)}, " +
                $" {nameof(FileAttachmentModel.CreatedTime)} " +
                $" FROM {nameof(FileAttachmentModel)} WHERE {nameof(FileAttachmentModel.IsDeleted)} = '0' AND {nameof(FileAttachmentModel.FileID)} = ? ",
                fileData.RecordCount);
        }

        /// <summary>
        /// Gets the files asynchronous.
        /// </summary>
        public async Task GetFilesAsync(FilesDTO fileData)
        {
            // RecordCount is a row limit here: 20 gives "LIMIT  20", the 20 newest files, and -1
            // removes the limit.
            string recordCount = fileData.RecordCount != -1 ? $"LIMIT  {fileData.RecordCount}" : string.Empty;
            // Subquery D counts each file's non-deleted attachments into NumberOfFiles. The outer
            // LEFT JOIN keeps files with no match in D, and files flagged deleted are excluded.
            fileData.Files = await DataBaseConnection.SqlConnection.QueryAsync<FileModel>($"SELECT A.{nameof(FileModel.PatientFileID)}, A.{nameof(FileModel.CreatedBy)}, A.{nameof(FileModel.ReportSubject)}," +
                $" A.{nameof(FileModel.FileName)}, A.{nameof(FileModel.CreatedTime)}, D.{nameof(FileModel.NumberOfFiles)} " +
                $" FROM {nameof(FileModel)} A LEFT JOIN (SELECT B.{nameof(FileModel.PatientFileID)}, COUNT(C.{nameof(FileAttachmentModel.FileID)}) AS {nameof(FileModel.NumberOfFiles)} " +
                $" FROM {nameof(FileModel)} B LEFT JOIN {nameof(FileAttachmentModel)} C ON B.{nameof(FileModel.PatientFileID)} = C.{nameof(FileAttachmentModel.FileID)} AND C.{nameof(FileAttachmentModel.IsDeleted)} = '0' " +
                $" GROUP BY C.{nameof(FileAttachmentModel.FileID)}) D ON A.{nameof(FileModel.PatientFileID)} = D.{nameof(FileModel.PatientFileID)} " +
                $" WHERE A.{nameof(FileModel.IsDeleted)} = '0' " +
                $" ORDER BY A.{nameof(FileModel.CreatedTime)} DESC " +
                $" {recordCount}");
        }

        /// <summary>
        /// Writes the IsRead flag of fileData.File by PatientFileID, then replaces RecordCount with
        /// the number of unread, non-deleted files, so the caller gets the new unread total.
        /// </summary>
        public async Task UpdateFileStatusAsync(FilesDTO fileData)
        {
            // The UPDATE is sent through FindWithQueryAsync and its result is discarded. Awaiting
            // it first lets the count below see the new flag.
            await DataBaseConnection.SqlConnection.FindWithQueryAsync<FileModel>($"UPDATE {nameof(FileModel)} " +
                $"SET {nameof(FileModel.IsRead)} = ? WHERE {nameof(FileModel.PatientFileID)} = ?",
                fileData.File.IsRead, fileData.File.PatientFileID);
            fileData.RecordCount = await GetUnreadFilesCountAsync();
        }

        private async Task<int> GetUnreadFilesCountAsync()
        {
            // Deleted files are left out of the unread total even when their IsRead is '0'.
            return await DataBaseConnection.SqlConnection.ExecuteScalarAsync<int>($"SELECT COUNT(*) AS {nameof(BaseDTO.RecordCount)} " +
               $"FROM {nameof(FileModel)} " +
               $"WHERE {nameof(FileModel.IsRead)} = '0' AND {nameof(FileModel.IsDeleted)} = '0'");
        }

        /// <summary>
        /// Stores Base64Data and CreatedTime for each attachment, matched by FileName and FileID
        /// together, in one transaction. An attachment with no matching row is not inserted and
        /// changes nothing.
        /// </summary>
        public async Task AddFileBase64Async(FilesDTO fileData)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                fileData.Attachments.ForEach((item) =>
                {
                    transaction.ExecuteScalar<FileAttachmentModel>($"UPDATE {nameof(FileAttachmentModel)} " +
                    $"SET {nameof(FileAttachmentModel.Base64Data)} = ?, {nameof(FileAttachmentModel.CreatedTime)} = ? " +
                    $"WHERE {nameof(FileAttachmentModel.FileName)} = ? AND {nameof(FileAttachmentModel.FileID)} = ? ",
                    item.Base64Data, item.CreatedTime, item.FileName, item.FileID);
                });
            });
        }
    }
}
