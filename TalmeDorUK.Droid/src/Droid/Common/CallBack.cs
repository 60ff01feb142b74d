using Android.Views;

namespace TalmeDor.UK.Droid.Common
{
    /// <summary>
    /// Text selection callback that creates no action mode, so the cut, copy and paste menu never
    /// opens on the field it is set on.
    /// </summary>
    public class CallBack : Java.Lang.Object, ActionMode.ICallback
    {
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            return false;
        }

        /// <summary>
        /// Returning false cancels the action mode before its menu is shown.
        /// </summary>
        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            return false;
        }

        public void OnDestroyActionMode(ActionMode mode)
        {
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return false;
        }
    }
}
