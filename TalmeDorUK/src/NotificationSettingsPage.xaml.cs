/*
 * Shows three on/off notification settings, each row made of an icon, a label and a switch, in a
 * grid built once in the constructor. Each switch saves its state through UserPreferencesService
 * under its own key on every toggle. OnAppearing loads the label texts and the page title from
 * resources, then reads the three keys back into the switches. The master page footer is hidden
 * while the page is shown and restored when it goes away.
 */
using System;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static TalmeDor.UK.Utilities.CommonUtility;

namespace TalmeDor.UK
{
    /// <summary>
    /// Notification settings page class
    /// </summary>
    /// <seealso cref="TalmeDor.UK.BaseContentPage" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
	public partial class NotificationSettingsPage : BaseContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Defines the _notificationLabel
        /// </summary>
        private CustomControls.CYVIVANLabel _notificationLabel;

        /// <summary>
        /// Defines the _timeLabel
        /// </summary>
        private CustomControls.CYVIVANLabel _timeLabel;

        /// <summary>
        /// Defines the _noNotificationsLabel
        /// </summary>
        private CustomControls.CYVIVANLabel _noNotificationsLabel;

        /// <summary>
        /// Defines the _recieveNotificationSwitch
        /// </summary>
        private Switch _recieveNotificationSwitch;

        /// <summary>
        /// Defines the _minuteSwitch
        /// </summary>
        private Switch _minuteSwitch;

        /// <summary>
        /// Defines the _noNotificationSwitch
        /// </summary>
        private Switch _noNotificationSwitch;

        /// <summary>
        /// The user preference keys that keep the state of the three switches
        /// </summary>
        private const string ReceiveNotificationPreferenceKey = "ReceiveNotificationPreference", MinutePreferenceKey = "NotificationTimePreference", NoNotificationPreferenceKey = "NoNotificationsPreference";

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationSettingsPage" /> class.
        /// </summary>
		public NotificationSettingsPage() : base()
        {
            // The initial colour comes from the app resources; OnAppearing later replaces it with
            // a value looked up by key.
            BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString());

