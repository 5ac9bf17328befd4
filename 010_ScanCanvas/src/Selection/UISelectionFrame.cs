/*
 * Builds a selection frame that fills six base-class part slots with itself: InitPath assigns this
 * instance as line, rotation point, rotation line, move point, move border and path-fitting point,
 * so calls through any of them reach this object's members.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public class UISelectionFrame : UIBaseSelectionFrame, IUISelectionLine, INativeShapeOwner, IUISelectionRotationPoint,
        IUISelectionRotationLine, IUISelectionMovePoint, IUISelectionMoveBorder, IUISelectionPathFittingPoint
    {
        public UISelectionFrame(IScanCanvasObject scobject, ISelectionCanvasContainer canvasContainer) : base(scobject, canvasContainer)
        {
        }

        public bool IsVisible { get; set; }

        public DoublePoint Center
        {
            set { }
        }

        public PathSegmentCollections Data
        {
            set { }
        }

        /// <summary>
        /// Initialised to null and given no setter, so it stays null for the object's lifetime.
        /// </summary>
        public object NativeShape { get; } = null;

        public void SetPoint(DoublePoint point1, DoublePoint point2)
        {
        }

        public void SetPositionAndAngle(System.Tuple<DoublePoint, Angle> info)
        {
        }

        protected override void InitPath()
        {
            // Each assignment compiles only because the class implements the matching interface,
            // so removing one from the declaration breaks its line.
            Line = this;
            RotationPoint = this;
            RotationLine = this;
            MovePoint = this;
            MoveBorder = this;
            PathFittingPoint = this;
        }
    }
}
