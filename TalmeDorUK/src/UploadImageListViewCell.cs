/*
 * Builds a list row for an uploaded file from the row's binding context. It shows the FileSource
 * image, the FileName label and the CreatedBy label, and adds a destructive context action
 * labelled with the caller's text. Styles are read by key from the application resources, so those
 * keys must exist before a cell is created.
 */
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;

namespace TalmeDor.UK
{
    public class UploadImageListViewCell : ViewCell
    {
        public UploadImageListViewCell(string deleteText)
        {
            Image imgPrefix = new Image
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 60,
                WidthRequest = 60
            };

            // Relative bindings resolve against each row item, so the item needs FileSource,
            // FileName and CreatedBy properties.
            imgPrefix.SetBinding(Image.SourceProperty, new Binding("FileSource"));

            CYVIVANLabel usertype = new CYVIVANLabel { Style = (Style)Application.Current.Resources["listItemTitle1RowStyle"] };
            usertype.SetBinding(CYVIVANLabel.TextProperty, new Binding("FileName"));

            CYVIVANLabel date = new CYVIVANLabel { Style = (Style)Application.Current.Resources["listItemSubTitle1RowStyle"] };
            date.SetBinding(CYVIVANLabel.TextProperty, new Binding("CreatedBy"));

            Grid grid = new Grid { Style = (Style)Application.Current.Resources["ListItemGridStyle"] };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // The outer Auto columns size to their content, and the middle Star column takes the
            // remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

          

            var deleteAction = new MenuItem { Text = deleteText, IsDestructive = true};
            // Binding "." makes the parameter the row item itself, so any command attached to this
            // menu item receives the whole item.
            deleteAction.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));

            ContextActions.Add(deleteAction);

            grid.Children.Add(imgPrefix, 0, 0);
            // The image spans both star rows in column 0. The name sits at row 0 in the middle
            // column, and CreatedBy sits at row 1 in the right column.
            Grid.SetRowSpan(imgPrefix, 2);
            grid.Children.Add(usertype, 1, 0);
            grid.Children.Add(date, 2, 1);

            View = grid;
        }
    }
}
