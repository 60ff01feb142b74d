/*
 * Draws an Android button whose background comes from an SVG resolved through SVGImageHelper,
 * either as a tintable drawable or as a bitmap with a blurred drop shadow baked in.
 * OnElementChanged wires the Forms element to the native button, applies colours, typeface and
 * background, and subscribes to the element's OnInvalidate event so shared code can force a
 * redraw. After that, each property change reruns only the step it affects. TintImage and
 * SetColors act on the _svgButton drawable, so drawsvg has to create it before the disabled tint
 * can reach it.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TalmeDor.UK.BusinessLogic;
using Android.Opengl;
using TalmeDor.UK.Droid;
using TalmeDor.UK.CustomControls;
[assembly: ExportRenderer(typeof(CYVIVANButton), typeof(TalmeDor.UK.Droid.CYVIVANButtonRenderer))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Android renderer for CYVIVANButton: paints the button background from an embedded SVG,
    /// optionally with a blurred drop shadow, and greys text and image when disabled.
    /// </summary>
    public class CYVIVANButtonRenderer : ButtonRenderer
    {
        const String _FILE_NAME = "CYVIVANButtonRenderer";
        const double SCREEN_SCALE = 1;
        /// <summary>
        /// Factory that makes an NGraphics image canvas of a given size and scale on the Android
        /// platform.
        /// </summary>
        Func<NGraphics.Size, double, NGraphics.IImageCanvas> CreatePlatformImageCanvas = (size, scale) => new NGraphics.AndroidPlatform().CreateImageCanvas(size, scale, true);
        /// <summary>
        /// While the element is disabled this holds a paint carrying the disabled colour filter,
        /// and while it is enabled it is null; only TintImage sets it.
        /// </summary>
        Android.Graphics.Paint _tintColor;
        /// <summary>
        /// Background drawable built from the SVG on the shadowless path. It stays null for
        /// shadowed buttons, so TintImage reaches it through a null-conditional call.
        /// </summary>
        Android.Graphics.Drawables.Drawable _svgButton;
        #region constructors
        public CYVIVANButtonRenderer(Android.Content.Context context) : base(context)
        {
            // Clears the will-not-draw flag so Android runs this view's own draw pass when it is
            // invalidated.
            SetWillNotDraw(false);
        }
        #endregion

        /// <summary>
        /// The element cast to CYVIVANButton. It is null when the element is absent or of another
        /// type, so every member that dereferences it relies on the renderer hosting a
        /// CYVIVANButton.
        /// </summary>
        private CYVIVANButton _formsControl
        {
            get { return Element as CYVIVANButton; }
        }

        #region ButtonRenderer
        protected override void
        OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            // Detaching from the outgoing element stops it from invalidating this renderer after
            // the swap.
            if (e.OldElement != null)
            {
                (e.OldElement as CYVIVANButton).OnInvalidate -= HandleInvalidate;
            }

            // Native setup runs only when both a native button and a new element exist.
            // SetAllCaps(false) keeps the text in the case the element gives it.
            if (Control != null && e.NewElement != null)
            {
                this.UpdateAlignment();
                TintImage();
                this.Control.SetAllCaps(false);
                this.SetColors();
                ApplyFontAttribute();
                // drawsvg runs after the colour and font steps and calls TintImage itself once its
                // drawable exists. On the first element, the TintImage call above finds no
                // drawable yet.
                drawsvg();
            }
            if (e.NewElement != null)
            {
                (e.NewElement as CYVIVANButton).OnInvalidate += HandleInvalidate;
            }

            Invalidate();
        }
        private void ApplyFontAttribute()
        {
            // The typeface is set only for text buttons; when either SvgAssembly or SvgPath is
            // set, it is left as it is. The checks compare with equality, so a value combining
            // Bold and Italic matches neither and gets Normal.
            if (this._formsControl.SvgAssembly == null && this._formsControl.SvgPath == null)
            {
                if (this._formsControl.FontAttributes == FontAttributes.Bold)
                {
                    this.Control.SetTypeface(null, TypefaceStyle.Bold);
                }
                else if (this._formsControl.FontAttributes == FontAttributes.Italic)
                {
                    this.Control.SetTypeface(null, TypefaceStyle.Italic);
                }
                else
                {
                    this.Control.SetTypeface(null, TypefaceStyle.Normal);
                }
            }
        }
        void drawsvg()
        {
            try
            {
                // Both SvgAssembly and SvgPath must be set. Only the path, the requested width and
                // height, and the display density are passed to the helper.
                if (this._formsControl.SvgAssembly != null)
                {
                    if (this._formsControl.SvgPath != null)
                    {
                        var imageHelper = new SVGImageHelper();
                        var density = Resources.DisplayMetrics.Density;

                        if (this._formsControl.HasShadow)
                        {
                            // On the shadow path the SVG is rasterised and a shadow is composited
                            // around it, in a colour with alpha 130 of 255. At density 2 this
                            // gives margins of 40 px, a blur radius of (int)14.66 = 14 px and an
                            // offset of 8 px. The result is a new BitmapDrawable, so _svgButton is
                            // not updated and the disabled tint does not reach this background.
                            var _bitmap = imageHelper.GetImageBitmap(this._formsControl.SvgPath, this._formsControl.WidthRequest, this._formsControl.HeightRequest, (float)(density));

                            var temp = doHighlightImage(_bitmap, (int)(20 * density), (int)(20 * density), Android.Graphics.Color.Argb(130, 93, 126, 165), (int)(density * 7.33), 0, density * 4);

                            this.Control.Background = (new BitmapDrawable(temp));
                        }
                        else
                        {
                            _svgButton = imageHelper.GetImageDrawable(this._formsControl.SvgPath, this._formsControl.WidthRequest, this._formsControl.HeightRequest, (float)(density));
                            TintImage();
                            this.Control.SetBackground(_svgButton);
                        }

                    }


                }
            }
            catch (Exception ex)
            {
                // Any failure is logged under this file name and method and then swallowed,
                // leaving the previous background in place.
                BaseService _baseservice = new BaseService();
                _baseservice.LogErrors(_FILE_NAME + ".drawsvg()", ex);
            }
        }
        /// <summary>
        /// Returns a new ARGB_8888 bitmap larger than src by the two margin arguments, with a
        /// blurred copy of src's alpha drawn in color behind it. For a 200×100 source with both
        /// margins at 40, the result is 240×140. The blur radius is size, and the mask is drawn
        /// shifted by -dy on both axes. src is drawn last at the origin, so it sits on top of its
        /// shadow.
        /// </summary>
        public static global::Android.Graphics.Bitmap doHighlightImage(global::Android.Graphics.Bitmap src, int dstHeight, int dstWidth,
       global::Android.Graphics.Color color, int size, float dx, float dy)
        {
            // create new bitmap, which will be painted and becomes result image
            global::Android.Graphics.Bitmap dest = Bitmap.CreateBitmap(src.Width + dstHeight, src.Height + dstWidth, Bitmap.Config.Argb8888);
            // setup canvas for painting
            Canvas canvas = new Canvas(dest);
            // setup default color
            canvas.DrawColor(global::Android.Graphics.Color.Transparent, PorterDuff.Mode.Clear);

            // create a blur paint for capturing alpha
            Paint ptBlur = new Paint();
            ptBlur.SetMaskFilter(new BlurMaskFilter(size, BlurMaskFilter.Blur.Normal));
            int[] offsetXY = new int[2];
            // capture alpha into a bitmap
            global::Android.Graphics.Bitmap alpha = src.ExtractAlpha(ptBlur, offsetXY);
            // create a color paint
            Paint ptAlphaColor = new Paint();
            ptAlphaColor.Color = color;
            // paint color for captured alpha region (bitmap)
            canvas.DrawBitmap(alpha, -dy, -dy, ptAlphaColor);
            // free memory
            alpha.Recycle();
            // paint the image source
            canvas.DrawBitmap(src, 0, 0, null);

            // return out final image
            return dest;
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the listed properties are handled here, each running the single step it
            // affects; the base renderer still sees every change afterwards.
            if (e.PropertyName == CYVIVANButton.VerticalContentAlignmentProperty.PropertyName
                || e.PropertyName == CYVIVANButton.HorizontalContentAlignmentProperty.PropertyName)
            {
                this.UpdateAlignment();
            }
            else if (e.PropertyName == Xamarin.Forms.VisualElement.IsEnabledProperty.PropertyName)
            {
                // Enabling or disabling retints the SVG drawable and switches the text between
                // TextColor and DisabledTextColor.
                SetColors();
            }
            else if (e.PropertyName == Xamarin.Forms.Button.TextColorProperty.PropertyName)
            {
                Control.SetTextColor(this._formsControl.TextColor.ToAndroid());
            }
            else if (e.PropertyName == CYVIVANButton.DisabledTextColorProperty.PropertyName)
            {
                SetColors();
            }
            else if (e.PropertyName == CYVIVANButton.SvgPathProperty.PropertyName)
            {
                // An SvgPath change redraws the SVG background and then invalidates the view.
                drawsvg();
                this.Invalidate();
            }
            else if (e.PropertyName == Button.FontAttributesProperty.PropertyName)
            {
                ApplyFontAttribute();
            }
            base.OnElementPropertyChanged(sender, e);
        }

        #endregion
        private void UpdateAlignment()
        {
            if (Element is CYVIVANButton)
            {
                var control = this.Control;
            }
        }
        /// <summary>
        /// Handler for the element's OnInvalidate event; it turns a request from shared code into a
        /// native redraw.
        /// </summary>
        private void HandleInvalidate(object sender, EventArgs args)
        {
            this.Invalidate();
        }
        /// <summary>
        /// While disabled, a SrcAtop filter with DisabledTextColor recolours only the pixels the
        /// drawable already covers, so the SVG keeps its shape but becomes one flat colour.
        /// </summary>
        private void TintImage()
        {
            if (!this._formsControl.IsEnabled)
            {
                _tintColor = new Android.Graphics.Paint();
                var filter = new PorterDuffColorFilter(_formsControl.DisabledTextColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                _svgButton?.SetColorFilter(filter);
                _tintColor.SetColorFilter(filter);
            }
            else
            {
                _tintColor = null;
            }
        }
        private void SetColors()
        {
            TintImage();
            // The text colour follows IsEnabled: TextColor when enabled, DisabledTextColor when
            // disabled.
            this.Control.SetTextColor(this._formsControl.IsEnabled ? this._formsControl.TextColor.ToAndroid() : this._formsControl.DisabledTextColor.ToAndroid());
        }
    }
}
