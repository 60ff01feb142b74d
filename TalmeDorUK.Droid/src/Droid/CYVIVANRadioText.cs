/*
 * A native radio button whose check mark is a state list of two SVG images, with the text placed
 * at the left and centred vertically. Only the constructor that takes the Forms element runs Init.
 * If building the drawables fails, the error is logged through BaseService rather than thrown, and
 * the default button drawable stays.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using TalmeDor.UK.BusinessLogic;
using Xamarin.Forms.Platform.Android;

namespace TalmeDor.UK.Droid
{
    public class CYVIVANRadioText : RadioButton
    {
        const string _FILE_NAME = "CYVIVANRadioText";
        private const double SCREEN_SCALE = 0.1;

        public CYVIVANRadioText(Context context) : base(context) { }

        public CYVIVANRadioText(Context context, TalmeDor.UK.CustomControls.CYVIVANRadioText element) : base(context)
        {
            Init(null, element.DefaultRadius, element.DefaultSize, element.InnerDefaultSize, element.InnerDefaultBorder, element.SelectedBackgroundColor.ToAndroid());
        }
        public CYVIVANRadioText(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public CYVIVANRadioText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        /// <summary>
        /// Clearing the button drawable before base disposal releases the Java peer drops the
        /// state list reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.SetButtonDrawable(null);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both images are rendered at 150×150 for the display density and used as the helper
        /// returns them, with no extra wrapping or centring.
        /// </summary>
        void Init(IAttributeSet attrs, double defaultRadius, double defaultSize, double innerDefaultSize, double innerDefaultBorder, Android.Graphics.Color argb)
        {
            try
            {
                SVGImageHelper _imageHelper = new SVGImageHelper();
                var density = _imageHelper.GetDisplayDensity();
                // Check State
                var drawable = _imageHelper.GetImageDrawable("TalmeDor.UK.Images.Icon_RadioChecked.svg", 150, 150, density);
                Drawable drawableBackground = _imageHelper.GetImageDrawable("TalmeDor.UK.Images.Icon_RadioUnchecked.svg", 150, 150, density);

                // DrawableStateList
                var statesList = new StateListDrawable();
                // Both states require enabled, so a disabled button matches neither entry and no
                // check image is shown.
                statesList.AddState(new int[] { -Android.Resource.Attribute.StateChecked, Android.Resource.Attribute.StateEnabled }, drawableBackground);
                statesList.AddState(new int[] { Android.Resource.Attribute.StateChecked, Android.Resource.Attribute.StateEnabled }, drawable);

                this.SetButtonDrawable(statesList);
                this.Gravity = Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.Left;
                // Invalidating after the drawable is set requests a redraw. PostInvalidate queues
                // that redraw through the UI thread's message loop, so it can be called from any
                // thread.
                this.InvalidateDrawable(statesList);
                this.PostInvalidate();
            }
            catch(Exception ex)
            {
                new BaseService().LogErrors( "CYVIVANRadioText.Init()", ex);
            }
        }
    }
}
