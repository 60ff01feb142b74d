using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Views;
using Android.Widget;
using Java.IO;
using TalmeDor.UK.DataAccess;

using Xamarin.Forms;
using Plugin.CurrentActivity;

[assembly: Dependency(typeof(TalmeDor.UK.Droid.AppPackage))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Class AppPackage - Implementation of IAppPackage
    /// </summary>
    /// <seealso cref="TalmeDor.UK.DataAccess.IAppPackage" />
    public class AppPackage : IAppPackage
    {
        /// <summary>
        /// The control screen sharing
        /// </summary>
        /// <param name="isScreenSharing">The is screen sharing.</param>
        public void ControlScreenSharing(bool isScreenSharing)
        {
            // A true value clears FLAG_SECURE, which allows screenshots and screen recording
            // again.
            if (isScreenSharing)
            {
                CrossCurrentActivity.Current.Activity.Window.ClearFlags(WindowManagerFlags.Secure);
            }
            else
            {
                // FLAG_SECURE blocks screenshots and hides the window content from screen capture
                // and the recent apps preview.
                CrossCurrentActivity.Current.Activity.Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            }
        }

        /// <summary>
        /// Gets the name of the package.
        /// </summary>
        public string GetPackageName()
        {
            return Android.App.Application.Context.ApplicationContext.PackageName;
        }
    }
}
