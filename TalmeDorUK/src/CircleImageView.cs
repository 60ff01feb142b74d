/*
 * Builds a clipped frame holding an image, shown either as a circle or as a wider rectangle, sized
 * from a resource named after the size enum plus "Height".
 */
using System;
using Xamarin.Forms;
using Enums = TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK
{
    public class CircleImageView : Frame
    {
        public Image _picImage;
        public CircleImageView(ImageSource source, Enums.SVGImageSize size, bool isRectangle = false)
        {
            // Parsing with en-US culture reads a decimal value the same way whatever the device
            // locale; a dimension of 40 gives a circle of radius 20, or an 80 by 56 rectangle with
            // default corners.
            double dimension = Convert.ToDouble(Application.Current.Resources[size.ToString() + "Height"].ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            Style = (Style)Application.Current.Resources["InitialFrameStyle"];
            IsClippedToBounds = true;
            _picImage = new Image { Margin = 0, Source = source, HeightRequest = dimension, WidthRequest = dimension, Aspect = Aspect.AspectFill };
            CornerRadius = isRectangle ? default : Convert.ToSingle(dimension / 2);
            HeightRequest = isRectangle ? (dimension * 1.4) : dimension;
            WidthRequest = isRectangle ? dimension * 2 : dimension;
            Content = _picImage;
        }
    }
}
