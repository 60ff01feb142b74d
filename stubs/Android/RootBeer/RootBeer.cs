// Stand-in of the RootBeer binding (root detection) TalmeDorUK.Droid uses: this phone is not rooted, so every
// check finds nothing.
namespace Com.Scottyab.Rootbeer
{
    public class RootBeer : Java.Lang.Object
    {
        public RootBeer(Android.Content.Context context) { }

        public bool IsRooted => false;
        public bool IsRootedWithoutBusyBoxCheck => false;

        public void SetLogging(bool logging) { }
        public bool CheckForBusyBoxBinary() => false;
        public bool CheckSuExists() => false;
        public bool CheckForSuBinary() => false;
        public bool CheckForDangerousProps() => false;
        public bool CheckForRootNative() => false;
        public bool CheckForRWPaths() => false;
    }
}

// The binding assembly's own namespace, imported by TalmeDorUK.Droid: it holds the binding's resource class.
namespace RootBeer.Binding
{
    public partial class Resource { }
}
