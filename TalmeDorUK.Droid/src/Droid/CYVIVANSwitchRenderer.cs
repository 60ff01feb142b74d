/*
 * Renders the Forms switch as an Android switch whose track is tinted with one of two colours
 * picked by its checked state and whose thumb is tinted with a third colour. OnElementChanged
 * reads the three colours from the element's bindable properties, applies the first tints and
 * subscribes OnCheckedChange. That handler re-tints the track on every toggle and copies the
 * native state back to IsToggled, and Dispose unsubscribes it.
 */
using TalmeDor.UK.CustomControls;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using TalmeDor.UK.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CYVIVANSwitch), typeof(CYVIVANSwitchRenderer))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Native renderer for CYVIVANSwitch; the track is tinted by checked state and the thumb by a fixed
    /// colour.
    /// </summary>
    public class CYVIVANSwitchRenderer : SwitchRenderer
    {
        /// <summary>
        /// These defaults apply only until OnElementChanged reads the element's colour properties,
        /// and they stay in place if no element is attached.
        /// </summary>
        private Android.Graphics.Color _trueColor = Android.Graphics.Color.DarkGreen;
        private Android.Graphics.Color _falseColor = Android.Graphics.Color.DarkRed;
        private Android.Graphics.Color _thumbColor = Android.Graphics.Color.LightGray;

        public CYVIVANSwitchRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// OnElementChanged.
        /// </summary>
        /// <param name="e">Event argument <see cref="ElementChangedEventArgs{Switch}"/></param>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Switch> e)
        {
            base.OnElementChanged(e);
            if (this.Element != null)
            {
                // The bindable values are converted to Android colours once here, and this
                // renderer has no property-change handler, so later changes to these properties do
                // not reach the tints.
                _trueColor = ((Xamarin.Forms.Color)this.Element.GetValue(CYVIVANSwitch.TrueColorProperty)).ToAndroid();
                _falseColor = ((Xamarin.Forms.Color)this.Element.GetValue(CYVIVANSwitch.FalseColorProperty)).ToAndroid();
                _thumbColor = ((Xamarin.Forms.Color)this.Element.GetValue(CYVIVANSwitch.ThumbColorProperty)).ToAndroid();
            }
            if (Control != null)
            {
                if (Control.Checked)
                {
                    // Darken keeps the darker of each channel of the track image and the filter
                    // colour, so the track takes on the colour without getting lighter anywhere.
                    Control.TrackDrawable.SetColorFilter(_trueColor, PorterDuff.Mode.Darken);
                }
                else
                {
                    Control.TrackDrawable.SetColorFilter(_falseColor, PorterDuff.Mode.Darken);
                }
                // Multiply scales each thumb pixel by the thumb colour, and the thumb tint is set
                // only here, so it stays the same whatever the checked state.
                Control.ThumbDrawable.SetColorFilter(_thumbColor, PorterDuff.Mode.Multiply);
                Control.CheckedChange += OnCheckedChange;
            }
        }

        /// <summary>
        /// OnCheckedChange.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event argument <see cref="Android.Widget.CompoundButton.CheckedChangeEventArgs"/></param>
        private void OnCheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            if (Control.Checked)
            {
                Control.TrackDrawable.SetColorFilter(_trueColor, PorterDuff.Mode.Darken);
            }
            else
            {
                Control.TrackDrawable.SetColorFilter(_falseColor, PorterDuff.Mode.Darken);
            }

            // Writing the native state back to IsToggled keeps the Forms element in step with a
            // tap on the native control.
            Element.IsToggled = Control.Checked;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">Disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // The handler is detached before base disposal, while Control is still reachable.
            Control.CheckedChange -= OnCheckedChange;
            base.Dispose(disposing);
        }
    }
}