            _notificationLabel = new CustomControls.CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources[LightBackgroundPrimaryMediumLabelStyle],
                Margin = new Thickness(5,0,0,0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            _timeLabel = new CustomControls.CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources[LightBackgroundPrimaryMediumLabelStyle],
                Margin = new Thickness(5,0,0,0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            _noNotificationsLabel = new CustomControls.CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources[LightBackgroundPrimaryMediumLabelStyle],
                Margin = new Thickness(5,0,0,0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            _recieveNotificationSwitch = new Switch
            {
                Style = (Style)Application.Current.Resources["defaultToggleStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            _minuteSwitch = new Switch
            {
                Style = (Style)Application.Current.Resources["defaultToggleStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            _noNotificationSwitch = new Switch
            {
                Style = (Style)Application.Current.Resources["defaultToggleStyle"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // Each toggle saves the new state at once, with no separate save step; this includes
            // OnAppearing setting IsToggled to a different value, which raises Toggled.
            _recieveNotificationSwitch.Toggled += (sender, e) => SaveSwitchState(ReceiveNotificationPreferenceKey, e.Value);
            _minuteSwitch.Toggled += (sender, e) => SaveSwitchState(MinutePreferenceKey, e.Value);
            _noNotificationSwitch.Toggled += (sender, e) => SaveSwitchState(NoNotificationPreferenceKey, e.Value);

            //Set grid row and column definations
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)}
                }
            };

            // Icons go in column 0, labels in the star-sized column 1 that takes the spare width,
            // and switches in the auto-sized column 2.
            var receiveNotificationIcon = InitializeImageView("TalmeDor.UK.Images.Notification_Icon.svg");
            var timeIcon = InitializeImageView("TalmeDor.UK.Images.Time_Icon.svg");
            var nightIcon = InitializeImageView("TalmeDor.UK.Images.Night_Icon.svg");


            // Only rows 0, 2 and 4 are filled; rows 1 and 3 hold no child and are auto-sized.
            grid.Children.Add(receiveNotificationIcon, 0, 0);
            grid.Children.Add(_notificationLabel, 1, 0);
            grid.Children.Add(_recieveNotificationSwitch, 2, 0);

            grid.Children.Add(timeIcon, 0, 2);
            grid.Children.Add(_timeLabel, 1, 2);
            grid.Children.Add(_minuteSwitch, 2, 2);

            grid.Children.Add(nightIcon, 0, 4);
            grid.Children.Add(_noNotificationsLabel, 1, 4);
            grid.Children.Add(_noNotificationSwitch, 2, 4);

            Content = grid;
            
        }

        /// <summary>
        /// Called when [appearing].
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            App.ShowBusyIndicator = true;
            // The footer is hidden here and shown again in OnDisappearing, so the two must stay
            // paired.
            MasterPage.Instance.ShowFooter = false;
            // This colour is read before NotificationSettingsGroup is fetched on the next line, so
            // it cannot come from that group.
            BackgroundColor = Color.FromHex(GetResourceValueByKey(LightBackgroundSecondaryHighlightColor));

            // The page title and label texts are set only after this group has loaded.
            await GetResourceGroupsAsync(NotificationSettingsGroup);
            await MasterPage.Instance.SetPageTitle(GetResourceValueByKey(NotificationSettingsPageTitleKey));
            _notificationLabel.Text = GetResourceValueByKey(RecieveNotificationLabelTextKey);
            _timeLabel.Text = GetResourceValueByKey(NotificationSettingsTimeLabelTextKey);
            _noNotificationsLabel.Text = GetResourceValueByKey(NoNotificationsTextKey);
            // Switch states are restored after the texts; a value that differs from the current
            // one raises Toggled, which saves that same value back.
            _recieveNotificationSwitch.IsToggled = GetSwitchState(ReceiveNotificationPreferenceKey);
            _minuteSwitch.IsToggled = GetSwitchState(MinutePreferenceKey);
            _noNotificationSwitch.IsToggled = GetSwitchState(NoNotificationPreferenceKey);
            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Called when [disappearing].
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MasterPage.Instance.ShowFooter = true;
        }

        /// <summary>
        /// Saves the state of a switch as a user preference.
        /// </summary>
        /// <param name="key">The preference key of the switch.</param>
        /// <param name="isToggled">Whether the switch is on.</param>
        private void SaveSwitchState(string key, bool isToggled)
        {
            // The bool is stored as text through bool.ToString, giving "True" or "False", which
            // GetSwitchState compares against.
            new UserPreferencesService().SaveUserPreference(new UserPreferencesModel { Key = key, Value = isToggled.ToString() });
        }

        /// <summary>
        /// Gets the saved state of a switch; a switch never saved is off.
        /// </summary>
        /// <param name="key">The preference key of the switch.</param>
        /// <returns>Returns true when the switch was saved on</returns>
        private bool GetSwitchState(string key)
        {
            // Only an exact "True" reads as on: a saved false yields "False", and any other stored
            // text also reads as off.
            return new UserPreferencesService().GetPreferencesByKey(key).Value == bool.TrueString;
        }

        /// <summary>
        /// Initializes the image view.
        /// </summary>
        /// <param name="svgPath">The SVG path.</param>
        /// <returns>Returns image view object</returns>
        public CYVIVANSvgImageView InitializeImageView(string svgPath)
        {
            // Returns a square icon of VsmallImage by VsmallImage in the primary SVG colour,
            // aligned to the start of its grid cell.
            return new CYVIVANSvgImageView(svgPath, VsmallImage, VsmallImage, SvgImageColor.Primary)
            {
                HorizontalOptions = LayoutOptions.Start
            };
        }

        /// <summary>
        /// create separator line
        /// </summary>
        public static BoxView CreateSeperatorLine()
        {
            // Returns a half-opacity line as wide as the stored screen width, which is 0 when the
            // key is missing, centred horizontally.
            return new BoxView
            {
                Style = (Style)(Application.Current.Resources[LightBackgroundSeparatorStyle]),
                Opacity = 0.5,
                WidthRequest = Preferences.Get(Key_ScreenWidth, default(double)),
                HorizontalOptions = LayoutOptions.Center
            };
        }
    }
}
