/*
 * Hosts a task list that fills the page. Each OnAppearing builds a new TasksListView, sets it as
 * the content, awaits its data load and then clears the busy indicator. LayoutChildren places the
 * content using the stored screen preferences.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
	public class TasksListPage : BaseContentPage
    {
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // A fresh view is built on every appearance, so the list reloads each time the page is
            // shown.
            var tasksListView = new TasksListView(-1);

            Content = tasksListView;
            await tasksListView.LoadUIDataAsync(false);

            // The indicator is cleared only after the load has finished.
            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Tablets get the stored screen height; phones get the given height less the top safe-area
        /// inset.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), Preferences.Get("ScreenHeight", 0d));
            }
            else
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), height - Preferences.Get("SafeAreaTopInsetProp", 0d));
            }
        }

        public TasksListPage() : base(true, null)
        {
        }
    }
}
