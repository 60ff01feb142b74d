// Replacement of Xamarin.Essentials.DeviceInfo and DeviceDisplay (their netstandard build throws):
// a plain stand-in describing a phone-sized Android device.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => "Android phone";
        public static string Manufacturer => "Generic";
        public static string Name => "Android phone";
    }

    public static class DeviceDisplay
    {
        /// <summary>1080 x 2340 pixels at density 2.75 (393 x 851 device-independent units).</summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density) { Width = width; Height = height; Density = density; }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }
}
