/*
 * Builds a list cell with an SVG icon beside a two-line text block. The header and subheader text
 * are bound to MedicalRecordHeader and MedicalRecordSubHeader on the row's binding context. Styles
 * are looked up in application resources by key, so those keys must exist when a cell is created.
 */
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;

namespace TalmeDor.UK
{
    class CareNetworkViewCell : ViewCell
    {
        public CareNetworkViewCell()
        {
            CYVIVANSvgImageView cyvivanSvgImageView = new CYVIVANSvgImageView("TalmeDor.UK.Images.Edu-text.svg",
                    Utilities.Enums.SVGImageSize.XXLarge, Utilities.Enums.SVGImageSize.XXLarge, Utilities.Enums.SvgImageColor.HighlightColor);
            CYVIVANLabel medicalRecordHeader = new CustomControls.CYVIVANLabel { Style = (Style)Xamarin.Forms.Application.Current.Resources["listItemLeftTitle2RowStyle"] };
            medicalRecordHeader.SetBinding(Label.TextProperty, "MedicalRecordHeader");

            CYVIVANLabel medicalRecordSubHeader = new CustomControls.CYVIVANLabel() { Style = (Style)Xamarin.Forms.Application.Current.Resources["listItemLeftSubTitle2RowStyle"] };
            medicalRecordSubHeader.SetBinding(Label.TextProperty, "MedicalRecordSubHeader");

            // One star row and two columns: the auto column sizes to the icon, and the star column
            // gives the remaining width to the text.
            Grid eduGrid = new Grid() { Style = (Style)Xamarin.Forms.Application.Current.Resources["ListItemGridStyle"] };
            eduGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            eduGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            eduGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Grid NameAndReadArticalGrid = new Grid() { RowSpacing = 0 };
            NameAndReadArticalGrid.Children.Add(medicalRecordHeader, 0, 0);
            NameAndReadArticalGrid.Children.Add(medicalRecordSubHeader, 0, 1);

            // Added with no row or column given, so the icon lands in cell (0,0) of eduGrid.
            eduGrid.Children.Add(cyvivanSvgImageView);
            eduGrid.Children.Add(NameAndReadArticalGrid, 1, 0);

            View = eduGrid;
        }
    }
}
