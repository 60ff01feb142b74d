/*
 * Builds a centred rounded-border view that clips an image, either a square or a wider rectangle,
 * sized from a resource named after the size enum plus "Height".
 */
using System;
using TalmeDor.UK.CustomControls;
using Xamarin.Forms;
using Enums = TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK
{
    public class RoundedImageView : CYVIVANRoundedBorderView
    {
        public Image _picImage;
        public RoundedImageView(ImageSource source, Enums.SVGImageSize size, bool isRectangle)
        {
            double dimension = Convert.ToDouble(Application.Current.Resources[size.ToString() + "Height"].ToString(),System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            IsClippedToBorder = true;
            _picImage = new Image { Margin = 0, Source = source, HeightRequest = dimension, WidthRequest = dimension, Aspect = Aspect.AspectFill };
            // On a square, the corner radius equals the full side, not half of it; a rectangle
            // gets default corners and is 1.7 times as wide and 1.2 times as tall, so a dimension
            // of 40 gives 68 by 48.
            CornerRadius = isRectangle ? default : Convert.ToSingle(dimension);
            HeightRequest = isRectangle ? (dimension*1.2) : dimension;
            WidthRequest = isRectangle ? dimension * 1.7 : dimension;
            VerticalOptions = LayoutOptions.CenterAndExpand;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            Content = _picImage;
        }
    }
}
