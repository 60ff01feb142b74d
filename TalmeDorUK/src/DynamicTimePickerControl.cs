/*
 * Renders a time question as a time picker in a frame, with the same placeholder fallback, prefill
 * and validation wrapping as the date control. _isTimeSet records whether a time was prefilled or
 * the picker's Time property changed, so an untouched picker yields an empty answer instead of its
 * default time. A set time is added to today's date, converted from local time to UTC and returned
 * as a 24-hour HH:mm string.
 */
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DynamicTimePickerControl : IDynamicPageControl
    {
        CYVIVANTimePicker _timePicker;
        string _controlname;
        bool _isTimeSet;

        /// <summary>
        /// Until a time is prefilled or picked, an empty answer is returned.
        /// </summary>
        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            if (!_isTimeSet)
            {
                return new KeyValuePair<string, string>(_controlname, string.Empty);
            }

            // For example, 14:30 picked on a device one hour ahead of UTC is returned as "13:30".
            var value = DateTime.Today.Add(_timePicker.Time);
            value = value.ToUniversalTime();
            return new KeyValuePair<string, string>(_controlname, value.ToString("HH:mm"));
        }

        public View RenderControl(ControlModel control)
        {
            _controlname = control.Name;
            Frame timePickerFrame = new Frame { Style = (Style)Application.Current.Resources["dynamicFrameControlStyle"], VerticalOptions = LayoutOptions.Start, Margin = new Thickness
            (0, 15, 0, 0) };

            _timePicker = new CYVIVANTimePicker
            {
                Style = (Style)Application.Current.Resources["primaryTimePickerStyle"],
                BackgroundColor = Color.Transparent,
                Placeholder = string.IsNullOrWhiteSpace(control.Placeholder) ? control.Format : control.Placeholder,
                Format = control.Format,
                Pattern = control.ValidationRegxString,
                Range = control.ValidationRange,
                Validations = new DynamicValidations().AddValidations(control)
            };

            if (!string.IsNullOrWhiteSpace(control.Placeholder))
                _timePicker.Placeholder = control.Placeholder;

            else if (!string.IsNullOrWhiteSpace(control.Format))
                _timePicker.Placeholder = control.Format;

            else
            {
                // With no placeholder and no format, a 12-hour layout with an AM/PM marker is used
                // for both.
                _timePicker.Placeholder = "hh:mm tt";
                _timePicker.Format = "hh:mm tt";
            }
            // A time the user picks marks the answer as set; a prefilled time sets it below.
            _timePicker.PropertyChanged += (sender, e) => _isTimeSet |= e.PropertyName == TimePicker.TimeProperty.PropertyName;




            // Only the time of day is kept from the parsed value; its date part is dropped.
            if (!string.IsNullOrWhiteSpace(control.QuestionValue) && DateTime.TryParse(control.QuestionValue, out DateTime dateTime))
            {
                this._timePicker.Time = dateTime.TimeOfDay;
                // Set here too, since a prefilled midnight does not change Time.
                _isTimeSet = true;
                this._timePicker.Placeholder = dateTime.ToString(this._timePicker.Format);

                if (!string.IsNullOrWhiteSpace(control.QuestionValue))
                    this._timePicker.TextColor = _timePicker.FontEnabledColor;
            }

            timePickerFrame.Content = _timePicker;


            View view;

            // As with the date control, validations wrap the frame in a layout with an error label
            // bound to the behavior.
            if (_timePicker.Validations.Count > 0)
            {
                view = _timePicker;
                view = new DynamicValidations().ApplyBehavior(ref view, new TimePickerValidationBehavior(), timePickerFrame);
            }
            else
                view = timePickerFrame;

            return view;
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new NotImplementedException();
        }
    }
}
