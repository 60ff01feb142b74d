/*
 * Builds a registration form for first, middle and last name, SSN, email entered twice and mobile
 * number, and checks the input when Next is tapped. The constructor creates the entries and header
 * and hooks the text-change handlers. OnAppearing waits for the setting and resource groups to
 * load, then ApplyBehaviorToMandatoryFields wraps each required entry in a validation layout
 * before the page text and layout are set. Each wrapped layout is shared state: the input view
 * sits at child 0 and an error label at child 1, which the text-change handlers hide and
 * ValidateMandatoryFields shows. OnSendButtonClick checks connectivity, then blank fields, then
 * the email and phone patterns, then email equality, in that order.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TalmeDor.UK.Utilities;
using TalmeDor.UK.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// Setup is split in two. The constructor creates the controls that need only application
    /// resources. OnAppearing builds everything that needs loaded resource text or the validation
    /// wrappers.
    /// </summary>
    public class UserRegistrationPage : BaseContentPage
    {
        #region PRIVATE_MEMEBERS

        private CustomControls.CYVIVANLabel _userRegistrationTitleLabel;
        /// <summary>
        /// The CYVIVANEntry fields hold the raw inputs whose Text is read on submit. They are never
        /// added to the page directly, only inside the views stored in the View fields.
        /// </summary>
        private CustomControls.CYVIVANEntry _firstName;
        private CustomControls.CYVIVANEntry _lastName;
        private CustomControls.CYVIVANEntry _middleName;
        private CustomControls.CYVIVANEntry _ssnNumber;
        private CustomControls.CYVIVANEntry _emailAddress;
        private CustomControls.CYVIVANEntry _confirmEmailAddress;
        private CustomControls.CYVIVANEntry _mobileNumber;
        private CustomControls.CYVIVANButton _nextButton;
        private StackLayout _mainStack;
        private StackLayout _middleNameStack;

        /// <summary>
        /// Each of these holds the outer view placed in the layout for one field. For a required
        /// field this is the stack returned by ApplyBehavior; otherwise it is a plain ContentView
        /// or icon row. They stay null until ApplyBehaviorToMandatoryFields runs.
        /// </summary>
        private View _firstNameView;
        private View _lastNameView;
        private View _middleNameView;
        private View _ssnNumberView;
        /// <summary>
        /// These coloured ContentViews are inserted as child 0 of the validation stacks, in place
        /// of the bare entry the behaviour put there.
        /// </summary>
        private View _firstNameContentView;
        private View _lastNameContentView;
        private View _ssnNumberContentView;

        private View _emailAddressView;
        private View _confirmEmailAddressView;
        private View _mobilePhoneNumberView;
        /// <summary>
        /// These hold the icon-and-entry rows from CreateEntryWithIconPlaceholder. Each row serves
        /// either as child 0 of a validation stack or as the whole field view when the field is not
        /// required.
        /// </summary>
        private StackLayout _emailView;
        private StackLayout _confirmEmailView;

        private StackLayout _mobileNumberView;
        private StackLayout _headerStack;

        #endregion PRIVATE_MEMEBERS

        #region CONSTRUCTOR

        /// <summary>
        /// Placeholder, title and button text are not set here; they stay empty until OnAppearing
        /// has loaded the resource group.
        /// </summary>
        public UserRegistrationPage()
        : base(hasNavigation: true)
        {
            _userRegistrationTitleLabel = new CustomControls.CYVIVANLabel { Style = (Style)Application.Current.Resources["DarkBackgorundHeaderLabelStyle"] };
            _firstName = new CustomControls.CYVIVANEntry { Style = (Style)Application.Current.Resources["secondaryEntryStyle"], HeightRequest = 50, Margin = new Thickness(5, 0, 0, 0) };
            _firstName.TextChanged += _firstName_TextChanged;
            // The middle and last name widths are fractions of the stored screen width, for
            // example 400 gives 400 * 0.3 - 10 = 110 and 400 * 0.7 - 30 = 250. The middle name
            // gets no TextChanged handler and, later, no validation wrapper.
            _middleName = new CustomControls.CYVIVANEntry { Style = (Style)Application.Current.Resources["secondaryEntryStyle"], HorizontalOptions = LayoutOptions.Start, WidthRequest = Preferences.Get("ScreenWidth", 0d) * 0.3 - 10, MinimumHeightRequest = 50, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(5, 0, 0, 0) };

            _lastName = new CustomControls.CYVIVANEntry { Style = (Style)Application.Current.Resources["secondaryEntryStyle"], WidthRequest = Preferences.Get("ScreenWidth", 0d) * 0.7 - 30, HorizontalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 50, Margin = new Thickness(5, 0, 0, 0) };
            _lastName.TextChanged += _lastName_TextChanged;
            _ssnNumber = new CustomControls.CYVIVANEntry { Style = (Style)Application.Current.Resources["secondaryEntryStyle"], HeightRequest = 50, Margin = new Thickness(5, 0, 0, 0) };
            _ssnNumber.TextChanged += _ssnNumber_TextChanged;
            _emailAddress = new CustomControls.CYVIVANEntry { Style = (Style)Application.Current.Resources["secondaryEntryStyle"], Keyboard = Keyboard.Email, HeightRequest = 50, };
            _emailAddress.TextChanged += _emailAddress_TextChanged;
            _confirmEmailAddress = new CustomControls.CYVIVANEntry { Style = (Style)Application.Current.Resources["secondaryEntryStyle"], Keyboard = Keyboard.Email, HeightRequest = 50, };
            _confirmEmailAddress.TextChanged += _confirmEmailAddress_TextChanged;
            _mobileNumber = new CustomControls.CYVIVANEntry { Style = (Style)Application.Current.Resources["secondaryEntryStyle"], Keyboard = Keyboard.Telephone, HeightRequest = 50 };
            _mobileNumber.TextChanged += _mobileNumber_TextChanged;
            _nextButton = new CustomControls.CYVIVANButton { Style = (Style)Application.Current.Resources["primaryButtonStyle"], HeightRequest = 50 };

            // The three colours are read as hex strings from application resources and converted
            // with Color.FromHex.
            var backIcon = new CYVIVANImageView(Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()), Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()), Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString()), Constants.FIXED_SIDE, svgPath: "Back_Icon.svg")
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 5, 0, 0),
            };

            var backIconGravRecognizer = new TapGestureRecognizer();
            // Tapping back replaces the whole MainPage with a new LoginPage instead of popping
            // navigation, so this page and its entered data are dropped.
            backIconGravRecognizer.Tapped += (s, e) =>
            {
                Application.Current.MainPage = new LoginPage();
            };
            backIcon.GestureRecognizers.Add(backIconGravRecognizer);

            // The header is built once here and reused by OnAppearing as the fixed top of the
            // page.
            _headerStack = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 0, 10, 0),
                Margin = new Thickness(0, GenericMethods.GetPlatformSpecificValue(30, 15, 15), 0, GenericMethods.GetPlatformSpecificValue(21, 20, 20)),
                Children =
                   {
                        new Grid
                        {
                            // The Grid has no row or column definitions, so the back icon and the
                            // title share one cell and overlap. The icon's Start options keep it
                            // at the top left.
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Children =
                            {
                                backIcon,
                                _userRegistrationTitleLabel,
                            }
                        }
                     }
            };
        }

        #endregion CONSTRUCTOR

        #region Life_Cycle

        /// <summary>
        /// Everything after the await needs the loaded groups: resource text lookups, error
        /// messages and the wrappers. The busy indicator covers that wait.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Show the Full Size Loader
            App.ShowBusyIndicator = true;

            base.OnAppearing();

            // The settings group and the resource group load concurrently, and layout continues
            // only when both have finished.
            await Task.WhenAll(
                    GetSettingGroupsAsync(new[] { "CommonGroup" }),
                    GetResourceGroupsAsync(new[] { "UserRegistrationGroup" })
                    );

            // This must run before the stacks below are built, because it creates _middleNameView,
            // _lastNameView and the other field views placed in them. Before it runs, those fields
            // are null.
            ApplyBehaviorToMandatoryFields();

            // Middle name and last name share one horizontal row, using the widths computed in the
            // constructor.
            _middleNameStack = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 10, Children = { _middleNameView, _lastNameView } };

            // Setting the image and text property to the controls
            _userRegistrationTitleLabel.Text = GetResourceValueByKey("UserRegistrationTitleKey");
            _firstName.Placeholder = GetResourceValueByKey("FirstNamePlaceHolderKey");
            _middleName.Placeholder = GetResourceValueByKey("MiddleNamePlaceHolderKey");
            _lastName.Placeholder = GetResourceValueByKey("LastNamePlaceHolderKey");
            _ssnNumber.Placeholder = GetResourceValueByKey("SsnNumberPlaceHolderKey");
            _emailAddress.Placeholder = GetResourceValueByKey("EmailPlaceHolderKey");
            _confirmEmailAddress.Placeholder = GetResourceValueByKey("ConfirmEmailPlaceHolderKey");
            _mobileNumber.Placeholder = GetResourceValueByKey("MobilePhoneNumberPlaceHolderKey");
            _nextButton.Text = GetResourceValueByKey("NextButtonTextKey");

            // The order of the children is the on-screen order of the fields, with the Next button
            // last.
            _mainStack = new StackLayout() { VerticalOptions = LayoutOptions.Start, Padding = new Thickness(10, 0, 10, 10), Spacing = 10, Children = { _firstNameView, _middleNameStack, _ssnNumberView, _emailAddressView, _confirmEmailAddressView, _mobilePhoneNumberView, _nextButton } };

            // The header sits outside the ScrollView, so only the form below it scrolls.
            StackLayout mainStackLayout = new StackLayout { Children = { _headerStack, new ScrollView() { Content = _mainStack } } };

            // Gradient Background applied
            Content = SetGradientBackground(pageView: mainStackLayout);

            // Clicked is subscribed only after the layout exists, and OnDisappearing removes it
            // again.
            _nextButton.Clicked += OnSendButtonClick;

            // Hide the Full Size Loader
            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Detaches Clicked and the six TextChanged handlers hooked in the constructor. The middle
        /// name has no handler to remove.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _nextButton.Clicked -= OnSendButtonClick;
            _firstName.TextChanged -= _firstName_TextChanged;
            _lastName.TextChanged -= _lastName_TextChanged;
            _emailAddress.TextChanged -= _emailAddress_TextChanged;
            _confirmEmailAddress.TextChanged -= _confirmEmailAddress_TextChanged;
            _mobileNumber.TextChanged -= _mobileNumber_TextChanged;
            _ssnNumber.TextChanged -= _ssnNumber_TextChanged;
        }

        #endregion Life_Cycle

        /// <summary>
        /// Each of the six handlers passes its field's outer view to ActionOnTextChange, so editing
        /// a field hides that field's error label.
        /// </summary>
        private void _ssnNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            ActionOnTextChange(_ssnNumberView);
        }

        private void _mobileNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            ActionOnTextChange(_mobilePhoneNumberView);
        }

        private void _confirmEmailAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            ActionOnTextChange(_confirmEmailAddressView);
        }

        private void _emailAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            ActionOnTextChange(_emailAddressView);
        }

        private void _lastName_TextChanged(object sender, TextChangedEventArgs e)
        {
            ActionOnTextChange(_lastNameView);
        }

        private void _firstName_TextChanged(object sender, TextChangedEventArgs e)
        {
            ActionOnTextChange(_firstNameView);
        }

        /// <summary>
        /// Builds the outer view for each field and stores it in the View fields read by
        /// OnAppearing, the text handlers and the submit checks. Each required field follows the
        /// same steps: wrap, hide the label, then swap child 0.
        /// </summary>
        private void ApplyBehaviorToMandatoryFields()
        {
            // The middle name gets only a coloured background and no validation, so it never shows
            // an error.
            _middleNameView = new ContentView()
            {
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                Content = _middleName,
                VerticalOptions = LayoutOptions.Start,
            };
            // The icon rows are built first so the non-required branches below have a view to use.
            // The required branches build fresh rows in their place.
            _emailView = CreateEntryWithIconPlaceholder(entry: _emailAddress, "EMail.svg");
            _confirmEmailView = CreateEntryWithIconPlaceholder(entry: _confirmEmailAddress, "EMail.svg");
            _mobileNumberView = CreateEntryWithIconPlaceholder(entry: _mobileNumber, "iphone.svg");

            // The field is marked required. When AddValidations returns any validation, the field
            // gets a validation stack; otherwise it gets a plain background wrapper.
            _firstName.Validations = new DynamicValidations().AddValidations(new ControlModel { IsRequired = "true" });

            // Check if the entry is a mandatory field
            if (_firstName.Validations.Count > 0)
            {
                // ApplyBehavior takes the view by ref, so the field is first set to the bare entry
                // and then replaced by the wrapper it returns.
                _firstNameView = _firstName;
                _firstNameView = new DynamicValidations().ApplyBehavior(ref _firstNameView,
                                                                            behavior: new EntryValidationBehavior
                                                                            {
                                                                                ValidationError = GetResourceValueByKey("FirstNameBlankErrorKey"),
                                                                                ValidationErrorColor = Color.Red
                                                                            });
                // The cast requires the wrapper to be a CYVIVANStackLayout with the error label at
                // index 1. The label is hidden so no error shows before the first submit.
                var stackLayout = (CustomControls.CYVIVANStackLayout)_firstNameView;
                stackLayout.Children[1].IsVisible = false;

                // Child 0 is swapped for a coloured ContentView holding the same entry. Removing
                // before inserting keeps the label at index 1, which ActionOnTextChange and
                // ValidateMandatoryFields index directly.
                stackLayout.Children.RemoveAt(0);
                _firstNameContentView = new ContentView
                {
                    BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                    Content = _firstName
                };
                stackLayout.Children.Insert(0, _firstNameContentView);
            }
            else
            {
                // When the field is not required it gets only a background wrapper and no error
                // label.
                _firstNameView = new ContentView
                {
                    BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                    Content = _firstName
                };
            }

            // Same steps as the first name, with the last name's own blank-field message.
            _lastName.Validations = new DynamicValidations().AddValidations(new ControlModel { IsRequired = "true" });

            // Check if the entry is a mandatory field
            if (_lastName.Validations.Count > 0)
            {
                _lastNameView = _lastName;
                _lastNameView = new DynamicValidations().ApplyBehavior(ref _lastNameView,
                                                                            behavior: new EntryValidationBehavior
                                                                            {
                                                                                ValidationError = GetResourceValueByKey("LastNameBlankErrorKey"),
                                                                                ValidationErrorColor = Color.Red
                                                                            });
                var stackLayout = (CustomControls.CYVIVANStackLayout)_lastNameView;
                stackLayout.Children[1].IsVisible = false;

                stackLayout.Children.RemoveAt(0);
                _lastNameContentView = new ContentView
                {
                    BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                    Content = _lastName
                };
                stackLayout.Children.Insert(0, _lastNameContentView);
            }
            else
            {
                _lastNameView = new ContentView
                {
                    BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                    Content = _lastName
                };
            }

            // Same steps again for the SSN entry, using the SSN blank-field message.
            _ssnNumber.Validations = new DynamicValidations().AddValidations(new ControlModel { IsRequired = "true" });

            // Check if the entry is a mandatory field
            if (_ssnNumber.Validations.Count > 0)
            {
                _ssnNumberView = _ssnNumber;
                _ssnNumberView = new DynamicValidations().ApplyBehavior(ref _ssnNumberView,
                                                                            behavior: new EntryValidationBehavior
                                                                            {
                                                                                ValidationError = GetResourceValueByKey("SSNNumberBlankErrorKey"),
                                                                                ValidationErrorColor = Color.Red
                                                                            });
                var stackLayout = (CustomControls.CYVIVANStackLayout)_ssnNumberView;
                stackLayout.Children[1].IsVisible = false;

                stackLayout.Children.RemoveAt(0);
                _ssnNumberContentView = new ContentView
                {
                    BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                    Content = _ssnNumber
                };
                stackLayout.Children.Insert(0, _ssnNumberContentView);
            }
            else
            {
                _ssnNumberView = new ContentView
                {
                    BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                    Content = _ssnNumber
                };
            }

            // For the email field the inserted child 0 is an icon row instead of a plain coloured
            // ContentView.
            _emailAddress.Validations = new DynamicValidations().AddValidations(new ControlModel { IsRequired = "true" });

            // Check if the entry is a mandatory field
            if (_emailAddress.Validations.Count > 0)
            {
                _emailAddressView = _emailAddress;
                _emailAddressView = new DynamicValidations().ApplyBehavior(ref _emailAddressView,
                                                                            behavior: new EntryValidationBehavior
                                                                            {
                                                                                ValidationError = GetResourceValueByKey("EmailAddressBlankErrorKey"),
                                                                                ValidationErrorColor = Color.Red
                                                                            });

                var stackLayout = (CustomControls.CYVIVANStackLayout)_emailAddressView;
                stackLayout.Children[1].IsVisible = false;

                stackLayout.Children.RemoveAt(0);

                // Rebuilding _emailView here replaces the row made at the top of the method. The
                // entry itself now lives inside the new row.
                _emailView = CreateEntryWithIconPlaceholder(entry: _emailAddress, "EMail.svg");
                stackLayout.Children.Insert(0, _emailView);
            }
            else
            {
                // When the field is not required, the icon row built at the top of the method is
                // used as the field view.
                _emailAddressView = _emailView;
            }

            _confirmEmailAddress.Validations = new DynamicValidations().AddValidations(new ControlModel { IsRequired = "true" });

            // Check if the entry is a mandatory field
            if (_confirmEmailAddress.Validations.Count > 0)
            {
                _confirmEmailAddressView = _confirmEmailAddress;
                // The confirm field reuses the email field's blank-address message rather than a
                // message of its own.
                _confirmEmailAddressView = new DynamicValidations().ApplyBehavior(ref _confirmEmailAddressView,
                                                                            behavior: new EntryValidationBehavior
                                                                            {
                                                                                ValidationError = GetResourceValueByKey("EmailAddressBlankErrorKey"),
                                                                                ValidationErrorColor = Color.Red
                                                                            });

                var stackLayout = (CustomControls.CYVIVANStackLayout)_confirmEmailAddressView;
                stackLayout.Children[1].IsVisible = false;

                stackLayout.Children.RemoveAt(0);

                _confirmEmailView = CreateEntryWithIconPlaceholder(entry: _confirmEmailAddress, "EMail.svg");
                stackLayout.Children.Insert(0, _confirmEmailView);
            }
            else
            {
                _confirmEmailAddressView = _confirmEmailView;
            }

            _mobileNumber.Validations = new DynamicValidations().AddValidations(new ControlModel { IsRequired = "true" });

            // Check if the entry is a mandatory field
            if (_mobileNumber.Validations.Count > 0)
            {
                _mobilePhoneNumberView = _mobileNumber;
                _mobilePhoneNumberView = new DynamicValidations().ApplyBehavior(ref _mobilePhoneNumberView,
                                                                            behavior: new EntryValidationBehavior
                                                                            {
                                                                                ValidationError = GetResourceValueByKey("MobileNumberBlankErrorKey"),
                                                                                ValidationErrorColor = Color.Red
                                                                            });

                var stackLayout = (CustomControls.CYVIVANStackLayout)_mobilePhoneNumberView;
                stackLayout.Children[1].IsVisible = false;

                stackLayout.Children.RemoveAt(0);
                // As with the email fields, child 0 becomes an icon row, here with the phone icon.
                _mobileNumberView = CreateEntryWithIconPlaceholder(entry: _mobileNumber, "iphone.svg");
                stackLayout.Children.Insert(0, _mobileNumberView);
            }
            else
            {
                // When the field is not required, the phone icon row from the top of the method is
                // used directly.
                _mobilePhoneNumberView = _mobileNumberView;
            }
        }

        /// <summary>
        /// Shows the error only when the view is a CYVIVANStackLayout that its behaviour has
        /// marked invalid. Any other view is left as it is. The caller checks each field from top
        /// to bottom, and each call focuses its own first child, so the last blank field ends up
        /// focused.
        /// </summary>
        private void ValidateMandatoryFields(CustomControls.CYVIVANEntry entry, View view, string error)
        {
            if (view is CustomControls.CYVIVANStackLayout stackLayout)
            {
                if (stackLayout.IsNotValid)
                {
                    // The message shown is the string passed by the caller, written into the label
                    // at index 1 each time this runs.
                    CustomControls.CYVIVANLabel validationError = stackLayout.Children[1] as CustomControls.CYVIVANLabel;
                    validationError.IsVisible = true;
                    validationError.Text = error;
                    // Child 0 is the wrapper placed there by ApplyBehaviorToMandatoryFields, not
                    // the entry itself, so focus is requested on that view.
                    stackLayout.Children[0].Focus();
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failing stage: connectivity, then
        /// blank fields, then the email pattern, then the phone pattern, then email equality.
        /// </summary>
        async void OnSendButtonClick(object sender, EventArgs e)
        {
            // Without connectivity the whole MainPage is replaced by the no-network static page.
            // The swap is posted to the main thread.
            if (!CheckInternetConnection())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new AppStaticPage("NoNetworkGroup", "No_Internet_Icon.svg");
                });

                return;
            }

            // Any field that is null, empty or whitespace sends submit down the error path. There,
            // each blank field shows its own error, for example a first name of "  " plus an empty
            // mobile number shows both labels, and the mobile field, checked last, keeps focus.
            if (String.IsNullOrWhiteSpace(_firstName.Text) || String.IsNullOrWhiteSpace(_lastName.Text) || String.IsNullOrWhiteSpace(_ssnNumber.Text) || String.IsNullOrWhiteSpace(_emailAddress.Text) || String.IsNullOrWhiteSpace(_confirmEmailAddress.Text) || String.IsNullOrWhiteSpace(_mobileNumber.Text))
            {
                if (String.IsNullOrWhiteSpace(_firstName.Text))
                {
                    ValidateMandatoryFields(entry: _firstName, view: _firstNameView, error: GetResourceValueByKey("FirstNameBlankErrorKey"));
                }

                if (String.IsNullOrWhiteSpace(_lastName.Text))
                {
                    ValidateMandatoryFields(entry: _lastName, view: _lastNameView, error: GetResourceValueByKey("LastNameBlankErrorKey"));
                }

                if (String.IsNullOrWhiteSpace(_ssnNumber.Text))
                {
                    ValidateMandatoryFields(entry: _ssnNumber, view: _ssnNumberView, error: GetResourceValueByKey("SSNNumberBlankErrorKey"));
                }

                if (String.IsNullOrWhiteSpace(_emailAddress.Text))
                {
                    ValidateMandatoryFields(entry: _emailAddress, view: _emailAddressView, error: GetResourceValueByKey("EmailAddressBlankErrorKey"));
                }

                if (String.IsNullOrWhiteSpace(_confirmEmailAddress.Text))
                {
                    ValidateMandatoryFields(entry: _confirmEmailAddress, view: _confirmEmailAddressView, error: GetResourceValueByKey("EmailAddressBlankErrorKey"));
                }

                if (String.IsNullOrWhiteSpace(_mobileNumber.Text))
                {
                    ValidateMandatoryFields(entry: _mobileNumber, view: _mobilePhoneNumberView, error: GetResourceValueByKey("MobileNumberBlankErrorKey"));
                }
            }
            else
            {
                // The email is trimmed before matching. The pattern comes from settings by key,
                // and Regex.Match succeeds on a match anywhere in the text unless the pattern is
                // anchored.
                var fEmailTrimmed = _emailAddress.Text.Trim();
                var isEmailMatches = Regex.Match(fEmailTrimmed, GetSettingsValueByKey("EmailRegexKey"));
                if (!isEmailMatches.Success)
                {
                    // On a bad email both email fields are cleared, since the confirmation would
                    // no longer match. The return skips the phone and equality checks.
                    await DisplayMessageAsync("InvalidEmailMessageKey", true);
                    _emailAddress.Text = string.Empty;
                    _confirmEmailAddress.Text = string.Empty;
                    _emailAddress.Focus();
                    return;
                }

                // The phone number is trimmed and matched against its own settings pattern in the
                // same way as the email.
                var fPhoneTrimmed = _mobileNumber.Text.Trim();
                var isPhoneMatches = Regex.Match(fPhoneTrimmed, GetSettingsValueByKey("PhoneNumberRegexKey"));
                if (!isPhoneMatches.Success)
                {
                    await DisplayMessageAsync("InvalidPhoneNumberErrorKey", true);
                    _mobileNumber.Text = string.Empty;
                    _mobileNumber.Focus();
                    return;
                }

                var existingEmail = _emailAddress.Text;
                var confirmEmail = _confirmEmailAddress.Text;
                if (existingEmail != confirmEmail)
                {
                    // Only the confirm field is cleared and focused, so the user re-enters just
                    // the confirmation.
                    await DisplayMessageAsync("EmailAddressMismatchErrorKey", true);
                    _confirmEmailAddress.Text = string.Empty;
                    _confirmEmailAddress.Focus();
                }
            }
        }

        /// <summary>
        /// Hides the field's error label after any edit. The direct cast requires the view to be a
        /// validation stack with the label at index 1.
        /// </summary>
        private void ActionOnTextChange(View view)
        {
            var stackLayout = (CustomControls.CYVIVANStackLayout)view;
            stackLayout.Children[1].IsVisible = false;
        }
    }
}
