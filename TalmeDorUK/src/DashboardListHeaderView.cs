/*
 * Builds a list header that shows the title in upper case and, when a menu key is given, adds a
 * navigation arrow and makes a tap anywhere on the header open the page for that key.
 */
using System;
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;
using Enums = TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK
{
    public class DashboardListHeaderView : ContentView
    {
        string _settingKey;
        public DashboardListHeaderView(string headerLabelText, string settingKey = null, bool isProfileGridRequest = false)
        {
            this._settingKey = settingKey;
            CYVIVANLabel titleLbl = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listViewHeaderLabelStyle"],
                Text = headerLabelText?.ToUpper()
            };
            Grid headerGrid = new Grid { Style = (Style)Application.Current.Resources["listViewHeaderGridStyle"] };
            // The single row's height comes from the label's HeightRequest, so it depends on what
            // the label style sets.
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(titleLbl.HeightRequest, GridUnitType.Absolute) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The title column takes the spare width, and the auto-sized column fits only the
            // arrow, which exists only when a setting key is passed.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            headerGrid.Children.Add(titleLbl, 0, 0);
            // A null or blank key leaves the header with no arrow and no tap handler, so
            // OnHeaderClicked can only run with a non-blank key.
            if (!String.IsNullOrWhiteSpace(settingKey))
            {
                Image navigationImage = new CYVIVANSvgImageView("TalmeDor.UK.Images.MoreNav_WhiteBack.svg", Enums.SVGImageSize.Size_16, Enums.SVGImageSize.Size_16, Enums.SvgImageColor.BACKGROUND, imageType: null)
                {
                    Margin = new Thickness(0, 10, 10, 10),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                };
                headerGrid.Children.Add(navigationImage, 1, 0);
                TapGestureRecognizer cyvafenEducationTapGesture = new TapGestureRecognizer();
                cyvafenEducationTapGesture.Tapped += OnHeaderClicked;
                headerGrid.GestureRecognizers.Add(cyvafenEducationTapGesture);
            }
            // Profile grid headers centre the title vertically within the row.
            if (isProfileGridRequest)
            {
                titleLbl.VerticalOptions = LayoutOptions.Center;
                titleLbl.VerticalTextAlignment = TextAlignment.Center;
            }

            Content = headerGrid;
        }

        private async void OnHeaderClicked(object sender, EventArgs e)
        {
             // Navigation runs through a newly created BaseContentPage, using the key stored by
             // the constructor.
             await new BaseContentPage(true,null).PushPageByMenuKeyAsync(_settingKey);
        }
    }
}
