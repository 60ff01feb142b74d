/*
 * Customises the Android search bar when a new element is attached, by looking up the platform
 * SearchView's internal child views by resource name and restyling them. The text plate takes the
 * element's background colour. The plate, text box and search icon are shifted by dp offsets
 * scaled with the screen density, and both icons are replaced with SVG drawables. Long-press text
 * selection is turned off unless a stored preference allows it.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using TalmeDor.UK.Droid;
using Android.OS;
using TalmeDor.UK.Droid.Common;
using Android.Content.Res;
using Xamarin.Essentials;

[assembly: ExportRenderer(typeof(TalmeDor.UK.CustomControls.CYVIVANSearchBar), typeof(PremiumApp.Droid.CustomRenderer.CYVIVANSearchBarRendererAndroid))]
namespace PremiumApp.Droid.CustomRenderer
{
    /// <summary>
    /// Class CYVIVANSearchBarRendererAndroid
    /// </summary>
    /// <seealso cref="Xamarin.Forms.Platform.Android.SearchBarRenderer" />
    public class CYVIVANSearchBarRendererAndroid : SearchBarRenderer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CYVIVANSearchBarRendererAndroid"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public CYVIVANSearchBarRendererAndroid(Context context) : base(context)
        {

        }

        /// <summary>
        /// Raises the element changed event.
        /// </summary>
        /// <param name="e">The element changed event args.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            if (Control != null && e.NewElement != null)
            {
                var searchView = Control;
                var helper = new SVGImageHelper();
                var displayDensity = helper.GetDisplayDensity();
                var displayMetrics = helper.GetDisplayMetrics();

                //Text Background
                var plateId = searchView.Context.Resources.GetIdentifier("android:id/search_plate", null, null);
                // GetIdentifier with a full "android:id/..." name needs no separate type or
                // package and resolves the SearchView's built-in ids.
                var plateView = searchView.FindViewById(plateId);
                plateView.SetBackgroundColor(e.NewElement.BackgroundColor.ToAndroid());
                // Offsets are dp times Density, e.g. 17 dp at density 3.0 moves the plate 51 px
                // left.
                plateView.TranslationX = -(17 * displayMetrics.Density);

                //Text Box & Cursor 
                var textId = searchView.Context.Resources.GetIdentifier("android:id/search_src_text", null, null);
                var tv_name = (TextView)searchView.FindViewById(textId);
                tv_name.TranslationY = (float)(1.6 * displayMetrics.Density);
                //Search Icon
                var searchIconId = searchView.Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
                var searchIcon = (ImageView)searchView.FindViewById(searchIconId);
                // The search icon is drawn from an embedded SVG at 70 by 70, using the helper's
                // display density.
                searchIcon.SetImageDrawable(helper.GetImageDrawable("TalmeDor.UK.Images.Icon_Search.svg", 70, 70, displayDensity));
                searchIcon.TranslationX = -(10 * displayMetrics.Density);
                //Cancel Icon
                var cancelIconId = searchView.Context.Resources.GetIdentifier("android:id/search_close_btn", null, null);
                var cancelIcon = (ImageView)searchView.FindViewById(cancelIconId);
                // The close button shows the Blank.svg drawable in place of the platform's own
                // icon.
                cancelIcon.SetImageDrawable(helper.GetImageDrawable("TalmeDor.UK.Images.Blank.svg", 70, 70, displayDensity));
                // The preference defaults to false, so unless it was stored as true, long press on
                // the text is disabled and a CallBack is set as the selection action mode
                // callback.
                if (!Preferences.Get("AllowReadCopyClipboard", false))
                {
                    tv_name.LongClickable = false;
                    tv_name.CustomSelectionActionModeCallback = new CallBack();
                }
            }

        }


    }
}
