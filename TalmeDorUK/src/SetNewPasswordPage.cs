/*
 * Lets a user set a new password using a reset token and, when a security question is given, an
 * answer to it. The constructor builds the grid and labels. OnAppearing loads the texts and the
 * password pattern, then wires the Save and text-changed handlers, which OnDisappearing removes
 * again. As the two password fields change, icons beside them show whether the new password fits
 * the pattern and whether the confirmation equals it. Submitting sends the values to AuthService
 * and maps the returned error code to a message. On success it signs the user in and returns to
 * the login page, unless sign-in reports a locked account or an expired password.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class SetNewPasswordPage : BaseContentPage
    {
        private readonly CYVIVANLabel _setPasswordLabel;
        private readonly CYVIVANLabel _backToLoginPageLabel;
        private readonly CYVIVANAdvanceEntry _securityAnswerEntry;
        private readonly CYVIVANAdvanceEntry _resetTokenEntry;
        private readonly CYVIVANAdvanceEntry _newPasswordEntry;
        private readonly CYVIVANAdvanceEntry _confirmPasswordEntry;
        private readonly CYVIVANSvgImageView _newPasswordImage;
        private readonly CYVIVANSvgImageView _confirmPasswordImage;
        private readonly CYVIVANButton _setNewPasswordButton;
        private readonly CYVIVANWebView _staticContentWebview;

        /// <summary>
        /// Both values come from the constructor. The user name goes to the reset request and to
        /// the sign-in after it, and a non-blank question adds two rows to the form.
        /// </summary>
        private readonly string _userName;
        private readonly string _securityQuestion;
        /// <summary>
        /// Pattern for a valid new password, read in OnAppearing from the NewPasswordTextKey
        /// resource. It stays null until then, which is why the text-changed handlers are attached
        /// only after it is set.
        /// </summary>
        private string _passwordRegex;

        public SetNewPasswordPage(string username, string securityQuestion) : base(true)
        {
            _userName = username;
            _securityQuestion = securityQuestion;
            _setPasswordLabel = new CYVIVANLabel { Style = (Style)Application.Current.Resources["DarkBackgorundHeaderLabelStyle"], Margin = new Thickness(0, 20) };
            _resetTokenEntry = new CYVIVANAdvanceEntry { HasHeader = false, SvgPath = "EMail.svg", ResourcesKey = "ResetTokenPlaceholderKey", IsBoxEntryWithIcon = true };
            _newPasswordEntry = new CYVIVANAdvanceEntry { HasHeader = false, ResourcesKey = "NewPasswordTextKey", IsPasswordValue = true, SvgPath = "password_icon.svg", IsBoxEntryWithIcon = true };
            _confirmPasswordEntry = new CYVIVANAdvanceEntry { HasHeader = false, ResourcesKey = "ConfirmNewPasswordKey", IsPasswordValue = true, SvgPath = "password_icon.svg", IsBoxEntryWithIcon = true };
            var securityQuestionLabel = new CYVIVANLabel { Style = (Style)Application.Current.Resources["DarkBackgroundMediumLeftLabelStyle"], Text = securityQuestion, Margin = new Thickness(0, 0, 0, 10) };

            _securityAnswerEntry = new CYVIVANAdvanceEntry { HasHeader = false, ResourcesKey = "SecurityQuestionAnswerPlaceholderKey", IsBoxEntryWithIcon = true };

            _newPasswordImage = CreateImageIcon();
            _confirmPasswordImage = CreateImageIcon();

            _setNewPasswordButton = new CYVIVANButton { Style = (Style)Application.Current.Resources["primaryButtonStyle"], IsEnabled = true };

            //Static content added
            _staticContentWebview = new CYVIVANWebView() { WidthRequest = Preferences.Get("ScreenWidth", 0.0), HeightRequest = 200, Margin = new Thickness(0, 0, 0, 10) };

            _backToLoginPageLabel = new CYVIVANLabel { Style = (Style)Application.Current.Resources["DarkBackgroundMediumLabelStyle"], Margin = new Thickness(0, 20) };
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the label turns the busy indicator on and replaces the whole main page with
            // a new LoginPage rather than navigating back.
            tapGestureRecognizer.Tapped += (s, e) => { App.ShowBusyIndicator = true; Xamarin.Forms.Application.Current.MainPage = new LoginPage(); };
            _backToLoginPageLabel.GestureRecognizers.Add(tapGestureRecognizer);

            var layout = new Grid() { RowSpacing = 0, Padding = 0 };
            layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });//0 _resetTokenEntry
            layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });//1 _newPasswordEntry
            layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });//2 _confirmPasswordEntry
            layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });//3 _staticContentWebview
            layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });//4 _setNewPasswordButton
            layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });//5 _backToLoginPageLabel

            // Without a question, the form uses rows 0 to 5. When a non-blank question is given,
            // two extra rows are added and nextRowCtr shifts every form item down by 2. The
            // question and answer then take rows 0 and 1, the reset token row 2 and the back link
            // row 7, for eight rows in all.
            int nextRowCtr = 0;
            if (!string.IsNullOrWhiteSpace(_securityQuestion))
            {
                layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                layout.Children.Add(securityQuestionLabel, 0, 0);
                layout.Children.Add(_securityAnswerEntry, 0, 1);
                nextRowCtr = 2;
            }
            layout.Children.Add(_resetTokenEntry, 0, nextRowCtr);
            layout.Children.Add(CreateEntryWithIconPlaceholderNew(_newPasswordEntry, _newPasswordImage), 0, 1 + nextRowCtr);
            layout.Children.Add(CreateEntryWithIconPlaceholderNew(_confirmPasswordEntry, _confirmPasswordImage), 0, 2 + nextRowCtr);
            layout.Children.Add(_staticContentWebview, 0, 3 + nextRowCtr);
            layout.Children.Add(_setNewPasswordButton, 0, 4 + nextRowCtr);
            layout.Children.Add(_backToLoginPageLabel, 0, 5 + nextRowCtr);

            var formLayout = new StackLayout
            {
                Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
                Padding = new Thickness(10, 0),
                Children = { _setPasswordLabel, new ScrollView { Content = layout } }
            };
            Content = SetGradientBackground(formLayout);
        }

        protected override async void OnAppearing()
        {
            App.ShowBusyIndicator = true;
            base.OnAppearing();
            // Both awaits must finish before the reads below, since the texts, the
            // ControlResources and the password pattern all come from the loaded data.
            await GetResourceGroupsAsync(new[] { "SetNewPasswordGroup" });
            await GetSettingGroupsAsync(new[] { "CommonGroup" });

            _setPasswordLabel.Text = GetResourceValueByKey("SetNewPasswordLabelKey");
            _backToLoginPageLabel.Text = GetResourceValueByKey("BackToLoginPageKey");
            _resetTokenEntry.ControlResources = _resourceData;
            _newPasswordEntry.ControlResources = _resourceData;
            _confirmPasswordEntry.ControlResources = _resourceData;
            _securityAnswerEntry.ControlResources = _resourceData;
            _setNewPasswordButton.Text = GetResourceValueByKey("SetNewPasswordButtonTextKey");
            _passwordRegex = _resourceData.Resources.FirstOrDefault(x => x.ResourceKey == "NewPasswordTextKey").RegularExpression;
            // The password instructions resource is loaded into the web view as raw HTML.
            _staticContentWebview.Source = new HtmlWebViewSource() { Html = GetResourceValueByKey("PasswordInstructionSourceKey") };

            // Handlers are attached here and detached in OnDisappearing, so each appearance adds
            // one subscription and returning to the page never fires SetNewPasswordClicked or the
            // icon check twice.
            _setNewPasswordButton.Clicked += SetNewPasswordClicked;
            _confirmPasswordEntry.OnCYVIVANTextChanged += NewPasswordTextChanged;
            _newPasswordEntry.OnCYVIVANTextChanged += NewPasswordTextChanged;
            App.ShowBusyIndicator = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _setNewPasswordButton.Clicked -= SetNewPasswordClicked;
            _newPasswordEntry.OnCYVIVANTextChanged -= NewPasswordTextChanged;
            _confirmPasswordEntry.OnCYVIVANTextChanged -= NewPasswordTextChanged;
        }

        /// <summary>
        /// Ignores the x, y and width it is given and lays the page out from the stored screen
        /// anchor and width preferences, each 0 when unset. Tablets also take the stored height.
        /// Other devices use the passed height less the stored top safe-area inset, so a height of
        /// 800 with an inset of 44 gives 756.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0), Preferences.Get("ScreenAnchorY", 0.0), Preferences.Get("ScreenWidth", 0.0), Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0), Preferences.Get("ScreenAnchorY", 0.0), Preferences.Get("ScreenWidth", 0.0), (height - Preferences.Get("SafeAreaTopInsetProp", 0.0)));
            }
        }

        private async void SetNewPasswordClicked(object sender, EventArgs e)
        {
            if (IsFormValid())
            {
                // The button is disabled before any await so repeat taps cannot start a second
                // request. Every path that stays on this page turns it back on.
                _setNewPasswordButton.IsEnabled = false;
                // The two entries are compared after trimming, so values that differ only in
                // leading or trailing spaces count as a match.
                if (_newPasswordEntry.Text.Trim() != _confirmPasswordEntry.Text.Trim())
                {
                    await DisplayMessageAsync("PasswordMismatchAlertKey", true, false);
                    _setNewPasswordButton.IsEnabled = true;
                    return;
                }

                App.ShowBusyIndicator = true;

                // Without a connection, the main page is swapped for the no-network page, so the
                // disabled button and the busy indicator are left as they are.
                if (!CheckInternetConnection())
                {
                    Application.Current.MainPage = new AppStaticPage("NoNetworkGroup", "No_Internet_Icon.svg");
                    return;
                }
                var response = new BaseDTO();
                // The service reports its result by setting ErrorCode on response, which the
                // switch below reads.
                await new AuthService().SetNewPasswordAsync(response, _userName, _resetTokenEntry.Text, _securityAnswerEntry.Text, _newPasswordEntry.Text, App.HttpClientInstance);
                switch (response.ErrorCode)
                {
                    case ErrorCodes.NoError:
                        await DisplayMessageAsync("SetPasswordKey", true, false);
                        // The same response object is passed on, so the check below reads whatever
                        // ErrorCode sign-in leaves in it.
                        await LoginAuthAsync(response, _userName, _newPasswordEntry.Text);
                        // Account locked and password expired keep the app away from the login page;
                        // presumably sign-in already moved to another page for those.
                        if (response.ErrorCode != ErrorCodes.AccountLocked && response.ErrorCode != ErrorCodes.PasswordExpired)
                        {
                            Application.Current.MainPage = new LoginPage();
                        }
                        break;
                    case ErrorCodes.SameOldPassword:
                        await DisplayMessageAsync("SameAsOldPasswordKey", true, false);
                        break;
                    case ErrorCodes.InvalidCredentials:
                    // Invalid credentials and an incorrect security answer both show the same
                    // message, so the user is not told which one failed.
                    case ErrorCodes.IncorrectSecurityAnswer:
                        await DisplayMessageAsync("InvalidCredentialKey", true, false);
                        break;
                    case ErrorCodes.NullServiceResponse:
                        await DisplayMessageAsync("NoDataFromServiceKey", true, false);
                        break;
                    default:
                        await DisplayMessageAsync("PasswordResetFailedKey", true, false);
                        break;
                }
                _setNewPasswordButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shared by both password entries, so a change in either re-checks both icons. The
        /// new-password icon shows the correct or cancel icon by the pattern alone. The
        /// confirmation icon changes only when both fields are non-blank, comparing trimmed text.
        /// The blank checks run last so they override: with new text that fits the pattern and an
        /// empty confirmation, the first icon shows correct and the second is blanked.
        /// </summary>
        private void NewPasswordTextChanged(object sender, EventArgs e)
        {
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
