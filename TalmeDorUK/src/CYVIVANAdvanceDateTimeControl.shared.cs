/*
 * Builds the date-time control's pickers when ControlType is set and handles selection, validation
 * and the header. The ControlType setter creates a date picker, a time picker or both side by side
 * in grid row 1. It must run before the format, style, enable and value setters and before
 * ApplyResourceValue, because they all expect the pickers to exist. Each date selection copies the
 * picked date into NullableDate, which ValidateControl checks for required fields, and then raises
 * OnDateSelectedValueChanged. RenderHeader adds the label row on top when HasHeader is set.
 */
using System;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// CYVIVANAdvanceDateTimeControl class
    /// </summary>
    public partial class CYVIVANAdvanceDateTimeControl : CYVIVANBaseAdvanceContentView
    {
        #region Private Fields

        Grid _mainLayout;
        CYVIVANDatePicker _datePicker;
        CYVIVANTimePicker _timePicker;
        CYVIVANLabel _headerLabel, _errorLabel;
        /// <summary>
        /// The usable width is the stored screen width minus the layout padding on both sides: 400
        /// with a padding of 16 gives 368. The date picker takes all of it in Date mode and 44
        /// percent in DateTime mode.
        /// </summary>
        double _screenWidth = Preferences.Get("ScreenWidth", 0.0) - Convert.ToDouble(Application.Current.Resources["MAIN_LAYOUT_PADDING"]) * 2;
        DateTimeType _controlType;
        /// <summary>
        /// RenderHeader reads this flag, so a false value must be set before the resource values
        /// are applied.
        /// </summary>
        bool _hasHeader = true;
        #endregion

        #region Events
        /// <summary>
        /// Occurs when selected value is changed
        /// </summary>
        public event EventHandler<EventArgs> OnDateSelectedValueChanged;
        #endregion Events

        #region Bindable Properties

        /// <summary>
        /// Set Date
        /// </summary>
        public DateTime SetDate
        {
            set
            {
                _datePicker.Date = value;
                // Mirroring the date into NullableDate makes the required check in ValidateControl
                // count a date set from code as chosen.
                _datePicker.NullableDate = _datePicker.Date;
            }
        }
        /// <summary>
        /// Set Time
        /// </summary>
        public TimeSpan SetTime
        {
            set
            {
                _timePicker.Time = value;
            }
        }
        /// <summary>
        /// Sets the Date IsUnderLine
        /// </summary>
        public bool DateIsUnderLine
        {
            set
            {
                // Only true applies the underline style; false keeps whatever style the picker
                // already has.
                if (value)
                {
                    _datePicker.Style = (Style)Application.Current.Resources["underLineDatepickerStyle"];
                }

            }
        }

        /// <summary>
        /// Sets the Time IsUnderLine
        /// </summary>
        public bool TimeIsUnderLine
        {
            set
            {
                if (value)
                {
                    _timePicker.Style = (Style)Application.Current.Resources["underLineTimePickerStyle"];
                }

            }
        }
        /// <summary>
        /// Sets the Date IsEnabled
        /// </summary>
        public bool IsEnableDate
        {
            set
            {
                // Only false has an effect: it disables the picker and greys its text with the
                // separator colour. True leaves the picker as it is, and nothing happens before
                // ControlType has created the picker.
                if (_datePicker != null && value == false)
                {
                    _datePicker.IsEnabled = value;
                    _datePicker.TextColor = Color.FromHex(Application.Current.Resources["lightBackgroundSeparatorColorString"].ToString());
                }

            }
        }

        /// <summary>
        /// Sets the Time IsEnabled
        /// </summary>
        public bool IsEnableTime
        {

            set
            {
                // Follows the same rule as IsEnableDate, applied to the time picker.
                if (_timePicker != null && value == false)
                {
                    _timePicker.IsEnabled = value;
                    _timePicker.TextColor = Color.FromHex(Application.Current.Resources["lightBackgroundSeparatorColorString"].ToString());
                }
            }
        }

        /// <summary>
        /// Sets the control type
        /// </summary>
        public DateTimeType ControlType
        {
            set
            {
                _controlType = value;
                // Each call creates new pickers and adds them to row 1. Date and Time pickers span
                // both columns, while DateTime mode puts one picker in each column.
                switch (value)
                {
                    case DateTimeType.Date:
                        _datePicker = CreateDatePicker();
                        _datePicker.HorizontalTextAlignment = TextAlignment.Start;
                        _mainLayout.Children.Add(_datePicker, 0, 1);
                        Grid.SetColumnSpan(_datePicker, 2);

                        break;
                    case DateTimeType.Time:
                        _timePicker = CreateTimePicker();
                        _mainLayout.Children.Add(_timePicker, 0, 1);
                        Grid.SetColumnSpan(_timePicker, 2);
                        break;
                    case DateTimeType.DateTime:
                        CreateDateTimePicker();
                        // Narrowing the date picker to 44 percent leaves room for the time picker
                        // in the auto column: a usable width of 368 gives a request of 161.92.
                        _datePicker.WidthRequest = _screenWidth * .44;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// DatePicker DateSelected event handler.
        /// </summary>
        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            var datePicker = sender as CYVIVANDatePicker;
            // Copying the picked date into NullableDate marks it as chosen for the required check;
            // the event is then forwarded with the original sender and arguments.
            _datePicker.NullableDate = datePicker.Date;
            OnDateSelectedValueChanged?.Invoke(sender, e);
        }


        /// <summary>
        /// Date Format Property Setter
        /// </summary>
        public string DateFormat
        {
            set
            {
                // A blank format, or a picker not yet created by ControlType, leaves the current
                // format unchanged.
                if (_datePicker != null && !string.IsNullOrWhiteSpace(value))
                {
                    _datePicker.Format = value;
                }

            }
        }

        /// <summary>
        /// Time Format Property Setter
        /// </summary>
        public string TimeFormat
        {
            set
            {
                // Follows the same rule as DateFormat; otherwise the time picker keeps its default
                // "hh:mm tt".
                if (_timePicker != null && !string.IsNullOrWhiteSpace(value))
                {
                    _timePicker.Format = value;
                }

            }
        }
        /// <summary>
        /// Has Header Property
        /// </summary>

        public bool HasHeader { get => _hasHeader; set => _hasHeader = value; }

        #endregion
        #region Private Methods

        /// <summary>
        /// Validates the control and shows validation error if any
        /// </summary>
        /// <param name="isButtonClick">Flag which indicates whether validation is done while button click or on text change event</param>
        public void ValidateControl(bool isButtonClick = false)
        {
            // Only a required control can fail; it checks the date picker alone, so a control
            // without a date picker (Time mode) passes.
            if (_resourceData.IsRequired)
            {
                if (_datePicker != null && !_datePicker.NullableDate.HasValue)
                {
                    // The message is the IsRequiredKey resource text formatted with the field
                    // label. A HeightRequest of -1 returns the label to automatic sizing.
                    _errorLabel.Text = string.Format(GetResourceValueByKey("IsRequiredKey"), _resourceData.ResourceValue);
                    _errorLabel.IsVisible = true;
                    _errorLabel.HeightRequest = -1;
                    IsValid = false;
                }
                else
                {
                    _errorLabel.Text = string.Empty;
                    _errorLabel.IsVisible = false;
                    // A zero height collapses the hidden label so row 2 takes no space.
                    _errorLabel.HeightRequest = 0;
                    IsValid = true;
                }
            }
            else
            {
                // A field that is not required is always valid, and the error label is left as it
                // is.
                IsValid = true;
            }
        }
        void RenderHeader()
        {
            // When HasHeader is false, no header label is created and the auto-height row 0 stays
            // empty.
            if (HasHeader)
            {
                _headerLabel = new CYVIVANLabel()
                {
                    Style = (Style)Application.Current.Resources["fieldHeaderStyle"]
                };
                _mainLayout?.Children.Add(_headerLabel, 0, 0);
                Grid.SetColumnSpan(_headerLabel, 2);

                var headerText = new FormattedString();
                headerText.Spans.Add(new Span { Text = _resourceData.ResourceValue });
                // The second span is " *" in the error colour for required fields and empty
                // otherwise, so a required field labelled Start reads "Start *".
                headerText.Spans.Add(new Span { TextColor = Color.FromHex(Application.Current.Resources["LightBackgroundErrorTextColorString"].ToString()), Text = _resourceData.IsRequired ? " *" : "" });

                _headerLabel.FormattedText = headerText;
            }

        }

        private CYVIVANDatePicker CreateDatePicker()
        {
            // The method sets the field as well as returning it, so callers may use either. By
            // default the picker takes the full usable width.
            _datePicker = new CYVIVANDatePicker()
            {
                Style = (Style)Application.Current.Resources["datePickerStyle"],
                WidthRequest = _screenWidth,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The handler keeps NullableDate in step with user picks and raises
            // OnDateSelectedValueChanged.
            _datePicker.DateSelected += DatePicker_DateSelected;
            return _datePicker;
        }

        private CYVIVANTimePicker CreateTimePicker()
        {
            // The picker starts at the current time of day in 12-hour format, so 14:05 shows as
            // "02:05 PM".
            _timePicker = new CYVIVANTimePicker()
            {
                Style = (Style)Application.Current.Resources["primaryTimePickerStyle"],
                Time = DateTime.Now.TimeOfDay,
                Format = "hh:mm tt",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            return _timePicker;
        }

        private void CreateDateTimePicker()
        {
            // The date picker sits in column 0, pushed right with right-aligned text, and the time
            // picker sits in column 1, pushed left, so the two meet in the middle.
            _mainLayout.Children.Add(CreateDatePicker(), 0, 1);
            _datePicker.HorizontalOptions = LayoutOptions.EndAndExpand;
            _datePicker.HorizontalTextAlignment = TextAlignment.End;
            _mainLayout.Children.Add(CreateTimePicker(), 1, 1);
            _timePicker.HorizontalOptions = LayoutOptions.StartAndExpand;
        }
        #endregion //Private Methods    
    }
}
