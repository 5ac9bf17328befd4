/*
 * Wraps a ScanCanvas drawing Manager for a free-edit canvas. The constructor sets up the library's
 * global services and the Manager, then sets shared static drawing settings. Touch input reaches
 * the canvas root panel as mouse events through DidTouch, and DraggingToSelect builds
 * drag-rectangle selection on top of it. Other members clamp scaling, rotation and moves to the
 * canvas area, load designs from project XML or SVG, create or resize the canvas, and add
 * background images or SVG patterns. WillEditObject and DidEditObject bracket an edit session so
 * history is held back until it ends.
 */
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Collections;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Figure.Svg;
using ScanCanvas.FigureCreator;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.SCUIElements;
using ScanCanvas.Skia;
using ScanCanvas.Structures;
using ScanCanvas.Text;
using ScanCanvas.Tool;
using SkiaSharp;

namespace FreeEditView.Core;

/// <summary>
/// Canvasドキュメント
/// </summary>
public class CanvasDocument : IDisposable
{
    /// <summary>
    /// Key under which AddPatternObject records the pattern selection group in FreeFormsScaleMap,
    /// used instead of an object Id.
    /// </summary>
    public const int SpecifyPattenGroupID = -222;

    public Manager DrawManager { get; private set; }
    /// <summary>
    /// True from the start of a drag in DraggingToSelect until its Up.
    /// </summary>
    public bool IsSelecting { get; private set; } = false;
    /// <summary>
    /// Passed to HistoryManager.Unprohibit when an edit session ends; both session methods reset it
    /// to false.
    /// </summary>
    public bool IsObjectChanged { get; set; }
    public bool IsObjectEditing { get; set; }
    /// <summary>
    /// Read by the FreeFormPrepare callbacks set in SetPenMode each time a figure is prepared, so a
    /// change here applies to later figures without calling SetPenMode again.
    /// </summary>
    public long FillColor { get; set; } = DefaultFillColor;
    public long LineColor { get; set; } = DefaultLineColor;

    /// <summary>
    /// Anchor corner of DragRectSC for the drag in progress.
    /// </summary>
    private DoublePoint
        dragStartPoint = DoublePoint.Empty;

    /// <summary>
    /// ドラッグ矩形エリア(SC)
    /// </summary>
    public ScanCanvas.Structures.Rect DragRectSC { get; set; } = ScanCanvas.Structures.Rect.Empty();

    /// <summary>
    /// Scale per object Id; images and the pattern group are entered with 1. Cleared in Dispose.
    /// </summary>
    public readonly Dictionary<int, double> FreeFormsScaleMap = new();
    /// <summary>
    /// Defaults for LineColor and FillColor.
    /// </summary>
    private const long DefaultLineColor = 0xff000000;
    private const long DefaultFillColor = 0;

    public CanvasDocument()
    {
        // Global library services are set up first, so the Manager below is built after them.
        Global.Init(
            new NativeOperator(),
            new InputDevices(),
            new FontCompatibilityConverter(),
            new FontCompatibilityConverter(),
            new SvgImportConfig());
        // Objects are drawn in bottom-up collection order.
        this.DrawManager = new Manager(
            CollectionOrder.FromBottom,
            new CanvasCreator(null),
            new DependencyInjectionService(new CanvasUIContext()),
            new UnitConverter.UnitVec2(),
            15,
            0.036);
        // The next three assignments go through static members, so they apply to every
        // CanvasDocument in the process.
        FreeFormCommonSetting.Instance.Pen.StrokeThickness = 35;
        FileHeaderSection.DefaultStorageMachineModelId = "1SNJ";
        FreeHandFigureCreator.MIN_DISTANCE = Constants.DefaultPenMinDistanceSC;

        //描線補正　デフォルト値ON
        FreeHandFigureCreator.UseDouglasPeuckerReduction = true;

        //UNDO/REDO時にキャンバスサイズを記録して復元させる
        this.DrawManager.HistoryManager.IncludeCanvasSize = true;
    }

