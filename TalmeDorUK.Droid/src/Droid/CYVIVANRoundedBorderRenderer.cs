/*
 * Hands background drawing of a CYVIVANRoundedBorderView to
 * CYVIVANBorderVisualRenderer.UpdateBackground, both on attach and on every property change. It
 * can also clip the children to the border shape while they draw.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using CYVIVANRoundedBorderView = TalmeDor.UK.CustomControls.CYVIVANRoundedBorderView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CYVIVANRoundedBorderView), typeof(TalmeDor.UK.Droid.CYVIVANRoundedBorderRenderer))]
namespace TalmeDor.UK.Droid
{
    public class CYVIVANRoundedBorderRenderer : VisualElementRenderer<CYVIVANRoundedBorderView>
    {
        public CYVIVANRoundedBorderRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Runs for every property, not only the border-related ones.
            CYVIVANBorderVisualRenderer.UpdateBackground(Element, ViewGroup);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CYVIVANRoundedBorderView> e)
        {
            base.OnElementChanged(e);
            CYVIVANBorderVisualRenderer.UpdateBackground(Element, ViewGroup);
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            try
            {
                if (Element.IsClippedToBorder)
                {
                    // Save and Restore bracket the clip so it applies only to the children. The
                    // inner catch lets Restore run even if a child's drawing throws, which keeps
                    // the canvas save stack balanced.
                    canvas.Save(SaveFlags.Clip);

                    CYVIVANBorderVisualRenderer.SetClipPath(this, canvas);
                    try
                    {
                        base.DispatchDraw(canvas);
                    }
                    catch { }

                    canvas.Restore();
                }
                else
                {
                    base.DispatchDraw(canvas);
                }
            }
            catch { }
        }
    }
}
