// Stand-in of MAUI Essentials' Android side: DeviceInfo, DeviceIdiom, DevicePlatform of the stand-in device.
namespace Microsoft.Maui.Devices
{
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new("Android");
        public static DevicePlatform iOS { get; } = new("iOS");
        public override string ToString() => Name;
    }

    public readonly record struct DeviceIdiom(string Name)
    {
        public static DeviceIdiom Phone { get; } = new("Phone");
        public static DeviceIdiom Tablet { get; } = new("Tablet");
        public override string ToString() => Name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => new(AndroidStandIn.Device.Idiom);
        public static string VersionString => Android.OS.Build.VERSION.Release;
    }
}

namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Android.App.Application.Context.FilesDir.AbsolutePath;
        public static string CacheDirectory => Android.App.Application.Context.CacheDir.AbsolutePath;
    }
}
