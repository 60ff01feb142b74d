/*
 * Builds a fixed-size circular frame that shows a single text label, such as initials. The size
 * comes from an application resource named after the size enum plus "Height". The label font is a
 * third of that size, and the corner radius is half of it, so the square frame draws as a circle.
 */
using System;
using Xamarin.Forms;
using TalmeDor.UK.Utilities;

namespace TalmeDor.UK.CustomControls
{
    public class InitialImageView : Frame
    {
        public CYVIVANLabel _intialLabel;
        public InitialImageView(string titleText, Enums.SVGImageSize size, Color textColor, Color backgroundColor, Color borderColor)
        {
            // The resource is parsed with en-US culture, so a decimal point reads the same on
            // every device locale. Example: "48" gives font size 16, corner radius 24 and a 48×48
            // frame.
            var _width = Convert.ToDouble(Application.Current.Resources[size.ToString() + "Height"].ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-US"));

            _intialLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimarySmallLabelStyle"],
                Text = titleText,
                TextColor = textColor,
                FontSize = _width / 3
            };

            Style = (Style)Application.Current.Resources["InitialFrameStyle"];
            CornerRadius = Convert.ToSingle(_width / 2);
            HeightRequest = _width;
            WidthRequest = _width;
            BackgroundColor = backgroundColor;
            BorderColor = borderColor;
            Content = _intialLabel;
        }
    }
}
