/*
 * Picker that adds bindable colour and border settings. The class only stores these values: it
 * draws nothing itself and has no callback on any of them, so a change is seen only by code that
 * reads the value or listens to PropertyChanged.
 */
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Picker with its own enabled, disabled and placeholder colours and an optional bottom line
    /// border (BorderType "Line").
    /// </summary>
    public class CYVIVANBindablePicker : Picker
    {
        /// <summary>
        /// Every colour here defaults to Color.Default, so a picker that sets none of them carries
        /// no colour of its own.
        /// </summary>
        public static readonly BindableProperty FontEnabledColorProperty = BindableProperty.Create(nameof(FontEnabledColor), typeof(Color), typeof(CYVIVANBindablePicker), Color.Default);
        public static readonly BindableProperty FontDisabledColorProperty = BindableProperty.Create(nameof(FontDisabledColor), typeof(Color), typeof(CYVIVANBindablePicker), Color.Default);
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(CYVIVANBindablePicker), Color.Default);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CYVIVANBindablePicker), Color.Default);
        /// <summary>
        /// BorderType defaults to an empty string, not null, so comparing it with "Line" needs no
        /// null check; any other value asks for no line border.
        /// </summary>
        public static readonly BindableProperty BorderTypeProperty = BindableProperty.Create(nameof(BorderType), typeof(string), typeof(CYVIVANBindablePicker), string.Empty);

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

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public string BorderType
        {
            get { return (string)GetValue(BorderTypeProperty); }
            set { SetValue(BorderTypeProperty, value); }
        }
    }
}
