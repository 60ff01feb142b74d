/*
 * Prepares, once per process, what TalmeDorUK's controls expect from a phone. That means
 * Xamarin.Forms platform services, a system resources provider, and an Application whose resources
 * hold every style and value the controls look up by key. EnsureStarted forces the Lazy, so
 * repeated callers run Start only once.
 */
using System;
using Tests.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Tests
{
    /// <summary>Gives TalmeDorUK's controls what the phone gives them: Xamarin.Forms services and an application with the styles they look up.</summary>
    internal static class TestHost
    {
        private static readonly Lazy<bool> _started = new Lazy<bool>(Start);

        public static void EnsureStarted() => _ = _started.Value;

        private static bool Start()
        {
            TestPlatform.Start();
            // Registered before the Application is created, since the Application constructor asks
            // DependencyService for system resources.
            DependencyService.Register<ISystemResourcesProvider, TestSystemResources>();
            Application.Current = new Application();
            foreach (var key in new[] { "zenlaFenCheckBoxButtonStyle", "zenlaFenRadioButtonStyle", "zenlaFenRadioImageStyle", "LightBackgroundSecondaryMediumLeftLabelStyle", "DarkBackgroundErrorSmallLeftLabelStyle",
                "defaultToggleStyle", "dynamicFrameControlStyle", "primaryTimePickerStyle", "datePickerStyle", "masterPageGridStyle", "DarkBackgroundMediumLabelStyle",
                "searchBarStyle", "roundedBorderFrameStyle", "LightBackgroundSecondarySmallLabelStyle", "defaultMediumLabelStyle", "defaultFrameStyle", "secondaryNumericEntryStyle", "primaryEditorFieldStyle", "primaryEntryFieldStyle" })
            {
                // Each key gets an empty style targeting View, enough for a lookup by key to
                // succeed.
                Application.Current.Resources[key] = new Style(typeof(View));
            }
            Application.Current.Resources["LightBackgroundSecondaryTextColor"] = "#808080";
            Application.Current.Resources["LightBackgroundHighlightColor"] = "#0000FF";
            // Written as 16d so the resource is stored as a double, not an int.
            Application.Current.Resources["MAIN_LAYOUT_PADDING"] = 16d;
            return true;
        }
    }

    /// <summary>The application's system resources: none.</summary>
    public sealed class TestSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
