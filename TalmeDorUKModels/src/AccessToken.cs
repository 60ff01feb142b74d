namespace TalmeDor.UK.Models
{
    /// <summary>
    /// Tokens returned by the token endpoint.
    /// </summary>
    public class AccessToken : BaseDTO
    {
        /// <summary>
        /// The access token.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// The refresh token.
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// Type of the token, e.g. bearer.
        /// </summary>
        public string TokenType { get; set; }

        /// <summary>
        /// Second factor the login asks for, e.g. SMS.
        /// </summary>
        public string TwoFactorType { get; set; }

        /// <summary>
        /// Last digits of the phone number the SMS code is sent to.
        /// </summary>
        public string PhoneNumberEndsWith { get; set; }
    }
}
