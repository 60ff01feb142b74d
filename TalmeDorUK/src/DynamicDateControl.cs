/*
 * Renders a date question from a ControlModel as a date picker inside a frame, and reads the
 * chosen date back under the control's name. RenderControl must run first, because it stores the
 * name and creates the picker that GetControlNameAndValue reads; calling the getter earlier throws
 * NullReferenceException. The placeholder and display format fall back through the model's
 * Placeholder and Format, and a parsable QuestionValue prefills the date. When the model yields
 * any validations, DynamicValidations wraps the frame together with an error label; otherwise the
 * bare frame is returned.
 */
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DynamicDateControl : IDynamicPageControl
    {
        private CYVIVANDatePicker _datePicker;
        private string _controlname;
        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            // The answer always uses month-first MM/dd/yyyy with the invariant culture, whatever
            // display Format the picker shows. A picker showing day-first dd/MM therefore returns
            // the same day with the day and month fields swapped in order.
            DateTime dateTime = _datePicker.Date;
            string requiredFormat = "MM/dd/yyyy";
            string convertDate = dateTime.ToString(requiredFormat, CultureInfo.InvariantCulture);
            return new KeyValuePair<string, string>(_controlname, convertDate);
        }

        public View RenderControl(ControlModel control)
        {
            _controlname = control.Name;

            Frame dataRecordingFrame = new Frame { Style = (Style)Application.Current.Resources["dynamicFrameControlStyle"], VerticalOptions = LayoutOptions.Start, Margin = new Thickness
            (0, 15, 0, 0) };

            this._datePicker = new CYVIVANDatePicker
            {
                Style = (Style)Application.Current.Resources["primaryDatePickerStyle"],
                BackgroundColor = Color.Transparent,
                Placeholder = string.IsNullOrWhiteSpace(control.Placeholder) ? control.Format : control.Placeholder,
                Format = control.Format,
                Pattern = control.ValidationRegxString,
                Range = control.ValidationRange,
                Validations = new DynamicValidations().AddValidations(control)
            };

            // Placeholder falls back from Placeholder to Format; only when both are blank does the
            // display format default to "dd/MM/yyyy".
            if (!string.IsNullOrWhiteSpace(control.Placeholder))
                _datePicker.Placeholder = control.Placeholder;

            else if (!string.IsNullOrWhiteSpace(control.Format))
                _datePicker.Placeholder = control.Format;

            else
            {
                _datePicker.Placeholder = "dd/mm/yyyy";
                _datePicker.Format = "dd/MM/yyyy";
            }

            // DateTime.TryParse uses the current culture, so how a stored value is read depends on
            // the device locale; an unparsable value leaves the picker at its default date. After
            // a successful parse, the placeholder becomes the prefilled date rendered in the
            // picker's display format.
            if (!string.IsNullOrWhiteSpace(control.QuestionValue) && DateTime.TryParse(control.QuestionValue, out DateTime dateTime))
            {
                this._datePicker.Date = dateTime;
                this._datePicker.Placeholder = dateTime.ToString(this._datePicker.Format);

                // The prefilled date gets the picker's FontEnabledColor as its text colour.
                if (!string.IsNullOrWhiteSpace(control.QuestionValue))
                    this._datePicker.TextColor = _datePicker.FontEnabledColor;
            }
          

            dataRecordingFrame.Content = _datePicker;

            View view;

            // With validations, the behavior attaches to the picker itself, while the returned
            // layout shows the frame that contains it, above the error label.
            if (_datePicker.Validations.Count > 0)
            {
                view = _datePicker;
                view = new DynamicValidations().ApplyBehavior(ref view, new DatePickerValidationBehavior(), dataRecordingFrame);
            }
            else
                view = dataRecordingFrame;

            return view;
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new NotImplementedException();
        }
    }

}
