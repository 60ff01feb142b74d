/*
 * Builds a tappable header row for a group of education categories, with a title bound to Title
 * and a trailing navigation arrow. Tapping anywhere on the header grid opens a page, either by the
 * group's own setting key or, when that is blank, by a parameter built from its first category's
 * name. The app's busy indicator is raised while the navigation runs.
 */
using System;
using TalmeDor.UK.CustomControls;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class EducationGroupViewCell : ViewCell
    {
        public EducationGroupViewCell()
        {
            #region Labels

            Label titleLabel = new CYVIVANLabel()
            {
                Style = (Style)Application.Current.Resources["listViewHeaderLabelStyle"]
            };

            titleLabel.SetBinding(Label.TextProperty, "Title");

            #endregion

            #region Images

            Image moreImage = new CYVIVANSvgImageView("TalmeDor.UK.Images.MoreNav_WhiteBack.svg", Utilities.Enums.SVGImageSize.Small, Utilities.Enums.SVGImageSize.Small)
            {
                Margin = new Thickness(0, 10, 10, 10),
                HorizontalOptions = LayoutOptions.End
            };

            #endregion

            #region Grid

            Grid grid = new Grid
            {
                Style = (Style)Application.Current.Resources["listViewHeaderGridStyle"],
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(titleLabel.HeightRequest, GridUnitType.Absolute) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                }
            };

            grid.Children.Add(titleLabel, 0, 0);
            grid.Children.Add(moreImage, 1, 0);

            // The recognizer is attached to the grid, which is why the handler can cast sender to
            // Grid to reach the row's binding context.
            var commandTap = new TapGestureRecognizer();
            commandTap.Tapped += OnHeaderTapAsync;
            grid.GestureRecognizers.Add(commandTap);

            View = grid;

            #endregion
        }

        async void OnHeaderTapAsync(object sender, EventArgs e)
        {
            App.ShowBusyIndicator = true;
            // The binding context must be an EducationCategoryGroupModel. SettingKey takes
            // priority, and the first item's CategoryName is consulted only when SettingKey is
            // blank or whitespace; if both are blank, no page is pushed and the indicator is
            // simply cleared.
            var model = (Models.EducationCategoryGroupModel)((Grid)sender).BindingContext;

            if (!string.IsNullOrWhiteSpace(model.SettingKey))
            {
                // No tap param needed
                await new BaseContentPage().PushPageByMenuKeyAsync(model.SettingKey, null);
            }
            else if (!string.IsNullOrWhiteSpace(model[0].CategoryName))
            {
                // Tap param needed
                var page = MasterPage.Instance;
                var param = await new Utilities.GenericMethods().GenerateParamAsync(model[0].CategoryName);
                await page.PushPageByMenuKeyAsync("M93", param);
            }
            App.ShowBusyIndicator = false;
        }
    }
}
