/*
 * Fetches the current date and time from the server into the caller's BaseDTO.CreatedOn, falling
 * back to the device's UtcNow when the request, the parsing or the data fails. The result's error
 * code and description come from the HTTP response first, then the first record's CurrentDateTime
 * field is parsed.
 */
using Newtonsoft.Json.Linq;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalmeDor.UK.BusinessLogic
{
    public class UTCDateTimeService : BaseService
    {
        private const string _FILE_NAME = "UTCDateTimeService";

        public async Task SyncUTCDateTimeFromServerAsync(BaseDTO operationResult, HttpClient httpClient)
        {
            try
            {
                var httpService = new HttpService();
                ServiceDTO response = new ServiceDTO();
                // The request uses CancellationToken.None, so a caller cannot cancel it.
                await httpService.GetAsync<List<KeyValuePair<string, string>>>(response, new HttpRequestModel<List<KeyValuePair<string, string>>>()
                {
                    CancellationToken = CancellationToken.None,
                    AuthType = AuthorizationType.Basic,
                    URLWithoutBaseURL = "jsonapi/Comps/CurrentDateTime"
                }).ConfigureAwait(false);
                // A failed call skips parsing, so this copied error code alone triggers the
                // fallback below.
                operationResult.ErrorCode = response.ErrorCode;
                operationResult.ErrorDescription = response.ErrorDescription;

                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    JToken checkdateJToken = CheckServiceResponseDataAsync(response.Response);
                    // A successful call with no data leaves ErrorCode as NoError, so CreatedOn is not
                    // replaced by the fallback.
                    if (checkdateJToken != null && checkdateJToken.HasValues)
                    {
                        // A first record whose CurrentDateTime is empty or whitespace takes the
                        // else branch and sets ConnectFailure, which forces the UtcNow fallback.
                        if (!string.IsNullOrWhiteSpace((string)checkdateJToken[0]["CurrentDateTime"]))
                        {
                            // The explicit cast parses the token into a DateTimeOffset; a value
                            // that cannot be parsed throws and lands in the catch.
                            operationResult.CreatedOn = (DateTimeOffset)checkdateJToken[0]["CurrentDateTime"];
                            operationResult.ErrorCode = ErrorCodes.NoError;
                        }
                        else
                        {
                            operationResult.ErrorCode = ErrorCodes.ConnectFailure;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast, becomes a generic Error and is logged
                // with the method name.
                operationResult.ErrorCode = ErrorCodes.Error;
                LogErrors("UTCDateTimeService.SyncUTCDateTimeFromServerAsync()", ex);
            }

            // This runs after both the success path and the catch, so every non-NoError outcome
            // ends with CreatedOn set to the device's UTC time.
            if (operationResult.ErrorCode != ErrorCodes.NoError)
            {
                operationResult.CreatedOn = System.DateTimeOffset.UtcNow;
            }
        }
    }
}
