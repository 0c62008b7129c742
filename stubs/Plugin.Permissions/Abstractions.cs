// Stand-in for Plugin.Permissions (not served here): the permission names and answers that the app uses.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location
    }

    /// <summary>
    /// The plugin also has Disabled, Restricted and Unknown.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}
