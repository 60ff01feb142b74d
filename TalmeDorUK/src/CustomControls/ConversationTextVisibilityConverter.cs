using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Shows a view only when there is text: the body of a chat message (the second part of its
    /// details) or a plain string such as an attachment name.
    /// </summary>
    public class ConversationTextVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Tuple<string, string, string> messageDetails)
            {
                return !string.IsNullOrWhiteSpace(messageDetails.Item2);
            }
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
