/*
 * Gives BasePathFigureMark mark sizes of 6, or 8 when snapped, returns null for the point,
 * snapped, control-point and connector shapes, and does nothing when asked to place a connector.
 */
using ScanCanvas.Selection;

namespace ScanCanvas.SCUIElements
{
    public class PathFigureMark : BasePathFigureMark
    {
        protected override int MARK_SIZE => 6;
        protected override int SNAPPED_MARK_SIZE => 8;

        public PathFigureMark(IManager manager) : base(manager)
        {
        }

        protected override IShapeWrapper CreatePoint(long strokeColor)
        {
            return null;
        }
        protected override IShapeWrapper CreateSnapped() => null;
        protected override IShapeWrapper CreateControlPoint() => null;
        protected override IShapeWrapper CreateConnector() => null;
        protected override void SetConnectorPos(IShapeWrapper connector, double x, double y, double cx, double cy)
        {
        }
    }
}
