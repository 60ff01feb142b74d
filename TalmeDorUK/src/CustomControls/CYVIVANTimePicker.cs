/*
 * Extends the Forms TimePicker with bindable placeholder, colour, underline and alignment settings
 * for other code to read, plus plain validation settings: a pattern, a range and an ordered list
 * of rule and message pairs. The bindable settings raise change notifications when set; the
 * validation settings do not, so they are meant to be assigned directly in XAML or code.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Time picker with a placeholder shown until a time is given, an optional underline and the
    /// validation rules TimePickerValidationBehavior checks.
    /// </summary>
    public class CYVIVANTimePicker : TimePicker
    {
        #region Bindable Properties
        /// <summary>
        /// Each bindable property is registered once, statically, with this type as owner. The last
        /// argument is the value a picker reports until one is set; for the placeholder that is an
        /// empty string.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CYVIVANTimePicker), string.Empty);
        /// <summary>
        /// Color.Default here and on the next two lines means no colour has been chosen, so the
        /// platform look stays in place until a page sets one.
        /// </summary>
        public static readonly BindableProperty FontEnabledColorProperty = BindableProperty.Create(nameof(FontEnabledColor), typeof(Color), typeof(CYVIVANTimePicker), Color.Default);
        public static readonly BindableProperty FontDisabledColorProperty = BindableProperty.Create(nameof(FontDisabledColor), typeof(Color), typeof(CYVIVANTimePicker), Color.Default);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CYVIVANTimePicker), Color.Default);
        /// <summary>
        /// The underline is off unless a page turns it on.
        /// </summary>
        public static readonly BindableProperty HasUnderlineProperty = BindableProperty.Create(nameof(HasUnderline), typeof(bool), typeof(CYVIVANTimePicker), false);
        /// <summary>
        /// nameof ties the registered name to the property, so renaming TextAllignment renames the
        /// bindable property and any XAML using the old name stops matching.
        /// </summary>
        public static readonly BindableProperty TextAllignmentProperty = BindableProperty.Create(nameof(TextAllignment), typeof(TextAlignment), typeof(CYVIVANTimePicker), TextAlignment.Start);
        #endregion

        #region Validation
        /// <summary>
        /// Pattern, Range and Validations are plain properties, not bindable, so a binding to them
        /// gets no change notification.
        /// </summary>
        public string Pattern { get; set; }

        /// <summary>
        /// "min-max" times read by a range rule.
        /// </summary>
        public string Range { get; set; }

        /// <summary>
        /// The list starts empty, so code looping over it never meets null. It is a list of pairs
        /// rather than a dictionary, so rule order is kept and a rule type may appear more than
        /// once.
        /// </summary>
        public List<KeyValuePair<ValidationType, string>> Validations { get; set; } = new List<KeyValuePair<ValidationType, string>>();
        #endregion

        #region Properties
        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public Color FontEnabledColor
        {
            get { return (Color)GetValue(FontEnabledColorProperty); }
            set { SetValue(FontEnabledColorProperty, value); }
        }

        public Color FontDisabledColor
        {
            get { return (Color)GetValue(FontDisabledColorProperty); }
            set { SetValue(FontDisabledColorProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public bool HasUnderline
        {
            get { return (bool)GetValue(HasUnderlineProperty); }
            set { SetValue(HasUnderlineProperty, value); }
        }

        public TextAlignment TextAllignment
        {
            get { return (TextAlignment)GetValue(TextAllignmentProperty); }
            set { SetValue(TextAllignmentProperty, value); }
        }
        #endregion
    }
}
