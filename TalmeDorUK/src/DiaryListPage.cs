/*
 * Shows the diary list as the page's only content, loading its data each time the page appears,
 * and uses the same stored-screen-size layout as the dashboard.
 */
using System;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DiaryListPage : BaseContentPage
    {
        public DiaryListPage() :
            base(true, null)
        {
        }

        protected override async void OnAppearing()
        {
            App.ShowBusyIndicator = true;
            base.OnAppearing();

            // A new view is created on each appearance, so returning to the page rebuilds the list
            // from fresh data.
            var diaryListView = new DiaryListView();

            // Set before loading so the view is on screen while its data arrives under the busy
            // indicator.
            this.Content = diaryListView;
            await diaryListView.LoadUIDataAsync(false);

            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Uses the stored anchor and width, like the dashboard; on phones the top safe-area inset
        /// is subtracted from the given height.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var deviceIdiom = Device.Idiom;

            if (deviceIdiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(
                Preferences.Get("ScreenAnchorX", 0.0),
                Preferences.Get("ScreenAnchorY", 0.0),
                Preferences.Get("ScreenWidth", 0.0),
                Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                base.LayoutChildren(
                    Preferences.Get("ScreenAnchorX", 0.0),
                    Preferences.Get("ScreenAnchorY", 0.0),
                    Preferences.Get("ScreenWidth", 0.0),
                    height - Preferences.Get("SafeAreaTopInsetProp", 0.0));
            }
        }
    }
}
