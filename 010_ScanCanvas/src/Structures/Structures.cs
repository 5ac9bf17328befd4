/*
 * Geometry value types for the canvas. DoublePoint and DoubleSize are structs, copied on every
 * assignment. Rect is a mutable class whose edges, corners and centre are worked out from X, Y,
 * Width and Height on each read. Move, Inflate, Scale and Union build new rectangles and leave the
 * receiver alone; only Set and the property setters change one in place. DoubleRange clamps points
 * into a Rect, and the event-argument classes and delegates carry mouse positions as these points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Geometry;

namespace ScanCanvas.Structures
{
    public struct DoublePoint
    {
        public double X { get; set; }
        public double Y { get; set; }

        public DoublePoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Same as the default struct value, (0, 0), so it cannot be told apart from a real point
        /// at the origin.
        /// </summary>
        public static DoublePoint Empty => new DoublePoint();

        /// <summary>
        /// Exact double comparison with no tolerance, so (0.1 + 0.2, 0) is not equal to (0.3, 0);
        /// Equals and GetHashCode go by the same X and Y.
        /// </summary>
        public static bool operator ==(DoublePoint a, DoublePoint b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(DoublePoint a, DoublePoint b) => !(a == b);
        public override bool Equals(object obj) => obj is DoublePoint p && p == this;
        public override int GetHashCode() => HashCode.Combine(X, Y);

        /// <summary>
        /// Changes this point in place; called on a copy, such as a value read from a property, the
        /// change stays on the copy.
        /// </summary>
        public void SubXY(DoublePoint p)
        {
            X -= p.X;
            Y -= p.Y;
        }

        /// <summary>
        /// Turns the point about center by deg degrees, in the sense of SKMatrix.CreateRotationDegrees.
        /// </summary>
        public DoublePoint RotateAround(double deg, DoublePoint center)
        {
            // Degrees become radians, then the offset from center gets the standard rotation: (1,
            // 0) turned about (0, 0) by 90 gives about (0, 1), which on a y-down screen is a
            // clockwise turn.
            var r = deg * Math.PI / 180;
            double dx = X - center.X, dy = Y - center.Y;
            return new DoublePoint(center.X + dx * Math.Cos(r) - dy * Math.Sin(r), center.Y + dx * Math.Sin(r) + dy * Math.Cos(r));
        }

        public Point2D ToPoint2D() => new Point2D(X, Y);

        /// <summary>
        /// Euclidean distance: from (0, 0) to (3, 4) it is 5.
        /// </summary>
        public double DistanceTo(DoublePoint p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));
    }

    public struct DoubleSize
    {
        public double W { get; set; }
        public double H { get; set; }

        public DoubleSize(double w, double h)
        {
            W = w;
            H = h;
        }
    }

    /// <summary>
    /// Edges are inclusive in PtInRect, Contains and IntersectsWith, so shapes that only touch
    /// count as inside or overlapping.
    /// </summary>
    public class Rect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public Rect() { }

        public Rect(double x, double y, double w, double h)
        {
            Set(x, y, w, h);
        }

        /// <summary>
        /// The rectangle spanned by two corners, in any order.
        /// </summary>
        public Rect(DoublePoint a, DoublePoint b)
            : this(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y)) { }

        public Rect(DoublePoint topLeft, DoubleSize size) : this(topLeft.X, topLeft.Y, size.W, size.H) { }

        /// <summary>
        /// A new rectangle at (0, 0) with zero size on each call, so changing the result does not
        /// affect other callers.
        /// </summary>
        public static Rect Empty() => new Rect();

        public double Left => X;
        public double Top => Y;
        public double Right => X + Width;
        public double Bottom => Y + Height;
        public double CenterX => X + Width / 2;
        public double CenterY => Y + Height / 2;
        public DoublePoint CenterPoint => new DoublePoint(CenterX, CenterY);
        public DoublePoint TopLeft => new DoublePoint(Left, Top);
        public DoublePoint TopRight => new DoublePoint(Right, Top);
        public DoublePoint BottomLeft => new DoublePoint(Left, Bottom);
        public DoublePoint BottomRight => new DoublePoint(Right, Bottom);
        public DoubleSize Size => new DoubleSize(Width, Height);

        public void Set(double x, double y, double w, double h)
        {
            X = x;
            Y = y;
            Width = w;
            Height = h;
        }

        /// <summary>
        /// Returns a moved copy; the receiver is unchanged.
        /// </summary>
        public Rect Move(double dx, double dy) => new Rect(X + dx, Y + dy, Width, Height);

        /// <summary>
        /// Grows each side by dx and dy and keeps the centre: (0, 0, 10, 10).Inflate(1, 2) gives
        /// (-1, -2, 12, 14). Negative amounts shrink the rectangle.
        /// </summary>
        public Rect Inflate(double dx, double dy) => new Rect(X - dx, Y - dy, Width + 2 * dx, Height + 2 * dy);

        /// <summary>
        /// Position and size multiplied by scale.
        /// </summary>
        public Rect Scale(double scale) => new Rect(X * scale, Y * scale, Width * scale, Height * scale);

        public bool Contains(Rect r) => Contains(r, 0);

        /// <summary>
        /// True when r lies inside this rectangle grown by tolerance on every side.
        /// </summary>
        public bool Contains(Rect r, double tolerance) =>
            r.Left >= Left - tolerance && r.Top >= Top - tolerance && r.Right <= Right + tolerance && r.Bottom <= Bottom + tolerance;

        /// <summary>
        /// A point on the edge counts as inside.
        /// </summary>
        public bool PtInRect(DoublePoint p) => p.X >= Left && p.X <= Right && p.Y >= Top && p.Y <= Bottom;

        /// <summary>
        /// Touching edges count: (0, 0, 10, 10) and (10, 0, 5, 5) intersect, and so does a
        /// zero-size rectangle lying on the border.
        /// </summary>
        public bool IntersectsWith(Rect r) => r.Left <= Right && r.Right >= Left && r.Top <= Bottom && r.Bottom >= Top;

        /// <summary>
        /// Smallest rectangle holding both: (0, 0, 2, 2) and (5, 5, 1, 1) give (0, 0, 6, 6). A
        /// zero-size rectangle still pulls the bounds out to its position.
        /// </summary>
        public static Rect Union(Rect a, Rect b)
        {
            double l = Math.Min(a.Left, b.Left), t = Math.Min(a.Top, b.Top);
            return new Rect(l, t, Math.Max(a.Right, b.Right) - l, Math.Max(a.Bottom, b.Bottom) - t);
        }

        /// <summary>
        /// Invariant culture keeps the decimal point a dot, so the four comma-separated numbers
        /// stay apart in any locale.
        /// </summary>
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Width},{Height}");
    }

    /// <summary>
    /// Aggregate without a seed starts from the first rectangle, so the Empty default only enters
    /// when the sequence has none; otherwise the origin is not pulled into the bounds.
    /// </summary>
    public static class RectExtensions
    {
        /// <summary>
        /// The bounds of all rectangles; Rect.Empty() when there are none.
        /// </summary>
        public static Rect Union(this IEnumerable<Rect> rects) => rects.DefaultIfEmpty(Rect.Empty()).Aggregate(Rect.Union);
    }

    /// <summary>
    /// Clamps points into a rectangle.
    /// </summary>
    public class DoubleRange
    {
        /// <summary>
        /// Held by reference, so changing that Rect later changes the clamping bounds.
        /// </summary>
        private readonly Rect range;

        public DoubleRange(Rect range)
        {
            this.range = range;
        }

        /// <summary>
        /// Each coordinate is clamped on its own: with range (0, 0, 10, 10), the point (-3, 12)
        /// becomes (0, 10), and points inside come back unchanged.
        /// </summary>
        public DoublePoint GetPointWithinRange(DoublePoint p) =>
            new DoublePoint(Math.Min(Math.Max(p.X, range.Left), range.Right), Math.Min(Math.Max(p.Y, range.Top), range.Bottom));
    }

    public enum MouseButton
    {
        Left,
        Right
    }

    public class SCMouseEventArgs : EventArgs
    {
        public MouseButton Button { get; set; }
        public DoublePoint GlobalPosition { get; set; }
        public DoublePoint LocalPosition { get; set; }
        public DoublePoint SelectPosition { get; set; }
        public DoublePoint RootPosition { get; set; }
        public DoublePoint CanvasPosition { get; set; }
        public bool Handled { get; set; }
    }

    public class ScrollChangedEventArgs : EventArgs { }

    public class SCMouseWheelEventArgs : SCMouseEventArgs { }

    public delegate void SCMouseEventHandler(object sender, SCMouseEventArgs e);
    public delegate void SCSizeChangedHandler(object sender, EventArgs e);
    public delegate void SCRoutedEventHandler(object sender, EventArgs e);
    public delegate void SCQueryCursorEventHandler(object sender, EventArgs e);
    public delegate void SCKeyEventHandler(object sender, EventArgs e);
    public delegate void ScrollChangedEventHandler(object sender, ScrollChangedEventArgs e);
    public delegate void MouseWheelEventHandler(object sender, SCMouseWheelEventArgs e);
}
