// Stand-in of Android.Views.InputMethods: the soft keyboard service (the device has no keyboard to show; typing comes as text).
namespace Android.Views.InputMethods
{
    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        internal static InputMethodManager Shared { get; } = new();

        public bool ShowSoftInput(View? view, ShowFlags flags) => view != null;
        public bool HideSoftInputFromWindow(Android.OS.IBinder? windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.OS
{
    public interface IBinder { }
}
