using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(TalmeDor.UK.Droid.TabJacking))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Android implementation of ITabJacking.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.ITabJacking" />
    public class TabJacking : ITabJacking
    {
        /// <summary>
        /// A true value makes the window ignore touches that arrive while another app's window
        /// covers it, so an overlay cannot trick the user into tapping.
        /// </summary>
        public void DisableTapJacking(bool disableTapjacking)
        {
            CrossCurrentActivity.Current.Activity.Window.DecorView.FilterTouchesWhenObscured = disableTapjacking;
        }
    }
}
