/*
 * Runs a video appointment screen. The constructor builds a layout of profile image, name label,
 * video view and a row of audio, end and video buttons. OnAppearing loads the appointment and, on
 * success, starts a timer that polls visit status through SyncVideoVisitStatus; when the server
 * reports Active it fetches a token and StartCall hands room and token to the video view. The
 * shared _syncStatus means 0 idle, 1 poll in flight and 2 stop. EndCall, the end button and
 * disconnect states cancel the shared token and return to MasterPage.Instance.
 */
using System;
using System.IO;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Resources;
using static TalmeDor.UK.Utilities.Enums;
using System.Threading.Tasks;
using System.Threading;

namespace TalmeDor.UK
{
	/// <summary>
	/// Video calling page.
	/// </summary>
	public class VideoCallingPage : BaseContentPage
	{
		//readonly global controls
		readonly CYVIVANLabel _nameLabel;
		/// <summary>
		/// Not readonly because each toggle replaces these buttons with new instances carrying
		/// another icon, so their Clicked handlers must move with them.
		/// </summary>
		SvgImageButtonView _audioButton;
		readonly SvgImageButtonView _endButton;
		SvgImageButtonView _videoButton;
		readonly Grid _buttonGrid;
		readonly Grid _videoGrid;
		readonly StackLayout _mainLayout;
		readonly CYVIVANVideoView _videoview;
		readonly CYVIVANImageView _profileImage;

		//readonly data
		readonly AppointmentsDTO _appointmentData = new AppointmentsDTO();


		//private data
		private int _syncStatus = 0;
		/// <summary>
		/// One source serves every poll and is never recreated, so once EndCall or a disconnect
		/// cancels it, no later poll on this page instance reaches the server.
		/// </summary>
		private readonly CancellationTokenSource _serviceCallCancellationToken = new CancellationTokenSource();

		/// <summary>
		/// Initializes a new instance of the <see cref="VideoCallingPage"/> class.
		/// </summary>
		public VideoCallingPage(long appointmentId) : base(true)
		{
			// The appointment id travels to every service call inside the DTO's RecordCount.
			_appointmentData.RecordCount = appointmentId;

			// On iOS the safe area is switched off and only the left and right insets are kept as
			// padding, so the content reaches the top and bottom edges.
			if (Device.RuntimePlatform == Device.iOS)
			{
				Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

				var safeInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
				safeInsets.Top = 0;
				safeInsets.Bottom = 0;
				this.Padding = safeInsets;
			}

			_endButton = CreateImageButton("Icon_cancel.svg");
			_videoButton = CreateImageButton("Icon_VideoInactive.svg");
			_audioButton = CreateImageButton("Icon_MicrophoneInactive.svg");

			//layout content
			_videoview = new CYVIVANVideoView
			{
				HeightRequest = 150,
				WidthRequest = 100,
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Margin = new Thickness(0, 0, 30, 0)
			};

			// The star columns at both ends push the three auto columns (1 to 3) to the centre,
			// where audio, end and video sit.
			_buttonGrid = new Grid
			{
				Style = (Style)(Application.Current.Resources["defaultGridStyle"]),
				ColumnSpacing = 10,
				RowDefinitions = {
					new RowDefinition
					{
						Height = new GridLength(1, GridUnitType.Star)
					}
				},
				ColumnDefinitions = {
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					},
					new ColumnDefinition
					{
						Width = GridLength.Auto
					},
					new ColumnDefinition
					{
						Width = GridLength.Auto
					},
					new ColumnDefinition
					{
						Width = GridLength.Auto
					},
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					}
				},
				Padding = new Thickness(0, 20),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.EndAndExpand
			};
			_buttonGrid.Children.Clear();
			// Overrides the spacing of 10 set in the initializer.
			_buttonGrid.ColumnSpacing=20;
			// Columns 1 for audio and 3 for video must match those used when StartCall and the
			// toggle handlers put replacement buttons back.
			_buttonGrid.Children.Add(_audioButton, 1, 0);
			_buttonGrid.Children.Add(_endButton, 2, 0);
			_buttonGrid.Children.Add(_videoButton, 3, 0);

