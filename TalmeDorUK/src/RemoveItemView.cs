/*
 * Builds a 50-unit-high bar pinned to the bottom of its parent that shows the given removal text
 * in the error label style, with colour, padding and margins taken from application-wide
 * resources.
 */
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class RemoveItemView : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:TalmeDor.UK.RemoveItemView" /> class.
        /// </summary>
        /// <param name="removeText">The remove text.</param>
        public RemoveItemView(string removeText)
        {
            // The background colour and both label resources are looked up by key in the shared
            // resource dictionary, so each key must be defined there.
            BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString());
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.End;
            HeightRequest = 50;
            Margin = new Thickness(0, 15, 0, 20);

            var label = new CustomControls.CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundErrorSmallLeftLabelStyle"],
                Margin = new Thickness((double)Application.Current.Resources["MAIN_LAYOUT_PADDING"], 0),
                Text = removeText
            };

            Content = label;
        }
    }
}
