/*
 * Holds app-wide constants and small Android extension helpers for hiding or showing views,
 * reading dimension resources, converting dp to pixels and picking a layout width that is fixed on
 * tablets.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Microsoft.Maui.Devices;

namespace TelmeVo.android;

/// <summary>
/// 全域定義可以使用的屬性
/// </summary>
public static class AppGlobal
{
    /// <summary>
    /// 滑動上畫面的比例
    /// </summary>
    public static readonly float SlideHeightPercent = 0.4f;

    /// <summary>
    /// 判斷是否是Tablet
    /// </summary>
    public static bool IsTablet = DeviceInfo.Idiom == DeviceIdiom.Tablet;

    /// <summary>
    /// 是否支持ICS
    /// </summary>
    public static bool HasICS => (int)Build.VERSION.SdkInt >= 14;

    public static void IsHide(this View view, bool isHide)
    {
        // Gone hides the view and also gives up its layout space, unlike Invisible.
        var state = isHide ? ViewStates.Gone : ViewStates.Visible;
        view.Visibility = state;
    }

    public static int DimensionPixelSize(this Context context, int dimensId) =>
        context.Resources.GetDimensionPixelSize(dimensId);

    public static int DipToPX(this Context context, float dpValue)
    {
        // Scales by display density and rounds to the nearest pixel; for example, 3 dp at density
        // 2.75 gives 8.25, which rounds to 8.
        var scale = context.Resources.DisplayMetrics.Density;
        return (int)Math.Round(dpValue * scale);
    }

    public static int CustomScreenWidth(this Context context)
    {
        // Tablets get the tablet_width dimension instead of the full screen width in pixels.
        if (IsTablet)
        {
            return context.Resources.GetDimensionPixelSize(Resource.Dimension.tablet_width);
        }
        else
        {
            return context.Resources.DisplayMetrics.WidthPixels;
        }
    }
}