			_profileImage = new CYVIVANImageView(Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
				Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString()),
				Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
				Utilities.Enums.SVGImageSize.Size_250,
				svgPath: "Video-consult.svg")
			{
				Margin = new Thickness(0, 80, 0, 0),
				ImageAspect = Aspect.AspectFit
			};

			_nameLabel = new CYVIVANLabel
			{
				Style = (Style)(Application.Current.Resources["LightBackgroundPrimaryMediumLabelStyle"]),
				Margin = new Thickness((double)Application.Current.Resources["MAIN_LAYOUT_PADDING"]),
				TextColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString())
			};

			// Row 0 (star) holds the video view and row 1 (auto) the buttons; on Connected the
			// buttons move into row 0 and the video spans both rows.
			_videoGrid = new Grid
			{
				Style = (Style)(Application.Current.Resources["defaultGridStyle"]),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.EndAndExpand,
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				RowDefinitions = {
					new RowDefinition
					{
						Height = new GridLength(1, GridUnitType.Star)
					},
					new RowDefinition
					{
						Height = GridLength.Auto
					}
				},
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					},
				}
			};

			_videoGrid.Children.Add(_videoview, 0, 0);
			_videoGrid.Children.Add(_buttonGrid, 0, 1);

			// Image and label come first so that the Connected handler can remove them and leave
			// only the video grid.
			_mainLayout = new StackLayout
			{
				Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
				Spacing = 0,
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				BackgroundColor = Color.FromHex(Application.Current.Resources["darkPrimaryBackgroundColor"].ToString()),
				Children = {
					_profileImage,
					_nameLabel,
					_videoGrid
				}
			};

			Content = _mainLayout;
		}

		/// <summary>
		/// Called when the page appears.
		/// </summary>
		protected override async void OnAppearing()
		{
			// The busy indicator covers the whole async load and is cleared at the end on both the
			// success and the error branch.
			App.ShowBusyIndicator = true;

			base.OnAppearing();

			MasterPage.Instance.ShowFooter = false;

			var appointmentService = new AppointmentsService();
			// Resources and settings are taken from the same service instance after the load,
			// before WaitInLobby looks up its poll interval setting.
			await appointmentService.GetAppointmentDataAsync(_appointmentData);
			_resourceData = appointmentService._pageResources;
			_settingsData = appointmentService._pageSettings;

			if (_appointmentData.ErrorCode == ErrorCodes.NoError)
			{
				// Photo bytes win; without them the icon path is used when there are no initials,
				// otherwise the initials are shown. The lambda builds a fresh MemoryStream each
				// time the source is read.
				if (_appointmentData.Appointment.ProviderPhoto != null)
				{
					_profileImage.Source = ImageSource.FromStream(() => { return new MemoryStream(_appointmentData.Appointment.ProviderPhoto); });

				}
				else if (string.IsNullOrWhiteSpace(_appointmentData.Appointment.NameInitials))
				{
					_profileImage.SvgPath = _appointmentData.Appointment.IconPath;
				}
				else
				{
					_profileImage.TitleText = _appointmentData.Appointment.NameInitials;
				}

				_nameLabel.Text = _appointmentData.Appointment.StartingCallTitle;

				// Handlers are attached only when the load succeeded.
				_videoview.OnVideoCallStatusChanged += Videoview_OnVideoCallStatusChanged;
				_endButton.Clicked += OnCancelCallButtonClicked;

				WaitInLobby();
			}
			else
			{
				// On a failed load the user sees an alert and is sent back to the master page
				// without any polling.
				await DisplayAlertMessageAsync("ErrorWhileVideoCallKey", true);
				Application.Current.MainPage = MasterPage.Instance;
			}

			App.ShowBusyIndicator = false;
		}

		private void WaitInLobby()
		{
			//Syncing device visit status with model during appointment

			Task.Run(() =>
			{
				// The interval comes from settings, so a value of "5" ticks every 5 seconds. The
				// callback keeps the timer alive while it returns true.
				Device.StartTimer(TimeSpan.FromSeconds(Convert.ToInt32(GetSettingsValueByKey("AppointmentStatusServiceCallInSeconds"))), () =>
				{
					SyncVideoVisitStatus();

					// Cases 1 and default both keep the timer running; only 2, written by EndCall
					// or a disconnect, stops it.
					switch (_syncStatus)
					{
						case 1:
							break;
						case 2:
							return false;
						default:
							break;
					}

					return true;
				});
			});
		}

		private void SyncVideoVisitStatus()
		{
			// This guard keeps at most one poll in flight: a tick that finds 1 or 2 starts
			// nothing.
			if (_syncStatus == 0)
			{
				_syncStatus = 1;
				Task.Run(async () =>
				{
					// The cancellation checks around each await stop a poll that EndCall or a
					// disconnect cancelled meanwhile from acting on its results.
					if (_serviceCallCancellationToken.IsCancellationRequested) // Check if cancelled
						return;
					// Inside Task.Run there is no synchronization context, so the continuation
					// stays on a pool thread; UI changes therefore go through StartCall and
					// EndCall, which marshal to the main thread.
					await (new AppointmentsService()).GetVisitorPresentPollStatusFromServerAsync(_appointmentData,_serviceCallCancellationToken.Token).ConfigureAwait(true);
					if (_serviceCallCancellationToken.IsCancellationRequested) // Check if cancelled
						return;
					if (_appointmentData.ErrorCode == ErrorCodes.NoError)
					{
						if (_appointmentData.Appointment.VisitState == AppointmentStatus.Completed)
						{
							EndCall();
						}
						else
						{
							// StartCall sets IsCallJoinButtonClicked, so later Active polls skip
							// the token fetch.
							if (_appointmentData.Appointment.VisitState == AppointmentStatus.Active && !_videoview.IsCallJoinButtonClicked)
							{
								if (_serviceCallCancellationToken.IsCancellationRequested) // Check if cancelled
									return;
								await (new AppointmentsService()).GetAppointmnetTokenFromServerAsync(_appointmentData,_serviceCallCancellationToken.Token).ConfigureAwait(true);
								if (_serviceCallCancellationToken.IsCancellationRequested) // Check if cancelled
									return;
								// A blank token counts as a failure even when ErrorCode reports no
								// error.
								if (_appointmentData.ErrorCode != ErrorCodes.NoError || string.IsNullOrWhiteSpace(_appointmentData.Appointment.VidyoToken))
								{
									// The server's description is shown when present, otherwise
									// the resource key.
									await DisplayAlertMessageAsync(string.IsNullOrWhiteSpace(_appointmentData.ErrorDescription) ? "ErrorWhileRetrvingRecordsKey" : _appointmentData.ErrorDescription,true);
									EndCall();
									return;
								}

								StartCall();
							}

							// Returns to 0 only from 1, so a 2 written by EndCall on the main
							// thread is never overwritten and the timer stops on its next tick.
							// The Completed and error paths never reset to 0, so once EndCall is
							// queued no further poll starts.
							_syncStatus = _syncStatus == 1 ? 0 : _syncStatus;
						}
					}
					else
					{
						await DisplayAlertMessageAsync(string.IsNullOrWhiteSpace(_appointmentData.ErrorDescription) ? "ErrorWhileRetrvingRecordsKey" : _appointmentData.ErrorDescription,true);
						EndCall();
					}
				});
			}
		}

		/// <summary>
		/// Fills the video view with room and token, swaps the inactive button icons for active
		/// ones and attaches the toggle handlers, all on the main thread.
		/// </summary>
		private void StartCall()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				App.ShowBusyIndicator = true;

				_nameLabel.Text = _appointmentData.LastModifiedBy;
				_videoview.Room = _appointmentData.Appointment.VidyoRoomID;
				_videoview.Token = _appointmentData.Appointment.VidyoToken;

				// Buttons are replaced rather than re-imaged; each new instance goes back into the
				// same column.
				_buttonGrid.Children.Remove(_audioButton);
				_audioButton = CreateImageButton("Icon_Microphone.svg");
				_buttonGrid.Children.Add(_audioButton, 1, 0);

				_buttonGrid.Children.Remove(_videoButton);
				_videoButton = CreateImageButton("Icon_VideoCamera.svg");
				_buttonGrid.Children.Add(_videoButton, 3, 0);

				// True pairs with the Icon_Microphone image; OnAudioClicked reads true as that
				// state and switches to the disabled icon.
				_videoview.IsMuteButtonClicked = true;
				_videoview.IsCallJoinButtonClicked = true;

				_videoButton.Clicked += OnVideoClicked;
				_audioButton.Clicked += OnAudioClicked;

				App.ShowBusyIndicator = false;
			});
		}

		private void EndCall()
		{
			// Runs on the main thread because it is reached from the background poll as well as
			// from the end button.
			Device.BeginInvokeOnMainThread(async () =>
			{
				App.ShowBusyIndicator = true;

				if (_videoview.IsCallJoinButtonClicked)
				{
					_videoview.IsCallJoinButtonClicked = false;
				}
				// Cancelling before the delay means that a poll started during the 500 ms wait, as
				// after a button click while the status is 0, returns at its first check; it
				// leaves the status at 1 until the 2 below.
				_serviceCallCancellationToken.Cancel();
				await Task.Delay(500); //Allowing some time to clear joining status from server
				Application.Current.MainPage = MasterPage.Instance;
				// Written last, so the timer stops on its first tick after the page swap.
				_syncStatus = 2;
			});
		}

		/// <summary>
		/// Called when the page disappears.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			MasterPage.Instance.ShowFooter = true;

			// Removing a handler that was never attached is a no-op, so this is also correct when
			// StartCall never ran.
			_videoview.OnVideoCallStatusChanged -= Videoview_OnVideoCallStatusChanged;
			_endButton.Clicked -= OnCancelCallButtonClicked;
			_videoButton.Clicked -= OnVideoClicked;
			_audioButton.Clicked -= OnAudioClicked;
		}

		private void Videoview_OnVideoCallStatusChanged(object sender, EventArgs e)
		{
			// The state is read from the sender.
			VidyoConnectorState State = (sender as CYVIVANVideoView).VideoCallState;

			switch (State)
			{
				// All three states end the page at once, without EndCall's delay.
				case VidyoConnectorState.VidyoConnectorStateDisconnected:
				case VidyoConnectorState.VidyoConnectorStateDisconnectedUnexpected:
				case VidyoConnectorState.VidyoConnectorStateConnectionFailure:
					// Polling stops with the page, as in EndCall.
					_serviceCallCancellationToken.Cancel();
					_syncStatus = 2;
					Application.Current.MainPage = MasterPage.Instance;
					break;
				case VidyoConnectorState.VidyoConnectorStateConnected:
					_mainLayout.Children.Remove(_profileImage);
					_mainLayout.Children.Remove(_nameLabel);
					// The top margin comes from a platform-specific value.
					_videoGrid.Margin = new Thickness(0, GenericMethods.GetPlatformSpecificValue(-10,-10,0), 0, 0);
					_videoGrid.Children.Remove(_buttonGrid);
					_videoGrid.Children.Add(_buttonGrid, 0, 0);
					_videoview.Margin = new Thickness(0);
					// Preferences.Get returns 0.0 for a key that was never stored.
					_videoview.HeightRequest = Preferences.Get("ScreenHeight", 0.0);
					_videoview.WidthRequest = Preferences.Get("ScreenWidth", 0.0);
					// Spanning both rows puts the button grid, now in row 0, over the full-screen
					// video.
					Grid.SetRowSpan(_videoview, 2);
					break;
				default:
					break;
			}

		}

		/// <summary>
		/// Takes the same path as a Completed visit reported by the server.
		/// </summary>
		private void OnCancelCallButtonClicked(object sender, EventArgs e)
		{
			EndCall();
		}

		private void OnAudioClicked(object sender, EventArgs args)
		{
			// The handler is taken off the old button before it is discarded and attached to its
			// replacement at the end.
			_audioButton.Clicked -= OnAudioClicked;
			// True means the microphone icon is showing, so a click switches to the disabled icon
			// and clears the flag; false reverses this.
			if (_videoview.IsMuteButtonClicked)
			{
				_buttonGrid.Children.Remove(_audioButton);
				_audioButton = CreateImageButton("Icon_MicrophoneDisabled.svg");
				_buttonGrid.Children.Add(_audioButton, 1, 0);
				_videoview.IsMuteButtonClicked = false;
			}
			else
			{
				_buttonGrid.Children.Remove(_audioButton);
				_audioButton = CreateImageButton("Icon_Microphone.svg");
				_buttonGrid.Children.Add(_audioButton, 1, 0);
				_videoview.IsMuteButtonClicked = true;
			}
			_audioButton.Clicked += OnAudioClicked;
		}

		private void OnVideoClicked(object sender, EventArgs args)
		{
			// The same swap as the audio toggle: IsVideoEnabled true leads to the camera-disabled
			// icon and false back to the camera icon.
			_videoButton.Clicked -= OnVideoClicked;
			if (_videoview.IsVideoEnabled)
			{
				_buttonGrid.Children.Remove(_videoButton);
				_videoButton = CreateImageButton("Icon_CameraDisabled.svg");
				_buttonGrid.Children.Add(_videoButton, 3, 0);
				_videoview.IsVideoEnabled = false;
			}
			else
			{
				_buttonGrid.Children.Remove(_videoButton);
				_videoButton = CreateImageButton("Icon_VideoCamera.svg");
				_buttonGrid.Children.Add(_videoButton, 3, 0);
				_videoview.IsVideoEnabled = true;
			}
			_videoButton.Clicked += OnVideoClicked;
		}

		/// <summary>
		/// Every call button is 30 by 30 and centred in its grid cell.
		/// </summary>
		private static SvgImageButtonView CreateImageButton(string svgPath)
		{
			return new SvgImageButtonView(svgPath, SVGImageSize.Size_30, SVGImageSize.Size_30)
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
		}
	}
}