    /// <summary>
    /// ドラッグ操作によって矩形選択(SC)
    /// </summary>
    /// <param name="point"></param>
    /// <param name="status"></param>
    public void DraggingToSelect(DoublePoint point, TouchStatus status)
    {
        // Down starts the drag. Move and Down are forwarded with unselectAfterUp true, but
        // DidTouch only uses that flag on Up.
        switch (status)
        {
            case TouchStatus.Down:
                {
                    this.IsSelecting = true;
                    this.dragStartPoint = point;
                    this.DragRectSC = ScanCanvas.Structures.Rect.Empty();
                    this.DidTouch(point, TouchStatus.Down, true);
                    break;
                }
            case TouchStatus.Move:
                // A drag that arrives as Move with no prior Down gets a synthetic Down at this
                // point, so the rectangle still has an anchor.
                if (!this.IsSelecting)
                {
                    this.IsSelecting = true;
                    this.dragStartPoint = point;
                    this.DragRectSC = ScanCanvas.Structures.Rect.Empty();
                    this.DidTouch(point, TouchStatus.Down, true);
                }

                // The rectangle spans from the anchor to the current point, whichever way the drag
                // goes.
                this.DragRectSC = new ScanCanvas.Structures.Rect(this.dragStartPoint, point);
                this.DidTouch(point, TouchStatus.Move, true);
                break;
            case TouchStatus.Up:
                // Up is forwarded with unselectAfterUp false so the selection made by the drag is
                // kept.
                this.DragRectSC = ScanCanvas.Structures.Rect.Empty();
                this.DidTouch(point, TouchStatus.Up, false);
                this.IsSelecting = false;
                break;
        }
    }

    /// <summary>
    /// 編集スタート
    /// </summary>
    public void WillEditObject()
    {
        this.IsObjectEditing = true;
        this.IsObjectChanged = false;
        // History is held back during the session so intermediate states are not recorded one by
        // one.
        this.DrawManager.HistoryManager?.Prohibit(true);
    }

    /// <summary>
    /// 編集終了
    /// </summary>
    public void DidEditObject()
    {
        this.IsObjectEditing = false;
        // Unprohibit gets the change flag before it is reset, so the next session starts from
        // false.
        this.DrawManager.HistoryManager?.Unprohibit(this.IsObjectChanged);
        this.IsObjectChanged = false;
    }

    /// <summary>
    /// オブジェクトが選択されているかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsSelectedObject()
    {
        var items = this.DrawManager.SelectionManager.Items;
        return items.Any();
    }

    /// <summary>
    /// オブジェクトのサイズの拡大縮小を制限する
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="scaleFactor"></param>
    /// <returns></returns>
    public double LimitScaleSize(ISelectionGroup obj, double scaleFactor)
    {
        // Width is checked first and height second, so a height limit can override a width limit.
        // For example, with bounds 100x50, a canvas of 1000x400 and a factor of 10, the width
        // becomes 1000, which passes. The height becomes 500, which is over 400, so the factor
        // becomes 400/50 = 8.
        var rect = obj.ObjFrame.RotatedBounds;
        var resultWidth = rect.Width * scaleFactor;
        // キャンバスよりも大きくならないように制限する
        var canvasSize = DrawManager.CanvasManager.CanvasArea.Size;
        // スケーリング結果が2mm以下にならないように制限する
        var stretchMinimumSize = new DoubleSize(UnitConverter.MMToSC(2), UnitConverter.MMToSC(2));
        if (resultWidth > canvasSize.W)
        {
            // 最大
            scaleFactor = canvasSize.W / rect.Width; // スケーリング倍率を調整
        }
        else if (resultWidth < stretchMinimumSize.W)
        {
            // 最小
            scaleFactor = stretchMinimumSize.W / rect.Width; // スケーリング倍率を調整
        }
        var resultHeight = rect.Height * scaleFactor;
        if (resultHeight > canvasSize.H)
        {
            // 最大
            scaleFactor = canvasSize.H / rect.Height; // スケーリング倍率を調整
        }
        else if (resultHeight < stretchMinimumSize.H)
        {
            // 最小
            scaleFactor = stretchMinimumSize.H / rect.Height; // スケーリング倍率を調整
        }

        return scaleFactor;
    }

