/*
 * Shows or hides the soft keyboard through the system's input method manager; if that service is
 * not an InputMethodManager, either call does nothing.
 */
using Android.Views.InputMethods;

namespace TelmeVo.android.Utils;

public static class KeyboardUtil
{
    public static void ShowKeyboardSerivce(Context context, View view)
    {
        (context.GetSystemService(Context.InputMethodService) as InputMethodManager)?.ShowSoftInput(view, ShowFlags.Implicit);
    }

    public static void HideKeyboardService(Context context, View view)
    {
        (context.GetSystemService(Context.InputMethodService) as InputMethodManager)?.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
    }
}
