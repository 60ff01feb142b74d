/*
 * Renders the Forms time picker as the platform's text control, showing a placeholder until a time
 * is set, with either an underline drawn in BorderColor or a flat background colour.
 * OnElementChanged applies placeholder, background, font size, text colour and alignment once.
 * OnElementPropertyChanged reapplies the time text, text colour and alignment when Time, TextColor
 * or TextAllignment change. AddPickerStyles builds the underline from two stacked colour layers.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Droid;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CYVIVANTimePicker), typeof(CYVIVANTimePickerRenderer))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Native renderer for CYVIVANTimePicker adding placeholder text, an optional underline, and
    /// alignment.
    /// </summary>
    public class CYVIVANTimePickerRenderer: TimePickerRenderer
    {
        public CYVIVANTimePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            if (Control != null && Element != null)
            {
                CYVIVANTimePicker customDatePicker = (CYVIVANTimePicker)Element;

                // placeholder
                if (!string.IsNullOrWhiteSpace(customDatePicker.Placeholder))
                {
                    // This overwrites the text the base renderer set, so the placeholder stays
                    // until a Time change makes SetTime rewrite the text.
                    Control.Text = customDatePicker.Placeholder;
                }

                // With an underline the background becomes the layered drawable; otherwise the
                // element's BackgroundColor fills the control.
                if (customDatePicker.HasUnderline)
                {
                    SetBorderColor(customDatePicker);
                }
                else
                {
                    Control.SetBackgroundColor(customDatePicker.BackgroundColor.ToAndroid());
                }

                // Dip makes the Forms font size count in density-independent units, so a size of
                // 14 renders at the same physical size on every screen density.
                Control.SetTextSize(ComplexUnitType.Dip, (float)customDatePicker.FontSize);
                SetTextColor(customDatePicker);
                SetTextAlignment(customDatePicker);
            }
        }

        /// <summary>
        /// Sets the Border Colour of a Date Piker
        /// </summary>
        /// <param name="customDatePicker"> Date Picker</param>
        private void SetBorderColor(CYVIVANTimePicker customDatePicker)
        {
            Control.Background = AddPickerStyles(customDatePicker.BorderColor.ToAndroid());
            // Padding is in pixels: 10 on the right and 5 at the bottom keep the text clear of the
            // 3-pixel underline.
            Control.SetPadding(0, 0, 10, 5);
        }

        /// <summary>
        /// Adds the Drawables to the Picker Controls Background, A line will be draw for showing the Control As underline Control
        /// </summary>
        /// <param name="borderColor">Border Color</param>
        /// <returns>The Picker Drawables</returns>
        public LayerDrawable AddPickerStyles(Android.Graphics.Color borderColor)
        {
            ColorDrawable borderDrawable = new ColorDrawable(borderColor);
            ColorDrawable backgroundDrawable = new ColorDrawable(Xamarin.Forms.Color.White.ToAndroid());
            // Order matters: layer 0, the border colour, is drawn first and layer 1, white, is
            // drawn over it.
            Drawable[] layers = { borderDrawable, backgroundDrawable };
            LayerDrawable layerDrawable = new LayerDrawable(layers);
            // Insetting the white layer 3 pixels from the bottom leaves a 3-pixel strip of the
            // border colour showing beneath it, which forms the underline.
            layerDrawable.SetLayerInset(1, 0, 0, 0, 3);
            return layerDrawable;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var view = (CYVIVANTimePicker)Element;

            // A new time rewrites the text and then recolours it, because the text colour depends
            // on the placeholder setting.
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                SetTime(view);
                SetTextColor(view);
            }

            if (e.PropertyName == TimePicker.TextColorProperty.PropertyName)
            {
                SetTextColor(view);
            }

            if (e.PropertyName == CYVIVANTimePicker.TextAllignmentProperty.PropertyName)
            {
                SetTextAlignment(view);
            }
        }

        private void SetTime(CYVIVANTimePicker view)
        {
            // The TimeSpan is added to today's midnight to get a DateTime the shared formatter can
            // render with the element's Format in the current culture; for example 14:30 becomes
            // today at 14:30.
            Control.Text = GenericMethods.ConvertToDateTimeString(DateTime.Today.Add(view.Time), view.Format, CultureInfo.CurrentCulture);
        }

        private void SetTextColor(CYVIVANTimePicker customPicker)
        {
            // With no placeholder the element's TextColor is used; with one, a placeholder of
            // exactly "hh:mm tt" takes FontDisabledColor and any other placeholder takes
            // FontEnabledColor.
            if (string.IsNullOrWhiteSpace(customPicker.Placeholder))
            {
                Control.SetTextColor(customPicker.TextColor.ToAndroid());
            }
            else
            {
                Control.SetTextColor(customPicker.Placeholder == "hh:mm tt" ? customPicker.FontDisabledColor.ToAndroid() : customPicker.FontEnabledColor.ToAndroid());
            }
        }

        /// <summary>
        /// Set The Text Alignment
        /// </summary>
        /// <param name="view"> Control </param>
        private void SetTextAlignment(CYVIVANTimePicker view)
        {
            // Center sets both axes; End and Start also centre vertically; any other alignment
            // value leaves the gravity unchanged.
            switch (view.TextAllignment)
            {
                case Xamarin.Forms.TextAlignment.Center:
                    Control.Gravity = GravityFlags.Center;
                    break;
                case Xamarin.Forms.TextAlignment.End:
                    Control.Gravity = GravityFlags.End | GravityFlags.CenterVertical;
                    break;
                case Xamarin.Forms.TextAlignment.Start:
                    Control.Gravity = GravityFlags.Start | GravityFlags.CenterVertical;
                    break;
            }
        }
    }
}