    /// <summary>
    /// 拡大縮小結果がキャンバスエリアを超えないように拡大縮小倍率を制限する
    /// ※結果が超えるようであれば拡大縮小できない
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="scaleFactor"></param>
    /// <returns></returns>
    public double LimitScaleInCanvasArea(ISelectionGroup obj, double scaleFactor)
    {
        var currentRect = obj.ObjFrame.RotatedBounds;
        // Candidate rectangle that RotatedRectExtension computes for the requested factor.
        var maxRect = RotatedRectExtension.MaxRectByStretchCenter(currentRect, scaleFactor); // 最大のサイズの場合の矩形

        var stretchMinimumSize = new DoubleSize(UnitConverter.MMToSC(2), UnitConverter.MMToSC(2));
        // Forced up only when both sides fall under 2 mm. Taking the larger of the two ratios
        // lifts the smaller side to 2 mm. For example, bounds of 10x20 give factors m/10 and m/20;
        // m/10 wins, giving m by 2m.
        if (maxRect.Width < stretchMinimumSize.W && maxRect.Height < stretchMinimumSize.H)
        {
            // 拡大縮小の最小サイズと重なるなら強制的に倍率を大きくする
            var factorW = stretchMinimumSize.W / currentRect.Width;
            var factorH = stretchMinimumSize.H / currentRect.Height;
            return Math.Max(factorW, factorH);
        }
        else if (DrawManager.CanvasManager.CanvasArea.Contains(maxRect))
        {
            // 結果がキャンバスエリアを超えない場合は拡大率を変更しない
            return scaleFactor;
        }
        else
        {
            // 結果がキャンバスを超えるようであれば結果がキャンバスエリアを超えないサイズ分拡大率を制限する
            return RotatedRectExtension.MaxScaleInCanvasArea(currentRect, DrawManager.CanvasManager.CanvasArea);
        }
    }

    /// <summary>
    /// オブジェクトの回転制限
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="currentAngle"></param>
    /// <param name="diffAngle"></param>
    /// <returns></returns>
    public double LimitRotateInCanvasArea(ISelectionGroup obj, double currentAngle, double diffAngle)
    {
        var currentRect = obj.ObjFrame.RotatedBounds;
        // Returns an absolute angle, currentAngle plus the allowed part of diffAngle.
        if (DrawManager.CanvasManager.CanvasArea.Contains(RotatedRectExtension.RotateByCenter(currentRect, diffAngle).Rect))
        {
            // 回転結果がキャンバスエリアを超えない場合は角度を変更しない
            return currentAngle + diffAngle;
        }
        else
        {
            // Walks testAngle from diffAngle back toward zero in steps of 0.1 and keeps the first
            // angle that fits. For example, with diffAngle 1.0 and a fit only up to about 0.6, it
            // tries 1.0, 0.9, 0.8, 0.7, 0.6 and returns currentAngle + 0.6, give or take
            // floating-point drift. The step always has the opposite sign to diffAngle, so the
            // loop ends.
            var testAngle = diffAngle;
            var step = diffAngle < 0 ? 0.1 : -0.1;
            var isChanged = false;
            while (diffAngle < 0 ? testAngle < 0 : testAngle > 0)
            {
                // キャンバスエリアを超えない位置まで角度を近づける
                var testRect = RotatedRectExtension.RotateByCenter(currentRect, testAngle);
                if (DrawManager.CanvasManager.CanvasArea.Contains(testRect.Rect))
                {
                    isChanged = true;
                    break;
                }

                testAngle += step;
            }
            // No angle between diffAngle and zero fits, so the rotation is refused. A diffAngle of
            // 0 that fails the first check also ends here, because the loop does not run.
            if (!isChanged)
            {
                return currentAngle;
            }
            return currentAngle + testAngle;
        }
    }

    /// <summary>
    /// 移動制限
    /// </summary>
    /// <param name="dx"></param>
    /// <param name="dy"></param>
    /// <returns></returns>
    public DoublePoint LimitMoveInCanvasArea(ISelectionGroup obj, double dx, double dy)
    {
        var currentRect = obj.ObjFrame.RotatedBounds.Rect;
        var canvas = DrawManager.CanvasManager.CanvasArea;
        var nextRect = currentRect.Move(dx, dy);
        // Requested delta kept as is when the moved bounds stay inside.
        if (canvas.Contains(nextRect))
        {
            return new DoublePoint(dx, dy);
        }
        else
        {
            // Edges are clamped in the order top, left, right, bottom. For bounds larger than the
            // canvas, the right and bottom clamps win.
            if (nextRect.Top < canvas.Top)
            {
                nextRect = new ScanCanvas.Structures.Rect(nextRect.Left, canvas.Top, nextRect.Width, nextRect.Height);
            }
            if (nextRect.Left < canvas.Left)
            {
                nextRect = new ScanCanvas.Structures.Rect(canvas.Left, nextRect.Top, nextRect.Width, nextRect.Height);
            }
            if (nextRect.Right > canvas.Right)
            {
                nextRect = new ScanCanvas.Structures.Rect(canvas.Right - nextRect.Width, nextRect.Top, nextRect.Width, nextRect.Height);
            }
            if (nextRect.Bottom > canvas.Bottom)
            {
                nextRect = new ScanCanvas.Structures.Rect(nextRect.Left, canvas.Bottom - nextRect.Height, nextRect.Width, nextRect.Height);
            }
            // Result is the centre shift from the current bounds to the clamped ones, so it can
            // differ in size or even direction from the request. For example, with a canvas from 0
            // to 100, Left 90, width 20 and dx 5, the bounds clamp to Left 80 and dxE is -10.
            var dxE = nextRect.CenterX - currentRect.CenterX;
            var dyE = nextRect.CenterY - currentRect.CenterY;
            return new DoublePoint(dxE, dyE);
        }
    }

