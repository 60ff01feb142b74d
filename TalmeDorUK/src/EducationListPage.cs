/*
 * Hosts an EducationListView filtered by category. On each appearance it builds a fresh view,
 * loads it and then clears the global busy indicator. Layout ignores the bounds the framework
 * passes and uses a screen anchor and size stored in preferences.
 */
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class EducationListPage : BaseContentPage
    {
        string _category = string.Empty;
        public EducationListPage() : base (true) { }
        public EducationListPage(string category) : base(true)
        {
            _category = category;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A new view replaces the old content on every appearance, so the list is reloaded
            // each time. The parameterless constructor leaves the category as an empty string.
            var contentdata = new EducationListView(-1, null, _category);
            Content = contentdata;

            await contentdata.LoadUIDataAsync(false);

            App.ShowBusyIndicator = false;
        }
        /// <summary>
        /// On tablets the stored screen height is used. On phones the passed height minus the
        /// stored top safe-area inset is used. Any missing preference counts as 0.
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
