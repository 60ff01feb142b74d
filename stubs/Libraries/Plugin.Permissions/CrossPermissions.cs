// Replacement of Plugin.Permissions (not served): a stand-in whose runtime permissions are what the
// env var TALMEDOR_PERMISSIONS says: "granted" (the default) or "denied" for every permission.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Camera, Microphone, Photos, Storage }

    public enum PermissionStatus { Denied, Granted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation : IPermissions
    {
        public const string StateVariable = "TALMEDOR_PERMISSIONS";

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        private static PermissionStatus State =>
            (Environment.GetEnvironmentVariable(StateVariable) ?? "granted").Trim().ToLowerInvariant() == "denied" ? PermissionStatus.Denied : PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(State);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => State));

        /// <summary>There is no settings screen to open.</summary>
        public bool OpenAppSettings() => false;

        /// <summary>The platform passes on the answer to a permission request; requests here are answered at once.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults) { }
    }
}
