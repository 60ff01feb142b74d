/*
 * Shows a full-screen status page made of an SVG icon, a header, two description lines and an
 * optional action button, for the no-network, restart, update and configuration-mismatch cases.
 * The constructor only builds the layout, and keeps it hidden. OnAppearing fills in the texts,
 * preferring values from the loaded resource group and falling back to built-in constants, and
 * then shows the page. DispayButton wires the button only for the no-network and update groups,
 * and OnDisappearing detaches that handler again. A click either retries connectivity and replaces
 * Application.Current.MainPage, or opens this platform's store link from the StoreUrlGroup
 * settings.
 */
using System;
using System.Threading.Tasks;
using TalmeDor.UK.CustomControls;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Forms;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;

namespace  TalmeDor.UK
{
    public class AppStaticPage:BaseContentPage
    {
        #region Fields
        CYVIVANLabel _headerLabelText;
        CYVIVANLabel _labelTextFirstLine;
        CYVIVANLabel _labelTextSecondLine;
        CYVIVANButton _viewButton;
        /// <summary>
        /// Resource group this page shows. It picks the texts, the fallback constants and whether a
        /// button appears; the mismatch error name skips loading altogether.
        /// </summary>
        string _resourceGroupName;
        /// <summary>
        /// Page to open once connectivity returns; null or blank means a fresh InitializationPage.
        /// </summary>
        string _targetPageName;
        /// <summary>
        /// Set only for the no-network group; when it is empty, the retry alert uses a built-in
        /// message.
        /// </summary>
        string _alertMessage;
        #endregion

        #region Constructor
        public AppStaticPage(string resourceGroupName,string svgPath,string targetPageName = null) : base(true)
        {
            
            _resourceGroupName = resourceGroupName;
            _targetPageName = targetPageName;
            // Kept hidden until OnAppearing has filled in the texts, so the empty layout is not
            // shown.
            IsVisible = false;

            // The style lookups by key below need the application resources, so the custom styles
            // are loaded first when none are present.
            if (Application.Current.Resources == null || Application.Current.Resources.Count < 1)
            {
                Application.Current.Resources = new AppCustomStyle().LoadCustomStyle();
            }
            CYVIVANSvgImageView cyviVanSvgImageView = new CYVIVANSvgImageView(svgPath,90,90)
            {
                Margin=new Thickness(0,0,0,25),
                VerticalOptions=LayoutOptions.Center,

            };

            _headerLabelText = new CYVIVANLabel()
            {
                Style = (Style)Application.Current.Resources["LightBackgroundTertiaryLargeLabelStyle"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            _labelTextFirstLine = new CYVIVANLabel()
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSecondarySmallLabelStyle"],
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            _labelTextSecondLine = new CYVIVANLabel()
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSecondarySmallLabelStyle"],
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, -10, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            // Hidden by default; only DispayButton shows it, and only for the no-network and
            // update groups.
            _viewButton = new CYVIVANButton
            {
                IsVisible = false,
                Style = (Style)Application.Current.Resources["secondaryButtonStyle"],
                VerticalOptions = LayoutOptions.EndAndExpand,
            };



            StackLayout _stackLayout = new StackLayout()
            {
                Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
                Margin=new Thickness(0,155,0,0),
                Children =
                {
                   cyviVanSvgImageView,
                   _headerLabelText,
                   _labelTextFirstLine,
                   _labelTextSecondLine,
                   _viewButton
                }
            };
            Content = _stackLayout;

        }
        #endregion

        #region Overrides
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The mismatch case uses fixed English texts without loading anything, and it wires no
            // button.
            if(_resourceGroupName == ErrorCodes.MismatchError.ToString())
            {
                _headerLabelText.Text = "Configuration Mismatch";
                _labelTextFirstLine.Text = "There is inconsistency in the configuration data due to which the app cannot be started. Please contact your system administrator.";
            }
            else
            {
                App.ShowBusyIndicator = true;
                // The resource group and the store-link settings load together, and every lookup
                // below waits for both; UpdateAppClick later reads those settings.
                await Task.WhenAll(GetResourceGroupsAsync(new string[] { _resourceGroupName }), GetSettingGroupsAsync(new string[] { "StoreUrlGroup" }));
                string headerResourceValue = GetResourceValueByKey("StaticHeaderLabelTextKey");
                // A blank resource value falls back to the constant for this group; a group
                // without constants gives an empty header.
                _headerLabelText.Text = string.IsNullOrWhiteSpace(headerResourceValue) ? GetResourcesFromConstants(_resourceGroupName, "StaticHeaderLabelTextKey") : headerResourceValue;

                string pageResourceValue = GetResourceValueByKey("StaticPageDiscriptionTextKey");
                string pageDiscription = string.IsNullOrWhiteSpace(pageResourceValue) ? GetResourcesFromConstants(_resourceGroupName, "StaticPageDiscriptionTextKey") : pageResourceValue;
                // The description is split at full stops and only the first two pieces are shown.
                // For example, "App did not Load Properly.Restart App." gives "App did not Load
                // Properly" and "Restart App", and the trailing empty piece is dropped.
                string[] labelText = pageDiscription.Split(new Char[] { '.' });
                _labelTextFirstLine.Text = labelText[0];
                _labelTextSecondLine.Text = labelText.Length > 1 ? labelText[1] : string.Empty;
                DispayButton();
            }
            // Both branches reach this point, so the page is shown and the busy indicator is
            // cleared in the mismatch case too.
            IsVisible = true;
            App.ShowBusyIndicator = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Undoes the subscription that DispayButton makes on every appearing; without it, each
            // return to the page would add another handler.
            _viewButton.Clicked -= Button_Clicked;
        }
        protected override void LayoutChildren(double x, double y, double width, double height)
        {

            if (Device.Idiom == TargetIdiom.Desktop)
            {
                // The x, y and width passed in are ignored. The page lays out in the screen
                // rectangle stored in Preferences, and each value defaults to 0 when missing.
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), Preferences.Get("ScreenHeight", 0d));

            }

