using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using TalmeDor.UK.CustomControls;
using Rg.Plugins.Popup.Pages;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// Class for Custom Popup
    /// </summary>
    public class CustomPopup : PopupPage
    {
        #region Controls
        /// <summary>
        /// Property for instruction label
        /// </summary>
        private CYVIVANLabel _instructionLabel;

        /// <summary>
        /// Property for minute label
        /// </summary>
        private CYVIVANLabel _minLabel;

        /// <summary>
        /// Property for time units for minutes
        /// </summary>
        private CYVIVANLabel _minTimeLabel;

        /// <summary>
        /// Property for sec label
        /// </summary>        
        private CYVIVANLabel _secLabel;

        /// <summary>
        /// Property for time units for seconds
        /// </summary>        
        private CYVIVANLabel _secTimeLabel;

        /// <summary>
        /// PrivateReadOnly field variable for disabled login time
        /// </summary>
        private readonly TimeSpan _disableLoginTime;

        /// <summary>
        /// Property for header label
        /// </summary>
        private CYVIVANLabel _headerLabel;

        /// <summary>
        /// Property for heading frame object
        /// </summary>
        private Frame _minuteFrame;

        /// <summary>
        /// Property for heading frame object
        /// </summary>
        private Frame _secondFrame;

        /// <summary>
        /// Property to hold close button visibility
        /// </summary>         
        private bool _showCloseButton;

        /// <summary>
        /// Identifies the countdown that is currently allowed to run
        /// </summary>
        private int _timerVersion;
        #endregion Controls
        /// <summary>
        /// Constructor to initialize PopUp
        /// </summary>
        /// <param name="disabledLoginHeader">Represents disabled login header label</param>
        /// <param name="loginAttemptExceeded">Represents attempts exceeded label</param>
        /// <param name="disableLoginTime">Represents disable time</param>
        /// <param name="minuteLabel">Represents minute label</param>
        /// <param name="secondLabel">Represents second label</param>
        /// <param name="showCloseButton">Represents close button visibility</param>
        /// <param name="closeButtonText">Represents close button text</param>
        public CustomPopup(string disabledLoginHeader, string loginAttemptExceeded, TimeSpan disableLoginTime, string minuteLabel, string secondLabel, bool showCloseButton, string closeButtonText)
        {
            // The close button's visibility is fixed at construction.
            _showCloseButton = showCloseButton;
            // Tapping outside the popup does not dismiss it, so the countdown can only end through
            // the timer or the optional close button.
            CloseWhenBackgroundIsClicked = false;
            _disableLoginTime = disableLoginTime;

            // The bottom margin under the lock icon depends on the platform.
            CYVIVANSvgImageView svgIcon = new CYVIVANSvgImageView("lock_icon.svg", Enums.SVGImageSize.Large, Enums.SVGImageSize.Large, Enums.SvgImageColor.iconColor, null)
            {
                Margin = new Thickness(0, 0, 0, GenericMethods.GetPlatformSpecificValue(23, 22, 0))
            };

            _instructionLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSecondarySmallLabelStyle"],
                LineBreakMode = LineBreakMode.WordWrap,
                Text = loginAttemptExceeded,
            };

            _headerLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimaryLargeLabelStyle"],
                Text = disabledLoginHeader
            };

            _minLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimaryLargeLabelStyle"],
                FontAttributes = FontAttributes.Bold,
            };

            // The unit captions are each 20% of the stored screen width. They are aligned End and
            // Start so they sit next to each other across the two columns.
            _minTimeLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSecondarySmallLabelStyle"],
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = Preferences.Get("ScreenWidth", 0.0) * 0.2,
                Text = minuteLabel
            };

            _secLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimaryLargeLabelStyle"],
                FontAttributes = FontAttributes.Bold,
            };

            _secTimeLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSecondarySmallLabelStyle"],
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = Preferences.Get("ScreenWidth", 0.0) * 0.2,
                Text = secondLabel
            };

            _minuteFrame = new Frame
            {
                Style = (Style)Application.Current.Resources["customPopupTimerStyle"],
                Content = _minLabel,
                HorizontalOptions = LayoutOptions.End,
            };

            _secondFrame = new Frame
            {
                Style = (Style)Application.Current.Resources["customPopupTimerStyle"],
                Content = _secLabel,
                HorizontalOptions = LayoutOptions.Start,
            };

            //Creating grid and adding all the elements
            var popupGrid = new Grid()
            {
                Style = (Style)Application.Current.Resources["CustomPopupGridStyle"],
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition{ Height = GridLength.Auto },
                    new RowDefinition{ Height = GridLength.Auto },
                    new RowDefinition{ Height = GridLength.Auto },
                    new RowDefinition{ Height = GridLength.Auto },
                    new RowDefinition{ Height = GridLength.Auto },
                    new RowDefinition{ Height = GridLength.Auto },
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions = {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) }
                }
            };
            popupGrid.Children.Add(svgIcon, 0, 1);
            Grid.SetColumnSpan(svgIcon, 2);

            popupGrid.Children.Add(_headerLabel, 0, 2);
            Grid.SetColumnSpan(_headerLabel, 2);

            popupGrid.Children.Add(_instructionLabel, 0, 3);
            Grid.SetColumnSpan(_instructionLabel, 2);

            // Minutes go in column 0 and seconds in column 1, with each frame aligned toward the
            // centre line.
            popupGrid.Children.Add(_minuteFrame, 0, 4);
            popupGrid.Children.Add(_secondFrame, 1, 4);

            popupGrid.Children.Add(_minTimeLabel, 0, 5);
            popupGrid.Children.Add(_secTimeLabel, 1, 5);

            // Without a close button, row 6 has no content and its auto height collapses.
            if (showCloseButton)
            {
                var closeButton = new CYVIVANButton
                {
                    Style = (Style)Application.Current.Resources["secondaryButtonStyle"],
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Text = closeButtonText,
                    Margin = new Thickness(0, 30, 0, 0),
                    WidthRequest = Preferences.Get("ScreenWidth", 0.0) * 0.5
                };
                closeButton.Clicked += CloseButton_Clicked;
                popupGrid.Children.Add(closeButton, 0, 6);
                Grid.SetColumnSpan(closeButton, 2);
            }
            Content = popupGrid;
        }

        /// <summary>
        /// Method to override and start timer when popup is visible
        /// </summary>
        protected override void OnAppearing()
        {
            // The busy indicator is cleared as the popup appears, so it does not cover the
            // countdown.
            App.ShowBusyIndicator = true;
            base.OnAppearing();
            App.ShowBusyIndicator = false;
            // Only the Minutes and Seconds components of the TimeSpan are counted down. For
            // example, 1:05:30 starts at 05:30. The task is discarded because the method completes
            // after starting the timer.
            _ = StartTimer(_disableLoginTime.Minutes, _disableLoginTime.Seconds);
        }

        /// <summary>
        /// Method to close timer and close all popup pages in stack
        /// </summary>
        /// <param name="sender">object of close button</param>
        /// <param name="e">event object</param>
        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            // The labels show 00:00 before the popups are dismissed.
            _minLabel.Text = "00";
            _secLabel.Text = "00";
            _timerVersion++;
            Navigation.PopAllPopupAsync();
        }

        /// <summary>
        /// Method to Start timer and close popup on timeout
        /// </summary>
        /// <param name="minutes">Mintue value</param>
        /// <param name="seconds">Second value</param>
        private async Task StartTimer(int minutes, int seconds)
        {
            // Values use two digits, so 5 minutes displays as "05".
            _minLabel.Text = minutes.ToString("00");
            _secLabel.Text = seconds.ToString("00");

            // The callback runs once a second. Returning true keeps it running and returning false
            // stops it.
            int version = ++_timerVersion;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (version != _timerVersion)
                {
                    return false;
                }
                // While seconds remain, only the seconds label counts down. For example, 02:10
                // becomes 02:09.
                if (seconds >= 1)
                {
                    seconds = seconds - 1;
                    _secLabel.Text = seconds.ToString("00");
                }
                else if (minutes >= 1 && seconds < 1)
                {
                    // When seconds reach zero and minutes remain, the countdown wraps. For
                    // example, 02:00 becomes 01:59.
                    seconds = 59;
                    minutes = minutes - 1;
                    _minLabel.Text = minutes.ToString("00");
                    _secLabel.Text = seconds.ToString("00");
                }
                else if (minutes == 0 && seconds == 0)
                {
                    // At 00:00 every popup on the stack is closed and the timer stops. A starting
                    // value of 00:00 closes the popup after the first tick.
                    Navigation.PopAllPopupAsync();
                    return false;
                }
                return true; // True = Repeat again, False = Stop the timer
            });
        }
    }
}
