namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// Literal values the services compare with or send: page size, flags, indexes and versions.
    /// </summary>
    public class BusinessLogicConstants
    {
        /// <summary>Sent as the page[size] query value.</summary>
        public const string PAGE_SIZE_500 = "500";
        /// <summary>A "1" flag in a server record means true.</summary>
        public const string ONE = "1";
        public const int TABLE_INDEX_ZERO = 0;
        /// <summary>The app version the version setting is compared with.</summary>
        public const double VERSION_NO_2 = 2;
    }
}
