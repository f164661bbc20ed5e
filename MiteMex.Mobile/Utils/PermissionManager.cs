using System;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace MiteMex.Mobile.Utils
{
    public static class PermissionManager
    {
        /// <summary>
        /// Returns the permission's status, asking the user for it when it is not granted yet; the
        /// rationale is shown first where the platform says it should be.
        /// </summary>
        public static async Task<PermissionStatus> CheckPermission(Func<Task> showRationale, Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission))
                {
                    await showRationale();
                }

                var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                if (results.ContainsKey(permission))
                {
                    status = results[permission];
                }
            }

            return status;
        }
    }
}
