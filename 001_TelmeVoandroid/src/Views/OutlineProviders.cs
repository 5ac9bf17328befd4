using Android.Graphics;

namespace TelmeVo.android.Views;

/// <summary>
/// Rounds a bar button's ends: corner radius half its height.
/// </summary>
public class BarButtonOutlineProvider : ViewOutlineProvider
{
    public override void GetOutline(View? view, Outline? outline)
    {
        if (view != null)
            outline?.SetRoundRect(0, 0, view.Width, view.Height, view.Height / 2f);
    }
}

/// <summary>
/// Rounds a view's corners by the radius of a dimension resource.
/// </summary>
public class RoundCornerButtonViewOutlineProvider : ViewOutlineProvider
{
    private readonly Context context;
    private readonly int dimensId;

    public RoundCornerButtonViewOutlineProvider(Context context, int dimensId)
    {
        this.context = context;
        this.dimensId = dimensId;
    }

    public override void GetOutline(View? view, Outline? outline)
    {
        outline?.SetRoundRect(0, 0, view?.Width ?? 0, view?.Height ?? 0, context.DimensionPixelSize(dimensId));
    }
}