    /// <summary>
    /// XMLファイル内容からデザインデータを読み込む
    /// </summary>
    /// <param name="xml"></param>
    public (bool result, FreeEditCanvasSize? sizeMode) LoadCWPRJXml(string xml)
    {
        try
        {
            // Cached images are dropped before the new design is parsed.
            ImageCacheManager.Clear();
            var fcmx = new FcmxFile(this.DrawManager);
            fcmx.FromXml(xml, true);
            // History is cleared so the loaded state cannot be undone back into the previous
            // design.
            this.DrawManager.HistoryManager.Clear();

            var ca = this.DrawManager.CanvasManager.CanvasArea;
            // Canvas size in SC is converted to millimetres and truncated by the int cast, so
            // 299.7 mm becomes 299.
            var wMM = UnitConverter.FromSC(ca.Width, UnitConverter.Unit.MM);
            var hMM = UnitConverter.FromSC(ca.Height, UnitConverter.Unit.MM);

            var sizeModel = new FreeEditCanvasSize((int)wMM, (int)hMM)
            {
                MatType = this.DrawManager.CanvasManager.Type,
            };

            return (true, sizeModel);
        }
        catch
        {
            // Any exception while loading or converting is reported as (false, null).
            return (false, null);
        }
    }

    /// <summary>
    /// SVGファイルからデザインデータを読み込む
    /// </summary>
    /// <param name="svg"></param>
    public (bool result, FreeEditCanvasSize? sizeModel) LoadSVGFile(string svg)
    {
        // Null or empty input fails without touching the current design.
        if (string.IsNullOrEmpty(svg))
        {
            return (false, null);
        }

        try
        {
            this.DrawManager.CreateNew("");
            // The canvas takes the design's saved size, the SVG's width and height (a free size, as new designs have).
            var root = System.Xml.Linq.XElement.Parse(svg);
            this.DrawManager.SetCanvasType(CanvasMatType.FreeSize, ScanCanvas.Figure.Svg.DataTypes.SvgUnitConverter.ConvertFrom((string)root.Attribute("width")).ToSC(),
                ScanCanvas.Figure.Svg.DataTypes.SvgUnitConverter.ConvertFrom((string)root.Attribute("height")).ToSC(), UnitConverter.Unit.SC);

            // The returned size model comes with this result even when it is false, because build
            // errors still leave the canvas resized.
            var result = this.LoadFromSVGFileData(this.DrawManager, svg);
            this.DrawManager.ClearSelection();
            // Selection and history are reset so the imported design starts as the base state.
            this.DrawManager.HistoryManager.Clear();

            var ca = this.DrawManager.CanvasManager.CanvasArea;
            var wMM = UnitConverter.FromSC(ca.Width, UnitConverter.Unit.MM);
            var hMM = UnitConverter.FromSC(ca.Height, UnitConverter.Unit.MM);

            var sizeModel = new FreeEditCanvasSize((int)wMM, (int)hMM)
            {
                MatType = this.DrawManager.CanvasManager.Type,
            };

            return (result, sizeModel);
        }
        catch
        {
            return (false, null);
        }
    }

    private bool LoadFromSVGFileData(
        IManager manager,
        string content)
    {
        var result = FreeFormBuilder.BuildFromSvg(
            manager,
            content,
            addCutDraw: true,
            useColorConvert: true);
        // A null FreeForms does not match here, because null == 0 is false, so that case goes on
        // to add objects.
        if (result.FreeForms?.Length == 0)
        {
            // FreeForm解析順序で画像かどうかを判定できないため一度FreeFormに対し、全データ解析済み後
            // SVG内容から判定した結果　から判定する為、０件の場合はここで終了
            return true;
        }

        // Objects are added before the error is checked, so an error result still leaves them on
        // the canvas.
        this.AddContentsSVGToCanvasWorkarea(this.DrawManager, result.ScanCanvasObjects);

        switch (result.Error)
        {
            case SvgBuildResult.SvgBuildError.ErrSVG:
            case SvgBuildResult.SvgBuildError.ErrSVGPixel:
            case SvgBuildResult.SvgBuildError.ErrUnKnownObj:
                {
                    return false;
                }
            case SvgBuildResult.SvgBuildError.NoErr:
            default:
                // Every image free form on the manager gets scale 1, including ones that were
                // already there.
                foreach (var obj in manager.GetAllObjects<IFreeForm>())
                {
                    if (obj.IsImage)
                    {
                        this.FreeFormsScaleMap[obj.Id] = 1;
                    }
                }

                return true;
        }
    }

