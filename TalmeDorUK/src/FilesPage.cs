/*
 * Hosts a single FilesListView created once and reused. It loads the view's data on each
 * appearance and unloads it on each disappearance, and clears the busy indicator once loading
 * ends. Layout uses the screen anchor and size stored in preferences.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class FilesPage : BaseContentPage
    {
        private readonly            FilesListView _contentdata;
        public FilesPage() : base (true)
        {
            // Built once in the constructor. Unlike EducationListPage, the same view instance
            // survives repeated visits.
            _contentdata = new FilesListView(-1, null);
            Content = _contentdata;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await _contentdata.LoadUIDataAsync();

            App.ShowBusyIndicator = false;
        }

        protected override void OnDisappearing()
        {
            // Pairs with the load in OnAppearing, so every return to this page loads the data
            // again.
            _contentdata.UnLoadUIData();
            base.OnDisappearing();
        }

        /// <summary>
        /// Tablets use the stored screen height; phones use the passed height minus the stored top
        /// safe-area inset. Missing preferences count as 0.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d),
                                Preferences.Get("ScreenAnchorY", 0d),
                                Preferences.Get("ScreenWidth", 0d),
                                Preferences.Get("ScreenHeight", 0d));
            }
            else
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d),
                                    Preferences.Get("ScreenAnchorY", 0d),
                                    Preferences.Get("ScreenWidth", 0d),
                                    height - Preferences.Get("SafeAreaTopInsetProp", 0d));
            }
        }
    }
}
