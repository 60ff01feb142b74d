// Stand-in of Xamarin.Forms.Platform.Android.Platform: the attached "Renderer" property that the
// platform sets on an element when it gets its native view. The host's screen sets it on the
// elements it shows; the app's controls that wait for it ("Renderer" property change) then build.
namespace Xamarin.Forms.Platform.Android
{
    public static class Platform
    {
        public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(object), typeof(Platform), null);

        public static object GetRenderer(BindableObject bindable) => bindable.GetValue(RendererProperty);

        public static void SetRenderer(BindableObject bindable, object value) => bindable.SetValue(RendererProperty, value);
    }
}
