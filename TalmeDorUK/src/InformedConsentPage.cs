/*
 * Shows a page where the user reviews a list of consents fetched from the patient consent service
 * and must grant every primary consent before moving on. Each consent is shown as a row with a
 * title, an optional switch, the organisation name and a separator. The constructor builds the
 * header grid and the first three content rows. OnAppearing then loads resource text, the user's
 * name and the header height settings, rebuilds the consent rows and attaches the button, popup
 * and tap handlers, which OnDisappearing detaches again. Toggling a switch either opens a reason
 * popup or saves the consent at once, and the switch is set back when the direction is not
 * allowed, the save fails or the popup closes without saving.
 */
using LabelHtml.Forms.Plugin.Abstractions;
using Rg.Plugins.Popup.Extensions;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class InformedConsentPage : BaseContentPage
    {
        /// <summary>
        /// This is gets set to true only if the user has come from the pincodepage. 
        /// </summary>
        private static bool _isComing_From_Pincode;

        /// <summary>
        /// Read once from preferences and 0 when unset. It is used both for the header height and
        /// for the tablet layout height.
        /// </summary>
        private readonly double _screenHeight;

        /// <summary>
        /// Holds the privacy label, instructions and separator in rows 0 to 2, followed by three
        /// rows per consent appended by AddConsentToGrid. Column 1 sizes itself to fit the
        /// switches.
        /// </summary>
        private readonly Grid _contentGrid;
        private readonly Grid _headerGrid;
        private readonly CYVIVANLabel _privacyLabel;
        private readonly CYVIVANLabel _informedConsentHeaderLabel;
        private readonly HtmlLabel _instructionsLabel;
        private readonly CYVIVANButton _actionButton;
        /// <summary>
        /// Gesture recognizers of the current title labels, kept so OnDisappearing can detach their
        /// handlers. The list is cleared whenever the rows are rebuilt.
        /// </summary>
        private readonly List<TapGestureRecognizer> _consentTaps = new List<TapGestureRecognizer>();
        /// <summary>
        /// Consents from the last successful load in OnAppearing. The switch, save and popup
        /// handlers find entries here by matching ConsentTypeName against a control's StyleId.
        /// </summary>
        private List<InformedConsentModel> _consentList;
        /// <summary>
        /// The switch last passed to ConsentSwitchToggled, which the popup close handler inverts.
        /// It is null until a switch has been toggled.
        /// </summary>
        private Switch _tappedSwitch;

        public InformedConsentPage() : base(hasNavigation: true)
        {
            _screenHeight = Preferences.Get("ScreenHeight", 0.0);
            // Stored in the static field, so the static separator factory and every instance see
            // the value read by the most recently constructed page.
            _isComing_From_Pincode = Preferences.Get("IsComingFromPincodePage", false);

            _privacyLabel = new CYVIVANLabel
            {
                Style = _isComing_From_Pincode ? (Style)Application.Current.Resources["DarkBackgroundMediumLeftLabelStyle"] : (Style)Application.Current.Resources["LightBackgroundPrimaryMediumLeftLabelStyle"]
            };

            _informedConsentHeaderLabel = new CYVIVANLabel
            {
                Style = _isComing_From_Pincode ? (Style)Application.Current.Resources["DarkBackgroundLargeLabelStyle"] : (Style)Application.Current.Resources["LightBackgroundPrimaryLargeLabelStyle"],
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            _instructionsLabel = new HtmlLabel
            {
                Style = (Style)Application.Current.Resources["defaultHtmlLabelStyle"],
                TextColor = _isComing_From_Pincode ? Color.FromHex((string)Application.Current.Resources["lightSecondaryBackgroundColor"]) : Color.FromHex((string)Application.Current.Resources["lightHeaderTextColorString"]),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 10, 15, 15),
            };

            _actionButton = new CYVIVANButton
            {
                Style = (Style)Application.Current.Resources["primaryButtonStyle"],
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness((double)Application.Current.Resources["MAIN_LAYOUT_PADDING"]),
            };

            _headerGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["masterPageGridStyle"],
                VerticalOptions = LayoutOptions.Start
            };

            _contentGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["masterPageGridStyle"],
                VerticalOptions = LayoutOptions.Start,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            BoxView privacySeparator = CreateSeperatorLine();

            _contentGrid.Children.Add(_privacyLabel, 0, 0);
            _contentGrid.Children.Add(_instructionsLabel, 0, 1);
            // Spans both columns so the HTML text also uses the width that consent rows give to
            // the switch column.
            Grid.SetColumnSpan(_instructionsLabel, 2);
            _contentGrid.Children.Add(privacySeparator, 0, 2);
            Grid.SetColumnSpan(privacySeparator, 2);

            StackLayout stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                _headerGrid,
                new ScrollView { Content = _contentGrid },
                _actionButton
                }
            };

            // Coming from the pincode page the content sits on a gradient, which is why the
            // dark-background styles are chosen above.
            if (_isComing_From_Pincode)
            {
                Content = SetGradientBackground(stackLayout, Enums.GradientPosition.Start);
            }
            else
            {
                Content = stackLayout;
            }
        }

        protected async override void OnAppearing()
        {
            // The indicator stays on until the consents have loaded. On the failure path the page
            // is replaced and this method does not clear it.
            App.ShowBusyIndicator = true;
            base.OnAppearing();

            await GetResourceGroupsAsync(new string[] { "InformedConsentGroup" });

            // The profile request starts here and runs alongside the resource load awaited next.
            // Its Result is read only after WhenAll completes, so reading it does not block.
            Task<UserModel> userDetails = new UserService().GetUserProfileAsync();

            // ConfigureAwait(true) resumes on the captured UI context, so the label updates that
            // follow run on the UI thread.
            await Task.WhenAll(GetResourceGroupsAsync(new string[] { "InformedConsentGroup" }), userDetails).ConfigureAwait(true);

            _informedConsentHeaderLabel.Text = GetResourceValueByKey("InformedConsentPageTitleKey");
            _privacyLabel.Text = GetResourceValueByKey("InformedConcentLegalAndPrivacyLabelKey");
            // The instructions resource is a format string whose {0} placeholder receives the
            // user's full name.
            _instructionsLabel.Text = string.Format(GetResourceValueByKey("InformedConsentInstructionsLabelKey"), userDetails.Result.UserFullName);

            // The header takes a fraction of the screen height, using the iOS or Android
            // percentage from settings as chosen by GetPlatformSpecificValue. Values are parsed
            // with en-US culture so a dot decimal reads the same on any device locale. If the
            // chosen value is 0.15 and the screen height is 800, the header requests 120.
            _headerGrid.HeightRequest = _screenHeight * GenericMethods.GetPlatformSpecificValue(Convert.ToDouble(await new SettingsService().GetSettingsValueByKeyAsync("HeaderHeightiOSPercentageKey"), CultureInfo.GetCultureInfo("en-US")), Convert.ToDouble(await new SettingsService().GetSettingsValueByKeyAsync("HeaderHeightAndroidPercentageKey"), CultureInfo.GetCultureInfo("en-US")), 0.0);

            _headerGrid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Star }
            };
            _headerGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            };

            _headerGrid.Children.Add(_informedConsentHeaderLabel, 0, 0);
            Grid.SetColumnSpan(_informedConsentHeaderLabel, 2);

            InformedConsentDTO informedConsents = new InformedConsentDTO();
            // The service fills the DTO in place using the loaded resource data and reports
            // failure through its ErrorCode.
            await new PatientConsentService().GetInformedConsents(informedConsents, _resourceData);
            // An error and an empty or missing consent list both send the user to the restart page
            // instead of showing a form with no consents.
            if (informedConsents.ErrorCode == Enums.ErrorCodes.NoError && informedConsents.Consents?.Count > 0)
            {
                _consentList = informedConsents.Consents;

                // Consent rows from an earlier appearance are removed, leaving rows 0 to 2.
                while (_contentGrid.Children.Count > 3)
                {
                    _contentGrid.Children.RemoveAt(3);
                }
                while (_contentGrid.RowDefinitions.Count > 3)
                {
                    _contentGrid.RowDefinitions.RemoveAt(3);
                }
                _consentTaps.Clear();

                foreach (var consent in _consentList)
                {
                    AddConsentToGrid(_contentGrid, consent);
                }

                _actionButton.Text = GetResourceValueByKey("InformedConsentNextButtonTextKey");
                // The handlers are attached only after the rows exist. OnDisappearing removes
                // them, so each appearance holds one subscription.
                _actionButton.Clicked += SaveButtonClicked;
                // The popup's close event is static, so the page listens to it only while it is
                // visible.
                InformedConsentPopup.ClosePopUpEventHandler += InformedConsentPopupClosePopUpEventHandler;
                App.ShowBusyIndicator = false;
            }
            else
            {
                Application.Current.MainPage = new AppStaticPage("RestartAppGroup", "Restart_Icon.svg", null);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _actionButton.Clicked -= SaveButtonClicked;
            InformedConsentPopup.ClosePopUpEventHandler -= InformedConsentPopupClosePopUpEventHandler;
            foreach (var tap in _consentTaps)
            {
                tap.Tapped -= ConsentTapTapped;
            }
        }

        /// <summary>
        /// Lays the page out inside a rectangle stored in preferences instead of the one passed in.
        /// Tablets use the stored screen height, while phones use the given height minus the top
        /// safe-area inset. For example, a height of 812 with an inset of 44 gives phones 768.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0), Preferences.Get("ScreenAnchorY", 0.0), Preferences.Get("ScreenWidth", 0.0), _screenHeight);
            }
            else
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0), Preferences.Get("ScreenAnchorY", 0.0), Preferences.Get("ScreenWidth", 0.0), height - Preferences.Get("SafeAreaTopInsetProp", 0.0));
            }
        }

        private void InformedConsentPopupClosePopUpEventHandler(object sender, EventArgs e)
        {
            // Raised when the reason popup closes without saving, and inverts the switch last
            // handled by ConsentSwitchToggled. Its handler is detached meanwhile so the inversion
            // is not taken as a new change, and its consent gets back the status the switch shows.
            _tappedSwitch.Toggled -= ConsentSwitchToggled;
            _tappedSwitch.IsToggled = !_tappedSwitch.IsToggled;
            _consentList.Find(x => x.ConsentTypeName.ToString() == _tappedSwitch.StyleId).Status = _tappedSwitch.IsToggled ? Enums.ConsentStatus.Granted : Enums.ConsentStatus.Revoked;
            _tappedSwitch.Toggled += ConsentSwitchToggled;
        }

        /// <summary>
        /// The button is disabled at once, so repeated taps are ignored while the check and the
        /// sync run.
        /// </summary>
        private async void SaveButtonClicked(object sender, EventArgs e)
        {
            _actionButton.IsEnabled = false;
            App.ShowBusyIndicator = true;
            // FirstOrDefault returns null when every primary consent is Granted, or when no
            // consent is primary. Only in that case does the page sync and move on to the master
            // page.
            if (_consentList.FirstOrDefault(x => x.IsPrimary && x.Status != Enums.ConsentStatus.Granted) == null)
            {
                await SyncDataAsync(Enums.Pages.InformedConsentPage, false, Enums.ServiceSyncGroups.InformedConsentConfigService);
                // The button is not re-enabled on this path because the main page is replaced.
                Application.Current.MainPage = MasterPage.Instance;
            }
            else
            {
                _actionButton.IsEnabled = true;
                await DisplayMessageAsync("AcceptRequiredConsentErrorMsgKey", true, false);
            }
        }

        /// <summary>
        /// Appends three rows for one consent, starting at the current row count: title with an
        /// optional switch, then the organisation name, then a separator. For the first consent
        /// after the fixed rows, lastIndex is 3, so rows 3, 4 and 5 are used and the next consent
        /// starts at 6.
        /// </summary>
        private void AddConsentToGrid(Grid contentGrid, InformedConsentModel userConsent)
        {
            int lastIndex = contentGrid.RowDefinitions.Count;

            CYVIVANLabel titleLabel = new CYVIVANLabel
            {
                Style = _isComing_From_Pincode ? (Style)Application.Current.Resources["DarkBackgroundMediumLeftLabelStyle"] : (Style)Application.Current.Resources["LightBackgroundTertiaryMediumLeftLabelStyle"],
                Text = userConsent.ConsentTypeDisplayName + (userConsent.IsPrimary ? " *" : string.Empty),
                IsUnderline = true,
                StyleId = userConsent.ConsentTypeName
            };

            TapGestureRecognizer titleTap = new TapGestureRecognizer();
            titleLabel.GestureRecognizers.Add(titleTap);
            titleTap.Tapped += ConsentTapTapped;
            _consentTaps.Add(titleTap);

            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.Children.Add(titleLabel, 0, lastIndex);

            // A consent with no allowed actions gets no switch and cannot be changed on this page.
            if (userConsent.AllowedActions != Enums.ConsentActions.None)
            {
                CYVIVANSwitch consentToggle = new CYVIVANSwitch
                {
                    Style = (Style)Application.Current.Resources["consentToggleStyle"],
                    Margin = new Thickness(0, 0, 10, 15),
                    IsToggled = userConsent.Status == Enums.ConsentStatus.Granted,
                    StyleId = userConsent.ConsentTypeName.ToString()
                };
                consentToggle.Effects.Add(new SwitchColorEffect());
                contentGrid.Children.Add(consentToggle, 1, lastIndex);
                // The handler is attached after IsToggled is set in the initializer, so setting
                // the initial state does not trigger a save.
                consentToggle.Toggled += ConsentSwitchToggled;
                // Spanning two rows places the switch beside both the title and the organisation
                // name.
                Grid.SetRowSpan(consentToggle, 2);
            }

            CYVIVANLabel organizationLabel = new CYVIVANLabel
            {
                Style = _isComing_From_Pincode ? (Style)Application.Current.Resources["DarkBackgroundMediumLeftLabelStyle"] : (Style)Application.Current.Resources["listItemLeftTitle2RowStyle"],
                LineBreakMode = LineBreakMode.WordWrap,
                Text = userConsent.ConsentOrganisationName,
                Margin = new Thickness(0, 0, 0, 15),
                IsUnderline = false
            };

            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.Children.Add(organizationLabel, 0, lastIndex + 1);
            // lastIndex now points at the organisation row, so the separator goes on the row below
            // it.
            lastIndex += 1;

            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var sepLine = CreateSeperatorLine();
            contentGrid.Children.Add(sepLine, 0, lastIndex + 1);
            Grid.SetColumnSpan(sepLine, 2);
        }

        /// <summary>
        /// Handles a change made to a consent switch. The handler is detached while it runs, so
        /// that setting the switch back in code does not re-enter it, and it is reattached on each
        /// return path.
        /// </summary>
        private async void ConsentSwitchToggled(object sender, ToggledEventArgs e)
        {
            _tappedSwitch = (Switch)sender;

            _tappedSwitch.Toggled -= ConsentSwitchToggled;
            InformedConsentModel consent = _consentList.Find(x => x.ConsentTypeName.ToString() == _tappedSwitch.StyleId.ToString());
            // A change is accepted only if the consent allows that direction. GrantingRevoking
            // allows either direction, Granting only switching on, and Revoking only switching off.
            if (consent.AllowedActions == Enums.ConsentActions.GrantingRevoking || (consent.AllowedActions == Enums.ConsentActions.Granting && e.Value) || (consent.AllowedActions == Enums.ConsentActions.Revoking && !e.Value))
            {
                consent.Status = e.Value ? Enums.ConsentStatus.Granted : Enums.ConsentStatus.Revoked;
                // When this direction needs a reason, the popup takes over saving and the status
                // set above is left in place. If the popup closes without saving, the close
                // handler resets both the switch and the status.
                if (consent.RequiredReasonForAction != Enums.ConsentActions.None)
                {
                    if (consent.RequiredReasonForAction == Enums.ConsentActions.GrantingRevoking || (consent.RequiredReasonForAction == Enums.ConsentActions.Granting && e.Value) || (consent.RequiredReasonForAction == Enums.ConsentActions.Revoking && !e.Value))
                    {
                        // The handler is reattached right after the push, so it stays attached
                        // while the popup is open. The close handler detaches it itself before
                        // flipping the switch.
                        await Navigation.PushPopupAsync(new InformedConsentPopup(consent, GetResourceValueByKey("ReasonTitleTextKey"), GetResourceValueByKey("ReasonSaveTextKey"), GetResourceValueByKey("ReasonEditorPlaceholderTextKey")));
                        _tappedSwitch.Toggled += ConsentSwitchToggled;
                        return;
                    }
                }

                // This is the direct save path, used when no reason is needed. The consent is
                // marked unsynced before it is handed to the service.
                consent.IsSynced = false;
                App.ShowBusyIndicator = true;
                await new PatientConsentService().SaveInformationConsent(consent);
                App.ShowBusyIndicator = false;
                if (consent.ErrorCode != Enums.ErrorCodes.NoError)
                {
                    // A short wait before switching back. The model gets back the status the
                    // switch shows again, so Next does not count an unsaved change.
                    await Task.Delay(10);
                    _tappedSwitch.IsToggled = !e.Value;
                    consent.Status = e.Value ? Enums.ConsentStatus.Revoked : Enums.ConsentStatus.Granted;
                    await DisplayMessageAsync("ErrorWhileSavingDataKey", true, false);
                }
            }
            else
            {
                // A direction the consent does not allow is undone after a short wait. The model
                // status was never changed on this path, so only the switch is reset.
                await Task.Delay(10);
                _tappedSwitch.IsToggled = !e.Value;
            }
            _tappedSwitch.Toggled += ConsentSwitchToggled;
        }

        /// <summary>
        /// Replaces the main page with the translation page for the tapped title. It passes the
        /// consent type name from StyleId and the displayed title, including any asterisk.
        /// </summary>
        private void ConsentTapTapped(object sender, EventArgs e)
        {
            CYVIVANLabel tappedLabel = (CYVIVANLabel)sender;
            Application.Current.MainPage = new TextTranslationPage(tappedLabel.StyleId, tappedLabel.Text);
        }

        /// <summary>
        /// Builds a divider one unit high whose negative left margin pulls it 10 units to the left.
        /// It reads the static flag, which the constructor sets before its first call. On the light
        /// background the colour comes from a resource string, while on the dark one the style's
        /// colour is kept.
        /// </summary>
        private static BoxView CreateSeperatorLine()
        {
            var sep = new BoxView
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSeparatorStyle"],
                HeightRequest = 1,
                Margin = new Thickness(-10, 0, 0, 15),
                Opacity = 0.3
            };

            if (!_isComing_From_Pincode)
            {
                sep.BackgroundColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString());
            }

            return sep;
        }
    }
}
