/*
 * Wraps an inner ContentView whose Content is bound to the binding context itself, so whatever
 * view is set as context is displayed.
 */
using TalmeDor.UK.CustomControls;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DashboardCarouselView : ContentView
    {
        public DashboardCarouselView()
        {
            ContentView carouselContent = new ContentView();
            carouselContent.SetBinding(ContentView.ContentProperty, ".");
            Content = carouselContent;
        }
    }
}
