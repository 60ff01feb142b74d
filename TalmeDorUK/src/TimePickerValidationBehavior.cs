/*
 * Validates a time picker whenever it gains focus or its Time property changes, checking its
 * required rule and its time-range rule. The outcome is published as the read-only bindable
 * properties IsNotValid and ValidationError, which only this behavior can set. Rules are checked
 * in order, and the first failing one supplies the error message.
 */
using System;
using System.Linq;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class TimePickerValidationBehavior : Behavior<CYVIVANTimePicker>
    {
        private static readonly BindablePropertyKey IsNotValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsNotValid), typeof(bool), typeof(TimePickerValidationBehavior), true);

        public static readonly BindableProperty IsNotValidProperty = IsNotValidPropertyKey.BindableProperty;

        public bool IsNotValid
        {
            get => (bool)GetValue(IsNotValidProperty);
            private set => SetValue(IsNotValidPropertyKey, value);
        }

        private static readonly BindablePropertyKey ValidationErrorPropertyKey =
            BindableProperty.CreateReadOnly(nameof(ValidationError), typeof(string), typeof(TimePickerValidationBehavior), string.Empty);

        public static readonly BindableProperty ValidationErrorProperty = ValidationErrorPropertyKey.BindableProperty;

        public string ValidationError
        {
            get => (string)GetValue(ValidationErrorProperty);
            private set => SetValue(ValidationErrorPropertyKey, value);
        }

        protected override void OnAttachedTo(CYVIVANTimePicker timePicker)
        {
            timePicker.Focused += OnTimePickerFocused;
            // PropertyChanged fires for every property, so OnTimePickerTimeChanged filters it down
            // to Time.
            timePicker.PropertyChanged += OnTimePickerTimeChanged;

            base.OnAttachedTo(timePicker);
        }

        protected override void OnDetachingFrom(CYVIVANTimePicker timePicker)
        {
            timePicker.Focused -= OnTimePickerFocused;
            timePicker.PropertyChanged -= OnTimePickerTimeChanged;

            base.OnDetachingFrom(timePicker);
        }

        void OnTimePickerFocused(object sender, FocusEventArgs e)
        {
            ValidateControl(sender);
        }

        void OnTimePickerTimeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                ValidateControl(sender);
            }
        }

        void ValidateControl(object sender)
        {
            // The error message is set inside the inner method on failure and cleared here only on
            // success.
            IsNotValid = ValidateControl((CYVIVANTimePicker)sender);

            if (!IsNotValid)
            {
                ValidationError = string.Empty;
            }
        }

        private bool ValidateControl(CYVIVANTimePicker timePicker)
        {
            bool validationResult = false;
            // The first rule that fails stores its message and returns true. When the collection
            // is empty or every rule passes, the result is false, meaning valid.
            for (int i = 0; i < timePicker.Validations.Count; i++)
            {
                switch (timePicker.Validations.ToList()[i].Key)
                {
                    case Enums.ValidationType.IsRequired:
                        // A time equal to the time of day parsed from the midnight string counts
                        // as missing. This also applies when the user deliberately picks midnight.
                        validationResult = timePicker.Time == (Convert.ToDateTime("00:00 AM")).TimeOfDay;
                        break;

                    case Enums.ValidationType.ValidationRange:
                        // Range is expected as two times joined by '-', for example "08:00-17:00".
                        // A time of 07:30 fails, while 08:00 and 17:00 pass because the bounds are
                        // inclusive.
                        var timeRange = timePicker.Range.Split(new char[] { '-' });
                        try
                        {
                            validationResult = timePicker.Time < Convert.ToDateTime(timeRange[0]).TimeOfDay || timePicker.Time > Convert.ToDateTime(timeRange[1]).TimeOfDay;
                        }
                        catch
                        {
                            // A range part that Convert.ToDateTime cannot parse, or a range with
                            // no second part, ends here and counts as a failure.
                            validationResult = true;
                        }
                        break;

                    default:
                        // Any other rule type passes here and never stops the loop.
                        validationResult = false;
                        break;
                }

                if (validationResult)
                {
                    ValidationError = timePicker.Validations.ToList()[i].Value;
                    return validationResult;
                }
            }
            return validationResult;
        }
    }
}
