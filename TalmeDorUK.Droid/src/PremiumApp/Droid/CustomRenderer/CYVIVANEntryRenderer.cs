using System;
using Android.Text.Method;
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics.Drawables;
using TalmeDor.UK.CustomControls;
using PremiumApp.Droid.CustomRenderer;
using TalmeDor.UK.Resources;
using TalmeDor.UK.Helpers;

[assembly: ExportRenderer(typeof(CYVIVANEntry), typeof(PremiumApp.Droid.CustomRenderer.CYVIVANEntryRenderer))]
namespace PremiumApp.Droid.CustomRenderer
{
    /// <summary>
    /// Class CYVIVANEntryRenderer
    /// </summary>
    public class CYVIVANEntryRenderer : EntryRenderer
    {
        #region Constructor

        /// <summary>
        /// Constructor of CYVIVANEntryRenderer based on Android
        /// </summary>
        /// <param name="context">Context</param>
        public CYVIVANEntryRenderer(Android.Content.Context context) : base(context)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method gets called when [element changed].
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            // The base call must run first, since it creates Control, which every step below reads
            // or restyles.
            base.OnElementChanged(e);

            var view = (CYVIVANEntry)Element;

            if (Control != null && e.NewElement != null && e.NewElement.IsPassword)
                Control.TransformationMethod = new PasswordTransformationMethod();
            // One drawable is shared: non-line entries get a transparent fill here, and a
            // rectangle border later adds its stroke to the same object.
            GradientDrawable gd = new GradientDrawable();
            if (Control != null && Element != null && view.BorderType != "Line")
            {
                gd.SetColor((int)Android.Graphics.Color.Transparent);
                Control.Background = gd;
            }

            // Line-style entries swap their background on focus changes, so the handlers are
            // attached only for that border type.
            if (e.NewElement != null && view.BorderType == "Line")
            {

                ApplyUnfocusColor(view);
                e.NewElement.Focused += NewElement_Focused;
                e.NewElement.Unfocused += NewElement_Unfocused;
            }
            // Detaching from the old element stops a recycled renderer from restyling an entry it
            // no longer owns.
            if (e.OldElement != null)
            {
                e.OldElement.Focused -= NewElement_Focused;
                e.OldElement.Unfocused -= NewElement_Unfocused;
            }


            if (view != null)
            {
                // A rectangle border replaces the background and adds 15 dp of side padding, about
                // 45 px on a 3.0-density screen.
                if (view.HasBorder && view.BorderType == "Rectangle" )
                {
                    gd.SetShape(ShapeType.Rectangle);
                    gd.SetStroke(view.BorderWidth, view.BorderColor.ToAndroid());
                    Control.SetBackground(gd);
                    Control.SetPadding((int)DpToPixels(Context, Convert.ToSingle(15)), Control.PaddingTop, (int)DpToPixels(Context, Convert.ToSingle(15)), Control.PaddingBottom);
                }

                ApplyDisableTextColor(view);
                SetTextAlignmentWithVerticalFill(view);
                SetPlaceholderTextColor(view);
            }
            // Control is used here without a null check, unlike the steps above.
            Control.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
        }


        /// <summary>
        /// Adds the picker styles.
        /// </summary>
        /// <param name="borderColor">Color of the border.</param>
        /// <returns>LayerDrawable after styling</returns>
        public Android.Graphics.Drawables.LayerDrawable AddPickerStyles(Android.Graphics.Color borderColor)
        {
            //Create border
            var gd1 = new ColorDrawable(borderColor);

            //Create background
            var gd2 = new ColorDrawable(Xamarin.Forms.Color.White.ToAndroid());
            //adding Both gradiants

            var layers = new Android.Graphics.Drawables.Drawable[]
            {
                gd1, gd2
            };
            // Layer 1, the white fill, is inset 3 px from the bottom, so a 3 px strip of the
            // border colour shows beneath it as an underline.
            var layerDrawable = new LayerDrawable(layers);
            layerDrawable.SetLayerInset(1, 0, 0, 0, 3);

            return layerDrawable;
        }

        /// <summary>
        /// Method applies the EntryDisableTextColor in disable mode.
        /// </summary>
        /// <param name="view">The view.</param>
        private void ApplyDisableTextColor(CYVIVANEntry view)
        {
            // The disabled colour is applied once when the element is set, so a later change to
            // IsEnabled is not reflected here.
            if (!view.IsEnabled)
                Control.SetTextColor(view.EntryDisableTextColor.ToAndroid());


        }
        /// <summary>
        /// DPs to pixels.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="valueInDp">The value in dp.</param>
        /// <returns>number of pixels.</returns>
        public static float DpToPixels(Android.Content.Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
        }
        /// <summary>
        /// Handles the Unfocused event of the NewElement control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void NewElement_Unfocused(object sender, FocusEventArgs e)
        {
            var entryView = sender as CYVIVANEntry;

            if (Control != null && entryView.BorderType == "Line")
            {
                // A default colour means none was chosen, and the current background is kept.
                if (entryView.EntryUnFocusColor != default(Xamarin.Forms.Color))
                {
                    ApplyUnfocusColor(entryView);
                }
            }
        }

        /// <summary>
        /// Applies the color of the unfocus.
        /// </summary>
        /// <param name="item">The item.</param>
        private void ApplyUnfocusColor(CYVIVANEntry item)
        {
            try
            {
                // Side padding is cleared so the text lines up with the underline edges.
                Control.SetPadding(0, Control.PaddingTop, 0, Control.PaddingBottom);
                Control.Background = AddPickerStyles(item.EntryUnFocusColor.ToAndroid());
            }
            catch (Exception ex)
            {
                // ignored
            }

        }
        /// <summary>
        /// Handles the Focused event of the NewElement control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void NewElement_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var entryView = sender as CYVIVANEntry;
                if (Control != null && entryView.BorderType == "Line")
                {
                    if (entryView.EntryFocusColor != default(Xamarin.Forms.Color))
                    {
                        Control.SetPadding(0, Control.PaddingTop, 0, Control.PaddingBottom);
                        Control.Background = AddPickerStyles(entryView.EntryFocusColor.ToAndroid());
                    }
                }
            }
            catch (Exception ex)
            {
                // ignored              
            }
        }


        /// <summary>
        /// Sets the text alignment with vertical fill.
        /// </summary>
        /// <param name="entry">The entry.</param>
        private void SetTextAlignmentWithVerticalFill(CYVIVANEntry entry)
        {
            // Any other alignment value leaves the gravity unchanged.
            switch (entry.XAlign)
            {
                case TextAlignment.Center:
                    Control.Gravity = Android.Views.GravityFlags.Center;
                    break;
                case TextAlignment.End:
                    Control.Gravity = Android.Views.GravityFlags.End | Android.Views.GravityFlags.CenterVertical;
                    break;
                case TextAlignment.Start:
                    Control.Gravity = Android.Views.GravityFlags.Start | Android.Views.GravityFlags.CenterVertical;
                    break;
            }
        }

        /// <summary>
        /// Sets the color of the placeholder text.
        /// </summary>
        /// <param name="view">The view.</param>
        private void SetPlaceholderTextColor(CYVIVANEntry view)
        {
            // The hint colour is left alone when the colour is Color.Default.
            if (Control != null && view.PlaceholderTextColor != Xamarin.Forms.Color.Default)
            {
                Control.SetHintTextColor(view.PlaceholderTextColor.ToAndroid());
            }
        }
        #endregion
    }
}
