namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Plain values shared by the layers.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The number zero.
        /// </summary>
        public const int ZERO = 0;

        /// <summary>
        /// Zero as the double default of a screen-size preference read.
        /// </summary>
        public const double NUMBER_ZERO = 0;
        public const int NUMBER_SIXTY = 60;

        /// <summary>
        /// Preference keys of the stored screen size and position.
        /// </summary>
        public const string SCREEN_ANCHOR_X = "ScreenAnchorX";
        public const string SCREEN_ANCHOR_Y = "ScreenAnchorY";
        public const string SCREEN_WIDTH = "ScreenWidth";
        public const string SCREEN_HEIGHT = "ScreenHeight";
        public const string SAFE_AREA_TOP_INSETS_PROPERTY_NAME = "SafeAreaTopInsetProp";

        /// <summary>
        /// Class name of the login page, for pages that return to it by name.
        /// </summary>
        public const string LOGIN_PAGE_NAME = "LoginPage";

        /// <summary>
        /// Size of icons drawn at a fixed size, such as the registration back icon.
        /// </summary>
        public const Enums.SVGImageSize FIXED_SIDE = Enums.SVGImageSize.Small;
    }
}
