using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// An appointment stored in the AppointmentModel table, with the provider details its queries
    /// join in and the texts the appointment screens show.
    /// </summary>
    public class AppointmentModel : BaseDTO
    {
        /// <summary>
        /// Id of the appointment on the server.
        /// </summary>
        [PrimaryKey]
        public long AppointmentID { get; set; }

        /// <summary>
        /// Server user id of the provider.
        /// </summary>
        public long ProviderID { get; set; }

        /// <summary>
        /// Status of the appointment.
        /// </summary>
        public AppointmentStatus AppointmentStatus { get; set; }

        /// <summary>
        /// Kind of appointment.
        /// </summary>
        public AppointmentTypes AppointmentType { get; set; }

        /// <summary>
        /// Title of the appointment.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Description; in the list, the location and provider name.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Tenant id of the video service.
        /// </summary>
        public string VideoTenantID { get; set; }

        /// <summary>
        /// Visit id of the video service.
        /// </summary>
        public string VideoVisitID { get; set; }

        /// <summary>
        /// Base URL of the video service where the patient registers.
        /// </summary>
        public string UserRegisterServiceURL { get; set; }

        /// <summary>
        /// Start of the appointment.
        /// </summary>
        public DateTimeOffset AppointmentStartDate { get; set; }

        /// <summary>
        /// End of the appointment.
        /// </summary>
        public DateTimeOffset AppointmentEndDate { get; set; }

        /// <summary>
        /// Location of the appointment.
        /// </summary>
        public string AppointmentLocation { get; set; }

        /// <summary>
        /// Token of the video call.
        /// </summary>
        public string VidyoToken { get; set; }

        /// <summary>
        /// Room id of the video call.
        /// </summary>
        public string VidyoRoomID { get; set; }

        /// <summary>
        /// Bearer token for the video token service.
        /// </summary>
        public string UserBearerToken { get; set; }

        /// <summary>
        /// URL of the video token service.
        /// </summary>
        public string VideoTokenServiceURL { get; set; }

        /// <summary>
        /// State of the video visit.
        /// </summary>
        public AppointmentStatus VisitState { get; set; }

        /// <summary>
        /// Name of the provider.
        /// </summary>
        public string ProviderName { get; set; }

        /// <summary>
        /// Photo of the provider, joined from UserModel.
        /// </summary>
        public byte[] ProviderPhoto { get; set; }

        /// <summary>
        /// Speciality of the provider, joined from UserModel.
        /// </summary>
        public string Speciality { get; set; }

        /// <summary>
        /// User type of the provider, joined from UserModel.
        /// </summary>
        public string UserType { get; set; }

        /// <summary>
        /// Subject of the appointment.
        /// </summary>
        public string AppointmentSubject { get; set; }

        /// <summary>
        /// Details of the appointment.
        /// </summary>
        public string AppointmentDetails { get; set; }

        /// <summary>
        /// Length of the visit in minutes.
        /// </summary>
        public int AppointmentTotalTime { get; set; }

        /// <summary>
        /// Whether the status is known to the server.
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        /// Whether the appointment was deleted on the server.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Start time formatted for display.
        /// </summary>
        [Ignore]
        public string AppointmentStartTime { get; set; }

        /// <summary>
        /// End time formatted for display.
        /// </summary>
        [Ignore]
        public string AppointmentEndTime { get; set; }

        /// <summary>
        /// Date and time range formatted for display.
        /// </summary>
        [Ignore]
        public string FormatedDate { get; set; }

        /// <summary>
        /// Date formatted for the list.
        /// </summary>
        [Ignore]
        public string Date { get; set; }

        /// <summary>
        /// Time range formatted for the list.
        /// </summary>
        [Ignore]
        public string TimeDuration { get; set; }

        /// <summary>
        /// Initials of the provider, shown when there is no photo.
        /// </summary>
        [Ignore]
        public string NameInitials { get; set; }

        /// <summary>
        /// Image built from the provider photo.
        /// </summary>
        [Ignore]
        public ImageSource IconSource { get; set; }

        /// <summary>
        /// Image path of the appointment icon.
        /// </summary>
        [Ignore]
        public string IconPath { get; set; }

        /// <summary>
        /// Title of the video consult screen.
        /// </summary>
        [Ignore]
        public string CallTitle { get; set; }

        /// <summary>
        /// Title shown while the call starts.
        /// </summary>
        [Ignore]
        public string StartingCallTitle { get; set; }

        /// <summary>
        /// Status text at the bottom right of a list row.
        /// </summary>
        [Ignore]
        public string RHSBottomValue { get; set; }

        /// <summary>
        /// Background colour of the status text.
        /// </summary>
        [Ignore]
        public Color RHSBottomValueColor { get; set; }

        /// <summary>
        /// Text colour (hex) of the status text.
        /// </summary>
        [Ignore]
        public string RHSBottomTextColor { get; set; }
    }

    /// <summary>
    /// Appointments moved between the server, the service, the database and the screens. For a
    /// single appointment, RecordCount carries its id.
    /// </summary>
    public class AppointmentsDTO : BaseDTO
    {
        /// <summary>
        /// The appointments.
        /// </summary>
        public List<AppointmentModel> Appointments { get; set; }

        /// <summary>
        /// A single appointment.
        /// </summary>
        public AppointmentModel Appointment { get; set; }

        /// <summary>
        /// Tab settings, each "ResourceKey:...".
        /// </summary>
        public List<string> TabSettings { get; set; }

        /// <summary>
        /// Resource key and text of each tab.
        /// </summary>
        public List<KeyValuePair<string, string>> TaskResourceKeys { get; set; }

        /// <summary>
        /// Title of the list.
        /// </summary>
        public string ListTitle { get; set; }
    }
}
