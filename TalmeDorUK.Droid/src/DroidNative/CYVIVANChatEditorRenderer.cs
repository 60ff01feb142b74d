/*
 * Android editor renderer that, once a native control exists, gives it a transparent background
 * and turns off keyboard suggestions.
 */
using Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics.Drawables;
using Android.Graphics;
using TalmeDor.UK.DroidNative;

namespace TalmeDor.UK.DroidNative
{
    class CYVIVANChatEditorRenderer : EditorRenderer
    {
        public CYVIVANChatEditorRenderer(Android.Content.Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                GradientDrawable gd = new GradientDrawable();
                // A transparent GradientDrawable replaces the platform's default editor
                // background.
                gd.SetColor((int)Android.Graphics.Color.Transparent);
                Control.SetBackgroundDrawable(gd);
                // Only the no-suggestions flag is set as the raw input type.
                Control.SetRawInputType(Android.Text.InputTypes.TextFlagNoSuggestions);
            }

        }
    }
}
