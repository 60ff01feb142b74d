// Replacement of Plugin.Fingerprint (not served): a stand-in biometric sensor. The env var
// TALMEDOR_BIOMETRICS names the sensor ("fingerprint" or "face"; unset or "none" = no sensor), and
// TALMEDOR_BIOMETRIC_RESULT the outcome of a scan ("succeeded", the default, "failed",
// "toomanyattempts" or "cancel").
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum AuthenticationType { None, Fingerprint, Face }

    public enum FingerprintAuthenticationResultStatus { Succeeded, Failed, Canceled, TooManyAttempts, NotAvailable }

    public class AuthenticationRequestConfiguration
    {
        /// <summary>
        /// Title and reason are dropped and no prompt is shown, unlike Plugin.Fingerprint, which
        /// shows them in its dialog.
        /// </summary>
        public AuthenticationRequestConfiguration(string title, string reason) { }
        public bool AllowAlternativeAuthentication { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<AuthenticationType> GetAuthenticationTypeAsync();
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default(CancellationToken));
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public const string SensorVariable = "TALMEDOR_BIOMETRICS";
        public const string ResultVariable = "TALMEDOR_BIOMETRIC_RESULT";

        public static IFingerprint Current { get; } = new SettingFingerprint();

        /// <summary>The platform hands over how to find its activity; nothing else is needed here.</summary>
        public static void SetCurrentActivityResolver(Func<object> resolver) { }

        private sealed class SettingFingerprint : IFingerprint
        {
            private static AuthenticationType Sensor
            {
                get
                {
                    switch ((Environment.GetEnvironmentVariable(SensorVariable) ?? "none").Trim().ToLowerInvariant())
                    {
                        case "fingerprint": return AuthenticationType.Fingerprint;
                        case "face": return AuthenticationType.Face;
                        default: return AuthenticationType.None;
                    }
                }
            }

            /// <summary>
            /// allowAlternativeAuthentication is ignored, so availability depends only on the
            /// sensor variable.
            /// </summary>
            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(Sensor != AuthenticationType.None);

            public Task<AuthenticationType> GetAuthenticationTypeAsync() => Task.FromResult(Sensor);

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default(CancellationToken))
            {
                var result = new FingerprintAuthenticationResult();
                if (Sensor == AuthenticationType.None)
                {
                    result.Status = FingerprintAuthenticationResultStatus.NotAvailable;
                    return Task.FromResult(result);
                }
                // The outcome is read from the variable at each call, with no scan and no wait,
                // and the cancellation token is ignored. Any unrecognised value counts as
                // Succeeded.
                switch ((Environment.GetEnvironmentVariable(ResultVariable) ?? "succeeded").Trim().ToLowerInvariant())
                {
                    case "failed": result.Status = FingerprintAuthenticationResultStatus.Failed; break;
                    case "toomanyattempts": result.Status = FingerprintAuthenticationResultStatus.TooManyAttempts; break;
                    case "cancel":
                        result.Status = FingerprintAuthenticationResultStatus.Canceled;
                        result.ErrorMessage = "Cancel";
                        break;
                    default: result.Status = FingerprintAuthenticationResultStatus.Succeeded; break;
                }
                return Task.FromResult(result);
            }
        }
    }
}
