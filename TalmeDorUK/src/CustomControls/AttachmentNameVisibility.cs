using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Shows an attachment's name only for attachments that are not previewed as images.
    /// </summary>
    public class AttachmentNameVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var extension = value as string;
            return !string.IsNullOrWhiteSpace(extension) && !ImageThumbnailVisibilityConverter.IsImage(extension);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
