using System.Collections.Generic;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// Values a user entered on a dynamic page.
    /// </summary>
    public class MobilePageDataModel
    {
        /// <summary>
        /// Server id of the stored page data; null when not stored yet.
        /// </summary>
        public string PageId { get; set; }

        /// <summary>
        /// Key (name) of the page.
        /// </summary>
        public string PageKey { get; set; }

        /// <summary>
        /// Entered values by attribute name.
        /// </summary>
        public Dictionary<string, string> PageData { get; set; }
    }
}
