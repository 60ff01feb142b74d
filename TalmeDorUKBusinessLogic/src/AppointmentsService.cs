/*
 * Fetches appointments changed since the last sync from a server, maps each JSON item to an
 * AppointmentModel, stores the batch in the local AppointmentsDatabase and schedules local
 * reminder notifications for it. It also drives a video visit: registering presence returns a room
 * ID, a bearer token and a token service URL, polling reads the visit state, and the session token
 * request then uses the URL and bearer stored by registration, so registration must come first.
 * The page methods load resources and settings, read appointments from the database and fill
 * display strings and colours. Every public method reports results and failures through the DTO
 * passed in, setting ErrorCode in its catch block rather than rethrowing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;
using static TalmeDor.UK.Utilities.GenericMethods;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// Appointments service.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.BusinessLogic.BaseService" />
    public class AppointmentsService : BaseService
    {
        /// <summary>
        /// The file name
        /// </summary>
        private const string _FILE_NAME = "AppointmentService";

        /// <summary>
        /// Synchronizes the appointments from server asynchronous.
        /// </summary>
        /// <param name="returnResult">The return result.</param>
        /// <param name="httpClient">The HTTP client.</param>
        /// <param name="lastSyncedDate">The last synced date.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        internal async Task SyncAppointmentsFromServerAsync(BaseDTO returnResult, System.Net.Http.HttpClient httpClient, DateTimeOffset lastSyncedDate,
                                                                                System.Threading.CancellationToken cancellationToken)
        {
            // Any exception, including one thrown while mapping a single item or while scheduling
            // notifications, lands in the catch and marks the whole sync as failed.
            try
            {
                var response = new ServiceDTO();
                // ModifiedSince is sent in UTC with milliseconds and a literal Z suffix. One
                // request is made with a page size of 500, and no further pages are fetched here.
                await new HttpService().GetAsync<List<KeyValuePair<string, string>>>(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    CancellationToken = cancellationToken,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetAppointmentsUrlKey"),
                    QueryParameters = new Dictionary<string, string>
                    {
                        { "MobileApp", Preferences.Get("AppName", null) },
                        { "ModifiedSince",  lastSyncedDate.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")},
                        { "page[size]",  "500"},
                    }
                }, 0);
                // The error code is copied before any parsing, so a failed request reaches the
                // caller even though nothing below runs.
                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    // A null or empty data token means nothing is saved, and RecordCount keeps
                    // whatever value the caller gave it.
                    var dataResponse = CheckServiceResponseDataAsync(response.Response);
                    if (dataResponse != null && dataResponse.HasValues)
                    {
                        // Items with a blank id are dropped before mapping because
                        // MapJTokenToAppointment casts id to long, and a failed cast would abort
                        // the whole batch.
                        var appointmentsData = new AppointmentsDTO
                        {
                            Appointments = dataResponse.Where(dataItem => !string.IsNullOrWhiteSpace((string)dataItem["id"]))
                                                              .Select(dataItem => MapJTokenToAppointment(dataItem)).ToList()
                        };

                        // Saving, the record count and notification scheduling happen only when at
                        // least one item survived the id filter.
                        if (appointmentsData.Appointments?.Count > 0)
                        {
                            await new AppointmentsDatabase().SaveAppointmentsAsync(appointmentsData);
                            appointmentsData.ErrorCode = ErrorCodes.NoError;
                            returnResult.RecordCount = appointmentsData.Appointments.Count;
                            // Scheduling runs after the save and is awaited, so it finishes within
                            // the sync; if it throws, the catch still reports a sync error even
                            // though the records were already saved.
                            await ScheduleAppointmentNotifications(appointmentsData.Appointments).ConfigureAwait(true); //Adding Await to get execute as part of background sync job.
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This code is reported whether the failure came from the request, the mapping,
                // the database or the notifications.
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{_FILE_NAME}.SyncAppointmentsFromServerAsync()", ex);
            }
        }

        /// <summary>
        /// Registers the patient in lobby to server.
        /// </summary>
        /// <param name="returnResult">The return result.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// Value of Task
        /// </returns>
        public async Task RegisterPatientInLobbyToServerAsync(AppointmentsDTO returnResult, System.Threading.CancellationToken cancellationToken)
        {
            // Any exception is reported as ErrorWhileDataSynchroniztion on the same DTO whose
            // appointment was sent.
            try
            {
                var response = new ServiceDTO();
                // No app auth token is attached. The base URL is the appointment's
                // UserRegisterServiceURL with a trailing slash appended so that the relative path
                // built from the tenant and visit IDs is joined beneath it.
                await new HttpService().PostAsync<List<KeyValuePair<string, string>>>(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    CancellationToken = cancellationToken,
                    RequiresAuthToken = false,
                    BaseURL = $"{returnResult.Appointment.UserRegisterServiceURL}/",
                    URLWithoutBaseURL = string.Format("api/{0}/visits/{1}/registerPresent", returnResult.Appointment.VideoTenantID, returnResult.Appointment.VideoVisitID),
                    DefaultHeaders = new Dictionary<string, string>
                    {
                        { "API-Version", "1" }
                    }
                });

                // Both code and description are copied so the caller can show the server's message
                // on failure.
                returnResult.ErrorCode = response.ErrorCode;
                returnResult.ErrorDescription = response.ErrorDescription;

                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    // If the body is empty, the appointment keeps its previous room, token and URL
                    // values.
                    var dataResponse = CheckServiceResponseDataAsync(response.Response);
                    if (dataResponse != null && dataResponse.HasValues)
                    {
                        // These three values are what GetAppointmnetTokenFromServerAsync later
                        // reads as its base URL and bearer token, so registration has to succeed
                        // before a token can be requested.
                        returnResult.Appointment.VidyoRoomID = (string)dataResponse["ucRoomId"];
                        returnResult.Appointment.UserBearerToken = (string)dataResponse["ucVisitServiceToken"];
                        returnResult.Appointment.VideoTokenServiceURL = (string)dataResponse["ucServiceUrl"];
                    }

                    // The update runs on every successful call, even when the body was empty and
                    // nothing on the appointment changed.
                    await new AppointmentsDatabase().UpdateServiceURLAsync(returnResult.Appointment);
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{_FILE_NAME}.RegisterPatientInLobbyToServerAsync()", ex);
            }
        }

        /// <summary>
        /// Gets the visitor present poll status from server asynchronous.
        /// </summary>
        /// <param name="returnResult">The return result.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task GetVisitorPresentPollStatusFromServerAsync(AppointmentsDTO returnResult, System.Threading.CancellationToken cancellationToken)
        {
            // Failures set ErrorWhileDataSynchroniztion and leave VisitState as it was.
            try
            {
                var response = new ServiceDTO();
                // This is the same unauthenticated call shape as registration, sent to the
                // visitorpresentpoll path for the same tenant and visit.
                await new HttpService().PostAsync<List<KeyValuePair<string, string>>>(response, new HttpRequestModel<List<KeyValuePair<string, string>>>()
                {
                    BaseURL = $"{returnResult.Appointment.UserRegisterServiceURL}/",
                    RequiresAuthToken = false,
                    CancellationToken = cancellationToken,
                    URLWithoutBaseURL = string.Format("api/{0}/visits/{1}/visitorpresentpoll", returnResult.Appointment.VideoTenantID, returnResult.Appointment.VideoVisitID),
                    DefaultHeaders = new Dictionary<string, string>
                    {
                        { "API-Version", "1" }
                    }
                });

                // The description is copied as well so the caller can show the server's text on
                // failure.
                returnResult.ErrorCode = response.ErrorCode;
                returnResult.ErrorDescription = response.ErrorDescription;

                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    // A finished visit is recognised by this exact text anywhere in the response
                    // rather than by a visitState field, and the appointment is set to Completed
                    // directly. The match is case-sensitive and exact.
                    if (response.Response?.ToString().Contains($"Visit state must be Invited, Present or Active, but is Completed") ?? false)
                    {
                        returnResult.Appointment.VisitState = AppointmentStatus.Completed;

                    } else
                    {
                        // Otherwise the visitState string in the body is converted to
                        // AppointmentStatus. An empty body leaves the current state unchanged.
                        var dataResponse = CheckServiceResponseDataAsync(response.Response);
                        if (dataResponse != null && dataResponse.HasValues)
                        {
                            returnResult.Appointment.VisitState = ((string)dataResponse["visitState"]).ToEnum<AppointmentStatus>();
                        }
                    }

                    // The state is persisted after every successful poll, whichever branch set it.
                    await new AppointmentsDatabase().UpdateAppointmentVisitStateAsync(returnResult.Appointment);
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{_FILE_NAME}.GetVisitorPresentPollStatusFromServerAsync()", ex);
            }
        }

        /// <summary>
        /// Gets the appointmnet token from server asynchronous.
        /// </summary>
        /// <param name="returnResult">The return result.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task GetAppointmnetTokenFromServerAsync(AppointmentsDTO returnResult, System.Threading.CancellationToken cancellationToken)
        {
            // Failures set ErrorWhileDataSynchroniztion and leave VidyoToken unchanged.
            try
            {
                var response = new ServiceDTO();
                // The base URL and bearer token come from a previous
                // RegisterPatientInLobbyToServerAsync call. The body is the fixed JSON object
                // built by DataToJson.
                await new HttpService().PostAsync<string>(response, new HttpRequestModel<string>()
                {
                    CancellationToken = cancellationToken,
                    BaseURL = returnResult.Appointment.VideoTokenServiceURL,
                    URLWithoutBaseURL = "zentevik/rtc/manage/Session",
                    AuthToken = returnResult.Appointment.UserBearerToken,
                    ContentToSend = DataToJson(),
                    DefaultHeaders = new Dictionary<string, string>
                    {
                        { "API-Version", "1.0.0" }
                    }
                });
                // Only the code is copied here; ErrorDescription keeps whatever it held before.
                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    var dataResponse = CheckServiceResponseDataAsync(response.Response);
                    if (dataResponse != null && dataResponse.HasValues)
                    {
                        // The token is read from the second element of the context array. If
                        // context, that element or value is missing, indexing a null token throws,
                        // and the catch reports a sync error.
                        returnResult.Appointment.VidyoToken = (string)dataResponse["context"][1]["value"]["access-token"];
                        // A blank token is kept on the in-memory appointment but not written to
                        // the database.
                        if (!string.IsNullOrWhiteSpace(returnResult.Appointment.VidyoToken))
                        {
                            await new AppointmentsDatabase().UpdateAppointmentVideoTokenAsync(returnResult.Appointment);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhileDataSynchroniztion;
                LogErrors($"{_FILE_NAME}.GetAppointmnetTokenFromServerAsync()", ex);
            }
        }

        /// <summary>
        /// Datas to json.
        /// </summary>
        private string DataToJson()
        {
            // Builds the body {"resourceType":"WebRTCSession"}.
            var stringWriter = new StringWriter();
            // Disposing the writer closes the object and flushes it into the StringWriter, which
            // is why ToString is called only after the using block.
            using (JsonWriter writer = new JsonTextWriter(stringWriter))
            {
                writer.WriteStartObject();
                writer.WritePropertyName("resourceType");
                writer.WriteValue("WebRTCSession");
                writer.WriteEndObject();
            }
            return stringWriter.ToString();
        }

        /// <summary>
        /// A method to update Appointment Status.
        /// </summary>
        /// <param name="appointmentData"></param>
        /// <returns></returns>
        public async Task UpdateAppointmentStatus(AppointmentsDTO appointmentData)
        {
            try
            {
                // The database object is disposed once the update finishes or throws.
                using (AppointmentsDatabase appointmentDatabase = new AppointmentsDatabase())
                {
                    await appointmentDatabase.UpdateAppointmentStatus(appointmentData);
                }
            }
            catch (Exception ex)
            {
                // Only the error code is set here; no description is filled in.
                appointmentData.ErrorCode = ErrorCodes.ErrorWhileUpdatingRecords;
                LogErrors($"{_FILE_NAME}.UpdateAppointmentStatus()", ex);
            }
        }

        /// <summary>
        /// Map JToken to Appointment.
        /// </summary>
        /// <param name="dataItem">object of JToken</param>
        /// <returns>Mapped AppointmentModel object.</returns>
        private AppointmentModel MapJTokenToAppointment(JToken dataItem)
        {
            // Deleted records carry only these three fields. The id cast throws on non-numeric
            // text, and the caller has already dropped blank ids. A blank IsDeleted means not
            // deleted; otherwise the value must be text that Convert.ToBoolean accepts, such as
            // "true" or "false".
            var appointmentModel = new AppointmentModel
            {
                AppointmentID = (long)dataItem["id"],
                IsDeleted = !string.IsNullOrWhiteSpace((string)dataItem["IsDeleted"]) && Convert.ToBoolean(dataItem["IsDeleted"]),
                IsSynced = true
            };

            // Everything below is mapped only for records that are not deleted, so deleted ones
            // keep default values.
            if (!appointmentModel.IsDeleted)
            {
                string providerId = (string)dataItem["Providers"]; //data is like "id|name",so have to split.
                
                if (!string.IsNullOrWhiteSpace(providerId))
                {
                    // Example: "42|Name" splits to "42" and gives 42, while a plain "42" is
                    // converted directly. Text before the bar that is not numeric throws.
                    appointmentModel.ProviderID = Convert.ToInt64(providerId.Contains('|'.ToString()) ? providerId.Split('|')[0] : providerId);
                }
                appointmentModel.AppointmentType = ((string)dataItem["AppointmentTypeName"]).ToEnum<AppointmentTypes>();
                appointmentModel.Title = (string)dataItem["ShortDescription"];
                appointmentModel.Description = (string)dataItem["Description"];
                appointmentModel.VideoTenantID = (string)dataItem["VideoTenantID"];
                appointmentModel.VideoVisitID = (string)dataItem["VideoVisitID"];
                appointmentModel.UserRegisterServiceURL = (string)dataItem["VideoServiceURL"];
                // A blank start or end leaves default(DateTimeOffset) rather than throwing.
                appointmentModel.AppointmentStartDate = !string.IsNullOrWhiteSpace((string)dataItem["StartDateTime"]) ? (DateTimeOffset)dataItem["StartDateTime"] : default;
                appointmentModel.AppointmentEndDate = !string.IsNullOrWhiteSpace((string)dataItem["EndDateTime"]) ? (DateTimeOffset)dataItem["EndDateTime"] : default;
                appointmentModel.AppointmentLocation = (string)dataItem["Location"];
                appointmentModel.AppointmentDetails = (string)dataItem["Description"];
                appointmentModel.AppointmentSubject = (string)dataItem["ShortDescription"];
                // Example: "30 mins" becomes "30", then 30. A missing VisitDuration casts to null,
                // so Replace throws and the whole sync batch fails.
                appointmentModel.AppointmentTotalTime = Convert.ToInt32(((string)dataItem["VisitDuration"]).Replace("mins", string.Empty).Trim());
                // A blank status maps to NotSupported; any other text goes through ToEnum.
                appointmentModel.AppointmentStatus = string.IsNullOrWhiteSpace((string)dataItem["AppointmentStatusValue"]) ? AppointmentStatus.NotSupported : ((string)dataItem["AppointmentStatusValue"]).ToEnum<AppointmentStatus>();
                appointmentModel.IsSynced = true;
            }
            return appointmentModel;
        }

        /// <summary>
        /// Gets the appointments list.
        /// </summary>
        /// <param name="isRefreshRequest">The is refresh request.</param>
        /// <returns>
        /// Value of Task
        /// </returns>
        public async Task GetAppointmentsPageDataAsync(bool isRefreshRequest, int noOfAppointments, int selectedTabIndex, AppointmentsDTO appointmentsData)
        {
            // Failures set ErrorWhileRetrievingRecords with a matching description, for the page
            // to show.
            try
            {
                // The culture lookup starts first so that it runs alongside the resource loading
                // and the database read. Its Result is read only after WhenAll, so it does not
                // block.
                var cultureInfoTask = GetCultureInfoAsync();

                // A refresh skips reloading resources and settings, so TabSettings,
                // TaskResourceKeys and ListTitle are not rebuilt on refresh.
                if (!isRefreshRequest)
                {
                    await GetTabResoucesAndSettingAsync(appointmentsData);
                }
                // The database read fills appointmentsData.Appointments for the requested count
                // and tab.
                await Task.WhenAll(cultureInfoTask,
                                   new AppointmentsDatabase().GetAppoinmentsAsync(appointmentsData, noOfAppointments, selectedTabIndex)).ConfigureAwait(false);
                
                if (appointmentsData.Appointments?.Count > 0)
                {
                    // The formats and colours are looked up once here rather than once per
                    // appointment.
                    var uiDateFormat = GetDateFormat("AppointmentDateFormatKey");
                    var uiTimeFormat = GetTimeFormat();

                    // Index 0 is the colour for NoShow, and index 1 is used for every other
                    // status.
                    var appointmentStatusColors = GetSettingValueByKey("AppointmentStatusColor").Split('|');
                    // Only the part before the first bar of the tertiary button style is used as
                    // the text colour.
                    var appointmentTextColor = GetSettingValueByKey("TertiaryButtonStyleKey").Split('|')[0];
                    
                    // Not applying localization here considering the number of records, so instead used this functional approach.
                    appointmentsData.Appointments.ForEach(appointment =>
                    {
                        // Example: location "Ward A" and provider "P" give "Ward A,P", no location
                        // gives "P", and no provider gives the location or an empty string.
                        // Description from the server is overwritten here.
                        if (string.IsNullOrWhiteSpace(appointment.ProviderName))
                        {
                            appointment.Description = string.IsNullOrWhiteSpace(appointment.AppointmentLocation) ? string.Empty : appointment.AppointmentLocation;
                        }
                        else
                        {
                            appointment.Description = (string.IsNullOrWhiteSpace(appointment.AppointmentLocation) ? appointment.ProviderName : appointment.AppointmentLocation + "," + appointment.ProviderName);
                        }

                        // Only the Text type gets the calendar icon; every other type gets the
                        // video icon.
                        appointment.IconPath = appointment.AppointmentType == AppointmentTypes.Text ? "Badge-calendar.svg" : "Video-consult.svg";

                        appointment.Date = ConvertToLocalDateTimeString(appointment.AppointmentStartDate, uiDateFormat, cultureInfoTask.Result);

                        // Tab 0 shows a start–end time range and an empty transparent badge. Any
                        // other tab shows no time range but a status badge coloured by status.
                        if (selectedTabIndex == 0)
                        {
                            appointment.TimeDuration = ConvertToLocalDateTimeString(appointment.AppointmentStartDate, uiTimeFormat, cultureInfoTask.Result) + " - " +
                                                      ConvertToLocalDateTimeString(appointment.AppointmentEndDate, uiTimeFormat, cultureInfoTask.Result);

                            appointment.RHSBottomValue = string.Empty;
                            appointment.RHSBottomValueColor = Color.Transparent;
                            appointment.RHSBottomTextColor = GetSettingValueByKey("SecondaryTextColorKey");
                        }
                        else
                        {
                            appointment.TimeDuration = string.Empty;
                            // The status enum name itself is used as the resource key for the
                            // badge text.
                            appointment.RHSBottomValue = GetResourceValueByKey(appointment.AppointmentStatus.ToString());
                            appointment.RHSBottomValueColor = appointment.AppointmentStatus == AppointmentStatus.NoShow ?
                                                              Color.FromHex(appointmentStatusColors[0]) : Color.FromHex(appointmentStatusColors[1]);
                            appointment.RHSBottomTextColor = appointmentTextColor;
                        }
                    });
                    // ErrorCode is set to NoError only on this branch; the empty branch sets only
                    // a description.
                    appointmentsData.ErrorCode = ErrorCodes.NoError;
                }
                else
                {
                    // With -1 as the count, the whole NotFoundAppoinmentKey text is used; with any
                    // other count, only the part before its first bar is used.
                    appointmentsData.ErrorDescription = noOfAppointments == -1 ? GetResourceValueByKey("NotFoundAppoinmentKey") : GetResourceValueByKey("NotFoundAppoinmentKey").Split('|')[0];
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the database, resources or a bad colour hex all end here.
                appointmentsData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                appointmentsData.ErrorDescription = GetErrorDescription(appointmentsData.ErrorCode.ToString());
                LogErrors($"{_FILE_NAME}.GetAppointmentsPageDataAsync()", ex);
            }
        }

        /// <summary>
        /// Gets the tab resouces and setting asynchronous.
        /// </summary>
        /// <param name="appointmentsData">The appointments data.</param>
        private async Task GetTabResoucesAndSettingAsync(AppointmentsDTO appointmentsData)
        {
            // Page resources and settings load in parallel. The lookups below read from what these
            // calls loaded, so they must finish first.
            await Task.WhenAll(GetPageResources(true, new string[]{ "AppointmentTypesGroup", "MenuGroup", "VideoConsultPageGroup" }),
                               GetPageSettings((new string[] { "AppointmentsGroup", "CommonGroup", "StylesGroup" }))).ConfigureAwait(false);

            // The tab setting is a bar-separated list, and it becomes null when the setting is
            // missing.
            appointmentsData.TabSettings = GetSettingValueByKey("AppointmentTabsKey")?.Split('|').ToList();
            // Example: "TabA:1|TabB:2" gives keys TabA and TabB, each paired with its resource
            // text. The result is null when there are no tabs.
            appointmentsData.TaskResourceKeys = appointmentsData.TabSettings?.Count > 0 ? appointmentsData.TabSettings.Select(setting => GetTabResourceKey(setting)).ToList() : null;
            appointmentsData.ListTitle = GetResourceValueByKey("AppointmentsMenuGroup");
        }

        /// <summary>
        /// Gets the appointment data asynchronous.
        /// </summary>
        /// <param name="appointmentData">The appointment data.</param>
        public async Task GetAppointmentDataAsync(AppointmentsDTO appointmentData)
        {
            // Failures set ErrorWhileRetrievingRecords with a matching description.
            try
            {
                // The culture lookup, resources, settings and the single-appointment database read
                // all run at once. The database call fills appointmentData.Appointment.
                var cultureTask = GetCultureInfoAsync();
                await Task.WhenAll(GetPageResources(true, new string[]{ "AppointmentTypesGroup", "VideoConsultPageGroup", "MenuGroup" }),
                                   GetPageSettings((new string[] { "CommonGroup", "StylesGroup" })),
                                   new AppointmentsDatabase().GetAppointmentAsync(appointmentData),
                                   cultureTask
                                  );

                // A missing appointment sets only the description and returns early, leaving
                // ErrorCode as it was.
                if (appointmentData.Appointment == null)
                {
                    appointmentData.ErrorDescription = GetErrorDescription("NotFoundAppoinmentKey");
                    return;
                }
                
                var timeFormat = GetTimeFormat();
                appointmentData.Appointment.AppointmentStartTime = ConvertToLocalDateTimeString(appointmentData.Appointment.AppointmentStartDate, timeFormat, cultureTask.Result);
                appointmentData.Appointment.AppointmentEndTime = ConvertToLocalDateTimeString(appointmentData.Appointment.AppointmentEndDate, timeFormat, cultureTask.Result);

                // Without a photo, the provider's initials are shown. Otherwise the stored bytes
                // are shown, and the lambda builds a new stream each time the image source opens
                // it.
                if (appointmentData.Appointment.ProviderPhoto == null)
                {
                    appointmentData.Appointment.NameInitials = GetInitialsAsync(appointmentData.Appointment.ProviderName);
                }
                else
                {
                    appointmentData.Appointment.IconSource = ImageSource.FromStream(() => new MemoryStream(appointmentData.Appointment.ProviderPhoto));
                }

                // The video icon is always used here, whatever the appointment type.
                appointmentData.Appointment.IconPath = "Video-consult.svg";
                // Example shape: the start shown as date plus time, then " - ", then only the end
                // time.
                appointmentData.Appointment.FormatedDate = ConvertToLocalDateTimeString(appointmentData.Appointment.AppointmentStartDate, GetDateFormat("AppointmentDateFormatKey") + " " + GetTimeFormat(), cultureTask.Result) + " - " +
                                          ConvertToLocalDateTimeString(appointmentData.Appointment.AppointmentEndDate, GetTimeFormat(), cultureTask.Result);
                // CreatedBy and LastModifiedBy are reused to carry the waiting-room button text
                // and the waiting message, which is formatted with the provider's name.
                appointmentData.CreatedBy = GetResourceValueByKey("EnterWaitingRoom");
                appointmentData.Appointment.CallTitle = string.Format(GetResourceValueByKey("VideoConsultInfoTitleKey"), appointmentData.Appointment.ProviderName);
                appointmentData.Appointment.StartingCallTitle = string.Format(GetResourceValueByKey("StartingVideoConsultTitleKey"), appointmentData.Appointment.ProviderName);
                appointmentData.LastModifiedBy = string.Format(GetResourceValueByKey("WaitingForJoinKey"), appointmentData.Appointment.ProviderName);
                // The video-call error text is set on success too, so the page has it ready if a
                // later call fails.
                appointmentData.ErrorDescription = GetResourceValueByKey("ErrorWhileVideoCallKey");
                appointmentData.ErrorCode = ErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                appointmentData.ErrorCode = ErrorCodes.ErrorWhileRetrievingRecords;
                appointmentData.ErrorDescription = GetErrorDescription(appointmentData.ErrorCode.ToString());
                LogErrors($"{_FILE_NAME}.GetAppointmentDataAsync()", ex);
            }
        }

        /// <summary>
        /// Schedules the appointment notifications.
        /// </summary>
        /// <param name="appointments">The appointments.</param>
        public async Task ScheduleAppointmentNotifications(List<AppointmentModel> appointments)
        {
            // The two groups are loaded first because every setting and resource lookup below
            // reads from them.
            await Task.WhenAll(GetPageResources(true, new[] { "VideoConsultPageGroup" }),
                               GetPageSettings(new[] { "CommonGroup" }));

            var notificationService = DependencyService.Get<INotificationService>();

            // Both values are in minutes, since they are passed on to AddMinutes. A missing
            // setting converts to 0.
            int defaultTimeOut = Convert.ToInt32(GetSettingValueByKey("AppointmentDefaultTimeOut"));
            int snoozeTimeOut = Convert.ToInt32(GetSettingValueByKey("AppointmentSnoozeTimeOut"));

            // The order of this list matters, because CreateNotificationInstance reads it by
            // index: title, date format, text after the date, then the three action labels.
            // ReminderNotificationTextKey must contain a bar, or index 1 throws.
            var notificationResources = new List<string>
            {
                GetResourceValueByKey("AlertTitleKey"),
                GetResourceValueByKey("ReminderNotificationTextKey").Split('|')[0],
                GetResourceValueByKey("ReminderNotificationTextKey").Split('|')[1],
                GetResourceValueByKey("SnoozeTextKey"),
                GetResourceValueByKey("IgnoreTextKey"),
                GetResourceValueByKey("OpenTextKey")
            };

            foreach (var appointment in appointments)
            {
                // Example: with a default timeout of 15, an Active appointment 60 minutes away
                // gets both reminders, while one 10 minutes away gets none.
                if ((appointment.AppointmentStatus == AppointmentStatus.Active) &&
                    ((appointment.AppointmentStartDate.LocalDateTime - DateTime.Now).TotalMinutes >= defaultTimeOut))
                {
                    // Two notifications are shown: a regular one that fires defaultTimeOut minutes
                    // before the start and a snooze one that fires snoozeTimeOut minutes before
                    // it.
                    notificationService.Show(CreateNotificationInstance(appointment, defaultTimeOut, notificationResources));
                    notificationService.Show(CreateNotificationInstance(appointment, snoozeTimeOut, notificationResources, true));
                }
                else if (appointment.AppointmentStatus == AppointmentStatus.Cancelled)
                {
                    // Cancelled appointments remove both reminders by the positive and negated IDs
                    // that CreateNotificationInstance assigns. Other statuses are left untouched.
                    notificationService.Cancel((int)appointment.AppointmentID);
                    notificationService.Cancel((int)(appointment.AppointmentID * -1));
                }

            }
        }

        /// <summary>
        /// Creates the notification instance.
        /// </summary>
        /// <param name="appointmentModel">The appointment model.</param>
        /// <param name="time">The time.</param>
        /// <param name="notificationResources">The notification resources.</param>
        /// <param name="isSnoozeOperation">Whether this is the snooze notification.</param>
        /// <returns>Instance of NotificationRequest</returns>
        private NotificationRequest CreateNotificationInstance(AppointmentModel appointmentModel, int time, List<string> notificationResources, bool isSnoozeOperation = false)
        {
            // The payload list is built in a fixed order: the constant below, the notification ID,
            // the appointment ID, the snooze flag in lower case, then the serialised action
            // labels.
            var returnData = new List<string>();

            returnData.Add("M111");

            var localNotification = new NotificationRequest();
            localNotification.BadgeNumber = 1;
            // The snooze reminder uses the negated appointment ID, so both reminders for one
            // appointment have distinct IDs; the cancel calls rely on the same pair.
            if (isSnoozeOperation)
            {
                localNotification.NotificationId = (int)appointmentModel.AppointmentID * -1;
            }
            else
            {
                localNotification.NotificationId = (int)appointmentModel.AppointmentID;
            }
            returnData.Add(Convert.ToString(localNotification.NotificationId));
            localNotification.Title = notificationResources[0];
            // The culture lookup is waited on synchronously here, and the start time is formatted
            // with the date format from the resources, followed by the reminder text.
            localNotification.Description = ConvertToLocalDateTimeString(appointmentModel.AppointmentStartDate, notificationResources[1], GetCultureInfoAsync().Result) + notificationResources[2];
            localNotification.IsSnoozeRequest = isSnoozeOperation;
            returnData.Add(Convert.ToString(appointmentModel.AppointmentID));
            returnData.Add(isSnoozeOperation.ToString().ToLower());
            // The labels keep the resource order: snooze, ignore, open.
            var notiActions = new List<string>
            {
               notificationResources[3],
               notificationResources[4],
               notificationResources[5]
            };
            ObjectSerializer<List<string>> objSerRetDataActions = new ObjectSerializer<List<string>>();
            returnData.Add(objSerRetDataActions.SerializeObject(notiActions));
            ObjectSerializer<List<string>> objSerRetData = new ObjectSerializer<List<string>>();
            // The whole payload, including the already serialised labels, is serialised again as a
            // single string.
            localNotification.ReturningData = objSerRetData.SerializeObject(returnData);
            // Example: a start of 10:00 local time with a time of 15 gives a notify time of 09:45.
            localNotification.NotifyTime = appointmentModel.AppointmentStartDate.LocalDateTime.AddMinutes(-time);
            return localNotification;
        }

        /// <summary>
        /// Gets the tab key and its resource value for the specified setting.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <returns> Value of KeyValuePair</returns>
        private KeyValuePair<string, string> GetTabResourceKey(string setting) => new KeyValuePair<string, string>(setting.Split(':')[0], GetResourceValueByKey(setting.Split(':')[0]));
    }
}
