/*
 * Turns a chat attachment, given as a tuple of extension, file bytes and file name, into a local
 * image path for binding when the extension is an image type, and into an empty string otherwise.
 * The name and bytes go to the platform's IDataViewer service through DependencyService, and its
 * ImageExists call supplies the path. ConvertBack is not supported.
 */
using TalmeDor.UK.BusinessLogic;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;


namespace TalmeDor.UK.CustomControls
{
    public class ChatImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value != null)
            {
                Tuple<string, byte[], string> _data = (Tuple<string, byte[], string>)value;
                if (_data.Item1 != null && _data.Item2 != null && _data.Item3 != null)
                {
                    string extension = _data.Item1; //Attachment Extension
                    byte[] imagedata = _data.Item2; //Attachment BinaryData
                    string pathName = _data.Item3; //Attachment Filename

                    AttachmentExtensions ValidExt;
                    // Lower-casing lets "PNG" or "Jpg" match the enum names; an unmatched
                    // extension leaves ValidExt at the enum's default value.
                    Enum.TryParse(extension.ToLower(), out ValidExt);

                    byte[] data = imagedata;
                    string FileName = pathName;
                    // Only png, jpg, jpeg, bmp and ico produce a path; any other parsed type binds
                    // to an empty string.
                    if (ValidExt == AttachmentExtensions.png || ValidExt == AttachmentExtensions.jpg || ValidExt == AttachmentExtensions.jpeg || ValidExt == AttachmentExtensions.bmp || ValidExt == AttachmentExtensions.ico)
                    {
                        return ImagePath(FileName, data);
                    }
                    else
                    {
                        return string.Empty;
                    }

                }
                return string.Empty;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private string ImagePath(string FileName, byte[] Imagedata)
        {
            var path = DependencyService.Get<IDataViewer>().ImageExists(FileName, Imagedata);
            if (path == string.Empty)
                return string.Empty;
            return path;
        }
    }
}