    /// <summary>
    /// 新規作成
    /// </summary>
    /// <param name="sizeModel"></param>
    public void CreateNew(FreeEditCanvasSize sizeModel)
    {
        // Any non-free-size mat type uses the size the library gives that type. A free size takes
        // Width and Height in millimetres.
        this.DrawManager.CreateNew("");
        if (sizeModel.MatType != CanvasMatType.FreeSize)
        {
            this.DrawManager.SetCanvasType(sizeModel.MatType);
        }
        else
        {
            this.DrawManager.SetCanvasType(sizeModel.MatType, sizeModel.Width, sizeModel.Height, UnitConverter.Unit.MM);
        }
        // History is cleared so the new canvas is the base state.
        this.DrawManager.HistoryManager.Clear();
    }

    /// <summary>
    /// キャンバスサイズ変更
    /// </summary>
    /// <param name="sizeModel"></param>
    public void ChangeCanvasSize(FreeEditCanvasSize sizeModel)
    {
        // Same size choice as CreateNew, but the current design and history are kept.
        if (sizeModel.MatType != CanvasMatType.FreeSize)
        {
            DrawManager.SetCanvasType(sizeModel.MatType);
        }
        else
        {
            DrawManager.SetCanvasType(CanvasMatType.FreeSize, sizeModel.Width, sizeModel.Height, UnitConverter.Unit.MM);
        }
    }

    public void InitStitchPattern(IList<SKBitmap> stitchPatterns)
    {
        // Stored on a static member, so it is shared by every canvas.
        ScanCanvas.SCUIElements.Shape.StitchPatterns = stitchPatterns;
    }

    /// <summary>
    /// ペンか塗りの設定
    /// ペン:LineSewType=Looper, StrokeColor = line_color,  fillcolor=100%(非表示)
    /// 塗り:LineSewType=Run,    StrokeColor = line_color(非表示), fillcolor=0
    /// </summary>
    /// <param name="mode"></param>
    public void SetPenMode(BrushMode mode)
    {
        // Replaces the static callback that prepares every new free form. Pen strokes are 35 thick
        // with Looper sewing; other modes are 200 with Run. Both use DrillWithup cut drawing and
        // read the colour properties when each figure is prepared.
        if (mode == BrushMode.Pen)
        {
            FigureCreatorBase.FreeFormPrepare = f =>
            {
                f.LineProp.CutDraw = CutDrawType.DrillWithup;
                f.LineProp.LineSewType = SewType.Looper;
                f.SetStrokeThickness(35);
                f.StrokeColor = this.LineColor;
                f.FillColor = this.FillColor;
            };
        }
        else
        {
            FigureCreatorBase.FreeFormPrepare = f =>
            {
                f.LineProp.CutDraw = CutDrawType.DrillWithup;
                f.LineProp.LineSewType = SewType.Run;
                f.SetStrokeThickness(200);
                f.StrokeColor = this.LineColor;
                f.FillColor = this.FillColor;
            };
        }
    }

    public void ChangeEraserSize(int size)
    {
        // Static, so the size is shared by every eraser tool.
        ToolEraser.EraserSize = size;
    }

    public int GetEraserSize()
    {
        return ToolEraser.EraserSize;
    }

    /// <summary>
    /// Canvas touch 操作
    /// </summary>
    /// <param name="point">DP</param>
    /// <param name="status"></param>
    /// <param name="unselectAfterUp"></param>
    public void DidTouch(DoublePoint point, TouchStatus status, bool unselectAfterUp = true)
    {
        // The canvas root is expected to be a PanelWrapper. The point is turned into mouse
        // arguments for the Manager and dispatched as down, move or up.
        var contentView = this.DrawManager.CanvasManager.CanvasRoot as PanelWrapper;
        var e = MouseDevice.CreateMouseArgs(this.DrawManager, point.X, point.Y);
        switch (status)
        {
            case TouchStatus.Down:
                contentView.OnMouseDown(null, e);
                break;
            case TouchStatus.Move:
                contentView.OnMouseMove(null, e);
                break;
            case TouchStatus.Up:
                // Exceptions from OnMouseUp or from the clearing of the selection are swallowed,
                // so a touch-up never throws out of here.
                try
                {
                    contentView.OnMouseUp(null, e);
                    if (unselectAfterUp)
                    {
                        // SelectObject clears the selection when no object has Id -1.
                        this.SelectObject(-1);
                    }
                }
                catch
                {
                }

                break;
        }
    }

