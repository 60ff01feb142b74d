using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Busy indicator of a fixed size.
    /// </summary>
    public class CYVIVANActivityIndicator : ActivityIndicator
    {
        public CYVIVANActivityIndicator(double width, double height)
        {
            WidthRequest = width;
            HeightRequest = height;
            HorizontalOptions = LayoutOptions.Center;
        }
    }
}
