/*
 * Stores appointment rows in a local SQLite table through the shared connection in
 * DataBaseConnection, and reads them back joined with UserModel to attach provider details.
 * SaveAppointmentsAsync applies a batch from a DTO inside one transaction, choosing delete, insert
 * or update for each record. GetAppoinmentsAsync and GetAppointmentAsync fill the DTO they are
 * given instead of returning a value. The other methods each change one or a few columns of the
 * single row matched by AppointmentID, and each write runs in its own transaction.
 */
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalmeDor.UK.DataAccess
{
    /// <summary>
    /// AppointmentsDatabase
    /// </summary>
    public class AppointmentsDatabase : BaseDatabase
    {
        /// <summary>
        /// Save the Appointments Data to Appointment Model
        /// </summary>
        /// <param name="appointmentsData"></param>
        /// <returns></returns>
        public async Task SaveAppointmentsAsync(AppointmentsDTO appointmentsData)
        {
            // The whole batch runs in one transaction, so an exception from any statement rolls
            // back every delete, insert and update already made for earlier records in the same
            // call.
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                // A null Appointments list throws here, inside the transaction. An empty list
                // commits with no changes.
                foreach (var MyAppointments in appointmentsData.Appointments)
                {
                    // A record flagged as deleted is removed by its ID. If no such row exists, the
                    // DELETE affects nothing and raises no error.
                    if (MyAppointments.IsDeleted)
                        transaction.Execute("DELETE FROM AppointmentModel WHERE AppointmentID = ?", MyAppointments.AppointmentID);

                    else
                    {
                        // This only checks that the row exists. A null result means no row has
                        // this AppointmentID, so the record is inserted; otherwise it is updated.
                        var entities = transaction.FindWithQuery<AppointmentModel>("SELECT 1 FROM AppointmentModel WHERE AppointmentID = ?",
                            MyAppointments.AppointmentID);

                        if (entities == null)
                        {
                            // The 19 column names must stay in the same order as the parameters
                            // array below, because placeholders bind by position. IsDeleted is not
                            // listed, so new rows take that column's default.
                            string queryString = "INSERT INTO AppointmentModel " +
                                "(AppointmentID, ProviderID, AppointmentStatus, AppointmentType, " +
                                "Title, Description, VideoTenantID, VideoVisitID, UserRegisterServiceURL, " +
                                "AppointmentStartDate, AppointmentEndDate, AppointmentLocation, " +
                                "VidyoToken, VidyoRoomID, ProviderName, AppointmentSubject, AppointmentDetails, AppointmentTotalTime, IsSynced) " +
                                "VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

                            var parameters = new object[] {
                                MyAppointments.AppointmentID,
                                MyAppointments.ProviderID,
                                MyAppointments.AppointmentStatus,
                                MyAppointments.AppointmentType,
                                MyAppointments.Title,
                                MyAppointments.Description,
                                MyAppointments.VideoTenantID,
                                MyAppointments.VideoVisitID,
                                MyAppointments.UserRegisterServiceURL,
                                MyAppointments.AppointmentStartDate,
                                MyAppointments.AppointmentEndDate,
                                MyAppointments.AppointmentLocation,
                                MyAppointments.VidyoToken,
                                MyAppointments.VidyoRoomID,
                                MyAppointments.ProviderName,
                                MyAppointments.AppointmentSubject,
                                MyAppointments.AppointmentDetails,
                                MyAppointments.AppointmentTotalTime,
                                MyAppointments.IsSynced
                            };
                            // A second record with the same AppointmentID later in the batch finds
                            // this inserted row, because it is visible inside the transaction, and
                            // goes to the update branch.
                            transaction.Execute(queryString, parameters);

                        }
                        else
                        {
                            // Every stored field except AppointmentID is rewritten; AppointmentID
                            // is the last placeholder, in the WHERE clause. IsDeleted is written
                            // here and is false on this path, because deleted records took the
                            // branch above.
                            string queryString = "UPDATE AppointmentModel SET ProviderID = ?, AppointmentStatus = ?, AppointmentType = ?, Title = ?, Description = ?, "
                   + "VideoTenantID = ?, VideoVisitID = ?, UserRegisterServiceURL = ?, AppointmentStartDate = ?, AppointmentEndDate = ?, AppointmentLocation = ?, " +
                    "VidyoToken = ?, VidyoRoomID =?, IsDeleted = ?, ProviderName = ?, AppointmentSubject = ?,AppointmentDetails = ?, AppointmentTotalTime = ?, IsSynced = ? " +
                   "WHERE AppointmentID = ?";

                            // The order matches the SET list: 19 values, then AppointmentID for
                            // the WHERE clause.
                            var parameters = new object[] { MyAppointments.ProviderID,
                            MyAppointments.AppointmentStatus,
                            MyAppointments.AppointmentType,
                            MyAppointments.Title,
                            MyAppointments.Description,
                            MyAppointments.VideoTenantID,
                            MyAppointments.VideoVisitID,
                            MyAppointments.UserRegisterServiceURL,
                            MyAppointments.AppointmentStartDate,
                            MyAppointments.AppointmentEndDate,
                            MyAppointments.AppointmentLocation,
                            MyAppointments.VidyoToken,
                            MyAppointments.VidyoRoomID,
                            MyAppointments.IsDeleted,
                            MyAppointments.ProviderName,
                            MyAppointments.AppointmentSubject,
                            MyAppointments.AppointmentDetails,
                            MyAppointments.AppointmentTotalTime,
                            MyAppointments.IsSynced,
                            MyAppointments.AppointmentID};

                            transaction.Execute(queryString, parameters);
                        }
                    }
                }

                return;
            });
        }

        /// <summary>
        /// Get Appoinments Async from AppointmentsModel table
        /// </summary>
        /// <param name="appointmentsData">AppointmentsDTO appointmentsData</param>
        /// <returns></returns>
        public async Task GetAppoinmentsAsync(AppointmentsDTO appointmentsData, int noOfAppointments, int selectedTabIndex)
        {
            DateTime currentDate = DateTime.Now;
            // The cutoff is the start of today in local time plus one second, converted to UTC. A
            // call at 15:40 local time gives 00:00:01 of the same local day, shifted to UTC. It is
            // also written back to the DTO's LastModifiedOn and used as the query parameter below.
            appointmentsData.LastModifiedOn = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 1).ToUniversalTime();
            // Any negative count means no limit. A count of 5 gives " LIMIT 5", and 0 gives "
            // LIMIT 0", which returns no rows.
            string limitString = (noOfAppointments > -1) ? " LIMIT " + noOfAppointments.ToString() : "";
            List<AppointmentModel> appointmentsList;
            // Tab 0 lists active appointments that end at or after the cutoff, earliest start
            // first, capped by the limit. Any other index lists appointments that are not active
            // or ended before the cutoff, latest start first, with no limit.
            if (selectedTabIndex == 0)
            {
                // The LEFT JOIN keeps appointments whose ProviderID matches no UserModel row.
                string queryString = $"SELECT A.*, U.UserFullName AS ProviderName FROM AppointmentModel A LEFT JOIN UserModel U ON U.ServerUserID = A.ProviderID WHERE AppointmentStatus = ? AND A.AppointmentEndDate >= ? ORDER BY A.AppointmentStartDate ASC {limitString}";

                appointmentsList = await DataBaseConnection.SqlConnection
                    .QueryAsync<AppointmentModel>(queryString,
                    AppointmentStatus.Active,
                    appointmentsData.LastModifiedOn);
                appointmentsData.Appointments = appointmentsList;
            }
            else
            {
                // The OR negates the tab 0 filter, so no appointment appears in both lists.
                string queryString = $"SELECT A.*, U.UserFullName AS ProviderName FROM AppointmentModel A LEFT JOIN UserModel U ON U.ServerUserID = A.ProviderID WHERE AppointmentStatus <> ? OR A.AppointmentEndDate < ? ORDER BY A.AppointmentStartDate DESC";

                appointmentsList = await DataBaseConnection.SqlConnection
                   .QueryAsync<AppointmentModel>(queryString,
                   AppointmentStatus.Active,
                   appointmentsData.LastModifiedOn);
                appointmentsData.Appointments = appointmentsList;
            }
        }

        /// <summary>
        /// Fills Appointment with one row plus the provider's name, photo, speciality and user
        /// type. The DTO's RecordCount value is what gets bound as the AppointmentID, and when
        /// nothing matches, Appointment becomes null.
        /// </summary>
        public async Task GetAppointmentAsync(AppointmentsDTO appointmentData)
        {
            appointmentData.Appointment = await DataBaseConnection.SqlConnection.FindWithQueryAsync<AppointmentModel>(@"SELECT A.*, U.UserFullName AS ProviderName, U.UserPhoto AS ProviderPhoto, U.Speciality as Speciality, U.UserType FROM AppointmentModel A LEFT JOIN UserModel U ON U.ServerUserID = A.ProviderID where AppointmentID = ?", appointmentData.RecordCount);
        }

        /// <summary>
        /// Only VidyoToken is written for the given AppointmentID. Other columns and rows stay
        /// untouched, and an unknown ID updates nothing.
        /// </summary>
        public async Task UpdateAppointmentVideoTokenAsync(AppointmentModel appointmentModel)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                transaction.Execute("UPDATE AppointmentModel SET VidyoToken =?" +
                    " WHERE AppointmentID = ?", appointmentModel.VidyoToken, appointmentModel.AppointmentID);
                return;
            });
        }

        /// <summary>
        /// The room ID, bearer token and token service URL are written together in one statement,
        /// so they change as a set.
        /// </summary>
        public async Task UpdateServiceURLAsync(AppointmentModel appointmentModel)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                transaction.Execute("UPDATE AppointmentModel SET VidyoRoomID =?,UserBearerToken =?,VideoTokenServiceURL =?" +
                    " WHERE AppointmentID = ?", appointmentModel.VidyoRoomID, appointmentModel.UserBearerToken, appointmentModel.VideoTokenServiceURL, appointmentModel.AppointmentID);
                return;
            });
        }

        /// <summary>
        /// Only VisitState is written for the given AppointmentID.
        /// </summary>
        public async Task UpdateAppointmentVisitStateAsync(AppointmentModel appointmentModel)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                transaction.Execute("UPDATE AppointmentModel SET VisitState =?" +
                    " WHERE AppointmentID = ?", appointmentModel.VisitState, appointmentModel.AppointmentID);
                return;
            });
        }

        /// <summary>
        /// Reads appointmentData.Appointment, so it must be set before the call or a null reference
        /// exception is thrown inside the transaction.
        /// </summary>
        public async Task UpdateAppointmentStatus(AppointmentsDTO appointmentData)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                // The status enum is stored as its integer value, and the same statement resets
                // IsSynced to 0.
                transaction.Execute("UPDATE AppointmentModel SET AppointmentStatus = ?, IsSynced = 0 WHERE AppointmentID = ?", (int)appointmentData.Appointment.AppointmentStatus, appointmentData.Appointment.AppointmentID);
                return;
            });
        }
    }
}
