/*
 * Runs a numeric keypad page in one of three modes, chosen by the page key given to the
 * constructor: setting a new passcode by entering it twice, logging in with the stored passcode
 * (optionally by biometrics), or confirming an SMS code with a resend countdown. The constructor
 * builds hidden controls. OnAppearing loads resources and settings, sizes the dot row from a
 * setting, inserts the logo and dots, wires the key buttons and reveals the page. Each key press
 * extends _code and fills a dot, and reaching the configured length runs the check for the current
 * mode. A successful check ends in SyncAndNavigateAsync, while wrong entries count toward a
 * configured limit that returns the user to the login page.
 */
namespace TalmeDor.UK
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Threading;
	using System.Threading.Tasks;
	using Acr.UserDialogs;
	using Plugin.Fingerprint;
	using Plugin.Fingerprint.Abstractions;
	using TalmeDor.UK.BusinessLogic;
	using TalmeDor.UK.CustomControls;
	using TalmeDor.UK.Models;
	using TalmeDor.UK.Utilities;
	using static TalmeDor.UK.Utilities.Enums;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class BaseKeyPadPage : BaseContentPage
    {
		private CYVIVANLabel _actionInstructionLabel;
		private CYVIVANLabel _actionForgotPasscodeLabel;
		private CYVIVANLabel _errorLabel;
		private CYVIVANLabel _signinOptionLabel;
		private CYVIVANLabel _stepsLabel;
		private CYVIVANLabel _resendLabel;
		private CYVIVANLabel _timerInstructionSet;
		private Grid _pincodeGrid;
		private Grid _buttonGrid;
		private StackLayout _stack;
		private StackLayout _childStack;
		private BoxView _boxView;
		/// <summary>
		/// Number of digits expected and dots drawn, read from settings in OnAppearing; it stays 0
		/// until then.
		/// </summary>
		private int _noOfDots;
		/// <summary>
		/// Only incremented, in CheckInvalidAttemptAsync, so failures accumulate for the life of
		/// this page instance, across restarts of the set-passcode flow.
		/// </summary>
		private int _wrongEntryCount;
		private int _maxWrongEntryCountAllowed;
		/// <summary>
		/// Digits entered so far; InitailizePincodeGrid resets it to empty after each failed check.
		/// </summary>
		private string _code;
		/// <summary>
		/// First entry in set-passcode mode; null or blank means the page is still waiting for that
		/// first entry.
		/// </summary>
		private string _passcodeSet;
		/// <summary>
		/// Re-entry guard shared by BtnClicked and OnResumeHandled so a second check cannot start
		/// while one is awaiting.
		/// </summary>
		private bool _isClicked;
		private readonly string _pageName;
		private AuthenticationType _authType;

		/// <summary>
		/// Builds every control up front with the outer stack hidden; label texts, the dot count
		/// and the key handlers are applied in OnAppearing, once resources and settings are loaded.
		/// </summary>
		public BaseKeyPadPage(string pageName)
			: base(true)
		{
			this._pageName = pageName;

			// Reset public key to nothing
			Preferences.Set("PublicKey", null);
			// Must run before the next line, because it assigns _stack, which becomes the page
			// content.
			this.CreateKeypad();

			this.Content = this.SetGradientBackground(this._stack);
		}

		#region Overriden Methods

		/// <summary>
		/// Order matters here: resources and settings load first, the mode switch then reads them,
		/// and _noOfDots must be set before InitailizePincodeGrid draws the dots.
		/// </summary>
		protected override async void OnAppearing()
		{
			App.ShowBusyIndicator = true;

			((App)Application.Current).OnResumeHandler += this.OnResumeHandled;

			base.OnAppearing();

			// Both groups load concurrently; every GetResourceValueByKey and GetSettingsValueByKey
			// call below reads what they load.
			await Task.WhenAll(this.GetResourceGroupsAsync("CommonGroup", "BaseKeyPadGroup"), this.GetSettingGroupsAsync("CommonGroup"));

			switch (this._pageName)
			{
				case "SetPasscodePageKey":
					// The setting is converted to an int, so a value of 4 gives four dots and a
					// four-digit passcode.
					this._noOfDots = this.GetCodeLengthAsync("PincodeLengthKey");
					this._maxWrongEntryCountAllowed = this.GetCodeLengthAsync("PincodeLoginWrongEntryKey");

					this._actionInstructionLabel.Text = this.GetResourceValueByKey("SetPasscodeDetailTextKey");
					break;

				case "PasscodeLoginPageKey":
					this._noOfDots = this.GetCodeLengthAsync("PincodeLengthKey");
					this._maxWrongEntryCountAllowed = this.GetCodeLengthAsync("PincodeLoginWrongEntryKey");
					this._actionInstructionLabel.Text = this.GetResourceValueByKey("PasscodeLoginActionDetailTextKey");
					this._actionForgotPasscodeLabel.Text = this.GetResourceValueByKey("PasscodeLoginActionInstructionTextKey");

					// Tapping the forgot-passcode text deletes the stored pin and returns to the
					// login page.
					var backToLoginPageTapGestureRecognizer = new TapGestureRecognizer();
					backToLoginPageTapGestureRecognizer.Tapped += this.OnBackToLoginClicked;
					this._actionForgotPasscodeLabel.GestureRecognizers.Add(backToLoginPageTapGestureRecognizer);
					break;

				case "SmsConfirmationPageKey":
					this._noOfDots = this.GetCodeLengthAsync("SmsCodeLengthKey");
					this._maxWrongEntryCountAllowed = this.GetCodeLengthAsync("SmsWrongCountAllowedKey");

					this._resendLabel.Text = this.GetResourceValueByKey("ResendSmsCodeButtonTextKey");
					this._actionInstructionLabel.Text = this.GetResourceValueByKey("FillSMSCodeTextKey");

					// The countdown keeps the resend label hidden; the tap handler attached below
					// only becomes reachable once the countdown shows the label.
					this.StartResendSMSTimer();
					var resendSMSCodeTapGestureRecognizer = new TapGestureRecognizer();
					resendSMSCodeTapGestureRecognizer.Tapped += this.OnResendSMSButton_Clicked;
					this._resendLabel.GestureRecognizers.Add(resendSMSCodeTapGestureRecognizer);
					break;
			}

			// In either passcode mode, a length of 0 (for example a missing setting converted to
			// 0) skips the keypad entirely and goes straight to sync and navigation; SMS mode
			// never takes this shortcut.
			if (this._noOfDots < 1 && (this._pageName == "SetPasscodePageKey" || this._pageName == "PasscodeLoginPageKey"))
			{
				await this.SyncAndNavigateAsync();
			}
			else
			{
				// Pincode Grid
				this.InitailizePincodeGrid();

				// App Logo
				this._childStack.Children.Insert(0, this.CreateAppLogo());

				// Pincode Grid
				this._childStack.Children.Insert(3, this._pincodeGrid);

				// Steps
				if (this._pageName != "PasscodeLoginPageKey")
				{
					// Login mode never shows the step counter; the other modes show it only when
					// CalculateStepLabelValue returns text.
					this._stepsLabel.Text = this.CalculateStepLabelValue(false);
					if (!string.IsNullOrEmpty(this._stepsLabel.Text))
					{
						this._stepsLabel.IsVisible = true;
					}
				}

				// Biometric Support
				var isBiometericAvailable = false;
				// Biometrics are offered only in login mode, only when the plugin reports them
				// available without alternative authentication, and only when the EnableTouchIDKey
				// setting is true.
				if (this._pageName == "PasscodeLoginPageKey" && await CrossFingerprint.Current.IsAvailableAsync(false) && Convert.ToBoolean(this.GetSettingsValueByKey("EnableTouchIDKey")))
				{
					isBiometericAvailable = true;

					// Get device supported authentication type
					this._authType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();

					switch (this._authType)
					{
						case AuthenticationType.Fingerprint:
							// Only iOS gets the fingerprint-specific text; a fingerprint sensor on
							// other platforms falls back to the generic option text.
							this._signinOptionLabel.Text = Device.RuntimePlatform == "iOS" ? this.GetResourceValueByKey("SigninWithFingerPrintMessageKey") : this.GetResourceValueByKey("SigninWithOtherOptionMessageKey");
							break;
						case AuthenticationType.Face:
							this._signinOptionLabel.Text = this.GetResourceValueByKey("SigninWithFaceIDMessageKey");
							break;
						default:
							this._signinOptionLabel.Text = this.GetResourceValueByKey("SigninWithOtherOptionMessageKey");
							break;
					}

					// Set resource to controls
					this._signinOptionLabel.IsVisible = true;
					// The separator is shown only together with the biometric sign-in option.
					this._boxView.IsVisible = true;
				}

				// Buttons
				this.LoadButtonEvents();

				// Parent Stack
				this._stack.IsVisible = true;

				// Biometrics
				if (isBiometericAvailable && Preferences.Get("IsBiometericAuthPreferred", false))
				{
					// The automatic prompt appears only after an earlier biometric success stored
					// IsBiometericAuthPreferred; otherwise the user must tap the option label.
					await this.AuthenticateWithBiometricsAsync();
				}
			}

			// Also reached after the zero-length shortcut, by which time SyncAndNavigateAsync may
			// already have replaced the main page.
			App.ShowBusyIndicator = false;
		}

		/// <summary>
		/// Detaches the resume handler and the key handlers; OnAppearing attaches them again, so
		/// handlers are not doubled when the page reappears.
		/// </summary>
		protected override void OnDisappearing()
		{
			((App)Application.Current).OnResumeHandler -= this.OnResumeHandled;

			base.OnDisappearing();

			if (this._buttonGrid != null && this._buttonGrid.Children != null && this._buttonGrid.Children.Count > 0)
			{
				this.UnloadButtonEvents();
			}
		}

		/// <summary>
		/// If the app resumes while a complete code sits unchecked and no check is running, this
		/// runs the same mode-specific check that a final key press would.
		/// </summary>
		private async void OnResumeHandled(object sender, EventArgs e)
		{
			if (!this._isClicked && this._code.Length == this._noOfDots)
			{
				this._isClicked = true;
				switch (this._pageName)
				{
					case "SetPasscodePageKey":
						await this.PasscodeLogicAsync();
						break;

					case "PasscodeLoginPageKey":
						await this.PasscodeMatchingLogicAsync();
						break;

					case "SmsConfirmationPageKey":
						await this.VerifySmsAsync();
						break;
				}

				this._isClicked = false;
			}
		}

		/// <summary>
		/// Ignores the given x, y and width and lays out from stored screen preferences, each
		/// defaulting to 0. On non-desktop devices the height is the given height minus the stored
		/// top safe-area inset, e.g. 800 − 44 = 756.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			if (Device.Idiom == TargetIdiom.Desktop)
			{
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", (double)0), Preferences.Get("ScreenAnchorY", (double)0), Preferences.Get("ScreenWidth", (double)0), Preferences.Get("ScreenHeight", (double)0));
			}
			else
			{
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", (double)0), Preferences.Get("ScreenAnchorY", (double)0), Preferences.Get("ScreenWidth", (double)0), height - Preferences.Get("SafeAreaTopInsetProp", (double)0));
			}
		}

		#endregion

		#region Event

		/// <summary>
		/// Removes the stored pin before showing the login page, so the user has to sign in fully
		/// again.
		/// </summary>
		private async void OnBackToLoginClicked(object sender, EventArgs e)
		{
			App.ShowBusyIndicator = true;

			await new SecureStorageService().Delete("PinCodeKey");
			Application.Current.MainPage = new LoginPage();
		}

		private async void BtnClicked(object sender, EventArgs e)
		{
			// Check if the event is clicked or when consecutively clicked, prevent it from the second time
			if (this._isClicked)
			{
				return;
			}

			this._isClicked = true;

			var button = (CYVIVANButton)sender;
			// The pressed button is detached while its check awaits, so repeated taps on it are
			// dropped; _isClicked blocks the other buttons, and both are restored at the end.
			button.Clicked -= this.BtnClicked;

			// The blank bottom-left key has an empty parameter and is ignored.
			if (!string.IsNullOrEmpty(button.CommandParameter.ToString()))
			{
				if (button.CommandParameter.ToString().ToUpper() == "Delete.svg".ToUpper())
				{
					if (this._code.Length > 0)
					{
						// The last filled dot is painted empty before the code is shortened: with
						// "123", column 2 is redrawn empty and the code becomes "12".
						this.UpdatePincodeGrid(this._code.Length, "X");
						this._code = this._code.Substring(0, this._code.Length - 1);
					}
				}
				else
				{
					if (this._code.Length < this._noOfDots)
					{
						// Keeps the text before the first dot, which for digit keys is the whole
						// parameter.
						this._code = $"{this._code}{button.CommandParameter.ToString().Split('.')[0]}";
					}

					// True for every length up to _noOfDots, so once the code is full a further
					// digit press just redraws the last filled dot.
					if (this._code.Length < this._noOfDots + 1)
					{
						this.UpdatePincodeGrid(this._code.Length);
					}

					// The check runs as soon as the length is reached; failing paths reset the
					// code and dots through InitailizePincodeGrid.
					if (this._code.Length == this._noOfDots)
					{
						switch (this._pageName)
						{
							case "SetPasscodePageKey":
								await this.PasscodeLogicAsync();
								break;

							case "PasscodeLoginPageKey":
								await this.PasscodeMatchingLogicAsync();
								break;

							case "SmsConfirmationPageKey":
								await this.VerifySmsAsync();
								break;
						}
					}
				}
			}

			// Resetting the boolean value after every clicked event
			this._isClicked = false;
			button.Clicked += this.BtnClicked;
		}

		/// <summary>
		/// On success the countdown restarts, hiding the resend label again; any error code shows a
		/// message instead and leaves the label visible.
		/// </summary>
		private async void OnResendSMSButton_Clicked(object sender, EventArgs e)
		{
			App.ShowBusyIndicator = true;

			var returnResult = new BaseDTO();
			await new AuthService().ResendSmsAsync(returnResult, App.HttpClientInstance);

			App.ShowBusyIndicator = false;

			if (returnResult.ErrorCode == ErrorCodes.NoError)
			{
				this.StartResendSMSTimer();
			}
			else
			{
				await this.DisplayMessageAsync("ResendSMSCodeErrorMessageKey", true);
			}
		}

		private async void OnSigninOptionClick(object sender, EventArgs e)
		{
			await this.AuthenticateWithBiometricsAsync();
			App.ShowBusyIndicator = false;
		}

		#endregion

		#region Render Controls

		/// <summary>
		/// Creates every control once; OnAppearing later fills texts, inserts the logo and dot
		/// grid, and shows the outer stack.
		/// </summary>
		private void CreateKeypad()
		{
			this._stepsLabel = new CYVIVANLabel
									{
										Style = (Style)Application.Current.Resources["DarkBackgroundMediumLabelStyle"],
										Margin = new Thickness(0, 0, 0, 20),
										IsVisible = false
									};

			this._signinOptionLabel = new CYVIVANLabel
										{
											Style = (Style)Application.Current.Resources["DarkBackgroundMediumLabelStyle"],
											IsVisible = false
										};
			var onFingerprintLabelClicked = new TapGestureRecognizer();
			onFingerprintLabelClicked.Tapped += this.OnSigninOptionClick;
			this._signinOptionLabel.GestureRecognizers.Add(onFingerprintLabelClicked);

			this._actionInstructionLabel = new CYVIVANLabel
												{
													Style = (Style)Application.Current.Resources["DarkBackgorundHeaderLabelStyle"],
													LineBreakMode = LineBreakMode.WordWrap,
													Margin = new Thickness(0, 0, 0, 20),
												};

			// Creating Grid for pincode textfields
			this._pincodeGrid = new Grid
									{
										HorizontalOptions = LayoutOptions.Center,
										VerticalOptions = LayoutOptions.Start,
										RowSpacing = 0,
										ColumnSpacing = 0
									};
			// A single auto-height row; its columns come from the column indexes used when
			// InitailizePincodeGrid places one dot per digit.
			this._pincodeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			this._timerInstructionSet = new CYVIVANLabel
										{
											Style = (Style)Application.Current.Resources["DarkBackgroundSmallLabelStyle"],
											HorizontalOptions = LayoutOptions.CenterAndExpand,
											Margin = new Thickness(0, 10, 0, 0),
											IsVisible = false,
										};

			// Creating Grid for numeric keypad
			this._buttonGrid = new Grid
				{
					Style = (Style)Application.Current.Resources["defaultGridStyle"],
					Padding = new Thickness(0),
					VerticalOptions = LayoutOptions.EndAndExpand,
					Margin = new Thickness(0, -0.5, 0, -0.5),
					HeightRequest = DeviceInfo.Name == "iPhone X" ? (Preferences.Get("ScreenHeight", (double)0) - 30) * 0.3 : (Preferences.Get("ScreenHeight", (double)0) - 30) * 0.35
				};
			// Four equal rows and three equal columns: digits 1 to 9 fill the first three rows,
			// and the last row holds a blank key, 0 and delete.
			this._buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			this._buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			this._buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			this._buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			this._buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			this._buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			this._buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			this._buttonGrid.Children.Add(this.CreateKeys("1"), 0, 0);
			this._buttonGrid.Children.Add(this.CreateKeys("2"), 1, 0);
			this._buttonGrid.Children.Add(this.CreateKeys("3"), 2, 0);
			this._buttonGrid.Children.Add(this.CreateKeys("4"), 0, 1);
			this._buttonGrid.Children.Add(this.CreateKeys("5"), 1, 1);
			this._buttonGrid.Children.Add(this.CreateKeys("6"), 2, 1);
			this._buttonGrid.Children.Add(this.CreateKeys("7"), 0, 2);
			this._buttonGrid.Children.Add(this.CreateKeys("8"), 1, 2);
			this._buttonGrid.Children.Add(this.CreateKeys("9"), 2, 2);
			this._buttonGrid.Children.Add(this.CreateKeys("0"), 1, 3);
			// Its parameter doubles as the SVG resource name and as the delete marker that
			// BtnClicked compares against.
			this._buttonGrid.Children.Add(this.CreateKeys("Delete.svg"), 2, 3);
			// A placeholder so the bottom row looks complete; its empty parameter makes BtnClicked
			// ignore it.
			this._buttonGrid.Children.Add(this.CreateKeys(string.Empty), 0, 3);

			this._errorLabel = new CYVIVANLabel
			{ 
				Style = (Style)Application.Current.Resources["DarkBackgroundErrorMediumLabelStyle"], 
				IsVisible = false, Margin = new Thickness(0, 10, 0, 0) 
			};

			this._actionForgotPasscodeLabel = new CYVIVANLabel
			{ 
				Style = (Style)Application.Current.Resources["DarkBackgroundMediumLabelStyle"], 
				Margin = new Thickness(0, 20, 0, 0) 
			};

			this._resendLabel = new CYVIVANLabel
			{ 
				Style = (Style)Application.Current.Resources["DarkBackgroundMediumLabelStyle"], 
				IsVisible = false, 
				Margin = new Thickness(0, 20, 0, 20) 
			};

			// Horizontal margin is 30% of the stored screen width on each side, so the separator
			// spans the middle 40%.
			this._boxView = new BoxView
								{
									Style = (Style)Application.Current.Resources["DarkBackgroundSeparatorStyle"], 
									Margin = new Thickness(0.3 * Preferences.Get("ScreenWidth", (double)0), 15), 
									IsVisible = false, 
									Opacity = 0.5
								};

			// Child order matters: OnAppearing inserts the logo at index 0 and then the dot grid
			// at index 3, which places the dots between the instruction label and the countdown
			// label.
			this._childStack = new StackLayout
								{
									HorizontalOptions = LayoutOptions.Start,
                                    VerticalOptions = LayoutOptions.Start,
									Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
									Spacing = 0,
									Children = { this._stepsLabel, this._actionInstructionLabel, this._timerInstructionSet, this._resendLabel, this._errorLabel, this._actionForgotPasscodeLabel, this._boxView, this._signinOptionLabel }
								};

			var scrollView = new ScrollView
			                     {
				                     HorizontalOptions = LayoutOptions.Start,
				                     VerticalOptions = LayoutOptions.FillAndExpand,
				                     Content = this._childStack
			                     };

			// Hidden until OnAppearing finishes wiring, so a half-set-up keypad is never shown.
			this._stack = new StackLayout
								{
									Style = (Style)Application.Current.Resources["defaultEndToEndLayoutStyle"],
									Children = { scrollView, this._buttonGrid },
									IsVisible = false
								};
		}

		/// <summary>
		/// Names containing ".svg" become icon buttons loaded from the App assembly's embedded
		/// images; all other names become text buttons. In both cases the parameter equals the
		/// given text, and BtnClicked reads that parameter.
		/// </summary>
		private CYVIVANButton CreateKeys(string text)
		{
			if (text.Contains(".svg"))
			{
				return new CYVIVANButton
				{
					Style = (Style)Application.Current.Resources["pincodeButtonStyle"],
					CommandParameter = text,
					SvgAssembly = typeof(App).GetTypeInfo().Assembly,
					SvgPath = "TalmeDor.UK.Images." + text
				};
			}

			return new CYVIVANButton
			{
				Text = text,
				Style = (Style)Application.Current.Resources["pincodeButtonStyle"],
				CommandParameter = text
			};
		}

		#endregion

		#region Core Logic

		/// <summary>
		/// Runs in two phases. The first full entry is kept in _passcodeSet and the prompt switches
		/// to confirmation. The second entry must match it and be stored successfully; otherwise
		/// the flow restarts from the first entry and a wrong attempt is counted.
		/// </summary>
		private async Task PasscodeLogicAsync()
		{
			App.ShowBusyIndicator = true;
			if (string.IsNullOrWhiteSpace(this._passcodeSet))
			{
				// First time set passcode
				this._passcodeSet = this._code;

				this.UpdateUI();

				this._stepsLabel.Text = this.CalculateStepLabelValue(false);
			}
			else
			{
				// User has set passcode before, match the passcode 
				var isPassLogicValid = this._code.Equals(this._passcodeSet);

				// Store the value of the passcode in plugin and lock secured storage
				if (isPassLogicValid)
				{
					// Storage is attempted only on a match, and a storage failure is handled like
					// a mismatch.
					isPassLogicValid = await new AuthService().StorePasscodeAsync(this._passcodeSet);
				}

				// if passed, go to the next page
				if (isPassLogicValid)
				{
					// Sync Completion and Redirect
					await this.SyncAndNavigateAsync();

					// Reset after navigation has been triggered, so the registration step counter
					// starts over.
					Preferences.Set("RegistrationCurrentStepKey", 0);
				}
				else
				{
					// Reset flow
					this._passcodeSet = string.Empty;
					this.InitailizePincodeGrid();

					// UI Part
					this._actionInstructionLabel.Text = this.GetResourceValueByKey("SetPasscodeDetailTextKey");
					this._stepsLabel.Text = this.CalculateStepLabelValue(true);

					await this.CheckInvalidAttemptAsync("SetPasscodeMismatchErrorTextKey");
				}
			}

			App.ShowBusyIndicator = false;
		}

		/// <summary>
		/// The animations are started without being awaited, so they run concurrently. With a width
		/// of 400 the stack tweens toward −400 over 450 ms, jumps to +400, and tweens back to 0
		/// over 225 ms, while the opacity fades happen at the same time.
		/// </summary>
		private void UpdateUI()
		{
			this.InitailizePincodeGrid();
			this._errorLabel.IsVisible = false;
			this._stack.TranslateTo(-this._stack.Width, this._stack.Y, 450, Easing.CubicOut);
			this._stack.FadeTo(0, 200);

			this._actionInstructionLabel.Text = this.GetResourceValueByKey("SetPasscodeConfirmPinCodeTextKey");

			this._stack.TranslationX = this._stack.Width;
			this._stack.FadeTo(1, 100);
			this._stack.TranslateTo(0, 0, 225, Easing.CubicIn);
		}

		/// <summary>
		/// A stored-passcode match clears any recorded last wrong-login time before syncing and
		/// navigating; a mismatch clears the dots and counts a wrong attempt.
		/// </summary>
		private async Task PasscodeMatchingLogicAsync()
		{
			App.ShowBusyIndicator = true;
			if (await new AuthService().ValidatePasscodeAsync(this._code))
			{
				// Remove previous session user's last wrong login datetime, if any
				new UserPreferencesService().SaveUserPreference(new UserPreferencesModel { Key = "LastWrongLoginDateTimeKey", Value = string.Empty });
				await this.SyncAndNavigateAsync();
				Preferences.Set("RegistrationCurrentStepKey", 0);
			}
			else
			{
				this.InitailizePincodeGrid();
				await this.CheckInvalidAttemptAsync("SetPasscodeMismatchErrorTextKey");
			}

			App.ShowBusyIndicator = false;
		}

		/// <summary>
		/// The WrongPincodeAttemptKey text gets the attempt count as {0} and the limit as {1}. With
		/// a limit of 3, the third failure shows msgKey, resets the registration step and opens the
		/// login page; with a limit of 0, the first failure already does.
		/// </summary>
		private async Task CheckInvalidAttemptAsync(string msgKey)
		{
			this._wrongEntryCount++;

			var message = string.Format(this.GetResourceValueByKey("WrongPincodeAttemptKey"),
										this._wrongEntryCount,
										this._maxWrongEntryCountAllowed);
			this._errorLabel.IsVisible = true;
			this._errorLabel.Text = message;

			if (this._wrongEntryCount >= this._maxWrongEntryCountAllowed)
			{
				await this.DisplayMessageAsync(msgKey, true);
				Preferences.Set("RegistrationCurrentStepKey", 0);
				Application.Current.MainPage = new LoginPage();
			}
		}

		/// <summary>
		/// Offline, this opens a no-network page with a parameter naming this page and mode.
		/// Otherwise the server result decides the outcome: success opens a fresh keypad in
		/// set-passcode mode, a revoked token opens the login page, the retry-limit code counts a
		/// wrong attempt, and any other error clears the dots and shows a generic message.
		/// </summary>
		private async Task VerifySmsAsync()
		{
			if (!this.CheckInternetConnection())
			{
				Application.Current.MainPage = new AppStaticPage("NoNetworkGroup", "No_Internet_Icon.svg", $"{Pages.BaseKeyPadPage}{await new GenericMethods().GenerateParamAsync(this._pageName)}");
				return;
			}

			App.ShowBusyIndicator = true;

			var response = new BaseDTO();
			await new AuthService().VerifySmsAsync(this._code, response, App.HttpClientInstance);

			App.ShowBusyIndicator = false;

			switch (response.ErrorCode)
			{
				case ErrorCodes.NoError:
					Application.Current.MainPage = new BaseKeyPadPage("SetPasscodePageKey");
					break;

				case ErrorCodes.TokenRevoked:
					Application.Current.MainPage = new LoginPage();
					break;

				case ErrorCodes.AccountDiasbledRetryLimitReached:
					this.InitailizePincodeGrid();
					await this.CheckInvalidAttemptAsync("SmsConfirmationThreeTimesIncorrectCodeMessageKey");
					break;

				default:
					this.InitailizePincodeGrid();
					await this.DisplayMessageAsync("DefaultErrorMessageKey", true);
					break;
			}
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Empties the code and redraws one empty dot per expected digit in columns 0 to _noOfDots
		/// − 1.
		/// </summary>
		private void InitailizePincodeGrid()
		{
			this._code = string.Empty;
			if (this._pincodeGrid.Children.Count > 0)
			{
				this._pincodeGrid.Children.Clear();
			}

			// Pincode
			for (var i = 0; i < this._noOfDots; i++)
			{
				this._pincodeGrid.Children.Add(new CYVIVANSvgImageView("Pincode_Empty.svg", SVGImageSize.XSmall, SVGImageSize.XSmall, SvgImageColor.Inverted), i, 0);
			}
		}

		/// <summary>
		/// Adds a new image on top of the one already in column iconCount − 1 rather than replacing
		/// it; any non-blank removePin draws the empty dot. Stacked images are only removed by
		/// InitailizePincodeGrid.
		/// </summary>
		private void UpdatePincodeGrid(int iconCount, string removePin = null)
		{
			if (string.IsNullOrWhiteSpace(removePin))
			{
				this._pincodeGrid.Children.Add(new CYVIVANSvgImageView("Pincode_Filled.svg", SVGImageSize.XSmall, SVGImageSize.XSmall, SvgImageColor.Inverted), iconCount - 1, 0);
			}
			else
			{
				this._pincodeGrid.Children.Add(new CYVIVANSvgImageView("Pincode_Empty.svg", SVGImageSize.XSmall, SVGImageSize.XSmall, SvgImageColor.Inverted), iconCount - 1, 0);
			}
		}

		/// <summary>
		/// Creates a fresh cancellation source, whose token is used by notification registration
		/// and whose state is checked after the sync. It runs the initial full sync only if it has
		/// not completed before, then opens either the consent page or the master page.
		/// </summary>
		private async Task SyncAndNavigateAsync()
		{
			_cancellationTokenSourceInstance = new CancellationTokenSource();
			_backgroundSyncCount = 0;

			// Get bool value as for initial loading is completed or not
			var isInitialSyncComplete = Preferences.Get("IsFirstSyncComplete", false);

			// Handle Notification Registration
			if (Convert.ToBoolean(await new SettingsService().GetSettingsValueByKeyAsync("CallNotificationRegisterKey")))
			{
				var deviceHandle = Preferences.Get("NotificationTokenKey", string.Empty);

				// Send the registration to the server
				if (!string.IsNullOrWhiteSpace(deviceHandle))
				{
					// Started without being awaited, so navigation does not wait for device
					// registration.
					this.SendRegistrationToAppServerAsync(deviceHandle);
				}
			}

			// Check if data is not yet synced
			if (!isInitialSyncComplete)
			{
				if (this.CheckInternetConnection())
				{
					// Runs the full patient sync because the first sync is not yet complete.
					var response = await this.SyncDataAsync(Pages.BaseKeyPadPage, !isInitialSyncComplete, ServiceSyncGroups.FullSyncForPatient, ServiceSyncGroups.UpdateOnlySync);

					// If the cancellation source was cleared or cancelled while the sync ran, the
					// result is dropped and no navigation happens.
					if (_cancellationTokenSourceInstance == null || _cancellationTokenSourceInstance.IsCancellationRequested)
					{
						return;
					}

					// When Error Code is having any error
					if (response.ErrorCode != ErrorCodes.NoError)
					{
						await this.DisplayAlert(this.GetResourceValueByKey("AlertTitleKey"), this.GetResourceValueByKey(ErrorCodes.Error.ToString()), this.GetResourceValueByKey("AlertOkKey"));

						App.ShowBusyIndicator = true;
						// After a failed sync, login mode only clears the dots so the user can
						// retry; the other modes delete the stored pin and fall back to the login
						// page.
						if (this._pageName == "PasscodeLoginPageKey")
						{
							this.InitailizePincodeGrid();
						}
						else
						{
							await new SecureStorageService().Delete("PinCodeKey");
							Application.Current.MainPage = new LoginPage();
						}

						return;
					}
				}
				else
				{
					// Add Redirection to error page
					Application.Current.MainPage = new AppStaticPage("NoNetworkGroup", "No_Internet_Icon.svg", $"{Pages.BaseKeyPadPage}{await new GenericMethods().GenerateParamAsync(this._pageName)}");
					return;
				}
			}

			// Set only once the sync succeeded or was already done.
			Preferences.Set("IsComingFromPincodePage", true);

			// Check consent approval pending
			var isApprovalPending = Convert.ToBoolean(this.GetSettingsValueByKey("IsConsentEnabled"));

			// Consent is queried only when the IsConsentEnabled setting is true.
			if (isApprovalPending)
			{
				isApprovalPending = await new PatientConsentService().IsConsentApprovalPending();
			}

			if (isApprovalPending)
			{
				// Navigate to Informed Consent Page
				Application.Current.MainPage = new InformedConsentPage();
			}
			else
			{
				App.IsWorkingOnbackgroundMode = false;
				Application.Current.MainPage = MasterPage.Instance;
			}
		}

		/// <summary>
		/// When the internal-server setting is true, registers with the MTN server type; otherwise
		/// registers with the platform name and APN on iOS or FCM elsewhere. Either result goes to
		/// ExecuteTaskResultAsync on a new BaseContentPage.
		/// </summary>
		private async Task SendRegistrationToAppServerAsync(string deviceHandle)
		{
			BaseDTO response;

			// Send registration token to MTN / Internal Notification Registration
			if (Convert.ToBoolean(await new SettingsService().GetSettingsValueByKeyAsync("CallInternalNotificationServer")))
			{
				response = await new PushNotificationService().RegisterDeviceAsync(deviceHandle, PushNotificationServerType.MTN, App.HttpClientInstance, _cancellationTokenSourceInstance.Token);
			}
			else
			{
				// Send registration token to Internal Notification Registration
				response = await new PushNotificationService().RegisterDeviceAsync(deviceHandle, Device.RuntimePlatform == "iOS" ? "Apple" : "Android", Device.RuntimePlatform == "iOS" ? NotificationType.APN.ToString() : NotificationType.FCM.ToString(), _cancellationTokenSourceInstance.Token, App.HttpClientInstance);
			}

			await new BaseContentPage(true).ExecuteTaskResultAsync(response, Pages.BaseKeyPadPage, DataSyncFor.PushNotificationRegister, ServiceSyncGroups.FullSyncForPatient);
		}

		/// <summary>
		/// Converts the named setting to an int; a null setting converts to 0.
		/// </summary>
		private int GetCodeLengthAsync(string pageName)
		{
			return Convert.ToInt32(this.GetSettingsValueByKey(pageName));
		}

		#endregion

		#region Resend SMS

		/// <summary>
		/// Ticks once per second. With a duration of 30, the ticks show 29 down to 0, and the next
		/// tick hides the countdown, shows the resend label and stops the timer. A duration of 0
		/// stops on the first tick without showing a countdown.
		/// </summary>
		private void StartResendSMSTimer()
		{
			this._resendLabel.IsVisible = false;

			// Get duration
			var duration = Convert.ToInt16(this.GetSettingsValueByKey("ResendSmsCodeDurationKey"));

			var resendSMSText = this.GetResourceValueByKey("SmsConfirmationActionInstructionPageKey");

			Device.StartTimer(TimeSpan.FromSeconds(1), () =>
			{
				if (duration > 0)
				{
					this._timerInstructionSet.IsVisible = true;
					// The duration is decremented before display, so the first visible value is
					// one below the setting.
					this._timerInstructionSet.FormattedText = this.GetFormattedText(resendSMSText, --duration);
				}
				else if (duration == 0)
				{
					this._resendLabel.IsVisible = true;
					this._timerInstructionSet.IsVisible = false;
					return false;
				}

				return true;
			});
		}

		#endregion

		#region Unload Container Helpers

		private void UnloadButtonEvents()
		{
			foreach (var child in this._buttonGrid.Children)
			{
				if (child as CYVIVANButton != null)
				{
					((Button)child).Clicked -= this.BtnClicked;
				}
			}
		}
		
		/// <summary>
		/// The blank key is also a CYVIVANButton, so it receives the handler too; BtnClicked
		/// ignores it because its parameter is empty.
		/// </summary>
		private void LoadButtonEvents()
		{
			foreach (var child in this._buttonGrid.Children)
			{
				if (child as CYVIVANButton != null)
				{
					((Button)child).Clicked += this.BtnClicked;
				}
			}
		}

		/// <summary>
		/// The busy indicator is cleared before the system dialog appears. On iOS the body text
		/// depends on whether the device uses face or fingerprint, and alternative authentication
		/// is disabled so only biometrics can succeed.
		/// </summary>
		private async Task AuthenticateWithBiometricsAsync()
		{
			// Always clear the busy indicator before showing biometrics dialog
			App.ShowBusyIndicator = false;

			var appleBodyMessagePlaceholder = string.Empty;
			if (Device.RuntimePlatform == "iOS")
			{
				if (this._authType == AuthenticationType.Face)
				{
					appleBodyMessagePlaceholder = this.GetResourceValueByKey("VerifyFingerprintsMessageBodyFaceKey");
				}
				else
				{
					appleBodyMessagePlaceholder = this.GetResourceValueByKey("VerifyFingerprintsMessageBodyFingerKey");
				}
			}

			// Request of authentifcation
			var request = new AuthenticationRequestConfiguration(this.GetResourceValueByKey("VerifyFingerprintsMessageKey"), appleBodyMessagePlaceholder)
			{ AllowAlternativeAuthentication = false };

			var result = await CrossFingerprint.Current.AuthenticateAsync(request);

			// Success remembers the preference, so the next login-mode appearance prompts
			// automatically, and then runs the same sync and navigation as a matching passcode.
			if (result.Authenticated)
			{
				// setting a flag for sending user for fingerprint authentication automatically on next application start
				Preferences.Set("IsBiometericAuthPreferred", true);
				await this.SyncAndNavigateAsync();
			}
			else if (result.ErrorMessage != "Cancel")
			{
				// A "Cancel" error message shows nothing; failed, too-many-attempts and
				// not-available statuses each show a message, and any other status is silent.
				switch (result.Status)
				{
					case FingerprintAuthenticationResultStatus.Failed:
						await this.DisplayAlertMessageAsync(this.GetResourceValueByKey("FingerprintAuthenticationResultFailedStatusKey"), true);
						break;
					case FingerprintAuthenticationResultStatus.TooManyAttempts:
						await this.DisplayAlertMessageAsync(this.GetResourceValueByKey("FingerprintAuthenticationResultTooManyAttemptsStatusKey"), true);
						break;
					case FingerprintAuthenticationResultStatus.NotAvailable:
						await this.DisplayAlertMessageAsync(this.GetResourceValueByKey("FingerprintAuthenticationResultNotAvailableStatusKey"), true);
						break;
				}
			}
		}

		/// <summary>
		/// Splits the template at "{0}" and builds three spans: the text before it, the number, and
		/// the text after it. The template must contain "{0}", because the code always reads the
		/// second part of the split.
		/// </summary>
		private FormattedString GetFormattedText(string formattedString, int duration)
		{
			var fs = new FormattedString();
			var splitedString = formattedString.Split(new[] { "{0}" }, StringSplitOptions.None);

			fs.Spans.Add(new Span { Text = splitedString[0] });
			fs.Spans.Add(new Span { Text = duration.ToString() });
			fs.Spans.Add(new Span { Text = splitedString[1] });

			return fs;
		}

		#endregion
	}
}
