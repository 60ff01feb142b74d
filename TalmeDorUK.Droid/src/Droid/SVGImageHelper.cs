/*
 * Collects Android-side helpers for custom Xamarin.Forms controls and app plumbing. SVGImageHelper
 * renders embedded SVGs to bitmaps through NGraphics and derives paddings and a density factor
 * from the current activity's screen metrics. CurrentActivityResolver keeps Plugin.CurrentActivity
 * pointed at the latest created, started or resumed activity, which GetDisplayMetrics and the root
 * check both read. The label and picker renderers style native views from the CYVIVAN control
 * properties, while CYVIVANBorderVisualRenderer builds rounded, stroked backgrounds and clip paths
 * for a bordered view renderer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Firebase.Iid;
using NGraphics;
using TalmeDor.UK.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using Application = Android.App.Application;

[assembly: ExportRenderer(typeof(CYVIVANLabel), typeof(TalmeDor.UK.Droid.ExtendedLabelRenderer))]
[assembly: ExportRenderer(typeof(CYVIVANBindablePicker), typeof(TalmeDor.UK.Droid.CYVIVANBindablePickerRenderer))]
namespace TalmeDor.UK.Droid
{
    public class SVGImageHelper
    {
        DisplayMetrics displaymetrics;
                
        /// <summary>
        /// Factory passed to the SVG renderer so it draws onto an Android NGraphics canvas with a
        /// transparent background at the requested size and scale.
        /// </summary>
        static Func<NGraphics.Size, double, IImageCanvas> CreatePlatformImageCanvas = (size, scale) =>
        {
            var platform = new AndroidPlatform();
            return platform.CreateImageCanvas(size, scale, useTransparency: true);
        };

        /// <summary>
        /// Renders the SVG at imagePath, resolved against App's assembly, at width x height and
        /// screenScale, then wraps the Android bitmap in a BitmapDrawable; the cast expects the
        /// canvas image to be an NGraphics BitmapImage.
        /// </summary>
        public Drawable GetImageDrawable(string imagePath, double width, double height, double screenScale)
        {
            VHSSVGHelper VHSSVGHelper = new VHSSVGHelper();
            IImageCanvas imageCanvas = VHSSVGHelper.RenderSvgToImage(new NGraphics.Size(width, height), screenScale, CreatePlatformImageCanvas, imagePath, typeof(App).GetTypeInfo().Assembly);
            BitmapImage imageDrawable = (BitmapImage)imageCanvas.GetImage();
            return new BitmapDrawable(imageDrawable.Bitmap);
        }

        public Bitmap GetImageBitmap(string imagePath, double width, double height, double screenScale)
        {
            VHSSVGHelper VHSSVGHelper = new VHSSVGHelper();
            IImageCanvas imageCanvas = VHSSVGHelper.RenderSvgToImage(new NGraphics.Size(width, height), screenScale, CreatePlatformImageCanvas, imagePath, typeof(App).GetTypeInfo().Assembly);
            BitmapImage imageDrawable = (BitmapImage)imageCanvas.GetImage();
            return imageDrawable.Bitmap;
        }

        /// <summary>
        /// Requires CrossCurrentActivity to hold a live activity, which CurrentActivityResolver
        /// supplies; each call queries the default display afresh and overwrites the field.
        /// </summary>
        public DisplayMetrics GetDisplayMetrics()
        {
            displaymetrics = new DisplayMetrics();
              
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.WindowManager.DefaultDisplay.GetMetrics(displaymetrics);
            return displaymetrics;
        }
        
        /// <summary>
        /// Shifts the control right by 3.7% of the screen width and sets start, top, end and bottom
        /// padding as fractions of the screen height in dp. For example, 1080x2400 at 420 dpi and
        /// density 2.625 gives a diagonal of about 6.3 inches and a height of 914 dp, so the
        /// generic phone branch applies, with start 45 and end 68.
        /// </summary>
        public void SetControlRelativePadding(View control, int height, float fontsize)
        {
            displaymetrics = GetDisplayMetrics();

            float yInches = displaymetrics.HeightPixels / displaymetrics.Ydpi;
            float xInches = displaymetrics.WidthPixels / displaymetrics.Xdpi;
            double diagonalInches = Math.Sqrt(xInches * xInches + yInches * yInches);

            double heightPixels = displaymetrics.HeightPixels / displaymetrics.Density;

            control.TranslationX = displaymetrics.WidthPixels * (float)0.037;
                       
            int padding_vertical;
            // With height and fontsize both 0, vertical padding is 9% of the dp height; otherwise
            // it centres the text, so height 50 and fontsize 14 give 18. Only the generic phone
            // branch uses this value.
            if (height == 0 && fontsize == 0)
            {
                padding_vertical = (int)(heightPixels * 0.09);
            }
            else
            {
                padding_vertical = (int)((height - fontsize) / 2);
            }

            // At 6.5 inches or more, the longer side in dp becomes the base, so portrait and
            // landscape get the same padding. Below that, a height above 600 dp gets generic phone
            // padding, 591 to 599 gets a fixed 3% vertical padding, and anything else, including
            // exactly 600, gets the smallest ratios.
            if (diagonalInches >= 6.5)
            {
                if(displaymetrics.HeightPixels / displaymetrics.Density > displaymetrics.WidthPixels / displaymetrics.Density)
                {
                    heightPixels = displaymetrics.HeightPixels / displaymetrics.Density;
                }
                else
                {
                    heightPixels = displaymetrics.WidthPixels / displaymetrics.Density;
                }

                // 6.5 Tablet
                control.SetPaddingRelative((int)(heightPixels * 0.025), (int)(heightPixels * 0.045), (int)(heightPixels * 0.0375), (int)(heightPixels * 0.045));
            }
            else if (heightPixels > 600)
            {
                // Generic Phone                
                control.SetPaddingRelative((int)(heightPixels * 0.050), padding_vertical, (int)(heightPixels * 0.075), padding_vertical);
            }
            else if(heightPixels > 590 && heightPixels < 600)
            {
                // GALAXY S20 FE                
                control.SetPaddingRelative((int)(heightPixels * 0.050), (int)(heightPixels * 0.030), (int)(heightPixels * 0.075), (int)(heightPixels * 0.030));
            }
            else
            {
                // other phones                
                control.SetPaddingRelative((int)(heightPixels * 0.027), (int)(heightPixels * 0.020), (int)(heightPixels * 0.050), (int)(heightPixels * 0.02));
            }
        }

        /// <summary>
        /// Maps the screen density to a factor: below 2 gives 0.35, an even value such as 2 or 4
        /// gives 1, and any other value loses 0.8, so 2.625 gives 1.825 and 3 gives 2.2. Only the
        /// DisplayMetrics object created by this call is changed.
        /// </summary>
        public double GetDisplayDensity()
        {
            displaymetrics = GetDisplayMetrics();
            if (displaymetrics.Density < 2)
            {
                displaymetrics.Density = 0.35f;
            }
            else if(displaymetrics.Density % 2 == 0)
            {
                displaymetrics.Density = 1;
            }
            else
            {
                displaymetrics.Density = displaymetrics.Density - 0.8f;
            }
            
            return displaymetrics.Density;
        }             
    }

    [Service(),
     IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class CYVIVANRegistrationIntentService : FirebaseInstanceIdService
    {
        // On a Firebase token refresh, saves the new token under NotificationTokenKey and sets
        // NotificationTokenChangedKey to true; nothing in this class clears that flag.
        public override void OnTokenRefresh()
        {            
            Xamarin.Essentials.Preferences.Set("NotificationTokenKey", Firebase.Iid.FirebaseInstanceId.Instance.Token);
            Xamarin.Essentials.Preferences.Set("NotificationTokenChangedKey", true);
        }        
    }

    /// <summary>
    /// Custom Application that tracks the foreground activity for Plugin.CurrentActivity; the
    /// registration in OnCreate is what makes the callbacks below fire.
    /// </summary>
    [Application]
    public class CurrentActivityResolver : Application, Application.IActivityLifecycleCallbacks
    {
        public CurrentActivityResolver(System.IntPtr handle, JniHandleOwnership transer)
            : base(handle, transer)
        { }

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Undoes the registration made in OnCreate.
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // Created, started and resumed all overwrite the current activity, so after a return
            // to the foreground it points at the resumed one; destroyed and stopped leave it
            // unchanged.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
            // Nothing to do here
        }

        public void OnActivityPaused(Activity activity)
        {
            // Nothing to do here
        }

        public void OnActivityResumed(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            // Nothing to do here
        }

        public void OnActivityStarted(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
            // Nothing to do here
        }
    }

    public class EnterFullScreenRequestedEventArgs : System.EventArgs
    {
        public EnterFullScreenRequestedEventArgs(View view)
        {
            View = view;
        }
       
        public View View { get; }
    }

    /// <summary>
    /// Adds underline toggling to CYVIVANLabel and treats its Padding as fractions of the screen
    /// width.
    /// </summary>
    public class ExtendedLabelRenderer : LabelRenderer
    {
        DisplayMetrics displaymetrics;

        /// <summary>
        /// Metrics are read only once here, so width-based padding keeps the screen width from
        /// construction time even after a rotation.
        /// </summary>
        public ExtendedLabelRenderer(Context context) : base(context)
        {
            SVGImageHelper imageHelper = new SVGImageHelper();
            displaymetrics = imageHelper.GetDisplayMetrics();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control != null && Element != null)
            {

                // Throws an InvalidCastException if this renderer is attached to anything other
                // than a CYVIVANLabel.
                CYVIVANLabel view = (CYVIVANLabel)Element;
                TextView control = Control;

                UpdateUi(view, control);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            CYVIVANLabel view = (CYVIVANLabel)Element;

            // Underline is set by OR-ing PaintFlags.UnderlineText and cleared by masking it out,
            // leaving the other paint flags unchanged.
            if (e.PropertyName == CYVIVANLabel.IsUnderlineProperty.PropertyName)
            {
                Control.PaintFlags = !view.IsUnderline ? Control.PaintFlags & ~PaintFlags.UnderlineText
                        : Control.PaintFlags | (PaintFlags.UnderlineText);
            }

            if (e.PropertyName == CYVIVANLabel.PaddingProperty.PropertyName)
            {
                // Each Padding side is multiplied by the screen width in pixels, so Left 0.05 on a
                // 1080-pixel-wide screen gives 54 px.
                Control.SetPadding((int)(view.Padding.Left * displaymetrics.WidthPixels), (int)(view.Padding.Top * displaymetrics.WidthPixels), (int)(view.Padding.Right * displaymetrics.WidthPixels), (int)(view.Padding.Bottom * displaymetrics.WidthPixels));
            }
        }

        private void UpdateUi(CYVIVANLabel view, TextView control)
        {
            if (view.IsUnderline)
            {
                control.PaintFlags = control.PaintFlags | PaintFlags.UnderlineText;
            }

            // A zero Thickness leaves the TextView's own padding in place; later changes in
            // OnElementPropertyChanged apply any value, zero included.
            if (view.Padding != new Thickness())
            {
                control.SetPadding((int)(view.Padding.Left * displaymetrics.WidthPixels), (int)(view.Padding.Top * displaymetrics.WidthPixels), (int)(view.Padding.Right * displaymetrics.WidthPixels), (int)(view.Padding.Bottom * displaymetrics.WidthPixels));
            }
        }
    }

    public class CYVIVANBindablePickerRenderer : PickerRenderer
    {
        /// <summary>
        /// State sets for the ColorStateList: the first set that matches wins, so an enabled picker
        /// takes the first color and a disabled one the second.
        /// </summary>
        int[][] states = new int[][]{
                        new[] { global::Android.Resource.Attribute.StateEnabled }, // enabled
                        new[] { -global::Android.Resource.Attribute.StateEnabled } //disabled
                    };

        public CYVIVANBindablePickerRenderer(Context context) : base(context)
        {            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (Control != null && Element != null)
            {                                               
                CYVIVANBindablePicker view = (CYVIVANBindablePicker)Element; 
                
                int enabledColor = view.FontEnabledColor.ToAndroid();
                int disabledColor = view.FontDisabledColor.ToAndroid();
                int placeholderColor = view.PlaceholderColor.ToAndroid();
                int[] colors = new int[] {
                       enabledColor,
                       disabledColor,
                       placeholderColor
                    };
                
                Control.SetSingleLine(true);
                Control.SetHintTextColor(view.PlaceholderColor.ToAndroid());
                Control.SetTextColor(new Android.Content.Res.ColorStateList(states, colors));
                Control.SetBackgroundColor(view.BackgroundColor.ToAndroid());

                // The "Line" border replaces the background color set just above; the 2 px left
                // and 5 px bottom padding keep the text clear of the 3 px bottom line.
                if (view.BorderType == "Line")
                {
                    Control.Background = AddPickerStyles(view.BorderColor.ToAndroid());
                    Control.SetPadding(2, 0, 0, 5);
                }                
            }
        }

        /// <summary>
        /// Stacks a white layer, inset 3 px from the bottom, over the border color, so only a 3 px
        /// strip of borderColor shows along the bottom edge.
        /// </summary>
        public LayerDrawable AddPickerStyles(Android.Graphics.Color borderColor)
        {
            ColorDrawable border = new ColorDrawable(borderColor);
            ColorDrawable left = new ColorDrawable(Xamarin.Forms.Color.White.ToAndroid());            
            Drawable[] drawableLeft = new Drawable[] { border, left };

            LayerDrawable newDrawable = new LayerDrawable(drawableLeft);                        
            newDrawable.SetLayerInset(1, 0, 0, 0, 3);
            
            return newDrawable;

        }
    }

    /// <summary>
    /// Thickness and Padding values pass through ToPixels, while CornerRadius is used without
    /// conversion.
    /// </summary>
    public static class CYVIVANBorderVisualRenderer
    {
        public static void UpdateBackground(CYVIVANRoundedBorderView border, Android.Views.View view)
        {                        
            Thickness strokeThickness = border.StrokeThickness;
            var context = view.Context;

            GradientDrawable strokeGradientDrawable = null;
            // A stroke drawable is made only when some side is non-zero; its stroke width is the
            // thickest side, so Thickness(1,2,4,0) gives 4.
            if (strokeThickness.HorizontalThickness + strokeThickness.VerticalThickness > 0)
            {
                strokeGradientDrawable = new GradientDrawable();
                strokeGradientDrawable.SetColor(border.BackgroundColor.ToAndroid());
                strokeGradientDrawable.SetStroke((int)context.ToPixels(strokeThickness.ThickestSide()), border.Stroke.ToAndroid());
                strokeGradientDrawable.SetCornerRadius((float)border.CornerRadius);
            }
            
            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetColor(border.BackgroundColor.ToAndroid());
            gradientDrawable.SetCornerRadius((float)border.CornerRadius);

            if (strokeGradientDrawable != null)
            {                
                var drawables = new Drawable[] { strokeGradientDrawable, gradientDrawable };
                var backgroundDrawable = new LayerDrawable(drawables);
                // The inner fill is inset by each side's own thickness, so with uneven sides the
                // stroke layer shows by a different amount on each side.
                backgroundDrawable.SetLayerInset(1,
                                    (int)context.ToPixels(strokeThickness.Left),
                                    (int)context.ToPixels(strokeThickness.Top),
                                    (int)context.ToPixels(strokeThickness.Right),
                                    (int)context.ToPixels(strokeThickness.Bottom));

                view.Background = backgroundDrawable;
            }
            else
            {
                view.Background = gradientDrawable;
            }

            // Content padding is stroke plus Padding on each side: a left stroke of 2 and a
            // Padding of 8 give 10 dp, converted to pixels.
            view.SetPadding((int)context.ToPixels(strokeThickness.Left + border.Padding.Left),
                            (int)context.ToPixels(strokeThickness.Top + border.Padding.Top),
                            (int)context.ToPixels(strokeThickness.Right + border.Padding.Right),
                            (int)context.ToPixels(strokeThickness.Bottom + border.Padding.Bottom));
        }

        static double ThickestSide(this Thickness t) =>
            new[] { t.Left, t.Top, t.Right, t.Bottom }.Max();
        
        /// <summary>
        /// Clips to a rounded rectangle inside the view group's padding, with a radius equal to
        /// CornerRadius minus the thickest Padding side in pixels; radius 20 with Padding 4 at
        /// density 2 gives 12.
        /// </summary>
        public static void SetClipPath(this CYVIVANRoundedBorderRenderer br, Android.Graphics.Canvas canvas)
        {
            Android.Graphics.Path path = new Android.Graphics.Path();
            float borderClipRadius = (float)br.Element.CornerRadius - br.Context.ToPixels((float)ThickestSide(br.Element.Padding));
            
            var width = br.Width;
            var height = br.Height;

            path.AddRoundRect(new Android.Graphics.RectF(br.ViewGroup.PaddingLeft, br.ViewGroup.PaddingTop,
                                        width - br.ViewGroup.PaddingRight, height - br.ViewGroup.PaddingBottom),
                                    borderClipRadius,
                                    borderClipRadius,
                                    Android.Graphics.Path.Direction.Cw);

            canvas.ClipPath(path);
        }
    }    
}
