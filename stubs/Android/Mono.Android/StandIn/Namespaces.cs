// Stand-in: types of namespaces the app imports without using anything from them (so that the imports resolve).
namespace Android.OS.Storage
{
    public class StorageManager : Java.Lang.Object { }
}

namespace Android.Graphics.Fonts
{
    public class FontStyle : Java.Lang.Object { }
}

namespace Android.Content
{
    public class ClipData : Java.Lang.Object { }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat { }
}
