/*
 * Declares callbacks for a left swipe, a right swipe and no swipe, each passing the view.
 */
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public interface ISwipeCallBack
    {
        void onLeftSwipe(View view);
        void onRightSwipe(View view);
        void onNothingSwiped(View view);
    }
}
