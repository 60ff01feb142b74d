/*
 * Sets up an SVG-backed button that is left-aligned and vertically centred, sized through
 * BaseContentPage.GetSvgSize and pointed at a prefixed image path. A blank path leaves the button
 * unconfigured.
 */
using TalmeDor.UK.CustomControls;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class SvgImageButtonView : CYVIVANButton
    {
        public SvgImageButtonView(string svgPath, SVGImageSize svgWidth = SVGImageSize.Medium, SVGImageSize svgHeight = SVGImageSize.Medium)
        {
            if (!string.IsNullOrWhiteSpace(svgPath))
            {
                SvgAssembly = typeof(App).GetTypeInfo().Assembly;
                HorizontalOptions = LayoutOptions.Start;
                VerticalOptions = LayoutOptions.Center;
                BackgroundColor = Color.Transparent;
                WidthRequest = new BaseContentPage().GetSvgSize(svgWidth, false);
                HeightRequest = new BaseContentPage().GetSvgSize(svgHeight, true);
                // Removes any existing prefix before adding it, so the path carries the prefix
                // exactly once.
                SvgPath = "TalmeDor.UK.Images." + svgPath.Replace("TalmeDor.UK.Images.", string.Empty);
            }
        }
    }
}
