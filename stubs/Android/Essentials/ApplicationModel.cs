// Stand-in of MAUI Essentials' Android side: MainThread (onto the Looper stand-in), AppInfo, Permissions, Platform.
using Android.OS;

namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        static readonly Handler handler = new(Looper.MainLooper);

        public static bool IsMainThread => Looper.MainLooper.IsCurrentThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread) action();
            else handler.Post(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (IsMainThread)
            {
                action();
                return Task.CompletedTask;
            }
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            handler.Post(() =>
            {
                try { action(); done.SetResult(); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }
    }

    public static class Platform
    {
        public static Android.Content.Context AppContext => Android.App.Application.Context;
    }

    public static class AppInfo
    {
        public static string PackageName => Platform.AppContext.PackageName;

        /// <summary>The versionName of the installed app's manifest.</summary>
        public static string VersionString => Platform.AppContext.PackageManager.GetPackageInfo(PackageName, 0).VersionName!;
    }

    public enum PermissionStatus { Unknown = 0, Denied = 1, Disabled = 2, Granted = 3, Restricted = 4, Limited = 5 }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
        }

        /// <summary>Granted unless the device's user denies one of the runtime permissions.</summary>
        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => [];

            public override Task<PermissionStatus> CheckStatusAsync()
                => Task.FromResult(RequiredPermissions.Any(p => p.isRuntime && AndroidStandIn.Device.DeniedPermissions.Contains(p.androidPermission))
                    ? PermissionStatus.Denied : PermissionStatus.Granted);

            /// <summary>A refused permission is asked for with the system's prompt.</summary>
            public override async Task<PermissionStatus> RequestAsync()
            {
                var status = await CheckStatusAsync();
                // The status from before the prompt is returned, so a permission the user grants
                // there still comes back Denied; MAUI waits for the answer and returns the new
                // status.
                if (status == PermissionStatus.Denied) AndroidStandIn.Device.AskPermission();
                return status;
            }
        }

        public class StorageRead : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => [(Android.Manifest.Permission.ReadExternalStorage, true)];
        }

        public class Camera : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => [(Android.Manifest.Permission.Camera, true)];
        }
    }
}
