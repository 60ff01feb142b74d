/*
 * Lays out an internal care-team list row with a blank leading icon, the bound FullName and
 * SubHeader text stacked in the middle, and a trailing MoreNav icon. The outer grid has a single
 * Star row and three columns: Auto, Star, and a fixed width read from the application resources.
 * The text labels live in a nested grid so they can stack as two rows inside that single row.
 */
using System;
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Views.ViewCells
{
    class CareTeamViewCell : ViewCell
    {
        public CareTeamViewCell()
        {

            Image videoImage = new CYVIVANSvgImageView("Blank.svg",
                TalmeDor.UK.Utilities.Enums.SVGImageSize.Medium,
                TalmeDor.UK.Utilities.Enums.SVGImageSize.Medium,
                TalmeDor.UK.Utilities.Enums.SvgImageColor.WhiteColor)
            { HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(10, 0, 0, 0) };

            CYVIVANLabel userName = new CYVIVANLabel { Style = (Style)Application.Current.Resources["listItemLeftTitle2RowStyle"] };
            userName.SetBinding(CYVIVANLabel.TextProperty, new Binding("FullName"));

            CYVIVANLabel userType = new CYVIVANLabel { Style = (Style)Application.Current.Resources["listItemLeftSubTitle2RowStyle"] };
            userType.SetBinding(CYVIVANLabel.TextProperty, new Binding("SubHeader"));

            Image moreImage = new CYVIVANSvgImageView("TalmeDor.UK.Images.MoreNav.svg",
                   TalmeDor.UK.Utilities.Enums.SVGImageSize.Large,
                                      TalmeDor.UK.Utilities.Enums.SVGImageSize.Large,
                   TalmeDor.UK.Utilities.Enums.SvgImageColor.WhiteColor)
            { Margin = new Thickness(0, 0, 10, 0) };

            Grid grid = new Grid { Style = (Style)Application.Current.Resources["ListItemGridStyle"] };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Convert.ToInt32 rounds the resource value to a whole width, so 56.4 becomes a
            // 56-unit column. The resource must hold a value convertible to an integer.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Convert.ToInt32(Application.Current.Resources["ListView1RowHeightStyle"]), GridUnitType.Absolute) });
            // Zero row spacing keeps the name and subheader lines directly against each other.
            Grid grid1 = new Grid { RowSpacing = 0 };
            grid1.Children.Add(userName, 0, 0);
            grid1.Children.Add(userType, 0, 1);
            // With no row or column given, the icon goes to row 0 and column 0, the Auto column.
            grid.Children.Add(videoImage);
            grid.Children.Add(grid1, 1, 0);
            grid.Children.Add(moreImage, 2, 0);
            View = grid;
        }
    }
}
