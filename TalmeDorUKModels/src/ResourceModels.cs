using System.Collections.Generic;
using SQLite;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// One localized text with the validation rule of its field.
    /// </summary>
    public class ResourceModel : CommonValidationModel
    {
        /// <summary>
        /// Server id of the resource.
        /// </summary>
        [PrimaryKey]
        public long ResourceId { get; set; }

        /// <summary>
        /// Language code of the text.
        /// </summary>
        public string Locale { get; set; }

        /// <summary>
        /// Group the resource belongs to.
        /// </summary>
        public string ResourceGroup { get; set; }

        /// <summary>
        /// Key of the resource.
        /// </summary>
        public string ResourceKey { get; set; }

        /// <summary>
        /// The localized text.
        /// </summary>
        public string ResourceValue { get; set; }

        /// <summary>
        /// True when the server reports the resource as deleted.
        /// </summary>
        [Ignore]
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// A list of resources.
    /// </summary>
    public class ResourceDTO : BaseDTO
    {
        /// <summary>
        /// The resources.
        /// </summary>
        public List<ResourceModel> Resources { get; set; }
    }
}
