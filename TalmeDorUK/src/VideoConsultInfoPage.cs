/*
 * Shows one appointment's details and, when the appointment can be joined, a button that starts
 * its video consultation; it also defines a list row for appointments. The constructor puts the
 * appointment id into a shared `AppointmentsDTO` and builds the view. `OnAppearing` loads that DTO
 * through `AppointmentsService` and fills the labels. It then shows either the join button or a
 * status badge. A join tap checks connectivity, the required video fields and then camera,
 * microphone and storage permission, in that order. It polls the visit state and either registers
 * the patient in the lobby first or goes straight to `VideoCallingPage`. The join handler is
 * detached and attached again by `OnDisappearing`, `OnAppearing` and the handler itself, so only
 * one subscription is active at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// Page that loads one appointment by id and offers joining its video call; all service results
    /// land in `_appointmentData`.
    /// </summary>
    public class VideoConsultInfoPage : BaseContentPage
    {
        #region Private Variables
        private readonly CYVIVANImageView _profileImage;
        private readonly CYVIVANLabel _providerNameLabel;
        private readonly CYVIVANLabel _providerProfessionLabel;
        private readonly CYVIVANLabel _appointmentDateTimeLabel;
        private readonly CYVIVANLabel _appointmentSubjectLabel;
        private readonly CYVIVANLabel _appointmentDescriptionLabel;
        private readonly CYVIVANButton _joinNowButton;
        private readonly CYVIVANStatusLabelControl _statusLabel;
        /// <summary>
        /// Shared request and result object: `RecordCount` carries the appointment id in, and each
        /// service call writes `ErrorCode`, `ErrorDescription` and `Appointment` back into this
        /// same instance, so later checks read whatever the last call left.
        /// </summary>
        private readonly AppointmentsDTO _appointmentData = new AppointmentsDTO();
        /// <summary>
        /// Becomes true only after a successful first load; later appearances then skip the reload.
        /// </summary>
        private bool _isRefreshCall = false;
        /// <summary>
        /// Created in the first `OnAppearing`; the join handler is attached only after that load
        /// succeeds, so this is set whenever the handler runs.
        /// </summary>
        private AppointmentsService _serviceInstance = null;
        #endregion

        #region Constructors
        public VideoConsultInfoPage(string appointmentId) : base(hasNavigation: true, backgroundImage: null)
        {
            // The id string must be numeric; `Convert.ToInt64` throws on other text or on values
            // outside the long range, and turns null into 0.
            _appointmentData.RecordCount = Convert.ToInt64(appointmentId);
            //Construct the view and populate the view here
            _profileImage = new CYVIVANImageView(Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                                             Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                                             Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString()),
                                             SVGImageSize.OtherSettingsNotesOrBankDetailsIconSize)
            {
                ImageAspect = Aspect.AspectFill,
                Margin = new Thickness(0, 20, 0, 0),
            };

            _providerNameLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["primaryLabelFieldStyle "],
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(CYVIVANLabel)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 20, 0, 0)
            };

            // Top margin is 2 on iOS and 0 on Android.
            _providerProfessionLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["darkBackgroundSecondarySmallLabelStyle"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, GenericMethods.GetPlatformSpecificValue<int>(IosValue: 2, DroidValue: 0), 0, 0)
            };

            _appointmentDateTimeLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["darkBackgroundSecondarySmallLabelStyle"],
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 0)
            };

            // Hidden until `OnAppearing` finds the appointment not joinable and shows its status
            // instead.
            _statusLabel = new CYVIVANStatusLabelControl()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 0),
                IsVisible = false
            };

            _appointmentSubjectLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["primaryLabelFieldStyle "],
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(CYVIVANLabel)),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 30, 0, 0)
            };

            _appointmentDescriptionLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["darkBackgroundSecondarySmallLabelStyle"],
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 10, 0, 20),
            };

            // Starts hidden; `OnAppearing` shows it only for an active appointment close enough to
            // its start time.
            _joinNowButton = new CYVIVANButton
            {
                Style = (Style)Application.Current.Resources["secondaryButtonStyle"],
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0),
                IsVisible = false,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The details scroll inside the `ScrollView`, while the join button sits outside it as
            // the outer stack's last child, so it stays at the bottom.
            Content = new StackLayout
            {
                Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
                Spacing = 0,
                Children =
                {
                    new ScrollView()
                    {
                        Padding = new Thickness(0),
                        Margin = new Thickness(0),
                        Content = new StackLayout()
                        {
                            Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
                            Spacing = 0,
                            Padding = new Thickness(0),
                            Margin = new Thickness(0),
                            Children =
                            {
                                _profileImage,
                                _providerNameLabel,
                                _providerProfessionLabel,
                                _appointmentDateTimeLabel,
                                _statusLabel,
                                _appointmentSubjectLabel,
                                _appointmentDescriptionLabel
                            }
                        }
                    },
                    _joinNowButton
                }
            };
        }
        #endregion

        #region Overridden Methods
        protected override async void OnAppearing()
        {
            // The appointment is loaded and bound only on the first appearance. Coming back from a
            // pushed page skips the reload and only attaches again the join handler that
            // OnDisappearing detached.
            if (!_isRefreshCall)
            {
                // A pending notification target is emptied here, and the busy flag is set false
                // before being turned on again just below.
                if (!string.IsNullOrWhiteSpace(App.NotificationTarget))
                {
                    App.ShowBusyIndicator = false;
                    App.NotificationTarget = string.Empty;
                }

                App.ShowBusyIndicator = true;
                base.OnAppearing();
                _serviceInstance = new AppointmentsService();
                // Fills `_appointmentData` and sets its `ErrorCode`; the service also keeps the
                // page resources and settings read next.
                await _serviceInstance.GetAppointmentDataAsync(_appointmentData);

                //get device specific resources and general/custom setting
                _resourceData = _serviceInstance._pageResources;
                // The lookups by key further down come after these assignments.
                _settingsData = _serviceInstance._pageSettings;

                if (_appointmentData.ErrorCode == ErrorCodes.NoError)
                {
                    //bind the data
                    if (_appointmentData.Appointment.ProviderPhoto != null)
                    {
                        // The factory creates a new `MemoryStream` over the photo bytes each time
                        // the image source is read.
                        _profileImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(_appointmentData.Appointment.ProviderPhoto));
                    }

                    _profileImage.TitleText = _appointmentData.Appointment.NameInitials;
                    _profileImage.SvgPath = _appointmentData.Appointment.IconPath;

                    // Spaces become underscores so the text can be compared with enum names; a
                    // null `Speciality` would throw here.
                    var titleStrimmed = _appointmentData.Appointment.Speciality.Replace(" ", "_");

                    // For these two user types the provider name label is never set and stays
                    // empty; only the speciality is shown.
                    if (titleStrimmed != UserType.NHSProvider.ToString() && titleStrimmed != UserType.Prescriber.ToString())
                    {
                        _providerNameLabel.Text = _appointmentData.Appointment.ProviderName;
                    }

                    _providerProfessionLabel.Text = _appointmentData.Appointment.Speciality;
                    _appointmentDateTimeLabel.Text = _appointmentData.Appointment.FormatedDate;
                    _appointmentSubjectLabel.Text = GetResourceValueByKey("SubjectTextKey") + " " + _appointmentData.Appointment.AppointmentSubject;
                    _appointmentDescriptionLabel.Text = _appointmentData.Appointment.AppointmentDetails;

                    var currentDate = DateTime.Now;

                    // Joinable means Active and ending no earlier than 00:00:01 local time today,
                    // converted to UTC. For example, at 15:00 an appointment that ended at 09:00
                    // the same day still passes this test, but one that ended yesterday does not.
                    if (_appointmentData.Appointment.AppointmentStatus == AppointmentStatus.Active
                        && (_appointmentData.Appointment.AppointmentEndDate >= new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 1).ToUniversalTime()))
                    {
                        // Minutes from now until the start; the value is negative once the start
                        // has passed.
                        var callWaitingTime = _appointmentData.Appointment.AppointmentStartDate.DateTime.ToLocalTime() - DateTime.Now;

                        // With a setting of 15, a start 10 minutes away gives 10 < 15 and the
                        // button is shown; 20 minutes away keeps it hidden. A start 30 minutes ago
                        // gives -30, so it shows. A non-numeric setting makes `Convert.ToInt32`
                        // throw.
                        if (callWaitingTime.TotalMinutes < Convert.ToInt32(GetSettingsValueByKey("AppointmentDefaultTimeOut")))
                        {
                            _joinNowButton.IsVisible = true;
                            _joinNowButton.Text = GetResourceValueByKey("JoinNowTextKey");
                            // This is the only attach made during loading; a visible button later
                            // tells `OnAppearing` to attach the handler again.
                            _joinNowButton.Clicked += JoinNowButton_Clicked;
                        }
                    }
                    else
                    {
                        // Covers appointments that are not Active or that ended before today: the
                        // title switches to the history detail title, and the status badge
                        // replaces the join button.
                        await MasterPage.Instance.SetPageTitle(title: GetResourceValueByKey("HistoryDetailTitleTextKey"));
                        _statusLabel.IsVisible = true;
                        // The setting is a '|'-separated list: the first colour is for Cancelled
                        // and the second for every other status, so it needs at least two entries.
                        var statusColors = GetSettingsValueByKey("AppointmentStatusColor").Split('|');
                        _statusLabel.BackgroundColor = _appointmentData.Appointment.AppointmentStatus == AppointmentStatus.Cancelled ? Color.FromHex(statusColors[0]) : Color.FromHex(statusColors[1]);
                        // The status enum name is used directly as the resource key for the badge
                        // text.
                        _statusLabel.Text = GetResourceValueByKey(_appointmentData.Appointment.AppointmentStatus.ToString());
                    }

                    // Set only on success, so a failed load never marks the page as loaded.
                    _isRefreshCall = true;
                    App.ShowBusyIndicator = false;
                }
                else
                {
                    // On a load error the message is shown and the page is popped;
                    // `_isRefreshCall` stays false.
                    await DisplayAlertMessageAsync(errorMessage: _appointmentData.ErrorDescription, isGroupCalled: true);
                    await MasterPage.Instance.PopPageAsync();
                }
            }
            else if (_joinNowButton.IsVisible)
            {
                _joinNowButton.Clicked += JoinNowButton_Clicked;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The join handler is detached whenever the page is hidden, and OnAppearing attaches
            // it again. Removing a handler that was never added does nothing.
            this._joinNowButton.Clicked -= JoinNowButton_Clicked;
        }

        /// <summary>
        /// The given x, y and width are ignored and replaced by stored preference values, which
        /// default to 0 when missing. Tablets also take the stored height. Phones take the given
        /// height minus the stored top safe-area inset, for example 800 - 44 = 756.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0),
                                    Preferences.Get("ScreenAnchorY", 0.0),
                                    Preferences.Get("ScreenWidth", 0.0),
                                    Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0),
                                    Preferences.Get("ScreenAnchorY", 0.0),
                                    Preferences.Get("ScreenWidth", 0.0),
                                    height - Preferences.Get("SafeAreaTopInsetProp", 0.0));
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Detaches itself first so a second tap does nothing while the checks run. Every branch
        /// falls through to the attach at the end, even after navigation, unless an exception
        /// escapes this async void method.
        /// </summary>
        private async void JoinNowButton_Clicked(object sender, EventArgs e)
        {
            //lets stop the user from repeat taps.
            this._joinNowButton.Clicked -= JoinNowButton_Clicked;

            if (CheckInternetConnection())
            {
                // The registration URL, tenant id and visit id are all required before permissions
                // are asked for or the server is contacted.
                if (string.IsNullOrWhiteSpace(_appointmentData.Appointment.UserRegisterServiceURL) || 
                    string.IsNullOrWhiteSpace(_appointmentData.Appointment.VideoTenantID) || 
                    string.IsNullOrWhiteSpace(_appointmentData.Appointment.VideoVisitID))
                {
                    await DisplayMessageAsync(errorConstant: "ErrorWhileVideoCallKey", isGroupCalled: true);
                }
                else
                {
                    // Each permission is checked only if the previous one was granted; the first
                    // refusal ends the chain without a message from this method.
                    var hasPerm = await CheckPermissionStatusAsync(Permission.Camera);

                    if (hasPerm)
                    {
                        hasPerm = await CheckPermissionStatusAsync(Permission.Microphone);
                    }

                    if (hasPerm)
                    {
                        hasPerm = await CheckPermissionStatusAsync(Permission.Storage);
                    }

                    if (hasPerm)
                    {
                        //for displaying the bussy indicator event
                        App.ShowBusyIndicator = true;

                        //check if the host is present already
                        await _serviceInstance.GetVisitorPresentPollStatusFromServerAsync(_appointmentData, CancellationToken.None).ConfigureAwait(true);

                        // `ErrorCode` here reflects the poll just made on the shared DTO.
                        if (_appointmentData.ErrorCode == ErrorCodes.NoError)
                        {
                            //Check if host is present already and If patient is already registered in the lobby and navigate to the video call page.
                            if (_appointmentData.Appointment.VisitState == AppointmentStatus.Invited)
                            {
                                // Invited means the patient still has to be registered in the
                                // lobby; `RegisterTokenAsync` does that and then navigates.
                                await RegisterTokenAsync().ConfigureAwait(true);
                            }
                            else if (
                                _appointmentData.Appointment.VisitState == AppointmentStatus.Present ||
                                _appointmentData.Appointment.VisitState == AppointmentStatus.Active)
                            {
                                // Present or Active means navigation can happen at once, without
                                // registering.
                                await NavigateToVideoCallPageAsync().ConfigureAwait(true);
                            }
                            else
                            {
                                // Any other visit state shows the server's description, or the
                                // generic retrieval error when the description is blank.
                                await DisplayAlertMessageAsync(errorMessage: string.IsNullOrWhiteSpace(_appointmentData.ErrorDescription) ? GetResourceValueByKey("ErrorWhileRetrvingRecordsKey") : _appointmentData.ErrorDescription,
                                                               isGroupCalled: true);
                            }
                        }
                        else
                        {
                            // The poll itself failed; the same fallback to the generic message
                            // applies.
                            await DisplayAlertMessageAsync(errorMessage: string.IsNullOrWhiteSpace(_appointmentData.ErrorDescription) ? GetResourceValueByKey("ErrorWhileRetrvingRecordsKey") : _appointmentData.ErrorDescription,
                                                           isGroupCalled: true);
                        }
                    }
                }
            }
            else
            {
                await DisplayMessageAsync(errorConstant: "NoInternetConectivityKey", isGroupCalled: true);
            }

            this._joinNowButton.Clicked += JoinNowButton_Clicked;
        }

        /// <summary>
        /// Navigates only when the last call left no error and the room id, token service URL and
        /// bearer token are all filled in; otherwise it shows an alert.
        /// </summary>
        private async Task NavigateToVideoCallPageAsync()
        {
            if (_appointmentData.ErrorCode == ErrorCodes.NoError && !string.IsNullOrWhiteSpace(_appointmentData.Appointment.VidyoRoomID) &&
                !string.IsNullOrWhiteSpace(_appointmentData.Appointment.VideoTokenServiceURL) && !string.IsNullOrWhiteSpace(_appointmentData.Appointment.UserBearerToken))
            {
                //Navigate to Vidoe call page
                _appointmentData.Appointment.StartingCallTitle = string.Format(GetResourceValueByKey("StartingVideoConsultTitleKey"), _appointmentData.Appointment.ProviderName);
                // The waiting-for-provider text is stored in `LastModifiedBy` of the shared DTO,
                // next to the starting title set above.
                _appointmentData.LastModifiedBy = string.Format(GetResourceValueByKey("WaitingForJoinKey"), _appointmentData.Appointment.ProviderName);
                // Setting `MainPage` replaces the whole root page rather than pushing, so this
                // page is no longer on screen; the call page receives only the appointment id.
                Application.Current.MainPage = new VideoCallingPage(appointmentId: _appointmentData.RecordCount);
            }
            else
            {
                await DisplayAlertMessageAsync(errorMessage: string.IsNullOrWhiteSpace(_appointmentData.ErrorDescription) ? GetResourceValueByKey("ErrorWhileRetrvingRecordsKey") : _appointmentData.ErrorDescription,
                                               isGroupCalled: true);
            }
        }

        /// <summary>
        /// Order matters here. Registration runs first, then the bearer-token sync, then
        /// navigation. Whatever the first two calls leave in `_appointmentData` is what
        /// `NavigateToVideoCallPageAsync` checks.
        /// </summary>
        private async Task RegisterTokenAsync()
        {
            await _serviceInstance.RegisterPatientInLobbyToServerAsync(_appointmentData, CancellationToken.None).ConfigureAwait(true);
            // Runs the save-and-get of the user bearer token through the video-calling sync group
            // for the call status page.
            await ExecuteTaskResultAsync(_appointmentData, Pages.VideoCallStatus, DataSyncFor.SaveGetUserBearerToken, ServiceSyncGroups.VideoCallingSync);
            await NavigateToVideoCallPageAsync().ConfigureAwait(true);
        }
        #endregion
    }

    /// <summary>
    /// List row template whose views bind by property name to each item's `BindingContext`. An item
    /// without a matching property leaves that view at its default.
    /// </summary>
    public class AppointmentViewCell : ViewCell
    {
        #region Constructors
        public AppointmentViewCell()
        {
            // Created with `Badge-calendar.svg` as its initial SVG path; the binding below
            // replaces it with the item's `IconPath`.
            var imageView = new CYVIVANImageView(Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString()),
                                             Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                                             Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString()),
                                             SVGImageSize.LandingPageSize,
                                             null,
                                             string.Empty,
                                             "Badge-calendar.svg",
                                             true,
                                             false);
            imageView.SetBinding(CYVIVANImageView.SvgPathProperty, "IconPath");

            var titleLabel = new CYVIVANLabel { Style = (Style)Application.Current.Resources["listItemLeftTitle2RowStyle"] };
            titleLabel.SetBinding(Label.TextProperty, "Title");

            var subTitleLabel = new CYVIVANLabel { Style = (Style)Application.Current.Resources["listItemLeftSubTitle2RowStyle"] };
            subTitleLabel.SetBinding(Label.TextProperty, "Description");

            var apptDateTimeLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftTitle2RowStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            apptDateTimeLabel.SetBinding(Label.TextProperty, "Date");

            // Status badge bound to the item's bottom-right text, background colour and text
            // colour.
            var Wide = new CYVIVANStatusLabelControl()
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, GenericMethods.GetPlatformSpecificValue<double>(DroidValue: apptDateTimeLabel.FontSize / 3.33, IosValue: (apptDateTimeLabel.FontSize / 2.33), UWPValue: 0), 0, 0)
            };
            Wide.SetBinding(CYVIVANStatusLabelControl.TextProperty, "RHSBottomValue");
            Wide.SetBinding(VisualElement.BackgroundColorProperty, "RHSBottomValueColor");
            Wide.SetBinding(CYVIVANStatusLabelControl.TextColorProperty, "RHSBottomTextColor");

            // Two equal rows and three columns. The icon takes the first auto column across both
            // rows, title and subtitle take the second, and the star column holds the date on top
            // and the badge area below.
            var titleContainerLayout = new Grid
            {
                Style = (Style)Application.Current.Resources["ListItemGridStyle"],
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                }
            };

            titleContainerLayout.Children.Add(imageView, 0, 0);
            // The icon spans both rows, so the row height follows the taller of the icon and the
            // two text rows.
            Grid.SetRowSpan(imageView, 2);
            titleContainerLayout.Children.Add(titleLabel, 1, 0);
            titleContainerLayout.Children.Add(subTitleLabel, 1, 1);
            titleContainerLayout.Children.Add(apptDateTimeLabel, 2, 0);

            var rhsBottomLabel = new CYVIVANLabel { Style = (Style)Application.Current.Resources["listItemRightSubTitle2RowStyle"] };
            rhsBottomLabel.SetBinding(Label.TextProperty, "TimeDuration");
            // The badge and `rhsBottomLabel` share cell (2,1). The label is added after the badge,
            // so it is drawn on top of it.
            titleContainerLayout.Children.Add(Wide, 2, 1);
            titleContainerLayout.Children.Add(rhsBottomLabel, 2, 1);

            View = titleContainerLayout;
        }
        #endregion
    }
}
