/*
 * Moves patient consent records between the server and a local database. Consents changed since
 * the last sync are downloaded, filtered and saved marked as synced. The UI reads them back with
 * display names from page resources, checks whether any still await approval, and saves a single
 * consent locally. SyncConsentsToServerAsync then sends the consents the database returns for
 * syncing, one PATCH at a time, and writes back which ones went through. Each method logs failures
 * and reports them through ErrorCode fields instead of throwing, except IsConsentApprovalPending,
 * which answers false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;

namespace TalmeDor.UK.BusinessLogic
{
    public class PatientConsentService : BaseService
    {
        #region Sync data to Local DB
        /// <summary>
        /// Used as the prefix of the method name in each error this class logs.
        /// </summary>
        private const string _FILE_NAME = "InformedConsentService";

        /// <summary>
        /// The request carries the AppName preference as MobileApp and the last sync time in UTC
        /// with milliseconds. returnResult gets the HTTP code, then the save's code and RecordCount
        /// when at least one consent is stored.
        /// </summary>
        public async Task PatientConsentDataSyncFromServer(BaseDTO returnResult, HttpClient httpClient,
           DateTimeOffset lastSyncDateTime, CancellationToken cancellationToken)
        {
            try
            {
                var response = new ServiceDTO();
                var httpService = new HttpService();

                // Set data
                await httpService.GetAsync(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("PatientsConsentsUrlKey"),
                    QueryParameters = new Dictionary<string, string>
                    {
                        {"MobileApp", Xamarin.Essentials.Preferences.Get("AppName", null)},
                        {"ModifiedSince", lastSyncDateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")},
                    },
                    CancellationToken = cancellationToken
                });

                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == Enums.ErrorCodes.NoError)
                {
                    // A response without a data member yields null here, so nothing is saved and
                    // the HTTP code stands.
                    JToken dsConsents = JToken.Parse(response.Response)["data"];
                    if (dsConsents != null && dsConsents.HasValues)
                    {
                        // Items with a blank ConsentLineID are dropped before mapping, and a
                        // missing ActionsAllowed becomes None. IsPrimaryConsent goes through
                        // Convert.ToBoolean, where null gives false and text other than true or
                        // false throws; that failure, like a non-numeric ConsentLineID, fails the
                        // whole batch via the catch.
                        var consentData = new InformedConsentDTO
                        {
                            Consents = dsConsents.Where(dataItem =>
                                !string.IsNullOrWhiteSpace((string)dataItem["ConsentLineID"])).Select(dataItem => new InformedConsentModel
                                {
                                    ConsentLineId = (long)dataItem["ConsentLineID"],
                                    ConsentTypeName = (string)dataItem["ConsentTypeName"],
                                    Status = ((string)dataItem["Status"]).ToEnum<Enums.ConsentStatus>(true),
                                    AllowedActions = string.IsNullOrWhiteSpace((string)dataItem["ActionsAllowed"]) ? Enums.ConsentActions.None :
                                        ((string)dataItem["ActionsAllowed"]).ToEnum<Enums.ConsentActions>(true),
                                    IsPrimary = Convert.ToBoolean((string)dataItem["IsPrimaryConsent"]),
                                    RequiredReasonForAction = ((string)dataItem["RequiredReasonForAction"]).ToEnum<Enums.ConsentActions>(true),
                                    ReasonTextGranted = (string)dataItem["ReasonTextGranted"],
                                    ReasonTextRevoked = (string)dataItem["ReasonTextRevoked"],
                                    ConsentOrganisationName = Convert.ToString(dataItem["ConsentTo_First"]),
                                    IsSynced = true
                                }).ToList()
                        };

                        // If every item was dropped, nothing is saved and RecordCount stays unset.
                        if (consentData.Consents?.Count > 0)
                        {
                            await new InformedConsentDatabase().SaveConsentDataAsync(consentData);
                            returnResult.ErrorCode = consentData.ErrorCode;
                            returnResult.RecordCount = consentData.Consents.Count;
                        }
                    }
                }
            }
            catch (Exception exce)
            {
                // Any parse or save failure reports ErrorWhileDataSynchroniztion, replacing whatever code the HTTP
                // call had set.
                returnResult.ErrorCode = Enums.ErrorCodes.ErrorWhileDataSynchroniztion;

                LogErrors($"{_FILE_NAME}.PatientConsentDataSyncFromServer()", exce);
            }
        }


        #endregion
        #region Consent Approval

        /// <summary>
        /// Fills informedConsents from the database and stores resources in the _pageResources
        /// field. Only then does it look up each ConsentTypeName through GetResourceValueByKey to
        /// set the display name. On success ErrorCode is whatever the database read set.
        /// </summary>
        public async Task GetInformedConsents(InformedConsentDTO informedConsents, ResourceDTO resources)
        {
            try
            {
                using (InformedConsentDatabase db = new InformedConsentDatabase())
                {
                    await db.GetConsentsAsync(informedConsents);

                    _pageResources = resources;
                    foreach (var consent in informedConsents.Consents)
                    {
                        consent.ConsentTypeDisplayName = GetResourceValueByKey(consent.ConsentTypeName);
                    }
                }
            }
            catch (Exception exce)
            {
                informedConsents.ErrorCode = Enums.ErrorCodes.Error;
                LogErrors($"{_FILE_NAME}.GetInformedConsents()", exce);
            }
        }
        /// <summary>
        /// Answers true only when the pending-approval query reports NoError and returns at least
        /// one consent; a query error, an empty list or an exception all give false.
        /// </summary>
        public async Task<bool> IsConsentApprovalPending()
        {
            try
            {
                var pendingConsentData = new InformedConsentDTO();

                using (InformedConsentDatabase db = new InformedConsentDatabase())
                {
                    await db.GetApprovalPendingConsentsAsync(pendingConsentData);
                }

                if (pendingConsentData.ErrorCode == Enums.ErrorCodes.NoError)
                {
                    if (pendingConsentData.Consents?.Count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch(Exception exce)
            {
                LogErrors($"{_FILE_NAME}.IsConsentApprovalPending()", exce);
                return false;
            }
        }
        /// <summary>
        /// On an exception consentModel.ErrorCode becomes Error; otherwise it keeps whatever the
        /// save set.
        /// </summary>
        public async Task SaveInformationConsent(InformedConsentModel consentModel)
        {
            try
            {
                using (InformedConsentDatabase db = new InformedConsentDatabase())
                {
                    await db.SaveConsentDataAsync(consentModel);
                }
            }
            catch (Exception exce)
            {
                consentModel.ErrorCode = Enums.ErrorCodes.Error;
                LogErrors($"{_FILE_NAME}.SaveInformationConsent()", exce);
            }

        }

        /// <summary>
        /// Sends each consent one at a time and records its result on the consent itself. Once the
        /// loop ends, all of them, including any it never reached, are passed back to the database
        /// to update sync status. MapErrorResponse then receives the total count and the first
        /// consent whose code is not NoError, or null when every one succeeded.
        /// </summary>
        public async Task SyncConsentsToServerAsync(BaseDTO returnResult, HttpClient httpClient, CancellationToken cancellationToken)
        {
            try
            {
                var consentData = new InformedConsentDTO();

                await new InformedConsentDatabase().GetConsentForSyncToServerAsync(consentData);

                if (consentData.Consents?.Count > 0)
                {
                    foreach (var consent in consentData.Consents)
                    {
                        var response = new ServiceDTO();
                        var httpService = new HttpService();

                        // The consent's ID is appended to the configured path, so ConsentLineId 42
                        // goes to the PatientsConsentsUrlKey setting's value followed by /42; the
                        // setting is read again for each consent.
                        await httpService.PatchAsync(response, new HttpRequestModel<string>
                        {
                            URLWithoutBaseURL = $"{await new SettingsService().GetSettingsValueByKeyAsync("PatientsConsentsUrlKey")}/{consent.ConsentLineId.ToString()}",
                            ContentToSend = ConsentDataToJsonAsync(consent),
                            CancellationToken = cancellationToken
                        });

                        consent.ErrorCode = response.ErrorCode;

                        if (response.ErrorCode == Enums.ErrorCodes.NoError)
                        {
                            consent.IsSynced = true;
                        }
                        else
                        {
                            // A token error ends the loop, leaving the remaining consents unsent;
                            // any other failure only marks this consent and moves on.
                            if (IsTokenError(response))
                            {
                                break;
                            }
                        }
                    }

                    await new InformedConsentDatabase().UpdateConsentsSyncStatusAsync(consentData);
                    MapErrorResponse(returnResult, consentData.Consents.Count,
                        consentData.Consents.FirstOrDefault(c => c.ErrorCode != Enums.ErrorCodes.NoError));
                }
            }
            catch (Exception exce)
            {
                // Unlike the download path, an exception here reports the generic Error code.
                returnResult.ErrorCode = Enums.ErrorCodes.Error;

                LogErrors($"{_FILE_NAME}.SyncConsentsToServerAsync()", exce);
            }
        }

        /// <summary>
        /// Builds the PATCH body by hand, for example
        /// {"data":{"type":"PatientsConsents","id":42,"Status":"&lt;Status ToString
        /// text&gt;","ReasonTextGranted":...,"ReasonTextRevoked":...}}. The id is written as a
        /// number, and a null reason is written as JSON null.
        /// </summary>
        private string ConsentDataToJsonAsync(InformedConsentModel consent)
        {
            var stringwriter = new System.IO.StringWriter();
            var jsonWriter = new JsonTextWriter(stringwriter);

            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("data");

            jsonWriter.WriteStartObject();

            jsonWriter.WritePropertyName("type");
            jsonWriter.WriteValue("PatientsConsents");
            jsonWriter.WritePropertyName("id");
            jsonWriter.WriteValue(consent.ConsentLineId);

            jsonWriter.WritePropertyName("Status");
            jsonWriter.WriteValue(consent.Status.ToString());

            jsonWriter.WritePropertyName("ReasonTextGranted");
            jsonWriter.WriteValue(consent.ReasonTextGranted);

            jsonWriter.WritePropertyName("ReasonTextRevoked");
            jsonWriter.WriteValue(consent.ReasonTextRevoked);

            jsonWriter.WriteEndObject();

            jsonWriter.WriteEndObject();

            return stringwriter.ToString();
        }
        #endregion
    }
}