    /// <summary>
    /// 全ての図形を取得する
    /// </summary>
    /// <returns></returns>
    public IEnumerable<BaseFreeForm> GetAllObjects()
    {
        return this.DrawManager.GetAllObjects<BaseFreeForm>();
    }

    /// <summary>
    /// EditBoxで選択している図形を削除する
    /// </summary>
    public void DeleteSelectionObject()
    {
        this.DrawManager.SelectionManager.Remove();
    }

    /// <summary>
    /// 指定IDのオブジェクトで選択状態を復元する
    /// </summary>
    /// <param name="objectId">&lt;0:何も選択しない</param>
    public void SelectObject(int objectId)
    {
        // First object with a matching Id wins. With no match, the selection is cleared.
        var obj = this.GetAllObjects().FirstOrDefault(obj => obj.Id == objectId);
        if (obj != null)
        {
            this.DrawManager.SelectionManager.SelectAndEdit(obj);
        }
        else
        {
            this.DrawManager.SelectionManager.Clear();
        }
    }

    /// <summary>
    /// 全ての選択しているオブジェクトがCanvasのエリア内にあるかどうか
    /// </summary>
    /// <returns></returns>
    public bool CheckEditObjIsInCanvasArea()
    {
        // Nested groups are expanded to free forms, and each is flattened into figures. Every
        // figure's bounds must lie in the canvas area, with 1 as the second argument of Contains.
        // An empty selection yields true.
        return this.GetCurrentSelectionGroup()
            .ExpandGroup(g => g.Items.Items)
            .OfType<BaseFreeForm>()
            .All(t => t.GetFlatten(false).Figures.All(f => this.DrawManager.CanvasManager.CanvasArea.Contains(f.GetBounds(), 1)));
    }

    /// <summary>
    /// Canvasのエリア外にあるオブジェクトがあるかどうか
    /// </summary>
    /// <returns></returns>
    public bool CheckAllObjectsIsInCanvasArea()
    {
        // Same check over all objects, the background image included. An empty canvas yields true.
        return this.GetAllObjects().All(t => t.GetFlatten(false).Figures.All(f => this.DrawManager.CanvasManager.CanvasArea.Contains(f.GetBounds(), 1)));
    }

    /// <summary>
    /// 背景画像を変更する
    /// </summary>
    /// <param name="imageBase64"></param>
    /// <param name="opacity"></param>
    /// <param name="fillCanvas"></param>
    /// <param name="sendToBack"></param>
    /// <returns></returns>
    public IFreeForm ChangeImage(string imageBase64, int opacity, bool fillCanvas = true, bool sendToBack = true)
    {
        // Only the first image object found is removed before the new one is added.
        var backgroundobj = GetBackgroundObject();
        if (backgroundobj != null)
        {
            this.DrawManager.SelectionManager.RemoveObject(backgroundobj);
        }

        return this.AddImageObject(imageBase64, opacity, fillCanvas, sendToBack);
    }

    /// <summary>
    /// パターンを変更する
    /// </summary>
    /// <param name="shapeSVGData"></param>
    /// <param name="patternId"></param>
    /// <returns></returns>
    public IScanCanvasObject ChangePattern(string shapeSVGData, string patternId)
    {
        // Removes whatever is selected, not only an earlier pattern. The call can return null for
        // empty or unusable SVG data.
        this.DrawManager.SelectionManager.Remove();

        return this.AddPatternObject(shapeSVGData, patternId);
    }

    /// <summary>
    /// 選択しているグループを取得する
    /// </summary>
    /// <returns></returns>
    public ISelectionGroup GetCurrentSelectionGroup()
    {
        return this.DrawManager.SelectionManager.SelectionGroup;
    }

    /// <summary>
    /// 選択しているオブジェクトの糸の形式を取得する
    /// NOTE:選択しているオブジェクトの中に１つでも違うものがあれば無し扱い'
    /// </summary>
    /// <returns></returns>
    public SewType? GetSelectedLineType()
    {
        // Collects the distinct sew types of every free form in the selection, nested groups
        // expanded, and passes them to SingleValue as nullable values.
        return this.GetCurrentSelectionGroup()
            .ExpandGroup(g => g.Items.Items)
            .OfType<BaseFreeForm>()
            .Select(f => f.LineProp.LineSewType)
            .Distinct()
            .Cast<SewType?>()
            .SingleValue();
    }

