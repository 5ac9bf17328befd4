using Android.Util;
using FreeEditView.Android.Views;

namespace TelmeVo.android.Views;

/// <summary>
/// The eraser's size preview: a canvas view drawn by its Paint callback, like the magnifier.
/// </summary>
public class EraserSizeView : MagnifierView
{
    public EraserSizeView(Context context) : base(context)
    {
    }

    public EraserSizeView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }
}
