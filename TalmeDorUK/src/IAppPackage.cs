/*
 * Declares platform calls to read the package name and toggle screen sharing.
 */
namespace TalmeDor.UK
{
    public interface IAppPackage
    {
        string GetPackageName();
        void ControlScreenSharing(bool isScreenSharing);
    }
}
