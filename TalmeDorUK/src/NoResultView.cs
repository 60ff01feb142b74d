/*
 * Shows a centred empty-state block: an optional SVG icon above a medium header line and a small
 * detail line, both taken from one '|'-separated message string.
 */
using System;
using TalmeDor.UK.CustomControls;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class NoResultView : ContentView
    {
        /// <summary>
        /// iconName may be null or blank to omit the icon; messageString is split as
        /// "header|detail".
        /// </summary>
        public NoResultView(string iconName, string messageString)
        {

            // Top padding is 20% of the stored "ScreenHeight" preference, e.g. 160 for a height of
            // 800, and 0 if it was never saved; the three Auto rows hold the icon, the header and
            // the detail.
            var grid = new Grid
                       {
                           VerticalOptions = LayoutOptions.Center,
                           Padding         = new Thickness(10, Preferences.Get("ScreenHeight", 0.0) * .2, 10, 0),
                           RowDefinitions  = new RowDefinitionCollection
                                             {
                                                 new RowDefinition
                                                 {
                                                     Height = new GridLength(1, GridUnitType.Auto)
                                                 },
                                                 new RowDefinition
                                                 {
                                                     Height = new GridLength(1, GridUnitType.Auto)
                                                 },
                                                 new RowDefinition
                                                 {
                                                     Height = new GridLength(1, GridUnitType.Auto)
                                                 }
                                             }
                       };

            // Only the first two '|' parts are used. A blank string falls back to a default pair
            // whose parts keep their surrounding spaces, and text with no '|' gives a header with
            // an empty detail.
            var messages    = string.IsNullOrWhiteSpace(messageString) ? "No Data found | Resource not found ".Split('|') : messageString.Split('|');

            // A missing or whitespace header part yields an empty label rather than failing on the
            // index.
            var messageHeaderLabel = new CYVIVANLabel
                                     {
                                         HorizontalOptions     = LayoutOptions.Center,
                                         HorizontalTextAlignment = TextAlignment.Center,
                                         FontSize              = Device.GetNamedSize(NamedSize.Medium, typeof(CYVIVANLabel)),
                                         TextColor             = Color.FromHex(Application.Current.Resources["TabEnabledColor"].ToString()),
                                         Text                  = messages.Length > 0 && !string.IsNullOrWhiteSpace(messages[0]) ? messages[0] : ""
                                     };

            Grid.SetRow(messageHeaderLabel, 1);

            var messageDetailLabel = new CYVIVANLabel
                                     {
                                         HorizontalOptions     = LayoutOptions.Center,
                                         HorizontalTextAlignment = TextAlignment.Center,
                                         FontSize              = Device.GetNamedSize(NamedSize.Small, typeof(CYVIVANLabel)),
                                         TextColor             = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString()),
                                         Text                  = messages.Length > 1 && !string.IsNullOrWhiteSpace(messages[1]) ? messages[1] : "",
                                         Margin                = new Thickness(0, 5, 0, 0)
                                     };

            Grid.SetRow(messageDetailLabel, 2);

      
            // Without an icon, row 0 stays empty and, being Auto, takes no height, so the labels
            // move up.
            if (!string.IsNullOrWhiteSpace(iconName)) {
                var logo = new CYVIVANSvgImageView(iconName, SVGImageSize.Tiny, SVGImageSize.Tiny, SvgImageColor.LightShadeColor, null)
                                                                                  {
                                                                                      Margin = new Thickness(0, 0, 0, 15)
                                                                                  };
                Grid.SetRow(logo, 0);

                grid.Children.Add(logo);
            }



            // Row positions were set with Grid.SetRow before adding, so the order of adding does
            // not decide the layout.
            grid.Children.Add(messageHeaderLabel);
            grid.Children.Add(messageDetailLabel);

            Content  = grid;
        }
    }
}
