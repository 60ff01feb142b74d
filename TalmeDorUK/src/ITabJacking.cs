/*
 * Declares one method, DisableTapJacking, which takes a single boolean flag.
 */
namespace TalmeDor.UK
{
    public interface ITabJacking
    {
        void DisableTapJacking(bool disableTapjacking);
    }
}
