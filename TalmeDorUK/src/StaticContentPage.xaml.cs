/*
 * Displays a static HTML page for one page group. Each OnAppearing clears the grid, re-adds the
 * web view and first asks TextTranslationService for translated content, swapping in a platform
 * font name. If that result is an error or blank, it loads the group's resource strings and uses
 * PageTitle and PageContent, inlining an embedded SVG logo as base64 wherever the placeholder
 * appears. When both sources are empty, a not-found view replaces the web view, except for
 * AboutUsPage. AboutUsPage then gets extra separator and header rows below the content.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class StaticContentPage : BaseContentPage, INotifyPropertyChanged
    {
        FormattedWebView _staticContentWebview;

        private string _pageGroup;
        
        private Grid _bodyStack;

        public StaticContentPage() : this(null)
        {
        }

        /// <summary>
        /// pageGroup serves both as the translation content title and as the resource group name;
        /// the parameterless constructor passes null.
        /// </summary>
        public StaticContentPage(string pageGroup) : base(true, null)
        {
            _pageGroup = pageGroup;

            _bodyStack = new Grid
            {
                Style = (Style)Application.Current.Resources["defaultGridStyle"],
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                Padding = 0,
                Margin = 0,
                RowSpacing = 0,
            };

            // Only the content row is created here; AboutUsPage adds its extra rows in
            // OnAppearing.
            _bodyStack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            _staticContentWebview = new FormattedWebView
            {
                WidthRequest = Preferences.Get("ScreenWidth", 0d),
                IsAutoIncreaseHeight = true
            };

            Content = _bodyStack;
        }

        protected async override void OnAppearing()
        {
            BackgroundColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString());
            App.ShowBusyIndicator = true;
            base.OnAppearing();

            // Clearing on every appearance keeps the web view and the extra rows from being added
            // twice when the page is shown again.
            _bodyStack.Children?.Clear();
            _bodyStack.Children.Add(_staticContentWebview);

            var textTransalationService = new TextTranslationService();
            var textTransalationData = await textTransalationService.GetTextTranslationsByContentTitleAsync(_pageGroup);
            string tempValue;

            if (textTransalationData.ErrorCode == Enums.ErrorCodes.NoError && !string.IsNullOrWhiteSpace(textTransalationData.TranslatedContent))
            {
                // The {FontFamily} placeholder becomes a platform-specific font name, Helvetica or
                // Roboto. The page title is not set on this path.
                _staticContentWebview.HtmlDataSource = textTransalationData.TranslatedContent.Replace("{FontFamily}", GenericMethods.GetPlatformSpecificValue<string>("Helvetica", "Roboto", "Roboto"));
            }
            else
            {
                // Loads the group's resource strings so that GetResourceValueByKey can read
                // PageTitle and PageContent.
                await GetResourceGroupsAsync(new string[] { _pageGroup });

                // Both values must be non-blank. Each one is also stored into the translation
                // model, and PageContent is read only after PageTitle passes.
                if (!string.IsNullOrWhiteSpace((textTransalationData.ContentTitle = tempValue = GetResourceValueByKey("PageTitle")))
                    && !string.IsNullOrWhiteSpace((textTransalationData.TranslatedContent = tempValue = GetResourceValueByKey("PageContent"))))
                {
                    await MasterPage.Instance.SetPageTitle(textTransalationData.ContentTitle, null);

                    if(textTransalationData.TranslatedContent.Contains("{Engage-logo-blue}"))
                    {
                        string engageLogoBlueString;
                        // Reads the whole embedded SVG into a buffer sized to the stream length
                        // and base64-encodes it; the placeholder in the content is then replaced
                        // by that text.
                        using (var engageLogoBlueStream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("TalmeDor.UK.Images.Engage-logo-blue.svg"))
                        {
                            var byteLength = (int)engageLogoBlueStream.Length;
                            byte[] b = new byte[byteLength];
                            engageLogoBlueStream.Read(b, 0, byteLength);
                            engageLogoBlueString = Convert.ToBase64String(b);
                        }

                        _staticContentWebview.HtmlDataSource = textTransalationData.TranslatedContent.Replace("{Engage-logo-blue}", engageLogoBlueString);
                    }
                    else
                    {
                        _staticContentWebview.HtmlDataSource = textTransalationData.TranslatedContent;
                    }
                }
                else if (_pageGroup != "AboutUsPage")
                {
                    // A non-About page with no content shows a not-found view instead of the web
                    // view. An About page keeps the empty web view and still gets its extra rows.
                    _bodyStack.Children?.Clear();
                    _bodyStack.Children.Add(new NoResultView("Restart_Icon.svg", GetErrorDescription("PageNotFoundKey")));
                }
            }

            // Four auto rows sit under the content row: a separator, the license header, a
            // separator and the privacy header, in rows 1 to 4.
            if (_pageGroup == "AboutUsPage")
            {
                _bodyStack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                _bodyStack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                _bodyStack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                _bodyStack.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                _bodyStack.Children.Add(new BoxView { Style = (Style)Application.Current.Resources["LightBackgroundSeparatorStyle"] }, 0, 1);

                // Each header's text is looked up from resources by key.
                _bodyStack.Children.Add(new DashboardListHeaderView(await GetResourceValueByKeyAsync("LicenseMenuGroup"), "M117", false), 0, 2);
                _bodyStack.Children.Add(new BoxView { Style = (Style)Application.Current.Resources["LightBackgroundSeparatorStyle"] }, 0, 3);
                _bodyStack.Children.Add(new DashboardListHeaderView(await GetResourceValueByKeyAsync("PrivacyPolicyMenuGroup"), "M40", false), 0, 4);
            }

            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Same rule as the other pages: stored anchor and width, with tablets getting the full
        /// stored height and phones the given height less the top safe-area inset.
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
