using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Label that can underline its text; the platform renderer reads IsUnderline and Padding.
    /// </summary>
    public class CYVIVANLabel : Label
    {
        public static readonly BindableProperty IsUnderlineProperty = BindableProperty.Create(nameof(IsUnderline), typeof(bool), typeof(CYVIVANLabel), false);

        public bool IsUnderline
        {
            get { return (bool)GetValue(IsUnderlineProperty); }
            set { SetValue(IsUnderlineProperty, value); }
        }
    }
}
