/*
 * Exercises the drawing canvas through a fully set up Manager: mat sizes, freehand drawing,
 * selection, erasing, undo and redo, and rendering to a bitmap. NewManager resets the process-wide
 * settings before building each manager. Stroke turns a list of points into press, move and
 * release events on the canvas root, so tests draw and select through the same handlers as pointer
 * input. All canvas values are in SC, hundredths of a millimetre.
 */
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Figure.Svg;
using ScanCanvas.FigureCreator;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;
using ScanCanvas.Text;
using ScanCanvas.Tool;
using SkiaSharp;
using Xunit;

namespace TelmeVo.Tests.ScanCanvas;

/// <summary>
/// Tests in this collection run one at a time because NewManager rewrites static settings shared by
/// all managers; SvgFcmxTests joins the same collection.
/// </summary>
[CollectionDefinition("ScanCanvas", DisableParallelization = true)]
public class ScanCanvasCollection { }

[Collection("ScanCanvas")]
public class ManagerTests
{
    /// <summary>
    /// Runs each posted action at once on the calling thread, so canvas updates finish before the
    /// next assertion.
    /// </summary>
    private class UIContext : IUIContext
    {
        public void BeginInvoke(Action action) => action();
        public void Invoke(Action action) => action();
    }

    /// <summary>
    /// A manager set up as 008's CanvasDocument sets it up, drawing with the running pen.
    /// </summary>
    internal static Manager NewManager()
    {
        // Called for every new manager, so each test starts from freshly initialised global
        // services.
        Global.Init(new NativeOperator(), new InputDevices(), new FontCompatibilityConverter(), new FontCompatibilityConverter(), new SvgImportConfig());
        var manager = new Manager(CollectionOrder.FromBottom, new CanvasCreator(null), new DependencyInjectionService(new UIContext()),
            new UnitConverter.UnitVec2(), 15, 0.036);
        FreeFormCommonSetting.Instance.Pen.StrokeThickness = 35;
        // These are static and hold for every later manager until changed;
        // AnimationDrawsTheStrokesStepByStep turns the reduction off after calling this.
        FreeHandFigureCreator.MIN_DISTANCE = 200;
        FreeHandFigureCreator.UseDouglasPeuckerReduction = true;
        manager.HistoryManager.IncludeCanvasSize = true;
        FigureCreatorBase.FreeFormPrepare = f =>
        {
            f.LineProp.CutDraw = CutDrawType.DrillWithup;
            f.LineProp.LineSewType = SewType.Looper;
            f.SetStrokeThickness(35);
            f.StrokeColor = 0xff000000;
            f.FillColor = 0;
        };
        // The canvas type is set after CreateNew and the history is cleared last, so the setup
        // leaves nothing to undo. UndoAndRedoRestoreEachState relies on this and ends at an empty
        // 12 inch canvas.
        manager.CreateNew("");
        manager.SetCanvasType(CanvasMatType.In12P);
        manager.HistoryManager.Clear();
        return manager;
    }

