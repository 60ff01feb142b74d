/*
 * Builds one education topic row: an icon and two bound text lines, plus an optional footer strip
 * with a separator and a more icon. A hidden label bound to CategoryName is kept in a field, so
 * the footer's tap handler can read the current row's category from it, build a navigation
 * parameter and push the category page. The busy indicator is raised for that navigation and
 * cleared in every case, and any exception is logged instead of leaving the async void handler.
 */
using System;
using TalmeDor.UK.BusinessLogic.Implementations;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class EducationViewCell : ViewCell
    {
        /// <summary>
        /// Prefixes the method name in error log entries, giving for example
        /// EducationViewCell.OnMoreIconTap().
        /// </summary>
        const string _FILE_NAME = nameof(EducationViewCell);

        #region Fields

        /// <summary>
        /// The tap handler reads this label's Text instead of the binding context to learn which
        /// row was tapped, so the label must stay bound to CategoryName.
        /// </summary>
        CYVIVANLabel _categoryLabel;

        #endregion

        public EducationViewCell()
        {
            #region Images

            CYVIVANSvgImageView topicImage = new CYVIVANSvgImageView("Blank.svg", Utilities.Enums.SVGImageSize.Small, Utilities.Enums.SVGImageSize.Small)
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 0, 0, 0)
            };

            topicImage.SetBinding(CYVIVANSvgImage.SvgPathProperty, nameof(EducationContentModel.Icon));

            #endregion

            #region Labels

            CYVIVANLabel titleLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftTitle2RowStyle"]
            };

            titleLabel.SetBinding(Label.TextProperty, nameof(EducationContentModel.Name));

            CYVIVANLabel subTitleLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftSubTitle2RowStyle"],
                Margin = new Thickness(0, 5, 0, 0)
            };

            subTitleLabel.SetBinding(Label.TextProperty, nameof(EducationContentModel.Explanation));

            // Never shown; it exists only to carry the bound category name for OnMoreIconTap.
            _categoryLabel = new CYVIVANLabel
            {
                IsVisible = false
            };
            _categoryLabel.SetBinding(Label.TextProperty, nameof(EducationContentModel.CategoryName));

            // The negative left padding pulls the text 10 units back toward the icon column,
            // offsetting the icon's own 10-unit left margin.
            StackLayout newStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(-10, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    titleLabel,
                    subTitleLabel,
                    _categoryLabel
                }
            };

            #endregion

            #region Grid

            // The same ListView2RowHeightStyle value sets both the row height and the icon column
            // width, which makes the icon cell square; that value must convert with
            // Convert.ToInt32.
            Grid topicsGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["defaultGridStyle"],
                Padding = new Thickness(0, 0, 12, 0),
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(Convert.ToInt32(Application.Current.Resources["ListView2RowHeightStyle"]), GridUnitType.Absolute) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width= new GridLength(Convert.ToInt32(Application.Current.Resources["ListView2RowHeightStyle"]), GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)}
                }
            };

            Grid.SetRowSpan(topicImage, 1);

            topicsGrid.Children.Add(topicImage, 0, 0);
            topicsGrid.Children.Add(newStack, 1, 0);

            #endregion

            #region Expand/Collapse

            CYVIVANSvgImageView moreImage = new CYVIVANSvgImageView("More-outlined.svg", Utilities.Enums.SVGImageSize.Tiny, Utilities.Enums.SVGImageSize.Tiny);

            StackLayout moreIconStack = new StackLayout
            {
                Children =
                {
                    new BoxView
                    {
                        Style = (Style)Application.Current.Resources["LightBackgroundSeparatorStyle"],
                        Margin = new Thickness(0),
                        BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString())
                    },
                    moreImage
                }
            };

            // The whole footer, separator included, appears only for rows whose IsMoreVisible is
            // true, and the tap target is the footer stack, not the topic grid.
            moreIconStack.SetBinding(VisualElement.IsVisibleProperty, nameof(EducationContentModel.IsMoreVisible));

            var commandTap = new TapGestureRecognizer();
            commandTap.Tapped += OnMoreIconTap;
            moreIconStack.GestureRecognizers.Add(commandTap);

            #endregion

            StackLayout stackLayout = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                VerticalOptions = LayoutOptions.FillAndExpand,

                Children =
                {
                    topicsGrid,
                    moreIconStack
                }
            };

            View = stackLayout;
        }

        async void OnMoreIconTap(object sender, EventArgs e)
        {
            // Exceptions from building the parameter or pushing the page are logged here because
            // an exception escaping an async void handler cannot be caught by its caller; finally
            // clears the indicator whether navigation succeeded or failed.
            try
            {
                App.ShowBusyIndicator = true;
                var page = MasterPage.Instance;
                var param = await new Utilities.GenericMethods().GenerateParamAsync(_categoryLabel.Text);
                await page.PushPageByMenuKeyAsync("M93", param);
            }
            catch (Exception ex)
            {
                MasterPage.Instance.LogErrors($"{_FILE_NAME}.OnMoreIconTap()", ex);
            }
            finally { App.ShowBusyIndicator = false; }
        }
    }
}
