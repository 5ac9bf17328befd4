// Stand-in of Android.Content.Context: the app's package, its private folders under the device's data root, system services.
using System.Xml.Linq;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string InputMethodService = "input_method";

        static XElement? manifest;

        public Context() { }
        public Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        internal static XElement Manifest => manifest ??= XDocument.Load(AndroidStandIn.Device.ManifestPath).Root!;

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => (string)Manifest.Attribute("package")!;
        public virtual Android.Content.PM.PackageManager PackageManager { get; } = new();
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Shared;
        public virtual ContentResolver ContentResolver => ContentResolver.Shared;
        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void StartActivity(Intent intent) => Android.App.ActivityStack.Start(intent, this, -1);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual Java.IO.File FilesDir => Folder("files");
        public virtual Java.IO.File CacheDir => Folder("cache");

        /// <summary>The system service of that name (Context.WifiService ...), or null.</summary>
        public virtual Java.Lang.Object? GetSystemService(string name) => name switch
        {
            WifiService => Android.Net.Wifi.WifiManager.Shared,
            InputMethodService => Android.Views.InputMethods.InputMethodManager.Shared,
            _ => null,
        };

        static Java.IO.File Folder(string name)
        {
            var path = Path.Combine(AndroidStandIn.Device.DataRoot, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { None = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string? PackageName { get; init; }
        public string? VersionName { get; init; }
    }

    /// <summary>Knows the one installed app, from its manifest.</summary>
    public class PackageManager : Java.Lang.Object
    {
        static readonly System.Xml.Linq.XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        /// <summary>Which activity would take the intent: the app's own, the camera (if the device has one), the browser, settings.</summary>
        internal ComponentName? ResolveActivityFor(Intent intent)
        {
            // Only intents naming a class, or one of the three actions below, resolve here;
            // Android resolves any activity an installed app declares for the intent.
            if (intent.ComponentType != null) return new ComponentName(Android.App.Application.Context.PackageName, intent.ComponentType.FullName!);
            return intent.Action switch
            {
                Android.Provider.MediaStore.ActionImageCapture => AndroidStandIn.Device.CameraPhoto == null ? null : new ComponentName("com.android.camera", "Camera"),
                Intent.ActionView when intent.Data?.Scheme is "http" or "https" => new ComponentName("com.android.browser", "Browser"),
                "android.settings.APPLICATION_DETAILS_SETTINGS" => new ComponentName("com.android.settings", "Settings"),
                _ => null,
            };
        }

        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var manifest = Context.Manifest;
            if ((string?)manifest.Attribute("package") != packageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = (string?)manifest.Attribute(AndroidNs + "versionName") };
        }

        public class NameNotFoundException(string name) : Exception(name);
    }
}
