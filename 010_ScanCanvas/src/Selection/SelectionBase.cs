/*
 * Declares the parts of selection frames and point-editing frames as types, plus abstract bases
 * that derived classes extend to draw them. The marker interfaces and classes carry no members;
 * they only name each handle part. Frames keep their target and the selection canvas container,
 * and the free form frame and path mark bases declare factory methods that derived classes
 * implement for each part.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Figure;

namespace ScanCanvas.Selection
{
    public enum SelectingFrameOn
    {
        SelectingNone,
        SelectingFrame
    }

    public interface IUISelectionFrame { }
    public interface IUIFreeFormElementFrame { }
    public interface IUIFreeFormSelectedLine { }
    public interface IUIFreeFormElementStartEndPoint { }
    public interface IUIFreeFormElementControlPoint { }
    public interface IUIFreeFormBezierControlLine { }
    public interface INativeShapeOwner { }
    public interface IUISelectionLine { }
    public interface IUISelectionRotationPoint { }
    public interface IUISelectionRotationLine { }
    public interface IUISelectionMovePoint { }
    public interface IUISelectionMoveBorder { }
    public interface IUISelectionPathFittingPoint { }
    public class UIBaseFreeFormElementLines { }
    public class UIBaseFreeFormElementAddPoint { }

    /// <summary>
    /// The frame drawn around a selected object, made of its handle parts.
    /// </summary>
    public abstract class UIBaseSelectionFrame : IUISelectionFrame
    {
        protected IScanCanvasObject Target { get; }
        protected ISelectionCanvasContainer Canvas { get; }
        public IUISelectionLine Line { get; protected set; }
        public IUISelectionRotationPoint RotationPoint { get; protected set; }
        public IUISelectionRotationLine RotationLine { get; protected set; }
        public IUISelectionMovePoint MovePoint { get; protected set; }
        public IUISelectionMoveBorder MoveBorder { get; protected set; }
        public IUISelectionPathFittingPoint PathFittingPoint { get; protected set; }

        /// <summary>
        /// InitPath runs from this constructor after Target and Canvas are set. A derived InitPath
        /// therefore sees those two but runs before the derived constructor's own body, whose
        /// fields are not yet assigned.
        /// </summary>
        protected UIBaseSelectionFrame(IScanCanvasObject target, ISelectionCanvasContainer canvas)
        {
            Target = target;
            Canvas = canvas;
            InitPath();
        }

        protected abstract void InitPath();
    }

    /// <summary>
    /// The frame for reshaping a free form's points; each part may be null.
    /// </summary>
    public abstract class UIBaseFreeFormElementFrame : IUIFreeFormElementFrame
    {
        protected IFreeForm FreeForm { get; }
        protected ISelectionCanvasContainer Canvas { get; }

        /// <summary>
        /// Unlike the selection frame, this constructor builds no parts. Each Init method takes the
        /// figure, segment or parts it needs.
        /// </summary>
        protected UIBaseFreeFormElementFrame(IFreeForm freeForm, ISelectionCanvasContainer canvas)
        {
            FreeForm = freeForm;
            Canvas = canvas;
        }

        protected abstract IUIFreeFormElementStartEndPoint InitStartEndPoint(PathSegmentCollection figure);
        protected abstract IUIFreeFormElementControlPoint InitControlPoint(PathSegmentCollection figure);
        /// <summary>
        /// Takes an end point and a control point, so both of those parts are made before the line
        /// that joins them.
        /// </summary>
        protected abstract IUIFreeFormBezierControlLine InitControlLine(IUIFreeFormElementStartEndPoint end, IUIFreeFormElementControlPoint ctrl);
        protected abstract IUIFreeFormSelectedLine InitSelectedLine(PathSegmentCollection figure, IFreeFormSegment segment);
        protected abstract UIBaseFreeFormElementLines InitElementLine();
        protected abstract UIBaseFreeFormElementAddPoint InitElementAddPoint();
    }

    /// <summary>
    /// Marks of a path's points, in the sizes and parts the derived class makes.
    /// </summary>
    public abstract class BasePathFigureMark : IPathFigureMark
    {
        protected IManager Manager { get; }

        protected BasePathFigureMark(IManager manager)
        {
            Manager = manager;
        }

        /// <summary>
        /// Sizes of a plain mark and a snapped mark, set by each derived class.
        /// </summary>
        protected abstract int MARK_SIZE { get; }
        protected abstract int SNAPPED_MARK_SIZE { get; }
        /// <summary>
        /// Point marks are made with a stroke colour; the other factories take no arguments.
        /// </summary>
        protected abstract IShapeWrapper CreatePoint(long strokeColor);
        protected abstract IShapeWrapper CreateSnapped();
        protected abstract IShapeWrapper CreateControlPoint();
        protected abstract IShapeWrapper CreateConnector();
        protected abstract void SetConnectorPos(IShapeWrapper connector, double x, double y, double cx, double cy);
    }
}
