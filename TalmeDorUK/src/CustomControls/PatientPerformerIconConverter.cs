/*
 * Maps a bound value to an embedded SVG resource path, giving either the configured icon or
 * Blank.svg. For Official_Icon.svg the value must be a Boolean, and true shows the blank image.
 * For any other icon the value must be a string, and null or blank text shows the blank image.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    public class PatientPerformerIconConverter : IValueConverter
    {
        public string iCon = "Blank.svg";

        public PatientPerformerIconConverter(string icon)
        {
            iCon = icon;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (iCon == "Official_Icon.svg")
            {
                if ((Boolean)value) return "TalmeDor.UK.Images.Blank.svg";

                return "TalmeDor.UK.Images." + iCon;
            }

            if (string.IsNullOrWhiteSpace((string)value)) return "TalmeDor.UK.Images.Blank.svg";

            return "TalmeDor.UK.Images." + iCon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
