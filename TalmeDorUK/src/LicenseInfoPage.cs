/*
 * Shows the app's license text in a scrolling label on a light background. Each time the page
 * appears it reads a text file embedded in the assembly, chosen by the running platform, and puts
 * the whole text into the label. Layout ignores the position and size it is given and uses stored
 * screen preferences instead.
 */
using System.Reflection;
using System.IO;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Resx;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// Application license info.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.BaseContentPage" />
    public class LicenseInfoPage : BaseContentPage
    {
        #region Class Members

        /// <summary>
        /// The license terms
        /// </summary>
        private CYVIVANLabel _licenseTermsLabel;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseInfoPage"/> class.
        /// </summary>
        public LicenseInfoPage() : base(true, null) {

            this._licenseTermsLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimarySmallLeftLabelStyle"],
                Margin = 10
            };

            // The resource value is turned into a string and parsed as a hex colour.
            this.BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString());

            this.Content = new ScrollView { Content = this._licenseTermsLabel };
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Called when [appearing].
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The resource is looked up in the assembly that holds App, so the license files must
            // be embedded there.
            var assembly = typeof(App).GetTypeInfo().Assembly;

            // Device.RuntimePlatform, such as "iOS" or "Android", is inserted into the name
            // format, so each platform reads its own license file.
            Stream stream = assembly.GetManifestResourceStream(string.Format(StringResources.LicenesFileName, Device.RuntimePlatform));
            // Disposing the reader also closes the resource stream.
            using (var reader = new StreamReader(stream))
            {
                // The text is read again on every appearance, not cached.
                this._licenseTermsLabel.Text = reader.ReadToEnd();
            }

            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Lays out children using the <paramref name="x" />, <paramref name="y" />, <paramref name="width" />, and <paramref name="height" /> parameters.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Tablets take anchor and size entirely from stored preferences, with zero when a key
            // is missing.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get(Constants.SCREEN_ANCHOR_X, Constants.NUMBER_ZERO),
                                    Preferences.Get(Constants.SCREEN_ANCHOR_Y, Constants.NUMBER_ZERO),
                                    Preferences.Get(Constants.SCREEN_WIDTH, Constants.NUMBER_ZERO),
                                    Preferences.Get(Constants.SCREEN_HEIGHT, Constants.NUMBER_ZERO));
            }
            else
            {
                // Phones use the given height minus the stored top safe-area inset, e.g. 800 - 44
                // = 756.
                base.LayoutChildren(Preferences.Get(Constants.SCREEN_ANCHOR_X, Constants.NUMBER_ZERO),
                                                Preferences.Get(Constants.SCREEN_ANCHOR_Y, Constants.NUMBER_ZERO),
                                                Preferences.Get(Constants.SCREEN_WIDTH, Constants.NUMBER_ZERO),
                                                height - Preferences.Get(Constants.SAFE_AREA_TOP_INSETS_PROPERTY_NAME, Constants.NUMBER_ZERO));

            }
        }

        #endregion
    }
}
