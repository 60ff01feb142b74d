using System.Collections.Generic;
using System.Threading;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// Describes one HTTP request made by HttpService.
    /// </summary>
    /// <typeparam name="T">Type of the content sent in the body</typeparam>
    public class HttpRequestModel<T>
    {
        /// <summary>
        /// Base URL; when empty the selected environment's URL is used.
        /// </summary>
        public string BaseURL { get; set; }

        /// <summary>
        /// Path of the endpoint below the base URL.
        /// </summary>
        public string URLWithoutBaseURL { get; set; }

        /// <summary>
        /// HTTP method name (GET, POST, PATCH, DELETE).
        /// </summary>
        public string HttpMethod { get; set; }

        /// <summary>
        /// Authorization scheme; calls that set none are bearer calls.
        /// </summary>
        public AuthorizationType AuthType { get; set; } = AuthorizationType.Bearer;

        /// <summary>
        /// Token sent in the Authorization header; when empty it is loaded for the AuthType.
        /// </summary>
        public string AuthToken { get; set; }

        /// <summary>
        /// Whether an Authorization header is sent.
        /// </summary>
        public bool RequiresAuthToken { get; set; } = true;

        /// <summary>
        /// Content type of the body.
        /// </summary>
        public HttpContentType ContentType { get; set; }

        /// <summary>
        /// Content sent in the body.
        /// </summary>
        public T ContentToSend { get; set; }

        /// <summary>
        /// Query string parameters.
        /// </summary>
        public Dictionary<string, string> QueryParameters { get; set; }

        /// <summary>
        /// Extra headers added to the request.
        /// </summary>
        public Dictionary<string, string> DefaultHeaders { get; set; }

        /// <summary>
        /// Client identifier for the X-ClientId / X-Signature headers.
        /// </summary>
        public string ClientIdentifier { get; set; }

        /// <summary>
        /// Client secret used to sign the request.
        /// </summary>
        public string ClientSecret { get; set; }

        /// <summary>
        /// Token that cancels the request.
        /// </summary>
        public CancellationToken CancellationToken { get; set; }
    }
}
