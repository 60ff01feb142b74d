using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Content view painted with a two-colour gradient running from GradientStartPosition.
    /// </summary>
    public class CYVIVANGradientBackgroundView : ContentView
    {
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(CYVIVANGradientBackgroundView), Color.Default);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(CYVIVANGradientBackgroundView), Color.Default);
        public static readonly BindableProperty GradientStartPositionProperty = BindableProperty.Create(nameof(GradientStartPosition), typeof(string), typeof(CYVIVANGradientBackgroundView), null);

        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }

        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }

        public string GradientStartPosition
        {
            get { return (string)GetValue(GradientStartPositionProperty); }
            set { SetValue(GradientStartPositionProperty, value); }
        }
    }
}
