/*
 * Declares portrait and sensor orientation calls and an async headphone-connection check.
 */
using System.Threading.Tasks;

namespace TalmeDor.UK
{
    public interface IOrientation
    {
        void SetPortrait();
        void SetSensor();
        Task<bool> IsHeadphoneConnected();
    }
}