    /// <summary>
    /// 選択しているオブジェクトのペンの色を取得する
    /// NOTE:選択しているオブジェクトの中に１つでも違うものがあれば無し扱い'
    /// </summary>
    /// <returns></returns>
    public long? GetSelectedLineColor()
    {
        return this.GetCurrentSelectionGroup()
            .ExpandGroup(g => g.Items.Items)
            .OfType<BaseFreeForm>()
            .Select(f => f.StrokeColor)
            .Distinct()
            .Cast<long?>()
            .SingleValue();
    }

    /// <summary>
    /// 選択しているオブジェクトの塗りの色を取得する
    /// NOTE:選択しているオブジェクトの中に１つでも違うものがあれば無し扱い'
    /// </summary>
    /// <returns></returns>
    public long? GetSelectedFillColor()
    {
        return this.GetCurrentSelectionGroup()
            .ExpandGroup(g => g.Items.Items)
            .OfType<BaseFreeForm>()
            .Select(f => f.FillColor)
            .Distinct()
            .Cast<long?>()
            .SingleValue();
    }

    /// <summary>
    /// 選択しているオブジェクトの中で閉じていないオブジェクトがあるかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsDisableFillColorForEdit()
    {
        // True when any segment of any selected free form is open. An empty selection gives false.
        return this.GetCurrentSelectionGroup()
            .ExpandGroup(g => g.Items.Items)
            .OfType<BaseFreeForm>()
            .Any(f => f.Figure.ActualFigures.Figures.Any(seg => !seg.Closed));
    }

    /// <summary>
    /// 背景オブジェクトを取得する
    /// </summary>
    /// <returns></returns>
    public IFreeForm GetBackgroundObject()
    {
        // The first image object in GetAllObjects order is treated as the background.
        return this.GetAllObjects().FirstOrDefault(obj => obj.IsImage);
    }

    /// <summary>
    /// 背景オブジェクトのIDを取得する
    /// </summary>
    /// <returns></returns>
    public int GetBackgroundObjectId()
    {
        var obj = GetBackgroundObject();
        if (obj == null)
        {
            return -1;
        }

        return obj.Id;
    }

    public bool IsSelectPatternObject(FreeEditMode mode, IScanCanvasObject obj)
    {
        // Pattern selection is reported only in PatternSelect mode, whatever is selected.
        if (mode != FreeEditMode.PatternSelect)
        {
            return false;
        }

        return this.DrawManager.SelectionManager.IsSelectedGroup(obj);
    }

    /// <summary>
    /// 描線補正を変更する
    /// </summary>
    /// <param name="value"></param>
    public void ChangePenLineCorrection(int value)
    {
        // Static, so it affects all freehand drawing.
        FreeHandFigureCreator.Tolerance = value;
    }

    /// <summary>
    /// オートコネクトを変更する
    /// </summary>
    /// <param name="enable"></param>
    public void ChangeAutoConnectLines(bool enable)
    {
        FreeHandFigureCreator.SnapPoint = enable;
    }

    /// <summary>
    /// 開始ポイントを取得する
    /// </summary>
    /// <returns></returns>
    public SKPoint GetOriginalPoint()
    {
        // Takes the objects on the layer that are non-image with a stroke colour above 0, or that
        // have a fill colour above 0 and at least one closed segment. It joins their bounds and
        // returns the top-left corner. A colour of 0 counts as none.
        var rect = this.DrawManager.GetAllObjectsOnLayer<IFreeForm>()
            .Where(e => ((!e.IsImage) && (e.StrokeColor > 0)) ||
                ((e.FillColor > 0) && e.Figure.ActualFigures.Figures.Any(seg => seg.Closed)))
            .Select(f => f.Figure.ActualFigures.Bounds)
            .Union();
        return rect.TopLeft.ToSKPoint();
    }

    public void Dispose()
    {
        // Undoes the constructor's history setting and drops the scale entries.
        this.DrawManager.HistoryManager.IncludeCanvasSize = false;
        this.FreeFormsScaleMap.Clear();
    }

