/*
 * Sets up and reads back the date-time control's pickers. The constructor builds a three-row grid
 * with a hidden error label in the bottom row, and the ControlType setter and RenderHeader fill
 * the upper rows. ApplyResourceValue copies the resource data's placeholder, date range and
 * disabled flag onto the pickers and then renders the header, so ControlType must already have
 * created the pickers. The getters return the pickers' current values.
 */
using System;
using Xamarin.Forms;
using TalmeDor.UK.Models;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK
{
    /// <summary>
    /// CYVIVANAdvanceDateTimeControl class
    /// </summary>
    public partial class CYVIVANAdvanceDateTimeControl
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public CYVIVANAdvanceDateTimeControl()
        {
            // Starts hidden; ValidateControl shows it and restores its height when a required date
            // is missing.
            _errorLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundErrorSmallLeftLabelStyle"],
                Margin = new Thickness(0, 5, 0, 0),
                IsVisible = false
            };
            // Row 0 takes the header, row 1 the pickers and row 2 the error label. In DateTime
            // mode the star column holds the date picker and the auto column the time picker.
            _mainLayout = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, Convert.ToDouble(Application.Current.Resources["MAIN_LAYOUT_PADDING"])),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                }
            };

            _mainLayout.Children.Add(_errorLabel, 0, 2);
            // Spanning both columns lets the error text run under both pickers.
            Grid.SetColumnSpan(_errorLabel, 2);

            Content = _mainLayout;
        }

        /// <summary>
        /// Applies the resource values
        /// </summary>
        protected override void ApplyResourceValue()
        {
            // Time mode has no date picker, so the placeholder and date range apply only when one
            // exists.
            if (_controlType != DateTimeType.Time)
            {
                _datePicker.Placeholder = _resourceData.ResourceValue;

                if (_resourceData.MinimumValue.HasValue)
                {
                    // The offsets count days from this moment, time of day included: a
                    // MinimumValue of -30 allows dates back to 30 days before now.
                    _datePicker.MinimumDate = DateTime.Now.AddDays(_resourceData.MinimumValue.Value);
                }

                if (_resourceData.MaximumValue.HasValue)
                {
                    _datePicker.MaximumDate = DateTime.Now.AddDays(_resourceData.MaximumValue.Value);
                }
            }
            if (_resourceData.IsDisabled)
            {
                // IsEnableDate can only disable, so a disabled resource greys the date picker and
                // leaves any time picker untouched.
                IsEnableDate = false;
            }

            // The header is built after the resource data is read, so it can show the field label
            // and the required asterisk.
            RenderHeader();
        }

        /// <summary>
        /// Gets the date time.
        /// </summary>
        /// <returns>The date time.</returns>
        public DateTime GetDateTime()
        {
            // Takes the calendar day from the date picker and the hours and minutes from the time
            // picker, and drops the seconds: a time of 14:35:50 gives 14:35:00 on the chosen day.
            // Both pickers must exist, and only DateTime mode creates both.
            return new DateTime(_datePicker.Date.Year, _datePicker.Date.Month, _datePicker.Date.Day, _timePicker.Time.Hours, _timePicker.Time.Minutes, 0);
        }

        /// <summary>
        /// Gets the date.
        /// </summary>
        /// <returns>The date.</returns>
        public DateTime GetDate()
        {
            return _datePicker.Date;
        }

        /// <summary>
        /// Gets the nullable date
        /// </summary>
        /// <returns>The Nullable Date.</returns>
        public DateTime? GetNullableDate()
        {
            // NullableDate gets its value from SetDate or from a user selection. ValidateControl
            // treats a missing value as a missing required date.
            return _datePicker.NullableDate;
        }
        /// <summary>
        /// Gets the time.
        /// </summary>
        /// <returns>The time.</returns>
        public TimeSpan GetTime()
        {
            return _timePicker.Time;
        }
        #endregion //Constructor
    }
}
