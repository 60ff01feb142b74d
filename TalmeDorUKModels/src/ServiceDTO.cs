namespace TalmeDor.UK.Models
{
    /// <summary>
    /// Result of a service call: the error code plus the raw response body.
    /// </summary>
    public class ServiceDTO : BaseDTO
    {
        /// <summary>
        /// Raw response body returned by the server.
        /// </summary>
        public string Response { get; set; }
    }
}
