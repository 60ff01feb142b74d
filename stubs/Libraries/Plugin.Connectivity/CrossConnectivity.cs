// Replacement of Plugin.Connectivity (not served): a stand-in whose network state is what the
// env var TALMEDOR_CONNECTIVITY says: "none" (offline), "cellular", or "wifi" (the default).
using System;
using System.Collections.Generic;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType { Cellular, Wifi, Desktop, WiMax, Other, Bluetooth }

    /// <summary>
    /// Unlike Plugin.Connectivity, this interface has no ConnectivityChanged event, so a change of
    /// the variable is seen only on the next read.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }
        IEnumerable<ConnectionType> ConnectionTypes { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public const string StateVariable = "TALMEDOR_CONNECTIVITY";

        public static IConnectivity Current { get; } = new SettingConnectivity();

        private sealed class SettingConnectivity : IConnectivity
        {
            private static string State => (Environment.GetEnvironmentVariable(StateVariable) ?? "wifi").Trim().ToLowerInvariant();

            public bool IsConnected => State != "none";

            public IEnumerable<ConnectionType> ConnectionTypes
            {
                get
                {
                    switch (State)
                    {
                        case "none": return new ConnectionType[0];
                        case "cellular": return new[] { ConnectionType.Cellular };
                        default: return new[] { ConnectionType.Wifi };
                    }
                }
            }
        }
    }
}
