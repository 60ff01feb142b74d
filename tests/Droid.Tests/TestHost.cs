using System;
using Tests.Shared;

namespace Droid.Tests
{
    /// <summary>Gives TalmeDorUK.Droid what the phone gives it: an app-data folder and Xamarin.Forms services over the loaded assemblies.</summary>
    internal static class TestHost
    {
        private static readonly Lazy<bool> _started = new Lazy<bool>(Start);

        public static void EnsureStarted() => _ = _started.Value;

        private static bool Start()
        {
            // DependencyService finds the [assembly: Dependency] registrations in the loaded assemblies.
            _ = typeof(TalmeDor.UK.Droid.MainActivity).Assembly;
            TestPlatform.Start("droid-tests-");
            return true;
        }
    }
}