    /// <summary>
    /// 画像をキャンバスに追加する
    /// </summary>
    /// <param name="imageBase64"></param>
    /// <param name="imageOpacity"></param>
    /// <param name="fillCanvas"></param>
    /// <returns></returns>
    private IFreeForm AddImageObject(
        string imageBase64,
        int imageOpacity = 100,
        bool fillCanvas = true,
        bool sendToBack = true)
    {
        // The image is built from base64 data and selected after being added. SendToBack is later
        // called with no argument.
        var obj = new FreeFormBuilder(FigureType.Image, imageBase64).Build(DrawManager);
        obj.Figure.Opacity = imageOpacity;
        DrawManager.CanvasManager.AddFreeForm(obj);
        DrawManager.SelectionManager.Select(obj);
        var ca = DrawManager.CanvasManager.CanvasArea;
        if (fillCanvas)
        {
            // The smaller ratio fits the image inside the canvas and keeps its aspect. For
            // example, a 300x200 canvas and a 150x50 image give min(2, 4) = 2, so the image
            // becomes 300x100.
            var fr = Math.Min(ca.Width / obj.Width, ca.Height / obj.Height);
            obj.StretchByRate(fr, fr);
        }

        // Centred on the canvas whether or not it was stretched.
        obj.MoveByCentralCoordinate(ca.CenterX, ca.CenterY);

        if (sendToBack)
        {
            DrawManager.ObjectZIndexImpl.SendToBack();
        }

        this.FreeFormsScaleMap[obj.Id] = 1;

        return obj;
    }

    /// <summary>
    /// svgデータからパターンを生成する
    /// </summary>
    /// <param name="svgData"></param>
    /// <param name="patternid"></param>
    /// <returns></returns>
    private IScanCanvasObject AddPatternObject(string svgData, string patternid)
    {
        // Returns null, adding nothing, when the data is empty or yields no free forms.
        if (string.IsNullOrEmpty(svgData))
        {
            return null;
        }

        var result = FreeFormBuilder.BuildFromSvg(
            this.DrawManager,
            svgData);
        if (result.FreeForms is null || result.FreeForms.Length == 0)
        {
            return null;
        }

        // Only the first built object gets the pattern Id here. AddContentsSVGToCanvasWorkarea
        // copies that name to every object.
        result.ScanCanvasObjects.FirstOrDefault().Name = patternid;
        this.AddContentsSVGToCanvasWorkarea(this.DrawManager, result.ScanCanvasObjects);
        this.DrawManager.SelectionImpl.ClearAndSelect(result.ScanCanvasObjects);
        var ca = this.DrawManager.CanvasManager.CanvasArea;
        var rc = this.DrawManager.SelectionManager.SelectionGroup.ObjFrame.RotatedBounds.Rect;
        // Shrinks only when the group exceeds 95% of the canvas in either direction. For example,
        // a 200x100 canvas gives a 190x95 box, and a 380x50 group gets min(0.5, 1.9) = 0.5,
        // becoming 190x25.
        var width = ca.Width * 0.95;
        var height = ca.Height * 0.95;
        if (rc.Width > width || rc.Height > height)
        {
            var fr = Math.Min(width / rc.Width, height / rc.Height);
            this.DrawManager.SelectionManager.SelectionGroup.StretchByRate(fr, fr);
        }

        // The group is centred, and the selection group itself is returned rather than the built
        // objects.
        this.DrawManager.SelectionManager.SelectionGroup.MoveByCentralCoordinate(ca.CenterX, ca.CenterY);

        this.FreeFormsScaleMap[SpecifyPattenGroupID] = 1;

        return this.DrawManager.SelectionManager.SelectionGroup;
    }

    private void AddContentsSVGToCanvasWorkarea(
        IManager manager,
        IScanCanvasObject[] scanCanvasObjects)
    {
        // The empty check protects the FirstOrDefault below.
        if (scanCanvasObjects.Length == 0)
        {
            return;
        }

        // baseLocation is OriginForAdd shifted by the work area's top-left through SubXY. Each
        // object is moved back by it after being added.
        var baseLocation = manager.CanvasManager.OriginForAdd;
        baseLocation.SubXY(
            manager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin.TopLeft);

        // Free forms join the active group. Groups join the active group, or the selected layer
        // when there is none.
        var activeGroup = manager.EditModeManager.EditMode.Group;
        var id = scanCanvasObjects.FirstOrDefault().Name;
        foreach (var scan in scanCanvasObjects)
        {
            if (scan is IFreeForm fr)
            {
                manager.CanvasManager.AddFreeFormToWorkArea(new[] { fr }, activeGroup, 0, 0);
                // The name is set after adding, so every added object carries the first object's
                // name.
                fr.Name = id;
            }

            if (scan is IGroup grp)
            {
                manager.SCObjectImpl.AddGroupToCanvas(
                    activeGroup ?? manager.LayerManager.Selected,
                    grp,
                    0,
                    0);
                grp.Name = id;
            }

            scan.MoveBy(-baseLocation.X, -baseLocation.Y);
        }
    }
}
