/*
 * Renders a combined date-and-time question as a date picker and a time picker side by side, and
 * reports them as one UTC timestamp. RenderControl stores both pickers, the control name and the
 * _isTimeSet flag, which GetControlNameAndValue later reads, so rendering must come first. The
 * date half follows the same placeholder, culture and prefill rules as the single date control.
 * The time half uses Format2 and tracks separately whether a time was given. Validation behavior
 * is attached through the date picker, with the grid as its container.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DynamicDateTimePickerControl : IDynamicPageControl
    {
        CYVIVANDatePicker _datePicker;
        CYVIVANTimePicker _timePicker;
        string _controlName;
        /// <summary>
        /// True once a time is prefilled or the picker's Time property changes. Without it, an
        /// untouched time picker would report midnight as a real answer.
        /// </summary>
        bool _isTimeSet;

        public View RenderControl(ControlModel control)
        {
            _controlName = control.Name;
            // The two outer star columns share the leftover width equally, so the auto-sized
            // pickers in columns 1 and 2 sit centred in the row.
            var grid = new Grid
            {
                Style = (Style)Application.Current.Resources["masterPageGridStyle"],
                VerticalOptions = LayoutOptions.Start,
                ColumnSpacing = 5,
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition{Height=GridLength.Star}
                    },
                ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition{Width=new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition{Width=GridLength.Auto},
                        new ColumnDefinition{Width=GridLength.Auto},
                        new ColumnDefinition{Width=new GridLength(1, GridUnitType.Star)}
                    }
            };

            // The width is a fraction of the stored "ScreenWidth" preference, for example 0.4 ×
            // 400 = 160. When the preference is missing it defaults to 0, giving a zero width
            // request.
            _datePicker = new CYVIVANDatePicker
            {
                Style = (Style)Application.Current.Resources["datePickerStyle"],
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 0.4 * Preferences.Get("ScreenWidth", default(double)),
                BackgroundColor = Color.Transparent,
                Format = control.Format,
                Pattern = control.ValidationRegxString,
                Range = control.ValidationRange,
                FontDisabledColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString()),
                Validations = new DynamicValidations().AddValidations(control),
                IsEnabled = !control.IsReadOnly
            };

            // The date picker's culture is taken from the "UserPrefLanguage" preference. An
            // invalid culture name makes the CultureInfo constructor throw.
            _datePicker.Culture = new CultureInfo(new UserPreferencesService().GetPreferencesByKey("UserPrefLanguage").Value);

            if (!string.IsNullOrWhiteSpace(control.Placeholder))
            {
                _datePicker.Placeholder = control.Placeholder;
            }
            else if (!string.IsNullOrWhiteSpace(control.Format))
            {
                _datePicker.Placeholder = control.Format;
            }
            else
            {
                _datePicker.Placeholder = "MMM d, yyyy";
                _datePicker.Format = "MMM d, yyyy";
            }

            DateTime questionValue;
            // A parseable QuestionValue prefills only the date part here; the time part is applied
            // to the time picker further down. Setting NullableDate marks the date as answered.
            if (DateTime.TryParse(control.QuestionValue, out questionValue))
            {
                _datePicker.Date = questionValue.Date;
                if (!string.IsNullOrWhiteSpace(control.QuestionValue))
                {
                    _datePicker.NullableDate = _datePicker.Date;
                    _datePicker.TextColor = _datePicker.FontEnabledColor;
                }
            }
            grid.Children.Add(new Frame
            {
                Style = (Style)Application.Current.Resources["dynamicFrameControlStyle"],
                Margin = new Thickness(0, 15, 0, 0),
                Content = _datePicker
            }, 1, 0);

            // The time picker's width is 0.25 of the stored screen width, for example 100 when the
            // width is 400.
            _timePicker = new CYVIVANTimePicker
            {
                Style = (Style)Application.Current.Resources["primaryTimePickerStyle"],
                WidthRequest = 0.25 * Preferences.Get("ScreenWidth", default(double)),
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = _datePicker.HeightRequest,
                BackgroundColor = Color.Transparent,
                Placeholder = string.IsNullOrWhiteSpace(control.Placeholder) ? control.Format2 : control.Placeholder,
                Format = control.Format2,
                Pattern = control.ValidationRegxString,
                Range = control.ValidationRange,
                Validations = new DynamicValidations().AddValidations(control),
                IsEnabled = !control.IsReadOnly
            };

            // This chain overwrites the placeholder set in the initializer. The "hh:mm tt" default
            // is used as both placeholder and format only when neither Placeholder nor Format2 is
            // given.
            if (!string.IsNullOrWhiteSpace(control.Placeholder))
            {
                _timePicker.Placeholder = control.Placeholder;
            }
            else if (!string.IsNullOrWhiteSpace(control.Format2))
            {
                _timePicker.Placeholder = control.Format2;
            }
            else
            {
                _timePicker.Placeholder = "hh:mm tt";
                _timePicker.Format = "hh:mm tt";
            }
            // A time the user picks marks the answer as set; a prefilled time sets it below.
            _timePicker.PropertyChanged += (sender, e) => _isTimeSet |= e.PropertyName == TimePicker.TimeProperty.PropertyName;

            DateTime questionValue1;
            if (!string.IsNullOrWhiteSpace(control.QuestionValue)
                && DateTime.TryParse(control.QuestionValue, out questionValue1))
            {
                _timePicker.Time = questionValue1.TimeOfDay;
                // Set here too, since a prefilled midnight does not change Time.
                _isTimeSet = true;
                // The placeholder shows the prefilled time in the picker's format. For example,
                // 14:30 under "hh:mm tt" shows as "02:30 PM" in an English culture.
                _timePicker.Placeholder = questionValue1.ToString(_timePicker.Format);
                if (!string.IsNullOrWhiteSpace(control.QuestionValue))
                {
                    _timePicker.TextColor = _timePicker.FontEnabledColor;
                }
            }
            grid.Children.Add(new Frame
            {
                Style = (Style)Application.Current.Resources["dynamicFrameControlStyle"],
                Margin = new Thickness(0, 15, 0, 0),
                Content = _timePicker
            }, 2, 0);

            // Only the date picker is passed to ApplyBehavior, with the whole grid as the
            // container to wrap. Any validations on the time picker get no behavior from this
            // call.
            if (_datePicker.Validations.Count > 0)
            {
                View result = _datePicker;
                return new DynamicValidations().ApplyBehavior(ref result, new DatePickerValidationBehavior(), grid);
            }
            else
            {
                return grid;
            }
        }

        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            // Counts as answered only if a date is set and a time was prefilled or picked.
            return _datePicker.NullableDate != null && _isTimeSet ?
                    new KeyValuePair<string, string>(_controlName, _datePicker.Date.AddTicks(_timePicker.Time.Ticks).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")) :
                    new KeyValuePair<string, string>(_controlName, string.Empty);
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new NotImplementedException();
        }
    }
}
