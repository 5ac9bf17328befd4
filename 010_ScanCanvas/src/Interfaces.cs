using System;
using System.Collections.Generic;
using ScanCanvas.Canvas;
using ScanCanvas.Collections;
using ScanCanvas.Core;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Geometry;
using ScanCanvas.Messages;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using ScanCanvas.Text;

namespace ScanCanvas
{
    public interface IManagerBase
    {
        IManager Owner { get; }
    }

    public interface IManager
    {
        ICanvasManager CanvasManager { get; }
        LayerManager LayerManager { get; }
        SelectionManager SelectionManager { get; }
        SelectionImpl SelectionImpl { get; }
        SCObjectImpl SCObjectImpl { get; }
        ObjectZIndexImpl ObjectZIndexImpl { get; }
        EditModeManager EditModeManager { get; }
        GroupManager GroupManager { get; }
        HistoryManager HistoryManager { get; }
        ToolManager ToolManager { get; }
        MessageCenter MessageCenter { get; }
        TextObjectCanvasManager TextObjectCanvasManager { get; }
        IFigureBuilder FigureBuilder { get; }
        IThumbnailCreator ThumbnailCreator { get; }
        CollectionOrder Order { get; }

        /// <summary>
        /// Every object of every layer, groups expanded, front to back.
        /// </summary>
        IEnumerable<T> GetAllObjects<T>();

        /// <summary>
        /// Every object of the selected layer, groups expanded, front to back.
        /// </summary>
        IEnumerable<T> GetAllObjectsOnLayer<T>();

        /// <summary>
        /// Empties the document, leaving one layer of this name; the canvas size stays.
        /// </summary>
        void CreateNew(string layerName);
        void SetCanvasType(CanvasMatType type);
        void SetCanvasType(CanvasMatType type, double width, double height, UnitConverter.Unit unit);
        void ClearSelection();
        string ToSvg();
        string ToPesx(bool embroideryOnly);
    }

    /// <summary>
    /// Anything in the document: a free form, a group or a layer.
    /// </summary>
    public interface IScanCanvasObject
    {
        int Id { get; }
        string Name { get; set; }
        int AsuraType { get; set; }
        bool Visible { get; set; }
        /// <summary>
        /// Degrees, turning as SKMatrix.CreateRotationDegrees does, about the centre of the bounds.
        /// </summary>
        double Angle { get; }
        ObjectFrame ObjFrame { get; }
        void MoveBy(double dx, double dy, UnitConverter.Unit unit = UnitConverter.Unit.SC);
        void StretchByRate(double scaleX, double scaleY, PointPosition pos = PointPosition.TopLeft);
        void MoveByCentralCoordinate(double x, double y);
        double GetAngleWithGroup();
        Rect GetBoundsWithGroup();
    }

    public interface IFreeForm : IScanCanvasObject
    {
        IFigure Figure { get; }
        bool IsImage { get; }
        bool IsTextObject { get; }
        /// <summary>
        /// Neither an image nor a text.
        /// </summary>
        bool IsNormalObject { get; }
        int ZIndex { get; }
        bool Locked { get; }
        long StrokeColor { get; set; }
        long FillColor { get; set; }
        int StrokeThickness { get; }
        void SetStrokeThickness(int thickness);
        LineProp LineProp { get; }
        IPaint Fill { get; }
        /// <summary>
        /// Bounds of the geometry before the object's rotation.
        /// </summary>
        Rect Bounds { get; }
        double Width { get; }
        double Height { get; }
        TextPath TextPath { get; }
        double TextScaleX { get; }
        double TextScaleY { get; }
        string AdditionalInformation { get; set; }
        IGroup Parent { get; }
        /// <summary>
        /// Puts the top-left corner of the bounds at (x, y).
        /// </summary>
        void Move(double x, double y, UnitConverter.Unit unit);
        void StretchBySize(double width, double height, PointPosition pos, UnitConverter.Unit unit);
        void UpdateFigurePoint();
        Matrix? GetRotationTransform();
    }

