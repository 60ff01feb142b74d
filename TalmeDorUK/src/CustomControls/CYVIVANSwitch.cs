using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Switch whose track takes TrueColor when on and FalseColor when off.
    /// </summary>
    public class CYVIVANSwitch : Switch
    {
        public static readonly BindableProperty TrueColorProperty = BindableProperty.Create(nameof(TrueColor), typeof(Color), typeof(CYVIVANSwitch), Color.Default);
        public static readonly BindableProperty FalseColorProperty = BindableProperty.Create(nameof(FalseColor), typeof(Color), typeof(CYVIVANSwitch), Color.Default);

        public Color TrueColor
        {
            get { return (Color)GetValue(TrueColorProperty); }
            set { SetValue(TrueColorProperty, value); }
        }

        public Color FalseColor
        {
            get { return (Color)GetValue(FalseColorProperty); }
            set { SetValue(FalseColorProperty, value); }
        }
    }
}
