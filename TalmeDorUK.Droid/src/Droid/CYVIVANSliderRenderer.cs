/*
 * Colours the thumb, progress track and track background of a CYVIVANSlider with SliderColor, and
 * can replace the thumb image. This happens once, when an element first attaches.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CYVIVANSlider = TalmeDor.UK.CustomControls.CYVIVANSlider;

[assembly: ExportRenderer(typeof(CYVIVANSlider), typeof(TalmeDor.UK.Droid.CYVIVANSliderRenderer))]
namespace TalmeDor.UK.Droid
{
    public class CYVIVANSliderRenderer : SliderRenderer
    {
        public CYVIVANSliderRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null || Element == null)
            {
                return;
            }
            CYVIVANSlider element = (CYVIVANSlider)Element;
            if (Control != null && element != null)
            {
                // SrcIn keeps each drawable's shape and alpha but replaces its colours with
                // SliderColor. Because the background tint uses the same colour, the filled and
                // remaining parts of the track look alike.
                Control.Thumb.SetColorFilter(element.SliderColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                Control.ProgressTintList = ColorStateList.ValueOf(element.SliderColor.ToAndroid());
                Control.ProgressTintMode = PorterDuff.Mode.SrcIn;

                Control.ProgressBackgroundTintList = ColorStateList.ValueOf(element.SliderColor.ToAndroid());
                Control.ProgressBackgroundTintMode = PorterDuff.Mode.SrcIn;

                // ThumbBase64 takes precedence, and its decoded bytes become a bitmap thumb.
                // ImageResource is used only when ThumbBase64 is empty, rendered as an SVG at
                // 150×150 for the display density. If both are empty, the tinted default thumb
                // stays.
                if (element.ThumbBase64 != string.Empty)
                {
                    var textureBytes = System.Convert.FromBase64String(element.ThumbBase64);
                    var drawable = new BitmapDrawable(new System.IO.MemoryStream(textureBytes));
                    Control.SetThumb(drawable);
                }
                else if (element.ImageResource != string.Empty)
                {
                    SVGImageHelper _ImageHelper = new SVGImageHelper();
                    var density = _ImageHelper.GetDisplayDensity();
                    Drawable drawable = _ImageHelper.GetImageDrawable(element.ImageResource, 150, 150, density);
                    Control.SetThumb(drawable);
                }
            }

        }
    }
}
