/*
 * Renders a date question as a date picker inside a styled frame, and reads the chosen date back
 * as text. RenderControl stores the control name and picker in fields that GetControlNameAndValue
 * reads later, so rendering must come first. The picker's culture comes from the user's language
 * preference. Its placeholder falls back from the given placeholder, to the format, to a fixed
 * pattern. A parseable question value prefills the date. When the control carries validations,
 * DynamicValidations wraps the picker and frame with a date picker validation behavior.
 */
using TalmeDor.UK.CustomControls;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using TalmeDor.UK.Models;
using TalmeDor.UK.BusinessLogic;
using System;

namespace TalmeDor.UK
{
    public class DynamicDatePickerControl : IDynamicPageControl
    {
        CYVIVANDatePicker _datePicker;
        string _controlName;

        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            // NullableDate separates an unanswered picker from one that only shows its default
            // Date, so an unanswered picker reports an empty string. An answered one is always
            // formatted as "MMM d, yyyy", whatever Format the picker displays with.
            if (_datePicker.NullableDate.HasValue)
                return new KeyValuePair<string, string>(_controlName, _datePicker.Date.ToString("MMM d, yyyy"));
            else
                return new KeyValuePair<string, string>(_controlName, string.Empty);
        }

        public View RenderControl(ControlModel control)
        {
            _controlName = control.Name;
            var frame = new Frame
            {
                Style = (Style)Application.Current.Resources["dynamicFrameControlStyle"],
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 15, 0, 0)
            };

            _datePicker = new CYVIVANDatePicker
            {
                Style = (Style)Application.Current.Resources["datePickerStyle"],
                BackgroundColor = Color.Transparent,
                Format = control.Format,
                Pattern = control.ValidationRegxString,
                Range = control.ValidationRange,
                FontDisabledColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString()),
                Validations = new DynamicValidations().AddValidations(control),
                IsEnabled = !control.IsReadOnly
            };

            // The culture name is read from the "UserPrefLanguage" preference, and the CultureInfo
            // constructor throws if that value is not a valid culture name.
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
                // The default pattern is used as both placeholder and format only when neither a
                // placeholder nor a format was supplied.
                _datePicker.Placeholder = "MMM d, yyyy";
                _datePicker.Format = "MMM d, yyyy";
            }

            DateTime questionValue;
            // Only a QuestionValue that DateTime.TryParse accepts prefills the picker, and .Date
            // drops its time of day. Setting NullableDate marks the answer as present for
            // GetControlNameAndValue, and the text switches to the enabled colour.
            if (DateTime.TryParse(control.QuestionValue, out questionValue))
            {
                _datePicker.Date = questionValue.Date;
                if (!string.IsNullOrWhiteSpace(control.QuestionValue))
                {
                    _datePicker.NullableDate = _datePicker.Date;
                    _datePicker.TextColor = _datePicker.FontEnabledColor;
                }
            }

            frame.Content = _datePicker;
            // With validations, the picker itself gets the behavior and the frame is handed to
            // ApplyBehavior as its container. Otherwise the bare frame is returned.
            if (_datePicker.Validations.Count > 0)
            {
                View result = _datePicker;
                return new DynamicValidations().ApplyBehavior(ref result, new DatePickerValidationBehavior(), frame);
            }
            else
            {
                return frame;
            }
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new NotImplementedException();
        }
    }
}