    public interface IGroup : IScanCanvasObject
    {
        /// <summary>
        /// Front to back.
        /// </summary>
        Collections<IScanCanvasObject> Items { get; }
    }

    public interface ILayer : IGroup
    {
        IFreeForm FindFreeFormByPosition(DoublePoint point);
    }

    public interface ISelectionGroup : IGroup
    {
        /// <summary>
        /// Turns the selection to this angle in degrees.
        /// </summary>
        void Rotate(double angle);
        Rect GetBounds();
    }

    /// <summary>
    /// The visual of a free form.
    /// </summary>
    public interface IFigure
    {
        int Id { get; }
        FigureType Type { get; }
        /// <summary>
        /// The geometry before the owner's rotation.
        /// </summary>
        PathSegmentCollections Figures { get; }
        /// <summary>
        /// The geometry as drawn.
        /// </summary>
        PathSegmentCollections ActualFigures { get; }
        Rect GetBounds();
        Matrix GetMatrixValue();
        IFigure Clone(IManager manager, bool addToCanvas = true);
        void ApplyMatrixTransform(Matrix matrix);
        int Opacity { get; set; }
        double Angle { get; set; }
        int ZIndex { get; set; }
        bool Visible { get; set; }
        long StrokeThickness { get; set; }
        long StrokeColor { get; set; }
        long? FillColor { get; set; }
        AiTransformParameter AiTransformParameter { get; set; }
        string Effect { get; set; }
        T GetNativeShape<T>() where T : class;
    }

    public interface IFigureBuilder
    {
        void SetManager(IManager manager);
        IFigure Build(FigureType figType, string image = "");
    }

    public interface IFreeFormFactory
    {
        IBackgroundImage CreateBackgroundImage(byte[] imageData);
        IUIFreeFormElementFrame CreateElementFrame(IFreeForm freeForm, ISelectionCanvasContainer canvasContainer);
        IUISelectionFrame CreateSelectionFrame(IScanCanvasObject scobject, ISelectionCanvasContainer canvasContainer);
    }

    public interface IUIContext
    {
        void BeginInvoke(Action action);
        void Invoke(Action action);
    }

    public interface IEvents
    {
        void DoEvents();
    }

    public interface ITextGeometryCreator
    {
        string GeometryFontName { get; }
        GlyphCollection CreateGeometryString(TextPath textPath, string sysFontName);
    }

    public interface IThumbnailCreator
    {
        void SetManager(IManager manager);
        /// <summary>
        /// A PNG of the document, base64.
        /// </summary>
        string CreateFCMXThumbnail(ThumbnailSetting setting);
    }

    public interface IDependencyInjectionService
    {
        IFigureBuilder FigureBuilder { get; }
        IFreeFormFactory FreeFormFactory { get; }
        IUIContext UIContext { get; }
        ITextGeometryCreator TextGeometryCreator { get; }
        IEvents Events { get; }
        IThumbnailCreator ThumbnailCreator { get; }
        void DeviceDependentConfig(IManager manager);
    }

    public interface INativeOperator
    {
        DoublePoint CanvasToScreen(IManager manager, double x, double y);
        DoublePoint ScreenToCanvas(IManager manager, double x, double y);
        void CaptureMouse(ICanvasContainer canvas);
        void ReleaseMouseCapture(ICanvasContainer canvas);
        bool[,] CreateHitTestFlag(IFreeForm form, int cellSize);
        IPathFigureMark CreatePathFigureMark(IManager manager);
    }

    public interface IPathFigureMark
    {
    }

    /// <summary>
    /// A panel holding figures.
    /// </summary>
    public interface ICanvasContainer : IPanelWrapper
    {
        IList<IFigure> Items { get; }
        int Add(IFigure item);
        void Remove(IFigure item);
        void Clear();
    }

    public interface IShapeWrapper
    {
    }
}
