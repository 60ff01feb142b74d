/*
 * Runs a set of RootBeer root checks against the current activity when asked to, and raises the
 * app-wide App.IsJailBroken flag if any one of them reports root.
 */
using Com.Scottyab.Rootbeer;

[assembly: Xamarin.Forms.Dependency(typeof(TalmeDor.UK.Droid.JailBreaking))]
namespace TalmeDor.UK.Droid
{
    public class JailBreaking : IJailBreaking
    {
        public void CheckIsJailBreaking(bool isRoot)
        {
            // With isRoot false nothing is checked, and this method never sets App.IsJailBroken
            // back to false.
            if (isRoot)
            {
                Com.Scottyab.Rootbeer.RootBeer rootbeer = new Com.Scottyab.Rootbeer.RootBeer(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
                rootbeer.SetLogging(false);               

                if (rootbeer.IsRooted ||  rootbeer.IsRootedWithoutBusyBoxCheck ||
                    rootbeer.CheckForBusyBoxBinary() ||  rootbeer.CheckSuExists() ||
                    rootbeer.CheckForSuBinary() || rootbeer.CheckForDangerousProps() ||
                    rootbeer.CheckForRootNative() || rootbeer.CheckForRWPaths())
                {
                    App.IsJailBroken = true;
                }
            }
        }
    }
}
