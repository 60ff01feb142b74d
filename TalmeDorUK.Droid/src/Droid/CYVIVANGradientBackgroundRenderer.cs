/*
 * Paints a radial gradient from StartColor to EndColor behind the children of a
 * CYVIVANGradientBackgroundView. OnElementChanged copies the two colours and a normalised start
 * position from the element when one first attaches. DispatchDraw then uses those fields to choose
 * the gradient centre and radius, fills the whole view, and draws the children over it.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using CYVIVANGradientBackgroundView = TalmeDor.UK.CustomControls.CYVIVANGradientBackgroundView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CYVIVANGradientBackgroundView), typeof(TalmeDor.UK.Droid.CYVIVANGradientBackgroundRenderer))]
namespace TalmeDor.UK.Droid
{
    public class CYVIVANGradientBackgroundRenderer : VisualElementRenderer<CYVIVANGradientBackgroundView>
    {
        private Xamarin.Forms.Color StartColor { get; set; }
        private Xamarin.Forms.Color EndColor { get; set; }
        private float ScreenHeight, ScreenWidth, centerRadius;
        private string GradientStartPosition { get; set; }

        public CYVIVANGradientBackgroundRenderer(Context context) : base(context)
        {
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            if (Width > 0 && Height > 0)
            {
                // End puts the centre at the horizontal middle of the bottom edge, with radius 0.8
                // × width. For example, a 400×200 view gives centre (200, 200) and radius 320.
                // Width / 2 is integer division, so a width of 401 also gives 200.
                if (GradientStartPosition == "End")
                {
                    ScreenWidth = Width / 2;
                    ScreenHeight = Height;
                    centerRadius = (float)(Width * 0.8);
                }
                else if (GradientStartPosition == "Start")
                {
                    // ScreenHeight is not set for Start, so it keeps its field value: 0 unless an
                    // earlier draw set it, which puts the centre on the top edge. The radius is
                    // 1.57 × height.
                    ScreenWidth = Width / 2;
                    centerRadius = (float)(Height * 1.57);
                }
                else
                {
                    ScreenWidth = Width / 2;
                    ScreenHeight = Height / 2;
                    centerRadius = Width;
                }
                // Mirror tiling reflects the colour ramp beyond the radius instead of holding the
                // end colour.
                var gradient = new RadialGradient(
                    ScreenWidth,
                    ScreenHeight,
                    centerRadius,
                    StartColor.ToAndroid(),
                    EndColor.ToAndroid(),
                    Shader.TileMode.Mirror);

                var paint = new Paint
                {
                    Dither = true,
                };

                paint.SetStyle(Paint.Style.Fill);
                paint.SetShader(gradient);
                var rect = new RectF(0, 0, Width, Height);
                canvas.DrawRect(rect, paint);
            }
            // Called after the fill so the children draw over the gradient.
            base.DispatchDraw(canvas);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CYVIVANGradientBackgroundView> e)
        {
            base.OnElementChanged(e);

            // Values are read only when an element first attaches with no OldElement.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            try
            {
                var view = e.NewElement;

                // Any value other than Start or End, including null, becomes center.
                if (view.GradientStartPosition == "Start")
                {
                    GradientStartPosition = "Start";
                }
                else if (view.GradientStartPosition == "End")
                {
                    GradientStartPosition = "End";
                }
                else
                {
                    GradientStartPosition = "center";
                }

                StartColor = view.StartColor;
                EndColor = view.EndColor;
            }
            catch { }
        }
    }
}
