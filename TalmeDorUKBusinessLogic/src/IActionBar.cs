/*
 * Contract exposing a single operation that dismisses the on-screen keyboard.
 */
namespace TalmeDor.UK.BusinessLogic
{
    public interface IActionBar
    {
        void DismissKeyboard();
    }
}
