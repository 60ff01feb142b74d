using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Wrapper of a validated control and its error label, exposing whether the control is
    /// invalid (bound to its validation behaviour).
    /// </summary>
    public class CYVIVANStackLayout : StackLayout
    {
        public static readonly BindableProperty IsNotValidProperty = BindableProperty.Create(nameof(IsNotValid), typeof(bool), typeof(CYVIVANStackLayout), false);

        public bool IsNotValid
        {
            get { return (bool)GetValue(IsNotValidProperty); }
            set { SetValue(IsNotValidProperty, value); }
        }
    }
}
