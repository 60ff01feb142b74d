/*
 * Builds a group header cell for a list: a single styled title label bound to Title, with the cell
 * height read from an application resource.
 */
using System;
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;

namespace TalmeDor.UK
{
    public class DiaryGroupViewCell : ViewCell
    {
        public DiaryGroupViewCell()
        {
            Height = Convert.ToInt32(Xamarin.Forms.Application.Current.Resources["ListView1RowHeightStyle"]);
            CYVIVANLabel titleLabel = new CYVIVANLabel
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["listViewHeaderLabelStyle"]
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));

            Grid grid = new Grid
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["listViewHeaderGridStyle"]
            };
            // The row height copies the label's HeightRequest as set by listViewHeaderLabelStyle,
            // so the header row height follows that style.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(titleLabel.HeightRequest, GridUnitType.Absolute) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(titleLabel, 0, 0);
            View = grid;
        }
    }
}
