/*
 * Customises the Android editor behind CYVIVANEditor. On attach it applies the placeholder text
 * and colour, a background, a Done action label and a touch listener, and it can turn off text
 * selection. Later Placeholder changes are re-applied through OnElementPropertyChanged. The
 * Unfocused handler and the touch listener set in OnElementChanged are removed again in Dispose.
 * Losing focus hides the soft keyboard.
 */
using Android.Content;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Widget;
using TalmeDor.UK.Droid.Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CYVIVANEditor = TalmeDor.UK.CustomControls.CYVIVANEditor;

[assembly: ExportRenderer(typeof(CYVIVANEditor), typeof(TalmeDor.UK.Droid.CYVIVANEditorRenderer))]
namespace TalmeDor.UK.Droid
{
    public class CYVIVANEditorRenderer : EditorRenderer
    {
        public CYVIVANEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            try
            {
                if (Control != null)
                {
                    // The preference defaults to false. Unless "AllowReadCopyClipboard" has been
                    // stored as true, long press is switched off and the selection action mode
                    // gets a CallBack instance instead of the standard callback.
                    if (!Xamarin.Essentials.Preferences.Get("AllowReadCopyClipboard", false))
                    {
                        ((TextView)Control).CustomSelectionActionModeCallback = new TalmeDor.UK.Droid.Common.CallBack();
                        ((TextView)Control).LongClickable = false;
                    }
                }
                if (Control != null && Element != null)
                {
                    Element.Unfocused += Element_Unfocused;                    

                    // The members used below assume NewElement is a CYVIVANEditor, the type this
                    // renderer is registered for.
                    CYVIVANEditor element = e.NewElement as CYVIVANEditor;
                    ((TextView)Control).SetHintTextColor(element.PlaceholderColor.ToAndroid());

                    // A BackgroundColor equal to default(Color) falls back to transparent, so the
                    // EditText's own background is replaced in either case.
                    if (((VisualElement)element).BackgroundColor != default(Xamarin.Forms.Color))
                    {
                        Control.SetBackgroundColor(((VisualElement)element).BackgroundColor.ToAndroid());
                    }
                    else
                    {
                        Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
                    }
                    ((TextView)Control).Hint = element.Placeholder;
                    Control.SetOnTouchListener(new DroidTouchListener());

                    ((TextView)Control).SetImeActionLabel("Done", ImeAction.Done);

                }
            }
            catch { }
        }
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only a Placeholder change is handled here, and the placeholder colour is re-applied
            // along with the text.
            if (e.PropertyName == CYVIVANEditor.PlaceholderProperty.PropertyName)
            {
                var element = Element as CYVIVANEditor;
                ((TextView)Control).SetHintTextColor(element.PlaceholderColor.ToAndroid());
                ((TextView)Control).Hint = element.Placeholder;
            }
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            try
            {
                if (disposing && Element != null)
                {
                    Element.Unfocused -= Element_Unfocused;
                    Control.SetOnTouchListener(null);
                }
            }
            catch { }
        }

        private void Element_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            try
            {
                if (Control != null)
                {
                    // NotAlways hides the keyboard only if the user did not explicitly open it.
                    InputMethodManager o = (InputMethodManager)Android.App.Application.Context.ApplicationContext.GetSystemService("input_method");
                    o.HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.NotAlways);
                }
            }
            catch { }
        }
    }

    class DroidTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Asks the parent to stop intercepting touches, so a gesture inside the editor acts on the
        /// editor rather than a scrolling container. Interception is handed back when the action
        /// flags tested below match. Returning false leaves the event to the editor's normal touch
        /// handling.
        /// </summary>
        public bool OnTouch(Android.Views.View v, Android.Views.MotionEvent e)
        {
            try
            {
                v.Parent?.RequestDisallowInterceptTouchEvent(true);
                if (((e.Action & Android.Views.MotionEventActions.Up) != 0 && (e.ActionMasked & Android.Views.MotionEventActions.Up) != 0) || ((e.Action & Android.Views.MotionEventActions.Down) != 0 && (e.ActionMasked & Android.Views.MotionEventActions.Down) != 0))
                {
                    v.Parent?.RequestDisallowInterceptTouchEvent(false);
                }
            }
            catch { }
            return false;
        }
    }
}
