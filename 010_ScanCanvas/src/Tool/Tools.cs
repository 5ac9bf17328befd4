/*
 * Pointer tools for the canvas, plus the creator that turns a drawn stroke into a free form. Each
 * tool subscribes to the canvas root's left-button and move events in Attach and passes canvas
 * positions to its overrides until Detach. ToolSelect turns a press and release into a frame and
 * selects what the frame meets. ToolInputFreeHand gathers spaced points and hands them to
 * FreeHandFigureCreator.Create, which may thin, close or snap them before building the form.
 * ToolEraser cuts path free forms along the pointer's path and records one history step per
 * stroke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.FigureCreator;
using ScanCanvas.Selection;
using ScanCanvas.Structures;

namespace ScanCanvas.Tool
{
    /// <summary>
    /// A tool takes the left button's press, moves and release on the canvas root.
    /// </summary>
    public abstract class ToolBase
    {
        /// <summary>
        /// Set by Attach and used by Detach, so Detach before any Attach throws a
        /// NullReferenceException.
        /// </summary>
        private PanelWrapper root;

        protected IManager Manager { get; private set; }

        /// <summary>
        /// Call once per Detach: each Attach adds the handlers again, so two calls would deliver
        /// every event twice. The cast throws InvalidCastException unless CanvasRoot is a
        /// PanelWrapper.
        /// </summary>
        internal void Attach(IManager manager)
        {
            Manager = manager;
            root = (PanelWrapper)manager.CanvasManager.CanvasRoot;
            root.MouseLeftButtonDown += Down;
            root.MouseMove += Move;
            root.MouseLeftButtonUp += Up;
        }

        internal void Detach()
        {
            root.MouseLeftButtonDown -= Down;
            root.MouseMove -= Move;
            root.MouseLeftButtonUp -= Up;
        }

        /// <summary>
        /// Only CanvasPosition reaches the tools; the other positions in the event are not passed
        /// on.
        /// </summary>
        private void Down(object sender, SCMouseEventArgs e) => OnMouseDown(e.CanvasPosition);
        private void Move(object sender, SCMouseEventArgs e) => OnMouseMove(e.CanvasPosition);
        private void Up(object sender, SCMouseEventArgs e) => OnMouseUp(e.CanvasPosition);

        protected virtual void OnMouseDown(DoublePoint p) { }
        protected virtual void OnMouseMove(DoublePoint p) { }
        protected virtual void OnMouseUp(DoublePoint p) { }
    }

    /// <summary>
    /// A press on a free form selects it (the canvas root does that); a drag elsewhere selects the
    /// objects its frame touches, and a tap there clears the selection.
    /// </summary>
    public class ToolSelect : ToolBase
    {
        /// <summary>
        /// Null between strokes, so a release without a press seen by this tool does nothing.
        /// </summary>
        private DoublePoint? start;

        protected override void OnMouseDown(DoublePoint p)
        {
            start = p;
            Manager.SelectionManager.FrameOn = SelectingFrameOn.SelectingFrame;
        }

        protected override void OnMouseUp(DoublePoint p)
        {
            if (start == null) return;
            // Corners may come in any order: a press at (5, 1) and a release at (2, 4) give the
            // frame (2, 1, 3, 3).
            var frame = new Rect(start.Value, p);
            start = null;
            Manager.SelectionManager.FrameOn = SelectingFrameOn.SelectingNone;
            // Inside an edit group the group's items are searched; otherwise the items of the
            // selected layer are.
            var group = Manager.EditModeManager.EditMode.Group ?? Manager.LayerManager.Selected;
            // Only visible items whose rotated bounds touch the frame count; when none do,
            // ClearAndSelect gets an empty array.
            Manager.SelectionImpl.ClearAndSelect(group.Items.Items
                .Where(o => o.Visible && o.ObjFrame.RotatedBounds.Rect.IntersectsWith(frame)).ToArray());
        }
    }

    /// <summary>
    /// Draws a stroke: the points of a press, its moves and its release become a path free form.
    /// </summary>
    public class ToolInputFreeHand : ToolBase
    {
        /// <summary>
        /// Null outside a stroke, so moves without a press are ignored.
        /// </summary>
        private List<DoublePoint> points;

        protected override void OnMouseDown(DoublePoint p)
        {
            points = new List<DoublePoint> { p };
        }

        protected override void OnMouseMove(DoublePoint p)
        {
            // Spacing is measured from the last kept point: with MIN_DISTANCE 200, moves at 150
            // and 250 from the start keep only the one at 250.
            if (points != null && points[points.Count - 1].DistanceTo(p) >= FreeHandFigureCreator.MIN_DISTANCE)
            {
                points.Add(p);
            }
        }

        protected override void OnMouseUp(DoublePoint p)
        {
            if (points == null) return;
            // The release point is added unless it equals the last kept one, so the line ends
            // where the pointer let go, even when that is closer than MIN_DISTANCE.
            if (points[points.Count - 1] != p)
            {
                points.Add(p);
            }
            // A single point, such as a tap, makes no free form.
            var freeForm = points.Count > 1 ? FreeHandFigureCreator.Create(Manager, points) : null;
            points = null;
            if (freeForm != null)
            {
                Manager.CanvasManager.AddFreeForm(freeForm);
            }
        }
    }

    /// <summary>
    /// Wipes out the parts of path free forms within EraserSize / 2 of its stroke.
    /// </summary>
    public class ToolEraser : ToolBase
    {
        /// <summary>
        /// Width of the eraser in SC.
        /// </summary>
        public static int EraserSize { get; set; } = 500;

        /// <summary>
        /// Null outside a stroke; each event erases along the segment from the previous position to
        /// the new one.
        /// </summary>
        private DoublePoint? last;
        /// <summary>
        /// Set when any form changes during a stroke, so history gets one record per stroke, at
        /// release, and none when nothing was cut.
        /// </summary>
        private bool changed;

        protected override void OnMouseDown(DoublePoint p)
        {
            last = p;
            // A press alone erases around its own point, as a segment of zero length.
            Erase(p, p);
        }

        protected override void OnMouseMove(DoublePoint p)
        {
            if (last == null) return;
            Erase(last.Value, p);
            last = p;
        }

        protected override void OnMouseUp(DoublePoint p)
        {
            if (last == null) return;
            Erase(last.Value, p);
            last = null;
            if (changed)
            {
                Manager.HistoryManager.Record();
                changed = false;
            }
        }

        private void Erase(DoublePoint a, DoublePoint b)
        {
            // Half the eraser width: with EraserSize 500, anything within 250 of the segment is
            // erased.
            double r = EraserSize / 2.0;
            // Bounding box of the segment grown by r, a quick test before the exact per-point
            // distances in Split.
            var reach = new Rect(a, b).Inflate(r, r);
            // Images, hidden forms and locked forms are left alone. ToList copies the matches, so
            // the loop walks a fixed list while forms are removed or changed.
            foreach (var form in Manager.GetAllObjectsOnLayer<BaseFreeForm>().Where(f => !f.IsImage && f.Visible && !f.Locked).ToList())
            {
                var geometry = form.Figure.ActualFigures;
                if (!geometry.Bounds.Inflate(1, 1).IntersectsWith(reach)) continue;
                var pieces = new List<PathSegmentCollection>();
                bool cut = false;
                foreach (var figure in geometry.GetFlattened(5).Figures)
                {
                    cut |= Split(figure, a, b, r, pieces);
                }
                // A form whose figures all stay farther than r from the segment is not touched.
                if (!cut) continue;
                changed = true;
                // Every piece fell within reach, so the form is removed from the document.
                if (pieces.Count == 0)
                {
                    ((Manager)Manager).RemoveFromDocument(form);
                }
                else
                {
                    form.Angle = 0;
                    form.Element.SetFigures(new PathSegmentCollections(pieces));
                }
            }
        }

        /// <summary>
        /// Adds to pieces the runs of the figure farther than r from segment ab; false when none of it is that near.
        /// </summary>
        private static bool Split(PathSegmentCollection figure, DoublePoint a, DoublePoint b, double r, List<PathSegmentCollection> pieces)
        {
            // A closed figure repeats its first corner at the end, so the closing edge is sampled
            // too.
            var corners = figure.Polygon.Select(p => new DoublePoint(p.X, p.Y)).ToList();
            if (figure.Closed) corners.Add(corners[0]);
            // Sample spacing is half the radius and never under 1. With r 250 the step is 125, and
            // an edge of 300 is cut into ceil(2.4) = 3 parts, adding points at 100, 200 and 300
            // along it.
            double step = Math.Max(r / 2, 1);
            var pts = new List<DoublePoint> { corners[0] };
            for (int i = 1; i < corners.Count; i++)
            {
                int n = Math.Max(1, (int)Math.Ceiling(corners[i - 1].DistanceTo(corners[i]) / step));
                for (int k = 1; k <= n; k++)
                {
                    pts.Add(new DoublePoint(corners[i - 1].X + (corners[i].X - corners[i - 1].X) * k / n, corners[i - 1].Y + (corners[i].Y - corners[i - 1].Y) * k / n));
                }
            }
            // A point is kept only when it is strictly farther than r from the segment; points at
            // exactly r are erased.
            var keep = pts.Select(p => DistanceToSegment(p, a, b) > r).ToList();
            // No sampled point lies near the segment, so nothing of this figure goes into pieces
            // and false is returned.
            int first = keep.IndexOf(false);
            if (first < 0) return false;
            // For a closed figure the duplicate end point is dropped and the list is turned to
            // start at an erased point. A kept run that crossed the start then becomes one open
            // piece instead of two.
            if (figure.Closed)
            {
                pts.RemoveAt(pts.Count - 1);
                keep.RemoveAt(keep.Count - 1);
                pts = pts.Skip(first).Concat(pts.Take(first)).ToList();
                keep = keep.Skip(first).Concat(keep.Take(first)).ToList();
            }
            var run = new List<DoublePoint>();
            // The loop goes one step past the end so the last run is flushed; runs of a single
            // point are too short for a line and are dropped.
            for (int i = 0; i <= pts.Count; i++)
            {
                if (i < pts.Count && keep[i])
                {
                    run.Add(pts[i]);
                    continue;
                }
                // Pieces are open, even when cut from a closed figure.
                if (run.Count > 1) pieces.Add(new PathSegmentCollection(run, false));
                run = new List<DoublePoint>();
            }
            return true;
        }

        private static double DistanceToSegment(DoublePoint p, DoublePoint a, DoublePoint b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
            // t is the projection of p onto ab, clamped to 0..1; when a and b are equal, t is 0.
            // Example: a (0, 0), b (10, 0), p (15, 3) give t 1.5, clamped to 1, so the distance is
            // measured to (10, 0) and is about 5.83.
            double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len));
            return p.DistanceTo(new DoublePoint(a.X + t * dx, a.Y + t * dy));
        }
    }
}

namespace ScanCanvas.FigureCreator
{
    /// <summary>
    /// FreeFormPrepare is shared by every creator; when it is null, no styling step runs.
    /// </summary>
    public abstract class FigureCreatorBase
    {
        /// <summary>
        /// Gives each new free form its style (line properties, thickness and colours).
        /// </summary>
        public static Action<IFreeForm> FreeFormPrepare { get; set; }
    }

    /// <summary>
    /// Turns the points of a stroke into a free form.
    /// </summary>
    public class FreeHandFigureCreator : FigureCreatorBase
    {
        /// <summary>
        /// Least distance in SC between the points taken from a stroke.
        /// </summary>
        public static int MIN_DISTANCE { get; set; } = 200;
        /// <summary>
        /// When true, Create thins the stroke with Reduce before any snapping.
        /// </summary>
        public static bool UseDouglasPeuckerReduction { get; set; }
        /// <summary>
        /// Greatest distance in SC the reduced line may stray from the stroke.
        /// </summary>
        public static int Tolerance { get; set; }
        /// <summary>
        /// Ends near the stroke's start close it; other ends near an open line's end join it.
        /// </summary>
        public static bool SnapPoint { get; set; }

        /// <summary>
        /// Closing and snapping change the caller's list in place, unless reduction has already
        /// made a new list.
        /// </summary>
        internal static IFreeForm Create(IManager manager, List<DoublePoint> points)
        {
            if (UseDouglasPeuckerReduction)
            {
                // Reduce leaves out the last point, so it is appended here; the first point is
                // always kept.
                points = Reduce(points, 0, points.Count - 1).Append(points[points.Count - 1]).ToList();
            }
            bool closed = false;
            if (SnapPoint)
            {
                // With more than two points and ends within MIN_DISTANCE of each other, the last
                // point is dropped and the figure is built as closed.
                if (points.Count > 2 && points[0].DistanceTo(points[points.Count - 1]) <= MIN_DISTANCE)
                {
                    closed = true;
                    points.RemoveAt(points.Count - 1);
                }
                else
                {
                    // The candidates are the start and end of every open figure of the non-image
                    // forms on the layer; a figure with no segments gives its start twice.
                    var ends = manager.GetAllObjectsOnLayer<IFreeForm>().Where(f => !f.IsImage)
                        .SelectMany(f => f.Figure.ActualFigures.Figures.Where(s => !s.Closed))
                        .SelectMany(s => new[] { s.StartPoint, s.Items.LastOrDefault()?.EndPoint ?? s.StartPoint }).ToList();
                    // Each end snaps on its own, so both ends can join the same point.
                    points[0] = Snap(points[0], ends);
                    points[points.Count - 1] = Snap(points[points.Count - 1], ends);
                }
            }
            var freeForm = FreeFormBuilder.Create(manager, true, PathSegmentCollections.FromPoints(points.ToArray(), closed));
            FreeFormPrepare?.Invoke(freeForm);
            return freeForm;
        }

        private static DoublePoint Snap(DoublePoint p, List<DoublePoint> ends)
        {
            // Nearest end first; on a tie the earlier one in the list wins. The Count check covers
            // an empty list, where FirstOrDefault gives (0, 0).
            var near = ends.OrderBy(e => e.DistanceTo(p)).FirstOrDefault();
            return ends.Count > 0 && near.DistanceTo(p) <= MIN_DISTANCE ? near : p;
        }

        /// <summary>
        /// Douglas-Peucker: the points from first up to, not including, last that keep the line within Tolerance.
        /// </summary>
        private static IEnumerable<DoublePoint> Reduce(List<DoublePoint> points, int first, int last)
        {
            int index = -1;
            double max = -1;
            // Finds the interior point farthest from the chord from first to last.
            for (int i = first + 1; i < last; i++)
            {
                var d = Distance(points[i], points[first], points[last]);
                if (d > max)
                {
                    max = d;
                    index = i;
                }
            }
            // With no interior point, or all of them within Tolerance, only the first point is
            // kept. With Tolerance 0, only interior points lying exactly on the chord are dropped.
            if (index < 0 || max <= Tolerance)
            {
                return new[] { points[first] };
            }
            // Splitting at index keeps that point as the first point of the second half. For (0,
            // 0), (5, 1), (10, 0) with Tolerance 0, the result is (0, 0) and (5, 1), and Create
            // appends (10, 0); with Tolerance 2, only (0, 0) is returned.
            return Reduce(points, first, index).Concat(Reduce(points, index, last));
        }

        private static double Distance(DoublePoint p, DoublePoint a, DoublePoint b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, len = Math.Sqrt(dx * dx + dy * dy);
            // Perpendicular distance to the infinite line through a and b, not to the segment, so
            // points past the ends are measured to the extension; equal a and b give the plain
            // distance to a.
            return len == 0 ? p.DistanceTo(a) : Math.Abs(dy * p.X - dx * p.Y + b.X * a.Y - b.Y * a.X) / len;
        }
    }
}
