/*
 * Shows the provider list. Each time the page appears it sets a new ProviderListView as content,
 * awaits its data load, then clears the app-wide busy indicator. Layout ignores the given position
 * and size, using screen bounds stored in Preferences.
 */
using System;
using TalmeDor.UK.CustomControls;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace TalmeDor.UK
{
    /// <summary>
    /// Provider list page
    /// </summary>
    public class ProviderListPage : BaseContentPage
    {
        /// <summary>
        /// Initializes the provider list page
        /// </summary>
        public ProviderListPage() : base(true, null)
        {
        }

        /// <summary>
        /// On page appearing
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            ProviderListView providerlist = new ProviderListView();
            Content = providerlist;
            await providerlist.LoadUIData();
            // Skipped if LoadUIData throws, leaving the indicator shown.
            App.ShowBusyIndicator = false;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Preference keys that are not set default to 0.0.
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0), Preferences.Get("ScreenAnchorY", 0.0), Preferences.Get("ScreenWidth", 0.0), Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                // Phones keep the given height minus the stored top inset, e.g. 800 − 44 gives
                // 756.
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0), Preferences.Get("ScreenAnchorY", 0.0), Preferences.Get("ScreenWidth", 0.0), height - Preferences.Get("SafeAreaTopInsetProp", 0.0));
            }
        }
    }
}
