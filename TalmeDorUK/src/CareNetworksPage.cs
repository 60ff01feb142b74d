/*
 * Hosts a CareNetworksView as the page content. A new view is created and loaded on every
 * appearance. It is laid out from screen dimensions stored in Preferences rather than from the
 * bounds the page receives.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace TalmeDor.UK
{
    public class CareNetworksPage : BaseContentPage
    {

        public CareNetworksPage() : base(true)
        {
        }

        protected override async void OnAppearing()
        {

            base.OnAppearing();

            CareNetworksView medicalRecordsView = new CareNetworksView(-1, null);
            // The data is loaded before the view becomes the Content, so the earlier content stays
            // visible until loading finishes.
            await medicalRecordsView.LoadUIDataAsync(false);
            base.Content = medicalRecordsView;

            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// The x, y and width arguments are ignored. A tablet uses the stored full screen height. A
        /// phone uses the given height minus the top safe-area inset, e.g. 800 − 44 = 756. Missing
        /// preferences count as 0.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {

            //StatusBarHeight
            var titleHeight = Preferences.Get("SafeAreaTopInsetProp", 0.0);
            
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                titleHeight = 0;
                base.LayoutChildren(
                            Preferences.Get("ScreenAnchorX", 0.0),
                            Preferences.Get("ScreenAnchorY", 0.0),
                            Preferences.Get("ScreenWidth", 0.0),
                            Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                titleHeight = Preferences.Get("SafeAreaTopInsetProp", 0.0);
                base.LayoutChildren(
                            Preferences.Get("ScreenAnchorX", 0.0),
                            Preferences.Get("ScreenAnchorY", 0.0),
                            Preferences.Get("ScreenWidth", 0.0),
                            height - titleHeight);
            }


           
        }

    }
}
