// Stand-in of Plugin.Permissions (Plugin.Permissions + .Abstractions): a status comes from the
// app's granted permissions; a request goes to the current activity's RequestPermissions and
// completes when the activity hands the answer to PermissionsImplementation, as with the plugin.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Calendar,
        Camera,
        Contacts,
        Location,
        Microphone,
        Phone,
        Photos,
        Reminders,
        Sensors,
        Sms,
        Storage,
        Speech,
        LocationAlways,
        LocationWhenInUse,
        MediaLibrary,
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown,
    }

    public partial interface IPermissions
    {
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
    }
}

namespace Plugin.Permissions
{
    public static partial class CrossPermissions
    {
        public static bool IsSupported => true;

        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public partial class BasePermission
    {
        protected readonly Permission permission;

        public BasePermission(Permission permission) { this.permission = permission; }

        public virtual Task<PermissionStatus> CheckPermissionStatusAsync() => CrossPermissions.Current.CheckPermissionStatusAsync(permission);

        public virtual async Task<PermissionStatus> RequestPermissionAsync() => (await CrossPermissions.Current.RequestPermissionsAsync(permission))[permission];

        public virtual Task<bool> ShouldShowRequestPermissionRationaleAsync() => CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission);
    }

    public partial class LocationPermission : BasePermission
    {
        public LocationPermission() : base(Permission.Location) { }
    }

    public partial class LocationWhenInUsePermission : BasePermission
    {
        public LocationWhenInUsePermission() : base(Permission.LocationWhenInUse) { }
    }

    public partial class PermissionsImplementation : IPermissions
    {
        const int RequestCode = 25;
        static readonly PermissionsImplementation current = new PermissionsImplementation();
        TaskCompletionSource<Dictionary<Permission, PermissionStatus>> pending;
        Permission[] requested;

        public static PermissionsImplementation Current => current;

        /// <summary>The Android permissions behind a plugin permission (none: nothing to ask).</summary>
        static string[] AndroidPermissions(Permission permission)
        {
            switch (permission)
            {
                case Permission.Location:
                case Permission.LocationWhenInUse:
                    return new[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation };
                // Every permission but the two location ones maps to no Android permission here,
                // so Status reports it Granted (All over an empty array is true) and a request for
                // it asks nothing, unlike the plugin, which maps others such as Camera to their
                // manifest permissions.
                default:
                    return new string[0];
            }
        }

        static PermissionStatus Status(Permission permission) =>
            AndroidPermissions(permission).All(DeviceHost.IsGranted) ? PermissionStatus.Granted : PermissionStatus.Denied;

        /// <summary>
        /// Always false in this stub, whereas the plugin on Android asks the activity whether a
        /// rationale should be shown for the permission.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status(permission));

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() => new T().CheckPermissionStatusAsync();

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() => new T().RequestPermissionAsync();

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var ask = permissions.SelectMany(AndroidPermissions).Where(p => !DeviceHost.IsGranted(p)).Distinct().ToArray();
            if (ask.Length == 0)
            {
                return permissions.Distinct().ToDictionary(p => p, Status);
            }
            var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            if (activity == null)
            {
                return permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Unknown);
            }
            pending?.TrySetCanceled();
            var tcs = pending = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>();
            requested = permissions;
            activity.RequestPermissions(ask, RequestCode);
            return await tcs.Task;
        }

        /// <summary>Called by the activity's OnRequestPermissionsResult; completes the waiting request.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode != RequestCode || pending == null)
            {
                return;
            }
            DeviceHost.GrantPermissions(permissions.Where((p, i) => i < grantResults.Length && grantResults[i] == Android.Content.PM.Permission.Granted).ToArray());
            var tcs = pending;
            pending = null;
            tcs.TrySetResult(requested.Distinct().ToDictionary(p => p, Status));
        }
    }
}
