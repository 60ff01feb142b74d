/*
 * Hosts a CYVIVANCheckBox as the native CYVIVANCheckbox and keeps the two in step. Element
 * property changes are pushed to the native box, and its CheckedChange event writes the user's
 * toggle back to Element.Checked. The native control is created once, for the first element, and
 * reused when the element is replaced.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using TalmeDor.UK.Droid;
using TalmeDor.UK.CustomControls;
using System.ComponentModel;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CYVIVANCheckBox), typeof(TalmeDor.UK.Droid.CYVIVANCheckBoxRenderer))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Bridges CYVIVANCheckBox and the native CYVIVANCheckbox, keeping Checked, Text and TextColor in step
    /// both ways.
    /// </summary>
    public  class CYVIVANCheckBoxRenderer : ViewRenderer<CYVIVANCheckBox, CYVIVANCheckbox>
    {
        /// <summary>
        /// The native checkbox created by this renderer; Dispose releases the reference.
        /// </summary>
        CYVIVANCheckbox _checkbox;
        public CYVIVANCheckBoxRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                // The case strings must match the bindable property names on CYVIVANCheckBox exactly,
                // or the update is silently skipped.
                case "Checked":
                    // Writing a different value to Control.Checked raises CheckedChange, which
                    // writes the same value back to Element.Checked.
                    this.Control.Checked = Element.Checked;
                    break;
                case "Text":
                    this.Control.Text = Element.Text;
                    break;
                case "TextColor":
                    this.Control.SetTextColor(Element.TextColor.ToAndroid());
                    break;
            }
        }
        protected override void OnElementChanged(ElementChangedEventArgs<CYVIVANCheckBox> e)
        {
            base.OnElementChanged(e);
            // The native checkbox is built only once, and it reads its default radius, border and
            // size from the element present at that moment.
            if (Control == null)
            {
                 _checkbox = new CYVIVANCheckbox(this.Context, null, e.NewElement);
                _checkbox.CheckedChange += checkbox_CheckedChange;
                base.SetNativeControl(_checkbox);
            }
            if (e.OldElement != null)
            {
                this.Invalidate();
                this.Control.CheckedChange -= checkbox_CheckedChange;
            }
            if (e.NewElement != null)
            {
                // Removing before adding keeps exactly one subscription, including on first
                // creation, where the handler was already attached above. A second subscription
                // would write each toggle to the element twice.
                this.Control.CheckedChange -= checkbox_CheckedChange;
                this.Control.CheckedChange += checkbox_CheckedChange;
                this.Invalidate();
            }


            if (this.Control != null && e.NewElement != null)
            {
                var imageHelper = new SVGImageHelper();
                var metrics = imageHelper.GetDisplayMetrics();
                // Shifts the box right by 3.7% of the display width; on a display 1080 px wide
                // that is about 40 px.
                Control.TranslationX = metrics.WidthPixels * 0.037f;
                // NewElement is checked for null above.
                this.Control.Text = e.NewElement.Text;
                this.Control.Checked = e.NewElement.Checked;
                // FontSize is read as device-independent pixels.
                this.Control.SetTextSize(ComplexUnitType.Dip, (float)e.NewElement.FontSize);
                this.Control.SetTextColor(e.NewElement.TextColor.ToAndroid());

            }

            this.Invalidate();

        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this._checkbox = null;
        }
        /// <summary>
        /// Copies the native checked state to the element on every toggle, including toggles caused
        /// by writing Control.Checked.
        /// </summary>
        public void checkbox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            this.Element.Checked = e.IsChecked;
        }


    }

}