    /// <summary>
    /// A press, moves every 100 SC along the points, and a release, replayed on the canvas root.
    /// </summary>
    internal static void Stroke(IManager manager, params (double X, double Y)[] points)
    {
        var root = (PanelWrapper)manager.CanvasManager.CanvasRoot;
        root.OnMouseDown(null, MouseDevice.CreateMouseArgs(manager, points[0].X, points[0].Y));
        for (int i = 1; i < points.Length; i++)
        {
            var (a, b) = (points[i - 1], points[i]);
            // Steps so that no move exceeds 100 SC on either axis: from 1000,1000 to 5000,1000 the
            // longer side is 4000, giving 40 moves. A single point skips the loop and becomes a
            // click.
            var n = (int)Math.Ceiling(Math.Max(Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y)) / 100);
            for (int k = 1; k <= n; k++)
            {
                // Interpolates in doubles; k = n lands exactly on the segment's end point.
                root.OnMouseMove(null, MouseDevice.CreateMouseArgs(manager, a.X + (b.X - a.X) * k / n, a.Y + (b.Y - a.Y) * k / n));
            }
        }
        root.OnMouseUp(null, MouseDevice.CreateMouseArgs(manager, points[^1].X, points[^1].Y));
    }

    /// <summary>
    /// Rounds a rectangle to whole SC so results compare as one tuple.
    /// </summary>
    internal static (double, double, double, double) Round(Rect r) => (Math.Round(r.X), Math.Round(r.Y), Math.Round(r.Width), Math.Round(r.Height));

    [Fact]
    public void CanvasAreaFollowsTheMatType()
    {
        var manager = NewManager();
        // The 12 inch mat is 304.8 mm, or 30480 SC, on each side; the 24 inch mat doubles the
        // height to 60960.
        Assert.Equal((0, 0, 30480, 30480), Round(manager.CanvasManager.CanvasArea));
        manager.SetCanvasType(CanvasMatType.In24P);
        Assert.Equal((0, 0, 30480, 60960), Round(manager.CanvasManager.CanvasArea));
        manager.SetCanvasType(CanvasMatType.LetterL);
        // Letter landscape is 11 by 8.5 inches, or 279.4 by 215.9 mm.
        Assert.Equal((0, 0, 27940, 21590), Round(manager.CanvasManager.CanvasArea));
        manager.SetCanvasType(CanvasMatType.FreeSize, 150, 80, UnitConverter.Unit.MM);
        // 150 by 80 mm at 100 SC per mm.
        Assert.Equal((0, 0, 15000, 8000), Round(manager.CanvasManager.CanvasArea));
        Assert.Equal(CanvasMatType.FreeSize, manager.CanvasManager.Type);
    }

    [Fact]
    public void FreehandStrokeBecomesAPathFigure()
    {
        var manager = NewManager();
        manager.ToolManager.ChangeTool<ToolInputFreeHand>();
        Stroke(manager, (1000, 1000), (5000, 1000), (5000, 4000));

        var form = Assert.Single(manager.GetAllObjects<IFreeForm>());
        Assert.Equal(FigureType.Path, form.Figure.Type);
        // The three points give a box from 1000,1000 spanning 4000 across and 3000 down.
        Assert.Equal((1000, 1000, 4000, 3000), Round(form.Figure.ActualFigures.Bounds));
        // With Douglas-Peucker reduction on, the many move events collapse to three items in the
        // first figure.
        Assert.Equal(3, form.Figure.Figures.Figures[0].Count);
        Assert.Equal(SewType.Running, form.LineProp.LineSewType);
        Assert.Equal(CutDrawType.Emb, form.LineProp.CutDraw);
        Assert.Equal(35, form.StrokeThickness);
    }

    [Fact]
    public void SelectionMovesStretchesAndRotates()
    {
        var manager = NewManager();
        manager.ToolManager.ChangeTool<ToolInputFreeHand>();
        Stroke(manager, (1000, 1000), (5000, 1000), (5000, 3000));
        manager.ToolManager.ChangeTool<ToolSelect>();
        // A one-point stroke is a click 10 SC below the line's top run, inside its 35 SC width,
        // which selects the form.
        Stroke(manager, (3000, 1010));
        var form = Assert.Single(manager.SelectionManager.Items);

        var group = manager.SelectionManager.SelectionGroup;
        group.MoveBy(500, 200);
        // Moving by 500, 200 shifts the 4000 by 2000 box from 1000,1000 to 1500,1200.
        Assert.Equal((1500, 1200, 4000, 2000), Round(form.ObjFrame.RotatedBounds.Rect));
        group.StretchByRate(2, 2);
        // Stretching by 2 keeps the top-left corner and doubles the size to 8000 by 4000.
        Assert.Equal((1500, 1200, 8000, 4000), Round(form.ObjFrame.RotatedBounds.Rect));
        group.Rotate(90);
        // Turning 90 degrees about the centre 5500,3200 swaps the sides to 4000 by 8000, so the
        // box starts at 5500 - 2000 = 3500 and 3200 - 4000 = -800.
        Assert.Equal((3500, -800, 4000, 8000), Round(form.ObjFrame.RotatedBounds.Rect));
        // The path's own bounds match the frame, so the turn reached the figure and not only its
        // frame.
        Assert.Equal((3500, -800, 4000, 8000), Round(((IFreeForm)form).Figure.ActualFigures.Bounds));

        // A drag away from the stroke selects nothing; a drag across it selects it.
        Stroke(manager, (20000, 20000), (21000, 21000));
        Assert.Empty(manager.SelectionManager.Items);
        Stroke(manager, (3000, 0), (6000, 1000));
        Assert.Same(form, Assert.Single(manager.SelectionManager.Items));
    }

    [Fact]
    public void EraserRemovesPartOfAStroke()
    {
        var manager = NewManager();
        manager.ToolManager.ChangeTool<ToolInputFreeHand>();
        Stroke(manager, (1000, 1000), (9000, 1000));
        manager.ToolManager.ChangeTool<ToolEraser>();
        // Set after switching tools; a size of 1000 clears 500 SC on each side of x = 5000, as the
        // check below requires.
        ToolEraser.EraserSize = 1000;
        // A vertical sweep across the middle of the horizontal line.
        Stroke(manager, (5000, 500), (5000, 1500));

        var form = Assert.Single(manager.GetAllObjects<IFreeForm>());
        var pieces = form.Figure.ActualFigures.Figures;
        Assert.Equal(2, pieces.Count);
        Assert.All(pieces.SelectMany(p => p.Polygon), p => Assert.True(Math.Abs(p.X - 5000) > 500));
        // The ends at 1000 and 9000 survive, so the bounds are unchanged and the height stays 0
        // for a straight line.
        Assert.Equal((1000, 1000, 8000, 0), Round(form.Figure.ActualFigures.Bounds));

        // A diagonal sweep along the whole line removes both pieces, and the emptied form leaves
        // the canvas.
        Stroke(manager, (1000, 500), (9000, 1500));
        Assert.Empty(manager.GetAllObjects<IFreeForm>());
    }

    [Fact]
    public void UndoAndRedoRestoreEachState()
    {
        var manager = NewManager();
        var history = manager.HistoryManager;
        manager.ToolManager.ChangeTool<ToolInputFreeHand>();
        Stroke(manager, (1000, 1000), (3000, 1000));
        Stroke(manager, (1000, 5000), (3000, 5000));
        // The second stroke comes first in GetAllObjects, as the expected states below also show.
        var second = manager.GetAllObjects<IFreeForm>().First();
        manager.SelectionManager.Select(second);
        manager.SCObjectImpl.MoveBy(0, 1000);
        manager.SetCanvasType(CanvasMatType.In24P);

        // One bounds entry per form in GetAllObjects order, then the canvas height after a bar.
        string State() => string.Join(";", manager.GetAllObjects<IFreeForm>().Select(f => Round(f.Figure.ActualFigures.Bounds))) + "|" + Math.Round(manager.CanvasManager.CanvasArea.Height);
        var states = new List<string> { State() };
        // Four undoable steps, newest first: the mat change, the move, the second stroke, then the
        // first; states[0] is the state before any undo.
        while (history.CanUndo)
        {
            history.Undo();
            states.Add(State());
        }
        Assert.Equal(new[]
        {
            "(1000, 6000, 2000, 0);(1000, 1000, 2000, 0)|60960",
            "(1000, 6000, 2000, 0);(1000, 1000, 2000, 0)|30480",
            "(1000, 5000, 2000, 0);(1000, 1000, 2000, 0)|30480",
            "(1000, 1000, 2000, 0)|30480",
            "|30480",
        }, states);
        // Redo replays every step back to the starting state.
        while (history.CanRedo)
        {
            history.Redo();
        }
        Assert.Equal(states[0], State());
        // Redo brings back the same object instance, not an equal new one.
        Assert.Same(second, manager.GetAllObjects<IFreeForm>().First());
    }

    [Fact]
    public void DrawingLeavesInkWhereTheStrokeIs()
    {
        var manager = NewManager();
        manager.ToolManager.ChangeTool<ToolInputFreeHand>();
        Stroke(manager, (100, 100), (900, 100));

        // At a scale of 0.1, SC 0 to 1000 maps onto the 100-pixel bitmap, so the line at y = 100
        // lies on pixel row 10 from column 10 to 90.
        using var bitmap = new SKBitmap(100, 100);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.White);
        canvas.SetMatrix(SKMatrix.CreateScale(0.1f, 0.1f));
        // Drawn lowest ZIndex first, the order in which forms stack.
        foreach (var form in manager.GetAllObjects<IFreeForm>().OrderBy(f => f.ZIndex))
        {
            ((SCUIElement)form.Figure).Draw(canvas, false);
        }
        Assert.True(bitmap.GetPixel(50, 10).Red < 128);
        // Row 30 is 200 SC below the line, and column 95 is 950 SC, past the end at 900 plus half
        // the 35 SC width, so both stay white.
        Assert.Equal(SKColors.White, bitmap.GetPixel(50, 30));
        Assert.Equal(SKColors.White, bitmap.GetPixel(95, 10));
    }

    [Fact]
    public void AMovedShapeKeepsItsPlaceWhenItsStrokeChanges()
    {
        // Setting StrokeThickness after MoveBy must leave the 1000 by 500 rectangle at x = 2000.
        var shape = new Shape(PathSegmentCollections.FromRect(new Rect(0, 0, 1000, 500)));
        shape.MoveBy(2000, 0);
        shape.StrokeThickness = 35;
        Assert.Equal((2000, 0, 1000, 500), Round(shape.Bounds));
    }

    [Fact]
    public void TextOfSpacesHasItsOriginAtZero()
    {
        // A text of two spaces whose glyphs are set directly; CalcTextOrigin must return 0,0 for
        // it.
        var spaces = new TextPath("  ", "DejaVu Sans", SKFontStyleSlant.Upright, new WinFontWeight(400), 1000, 0, "", 0, -1, 1, 1, "");
        spaces.Glyphs = new GlyphCollection(new List<GlyphInfo> { new GlyphInfo("", 300), new GlyphInfo("", 300) }, 0, spaces);
        var origin = ((TextObjectCanvasContainer)new CanvasCreator().CreateTextObjectCanvasContainer(null)).CalcTextOrigin(spaces, true);
        Assert.Equal((0, 0), (origin.X, origin.Y));
    }
}
