using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Radio button with a text; its background turns SelectedBackgroundColor while checked.
    /// </summary>
    public class CYVIVANRadioText : View
    {
        #region Bindable Properties
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CYVIVANRadioText), false, BindingMode.TwoWay);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CYVIVANRadioText), string.Empty);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CYVIVANRadioText), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CYVIVANRadioText), 0d, defaultValueCreator: b => Device.GetNamedSize(NamedSize.Default, typeof(Label)));
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(CYVIVANRadioText), Color.Default);
        public static readonly BindableProperty DefaultRadiusProperty = BindableProperty.Create(nameof(DefaultRadius), typeof(double), typeof(CYVIVANRadioText), 0d);
        public static readonly BindableProperty DefaultSizeProperty = BindableProperty.Create(nameof(DefaultSize), typeof(double), typeof(CYVIVANRadioText), 0d);
        public static readonly BindableProperty InnerDefaultSizeProperty = BindableProperty.Create(nameof(InnerDefaultSize), typeof(double), typeof(CYVIVANRadioText), 0d);
        public static readonly BindableProperty InnerDefaultBorderProperty = BindableProperty.Create(nameof(InnerDefaultBorder), typeof(double), typeof(CYVIVANRadioText), 0d);
        #endregion

        #region Properties
        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }

        public double DefaultRadius
        {
            get { return (double)GetValue(DefaultRadiusProperty); }
            set { SetValue(DefaultRadiusProperty, value); }
        }

        public double DefaultSize
        {
            get { return (double)GetValue(DefaultSizeProperty); }
            set { SetValue(DefaultSizeProperty, value); }
        }

        public double InnerDefaultSize
        {
            get { return (double)GetValue(InnerDefaultSizeProperty); }
            set { SetValue(InnerDefaultSizeProperty, value); }
        }

        public double InnerDefaultBorder
        {
            get { return (double)GetValue(InnerDefaultBorderProperty); }
            set { SetValue(InnerDefaultBorderProperty, value); }
        }
        #endregion
    }
}
