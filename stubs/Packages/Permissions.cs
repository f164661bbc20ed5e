// Stand-in for Plugin.Permissions (the device, not served): every permission is granted unless
// MITEMEX_DEVICE_DENY names it; a denied one is Denied on check and request, with a rationale to show.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiteMex.Stubs;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Calendar,
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(StatusOf(permission));

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) =>
            Task.FromResult(StatusOf(permission) == PermissionStatus.Denied);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, StatusOf));

        private static PermissionStatus StatusOf(Permission permission) =>
            Settings.IsDenied(permission.ToString()) ? PermissionStatus.Denied : PermissionStatus.Granted;
    }
}
