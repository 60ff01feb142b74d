using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;

namespace TalmeDor.UK
{
    /// <summary>
    /// This class is responsible for providing validation logic for CYVIVANEntry control.
    /// </summary>
    public class EntryValidationBehavior : Behavior<CYVIVANEntry>
    {
        #region Attributes

        /// <summary>
        /// These properties are per instance, like those of the editor and numeric behaviours.
        /// </summary>
        private readonly BindableProperty ValidationErrorColorPropertyKey = BindableProperty.Create("ValidationErrorColor", typeof(Color), typeof(EntryValidationBehavior), Color.Transparent, BindingMode.OneWay);

        private readonly BindableProperty IsValidPropertyKey = BindableProperty.Create("IsValid", typeof(bool), typeof(EntryValidationBehavior), true, BindingMode.TwoWay);

        /// <summary>
        /// True until the entry has been checked, so an untouched required field reads as invalid.
        /// </summary>
        private readonly BindableProperty IsNotValidPropertyKey = BindableProperty.Create("IsNotValid", typeof(bool), typeof(EntryValidationBehavior), true, BindingMode.OneWay);

        private readonly BindableProperty ValidationErrorPropertyKey = BindableProperty.Create("ValidationError", typeof(string), typeof(EntryValidationBehavior), string.Empty, BindingMode.OneWay);

        #endregion

        #region Properties

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidPropertyKey); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        public bool IsNotValid
        {
            get { return (bool)GetValue(IsNotValidPropertyKey); }
            private set { SetValue(IsNotValidPropertyKey, value); }
        }

        public string ValidationError
        {
            get { return (string)GetValue(ValidationErrorPropertyKey); }
            set { SetValue(ValidationErrorPropertyKey, value); }
        }

        public Color ValidationErrorColor
        {
            get { return (Color)GetValue(ValidationErrorColorPropertyKey); }
            set { SetValue(ValidationErrorColorPropertyKey, value); }
        }

        #endregion

        #region PrivateAndProtectedMembers

        protected override void OnAttachedTo(CYVIVANEntry entry)
        {
            entry.Focused += OnEntryFocused;
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(CYVIVANEntry entry)
        {
            entry.Focused -= OnEntryFocused;
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            ValidateControl(sender);
        }

        void OnEntryFocused(object sender, FocusEventArgs e)
        {
            ValidateControl(sender);
        }

        /// <summary>
        /// This method validates the CYVIVANEntry control
        /// </summary>
        /// <param name="sender">Sender</param>
        public void ValidateControl(object sender)
        {
            IsValid = ValidateControl((CYVIVANEntry)sender);
            IsNotValid = !IsValid;
            if (IsValid)
            {
                ValidationError = string.Empty;
            }
        }

        /// <summary>
        /// Checks the rules in list order; the first failing rule sets ValidationError ({0} becomes
        /// the ClassId, and for a minimum length {1} the length) and stops. Optional rules accept
        /// empty text, which only a required rule rejects.
        /// </summary>
        /// <param name="entry">entry</param>
        /// <returns>true when valid</returns>
        bool ValidateControl(CYVIVANEntry entry)
        {
            string text = entry.Text;
            for (int i = 0; i < entry.Validations.Count; i++)
            {
                bool result = true;
                switch (entry.Validations[i].Key)
                {
                    case Enums.ValidationType.IsRequired:
                        result = !string.IsNullOrWhiteSpace(text);
                        break;

                    case Enums.ValidationType.ValidationRegxString:
                        try
                        {
                            // A timeout counts as a pass, as in the editor's check.
                            result = string.IsNullOrWhiteSpace(text) || string.IsNullOrWhiteSpace(entry.Pattern) || Regex.IsMatch(text, entry.Pattern, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                        }
                        catch (RegexMatchTimeoutException)
                        {
                            result = true;
                        }
                        break;

                    case Enums.ValidationType.MinimumLength:
                        // The minimum length is read from StyleId.
                        result = string.IsNullOrWhiteSpace(text) || text.Length >= Convert.ToInt16(entry.StyleId);
                        break;

                    case Enums.ValidationType.ValidationRange:
                        // Range is "min-max", both ends inclusive, read with en-US rules after a
                        // comma becomes a point; text that is not a number fails.
                        if (!string.IsNullOrWhiteSpace(text) && !string.IsNullOrWhiteSpace(entry.Range))
                        {
                            var culture = CultureInfo.GetCultureInfo("en-US");
                            string[] range = entry.Range.Split('-');
                            result = double.TryParse(text.Replace(',', '.'), NumberStyles.Float, culture, out double value)
                                && value >= Convert.ToDouble(range[0], culture) && value <= Convert.ToDouble(range[1], culture);
                        }
                        break;
                }

                if (!result)
                {
                    string message = entry.Validations[i].Value ?? string.Empty;
                    if (entry.Validations[i].Key == Enums.ValidationType.MinimumLength)
                    {
                        message = message.Replace("{1}", " " + entry.StyleId);
                    }
                    ValidationError = message.Replace("{0}", entry.ClassId);
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
