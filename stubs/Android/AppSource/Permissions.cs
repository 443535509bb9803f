// Stand-in for Microsoft.Maui.ApplicationModel.Permissions on Android (net10.0's throws, with no setter); compiled into the app (CS0436). Granted unless the user switched the group off in the app's settings (`permission <group> off`).
namespace Microsoft.Maui.ApplicationModel
{
    public static class Permissions
    {
        public abstract class BasePermission
        {
            internal virtual string Group => null;

            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(AndroidStandIn.AppPermissions.Granted(Group) ? PermissionStatus.Granted : PermissionStatus.Denied);

            public virtual Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        }

        public class LocationWhenInUse : BasePermission
        {
            internal override string Group => "location";
        }

        public class LocationAlways : BasePermission
        {
            internal override string Group => "location";
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().RequestAsync();
    }
}
