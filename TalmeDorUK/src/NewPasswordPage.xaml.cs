/*
 * Shows a form for setting a new password, opened either with a username and old password passed
 * in or with no arguments as a change-password screen. LoadUI builds every control once in the
 * constructor. OnAppearing then fills texts and the validation regex from fetched resources, and
 * picks the header, logo, step label and links from the old password and the stored registration
 * flow type. It also attaches the handlers that OnDisappearing removes. Typing in either
 * new-password box updates tick or cross icons, and the button sends the change to AuthService
 * and, on success, calls LoginAuthAsync with the new password.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using static TalmeDor.UK.Utilities.CommonUtility;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalmeDor.UK
{
    /// <summary>
    /// New password page class
    /// </summary>
    /// <seealso cref="TalmeDor.UK.BaseContentPage" />
    public partial class NewPasswordPage : TalmeDor.UK.BaseContentPage
    {
        /// <summary>
        /// Defines the _oldPasswordEntry
        /// </summary>
        private CYVIVANAdvanceEntry _oldPasswordEntry;

        /// <summary>
        /// Defines the _newPasswordEntry
        /// </summary>
        private CYVIVANAdvanceEntry _newPasswordEntry;

        /// <summary>
        /// Defines the _confirmPasswordEntry
        /// </summary>
        private CYVIVANAdvanceEntry _confirmPasswordEntry;

        /// <summary>
        /// Defines the _stepsLabel
        /// </summary>
        private CYVIVANLabel _stepsLabel;

        /// <summary>
        /// Defines the _resetPasswordHeaderLabel
        /// </summary>
        private CYVIVANLabel _resetPasswordHeaderLabel;

        /// <summary>
        /// Defines the _backToLoginPageLabel
        /// </summary>
        private CYVIVANLabel _backToLoginPageLabel;

        /// <summary>
        /// Defines the _newPasswordImage
        /// </summary>
        private CYVIVANSvgImageView _newPasswordImage;

        /// <summary>
        /// Defines the _confirmPasswordImage
        /// </summary>
        private CYVIVANSvgImageView _confirmPasswordImage;

        /// <summary>
        /// Defines the _staticContentWebview
        /// </summary>
        private CYVIVANWebView _staticContentWebview;

        /// <summary>
        /// Defines the _requestButton
        /// </summary>
        private CYVIVANButton _requestButton;

        /// <summary>
        /// Defines the _appLogo
        /// </summary>
        private ContentView _appLogo;

        /// <summary>
        /// Defines the _userName
        /// </summary>
        private string _userName;

        /// <summary>
        /// Defines the _oldPassword
        /// </summary>
        private string _oldPassword;

        /// <summary>
        /// Defines the _passwordRegex
        /// </summary>
        private string _passwordRegex;

        /// <summary>
        /// Initializes a new instance of the <see cref="NewPasswordPage" /> class.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="oldPassword">The old password.</param>
        public NewPasswordPage(string username, string oldPassword) : base()
        {
            // All control construction lives in LoadUI, so both constructors build the same tree;
            // only the stored username, old password and flow type differ.
            LoadUI(username, oldPassword);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewPasswordPage" /> class.
        /// </summary>
        public NewPasswordPage() : base()
        {
            // Records the change-password flow in Preferences before the UI is built; this
            // constructor never supplies an old password, so OnAppearing never reaches the switch
            // that reads this key.
            Preferences.Set(RegistrationFlowTypeKey, (int)RegistrationFlowType.ChangePasswordFlow);
            // Empty strings make OnAppearing read the username from secure storage and take the
            // branch that has no old password.
            LoadUI(string.Empty, string.Empty);
        }

        /// <summary>
        /// Called when [appearing].
        /// </summary>
        protected async override void OnAppearing()
        {
            // The busy indicator is raised before any await and is lowered only at the end of the
            // online branch; the offline branch replaces the main page instead.
            App.ShowBusyIndicator = true;
            base.OnAppearing();            
            if (CheckInternetConnection())
            {
                // A username passed to the constructor wins; only a blank one is replaced by the
                // value kept in secure storage under UserNameKey.
                _userName = string.IsNullOrWhiteSpace(_userName) ? await new SecureStorageService().Retrieve(UserNameKey) : _userName;
                // Both fetches run concurrently and must finish before _resourceData is read
                // below, including the regex lookup that casts the NewPasswordEntryTextKey
                // resource to CommonValidationModel.
                await Task.WhenAll(GetResourceGroupsAsync(CommonGroup, NewPasswordGroup), GetSettingGroupsAsync(CommonGroup));

                //Set resource value
                _oldPasswordEntry.ControlResources = _resourceData;
                _newPasswordEntry.ControlResources = _resourceData;
                _confirmPasswordEntry.ControlResources = _resourceData;
                _requestButton.Text = GetResourceValueByKey(NewPasswordLoginButtonTextKey);

                //Set regex value
                _passwordRegex = ((CommonValidationModel)_resourceData.Resources.FirstOrDefault(x => x.ResourceKey == NewPasswordEntryTextKey)).RegularExpression;
                // Without an old password the page acts as a change-password screen: the header
                // gets its text only inside the master page and is hidden otherwise.
                if (string.IsNullOrWhiteSpace(_oldPassword))
                {
                    if (MasterPage.Instance.IsMasterPage)
                    {
                        _resetPasswordHeaderLabel.Text = GetResourceValueByKey(ChangePasswordHeaderKey);
                    }
                    else
                    {
                        _resetPasswordHeaderLabel.IsVisible = false;
                    }
                }
                else
                {
                    _resetPasswordHeaderLabel.Text = GetResourceValueByKey(NewPasswordTitleLabelKey);
                    // The flow type defaults to RegisterFlow when none was stored; any other
                    // value, such as ChangePasswordFlow, matches no case and leaves the logo, step
                    // label and old-password entry as LoadUI built them.
                    switch (Preferences.Get(RegistrationFlowTypeKey, (int)RegistrationFlowType.RegisterFlow))
                    {
                        case (int)RegistrationFlowType.RegisterFlow:
                            _appLogo.IsVisible = true;
                            // The step label is shown only when CalculateStepLabelValue returns
                            // text, so an empty result keeps it hidden.
                            _stepsLabel.Text = CalculateStepLabelValue();
                            if (!string.IsNullOrEmpty(_stepsLabel.Text))
                                _stepsLabel.IsVisible = true;
                            // The old password from the constructor is already in this hidden
                            // entry, and RequestClicked still sends its Text to the service.
                            _oldPasswordEntry.IsVisible = false;
                            break;

                        case (int)RegistrationFlowType.ForgotPasswordFlow:
                            _appLogo.IsVisible = true;
                            _stepsLabel.Text = CalculateStepLabelValue();
                            if (!string.IsNullOrEmpty(_stepsLabel.Text))
                                _stepsLabel.IsVisible = true;
                            _oldPasswordEntry.IsVisible = false;
                            // Only the forgot-password flow shows the back-to-login link; LoadUI
                            // adds the link only when an old password exists, which is also the
                            // condition for reaching this branch.
                            _backToLoginPageLabel.Text = GetResourceValueByKey(BackToLoginPageKey);
                            _backToLoginPageLabel.IsVisible = true;
                            break;
                    }
                    
                }
                //Bind data with UI
                _staticContentWebview.Source = new HtmlWebViewSource
                {
                    Html = GetResourceValueByKey(NewPasswordInstructionLabelKey)
                };

                //Override method call
                _newPasswordEntry.OnCYVIVANTextChanged += NewPasswordEntryTextChanged;
                // Handlers are attached on every appearance and detached in OnDisappearing, so the
                // two must stay paired or each return to the page would add another subscription;
                // both entries share one handler because it re-evaluates both icons.
                _confirmPasswordEntry.OnCYVIVANTextChanged += NewPasswordEntryTextChanged;

                _requestButton.Clicked += RequestClicked;
                App.ShowBusyIndicator = false;
            }
            else
            {
                // Without a connection the whole main page is replaced by the no-network page and
                // nothing below runs.
                Application.Current.MainPage = new AppStaticPage(NoNetworkGroup, "No_Internet_Icon.svg", (MasterPage.Instance).ToString());
            }
        }

        /// <summary>
        /// Called when [disappearing].
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _newPasswordEntry.OnCYVIVANTextChanged -= NewPasswordEntryTextChanged;
            _confirmPasswordEntry.OnCYVIVANTextChanged -= NewPasswordEntryTextChanged;
            _requestButton.Clicked -= RequestClicked;

        }

        /// <summary>
        /// Layouts the children.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The x, y and width passed in are ignored; the stored screen anchor and width from
            // Preferences are used instead, and a missing key gives 0.
            if (Device.Idiom == TargetIdiom.Desktop)
            {
                base.LayoutChildren(Preferences.Get(Key_ScreenAnchorX, default(double)), Preferences.Get(Key_ScreenAnchorY, default(double)), Preferences.Get(Key_ScreenWidth, default(double)), Preferences.Get(Key_ScreenHeight, default(double)));
            }
            else
            {
                // On any other idiom the height is the given height less the stored top safe-area
                // inset, e.g. 800 - 44 = 756.
                base.LayoutChildren(Preferences.Get(Key_ScreenAnchorX, default(double)), Preferences.Get(Key_ScreenAnchorY, default(double)), Preferences.Get(Key_ScreenWidth, default(double)), height - Preferences.Get(Key_SafeAreaTopInsetProp, default(double)));
            }
        }
        /// <summary>
        /// Loads the ui.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="oldPassword">The old password.</param>
        private void LoadUI(string username, string oldPassword)
        {
            // The fields are set first because the old-password entry below is initialised from
            // _oldPassword.
            _userName = username;
            _oldPassword = oldPassword;

            // The step label starts hidden; OnAppearing shows it only in the register and
            // forgot-password flows.
            _stepsLabel = new CYVIVANLabel
            {
                Style = (Style)(Application.Current.Resources[DarkBackgroundMediumLabelStyle]),
                Margin = new Thickness(0, 0, 0, 20),
                IsVisible = false
            };

            _oldPasswordEntry = new CYVIVANAdvanceEntry
            {
                HasHeader = false,
                ResourcesKey = OldPasswordEntryPlaceholderTextKey,
                SvgPath = "password_icon.svg",
                IsBoxEntryWithIcon = true,
                IsPasswordValue = true,
                Text = _oldPassword
            };

            _newPasswordEntry = new CYVIVANAdvanceEntry
            {
                HasHeader = false,
                ResourcesKey = NewPasswordEntryTextKey,
                SvgPath = "password_icon.svg",
                IsPasswordValue = true,
                IsBoxEntryWithIcon = true
            };

            _confirmPasswordEntry = new CYVIVANAdvanceEntry
            {
                HasHeader = false,
                ResourcesKey = ConfirmNewPasswordEntryTextKey,
                SvgPath = "password_icon.svg",
                IsPasswordValue = true,
                IsBoxEntryWithIcon = true
            };

            // Each icon view is placed beside its entry by CreateEntryWithIconPlaceholderNew and
            // later switched between tick, cross and blank images by NewPasswordEntryTextChanged.
            _newPasswordImage = CreateImageIcon();
            _confirmPasswordImage = CreateImageIcon();

            _resetPasswordHeaderLabel = new CYVIVANLabel
            {
                Style = (Style)(Application.Current.Resources[DarkBackgorundHeaderLabelStyle]),
                Margin = new Thickness(0, 0, 0, 20)
            };

            _backToLoginPageLabel = new CYVIVANLabel
            {
                Style = (Style)(Application.Current.Resources[DarkBackgroundMediumLabelStyle]),
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 10, 0, 10),
            };

            var backToLoginTapGesture = new TapGestureRecognizer();
            // Tapping the link replaces the main page with a new LoginPage rather than navigating
            // back.
            backToLoginTapGesture.Tapped += (s, e) =>
            {
                App.Current.MainPage = new LoginPage();
            };
            _backToLoginPageLabel.GestureRecognizers.Add(backToLoginTapGesture);
            _requestButton = new CYVIVANButton
            {
                Style = (Style)(Application.Current.Resources["primaryButtonStyle"]),
                Margin = new Thickness(0, 10, 0, 10),
                VerticalOptions = LayoutOptions.Start
            };

            // The instructions view has a fixed height of 200, and its width follows the stored
            // screen width.
            _staticContentWebview = new CYVIVANWebView
            {
                WidthRequest = Preferences.Get(Key_ScreenWidth, default(double)),
                HeightRequest = 200
            };
            _appLogo = CreateAppLogo();
            // The logo stays hidden until OnAppearing picks the register or forgot-password flow.
            _appLogo.IsVisible = false;
            var stackLayout = new StackLayout
            {
                Style = (Style)(Application.Current.Resources["defaultLayoutStyle"]),
                Spacing = 0
            };

            // Children are added in display order: logo, steps, header, old password, new and
            // confirm rows, instructions, button, then the optional link.
            stackLayout.Children.Add(_appLogo);
            stackLayout.Children.Add(_stepsLabel);
            stackLayout.Children.Add(_resetPasswordHeaderLabel);
            stackLayout.Children.Add(_oldPasswordEntry);
            stackLayout.Children.Add(CreateEntryWithIconPlaceholderNew(_newPasswordEntry, _newPasswordImage));
            stackLayout.Children.Add(CreateEntryWithIconPlaceholderNew(_confirmPasswordEntry, _confirmPasswordImage));
            stackLayout.Children.Add(_staticContentWebview);
            stackLayout.Children.Add(_requestButton);

            // The link is part of the layout only when an old password was supplied, matching the
            // only branch of OnAppearing that fills and shows it.
            if (!string.IsNullOrWhiteSpace(_oldPassword))
            {
                stackLayout.Children.Add(_backToLoginPageLabel);
            }
            // The stack is wrapped in a scroll view so a tall form can scroll, and the gradient
            // wrapper becomes the page content.
            Content = SetGradientBackground(new ScrollView { Content = stackLayout }, Utilities.Enums.GradientPosition.End);
        }

        /// <summary>
        /// Passwords entry unfocused.
        /// </summary>
        /// <param name="sender">Defines the sender.</param>
        /// <param name="e">Defines the <see cref="FocusEventArgs" />.</param>
        private void PasswordEntry_Unfocused(object sender, FocusEventArgs e)
        {
            MasterPage.Instance.ShowFooter = true;
        }

        /// <summary>
        /// Passwords entry focused.
        /// </summary>
        /// <param name="sender">Defines the sender.</param>
        /// <param name="e">Defines the <see cref="FocusEventArgs" />.</param>
        private void PasswordEntry_Focused(object sender, FocusEventArgs e)
        {
            // Pairs with PasswordEntry_Unfocused: the master page footer is hidden while a
            // password entry has focus and restored when it loses it.
            MasterPage.Instance.ShowFooter = false;
        }

        /// <summary>
        /// Requests the clicked.
        /// </summary>
        /// <param name="sender">Defines the sender.</param>
        /// <param name="e">Defines the <see cref="EventArgs" />.</param>
        private async void RequestClicked(object sender, EventArgs e)
        {
            // A tap while offline replaces the main page with the no-network page and sends
            // nothing.
            if (CheckInternetConnection())
            {
                // An invalid form does nothing; the button is disabled only after validation
                // passes, so repeated taps cannot start a second request while one is pending.
                if (IsFormValid())
                {
                    _requestButton.IsEnabled = false;
                    // Both texts are trimmed before comparing, so "Pass1 " and "Pass1" count as
                    // equal; the null-conditional calls let an unset entry compare as null.
                    if (_newPasswordEntry.Text?.Trim() != _confirmPasswordEntry.Text?.Trim())
                    {
                        await DisplayMessageAsync(NewPasswordAndConfirmPasswordMismatchAlertKey);
                        // The early return skips the re-enable at the end of the method, so the
                        // button is re-enabled here.
                        _requestButton.IsEnabled = true;
                        return;
                    }
                    
                    App.ShowBusyIndicator = true;
                    // The old password is read from the entry, not from _oldPassword, so in the
                    // flows that hide the entry it is the value LoadUI placed there.
                    var response = await new AuthService().ChangePasswordAsync(_userName, _oldPasswordEntry.Text.Trim(), _newPasswordEntry.Text.Trim(), App.HttpClientInstance);
                    App.ShowBusyIndicator = false;
                    switch (response.ErrorCode)
                    {
                        case ErrorCodes.NoError:
                            await DisplayMessageAsync(NewPasswordSuccessfullySetNewPasswordKey);
                            // A fresh response object is handed to LoginAuthAsync, and its
                            // ErrorCode is checked afterwards to decide whether to open the login
                            // page.
                            var loginPostResponse = new BaseDTO();
                            await LoginAuthAsync(loginPostResponse, _userName, _newPasswordEntry.Text.Trim(), false);
                            // Any code other than these three error codes, including no error,
                            // makes a new LoginPage the main page.
                            if (loginPostResponse.ErrorCode != ErrorCodes.CompoundErrorCode &&
                                loginPostResponse.ErrorCode != ErrorCodes.GenericErrorCode &&
                                loginPostResponse.ErrorCode != ErrorCodes.ValidationFieldErrorCode)
                            {
                                Application.Current.MainPage = new LoginPage();
                            }
                            // Outside the master page the current content page is popped and the
                            // navigation stack cleared, so back navigation cannot return to this
                            // form.
                            if (!MasterPage.Instance.IsMasterPage)
                            {
                                MasterPage.Instance.PopContentPage();
                                MasterPage.Instance.NavigationStack.Clear();
                            }
                            break;

                        case ErrorCodes.SameOldPassword:
                            await DisplayMessageAsync(NewPasswordSameAsOldPasswordMessageKey);
                            break;

                        // An unauthorised response and invalid credentials show the same message.
                        case ErrorCodes.UnAuthorized:
                        case ErrorCodes.InvalidCredentials:
                            await DisplayMessageAsync(NewPasswordInvalidCredentialsKey);
                            break;

                        case ErrorCodes.NullServiceResponse:
                            await DisplayMessageAsync(NoDataFromServiceKey);
                            break;

                        // Any error code not listed above falls back to the default message.
                        default:
                            await DisplayMessageAsync(NewPasswordDefaultErrorMessageKey);
                            break;
                    }

                    // The success case and every error case reach this line, so the button is
                    // usable again for another attempt.
                    _requestButton.IsEnabled = true;
                }
            }
            else
            {
                Application.Current.MainPage = new AppStaticPage(NoNetworkGroup, "No_Internet_Icon.svg", (MasterPage.Instance).ToString());
            }
        }

        /// <summary>
        /// News the password entry text changed.
        /// </summary>
        /// <param name="sender">Defines the sender.</param>
        /// <param name="e">Defines the <see cref="EventArgs" />.</param>
        private void NewPasswordEntryTextChanged(object sender, EventArgs e)
        {
            // Runs on each text change in either entry. The new-password icon becomes a tick when
            // the trimmed text matches the regex fetched in OnAppearing, and a cross otherwise.
            if (!string.IsNullOrWhiteSpace(_newPasswordEntry.Text))
            {
                if (Regex.Match(_newPasswordEntry.Text.Trim(), _passwordRegex).Success)
                {
                    _newPasswordImage.SvgPath = "TalmeDor.UK.Images.correct_icon.svg";
                }
                else
                {
                    _newPasswordImage.SvgPath = "TalmeDor.UK.Images.cancel_icon.svg";
                }
            }
            // The confirm icon is judged only when both boxes hold text; for example "Secret12"
            // against "Secret1" gives a cross. If the new box is blank, the confirm icon keeps its
            // previous image.
            if (!string.IsNullOrWhiteSpace(_newPasswordEntry.Text) && !string.IsNullOrWhiteSpace(_confirmPasswordEntry.Text))
            {
                if (string.Equals(_newPasswordEntry.Text.Trim(), _confirmPasswordEntry.Text.Trim()))
                {
                    _confirmPasswordImage.SvgPath = "TalmeDor.UK.Images.correct_icon.svg";
                }
                else
                {
                    _confirmPasswordImage.SvgPath = "TalmeDor.UK.Images.cancel_icon.svg";
                }
            }

            // The blank checks run last, so they override any earlier result and clear the icon of
            // an entry that was emptied.
            if (string.IsNullOrWhiteSpace(_newPasswordEntry.Text))
            {
                _newPasswordImage.SvgPath = "TalmeDor.UK.Images.Blank.svg";
            }
            if (string.IsNullOrWhiteSpace(_confirmPasswordEntry.Text))
            {
                _confirmPasswordImage.SvgPath = "TalmeDor.UK.Images.Blank.svg";
            }
        }
    }
}
