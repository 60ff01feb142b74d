// Stand-in of Xamarin.Forms.Forms (in Xamarin.Forms.Platform.Android): sets Xamarin.Forms going.
namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void SetFlags(params string[] flags) { }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle) { }
    }
}
