using FreeEditView.Core;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using SkiaSharp;
using Xunit;

namespace TelmeVo.Tests.FreeEditView;

/// <summary>
/// 008's view model and document as the editor drives them: a 100 x 100 mm canvas (10000 SC) shown in a
/// 1000 x 1200 px view, so 1 px is 10 SC and the canvas starts 100 px down.
/// </summary>
[Collection("ScanCanvas")]
public class FreeEditViewCoreTests
{
    internal static FreeEditableViewModel NewCanvas()
    {
        var vm = new FreeEditableViewModel { EditableViewSize = new DoubleSize(1000, 1200) };
        vm.CreateNew(new FreeEditCanvasSize(100, 100));
        vm.Document.SetPenMode(BrushMode.Pen);
        return vm;
    }

    /// <summary>One finger down on the first point, moving 5 px at a time through the others, then up.</summary>
    internal static void Touch(FreeEditableViewModel vm, params (double X, double Y)[] points)
    {
        vm.OnTouchDown(points[0].X, points[0].Y, 1);
        for (int i = 1; i < points.Length; i++)
        {
            var (a, b) = (points[i - 1], points[i]);
            var n = (int)Math.Ceiling(Math.Max(Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y)) / 5);
            for (int k = 1; k <= n; k++)
            {
                vm.OnTouchMove(a.X + (b.X - a.X) * k / n, a.Y + (b.Y - a.Y) * k / n, 1);
            }
        }
        vm.OnTouchUp(points[^1].X, points[^1].Y);
    }

    private static (double, double, double, double) Round(Rect r) => (Math.Round(r.X), Math.Round(r.Y), Math.Round(r.Width), Math.Round(r.Height));

    private static Rect Bounds(FreeEditableViewModel vm) => vm.Document.GetAllObjects().Single().ObjFrame.RotatedBounds.Rect;

    [Fact]
    public void PenStrokeIsTapSelectedAndEditedWithinTheCanvas()
    {
        var vm = NewCanvas();
        vm.EditMode = FreeEditMode.Draw;
        Touch(vm, (100, 400), (900, 400), (900, 450));
        var stroke = Assert.Single(vm.Document.GetAllObjects());
        Assert.Equal((1000, 3000, 8000, 500), Round(stroke.Figure.ActualFigures.Bounds));

        vm.EditMode = FreeEditMode.Select;
        vm.OnSingleTap(500, 400, null);
        Assert.Same(stroke, Assert.Single(vm.Document.DrawManager.SelectionManager.Items));

        vm.EditMode = FreeEditMode.Edit;
        var canvas = vm.Document.DrawManager.CanvasManager.CanvasArea;
        // Turned to 30 degrees it fits; 50 more would take it past the top edge, so it stops where it still fits.
        Assert.True(vm.RotateSelectedObject(30));
        Assert.Equal(30, stroke.Angle, 6);
        vm.RotateSelectedObject(50);
        Assert.InRange(stroke.Angle, 45, 55);
        Assert.True(canvas.Contains(Bounds(vm), 1));

        // Growing past the canvas is refused; shrinking keeps the centre.
        var before = Round(Bounds(vm));
        Assert.True(vm.ScaleSelectedObject(100));
        Assert.Equal(before, Round(Bounds(vm)));
        var full = Bounds(vm);
        vm.ScaleSelectedObject(0.5);
        Assert.Equal((full.CenterX, full.CenterY, full.Width / 2), (Bounds(vm).CenterX, Bounds(vm).CenterY, Bounds(vm).Width), new Near());

        // One drag of several moves, stopped at the left edge, is one step of the history.
        before = Round(Bounds(vm));
        vm.GestureWillChange();
        vm.ScrollSelectedObject(-100, 0);
        vm.ScrollSelectedObject(-900, 0);
        vm.GestureDidChange();
        Assert.Equal(0, Bounds(vm).Left, 6);
        vm.Document.DrawManager.HistoryManager.Undo();
        Assert.Equal(before, Round(Bounds(vm)));
    }

    private class Near : IEqualityComparer<(double, double, double)>
    {
        public bool Equals((double, double, double) a, (double, double, double) b) =>
            Math.Abs(a.Item1 - b.Item1) < 1 && Math.Abs(a.Item2 - b.Item2) < 1 && Math.Abs(a.Item3 - b.Item3) < 1;
        public int GetHashCode((double, double, double) obj) => 0;
    }

    [Fact]
    public void EraserCutsTheStrokeAndUndoRedoRestoreEachStep()
    {
        var vm = NewCanvas();
        vm.EditMode = FreeEditMode.Draw;
        Touch(vm, (100, 400), (900, 400));
        vm.EditMode = FreeEditMode.Eraser;
        vm.Document.ChangeEraserSize(1000);
        Touch(vm, (500, 350), (500, 450));

        int Pieces() => vm.Document.GetAllObjects().Sum(f => f.Figure.ActualFigures.Figures.Count);
        var history = vm.Document.DrawManager.HistoryManager;
        Assert.Equal(2, Pieces());
        history.Undo();
        Assert.Equal((1000, 3000, 8000, 0), Round(Bounds(vm)));
        history.Undo();
        Assert.Empty(vm.Document.GetAllObjects());
        // The new canvas itself is not a step: undo cannot take it back to another size.
        Assert.False(history.CanUndo);
        history.Redo();
        history.Redo();
        Assert.Equal(2, Pieces());
    }

    [Fact]
    public async Task BackgroundScaledInSewIsSavedLoadedBackAndPainted()
    {
        var vm = NewCanvas();
        vm.EditMode = FreeEditMode.Draw;
        Touch(vm, (100, 300), (900, 300));
        using var red = new SKBitmap(40, 20);
        red.Erase(SKColors.Red);
        var image = vm.Document.ChangeImage(Convert.ToBase64String(red.Encode(SKEncodedImageFormat.Png, 100).ToArray()), 50);

        // Fitted to the canvas (10000 x 5000), then shrunk in Sew no further than a fifth of that.
        vm.EditMode = FreeEditMode.Sew;
        Assert.True(vm.ScaleSelectedObject(0.1));
        Assert.Equal(0.2, vm.Document.FreeFormsScaleMap[image.Id], 6);
        string Shapes(FreeEditableViewModel m) => string.Join(";", m.Document.GetAllObjects().Select(f => $"{f.IsImage} {Round(f.Figure.ActualFigures.Bounds)}"));
        Assert.Equal("False (1000, 2000, 8000, 0);True (4000, 4500, 2000, 1000)", Shapes(vm));

        var loaded = NewCanvas();
        var (ok, size) = await loaded.LoadSVG(vm.Document.DrawManager.ToSvg());
        Assert.True(ok);
        Assert.Equal((100.0, 100.0), (size.Width, size.Height));
        Assert.Equal(Shapes(vm), Shapes(loaded));
        Assert.Equal(1, loaded.Document.FreeFormsScaleMap[loaded.Document.GetBackgroundObjectId()]);

        // The size label shown in Sew, here a text with no letter to pick its font by.
        loaded.IsShowCanvasSizeText = true;
        loaded.GetCanvasSizeString = _ => "100/100";
        using var bitmap = new SKBitmap(1000, 1200);
        using (var canvas = new SKCanvas(bitmap))
        {
            loaded.OnPaint(canvas, 1000, 1200);
        }
        Assert.True(bitmap.GetPixel(500, 300).Red < 100);
        var photo = bitmap.GetPixel(500, 600);
        Assert.True(photo.Red > 200 && photo.Green < 200);
        Assert.Equal(SKColors.White, bitmap.GetPixel(100, 1000));
        Assert.Equal(loaded.BackgroundColor, bitmap.GetPixel(500, 50));
    }

    [Fact]
    public void ChangeCanvasSizeChangesTheCanvasAreaAndItsPlaceInTheView()
    {
        var vm = NewCanvas();
        var legal = new FreeEditCanvasSize(CanvasMatType.LegalL);
        vm.Document.ChangeCanvasSize(legal);
        Assert.True(legal.Width > legal.Height);
        Assert.Contains(new FreeEditCanvasSize(CanvasMatType.LegalL), new HashSet<FreeEditCanvasSize> { legal });
        Assert.Equal((0, 0, Math.Round(legal.Width * 100), Math.Round(legal.Height * 100)), Round(vm.Document.DrawManager.CanvasManager.CanvasArea));

        vm.Document.ChangeCanvasSize(new FreeEditCanvasSize(150, 80));
        Assert.Equal((0, 0, 15000, 8000), Round(vm.Document.DrawManager.CanvasManager.CanvasArea));
        Assert.Equal((1000, 533), (Math.Round(vm.GetCanvasSizePX().W), Math.Round(vm.GetCanvasSizePX().H)));
    }
}
