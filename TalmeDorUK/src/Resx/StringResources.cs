namespace TalmeDor.UK.Resx
{
    /// <summary>
    /// Fixed strings of the app: icon file names, page names and resource keys used where no
    /// server resource names them.
    /// </summary>
    public static class StringResources
    {
        public const string Icon_Restart = "Restart_Icon.svg";
        public const string Icon_NoInternetConnection = "No_Internet_Icon.svg";

        /// <summary>
        /// Name stored in App.LastPageBeforeSleep while the initialization page is shown.
        /// </summary>
        public const string UrlInitializationPage = "InitializationPage";

        /// <summary>
        /// Resource key of the no-connection message.
        /// </summary>
        public const string ARG_ERROR_NO_INTERNET_CONNECTION = "NoInternetConectivityKey";

        /// <summary>
        /// Embedded licence text of a platform; {0} is Device.RuntimePlatform.
        /// </summary>
        public const string LicenesFileName = "TalmeDor.UK.Licenses.{0}.txt";
    }
}
