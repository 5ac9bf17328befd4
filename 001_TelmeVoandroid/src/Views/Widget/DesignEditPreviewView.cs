using Android.Util;
using SkiaSharp;
using SkiaSharp.Views.Android;
using TelmeVo.Core.ViewModels;

namespace TelmeVo.android.Views.Widget;

/// <summary>
/// The transfer preview: the design laid out on its hoop, painted by the view model's LayoutDelegate.
/// </summary>
public class DesignEditPreviewView : SKCanvasView
{
    public EmbDesignEditPreviewViewModel? ViewModel { get; set; }

    public DesignEditPreviewView(Context context) : base(context)
    {
    }

    public DesignEditPreviewView(Context context, IAttributeSet? attrs) : base(context, attrs)
    {
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        base.OnPaintSurface(e);
        e.Surface.Canvas.Clear(SKColors.White);
        ViewModel?.LayoutDelegate?.PaintForEmbLayout(e.Surface.Canvas, e.Info.Width, e.Info.Height);
    }
}
