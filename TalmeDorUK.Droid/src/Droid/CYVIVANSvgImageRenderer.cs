/*
 * Draws an SVG from the element's SvgAssembly and SvgPath into the native ImageView, on top of
 * normal image handling. Each Draw call re-renders the SVG through VHSSVGHelper into a bitmap at
 * WidthRequest × HeightRequest. Draw can come from layout, from an element OnInvalidate event
 * relayed by HandleInvalidate, or from the Invalidate after attach. A TintColor other than
 * transparent is applied as a colour filter, at attach when the element has no Source and whenever
 * TintColor changes. Errors are caught and ignored, so a failed render leaves the previous image.
 */
using Android.Content;
using NGraphics;
using CYVIVANSvgImage = TalmeDor.UK.CustomControls.CYVIVANSvgImage;
using TalmeDor.UK.CustomControls;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Util;
using System.ComponentModel;
using System;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CYVIVANSvgImage), typeof(TalmeDor.UK.Droid.CYVIVANSvgImageRenderer))]
namespace TalmeDor.UK.Droid
{
    public class CYVIVANSvgImageRenderer : ImageRenderer
    {
        public void Init()
        {
        }

        const double SCREEN_SCALE = 1;
        public CYVIVANSvgImageRenderer(Context context) : base(context)
        {
            // Renderers are view groups, which skip their own drawing by default. Clearing the
            // flag lets the Draw override below run.
            this.SetWillNotDraw(false);
        }

        /// <summary>
        /// Null when the element is not a CYVIVANSvgImage. Callers check it or run inside
        /// try/catch.
        /// </summary>
        CYVIVANSvgImage _formsControl => Element as CYVIVANSvgImage;

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            // Renders when either dimension is positive, so a 0×100 canvas still triggers a
            // render.
            if (canvas.Width > 0 || canvas.Height > 0)
            {
                DrawSvg();
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Image> e)
        {
            base.OnElementChanged(e);
            try
            {
                if (_formsControl != null && _formsControl.Source == null)
                {
                    SetTint();
                }
                // Invalidate handlers are moved from the old element to the new one, including
                // on first attach.
                if ((e.OldElement != null || e.NewElement != null) && Control != null)
                {
                    if (e.OldElement != null)
                    {
                        (e.OldElement as CYVIVANSvgImage).OnInvalidate -= HandleInvalidate;
                    }
                    if (e.NewElement != null)
                    {
                        (e.NewElement as CYVIVANSvgImage).OnInvalidate += HandleInvalidate;
                    }
                    this.Invalidate();
                }
            }
            catch { }
        }

        void DrawSvg()
        {
            try
            {
                if (_formsControl != null)
                {
                    if (_formsControl.SvgAssembly != null && !string.IsNullOrWhiteSpace(_formsControl.SvgPath))
                    {
                        DisplayMetrics _displayMetrics = new SVGImageHelper().GetDisplayMetrics();
                        // The canvas factory and ScaledDensity set the bitmap's pixel size. The
                        // result is cast to NGraphics.BitmapImage to reach the Android bitmap.
                        var bitImage = ((NGraphics.BitmapImage)new VHSSVGHelper()
                            .RenderSvgToImage(new NGraphics.Size(_formsControl.WidthRequest, _formsControl.HeightRequest)
                            , _displayMetrics.ScaledDensity, CreatePlatformImageCanvas
                            , _formsControl.SvgPath
                            , _formsControl.SvgAssembly)
                            .GetImage());
                        Control.SetImageBitmap(bitImage.Bitmap);
                    }
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// A static factory passed to the SVG helper so it can create Android-backed NGraphics
        /// canvases of a given size and scale.
        /// </summary>
        private static Func<NGraphics.Size, double, IImageCanvas> CreatePlatformImageCanvas = (size, scale) =>
        {
            var platform = new NGraphics.AndroidPlatform();
            return platform.CreateImageCanvas(size, scale, true);
        };

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            try
            {
                if (e.PropertyName == CYVIVANSvgImage.TintColorProperty.PropertyName)
                {
                    SetTint();
                }
                else if (e.PropertyName == CYVIVANSvgImage.SvgPathProperty.PropertyName)
                {
                    // A new SvgPath is rendered at once. SvgAssembly changes are not watched here
                    // and appear only on the next draw.
                    DrawSvg();
                }
            }
            catch { }
        }

        void SetTint()
        {
            try
            {
                // Transparent means no tint, so a filter set earlier stays in place.
                if (Control != null && Element != null && _formsControl.TintColor != Xamarin.Forms.Color.Transparent)
                {
                    PorterDuffColorFilter porterduffMode = new PorterDuffColorFilter(((TalmeDor.UK.CustomControls.CYVIVANSvgImage)Element).TintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                    Control.SetColorFilter(porterduffMode);
                }
            }
            catch { }
        }

        /// <summary>
        /// Invalidate schedules a redraw, and that Draw call renders the SVG again.
        /// </summary>
        void HandleInvalidate(object sender, EventArgs args)
        {
            try
            {
                this.Invalidate();
            }
            catch { }
        }

    }
}
