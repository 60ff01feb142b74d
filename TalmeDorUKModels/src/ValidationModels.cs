using SQLite;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// Validation rule of an input field.
    /// </summary>
    public class CommonValidationModel
    {
        /// <summary>
        /// Whether the field must be filled.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Whether the field is disabled.
        /// </summary>
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Smallest value (or length) allowed; null when there is no rule.
        /// </summary>
        public double? MinimumValue { get; set; }

        /// <summary>
        /// Largest value (or length) allowed; null when there is no rule.
        /// </summary>
        public double? MaximumValue { get; set; }

        /// <summary>
        /// Pattern the value must match.
        /// </summary>
        public string RegularExpression { get; set; }
    }

    /// <summary>
    /// Validation rule of one field of a resource group, as stored in the ValidationModel table.
    /// </summary>
    public class ValidationModel : CommonValidationModel
    {
        /// <summary>
        /// Id of the setting the rule comes from.
        /// </summary>
        [PrimaryKey]
        public long ID { get; set; }

        /// <summary>
        /// Resource group of the field.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Resource key of the field.
        /// </summary>
        public string Field { get; set; }
    }
}
