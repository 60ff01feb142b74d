using System;
using Xamarin.Essentials;
using static TalmeDor.UK.Utilities.CommonUtility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalmeDor.UK
{
    /// <summary>
    /// More option page class
    /// </summary>
    /// <seealso cref="TalmeDor.UK.BaseContentPage" />
    public partial class MoreOptionPage : TalmeDor.UK.BaseContentPage
    {
		/// <summary>
		/// Defines the contentdata
		/// </summary>
		MenuListView contentdata;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoreOptionPage" /> class.
        /// </summary>
        public MoreOptionPage() : base()
        {
			// The menu is built with -1 as its first argument and this page as its owner; the page
			// only swaps in the view here and defers loading its data to OnAppearing.
			contentdata = new MenuListView(-1, ShowMoreMenuGroup, this);
			Content = contentdata;
        }

        /// <summary>
        /// Called when [appearing].
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
			// The busy indicator is cleared only after the menu data has finished loading, so the
			// user cannot act on a half-filled list.
			await contentdata.LoadUIDataAsync();
			App.ShowBusyIndicator = false;
        }
        /// <summary>
        /// Layouts the children.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Both branches ignore the incoming bounds and lay out from stored screen preferences;
            // a missing preference yields 0.
            if (Device.Idiom == TargetIdiom.Desktop)
            {
                base.LayoutChildren(Preferences.Get(Key_ScreenAnchorX, default(double)), Preferences.Get(Key_ScreenAnchorY, default(double)), Preferences.Get(Key_ScreenWidth, default(double)), Preferences.Get(Key_ScreenHeight, default(double)));
            }
            else
            {
                // On non-desktop devices the height is the given height less the stored top
                // safe-area inset, e.g. 800 - 44 = 756.
                base.LayoutChildren(Preferences.Get(Key_ScreenAnchorX, default(double)), Preferences.Get(Key_ScreenAnchorY, default(double)), Preferences.Get(Key_ScreenWidth, default(double)), height - Preferences.Get(Key_SafeAreaTopInsetProp, default(double)));
            }
        }
    }
}
