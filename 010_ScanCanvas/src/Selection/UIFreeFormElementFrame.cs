/*
 * Gives the base free-form element frame a concrete class that forwards its free form and canvas
 * container to the base constructor and answers every part-building override with null.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Figure;

namespace ScanCanvas.Selection
{
    public class UIFreeFormElementFrame : UIBaseFreeFormElementFrame
    {
        /// <summary>
        /// Adds no state of its own, so both arguments reach the base constructor unchanged.
        /// </summary>
        public UIFreeFormElementFrame(IFreeForm freeForm, ISelectionCanvasContainer canvas)
            : base(freeForm, canvas)
        {
        }

        protected override IUIFreeFormElementStartEndPoint InitStartEndPoint(PathSegmentCollection figure)
        {
            return null;
        }

        protected override IUIFreeFormElementControlPoint InitControlPoint(PathSegmentCollection figure)
        {
            return null;
        }

        /// <summary>
        /// Takes no account of the end and control points passed in; like the other overrides, it
        /// returns null.
        /// </summary>
        protected override IUIFreeFormBezierControlLine InitControlLine(IUIFreeFormElementStartEndPoint end, IUIFreeFormElementControlPoint ctrl)
        {
            return null;
        }

        protected override IUIFreeFormSelectedLine InitSelectedLine(PathSegmentCollection figure, IFreeFormSegment segment)
        {
            return null;
        }

        protected override UIBaseFreeFormElementLines InitElementLine()
        {
            return null;
        }

        protected override UIBaseFreeFormElementAddPoint InitElementAddPoint()
        {
            return null;
        }
    }
}
