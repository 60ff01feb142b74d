using System.Collections.Generic;
using SQLite;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// A patient consent stored in the InformedConsentModel table, one row per consent type.
    /// </summary>
    public class InformedConsentModel : BaseDTO
    {
        /// <summary>
        /// Name of the consent type; unique per patient.
        /// </summary>
        [PrimaryKey]
        public string ConsentTypeName { get; set; }

        /// <summary>
        /// Id of the consent line on the server.
        /// </summary>
        public long ConsentLineId { get; set; }

        /// <summary>
        /// Status of the consent.
        /// </summary>
        public ConsentStatus Status { get; set; }

        /// <summary>
        /// Whether the consent must be given to use the app.
        /// </summary>
        public bool IsPrimary { get; set; }

        /// <summary>
        /// Changes the patient may make.
        /// </summary>
        public ConsentActions AllowedActions { get; set; }

        /// <summary>
        /// Changes that need a reason.
        /// </summary>
        public ConsentActions RequiredReasonForAction { get; set; }

        /// <summary>
        /// Reason given when granting.
        /// </summary>
        public string ReasonTextGranted { get; set; }

        /// <summary>
        /// Reason given when revoking.
        /// </summary>
        public string ReasonTextRevoked { get; set; }

        /// <summary>
        /// Organisation the consent is given to.
        /// </summary>
        public string ConsentOrganisationName { get; set; }

        /// <summary>
        /// Whether the status is known to the server.
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        /// Display name of the consent type.
        /// </summary>
        [Ignore]
        public string ConsentTypeDisplayName { get; set; }
    }

    /// <summary>
    /// Consents moved between the server, the service, the database and the screens.
    /// </summary>
    public class InformedConsentDTO : BaseDTO
    {
        /// <summary>
        /// The consents.
        /// </summary>
        public List<InformedConsentModel> Consents { get; set; }
    }
}
