using TalmeDor.UK;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Utilities;
using RootBeer.Binding;
using Android.Content;
using Android.Net;
using Android.Locations;
using Android.Provider;
using Android.Util;
using Android.OS;
using Android.App;

using Xamarin.Forms;
using Plugin.CurrentActivity;
using Rg.Plugins.Popup.Extensions;

[assembly: Dependency(typeof(TalmeDor.UK.Droid.AndroidApplicationInfo))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Android Implementation of IApplication info
    /// </summary>
    /// <seealso cref="TalmeDor.UK.DataAccess.IApplicationInfo" />
    public class AndroidApplicationInfo : IApplicationInfo
    {
        /// <summary>
        /// Determines whether [is dark theme asynchronous].
        /// </summary>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<bool> IsDarkThemeAsync()
        {
            return false;
        }

        /// <summary>
        /// Starts the notification token service.
        /// </summary>
        public void StartNotificationTokenService()
        {
            // The application context is used so the service start does not depend on any activity
            // being alive.
            Intent intent = new Intent(Android.App.Application.Context.ApplicationContext, typeof(CYVIVANRegistrationIntentService));
            Android.App.Application.Context.ApplicationContext.StartService(intent);
        }

        /// <summary>
        /// Gets the network information.
        /// </summary>
        public void GetNetworkInfo()
        {
            var connectivityInfo = (ConnectivityManager)Android.App.Application.Context.ApplicationContext.GetSystemService(Context.ConnectivityService);
            var activeConnection = connectivityInfo.ActiveNetworkInfo;
        }

        /// <summary>
        /// Determines whether [is location on].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is location on]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLocationOn()
        {
            // On versions below API 23 (M), location is always reported as on and no provider
            // check is done.
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
                return true;

            var locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);

            // Only the GPS provider is checked, so a device using network location alone is
            // reported as off.
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }

        /// <summary>
        /// Turns the on location.
        /// </summary>
        /// <returns>
        ///   <c>True</c> if Location is on, otherwise <c>false</c>.
        /// </returns>
        public bool TurnOnLocation()
        {

            if (IsLocationOn())
            {
                return true;
            }
            else
            {
                (CrossCurrentActivity.Current.Activity as Android.App.Activity).StartActivity(
                   new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
                // A false return means the settings screen was opened; the user may still turn
                // location on there.
                return false;
            }
        }
    }
}
