/*
 * Shows a translated HTML text, fetched by content key, under a custom title bar with a back
 * button. The constructor builds the title bar and a web view sized to the stored screen size.
 * OnAppearing loads the text through TextTranslationService unless a notification target is set.
 * The back button replaces the app's main page with InformedConsentPage instead of popping
 * navigation.
 */
using System;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class TextTranslationPage : BaseContentPage
    {
        WebView _textTranslationWebview;

        string _contentKey;

        public TextTranslationPage() : base(true, null)
        {

        }

        public TextTranslationPage(string contentKey, string title) : base(true, null)
        {
            // The key is used in OnAppearing to look up the translated content.
            _contentKey = contentKey;

            _textTranslationWebview = new WebView()
            {
                WidthRequest = Preferences.Get("ScreenWidth", 0d),
                HeightRequest = Preferences.Get("ScreenHeight", 0d),
                Margin = new Thickness(20)
            };

            // Trailing asterisks are trimmed from the title, so "Consent**" shows as "Consent".
            var labelTitle = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgorundHeaderLabelStyle"],
                Text = title.TrimEnd('*')
            };
            var backButton = new SvgImageButtonView("Back_Icon.svg", Enums.SVGImageSize.Micro, Enums.SVGImageSize.Micro)
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            backButton.Clicked += BackIcon_Clicked;

            // The bar is 10% of the stored screen height, so 800 gives 80. Its row height is
            // chosen per platform (72, 80 or 0 in that example). The outer columns are as wide as
            // the bar is tall and the right one stays empty, which centres the title in the middle
            // column.
            var titlebarGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["masterPageGridStyle"],
                HeightRequest = Preferences.Get("ScreenHeight", 0d) * 0.1,
                RowDefinitions = {
                          new RowDefinition { Height = GenericMethods.GetPlatformSpecificValue(0.1 * Preferences.Get("ScreenHeight", 0d) - 8, 0.1 * Preferences.Get("ScreenHeight", 0d), 0d)},
                    },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(Preferences.Get("ScreenHeight", 0d) * 0.1, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(Preferences.Get("ScreenHeight", 0d) * 0.1, GridUnitType.Absolute)}
                }
            };

            titlebarGrid.Children.Add(backButton, 0, 0);
            titlebarGrid.Children.Add(labelTitle, 1, 0);

            Content = new StackLayout
            {
                Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                Spacing = 0,
                Children =
                        {
                            SetGradientBackground(titlebarGrid, Enums.GradientPosition.End),
                            _textTranslationWebview
                        }
            };
        }

        private void BackIcon_Clicked(object sender, EventArgs e)
        {
            // Setting MainPage discards the current page stack rather than going back one page.
            Application.Current.MainPage = new InformedConsentPage();
        }

        protected async override void OnAppearing()
        {
            // While App.NotificationTarget is non-blank, the method returns before
            // base.OnAppearing and before any load, so the web view gets no new source.
            if (!string.IsNullOrWhiteSpace(App.NotificationTarget))
                return;

            App.ShowBusyIndicator = true;

            base.OnAppearing();

            var textTransalationService = new TextTranslationService();
            var textTransalationData = await textTransalationService.GetTextTranslationsByContentTitleAsync(_contentKey);

            App.ShowBusyIndicator = false;

            // Both a null result and an error code count as failure.
            if (textTransalationData != null && textTransalationData.ErrorCode == Enums.ErrorCodes.NoError)
            {
                _textTranslationWebview.Source = new HtmlWebViewSource { Html = textTransalationData.TranslatedContent };
            }
            else
            {
                // Any failure still replaces the source, so earlier content is not left showing.
                _textTranslationWebview.Source = new HtmlWebViewSource { Html = "about:blank" };
            }

        }

        /// <summary>
        /// Tablets get the stored screen height; phones get the given height less the top safe-area
        /// inset.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), Preferences.Get("ScreenHeight", 0d));
            }
            else
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), height - Preferences.Get("SafeAreaTopInsetProp", 0d));
            }
        }
    }
}
