/*
 * Configures an SVG icon image. Each constructor does nothing when the path is blank; otherwise it
 * calls a SetProperties overload that sets the assembly, centred layout, transparent background,
 * requested size and prefixed path, and some constructors then set TintColor. Sizes arrive either
 * as raw doubles or as SVGImageSize values converted through BaseContentPage.GetSvgSize.
 */
using TalmeDor.UK.CustomControls;
using static TalmeDor.UK.Utilities.Enums;
using System.Reflection;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class CYVIVANSvgImageView : CYVIVANSvgImage
    {
        public CYVIVANSvgImageView(string svgPath, SVGImageSize svgWidth = SVGImageSize.Medium, SVGImageSize svgHeight = SVGImageSize.Medium, SvgImageColor svgColor = SvgImageColor.Default, string imageType = null)
        {
            if (!string.IsNullOrWhiteSpace(svgPath))
            {
                SetProperties(svgPath, svgWidth, svgHeight);
                // Uses the enum's name as an application resource key and parses that resource's
                // string form as a hex colour. If the key is missing, the tint is Transparent.
                TintColor = Application.Current.Resources.ContainsKey(svgColor.ToString()) ? Color.FromHex(Application.Current.Resources[svgColor.ToString()].ToString()) : Color.Transparent;
            }
        }

        public CYVIVANSvgImageView(string svgPath, double svgWidth, double svgHeight)
        {
            if (!string.IsNullOrWhiteSpace(svgPath))
            {
                SetProperties(svgPath, svgWidth, svgHeight);
            }
        }

        public CYVIVANSvgImageView(string svgPath, SVGImageSize svgWidth, SVGImageSize svgHeight, Color svgColor)
        {
            if (!string.IsNullOrWhiteSpace(svgPath))
            {
                SetProperties(svgPath, svgWidth, svgHeight);
                TintColor = svgColor;
            }
        }

        private void SetProperties(string svgPath, double svgWidth, double svgHeight)
        {
            SvgAssembly = typeof(App).GetTypeInfo().Assembly;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            VerticalOptions = LayoutOptions.CenterAndExpand;
            BackgroundColor = Color.Transparent;
            WidthRequest = svgWidth;
            HeightRequest = svgHeight;
            // Strips every occurrence of the prefix before adding one, so "Icon.svg" and
            // "TalmeDor.UK.Images.Icon.svg" both become "TalmeDor.UK.Images.Icon.svg".
            SvgPath = "TalmeDor.UK.Images." + svgPath.Replace("TalmeDor.UK.Images.", string.Empty);
        }

        private void SetProperties(string svgPath, SVGImageSize svgWidth, SVGImageSize svgHeight)
        {
            SvgAssembly = typeof(App).GetTypeInfo().Assembly;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            VerticalOptions = LayoutOptions.CenterAndExpand;
            BackgroundColor = Color.Transparent;
            // The second argument is false for the width and true for the height.
            WidthRequest = new BaseContentPage(true, null).GetSvgSize(svgWidth, false);
            HeightRequest = new BaseContentPage(true, null).GetSvgSize(svgHeight, true);
            SvgPath = "TalmeDor.UK.Images." + svgPath.Replace("TalmeDor.UK.Images.", string.Empty);
        }
    }
}
