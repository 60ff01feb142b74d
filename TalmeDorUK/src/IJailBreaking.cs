/*
 * Declares one method, CheckIsJailBreaking, which takes a boolean named isRoot.
 */
namespace TalmeDor.UK
{
    public interface IJailBreaking
    {
        void CheckIsJailBreaking(bool isRoot);
    }
}
