using System.Collections.Generic;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Entry carrying its validation rules (read by EntryValidationBehavior) and the border and
    /// colour settings the platform renderer draws: a rectangle border, or a bottom line whose
    /// colour follows focus.
    /// </summary>
    public class CYVIVANEntry : Entry
    {
        #region Bindable Properties
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CYVIVANEntry), Color.Default);
        public static readonly BindableProperty BorderTypeProperty = BindableProperty.Create(nameof(BorderType), typeof(string), typeof(CYVIVANEntry), string.Empty);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(CYVIVANEntry), 0);
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(float), typeof(CYVIVANEntry), 0f);
        public static readonly BindableProperty HasBorderProperty = BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(CYVIVANEntry), false);
        public static readonly BindableProperty PlaceholderTextColorProperty = BindableProperty.Create(nameof(PlaceholderTextColor), typeof(Color), typeof(CYVIVANEntry), Color.Default);
        public static readonly BindableProperty EntryDisableTextColorProperty = BindableProperty.Create(nameof(EntryDisableTextColor), typeof(Color), typeof(CYVIVANEntry), Color.Default);
        public static readonly BindableProperty EntryFocusColorProperty = BindableProperty.Create(nameof(EntryFocusColor), typeof(Color), typeof(CYVIVANEntry), default(Color));
        public static readonly BindableProperty EntryUnFocusColorProperty = BindableProperty.Create(nameof(EntryUnFocusColor), typeof(Color), typeof(CYVIVANEntry), default(Color));
        #endregion

        #region Validation
        /// <summary>
        /// Regular expression the text must match under a pattern rule.
        /// </summary>
        public string Pattern { get; set; }

        /// <summary>
        /// "min-max" bounds read by range rules.
        /// </summary>
        public string Range { get; set; }

        /// <summary>
        /// Rules in the order they are checked, each with its error message.
        /// </summary>
        public List<KeyValuePair<ValidationType, string>> Validations { get; set; } = new List<KeyValuePair<ValidationType, string>>();

        /// <summary>
        /// Whether the numeric keyboard accepts a decimal point.
        /// </summary>
        public bool IsDecimal { get; set; }
        #endregion

        #region Properties
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        /// <summary>
        /// "Rectangle" or "Line"; any other value leaves the platform's own background.
        /// </summary>
        public string BorderType
        {
            get { return (string)GetValue(BorderTypeProperty); }
            set { SetValue(BorderTypeProperty, value); }
        }

        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public float BorderRadius
        {
            get { return (float)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        public Color PlaceholderTextColor
        {
            get { return (Color)GetValue(PlaceholderTextColorProperty); }
            set { SetValue(PlaceholderTextColorProperty, value); }
        }

        public Color EntryDisableTextColor
        {
            get { return (Color)GetValue(EntryDisableTextColorProperty); }
            set { SetValue(EntryDisableTextColorProperty, value); }
        }

        public Color EntryFocusColor
        {
            get { return (Color)GetValue(EntryFocusColorProperty); }
            set { SetValue(EntryFocusColorProperty, value); }
        }

        public Color EntryUnFocusColor
        {
            get { return (Color)GetValue(EntryUnFocusColorProperty); }
            set { SetValue(EntryUnFocusColorProperty, value); }
        }

        /// <summary>
        /// Horizontal text alignment under its older name.
        /// </summary>
        public TextAlignment XAlign
        {
            get { return HorizontalTextAlignment; }
            set { HorizontalTextAlignment = value; }
        }
        #endregion
    }
}
