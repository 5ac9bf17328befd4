/*
 * Wraps a scan-canvas object so it can be drawn with Skia. Identity, visibility, bounds and
 * editability are read straight from the wrapped object, while UIMatrix is stored on the element
 * itself. DrawElement paints the object's free forms. DrawDeleteIcon overlays an icon on removed
 * objects and sizes it through UIMatrix, so callers set UIMatrix before drawing.
 */
using TelmeVo.Core.Models.Utils;
using ScanCanvas;
using ScanCanvas.Skia;
using ScanCanvas.Structures;
using SkiaSharp;
using System.Linq;

namespace TelmeVo.Core.Element;

public static class IUIElementUtil
{
    public static IUIElement Create(IScanCanvasObject obj)
    {
        return new UIElement(obj);
    }
}

public interface IUIElement
{
    IScanCanvasObject SCObj { get; }
    int Id { get; }
    bool Visible { get; }
    bool IsEditable { get; }
    Rect Bounds { get; }
    SKMatrix UIMatrix { get; set; }
    void DrawElement(SKCanvas canvas, bool isOriginal);
    void DrawDeleteIcon(SKCanvas canvas, float size);
}

public class UIElement : IUIElement
{
    public IScanCanvasObject SCObj { get; }

    public UIElement(IScanCanvasObject obj)
    {
        SCObj = obj;
    }

    public int Id { get { return SCObj.Id; } }

    /// <summary>
    /// Editable only when the type is neither cut-only nor NotEdit.
    /// </summary>
    public bool IsEditable { get { return !SCObj.AsuraType.IsCutOnly() && SCObj.AsuraType != Models.Utils.AsuraType.NotEdit; } }
    
    public bool Visible { get { return SCObj.Visible; } }

    public virtual SKMatrix UIMatrix { get; set; }

    public ScanCanvas.Structures.Rect Bounds { get { return SCObj.ObjFrame.Bounds; } }

    public virtual void DrawElement(SKCanvas canvas, bool isOriginal)
    {
        if (!Visible)
        {
            return ;
        }
        // Reversed, so the first free form is painted last and ends up on top.
        var freeForms = SCObj.GetFreeForms().Reverse();
        foreach (var v in freeForms)
        {
            var skElement = v.Figure as ScanCanvas.SCUIElements.SCUIElement;
            skElement.Draw(canvas, isOriginal);
        }
    }

    public void DrawDeleteIcon(SKCanvas canvas, float size)
    {
        if (!Visible)
        {
            return;
        }
        // Visible objects that are not removed draw nothing here.
        if (!SCObj.AsuraType.IsRemoved())
        {
            return;
        }

        var pos = (SCObj as ScanCanvas.Figure.BaseFreeForm).GetTopRightPointOnPath().ToSKPoint();
        var type = SCObj.GetCutDrawType();
        // With no icon registered for this cut draw type, nothing is drawn.
        if (ScanCanvasUtil.EditorIcons.TryGetValue(type, out var skPicture))
        {
            DrawPicture(canvas, skPicture, pos, size);
        }
    }

    private void DrawPicture(SKCanvas canvas, SKPicture picture, SKPoint point, float size)
    {
        // Dividing by ScaleX keeps the icon a fixed screen size: with size 24 and ScaleX 2, radius
        // is 12 canvas units, which is 24 on screen.
        float radius = size / UIMatrix.ScaleX;
        using var paint = new SKPaint()
        {
            IsAntialias = true,
            Shader = picture.ToShader(SKShaderTileMode.Clamp, SKShaderTileMode.Clamp, SKMatrix.CreateScaleTranslation(radius / picture.CullRect.Width, radius / picture.CullRect.Height, point.X - radius / 2, point.Y - radius / 2), picture.CullRect)
        };
        canvas.DrawCircle(point, radius / 2, paint);
    }
}
