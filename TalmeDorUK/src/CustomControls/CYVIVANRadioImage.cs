using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Radio button showing an image given as its bytes; its background turns
    /// SelectedBackgroundColor while checked.
    /// </summary>
    public class CYVIVANRadioImage : View
    {
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CYVIVANRadioImage), false, BindingMode.TwoWay);
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(CYVIVANRadioImage), Color.Default);

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The image file's bytes.
        /// </summary>
        public byte[] ImageString { get; set; } = new byte[0];
    }
}
