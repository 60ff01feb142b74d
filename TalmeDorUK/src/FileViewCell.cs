/*
 * Builds a list row for a file entry as a two-row grid: a large circular file icon spans both rows
 * on the left, the subject and a date sit on the top row, and the creator and a formatted file
 * count sit on the bottom row. Every label gets its text through a binding, so the row shows
 * whichever item the list sets as its binding context.
 */
using TalmeDor.UK.CustomControls;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    internal class FileViewCell : ViewCell
    {
        public FileViewCell()
        {
            // row1
            CYVIVANSvgImageView Files = new CYVIVANSvgImageView("TalmeDor.UK.Images.Files-Circle.svg", Utilities.Enums.SVGImageSize.Large, Utilities.Enums.SVGImageSize.Large, Utilities.Enums.SvgImageColor.Dark)
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            CYVIVANLabel fileName = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftTitle2RowStyle"]
            };
            // Subject text comes from the item's ReportSubject property and sits beside the icon
            // on the top row.
            fileName.SetBinding(Label.TextProperty, "ReportSubject");

            // row2
            CYVIVANLabel createdBy = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftSubTitle2RowStyle"]
            };

            CYVIVANLabel createdbyValue = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftSubTitle2RowStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            createdBy.SetBinding(Label.TextProperty, "CreatedBy");
            // The right-hand label of the second row shows FormattedNoOfFiles, not a creator name,
            // and EndAndExpand pushes it to the far edge.
            createdbyValue.SetBinding(Label.TextProperty, "FormattedNoOfFiles");

            //date
            CYVIVANLabel dateTime = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftTitle2RowStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            dateTime.SetBinding(Label.TextProperty, "FormatedDate");

            // Four columns: the icon and left-hand labels take only the width they need, the third
            // column takes all remaining space, and the last fits its content. The two star rows
            // split the cell height evenly.
            Grid GridLayout = new Grid
            {
                Style = (Style)Application.Current.Resources["ListItemGridStyle"],
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    },
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto)
                    }
                }
            };
            GridLayout.Children.Add(Files, 0, 0);
            // Spanning both rows keeps the icon vertically centred against the two lines of text
            // rather than aligned with one row.
            Grid.SetRowSpan(Files, 2);
            GridLayout.Children.Add(fileName, 1, 0);
            GridLayout.Children.Add(createdBy, 1, 1);
            GridLayout.Children.Add(dateTime, 2, 0);
            // The date starts in the stretching third column and spans into the fourth, so on the
            // top row it can use all the space to the right of the subject. On the bottom row the
            // fourth column holds only the file count.
            Grid.SetColumnSpan(dateTime, 2);
            GridLayout.Children.Add(createdbyValue, 3, 1);
            View = GridLayout;
        }
    }
}
