using Android.App;

namespace TelmeVo.android.Utils;

public static class StatusBarUtil
{
    /// <summary>
    /// Paints the status bar in the given colour resource, as the edit screens do.
    /// </summary>
    public static void SetStatusBarEditColor(this Activity activity, int colorRes)
    {
        activity.Window?.ClearFlags(WindowManagerFlags.TranslucentStatus);
        activity.Window?.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
        activity.Window?.SetStatusBarColor(activity.Resources.GetColor(colorRes));
    }
}
