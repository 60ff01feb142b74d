/*
 * Declares a dark-theme query plus notification-token and network-info calls.
 */
using System.Threading.Tasks;

namespace TalmeDor.UK
{
    public interface IApplicationInfo
    {
        Task<bool> IsDarkThemeAsync();

        void StartNotificationTokenService();

        void GetNetworkInfo();
    }
}
