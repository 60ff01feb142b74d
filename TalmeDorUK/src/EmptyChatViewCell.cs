/*
 * Builds a minimal chat list row that shows only the provider's name, bound to
 * ChatListUIModel.ProviderName, in the single star-width column of a fixed 70-unit-high grid.
 */
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;

namespace TalmeDor.UK
{
    internal class EmptyChatViewCell : ViewCell
    {
        public EmptyChatViewCell()
        {
            #region Labels

            Label providerNameLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSecondarySmallLabelStyle"]
            };

            providerNameLabel.SetBinding(Label.TextProperty, nameof(Models.ChatListUIModel.ProviderName));

            #endregion

            #region Grid

            Grid grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(70, GridUnitType.Absolute) }
                }
            };

            // With one star column and one fixed row, the label fills the whole row width at a
            // constant 70-unit height, however long the name is.
            grid.Children.Add(providerNameLabel, 0, 0);

            View = grid;

            #endregion
        }
    }
}
