/*
 * Picks a style from application resources by the converter parameter. "VitalHealthLabel" gets the
 * list title style, and "View" gets the received or sent message style from the chat status in the
 * first item of a string tuple. Every other case, including a null value, yields an empty string.
 */
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    public class ChatTypeStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The parameter must be non-null whenever the value is set, because it is turned
                // into a string before any check.
                string ParaName = parameter.ToString();
                if (ParaName == "VitalHealthLabel")
                    return (Style)Application.Current.Resources["listItemTitle1RowStyle"];
                if (ParaName == "View")
                {
                    Tuple<string, string, string> _data = (Tuple<string, string, string>)value;
                    // Item2 must also be non-null although only Item1 is compared; Item1 is
                    // matched against ChatStatus names, e.g. "Sent".
                    if (_data.Item1 != null && _data.Item2 != null)
                    {

                        string data = _data.Item1;
                        if (data == ChatStatus.Received.ToString())
                        {
                            return (Style)Application.Current.Resources["receivedMessageViewStyle"];
                        }
                        if (data == ChatStatus.Sent.ToString())
                        {
                            return (Style)Application.Current.Resources["sentMessageViewStyle"];
                        }
                    }
                }
            }

            return string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
