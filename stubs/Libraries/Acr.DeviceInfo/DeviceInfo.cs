// Replacement of Acr.DeviceInfo (not served): a stand-in for the hardware of a phone-sized Android
// device; DeviceId is generated once per install and kept in "deviceid.txt" of the app-data folder.
using System;
using System.IO;
using Stubs.Common;

namespace Acr.DeviceInfo
{
    public enum OperatingSystemType { Android, iOS, WindowsPhone, Windows }

    public interface IHardwareInfo
    {
        string DeviceId { get; }
        string Manufacturer { get; }
        string Model { get; }
        OperatingSystemType OS { get; }
    }

    public static class DeviceInfo
    {
        public static IHardwareInfo Hardware { get; } = new PhoneHardware();

        private sealed class PhoneHardware : IHardwareInfo
        {
            private static readonly object _lock = new object();

            public string DeviceId
            {
                get
                {
                    lock (_lock)
                    {
                        var path = AppData.PathOf("deviceid.txt");
                        if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                        return File.ReadAllText(path).Trim();
                    }
                }
            }

            public string Manufacturer => Xamarin.Essentials.DeviceInfo.Manufacturer;
            public string Model => Xamarin.Essentials.DeviceInfo.Model;
            public OperatingSystemType OS => OperatingSystemType.Android;
        }
    }
}
