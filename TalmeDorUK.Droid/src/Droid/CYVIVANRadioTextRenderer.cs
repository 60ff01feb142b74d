/*
 * Builds the native CYVIVANRadioText when no control exists yet. On each attach it copies text,
 * checked state, font size, colours and padding from the element. After that, Checked and Text
 * changes flow from the element through OnElementPropertyChanged, and the native CheckedChange
 * event writes back to Element.Checked. Dispose drops the renderer's reference to the native
 * button after base disposal.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Widget;
using TalmeDor.UK.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TalmeDor.UK.CustomControls.CYVIVANRadioText), typeof(TalmeDor.UK.Droid.CYVIVANRadioTextRenderer))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Bridges the Forms text radio to the native CYVIVANRadioText, syncing Checked and Text.
    /// </summary>
    public class CYVIVANRadioTextRenderer : ViewRenderer<TalmeDor.UK.CustomControls.CYVIVANRadioText, CYVIVANRadioText>
    {
        CYVIVANRadioText _radButton;
        public CYVIVANRadioTextRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<TalmeDor.UK.CustomControls.CYVIVANRadioText> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                // _radButton is assigned only here, so a reused renderer keeps pointing at the
                // control it created first.
                _radButton = new CYVIVANRadioText(Context, e.NewElement);
                _radButton.CheckedChange += radButton_CheckedChange;
                base.SetNativeControl(_radButton);
            }

            if (Control != null && e.NewElement != null)
            {
                SVGImageHelper _ImageHelper = new SVGImageHelper();
                DisplayMetrics _displayMetrics = _ImageHelper.GetDisplayMetrics();
                // On API 23 and later, the first padding value is the check drawable's intrinsic
                // height, or 0 if there is none. Older versions use twice the scaled font size.
                // For example, FontSize 14 at density 3 gives PixelToDP 42, so pre-23 passes 84
                // and 42.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    _ImageHelper.SetControlRelativePadding(Control, _radButton?.ButtonDrawable == null ? 0 : _radButton.ButtonDrawable.IntrinsicHeight, PixelToDP((int)e.NewElement.FontSize, _displayMetrics));
                }
                else
                {
                    _ImageHelper.SetControlRelativePadding(Control, 2 * PixelToDP((int)e.NewElement.FontSize, _displayMetrics), PixelToDP((int)e.NewElement.FontSize, _displayMetrics));
                }
                Control.Text = e.NewElement.Text;
                Control.Checked = e.NewElement.Checked;
                // The font size is applied in dip units, so Android scales it by screen density
                // but not by the user's font-scale setting.
                Control.SetTextSize(ComplexUnitType.Dip, (float)e.NewElement.FontSize);
                Control.SetTextColor(e.NewElement.TextColor.ToAndroid());
                Control.SetBackgroundColor(e.NewElement.BackgroundColor.ToAndroid());
            }
            // Unhooked only when no new element follows, so a reused control keeps updating the
            // current element.
            if (e.OldElement != null && e.NewElement == null)
            {
                Control.CheckedChange -= radButton_CheckedChange;
            }
        }

        private void radButton_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            Element.Checked = e.IsChecked;
        }

        /// <summary>
        /// Rounds pixel × density to the nearest integer: 14 × 2.625 + 0.5 = 37.25, which gives 37.
        /// </summary>
        int PixelToDP(int pixel, DisplayMetrics _displayMetrics)
        {
            return (int)(pixel * _displayMetrics.Density + 0.5f);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            
            _radButton = null;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Created on every change but used only for Checked. It is filled with
            // SelectedBackgroundColor when checked and BackgroundColor otherwise, and it replaces
            // the background set by the initial SetBackgroundColor.
            GradientDrawable DefaultBackground = new GradientDrawable();
            switch (e.PropertyName)
            {
                case "Checked":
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
                    break;
                case "Text":
                    Control.Text = Element.Text;
                    break;
            }
        }
    }
}
