// Stand-in of the Android parts of Plugin.CurrentActivity (the activity on screen, which the app
// sets) and OxyPlot.Xamarin.Forms (its renderer's Init; charts are drawing only) that TalmeDorUK.Droid uses.
namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Android.App.Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        private sealed class CurrentActivityImplementation : ICurrentActivity
        {
            public Android.App.Activity Activity { get; set; }
        }
    }
}

namespace OxyPlot.Xamarin.Forms.Platform.Android
{
    public static class PlotViewRenderer
    {
        public static void Init() { }
    }
}
