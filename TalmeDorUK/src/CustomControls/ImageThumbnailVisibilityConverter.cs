using System;
using System.Globalization;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Shows a thumbnail only for attachments whose extension is an image the chat can preview
    /// (the same extensions ChatImageSourceConverter shows).
    /// </summary>
    public class ImageThumbnailVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsImage(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True for png, jpg, jpeg, bmp and ico, with or without a leading dot.
        /// </summary>
        internal static bool IsImage(string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
            {
                return false;
            }
            Enum.TryParse(extension.Trim().TrimStart('.').ToLower(), out AttachmentExtensions validExt);
            return validExt == AttachmentExtensions.png || validExt == AttachmentExtensions.jpg || validExt == AttachmentExtensions.jpeg || validExt == AttachmentExtensions.bmp || validExt == AttachmentExtensions.ico;
        }
    }
}
