/*
 * Builds and runs the sign-in screen: the constructor lays out the logo, step label, username and
 * password entries, sign-in button, attempts-exceeded label and forgot-password link inside a
 * scrollable gradient background. OnAppearing then loads the setting and resource groups, fills in
 * texts and the maximum wrong-attempt count, may show a timed privacy message, hooks up the
 * sign-in handler and asks AuthService whether login is currently blocked. Each sign-in goes
 * through form and connectivity checks before LoginAuthAsync, and the returned error code picks a
 * message or feeds the wrong-attempt counter. When the counter reaches the configured maximum, a
 * timestamp is saved, the blocked status is checked again and EnableDisableLogin shows a countdown
 * popup.
 */
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using Rg.Plugins.Popup.Extensions;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// Login page
    /// </summary>
    /// <seealso cref="TalmeDor.UK.BaseContentPage" />
    public class LoginPage : BaseContentPage
    {
        /// <summary>
        /// The username entry
        /// </summary>
        private CYVIVANAdvanceEntry _usernameEntry;

        /// <summary>
        /// The password entry
        /// </summary>
        private CYVIVANAdvanceEntry _passwordEntry;

        /// <summary>
        /// The signin button
        /// </summary>
        private CYVIVANButton _signinButton;

        /// <summary>
        /// The forgot password label
        /// </summary>
        private CYVIVANLabel _forgotPasswordLabel;

        /// <summary>
        /// The login attempts exceeded
        /// </summary>
        private CYVIVANLabel _loginAttemptsExceeded;

        /// <summary>
        /// The maximum wrong login attempts
        /// </summary>
        private int _maxWrongLoginAttempts;

        /// <summary>
        /// The login attempt count
        /// </summary>
        private int _loginAttemptCount;

        /// <summary>
        /// The main stack
        /// </summary>
        private StackLayout _mainStack;

        /// <summary>
        /// The steps label
        /// </summary>
        private CYVIVANLabel _stepsLabel;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginPage"/> class.
        /// </summary>
        public LoginPage()
            : base(true)
        {
            // Every time the page is built, the registration flow type is recorded and the current
            // registration step is reset to 0 in Preferences.
            Preferences.Set("RegistrationFlowTypeKey", 2);
            Preferences.Set("RegistrationCurrentStepKey", 0);

            // Its text is worked out in OnAppearing, and it is hidden there when that text is
            // blank.
            _stepsLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundMediumLabelStyle"],
                Margin = new Thickness(0, 0, 0, 20)
            };

            // These entries get their placeholder text from the resource key only after
            // OnAppearing gives them the loaded resource data.
            _usernameEntry = new CYVIVANAdvanceEntry
            {
                HasHeader = false,
                ResourcesKey = "UsernamePlacholderTextKey",
                SvgPath = "Icon_Username.svg",
                IsBoxEntryWithIcon = true,
            Margin = new Thickness(0, 10, 0, 0)
            };

            _passwordEntry = new CYVIVANAdvanceEntry
            {
                HasHeader = false,
                ResourcesKey = "PasswordPlacholderTextKey",
                IsPasswordValue = true,
                IsBoxEntryWithIcon = true,
                SvgPath = "password_icon.svg"
            };

            _signinButton = new CYVIVANButton
            {
                Style = (Style)Application.Current.Resources["primaryButtonStyle"],
                VerticalOptions = LayoutOptions.Start
            };

            // Hidden until the first invalid-credentials or blocked response, after which it shows
            // the "attempt X of Y" text.
            _loginAttemptsExceeded = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundErrorMediumLabelStyle"],
                Margin = new Thickness(0, 10, 0, 0),
                IsVisible = false
            };

            _forgotPasswordLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundMediumLabelStyle"],
                Margin = new Thickness(0, 20)
            };

            // Tapping the link makes ForgotPasswordPage the application's root page instead of
            // pushing it onto this page's navigation stack.
            TapGestureRecognizer tpg = new TapGestureRecognizer();
            tpg.Tapped += (s, e) =>
            {
                Application.Current.MainPage = new ForgotPasswordPage();
            };
            _forgotPasswordLabel.GestureRecognizers.Add(tpg);

            // The order of Children is the on-screen order, and the privacy message from
            // OnAppearing is appended after the forgot-password link.
            _mainStack = new StackLayout
            {
                Spacing = 0,
                Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
                Children =
                {
                    CreateAppLogo(),
                    _stepsLabel,
                    _usernameEntry,
                    _passwordEntry,
                    _signinButton,
                    _loginAttemptsExceeded,
                    _forgotPasswordLabel
                }
            };

            // The stack sits in a ScrollView, so the form can still be scrolled when it is taller
            // than the screen.
            Content = SetGradientBackground(new ScrollView
            {
                Content = _mainStack
            });
        }

        /// <summary>
        /// Called when [appearing].
        /// </summary>
        protected override async void OnAppearing()
        {
            // The busy indicator covers the whole load and is turned off at the end of this
            // method.
            App.ShowBusyIndicator = true;

            base.OnAppearing();

            // Settings and resources load at the same time, and both must finish before any
            // GetResourceValueByKey or GetSettingsValueByKey call below.
            await Task.WhenAll(GetSettingGroupsAsync("CommonGroup"),
                               GetResourceGroupsAsync("LoginGroup", "CommonGroup"));

            _usernameEntry.ControlResources = _resourceData;
            _passwordEntry.ControlResources = _resourceData;

            _signinButton.Text = GetResourceValueByKey("LoginButtonTextKey");
            _forgotPasswordLabel.Text = GetResourceValueByKey("ForgotPasswordTextKey");

            // If the setting value is null, Convert.ToInt32 gives 0. If the value is text that is
            // not a number, it throws.
            _maxWrongLoginAttempts = Convert.ToInt32(GetSettingsValueByKey("LoginWrongAttemptsCountEntryKey"));

            _stepsLabel.Text = CalculateStepLabelValue();
            _stepsLabel.IsVisible = (string.IsNullOrWhiteSpace(_stepsLabel.Text)) ? false : true;

            SettingsService settingsService = new SettingsService();
            PrivacyMessageSettingModel privacyMessageSettingModel = await settingsService.GetPrivacyMessageSettingAsync();

            if (privacyMessageSettingModel != null)
            {
                // EndAndExpand takes up the remaining height, so the privacy text is pushed to the
                // bottom of the stack.
                CYVIVANLabel privacyMessageLabel = new CYVIVANLabel
                {
                    Style = (Style)Application.Current.Resources["DarkBackgroundSmallLabelStyle"],
                    Opacity = 0.8,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Text = privacyMessageSettingModel.PrivacyMessage
                };

                _mainStack.Children.Add(privacyMessageLabel);

                // When the setting is 0 or less, no timer starts and the message stays on the
                // page.
                if (privacyMessageSettingModel.SecondsToShowPrivacyMessage > 0)
                {
                    // Because the callback returns false, the timer runs only once. For example,
                    // with 5 seconds the label is removed once, 5 seconds after the page appears.
                    Device.StartTimer(TimeSpan.FromSeconds(privacyMessageSettingModel.SecondsToShowPrivacyMessage), () =>
                    {
                        _mainStack.Children.Remove(privacyMessageLabel);
                        return false;
                    });
                }
            }

            // The handler is attached here and detached in OnDisappearing, so each appearance adds
            // exactly one subscription and repeat visits do not run the login twice per click.
            _signinButton.Clicked += SignInButtonClicked;

            AuthService authService = new AuthService();
            // A positive TimeSpan means login is still blocked, and EnableDisableLogin then shows
            // the remaining time in a popup.
            TimeSpan timeSpan = await authService.CheckBlockedStatusAsync();

            await EnableDisableLogin(timeSpan);

            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Called when [disappearing].
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This removes the subscription added in OnAppearing, keeping additions and removals
            // paired.
            _signinButton.Clicked -= SignInButtonClicked;
        }

        /// <summary>
        /// Signins the button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void SignInButtonClicked(object sender, EventArgs e)
        {
            // When the form is invalid, nothing is sent, and only the button re-enable at the end
            // runs.
            if (IsFormValid())
            {
                App.ShowBusyIndicator = true;

                if (CheckInternetConnection())
                {
                    // LoginAuthAsync fills in this empty DTO, and its ErrorCode is read afterwards
                    // to decide what happens next.
                    BaseDTO response = new BaseDTO();
                    await LoginAuthAsync(response, _usernameEntry.Text.Trim(), _passwordEntry.Text.Trim());

                    switch (response.ErrorCode)
                    {
                        // Blocked-user and invalid-credential responses both count as a wrong
                        // attempt.
                        case ErrorCodes.BlockedUser:
                        case ErrorCodes.InvalidCredentials:
                            {
                                await InvalidLoginAttemptCheck();
                            }
                            break;
                        case ErrorCodes.UserNotFound:
                            {
                                await DisplayMessageAsync("UserNotFoundErrorMessageKey");
                            }
                            break;
                        case ErrorCodes.NullServiceResponse:
                            {
                                await DisplayMessageAsync("NoDataFromServiceKey");
                            }
                            break;
                        case ErrorCodes.InternalServerError:
                            {
                                await DisplayMessageAsync("DefaultErrorMessageKey");
                            }
                            break;
                        // Any other code, such as no error, only turns off the busy indicator
                        // here.
                        default:
                            {
                                App.ShowBusyIndicator = false;
                            }
                            break;
                    }
                }
                else
                {
                    // With no connection, the root page is replaced by a static no-network page
                    // built from the NoNetworkGroup resources, and the login page name is passed
                    // to it.
                    Application.Current.MainPage = new AppStaticPage("NoNetworkGroup",
                                                                     "No_Internet_Icon.svg",
                                                                     Constants.LOGIN_PAGE_NAME);
                }
            }

            _signinButton.IsEnabled = true;
        }

        /// <summary>
        /// Invalids the login attempt check.
        /// </summary>
        /// <returns><see cref="Task"/></returns>
        private async Task InvalidLoginAttemptCheck()
        {
            // This counter is kept in a field, so it lasts across clicks while this page instance
            // lives, and it returns to 0 only after reaching the maximum.
            _loginAttemptCount++;

            _loginAttemptsExceeded.IsVisible = true;
            // The resource string takes the current count as argument 0 and the maximum as
            // argument 1. With a maximum of 3, the second failure passes 2 and 3.
            _loginAttemptsExceeded.Text = string.Format(GetResourceValueByKey("PasswordAttemptKey"), _loginAttemptCount, _maxWrongLoginAttempts);

            // Equality is used, so with a maximum of 3, failures one and two only update the
            // label, and the third runs this block.
            if (_loginAttemptCount == _maxWrongLoginAttempts)
            {
                await DisplayMessageAsync("InvalidCredentialsKey");

                UserPreferencesService userPreferencesService = new UserPreferencesService();
                // The UTC time of the final wrong attempt is saved before the blocked status is
                // checked again.
                userPreferencesService.SaveUserPreference(new UserPreferencesModel
                {
                    Key = "LastWrongLoginDateTimeKey",
                    Value = GenericMethods.GetUTCDateTime().ToString()
                });

                AuthService authService = new AuthService();
                TimeSpan timeSpan = await authService.CheckBlockedStatusAsync();

                await EnableDisableLogin(timeSpan);

                // Resetting the counter here means a new round of attempts starts from 1 after the
                // block.
                _loginAttemptCount = 0;
            }
            else
            {
                App.ShowBusyIndicator = false;
            }
        }

        /// <summary>
        /// Enables the disable login.
        /// </summary>
        /// <param name="disableLoginTime">The disable login time.</param>
        /// <returns><see cref="Task" /></returns>
        private async Task EnableDisableLogin(TimeSpan disableLoginTime)
        {
            // For zero or negative time, nothing changes and the form stays usable. Only a
            // positive time hides the attempts label and shows the popup.
            if (disableLoginTime > TimeSpan.Zero)
            {
                _loginAttemptsExceeded.Text = string.Empty;
                _loginAttemptsExceeded.IsVisible = false;

                // The popup receives the remaining block time together with resource texts for its
                // header, its message and the minute and second labels.
                await Navigation.PushPopupAsync(new CustomPopup(GetResourceValueByKey("DisabledLoginHeaderKey"),
                                                                GetResourceValueByKey("LoginAttemptsExceededKey"),
                                                                disableLoginTime,
                                                                GetResourceValueByKey("DisableLoginMinuteLabelKey"),
                                                                GetResourceValueByKey("DisableLoginSecondLabelKey"),
                                                                false,
                                                                string.Empty));
            }
        }

        /// <summary>
        /// When overridden, allows application developers to customize the behavior of the page during the layout cycle (measure and arrange) when a Window size changes.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // On tablets, all four layout bounds come from the screen values stored in
            // Preferences, and each falls back to 0.0 when it has not been stored.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0),
                        Preferences.Get("ScreenAnchorY", 0.0),
                        Preferences.Get("ScreenWidth", 0.0),
                        Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                // On other devices, the stored anchor and width are used, and the height is the
                // given height minus the stored top safe-area inset, so the content stays below
                // that inset.
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0),
                                    Preferences.Get("ScreenAnchorY", 0.0),
                                    Preferences.Get("ScreenWidth", 0.0),
                                    height - Preferences.Get("SafeAreaTopInsetProp", 0.0));
            }
        }
    }
}
