/*
 * A native radio button whose check mark is drawn from two embedded SVG images, one for checked
 * and one for unchecked. Only the constructor that takes the Forms element runs Init. The other
 * constructors keep the platform's default button drawable.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace TalmeDor.UK.Droid
{
    public class CYVIVANRadioImage : RadioButton
    {
        public CYVIVANRadioImage(Context context) : base(context) { }

        public CYVIVANRadioImage(Context context, TalmeDor.UK.CustomControls.CYVIVANRadioImage element) : base(context)
        {
            Init(null, element.SelectedBackgroundColor.ToAndroid());
        }

        public CYVIVANRadioImage(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public CYVIVANRadioImage(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        /// <summary>
        /// Each image is rendered at 150×150 for the display density, centred within its bounds,
        /// and wrapped in a one-layer LayerDrawable. The result is a state list that switches
        /// between them.
        /// </summary>
        void Init(IAttributeSet attrs, Android.Graphics.Color argb)
        {
            SVGImageHelper _imageHelper = new SVGImageHelper();
            var density = _imageHelper.GetDisplayDensity();

            // Check State
            var drawable = _imageHelper.GetImageDrawable("TalmeDor.UK.Images.Icon_RadioChecked.svg", 150, 150, density);
            ((BitmapDrawable)drawable).Gravity = GravityFlags.Center;
            var d = new Drawable[1] { drawable };
            var checked1 = new LayerDrawable(d);

            // UnCheck State
            var drawable2 = _imageHelper.GetImageDrawable("TalmeDor.UK.Images.Icon_RadioUnchecked.svg", 150, 150, density);
            ((BitmapDrawable)drawable2).Gravity = GravityFlags.Center;
            var d2 = new Drawable[1] { drawable2 };
            var unchecked1 = new LayerDrawable(d2);

            // DrawableStateList
            var statesList = new StateListDrawable();

            // Both entries require the enabled state, so a disabled button matches neither entry
            // and shows no button image.
            statesList.AddState(new int[] { -Android.Resource.Attribute.StateChecked, Android.Resource.Attribute.StateEnabled }, unchecked1);
            statesList.AddState(new int[] { Android.Resource.Attribute.StateChecked, Android.Resource.Attribute.StateEnabled }, checked1);

            SetButtonDrawable(statesList);
        }
    }
}
