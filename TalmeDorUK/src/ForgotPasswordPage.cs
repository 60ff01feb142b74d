/*
 * Password recovery form on a gradient background, with a title, username and email entries, an
 * instruction, a request button and a back-to-login link. OnAppearing loads the
 * "ForgotPasswordGroup" resources, gives them to the entries, fills the texts and hooks the
 * button. OnDisappearing unhooks it. A click checks connectivity and form validity, then calls
 * AuthService.RecoverPasswordAsync. The returned error code decides which screen or message
 * follows.
 */
using System;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class ForgotPasswordPage : BaseContentPage
    {
        CYVIVANAdvanceEntry _usernameEntry, _emailEntry;
        CYVIVANButton _requestButton;
        CYVIVANLabel _backToLoginPageLabel;

        CYVIVANLabel _forgotPasswordInstructionLabel, _forgotPasswordTitleLabel;

        public ForgotPasswordPage() : base(true)
        {
            _forgotPasswordTitleLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgorundHeaderLabelStyle"],
                Margin = new Thickness(0, 25),
            };

            _forgotPasswordInstructionLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundMediumLeftLabelStyle"],
                Margin = new Thickness(0, 0, 0, 10),
            };

            // Both entries receive their resources only in OnAppearing, after the resource group
            // has loaded.
            _usernameEntry = new CYVIVANAdvanceEntry
            {
                HasHeader = false,
                ResourcesKey = "ForgotPasswordUsernamePlaceholderKey",
                SvgPath = "Icon_Username.svg",
                IsBoxEntryWithIcon = true
            };

            _emailEntry = new CYVIVANAdvanceEntry
            {
                HasHeader = false,
                ResourcesKey = "ForgotPasswordEmailPlaceholderKey",
                SvgPath = "EMail.svg",
                IsBoxEntryWithIcon = true
            };

            _requestButton = new CYVIVANButton
            {
                Style = (Style)Application.Current.Resources["primaryButtonStyle"],
                VerticalOptions = LayoutOptions.Start,
            };
            _backToLoginPageLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundMediumLabelStyle"],
                Margin = new Thickness(0, 20)
            };

            var backToLoginPageTapGestureRecognizer = new TapGestureRecognizer();
            // Resets the stored registration step to 0 and replaces MainPage. This drops the
            // current navigation instead of going back through it.
            backToLoginPageTapGestureRecognizer.Tapped += (s, e) =>
            {
                Preferences.Set("RegistrationCurrentStepKey", 0);
                Application.Current.MainPage = new LoginPage();
            };
            _backToLoginPageLabel.GestureRecognizers.Add(backToLoginPageTapGestureRecognizer);

            var forgotPasswordPageScrollView = new ScrollView();
            var forgotPasswordPageFormLayout = new StackLayout
            {
                Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
                Spacing = 0
            };
            forgotPasswordPageFormLayout.Children.Add(_forgotPasswordTitleLabel);
            forgotPasswordPageFormLayout.Children.Add(_usernameEntry);
            forgotPasswordPageFormLayout.Children.Add(_emailEntry);
            forgotPasswordPageFormLayout.Children.Add(_forgotPasswordInstructionLabel);
            forgotPasswordPageFormLayout.Children.Add(_requestButton);
            forgotPasswordPageFormLayout.Children.Add(_backToLoginPageLabel);
            forgotPasswordPageScrollView.Content = forgotPasswordPageFormLayout;

            Content = SetGradientBackground(forgotPasswordPageScrollView);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            App.ShowBusyIndicator = true;

            // With one task, WhenAll completes when that single resource fetch does. The busy
            // indicator set above stays on until then.
            await Task.WhenAll
            (
             GetResourceGroupsAsync(new string[] { "ForgotPasswordGroup"})
             );

            App.ShowBusyIndicator = false;

            // Must come after the await, because _resourceData is only filled once the group has
            // loaded.
            _usernameEntry.ControlResources = _resourceData;
            _backToLoginPageLabel.Text = GetResourceValueByKey("BackToLoginPageKey");

            _emailEntry.ControlResources = _resourceData;

            _requestButton.Text = GetResourceValueByKey("ForgotPasswordRequestButtonKey");

            _forgotPasswordInstructionLabel.Text = GetResourceValueByKey("ForgotPasswordInstructionLabelKey");
            _forgotPasswordTitleLabel.Text = GetResourceValueByKey("ForgotPasswordLabelKey");

            // Hooked after the texts are set, so clicks are handled only once resources exist. The
            // removal in OnDisappearing keeps one subscription per visit.
            _requestButton.Clicked += OnRequestButtonClicked;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _requestButton.Clicked -= OnRequestButtonClicked;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d),
                                Preferences.Get("ScreenAnchorY", 0d),
                                Preferences.Get("ScreenWidth", 0d),
                                Preferences.Get("ScreenHeight", 0d));
            }
            else
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d),
                                    Preferences.Get("ScreenAnchorY", 0d),
                                    Preferences.Get("ScreenWidth", 0d),
                                    height - Preferences.Get("SafeAreaTopInsetProp", 0d));
            }
        }
        /// <summary>
        /// Without a connection, MainPage is replaced by a static no-network page, and no request
        /// is sent.
        /// </summary>
        private async void OnRequestButtonClicked(object sender, EventArgs e)
        {
            if (!CheckInternetConnection())
            {
                Application.Current.MainPage = new AppStaticPage("NoNetworkGroup", "No_Internet_Icon.svg", "ForgotPasswordPage");
                return;
            }

            // An invalid form returns without any message from this method.
            if (IsFormValid())
            {
                // Disabled for the whole request so a second tap cannot send a duplicate. It is
                // enabled again after every error code.
                _requestButton.IsEnabled = false;
                var baseDTO = new BaseDTO();

                App.ShowBusyIndicator = true;

                // Both inputs are trimmed. The service writes its result into baseDTO, which the
                // switch below reads.
                await new AuthService().RecoverPasswordAsync
                          (baseDTO, _usernameEntry.Text.Trim(), _emailEntry.Text.Trim(), App.HttpClientInstance);

                App.ShowBusyIndicator = false;

                switch (baseDTO.ErrorCode)
                {
                    case Utilities.Enums.ErrorCodes.NoError:
                        // The success text is shown with the entered email on a new line. The
                        // DTO's CreatedBy and ErrorDescription values are then passed on as they
                        // stand.
                        await DisplayAlertMessageAsync((GetResourceValueByKey("ForgotPasswordSuccessfulKey") + "\n" + _emailEntry.Text));
                        Application.Current.MainPage = new SetNewPasswordPage(baseDTO.CreatedBy, baseDTO.ErrorDescription);
                        break;

                    case Utilities.Enums.ErrorCodes.UnAuthorized:
                        await DisplayMessageAsync("UnauthorizedErrorMessageKey");
                        break;

                    case Utilities.Enums.ErrorCodes.InvalidCredentials:
                        await DisplayMessageAsync("InvalidCredentialKey");
                        break;

                    case Utilities.Enums.ErrorCodes.EnvironmentNotAllowed:
                        await DisplayMessageAsync("InvalidEnvironmentKey");
                        break;

                    // Any error code not matched above shows the generic error message.
                    default:
                        await DisplayMessageAsync("DefaultErrorMessageKey");
                        break;
                }
                _requestButton.IsEnabled = true;
            }
        }
    }
}
