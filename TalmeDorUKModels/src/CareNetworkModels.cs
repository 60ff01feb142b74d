using System;
using System.Collections.Generic;
using SQLite;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// A care network (medical record) of the patient.
    /// </summary>
    public class CareNetworkModel
    {
        /// <summary>
        /// Id of the medical record.
        /// </summary>
        [PrimaryKey]
        public int MedicalRecordId { get; set; }

        /// <summary>
        /// Header (name) of the record.
        /// </summary>
        public string MedicalRecordHeader { get; set; }

        /// <summary>
        /// Sub header of the record.
        /// </summary>
        public string MedicalRecordSubHeader { get; set; }

        /// <summary>
        /// Date and time the row was created.
        /// </summary>
        public DateTimeOffset? CreatedOn { get; set; }

        /// <summary>
        /// Date and time the row was last changed.
        /// </summary>
        public DateTimeOffset? LastModifiedOn { get; set; }

        /// <summary>
        /// Last change shown as local date text.
        /// </summary>
        [Ignore]
        public string FormattedDate { get; set; }

        /// <summary>
        /// HTML content of the record's web view.
        /// </summary>
        [Ignore]
        public string UrlHtmlContent { get; set; }
    }

    /// <summary>
    /// A member of a care team.
    /// </summary>
    public class CareTeamIndividualModel
    {
        /// <summary>
        /// Id of the team member.
        /// </summary>
        [PrimaryKey]
        public int CareTeamMemberId { get; set; }

        /// <summary>
        /// First name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Role in the team.
        /// </summary>
        public string Designation { get; set; }

        /// <summary>
        /// Medical record id of the member's care network.
        /// </summary>
        public int CareNetworkId { get; set; }

        /// <summary>
        /// Date and time the row was created.
        /// </summary>
        public DateTimeOffset? CreatedOn { get; set; }

        /// <summary>
        /// Date and time the row was last changed.
        /// </summary>
        public DateTimeOffset? LastModifiedOn { get; set; }

        /// <summary>
        /// First and last name.
        /// </summary>
        [Ignore]
        public string FullName { get; set; }

        /// <summary>
        /// Designation and network name.
        /// </summary>
        [Ignore]
        public string SubHeader { get; set; }
    }

    /// <summary>
    /// Care networks, one selected network and its team.
    /// </summary>
    public class CareNetworksDTO : BaseDTO
    {
        /// <summary>
        /// The selected care network.
        /// </summary>
        public CareNetworkModel CareNetwork { get; set; }

        /// <summary>
        /// The care networks.
        /// </summary>
        public List<CareNetworkModel> CareNetworksList { get; set; }

        /// <summary>
        /// Team of the selected care network.
        /// </summary>
        public List<CareTeamIndividualModel> CareTeamList { get; set; }

        /// <summary>
        /// Title of the list.
        /// </summary>
        public string ListTitle { get; set; }
    }
}
