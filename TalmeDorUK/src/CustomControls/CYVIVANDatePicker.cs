/*
 * Extends the platform DatePicker with a nullable value and settings for display and validation.
 * NullableDate is the value the app reads. Setting it to a date copies that date into the base
 * Date through OnNullableDateChanged, while setting it to null leaves Date as it was. The class
 * hides the base DateSelected behind its own event, forwards the base event to it, and lets
 * outside code raise it through InvokeDateSelected. OnPropertyChanged records the first non-blank
 * Format in _originalFormat.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Date picker that can hold no date: NullableDate stays null until a date is confirmed, and
    /// the Placeholder shows meanwhile. The platform dialog confirms with AssignDateValue, clears
    /// with CleanDate and reports either through DateSelected (ClassId tells "Done" from "Clear").
    /// </summary>
    public class CYVIVANDatePicker : DatePicker
    {
        #region Bindable Properties
        /// <summary>
        /// The default of null means a new picker holds no value, even though the base Date always
        /// holds some DateTime.
        /// </summary>
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(CYVIVANDatePicker), null, propertyChanged: OnNullableDateChanged);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CYVIVANDatePicker), string.Empty);
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(CYVIVANDatePicker), Color.Default);
        public static readonly BindableProperty FontEnabledColorProperty = BindableProperty.Create(nameof(FontEnabledColor), typeof(Color), typeof(CYVIVANDatePicker), Color.Default);
        public static readonly BindableProperty FontDisabledColorProperty = BindableProperty.Create(nameof(FontDisabledColor), typeof(Color), typeof(CYVIVANDatePicker), Color.Default);
        public static readonly BindableProperty DateBackgroundColorProperty = BindableProperty.Create(nameof(DateBackgroundColor), typeof(Color), typeof(CYVIVANDatePicker), Color.Default);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CYVIVANDatePicker), Color.Default);
        public static readonly BindableProperty HasUnderlineProperty = BindableProperty.Create(nameof(HasUnderline), typeof(bool), typeof(CYVIVANDatePicker), false);
        /// <summary>
        /// CultureInfo.CurrentCulture is read once, when this static field is created, and is
        /// shared by every instance, so a later change of the current culture does not reach
        /// pickers that keep the default.
        /// </summary>
        public static readonly BindableProperty CultureProperty = BindableProperty.Create(nameof(Culture), typeof(CultureInfo), typeof(CYVIVANDatePicker), CultureInfo.CurrentCulture);
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(string), typeof(CYVIVANDatePicker), string.Empty);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(CYVIVANDatePicker), TextAlignment.Start);
        #endregion

        /// <summary>
        /// The first format given, which the dialog restores when a date is confirmed.
        /// </summary>
        public string _originalFormat;

        /// <summary>
        /// Raised when the date changes and when the dialog is confirmed or cleared.
        /// </summary>
        public new event EventHandler<DateChangedEventArgs> DateSelected;

        /// <summary>
        /// Forwarding the base event under this class's own DateSelected gives listeners a single
        /// event for both base changes and InvokeDateSelected; the sender becomes this picker.
        /// </summary>
        public CYVIVANDatePicker()
        {
            // The event arguments are passed on unchanged, so their old and new dates are the ones
            // the base reported.
            base.DateSelected += (sender, e) => DateSelected?.Invoke(this, e);
        }

        #region Validation
        public string Pattern { get; set; }

        /// <summary>
        /// "min-max" dates read by a date range rule.
        /// </summary>
        public string Range { get; set; }

        /// <summary>
        /// Starts as an empty list, so code reading it can loop over it without first checking for
        /// null.
        /// </summary>
        public List<KeyValuePair<ValidationType, string>> Validations { get; set; } = new List<KeyValuePair<ValidationType, string>>();
        #endregion

        #region Properties
        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            set { SetValue(NullableDateProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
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

        public Color DateBackgroundColor
        {
            get { return (Color)GetValue(DateBackgroundColorProperty); }
            set { SetValue(DateBackgroundColorProperty, value); }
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

        public CultureInfo Culture
        {
            get { return (CultureInfo)GetValue(CultureProperty); }
            set { SetValue(CultureProperty, value); }
        }

        /// <summary>
        /// Text shown instead of the formatted date when set.
        /// </summary>
        public string FormattedText
        {
            get { return (string)GetValue(FormattedTextProperty); }
            set { SetValue(FormattedTextProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Confirms the picked Date as the value.
        /// </summary>
        public void AssignDateValue()
        {
            // Date holds whatever the dialog last set. Copying it makes the value non-null, and
            // OnNullableDateChanged then writes the same date back to Date, which is left
            // unchanged and so raises no base DateSelected.
            NullableDate = Date;
        }

        /// <summary>
        /// Clears the value, so the placeholder shows again.
        /// </summary>
        public void CleanDate()
        {
            // Only NullableDate is cleared and Date keeps the last date, so Date alone cannot show
            // whether a value is set.
            NullableDate = null;
        }

        public void InvokeDateSelected(CYVIVANDatePicker datePicker)
        {
            // Old and new dates are both the current Date, so a handler cannot tell this call from
            // a real change. The sender is the argument, which can be a picker other than this
            // one.
            DateSelected?.Invoke(datePicker, new DateChangedEventArgs(datePicker.Date, datePicker.Date));
        }
        #endregion

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only the first non-blank Format is kept. Example: Format "dd/MM/yyyy" and then "MMM
            // yyyy" leaves _originalFormat as "dd/MM/yyyy", and later changes leave it alone.
            if (propertyName == FormatProperty.PropertyName && _originalFormat == null && !string.IsNullOrWhiteSpace(Format))
            {
                _originalFormat = Format;
            }
        }

        private static void OnNullableDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Pattern matching skips null, so CleanDate leaves Date untouched, while any real date
            // is pushed into the base picker.
            if (newValue is DateTime date)
            {
                ((CYVIVANDatePicker)bindable).Date = date;
            }
        }
    }
}
