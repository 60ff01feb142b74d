/*
 * Sends GET, POST, PATCH and DELETE requests to a JSON service and turns each reply into the app's
 * ErrorCodes on a ServiceDTO or BaseDTO. Before a request goes out, the base URL and authorization
 * token are filled in if they are blank. GetAsync follows paged results by rewriting a
 * page[number] query parameter, and it merges each page's "data" array into the first page's
 * object. The write methods share SendHttpRequest, which builds the body, the headers and an
 * optional HMAC signature. Errors from MapHTTPResponseAsync pass to HandelErrorCodesAsync, which
 * can renew the token and call GetAsync or SendAsync again through RetryServiceCallAsync.
 * Concurrent calls coordinate through the shared "TokenRefreshInProgress" preference.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// Keeps no instance state. Each request builds its own HttpClient, and the only shared state
    /// is the "TokenRefreshInProgress" preference and the tokens in secure storage.
    /// </summary>
    public class HttpService : BaseService
    {
        #region Private Constants

        /// <summary>
        /// Used as the prefix of every tag passed to LogErrors, for example
        /// "HttpService.GetAsync()".
        /// </summary>
        private const string _FILE_NAME = "HttpService";

        #endregion Private Constants

        #region Constructor

        public HttpService()
        {
        }

        #endregion Constructor

        #region Public Methods

        //Get service call
        public async Task GetAsync<T>(ServiceDTO responseData, HttpRequestModel<T> httpRequestData, int retryCount = 0, bool httpExceptionLogOnClient = true)
        {
            // The result goes into responseData and is not returned, so callers read ErrorCode and
            // Response afterwards. retryCount is carried into every nested retry, and the
            // InvalidOperationException branch and the InvalidToken and TokenRevoked branches only
            // retry while it is below 2.
            try
            {
                // Basic-authorized calls go ahead even while a refresh is running. Other calls
                // skip to RetryServiceCallAsync at the end of the method, which waits for the flag
                // to clear and then starts GetAsync again.
                if ((httpRequestData.AuthType == AuthorizationType.Basic) || (!Preferences.Get("TokenRefreshInProgress", false)))
                {
                    // Fills BaseURL and AuthToken only when they are blank. A retry clears
                    // AuthToken first, so this step then reads whichever token is now in secure
                    // storage.
                    await GetUrlAndAuthTokenAsync(httpRequestData);

                    int currentIteration = 1;
                    // Starting at 1 makes the loop run once. Only the first page's meta.page can
                    // raise this value.
                    double totalPages = 1; //Its default value first time to iterate next calls

                    //Add concat all data
                    JObject joResponse = null;

                    // This first URI is only used for the Host header in AddDefaultHeaders,
                    // because the loop builds a new one for each page. Keys and values are joined
                    // as given, with no escaping.
                    var requestUri = new Uri(httpRequestData.BaseURL + httpRequestData.URLWithoutBaseURL);
                    if (httpRequestData.QueryParameters?.Count > 0)
                    {
                        requestUri = new Uri(httpRequestData.BaseURL + httpRequestData.URLWithoutBaseURL + "?" + string.Join("&", httpRequestData.QueryParameters.Select(queries => queries.Key + "=" + queries.Value).ToArray()));
                    }
                    else
                    {
                        // An empty dictionary is created so the loop can add page[number] to it.
                        // This changes the caller's model.
                        httpRequestData.QueryParameters = new Dictionary<string, string>();
                    }

                    var handler = DependencyService.Get<IHttpClientHandler>()?.GetHttpClientHandler();
                    var timeoutValue = await new SettingsService().GetSettingsValueByKeyAsync(SettingsConstants.S_HTTP_REQUEST_TIMEOUT_MINS_KEY);
                    // The setting is read as whole minutes, and a blank value gives 1 minute. For
                    // example, "5" gives a five-minute timeout. A value that isn't a number makes
                    // Convert.ToInt32 throw, and the general catch then ends the call with Error.
                    var httpClient = new HttpClient(handler) { Timeout = new TimeSpan(0, string.IsNullOrWhiteSpace(timeoutValue) ? 1 : Convert.ToInt32(timeoutValue), 0) };
                    AddDefaultHeaders(httpRequestData, httpClient, requestUri);

                    // Example: with total-results 45 and size 20, 45 / 20.0 = 2.25 rounds up to 3,
                    // so pages 1, 2 and 3 are requested.
                    while (currentIteration <= totalPages) //run loop to iterate all the api pages
                    {
                        // Dictionary.Add throws on a duplicate key, and a retry reuses the same
                        // dictionary with the last page number still in it. The old entry is
                        // therefore removed before the new one is added.
                        httpRequestData.QueryParameters.Remove("page[number]");
                        httpRequestData.QueryParameters.Add("page[number]", currentIteration.ToString()); //Used to indicate the current page number to be called. Always called for each execution
                        requestUri = new Uri(httpRequestData.BaseURL + httpRequestData.URLWithoutBaseURL + "?" + string.Join("&", httpRequestData.QueryParameters.Select(queries => queries.Key + "=" + queries.Value).ToArray()));

                        var httpResponseData = await httpClient.GetAsync(requestUri, httpRequestData.CancellationToken).ConfigureAwait(false);

                        // ErrorCode and Response are overwritten on every page. The loop keeps
                        // going after a failed page that isn't retried, so the final ErrorCode is
                        // the one from the last page requested.
                        await MapHTTPResponseAsync(responseData, httpResponseData);

                        //Handle different error codes and call the http request again
                        if (await HandelErrorCodesAsync(httpRequestData, responseData, retryCount, true))
                        {
                            // A true result means a nested GetAsync has already filled
                            // responseData, so this call leaves it as it is and stops.
                            return;
                        }

                        // Failed pages and empty bodies add nothing to the merged result, but the
                        // page counter still moves on.
                        if (responseData.ErrorCode == ErrorCodes.NoError && !string.IsNullOrWhiteSpace(responseData.Response))
                        {
                            // JObject.Parse needs an object at the top level. A body that is a
                            // JSON array throws, and the general catch reports it.
                            JObject joItem = JObject.Parse(responseData.Response);
                            if ((joItem != null) && (joItem.Count > 0))
                            {
                                //First request
                                if (currentIteration == 1)
                                {
                                    //Check if page contains page, make sure total page should be greater than 1 excluding the case of first call iteration
                                    if (joItem.ContainsKey("meta"))
                                    {
                                        // This assumes "meta" always holds a "page" object. If
                                        // "page" is missing, the indexer returns null, ToString
                                        // throws, and the general catch turns the whole call into
                                        // Error.
                                        string pageText = joItem["meta"]["page"].ToString();
                                        if (!string.IsNullOrWhiteSpace(pageText))
                                        {
                                            // The page object is parsed again from its text. The
                                            // en-US culture makes the conversions expect "." as
                                            // the decimal separator, whatever the device culture
                                            // is.
                                            var page = JToken.Parse(pageText);
                                            int totalResults = Convert.ToInt32(page["total-results"].ToString(), CultureInfo.GetCultureInfo("en-US"));
                                            double itemSize = Convert.ToDouble(page["size"].ToString(), CultureInfo.GetCultureInfo("en-US"));
                                            // When total-results is 0, totalPages stays at 1 and
                                            // only the first page is fetched.
                                            if (totalResults > 0)
                                            {
                                                totalPages = Math.Ceiling(totalResults / itemSize);
                                            }
                                        }
                                    }
                                    // The first page's object becomes the accumulator, so "meta"
                                    // and the other top-level properties of the final result all
                                    // come from page 1.
                                    joResponse = joItem;
                                }
                                else
                                {
                                    //Else merge jarry now
                                    JArray joResponseData = (JArray)joResponse["data"];
                                    // The code assumes each page has a "data" array.
                                    JArray joResponseItemData = (JArray)joItem["data"];
                                    // Union adds only those items from the new page that are not
                                    // deep-equal to an item already collected, so a record
                                    // repeated across pages appears once.
                                    joResponseData.Merge(joResponseItemData, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Union });
                                    // The merged array is the same instance taken from joResponse.
                                    // Removing it and adding it back leaves "data" as the last
                                    // property of the object.
                                    joResponse.Remove("data");
                                    joResponse.Add("data", joResponseData);
                                }
                            }
                        }

                        currentIteration ++;
                    }

                    // Response is replaced only when at least one page parsed into an object.
                    // Otherwise it keeps whatever MapHTTPResponseAsync last stored.
                    if (!string.IsNullOrWhiteSpace(joResponse?.ToString()))
                    {
                        responseData.Response = joResponse.ToString(); //Map response concat data to responseData
                    }

                    return; //Stop executiong after exiting this first if-block, Exit method once data is retrived successfully            
                }

                // Reached only by a call that is not Basic-authorized while a refresh is running.
                // The retry keeps the same retryCount.
                await RetryServiceCallAsync(responseData, httpRequestData, retryCount, true);
            }
            catch (InvalidOperationException) when (retryCount < 2)
            {
                // Example: with retryCount 0, the first InvalidOperationException retries with 1,
                // the next with 2, and a third is no longer filtered here and falls through to the
                // catch below.
                await RetryServiceCallAsync(responseData, httpRequestData, retryCount + 1, true);
            }
            catch (Exception ex)
            {
                // Any other exception ends as Error, including HttpClient timeouts and
                // cancellation through httpRequestData.CancellationToken, which raise
                // TaskCanceledException.
                responseData.ErrorCode = ErrorCodes.Error;
                if (httpExceptionLogOnClient)
                {
                    LogErrors($"{_FILE_NAME}.GetAsync()", ex);
                }
            }
        }

        //Post service call with data returned
        public async Task<Tout> PostDataAsync<Tin, Tout>(HttpRequestModel<Tin> httpRequestData) where Tout : BaseDTO, new()
        {
            // Unlike PostAsync, this builds a new Tout from the response body and never goes
            // through HandelErrorCodesAsync, so it has no token renewal or retry.
            httpRequestData.HttpMethod = HttpMethod.Post.Method;

            return await SendDataAsync<Tin, Tout>(httpRequestData);
        }

        //Post service call no data returned
        public async Task PostAsync<T>(ServiceDTO responseData, HttpRequestModel<T> httpRequestData)
        {
             // The method is stored on the model, so a retry made by RetryServiceCallAsync through
             // SendAsync sends the same verb again.
             httpRequestData.HttpMethod = HttpMethod.Post.Method;

            await SendAsync(responseData, httpRequestData);
        }

        // Patch service call no data returned
        public async Task PatchAsync<T>(ServiceDTO responseData, HttpRequestModel<T> httpRequestData)
        {
            // SendHttpRequest turns this string into an HttpMethod.
            httpRequestData.HttpMethod = "PATCH";

            await SendAsync(responseData, httpRequestData);
        }

        //Delete service call no data returned
        public async Task DeleteAsync<T>(ServiceDTO responseData, HttpRequestModel<T> httpRequestData)
        {
            // DELETE is the one verb whose form-encoded content may be something other than a
            // key-value list, because SendHttpRequest skips its type check for DELETE.
            httpRequestData.HttpMethod = HttpMethod.Delete.Method;

            await SendAsync(responseData, httpRequestData);
        }

        #endregion Public Methods

        #region Private Methods

        //Send service call
        private async Task SendAsync<T>(ServiceDTO responseData, HttpRequestModel<T> httpRequestData, int retryCount = 0)
        {
            // Makes one attempt and lets HandelErrorCodesAsync retry it. The boolean that method
            // returns is ignored here because no step follows it. Any exception, including the
            // ArgumentException from the content-type check, ends as ConnectFailure.
            try
            {
                var httpResponseData = await SendHttpRequest(httpRequestData).ConfigureAwait(false);

                await MapHTTPResponseAsync(responseData, httpResponseData);

                //Handle different error codes and call the http request again
                await HandelErrorCodesAsync(httpRequestData, responseData, retryCount, false);
            }
            catch (Exception ex)
            {
                responseData.ErrorCode = ErrorCodes.ConnectFailure;
                LogErrors($"{_FILE_NAME}.SendAsync()", ex);
            }
        }

        /// <summary>
        /// Handles the network error codes and retries the service call
        /// </summary>
        /// <param name="responseData"></param>
        /// <param name="retryCount"></param>
        /// <returns>True if service call has been recalled, False otherwise</returns>
        private async Task<bool> HandelErrorCodesAsync<T>(HttpRequestModel<T> httpRequestData, ServiceDTO responseData, int retryCount, bool isGetRequest)
        {
            // Only TokenExpired, TokenRevoked and InvalidToken lead to a retry. A true result
            // tells the caller that a nested call has already written the final outcome into
            // responseData.
            switch (responseData.ErrorCode)
            {
                case ErrorCodes.TokenExpired:
                    //Request new token
                    if (!Preferences.Get("TokenRefreshInProgress", false))
                    {
                        // The flag is set before the refresh is awaited, so other calls now wait
                        // in CheckIsTokenRefreshingAndWaitAsync. ReniewExpiredTokenAsync catches
                        // its own exceptions, so the reset below is also reached when the refresh
                        // fails.
                        Preferences.Set("TokenRefreshInProgress", true);
                        var newToken = await ReniewExpiredTokenAsync();
                        // The refresh result replaces the error, so a failed refresh reports the
                        // refresh error rather than TokenExpired.
                        responseData.ErrorCode = newToken.ErrorCode;
                        responseData.ErrorDescription = newToken.ErrorDescription;
                        Preferences.Set("TokenRefreshInProgress", false);

                        if (newToken.ErrorCode == ErrorCodes.NoError)
                        {
                            if (!string.IsNullOrWhiteSpace(newToken?.Token))
                            {
                                // The retry keeps the same retryCount, because a successful
                                // renewal does not count as a retry.
                                await RetryServiceCallAsync(responseData, httpRequestData, retryCount, isGetRequest);
                                return true;
                            }
                        }

                        // The refresh failed or returned no token. The method returns false, and
                        // responseData holds the refresh error.
                        break;
                    }

                    //Wait for another call to bring new toke, and retry with the new token
                    await RetryServiceCallAsync(responseData, httpRequestData, retryCount, isGetRequest);
                    // Another call is already refreshing. RetryServiceCallAsync waits for it to
                    // finish and then sends the request again with the stored token.
                    return true;

                // After any refresh that is running has finished, the token this request sent is
                // compared with the one now in secure storage.
                case ErrorCodes.TokenRevoked:
                    //Wait for another call to bring new token
                    await CheckIsTokenRefreshingAndWaitAsync();
                    var storedToken = await new SecureStorageService().Retrieve(PreferencesAndSecureStorageConstants.SS_ACCESS_TOKEN_KEY);
                    // An equal token means no other call has replaced it, so a retry sends the
                    // same token again and is capped.
                    if (httpRequestData.AuthToken == storedToken)
                    {
                        //Token is unchanged, retry service call 3 times here
                        if (retryCount < 2)
                        {
                            // retryCount goes 0→1 and then 1→2, and at 2 it stops. That gives the
                            // first attempt plus two retries, three in total.
                            retryCount += 1;
                            await RetryServiceCallAsync(responseData, httpRequestData, retryCount, isGetRequest);
                            return true;
                        }

                        // The retries are used up, and TokenRevoked stays in responseData for the
                        // caller.
                        break;
                    }

                    //Token has been replaced meanwhile, retry with the new token
                    await RetryServiceCallAsync(responseData, httpRequestData, retryCount, isGetRequest);
                    return true;

                // A plain capped retry. Because RetryServiceCallAsync clears AuthToken, each new
                // attempt reads the token from secure storage again.
                case ErrorCodes.InvalidToken:
                    //Retry service call 3 times here
                    if (retryCount < 2)
                    {
                        retryCount += 1;
                        await RetryServiceCallAsync(responseData, httpRequestData, retryCount, isGetRequest);
                        return true;
                    }

                    break;
            }

            // NoError and every other error code, such as BadRequest or InternalServerError, are
            // left to the caller.
            return false;
        }

        //Maps Http response to application uniform model
        private async Task MapHTTPResponseAsync(ServiceDTO responseData, HttpResponseMessage httpResponseData)
        {
            // For statuses other than 2xx, 400, 401 and 500, only ErrorCode changes here. Response
            // and ErrorDescription keep their earlier values, for example those from a previous
            // page or attempt.
            try
            {
                if (httpResponseData != null)
                {
                    if (httpResponseData.IsSuccessStatusCode) // HttpStatusCode 200-299
                    {
                        responseData.ErrorCode = ErrorCodes.NoError;
                        responseData.Response = await httpResponseData.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        switch (httpResponseData.StatusCode)
                        {
                            // A 400 and a 401 are handled the same way. The error code comes from
                            // the JSON body, not from the status.
                            case HttpStatusCode.BadRequest:// HttpStatusCode 400 - Response is resolved at a later point
                            case HttpStatusCode.Unauthorized: // HttpStatusCode 401 - Response is resolved at a later point
                                {
                                    responseData.Response = await httpResponseData.Content.ReadAsStringAsync().ConfigureAwait(false);

                                    if (string.IsNullOrWhiteSpace(responseData.Response))
                                    {
                                        // An empty body gives BadRequest, even for a 401.
                                        responseData.ErrorCode = ErrorCodes.BadRequest;

                                        break;
                                    }

                                    // A body that isn't JSON makes Parse throw, and the catch at
                                    // the end maps that to InternalServerError.
                                    var jObjectErrorItem = JToken.Parse(responseData.Response);

                                    if (jObjectErrorItem != null)
                                    {
                                        if (jObjectErrorItem.HasValues)
                                        {
                                            // A top-level "error" string is matched exactly. For
                                            // example, "invalid_grant" gives InvalidCredentials,
                                            // and a value it doesn't know gives BadRequest.
                                            JToken parentErrorObject = jObjectErrorItem["error"];
                                            //read 'error' level diection structure for APIM login mockup client
                                            if (parentErrorObject != null)
                                            {
                                                switch (parentErrorObject.ToString())
                                                {
                                                    case "password_expired":
                                                        responseData.ErrorCode = ErrorCodes.PasswordExpired;
                                                        break;

                                                    case "invalid_grant":
                                                        responseData.ErrorCode = ErrorCodes.InvalidCredentials;
                                                        break;

                                                    //Seen in OAuth2 invalid grant_type cases, e.g. Refresh Token API call. It can also be from any other API with missing mandatory request headers
                                                    case "invalid_request":
                                                        responseData.ErrorCode = ErrorCodes.InvalidRequest;
                                                        break;

                                                    default:
                                                        responseData.ErrorCode = ErrorCodes.BadRequest;
                                                        break;
                                                }

                                                // Read from the top level next to "error". It stays
                                                // null when that property is missing.
                                                responseData.ErrorDescription = jObjectErrorItem["error_description"]?.ToString();
                                            }
                                            //read 'errors' dotnet core api structure
                                            else
                                            {
                                                // Starts as BadRequest, and the title checks below
                                                // can then narrow it to a token error.
                                                responseData.ErrorCode = ErrorCodes.BadRequest;

                                                JToken parentErrorsObject = jObjectErrorItem["errors"];
                                                if (parentErrorsObject != null)
                                                {
                                                    // Only the title of the last entry in "errors" is
                                                    // checked. An empty array makes Last null, the
                                                    // indexer throws, and the catch turns the result
                                                    // into InternalServerError.
                                                    responseData.ErrorDescription = parentErrorsObject.Last["title"].ToString();
                                                    if (!string.IsNullOrWhiteSpace(responseData.ErrorDescription))
                                                    {
                                                        if (responseData.ErrorDescription.Contains("Authentication failed: Bearer token has expired"))
                                                        {
                                                            responseData.ErrorCode = ErrorCodes.TokenExpired;
                                                            // These break statements leave the switch early. The
                                                            // ErrorCode set here is final, apart from the
                                                            // InvalidCredentials check that follows.
                                                            break;
                                                        }

                                                        // Example: the title "Authentication failed: Unknown
                                                        // Bearer token" gives InvalidToken, which
                                                        // HandelErrorCodesAsync retries up to twice.
                                                        if (responseData.ErrorDescription.Contains("Authentication failed: Unknown Bearer token")
                                                            || responseData.ErrorDescription.Contains("Authentication failed: Bearer token status is Failed"))
                                                        {
                                                            responseData.ErrorCode = ErrorCodes.InvalidToken;
                                                            break;
                                                        }

                                                        if (responseData.ErrorDescription.Contains("Authentication failed: Bearer token status is Revoked")
                                                            || responseData.ErrorDescription.Contains("Authentication failed: Bearer token status is Rejected")
                                                            || responseData.ErrorDescription.Contains("Authentication failed: Bearer token status is Rejected|Revoked"))
                                                        {
                                                            // TokenRevoked makes HandelErrorCodesAsync compare
                                                            // the token it sent with the one in storage.
                                                            responseData.ErrorCode = ErrorCodes.TokenRevoked;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A scalar JSON body such as a bare string ends up
                                            // here. ErrorCode is not set on this path, so it keeps
                                            // the value it had before the call.
                                            responseData.ErrorDescription = jObjectErrorItem.ToString();
                                        }
                                    }

                                    break;
                                }

                            case HttpStatusCode.InternalServerError: //HttpStatusCode 500 - Response is resolved at a later point
                                {
                                    // The code is set first, so a body that can't be parsed still
                                    // leaves InternalServerError.
                                    responseData.ErrorCode = ErrorCodes.InternalServerError;
                                    responseData.Response = await httpResponseData.Content.ReadAsStringAsync().ConfigureAwait(false);

                                    if (!string.IsNullOrWhiteSpace(responseData.Response))
                                    {
                                        var parentErrorsObject = JToken.Parse(responseData.Response)?["errors"];
                                        if (parentErrorsObject != null)
                                        {
                                            if (parentErrorsObject.Count() > 0)
                                            {
                                                // Uses the title of the first entry, while the 400
                                                // and 401 path reads the last. A missing title
                                                // becomes an empty string.
                                                responseData.ErrorDescription = parentErrorsObject.First["title"]?.ToString() ?? string.Empty;
                                            }
                                        }
                                    }

                                    break;
                                }

                            default:
                                {
                                    // Covers statuses such as 403, 404 and 503. Their bodies are
                                    // not read.
                                    responseData.ErrorCode = ErrorCodes.InvalidServiceCallError;
                                    break;
                                }
                        }

                        //Validate if 'error' -> 'invalid_grant' is not really an 'invalid_grant' but a 'invalid refresh token' case
                        if (responseData.ErrorCode == ErrorCodes.InvalidCredentials && responseData.ErrorDescription == "Invalid refresh token")
                        {
                            // Example: a 400 with
                            // {"error":"invalid_grant","error_description":"Invalid refresh
                            // token"} first maps to InvalidCredentials and then ends as
                            // InvalidRefreshToken. The description has to match exactly.
                            responseData.ErrorCode = ErrorCodes.InvalidRefreshToken;
                        }
                    } //end of if-else
                }
                else
                {
                    //no response data from service
                    responseData.ErrorCode = ErrorCodes.NullServiceResponse;
                }
            }
            catch (Exception ex)
            {
                // A body that fails to read or parse gets the same code as a real HTTP 500.
                responseData.ErrorCode = ErrorCodes.InternalServerError;
                LogErrors($"{_FILE_NAME}.MapHTTPResponseAsync()", ex);
            }
        }

        //Renew expired token
        private async Task<AccessToken> ReniewExpiredTokenAsync()
        {
            // ErrorCode on the returned AccessToken reports the outcome. Stored tokens change only
            // when the call succeeds with a non-empty token.
            AccessToken accessToken = new AccessToken();
            try
            {
                var refreshToken = await new SecureStorageService().Retrieve(PreferencesAndSecureStorageConstants.SS_REFRESH_TOKEN_KEY);
                if (string.IsNullOrWhiteSpace(refreshToken))
                {
                    // With no refresh token stored, the method returns BadRequest without making a
                    // network call.
                    accessToken.ErrorCode = ErrorCodes.BadRequest;
                    return accessToken;
                }

                var requestContent = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("grant_type", "refresh_token"),
                                                                               new KeyValuePair<string, string>("refresh_token", refreshToken) };
                // The AccessToken from AuthService takes the place of the local one, and its
                // ErrorCode and ErrorDescription go back through HandelErrorCodesAsync to the
                // caller.
                accessToken = await new AuthService().PostRequestAsync(requestContent);
                if (accessToken.ErrorCode == ErrorCodes.NoError)
                {
                    if (!string.IsNullOrWhiteSpace(accessToken.Token))
                    {
                        await new SecureStorageService().Store(PreferencesAndSecureStorageConstants.SS_ACCESS_TOKEN_KEY, accessToken.Token, true);
                        // Null is passed in place of a blank refresh token, so the stored refresh
                        // token is replaced even when the response carries none.
                        await new SecureStorageService().Store(PreferencesAndSecureStorageConstants.SS_REFRESH_TOKEN_KEY, string.IsNullOrWhiteSpace(accessToken.RefreshToken) ? null : accessToken.RefreshToken, true);
                    }
                }
            }
            catch (Exception ex)
            {
                accessToken.ErrorCode = ErrorCodes.ConnectFailure;
                LogErrors($"{_FILE_NAME}.ReniewExpiredTokenAsync()", ex);
            }

            return accessToken;
        }

        //Send data call
        private async Task<Tout> SendDataAsync<Tin, Tout>(HttpRequestModel<Tin> httpRequestData) where Tout : BaseDTO, new()
        {
            // Only status 200 counts as success. Any other status, including other 2xx codes, goes
            // through GetErrorFromHttpResponse.
            try
            {
                var httpResponseData = await SendHttpRequest(httpRequestData).ConfigureAwait(false);
                if (httpResponseData.StatusCode == HttpStatusCode.OK)
                {
                    // A body of "null" deserializes to null. Setting ErrorCode then throws, and
                    // the catch reports ConnectFailure.
                    var data = JsonConvert.DeserializeObject<Tout>(await httpResponseData.Content.ReadAsStringAsync());
                    data.ErrorCode = ErrorCodes.NoError;

                    return data;
                }

                // The error is copied into a new Tout, so a type derived from BaseDTO gets it too.
                var error = GetErrorFromHttpResponse(httpResponseData);
                return new Tout() { ErrorCode = error.ErrorCode, ErrorDescription = error.ErrorDescription };
            }
            catch (Exception ex)
            {
                LogErrors($"{_FILE_NAME}.SendDataAsync()", ex);
                return new Tout() { ErrorCode = ErrorCodes.ConnectFailure };
            }
        }

        //Send http call to server
        private async Task<HttpResponseMessage> SendHttpRequest<T>(HttpRequestModel<T> httpRequestData)
        {
            HttpResponseMessage httpResponseData;
            // The same gate as in GetAsync: while a refresh is running, only Basic-authorized
            // calls are sent straight away.
            if ((httpRequestData.AuthType == AuthorizationType.Basic) || (!Preferences.Get("TokenRefreshInProgress", false)))
            {
                if (httpRequestData.ContentType == HttpContentType.FormEncoded)
                {
                    // The ArgumentException is not caught in this method. SendAsync and
                    // SendDataAsync each turn it into ConnectFailure.
                    if ((httpRequestData.ContentToSend.GetType() != typeof(List<KeyValuePair<string, string>>)) && (httpRequestData.HttpMethod != HttpMethod.Delete.Method))
                    {
                           throw new ArgumentException("When content-type is application/x-www-form-urlencoded, the content must be sent of type List<KeyValuePair<string, string>> to serialize into corresponding format.");
                    }
                }

                await GetUrlAndAuthTokenAsync(httpRequestData);

                var requestUri = new Uri(httpRequestData.BaseURL + httpRequestData.URLWithoutBaseURL);
                var method = new HttpMethod(httpRequestData.HttpMethod);

                // The body is empty unless a step below replaces it. The signature is computed
                // over these same bytes.
                var requestBody = new ByteArrayContent(new byte[0]);

                HttpClientHandler httpClientHandler;
                // On iOS the handler uses the proxy and decompresses gzip and deflate. On other
                // platforms it allows only TLS 1.2 and checks server certificates through
                // OnValidateCertificate.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    httpClientHandler = new HttpClientHandler()
                    {
                        UseProxy = true,
                        AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip
                    };
                }
                else
                {
                    httpClientHandler = new HttpClientHandler()
                    {
                        SslProtocols = SslProtocols.Tls12,
                        ServerCertificateCustomValidationCallback = OnValidateCertificate
                    };
                }

                // HttpClient.SendAsync buffers the whole response body by default, so the content
                // can still be read after the client is disposed here.
                using (var httpClient = new HttpClient(httpClientHandler))
                {
                    AddDefaultHeaders(httpRequestData, httpClient, requestUri);

                    // Specify request body data
                    if (httpRequestData.ContentType == HttpContentType.FormEncoded)
                    {
                        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(httpRequestData.ContentToSend)))
                        {
                            // ContentToSend is converted to a string only to test for null. A list
                            // becomes its type name, which is not blank, while null becomes "" and
                            // leaves the body empty.
                            requestBody = new FormUrlEncodedContent(httpRequestData.ContentToSend as IEnumerable<KeyValuePair<string, string>>);
                        }
                    }
                    else
                    {
                        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");

                        if (httpRequestData.ContentToSend is string)
                        {
                            // A string is sent exactly as it is, so it must already be JSON. Other
                            // objects are serialized below, and their null properties are left
                            // out.
                            requestBody = new StringContent(httpRequestData.ContentToSend.ToString(), Encoding.UTF8, "application/json");
                        }
                        else
                        {
                            string serializedContent = JsonConvert.SerializeObject(httpRequestData.ContentToSend, Formatting.None, new JsonSerializerSettings()
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                            });
                            requestBody = new StringContent(serializedContent, Encoding.UTF8, "application/json");
                        }
                    }

                    // Populate x-clientid and x-signature header values
                    if (!string.IsNullOrWhiteSpace(httpRequestData.ClientIdentifier) && !string.IsNullOrWhiteSpace(httpRequestData.ClientSecret))
                    {
                        // This step comes after the body is built, because the signature covers
                        // the body's exact bytes.
                        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("X-ClientId", httpRequestData.ClientIdentifier);

                        // The access token is part of the signed data only when RequiresAuthToken
                        // is set. The URI signed has no query string, since this path never adds
                        // one.
                        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("X-Signature", GenerateHMACSignature(httpRequestData.ClientSecret, httpRequestData.ClientIdentifier, method.Method, requestUri.AbsoluteUri, httpRequestData.RequiresAuthToken ? httpRequestData.AuthToken : string.Empty, await requestBody.ReadAsByteArrayAsync()));
                    }

                    HttpResponseMessage res = null;
                    try
                    {
                        var timeoutValue = await new SettingsService().GetSettingsValueByKeyAsync(SettingsConstants.S_HTTP_REQUEST_TIMEOUT_MINS_KEY);
                        // The same minute-based timeout rule as in GetAsync, with a default of one
                        // minute.
                        httpClient.Timeout = new TimeSpan(0, string.IsNullOrWhiteSpace(timeoutValue) ? 1 : Convert.ToInt32(timeoutValue), 0);
                        res = await httpClient.SendAsync(new HttpRequestMessage(method, requestUri) { Content = requestBody }, httpRequestData.CancellationToken).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        LogErrors($"{_FILE_NAME}.SendHttpCallAsync()", ex);
                    }
                    // On a transport failure or timeout this returns null. MapHTTPResponseAsync
                    // turns null into NullServiceResponse, while SendDataAsync would throw on the
                    // null and report ConnectFailure.
                    return res;
                }
            }
            else
            {
                // Waits for the refresh to finish, then clears AuthToken so
                // GetUrlAndAuthTokenAsync reads the new token from storage, then tries again. If
                // another refresh has started by then, it waits again.
                await CheckIsTokenRefreshingAndWaitAsync();
                httpRequestData.AuthToken = null;
                httpResponseData = await SendHttpRequest(httpRequestData);
            }
            return httpResponseData;
        }

        /// <summary>
        /// Called once for each HttpClient. GetAsync uses one client for every page, so all pages
        /// send the Authorization value read before its loop.
        /// </summary>
        private void AddDefaultHeaders<T>(HttpRequestModel<T> httpRequestData, HttpClient httpClient, Uri requestUri)
        {
            if (httpRequestData.DefaultHeaders?.Count > 0)
            {
                foreach (var header in httpRequestData.DefaultHeaders)
                {
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Host is set from the same URI the request goes to.
            httpClient.DefaultRequestHeaders.Host = requestUri.Host;
            if (httpRequestData.RequiresAuthToken)
            {
                // Any auth type other than Bearer gets the "Basic " prefix. A null AuthToken
                // leaves just the prefix.
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", (httpRequestData.AuthType == AuthorizationType.Bearer ? "Bearer " : "Basic ") + httpRequestData.AuthToken);
            }
        }

        //Validate certificate in HTTP client class
        public static bool OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // The result comes only from AuthService.ValidateCertificate on the certificate's
            // public key string. A null certificate passes null to it.
            return new AuthService().ValidateCertificate(certificate?.GetPublicKeyString());
        }

        //Get error message from HTTP response message
        private BaseDTO GetErrorFromHttpResponse(HttpResponseMessage httpResponseData)
        {
            // ReasonPhrase becomes the description. For statuses other than 401, 400 and 404, no
            // ErrorCode is set.
            BaseDTO baseData = new BaseDTO() { ErrorDescription = httpResponseData.ReasonPhrase };
            switch (httpResponseData.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    baseData.ErrorCode = ErrorCodes.BadRequest;
                    break;

                case HttpStatusCode.BadRequest:
                    baseData.ErrorCode = ErrorCodes.BadRequest;
                    break;

                case HttpStatusCode.NotFound:
                    baseData.ErrorCode = ErrorCodes.NotFound;
                    break;
            }

            return baseData;
        }

        private string GenerateHMACSignature(string clientSecret, string clientID, string method, string url, string accessToken, byte[] content)
        {
            // The signed text joins clientID, method, URL and token with nothing between them,
            // then adds the Base64 MD5 of the body. For example, id "c1", "POST", the URL and
            // token "t" give "c1POST<url>t<md5>". An empty body adds nothing.
            string signatureRawData = String.Format("{0}{1}{2}{3}{4}", clientID, method, url, accessToken,
                content.Length > 0 ? Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(content)) : string.Empty);
            // Encoding the secret to Base64 and then decoding it gives back its UTF-8 bytes
            // unchanged, so those bytes are the HMAC key.
            var secretKeyByteArray = Convert.ToBase64String(Encoding.UTF8.GetBytes(clientSecret));

            var hmac = new HMACSHA256();
            // The parameterless HMACSHA256 constructor makes a random key, which this line
            // replaces.
            hmac.Key = Convert.FromBase64String(secretKeyByteArray);

            byte[] signature = hmac.ComputeHash(Encoding.UTF8.GetBytes(signatureRawData));
            // The header value is the Base64 of the 32-byte SHA-256 HMAC.
            return (Convert.ToBase64String(signature));
        }

        private async Task CheckIsTokenRefreshingAndWaitAsync()
        {
            // Runs on a thread-pool thread and reads the preference over and over, with no delay
            // and no time limit, until it reads false. When no refresh is running, it returns at
            // once.
            await Task.Run(() =>
            {
                if (Preferences.Get("TokenRefreshInProgress", false))
                {
                    //Wait for another call to bring new token
                    while (true)
                    {
                        if (!Preferences.Get("TokenRefreshInProgress", false))
                        {
                            break;
                        }
                    }
                }
            });
        }

        private async Task RetryServiceCallAsync<T>(ServiceDTO responseData, HttpRequestModel<T> httpRequestData, int retryCount, bool isGetRequest)
        {
            //Wait for another call to bring new token
            await CheckIsTokenRefreshingAndWaitAsync();

            //Now retry service will have new token
            httpRequestData.AuthToken = null;
            // The retry first waits for any refresh and clears AuthToken so the next attempt
            // reloads it. For Basic auth, the next attempt builds the credentials again.
            // isGetRequest then picks GetAsync or SendAsync, and SendAsync resends the HttpMethod
            // already stored on the model.
            if (isGetRequest)
            {
                await GetAsync(responseData, httpRequestData, retryCount);
            }
            else
            {
                await SendAsync(responseData, httpRequestData, retryCount);
            }
        }

        private async Task GetUrlAndAuthTokenAsync<T>(HttpRequestModel<T> httpRequestData)
        {
            // Only blank values are filled, so a caller can set BaseURL or AuthToken to bypass
            // these lookups.
            if (string.IsNullOrWhiteSpace(httpRequestData.BaseURL))
            {
                httpRequestData.BaseURL = await new AuthService().GetSelectedURL();
            }

            if (string.IsNullOrWhiteSpace(httpRequestData.AuthToken))
            {
                if (httpRequestData.AuthType == AuthorizationType.Bearer)
                {
                    // Bearer tokens come from secure storage, where ReniewExpiredTokenAsync writes
                    // renewed tokens.
                    httpRequestData.AuthToken = await new SecureStorageService().Retrieve(PreferencesAndSecureStorageConstants.SS_ACCESS_TOKEN_KEY);
                }
                else
                {
                    // The selected environment is added to the end of the client id and secret
                    // setting keys. For environment "E", the keys become S_APP_CLIENT_ID_KEY + "E"
                    // and S_APP_CLIENT_SECRET_KEY + "E".
                    var userPreference = new UserPreferencesService().GetPreferencesByKey(PreferencesAndSecureStorageConstants.PR_USER_PREF_SELECTED_ENVIRONMENT_KEY).Value;
                    if (string.IsNullOrWhiteSpace(userPreference))
                    {
                        // With no environment selected, the client id and secret come from
                        // temporary preferences. Either way the token is Base64("id:secret").
                        httpRequestData.AuthToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", Preferences.Get(PreferencesAndSecureStorageConstants.PR_TEMP_CLIENT_ID, "YOUR_CLIENT_ID"), Preferences.Get(PreferencesAndSecureStorageConstants.PR_TEMP_CLIENT_SECRET, "YOUR_CLIENT_SECRET"))));
                    }
                    else
                    {
                        httpRequestData.AuthToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", await new SettingsService().GetSettingsValueByKeyAsync(SettingsConstants.S_APP_CLIENT_ID_KEY + userPreference), await new SettingsService().GetSettingsValueByKeyAsync(SettingsConstants.S_APP_CLIENT_SECRET_KEY + userPreference))));
                    }
                }
            }
        }

        #endregion Private Methods
    }
}
