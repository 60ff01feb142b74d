// Stand-in of Xamarin.Forms.Forms (in Xamarin.Forms.Platform.Android): sets Xamarin.Forms going
// without a device: platform services on the main looper, device info, the system styles, and the
// [assembly: ExportRenderer] / [assembly: Dependency] types of the loaded assemblies registered.
using Stubs.Android;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Flags such as "CarouselView_Experimental"; must come before Init.</summary>
        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            if (IsInitialized) return;
            var looper = MainLooper.Current != null && MainLooper.Current.IsMainThread ? MainLooper.Current : MainLooper.Prepare();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new PlatformServices(looper);
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            // Scans the loaded assemblies: renderers are recorded in the Registrar, and its last
            // step registers the [assembly: Dependency] types with DependencyService.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}
