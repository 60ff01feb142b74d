using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Slider in one colour whose thumb is drawn from a base64 image or, failing that, an embedded
    /// SVG resource.
    /// </summary>
    public class CYVIVANSlider : Slider
    {
        public static readonly BindableProperty SliderColorProperty = BindableProperty.Create(nameof(SliderColor), typeof(Color), typeof(CYVIVANSlider), Color.Default);

        public Color SliderColor
        {
            get { return (Color)GetValue(SliderColorProperty); }
            set { SetValue(SliderColorProperty, value); }
        }

        public string ThumbBase64 { get; set; } = string.Empty;

        public string ImageResource { get; set; } = string.Empty;
    }
}
