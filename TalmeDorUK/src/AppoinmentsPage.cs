/*
 * Hosts an appointment list view as a page. OnAppearing shows the busy indicator while the list
 * loads its data as a non-refresh request, and OnDisappearing releases the list's UI actions
 * before the base handler runs.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class AppoinmentsPage:BaseContentPage
    {
        readonly AppointmentListView _appointmentListView = null;

        #region Constructor
        public AppoinmentsPage() : base(hasNavigation: true, backgroundImage: null)
        {
            _appointmentListView = new AppointmentListView(-1, null);
            Content = _appointmentListView;
        }
        #endregion

        #region Overrides
        protected override async void OnAppearing()
        {
            App.ShowBusyIndicator = true;
            base.OnAppearing();

            await _appointmentListView.LoadUIDataAsync(isRefreshRequest: false);
            App.ShowBusyIndicator = false;
        }

        protected override void OnDisappearing()
        {
            _appointmentListView.UnLoadUIActions();
            base.OnDisappearing();
        }

        /// <summary>
        /// The x, y and width passed in are ignored, and the screen rectangle stored in Preferences
        /// is used instead; away from desktop, the given height is reduced by the stored top
        /// safe-area inset.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {

            if (Device.Idiom == TargetIdiom.Desktop)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), Preferences.Get("ScreenHeight", 0d));

            }

            else
            {
            base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), (height - Preferences.Get("SafeAreaTopInsetProp", 0d)));
        }
        }
        #endregion
    }
}
