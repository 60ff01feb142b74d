/*
 * Creates the native CYVIVANRadioImage on first attach and links the two Checked values. The
 * native CheckedChange event writes Element.Checked, and an element Checked change writes
 * Control.Checked and swaps the background. The round trip stops because neither side raises a
 * change when the value is already equal. Each attach also sets zero padding, an optional
 * left-hand image from the element's bytes, the checked state and the background colour.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using TalmeDor.UK.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TalmeDor.UK.CustomControls.CYVIVANRadioImage), typeof(TalmeDor.UK.Droid.CYVIVANRadioImageRenderer))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Bridges the Forms image radio to the native CYVIVANRadioImage and syncs Checked both ways.
    /// </summary>
    public class CYVIVANRadioImageRenderer : ViewRenderer<TalmeDor.UK.CustomControls.CYVIVANRadioImage, CYVIVANRadioImage>
    {
        CYVIVANRadioImage _radButton;

        public CYVIVANRadioImageRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<TalmeDor.UK.CustomControls.CYVIVANRadioImage> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                _radButton = new CYVIVANRadioImage(Context, e.NewElement);
                _radButton.CheckedChange += radButton_CheckedChange;
                base.SetNativeControl(_radButton);
            }

            // The handler is removed for the old element and added back once a new element is
            // known. This leaves a single subscription while an element is attached.
            if (e.OldElement != null)
            {
                Control.CheckedChange -= radButton_CheckedChange;
            }

            if (e.NewElement == null)
            {
                return;
            }

            if (e.OldElement != null)
            {
                Control.CheckedChange += radButton_CheckedChange;
            }

            SVGImageHelper _ImageHelper = new SVGImageHelper();
            DisplayMetrics _displayMetrics = _ImageHelper.GetDisplayMetrics();

            _ImageHelper.SetControlRelativePadding(Control, 0, 0);

            BitmapDrawable drawable = null;
            // ImageString is read as raw image bytes, and the bounds are scaled by density: a
            // 24×24 bitmap at density 2 becomes 48×48. With no bytes, drawable stays null and
            // SetCompoundDrawables clears the left image.
            if (e.NewElement.ImageString.Length > 0)
            {
                drawable = new BitmapDrawable(new System.IO.MemoryStream(e.NewElement.ImageString));
                drawable.SetBounds(0, 0, (int)(drawable.Bitmap.Width * _displayMetrics.Density), (int)(drawable.Bitmap.Height * _displayMetrics.Density));
            }

            Control.SetCompoundDrawables(drawable, null, null, null);
            Control.Checked = e.NewElement.Checked;
            Control.SetBackgroundColor(e.NewElement.BackgroundColor.ToAndroid());
        }

        private void radButton_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            Element.Checked = e.IsChecked;
        }

        int PixelToDP(int pixel, DisplayMetrics _displayMetrics)
        {
            return (int)(pixel * _displayMetrics.Density + 0.5f);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // A new GradientDrawable is built on every change, but only a Checked change uses it.
            // It is filled with SelectedBackgroundColor when checked and BackgroundColor
            // otherwise.
            GradientDrawable DefaultBackground = new GradientDrawable();
            if (e.PropertyName == "Checked")
            {
                Control.Checked = Element.Checked;
                if (Element.Checked)
                {
                    DefaultBackground.SetColor((int)Element.SelectedBackgroundColor.ToAndroid());
                    Control.Background = DefaultBackground;
                }
                else
                {
                    DefaultBackground.SetColor((int)Element.BackgroundColor.ToAndroid());
                    Control.Background = DefaultBackground;
                }
            }
        }
    }
}
