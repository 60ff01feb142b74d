using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// A patient document stored in the FileModel table. CreatedBy holds the sender of the document.
    /// </summary>
    public class FileModel : BaseDTO
    {
        /// <summary>
        /// Id of the document on the server.
        /// </summary>
        [PrimaryKey]
        public long PatientFileID { get; set; }

        /// <summary>
        /// Subject of the document.
        /// </summary>
        public string ReportSubject { get; set; }

        /// <summary>
        /// Description of the document.
        /// </summary>
        public string ReportDescription { get; set; }

        /// <summary>
        /// Name of the first attached file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Type of the document.
        /// </summary>
        public string FileType { get; set; }

        /// <summary>
        /// When the document was received.
        /// </summary>
        public DateTimeOffset CreatedTime { get; set; }

        /// <summary>
        /// Number of attachments not deleted.
        /// </summary>
        public int NumberOfFiles { get; set; }

        /// <summary>
        /// Whether the patient has opened the document.
        /// </summary>
        public bool IsRead { get; set; }

        /// <summary>
        /// Whether the document is known to the server.
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        /// Whether the document was deleted on the server.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Receive date formatted for display.
        /// </summary>
        [Ignore]
        public string FormatedDate { get; set; }

        /// <summary>
        /// Number of attachments with its label.
        /// </summary>
        [Ignore]
        public string FormattedNoOfFiles { get; set; }

        /// <summary>
        /// Image path of the file type icon.
        /// </summary>
        [Ignore]
        public string Image { get; set; }
    }

    /// <summary>
    /// A file attached to a patient document, stored in the FileAttachmentModel table and read from
    /// the server's attachment list.
    /// </summary>
    public class FileAttachmentModel
    {
        /// <summary>
        /// Id of the attachment on the server.
        /// </summary>
        [PrimaryKey]
        public string AttachementID { get; set; }

        /// <summary>
        /// Server id of the document the attachment belongs to.
        /// </summary>
        public long FileID { get; set; }

        /// <summary>
        /// Name of the file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Content of the file in Base64; empty until downloaded.
        /// </summary>
        public string Base64Data { get; set; }

        /// <summary>
        /// When the file was uploaded.
        /// </summary>
        public DateTimeOffset CreatedTime { get; set; }

        /// <summary>
        /// Whether the attachment was removed from the document.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Extension of the file.
        /// </summary>
        [Ignore]
        public string FileExtension { get; set; }

        /// <summary>
        /// Image path of the file type or download icon.
        /// </summary>
        [Ignore]
        public string Image { get; set; }

        /// <summary>
        /// Upload time with its label.
        /// </summary>
        [Ignore]
        public string FormattedCreatedTime { get; set; }
    }

    /// <summary>
    /// Patient documents and attachments moved between the server, the service, the database and
    /// the screens. For a single document, RecordCount carries its id.
    /// </summary>
    public class FilesDTO : BaseDTO
    {
        /// <summary>
        /// The documents.
        /// </summary>
        public List<FileModel> Files { get; set; }

        /// <summary>
        /// A single document.
        /// </summary>
        public FileModel File { get; set; }

        /// <summary>
        /// Attachments of the documents.
        /// </summary>
        public List<FileAttachmentModel> Attachments { get; set; }

        /// <summary>
        /// Title of the list.
        /// </summary>
        public string ListTitle { get; set; }
    }

    /// <summary>
    /// A file picked, photographed or received, ready to show or send. CreatedBy holds its date text.
    /// </summary>
    public class AttachmentModel : BaseDTO
    {
        /// <summary>
        /// Name of the file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Extension of the file.
        /// </summary>
        public string FileExtension { get; set; }

        /// <summary>
        /// Bytes of the file.
        /// </summary>
        public byte[] OriginalFile { get; set; }

        /// <summary>
        /// Bytes of the compressed copy.
        /// </summary>
        public byte[] CompressedFile { get; set; }

        /// <summary>
        /// Image shown in the attachment list.
        /// </summary>
        public ImageSource FileSource { get; set; }
    }
}