            else
            {
                // Away from desktop, only the height comes from the argument, less the stored top
                // safe-area inset: a height of 800 with an inset of 44 lays out 756.
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), (height - Preferences.Get("SafeAreaTopInsetProp", 0d)));
            }
        }

        #endregion

        #region Private Methods
        async void Button_Clicked(object sender, EventArgs e)
        {
            // The CommandParameter set in DispayButton chooses the action; any value other than
            // the no-network group goes to the store update.
            if (Convert.ToString((sender as CYVIVANButton).CommandParameter) == "NoNetworkGroup")
            {
                await PollConnection();
            }
            else
            {
                await UpdateAppClick();
            }
            
        }

        private async Task PollConnection()
        {
            if (CheckInternetConnection())
            {
                // With a connection, the main page is replaced. A blank target restarts through
                // InitializationPage, and a name matching MasterPage.Instance reuses that
                // instance. Any other name is resolved by GetPageInstanceAsync.
                if (string.IsNullOrWhiteSpace(_targetPageName))
                {
                    Application.Current.MainPage = new InitializationPage(false);
                }
                else if(_targetPageName == MasterPage.Instance.ToString())
                {
                    Application.Current.MainPage = MasterPage.Instance;
                }
                else
                {
                    Application.Current.MainPage = await GetPageInstanceAsync(_targetPageName);
                }
            }
            else
            {
                // Still offline: the page stays, and the alert shows the resource text, or the
                // built-in one when that text is blank.
                await DisplayAlert("Sleep & Respiratory Care App", string.IsNullOrWhiteSpace(_alertMessage) ? "No Internet Connectivity!" : _alertMessage, "OK");
            }
        }
        private async Task UpdateAppClick()
        {
            App.ShowBusyIndicator = true;
            // One of three store-link setting keys is picked for the current platform and read
            // from the StoreUrlGroup settings loaded in OnAppearing.
            string appURL = GetSettingsValueByKey(GenericMethods.GetPlatformSpecificValue("IosAppstoreLinkKey", "AndroidPlaystoreLinkKey","WindowsMarketLinkKey"));
            App.ShowBusyIndicator = false;
            if (!string.IsNullOrWhiteSpace(appURL))
            {
                // The link is opened on the main thread.
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        Device.OpenUri(new Uri(appURL));
                    });
            }
            else
            {
                // When no link is configured for this platform, the resource-driven no-records
                // message is shown instead.
                await DisplayMessageAsync("NoSuchRecordsExistKey", true, false);
            }
        }
        private void DispayButton()
        {


            // Both groups take their button text from the resource group, with an English
            // fallback, and store the group name as CommandParameter for Button_Clicked.
            if (_resourceGroupName == "NoNetworkGroup")
            {
                string resourceValue = GetResourceValueByKey("StaticPageButtonTextKey");
                _viewButton.Text = string.IsNullOrWhiteSpace(resourceValue) ? "Try Again" : resourceValue;
                _viewButton.IsVisible = true;
                _viewButton.CommandParameter = "NoNetworkGroup";
                _alertMessage = GetResourceValueByKey("NoInternetConectivityKey");
                _viewButton.Clicked += Button_Clicked;

            }
            else if (_resourceGroupName == "UpdateAppGroup")
            {
                string resourceValue = GetResourceValueByKey("StaticPageButtonTextKey");
                _viewButton.Text = string.IsNullOrWhiteSpace(resourceValue) ? "Update Now" : resourceValue;
                _viewButton.IsVisible = true;
                _viewButton.CommandParameter = "UpdateAppGroup";
                _viewButton.Clicked += Button_Clicked;
            }
        }

        /// <summary>
        /// Built-in English texts used when the loaded resource group lacks a value. Any key other
        /// than the header key returns the description. A group outside the three listed returns an
        /// empty string, which the split in OnAppearing turns into two empty lines.
        /// </summary>
        private string GetResourcesFromConstants(string resourceGroupName,string resourceKey)
        {
            string result = string.Empty;
            switch (resourceGroupName)
            {
                case "NoNetworkGroup":

                    if (resourceKey == "StaticHeaderLabelTextKey")
                    {
                        result = "No Internet!";
                    }
                    else
                    {
                        result = "No Internet Connection Found.Check Your Connection ";
                    }
                    break;
                case "RestartAppGroup":
                    
                    if (resourceKey == "StaticHeaderLabelTextKey")
                    {
                        result = "There's a Problem!!";
                    }
                    else
                    {
                        result = "App did not Load Properly.Restart App.";
                    }
                    break;
                case "UpdateAppGroup":
                   
                    if (resourceKey == "StaticHeaderLabelTextKey")
                    {
                        result = "Update Available";
                    }
                    else
                    {
                        result = "The Version of your App is Outdated.Please Update to the Latest Version.";
                    }
                    break;
            }
            return result;
        }
        #endregion
    }
}
