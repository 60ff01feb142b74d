/*
 * Contract for showing attachments, checking an image by name and bytes, saving PDF content, and
 * deleting stored files.
 */
using TalmeDor.UK.Models;

namespace TalmeDor.UK.BusinessLogic
{
    public interface IDataViewer
    {
        void ShowAttachment(AttachmentModel attachmentObject);
        string ImageExists(string Filename, byte[] ImageData);
        void SavePDFFile(EducationContentUIModel file);
        void DeleteFilesFromStorage();
        void DeleteFile(string filename);
    }
}
