/*
 * A scroll view renderer that turns off the horizontal scroll bar on its first native child after
 * any property change on its element.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace TalmeDor.UK.Droid
{
    public class CYVIVANScrollViewRenderer:ScrollViewRenderer
    {
        public CYVIVANScrollViewRenderer(Context context):base(context)
        {

        }
        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null || Element == null)
            {
                return;
            }

            // Subscribed only on first attach. Nothing happens until the element raises its first
            // PropertyChanged.
            e.NewElement.PropertyChanged += OnElementPropetyChanged;
        }

        void OnElementPropetyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (ChildCount > 0 )
                    GetChildAt(0).HorizontalScrollBarEnabled = false;
            }
            catch { }
        }
    }
    
}
