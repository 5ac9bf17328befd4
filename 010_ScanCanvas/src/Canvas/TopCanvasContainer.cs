/*
 * Tracks one drag on the top canvas and forwards it to an IDragDropAction. BeginDrag records the
 * start point and the action, OnMouseMove passes per-move deltas, and EndDrag notifies the action
 * and clears the state. OnMouseMove needs a prior BeginDrag, since it calls the action without a
 * null check.
 */
using ScanCanvas.DragDrop;

namespace ScanCanvas.Canvas
{
    public class TopCanvasContainer : CanvasContainer, ITopCanvasContainer
    {
        private double dragX;
        private double dragY;
        private IDragDropAction dragDropAction;

        public bool Dragging { get; private set; }
        public TopCanvasDragType DragType { get; private set; }

        public TopCanvasContainer(ViewSize viewSize) : base(viewSize)
        {
        }

        public TopCanvasContainer()
        {
        }

        public void BeginDrag(double x, double y, IDragDropAction action, TopCanvasDragType type)
        {
            Dragging = true;
            DragType = type;
            dragDropAction = action;
            dragX = x;
            dragY = y;

            dragDropAction.OnDragBegin(dragX, dragY);
        }

        public void EndDrag()
        {
            dragDropAction?.OnDragEnd();
            dragDropAction = null;
            Dragging = false;
            DragType = TopCanvasDragType.None;
        }

        public void OnMouseMove(double x, double y)
        {
            // Deltas are measured from the previous move, not from the drag start: going from (10,
            // 10) to (13, 8) gives dx 3 and dy -2.
            var dx = x - dragX;
            var dy = y - dragY;

            dragDropAction.OnMouseMove(x, y, dx, dy);

            dragX = x;
            dragY = y;
        }
    }
}
