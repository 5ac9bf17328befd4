/*
 * Holds canvas and viewport dimensions plus scale and mat margin; CanvasSize and ViewPortSize are
 * rebuilt from the width and height properties on each read.
 */
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    public class ViewSize
    {
        public double Scale { get; set; }
        public DoubleSize CanvasSize => new DoubleSize(CanvasWidth, CanvasHeight);
        public double CanvasWidth { get; set; }
        public double CanvasHeight { get; set; }

        public DoubleSize ViewPortSize => new DoubleSize(ViewPortWidth, ViewPortHeight);
        public double ViewPortWidth { get; set; }
        public double ViewPortHeight { get; set; }
        public DoubleSize MatMargin { get; set; }
        
        public DoublePoint Origin => new DoublePoint();

        public MainViewWrapper CanvasContainer { get; internal set; }

        public static DoublePoint GetOrigin(ICanvasManager canvasManager)
        {
            // A null manager yields (0, 0).
            return canvasManager == null ? new DoublePoint(0, 0) : ((IPanelWrapper)canvasManager.CanvasView).Pos;
        }

        public static ViewSize Get(ICanvasManager manager)
        {
            // The manager's CanvasView must be a MainViewWrapper; otherwise `as` gives null and
            // reading ViewSize throws.
            return (manager.CanvasView as MainViewWrapper).ViewSize;
        }
    }
}
