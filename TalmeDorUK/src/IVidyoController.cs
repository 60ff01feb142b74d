/*
 * Declares two parameterless hooks, OnAppSleep and OnAppResume, with no return values.
 */
namespace TalmeDor.UK
{
    public interface IVidyoController
    {
        void OnAppSleep();
        void OnAppResume();
    }
}
