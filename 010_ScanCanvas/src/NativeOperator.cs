/*
 * Supplies platform hooks for a setup where canvas and screen coordinates coincide: conversions
 * return the same point, mouse capture calls do nothing, hit-test flags are not supported, and
 * path marks come from the SCUIElements implementation.
 */
using System;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    public class NativeOperator : INativeOperator
    {
        public DoublePoint CanvasToScreen(IManager manager, double x, double y)
        {
            return new DoublePoint(x, y);
        }

        public DoublePoint ScreenToCanvas(IManager manager, double x, double y)
        {
            return new DoublePoint(x, y);
        }

        public void CaptureMouse(ICanvasContainer canvas)
        {
        }

        public void ReleaseMouseCapture(ICanvasContainer canvas)
        {
        }

        /// <summary>
        /// Every call throws NotSupportedException.
        /// </summary>
        public bool[,] CreateHitTestFlag(IFreeForm form, int cellSize)
        {
            throw new NotSupportedException();
        }

        public IPathFigureMark CreatePathFigureMark(IManager manager)
        {
            return new SCUIElements.PathFigureMark(manager);
        }
    }
}
