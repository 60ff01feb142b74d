/*
 * Moves patient file records between a remote service and the local FileDatabase and prepares them
 * for display. SyncFilesFromServerAsync asks the server for files changed since the last sync. It
 * maps each JSON item into a FileModel through MapJTokenToFile, which also collects attachment
 * entries into the same FilesDTO, and then saves the batch. GetFilesAsync and GetFileAsync load
 * records from the database in parallel with culture, settings and resources, then fill display
 * fields such as formatted dates and icons. GetFilesFromServerAsync fetches one file's attachments
 * by id and stores them before formatting them. Failures are logged and reported through the DTO's
 * ErrorCode rather than thrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalmeDor.UK.BusinessLogic
{
    public class FileService : BaseService
    {
        private const string _FILE_NAME = "FileService";

        #region SYNC FILE
        /// <summary>
        /// Pulls files changed since lastSyncedDate, saves them locally and reports the outcome on
        /// returnResult: the server's ErrorCode, or Error on any exception, and RecordCount only
        /// when files were saved.
        /// </summary>
        internal async Task SyncFilesFromServerAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            FilesDTO filesData;

            try
            {
                ServiceDTO response = new ServiceDTO();
                HttpService httpService = new HttpService();

                await httpService.GetAsync(
                response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    CancellationToken = cancellationToken,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetFilesUrlKey"),
                    QueryParameters = new Dictionary<string, string>
                    {
                        { "ModifiedSince", lastSyncedDate.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)},
                        { "page[size]", "500"},
                    }
                });

                // The server's error code is copied before parsing, so a parse failure in the
                // catch block overwrites it with Error.
                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == Utilities.Enums.ErrorCodes.NoError)
                {
                    JToken jTokenData = CheckServiceResponseDataAsync(response.Response);
                    // Attachments starts empty before mapping because MapJTokenToFile appends to
                    // it for every non-deleted item that has a _files link.
                    filesData = new FilesDTO { Attachments = new List<FileAttachmentModel>() };
                    if (jTokenData != null && jTokenData.HasValues)
                    {
                        // Items with a blank id are dropped before mapping; because the mapper
                        // adds attachments as a side effect, those entries are only collected when
                        // ToList enumerates the query.
                        filesData.Files = jTokenData
                            .Where(dataItem => !string.IsNullOrWhiteSpace((string)dataItem["id"]))
                            .Select(dataItem => MapJTokenToFile(filesData, dataItem)).ToList();
                    }

                    // An empty or missing result saves nothing and leaves RecordCount as the
                    // caller set it.
                    if (filesData.Files?.Count > Constants.ZERO)
                    {
                        await new FileDatabase().SaveFilesAsync(filesData);
                        returnResult.RecordCount = filesData.Files.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = Utilities.Enums.ErrorCodes.Error;
                LogErrors(_FILE_NAME + ".SyncFilesFromServerAsync()", ex);
            }
        }

        /// <summary>
        /// Builds one FileModel from a server item and, as a side effect, appends that item's
        /// linked attachments to filesData.Attachments.
        /// </summary>
        private FileModel MapJTokenToFile(FilesDTO filesData, JToken dataItem)
        {
            FileModel file = new FileModel
            {
                PatientFileID = (long)dataItem["id"],
                IsDeleted = !string.IsNullOrWhiteSpace((string)dataItem["_deleted"]) && Convert.ToBoolean(dataItem["_deleted"]),
                IsSynced = true
            };

            // Deleted items carry only the id, the deleted flag and IsSynced; every other field
            // stays at its default.
            if (!file.IsDeleted)
            {
                file.ReportDescription = (string)dataItem["Details"];
                file.ReportSubject = (string)dataItem["ShortDesc"];
                // ReceivedOn is read as a DateTime and then converted, so the offset depends on
                // the parsed value's Kind: a UTC value gets a zero offset, a local or unspecified
                // one the device's offset.
                file.CreatedTime = (DateTimeOffset)(DateTime)dataItem["ReceivedOn"];
                file.CreatedBy = (string)dataItem["SourceTo"];
                file.FileType = (string)dataItem["DocumentType"];
                // The file's name is the name of its first linked attachment, or empty when the
                // item has no _files link.
                file.FileName = dataItem["links"]["_files"] != null ? (string)dataItem["links"]["_files"]["linkage"][0]["meta"]["name"] : string.Empty;
                if (dataItem["links"]["_files"] != null)
                {
                    // Each linkage entry becomes one attachment tied to this file's id; an item
                    // with three linked files adds three attachments, the first of which also
                    // supplied FileName.
                    filesData.Attachments.AddRange(dataItem["links"]["_files"]["linkage"]
                        .Select(data => new FileAttachmentModel
                        {
                            FileID = file.PatientFileID,
                            AttachementID = (string)data["id"],
                            FileName = (string)data["meta"]["name"]
                        }).ToList());
                }
            }
            return file;
        }
        #endregion
        #region READ
        /// <summary>
        /// Loads the stored file list into fileData and fills its display fields; without an
        /// exception ErrorCode ends as NoError even when the list is empty, with the not-found text
        /// placed in ErrorDescription.
        /// </summary>
        public async Task GetFilesAsync(FilesDTO fileData)
        {
            Task<CultureInfo> cultureInfoTask;
            string uiDateFormat;
            try
            {

                cultureInfoTask = GetCultureInfoAsync();
                // Culture, page settings, resources and the database read run concurrently;
                // reading cultureInfoTask.Result later does not block because WhenAll has already
                // completed it.
                await Task.WhenAll(cultureInfoTask, GetPageSettings("CommonGroup"), GetPageResources(true, "MenuGroup", "AddFilesGroup"), new FileDatabase().GetFilesAsync(fileData)).ConfigureAwait(false);

                fileData.ListTitle = GetResourceValueByKey("FilesMenuGroup");

                if (fileData.Files?.Count > Constants.ZERO)
                {
                    uiDateFormat = GetDateFormat("FilesDateFormatKey");
                    fileData.Files.ForEach(file =>
                    {

                        file.FormatedDate = GenericMethods.ConvertToLocalDateTimeString(file.CreatedTime, uiDateFormat, cultureInfoTask.Result);

                        // For example NumberOfFiles 3 gives "3 " followed by the
                        // NumberOfFileTextKey resource text.
                        file.FormattedNoOfFiles = string.Format("{0} {1}", file.NumberOfFiles, GetResourceValueByKey("NumberOfFileTextKey"));

                        // The extension is the text after the last dot: "scan.final.PDF" gives
                        // "PDF", lowered to "pdf" for the icon lookup; a name with no dot yields
                        // the whole name, and an empty name yields an empty string.
                        var fileExtension = string.IsNullOrEmpty(file.FileName) ? "" : file.FileName.Split('.').LastOrDefault();
                        file.Image = GetIconByFileType(fileExtension.ToLower());
                    });
                }
                else
                {
                    fileData.ErrorDescription = GetResourceValueByKey("NotFoundFileKey");
                }
                fileData.ErrorCode = Utilities.Enums.ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                fileData.ErrorCode = Utilities.Enums.ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors(_FILE_NAME + ".GetFilesAsync()", ex);
            }
        }

        /// <summary>
        /// Loads one file's attachments from the database and prepares their icons and upload
        /// labels; unlike GetFilesAsync it sets ErrorCode only on failure.
        /// </summary>
        public async Task GetFileAsync(FilesDTO fileList)
        {
            Task<CultureInfo> cultureTask;

            try
            {
                cultureTask = GetCultureInfoAsync();
                await Task.WhenAll(GetPageResources(true, "AddFilesGroup"), GetPageSettings("CommonGroup", "FileGroup"), cultureTask, new FileDatabase().GetFileAsync(fileList)).ConfigureAwait(false);

                if (fileList.Attachments?.Count > Constants.ZERO)
                {
                    fileList.Attachments.ForEach(item =>
                    {
                        item.FileExtension = string.IsNullOrWhiteSpace(item.FileName) ? "" : item.FileName.Split('.').LastOrDefault();
                        // An attachment with no Base64Data gets the fixed download icon; one with
                        // data gets an icon chosen by its extension.
                        item.Image = string.IsNullOrWhiteSpace(item.Base64Data) ? "TalmeDor.UK.Images.Download_Icon.svg" : GetIconByFileType(item.FileExtension.ToLower());
                        // A CreatedTime left at default(DateTimeOffset) gives an empty label
                        // instead of a formatted date.
                        item.FormattedCreatedTime = item.CreatedTime == default(DateTimeOffset) ? string.Empty : GetResourceValueByKey("UploadedLabelTextKey") + " " + GenericMethods.ConvertToLocalDateTimeString(item.CreatedTime, GetDateTimeFormat("AttachmentDateFormatKey"), cultureTask.Result);
                    });
                }
            }
            catch (Exception ex)
            {
                fileList.ErrorCode = Utilities.Enums.ErrorCodes.ErrorWhileRetrievingRecords;
                LogErrors(_FILE_NAME + ".GetFileAsync()", ex);
            }
        }
        #endregion

        #region UPDATE
        /// <summary>
        /// A failed update sets ErrorWhileUpdatingRecords on the DTO; success leaves its error code
        /// untouched.
        /// </summary>
        public async Task UpdateFileStatus(FilesDTO fileData)
        {
            try
            {
                await new FileDatabase().UpdateFileStatusAsync(fileData);
            }
            catch (Exception ex)
            {
                fileData.ErrorCode = Utilities.Enums.ErrorCodes.ErrorWhileUpdatingRecords;
                LogErrors(_FILE_NAME + ".UpdateFileStatus()", ex);
            }
        }
        #endregion

        #region Get By ID From Server Async
        /// <summary>
        /// Fetches one file's attachments by its PatientFileID, stores them with
        /// AddFileBase64Async, then formats them like GetFileAsync; fileData.File must be set
        /// before the call.
        /// </summary>
        public async Task GetFilesFromServerAsync(HttpClient httpClient, FilesDTO fileData)
        {
            try
            {
                ServiceDTO response = new ServiceDTO();
                HttpService httpService = new HttpService();

                await httpService.GetAsync(
                    response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                    {
                        URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("DocumentsWithAttachmentsUrlKey") + string.Format("/{0}", fileData.File.PatientFileID),
                    }
                );

                fileData.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == Utilities.Enums.ErrorCodes.NoError)
                {
                    JToken jTokenData = CheckServiceResponseDataAsync(response.Response);

                    if (jTokenData != null && jTokenData.HasValues)
                    {
                        // Each item's Attachments field holds a JSON string that is deserialized
                        // into a list; only the first item with an id supplies the attachments,
                        // and First throws when no item qualifies, which lands in the catch block.
                        fileData.Attachments = jTokenData.Where(dataItem => !string.IsNullOrWhiteSpace((string)dataItem["id"])).Select(dataItem => JsonConvert.DeserializeObject<List<FileAttachmentModel>>((string)dataItem["Attachments"])).First();
                        fileData.Attachments.ForEach(x => x.FileID = fileData.File.PatientFileID );
                    }

                    // Runs even when the response had no usable data, in which case Attachments
                    // keeps whatever the DTO already held.
                    await new FileDatabase().AddFileBase64Async(fileData);

                    // When Attachments is null here the call throws and the catch block reports
                    // Error.
                    fileData.Attachments.ForEach(item =>
                    {
                        item.FileExtension = string.IsNullOrWhiteSpace(item.FileName) ? "" : item.FileName.Split('.').LastOrDefault();
                        item.Image = string.IsNullOrWhiteSpace(item.Base64Data) ? "TalmeDor.UK.Images.Download_Icon.svg" : GetIconByFileType(item.FileExtension.ToLower());
                        // Unlike GetFileAsync there is no default-date check, and the culture is
                        // obtained by waiting on GetCultureInfoAsync once per attachment.
                        item.FormattedCreatedTime = GetResourceValueByKey("UploadedLabelTextKey") + " " + GenericMethods.ConvertToLocalDateTimeString(item.CreatedTime, GetDateTimeFormat("AttachmentDateFormatKey"), GetCultureInfoAsync().Result);
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception, including parse or database failures, replaces the server's code
                // with Error.
                fileData.ErrorCode = Utilities.Enums.ErrorCodes.Error;
                LogErrors(_FILE_NAME + ".GetFilesFromServerAsync()", ex);
            }
        }

        #endregion
    }
}
