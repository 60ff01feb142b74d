using Android.Graphics;
using Android.Media;
using Android.Views;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.Models;
using Xamarin.Forms;
using Android.App;
using Java.IO;
using Android.Widget;
using Android.Webkit;
using Android.Content;
using System.IO;
using TalmeDor.UK.DataAccess;
using Android.OS;
using Android.Net;
using Java.Lang;
using Xamarin.Essentials;

using AndroidX.Core.Content;


[assembly: Dependency(typeof(TalmeDor.UK.Droid.DataViewer))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Android Specific DataViewer Implementation
    /// </summary>
    /// <seealso cref="TalmeDor.UK.BusinessLogic.IDataViewer" />
    public class DataViewer : IDataViewer
    {
        /// <summary>
        /// Method to store the attachment if it is not present yet and open it in a viewer app
        /// </summary>
        /// <param name="attachmentObject">Attachment Object</param>
        public void ShowAttachment(AttachmentModel attachmentObject)
        {
            //write  the  bytearray  to  path
            var pathtoStore = Android.App.Application.Context.ApplicationContext.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).Path;
            var fileName = attachmentObject.FileName;
            string path = GetPathInFolder(pathtoStore, fileName);
            Java.IO.File file = new Java.IO.File(path);
            // An existing file is opened as it is, and is not overwritten with the new bytes.
            if (!file.Exists())
            {
                System.IO.File.WriteAllBytes(path, attachmentObject.OriginalFile);
            }
            // The viewer intent is always started on the main thread.
            if (MainThread.IsMainThread)
                this.RendedrData(file);
            else
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.RendedrData(file);
                });
            App.IsWorkingOnbackgroundMode = false;
        }

        /// <summary>
        /// method for delete file from local storage folder
        /// </summary>
        /// <param name="fileName">local file name</param>
        public void DeleteFile(string fileName)
        {
            string path = Android.App.Application.Context.ApplicationContext.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).Path;
            Java.IO.File file = new Java.IO.File(GetPathInFolder(path, fileName));
            if (file.Exists())
                file.Delete();
        }

        /// <summary>
        /// Resolves a file name inside the given folder and ensures the result does not leave that folder.
        /// </summary>
        /// <param name="folder">Base folder</param>
        /// <param name="fileName">File name relative to the folder</param>
        /// <returns>Full path of the file inside the folder</returns>
        private static string GetPathInFolder(string folder, string fileName)
        {
            // Both paths are made absolute so that ".." segments resolve before the prefix
            // comparison.
            string basePath = System.IO.Path.GetFullPath(folder);
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, fileName));
            // A trailing separator is added so that a sibling folder such as "Pictures2" does not
            // match the prefix "Pictures".
            string prefix = basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())
                ? basePath
                : basePath + System.IO.Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, System.StringComparison.Ordinal))
                throw new System.UnauthorizedAccessException("File name resolves outside the storage folder.");
            return fullPath;
        }

        private void RendedrData(Java.IO.File file)
        {
            var uri = Android.Net.Uri.FromFile(file);
            Intent intent = new Intent(Intent.ActionView);
            string extension = MimeTypeMap.GetFileExtensionFromUrl(uri.ToString());
            string mimetype = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());

            // The authority must match the file provider declared for the app's package; a plain
            // file uri cannot be shared with other apps on API 24 and later.
            Android.Net.Uri vURI = FileProvider.GetUriForFile(
            Android.App.Application.Context.ApplicationContext,
            Android.App.Application.Context.ApplicationContext.PackageName + ".fileprovider",
            file);

            intent.SetDataAndType(vURI, mimetype);
            intent.AddFlags(ActivityFlags.NewTask);
            // The read grant lets the viewer app open the content uri without needing storage
            // permission.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            try
            {
                Android.App.Application.Context.ApplicationContext.StartActivity(intent);
            }
            catch (System.Exception ex)
            {
                // Any failure to start the viewer, including having no app that handles the type,
                // shows this toast.
                Android.Widget.Toast toast = Android.Widget.Toast.MakeText(Android.App.Application.Context.ApplicationContext,
                   "No Application Available to View this file", Android.Widget.ToastLength.Short);
                toast.Show();
            }
        }

        /// <summary>
        /// Method that takes the file name and  bytes then perfoms the  storing  management of the  the byte array  into file and returns the path  
        /// </summary>
        /// <param name="FileName">File Name of file</param>
        /// <param name="Imagedata">byte array  if  file  not  present</param>
        /// <returns>Local Path  where file is  stored</returns>
        public string ImageExists(string FileName, byte[] Imagedata)
        {
            // write  the  bytearray  to  path
            string path = Android.App.Application.Context.ApplicationContext.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).Path;
            string filename = FileName;
            string filePath = GetPathInFolder(path, filename);
            Java.IO.File file = new Java.IO.File(filePath);
            if (!file.Exists())
            {
                string path1 = filePath;
                System.IO.File.WriteAllBytes(path1, Imagedata);
                return path1;
            }
            else
            {
                string path2 = filePath;
                return path2;
            }
        }

        /// <summary>
        /// Method to save the PDF file.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        public void SavePDFFile(EducationContentUIModel pdf)
        {
            string path = Android.App.Application.Context.ApplicationContext.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).Path;
            string pdfFilePath = GetPathInFolder(path, pdf.ContentTitle);
            Java.IO.File file = new Java.IO.File(pdfFilePath);
            if (file.Exists())
            {
                // A zero-length file is treated as a failed earlier save and is written again, but
                // only when content is available.
                if (file.Length() == 0 && !string.IsNullOrWhiteSpace(pdf.WebViewContent))
                {
                    file.Delete();
                    var bytes = System.Convert.FromBase64String(pdf.WebViewContent);
                    string pdfPath = pdfFilePath;
                    System.IO.File.WriteAllBytes(pdfPath, bytes);
                }
            }
            else if (!string.IsNullOrWhiteSpace(pdf.WebViewContent))
            {
                // This throws when WebViewContent is not valid base64.
                var bytes = System.Convert.FromBase64String(pdf.WebViewContent);
                string pdfPath = pdfFilePath;
                System.IO.File.WriteAllBytes(pdfPath, bytes);
            }
        }

        /// <summary>
        /// Deletes the files from storage.
        /// </summary>
        public void DeleteFilesFromStorage()
        {
            // Every file in the app's external Pictures folder is deleted, whichever method saved
            // it.
            DirectoryInfo directoryInfo = new DirectoryInfo(Android.App.Application.Context.ApplicationContext.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).Path);
            foreach (FileInfo file in directoryInfo.GetFiles())
            {
                file.Delete();
            }

        }
    }
}
