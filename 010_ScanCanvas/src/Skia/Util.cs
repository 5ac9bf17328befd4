/*
 * Converts points, rectangles, matrices, fill rules and paths between the canvas geometry types
 * and SkiaSharp, mostly as extension methods. Doubles are narrowed to float on the way to
 * SkiaSharp, so a round trip can lose precision. Path conversion maps each figure to a Move, its
 * segments to cubic, quadratic or line verbs and a Close when closed, and reads those verbs back
 * into figures.
 */
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using SkiaSharp;
using MathMatrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;

namespace ScanCanvas.Skia
{
    /// <summary>
    /// Conversions between the canvas types and SkiaSharp.
    /// </summary>
    public static class Util
    {
        public static SKPoint ToSKPoint(this DoublePoint p) => new SKPoint((float)p.X, (float)p.Y);

        public static DoublePoint ToDoublePoint(this SKPoint p) => new DoublePoint(p.X, p.Y);

        public static SKRect ToSKRect(this Rect r) => SKRect.Create((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height);

        public static SKRect ToSKRect(this SKSize size) => SKRect.Create(size);

        public static Rect ToRect(this SKRect r) => new Rect(r.Left, r.Top, r.Width, r.Height);

        public static SKMatrix ToSKMatrix(this Matrix m) => m.Value.ToSKMatrix();

        /// <summary>
        /// Reads the affine terms with translation in the third row, so m[2,0] and m[2,1] become
        /// TransX and TransY. The perspective row is fixed at 0, 0, 1.
        /// </summary>
        public static SKMatrix ToSKMatrix(this MathMatrix m) => new SKMatrix(
            (float)m[0, 0], (float)m[1, 0], (float)m[2, 0],
            (float)m[0, 1], (float)m[1, 1], (float)m[2, 1],
            0, 0, 1);

        /// <summary>
        /// Any perspective terms in m are dropped.
        /// </summary>
        public static MathMatrix ToMatrix(SKMatrix m) => Matrix.Create(m.ScaleX, m.SkewY, m.SkewX, m.ScaleY, m.TransX, m.TransY);

        public static SKPath ToSkiaPathGeometry(this PathSegmentCollections geometry, FillRule fillRule)
        {
            // Any rule other than EvenOdd becomes Winding.
            var path = new SKPath { FillType = fillRule == FillRule.EvenOdd ? SKPathFillType.EvenOdd : SKPathFillType.Winding };
            foreach (var figure in geometry.Figures)
            {
                path.MoveTo(figure.StartPoint.ToSKPoint());
                foreach (var s in figure.Items)
                {
                    switch (s)
                    {
                        case BezierSegment c:
                            path.CubicTo(c.Control1.ToSKPoint(), c.Control2.ToSKPoint(), c.EndPoint.ToSKPoint());
                            break;
                        case QuadraticBezierSegment q:
                            path.QuadTo(q.Control.ToSKPoint(), q.EndPoint.ToSKPoint());
                            break;
                        // Segments of any other type are drawn as a straight line to their end
                        // point.
                        default:
                            path.LineTo(s.EndPoint.ToSKPoint());
                            break;
                    }
                }
                if (figure.Closed)
                {
                    path.Close();
                }
            }
            return path;
        }

        /// <summary>
        /// Inverse fill types map to their plain rule, and the inversion is lost.
        /// </summary>
        public static FillRule ToFillRule(SKPathFillType fillType) =>
            fillType == SKPathFillType.EvenOdd || fillType == SKPathFillType.InverseEvenOdd ? FillRule.EvenOdd : FillRule.NonZero;

        /// <summary>
        /// Conics become quadratic segments.
        /// </summary>
        public static PathSegmentCollections ToPathGeometry(this SKPath path)
        {
            var result = new PathSegmentCollections();
            PathSegmentCollection figure = null;
            // A forceClose of false keeps open contours open.
            using var iterator = path.CreateIterator(false);
            var pts = new SKPoint[4];
            SKPathVerb verb;
            // For line, quad, conic and cubic verbs, pts[0] holds the current point, so each
            // segment gets its own start.
            while ((verb = iterator.Next(pts)) != SKPathVerb.Done)
            {
                if (verb == SKPathVerb.Move)
                {
                    figure = new PathSegmentCollection { StartPoint = pts[0].ToDoublePoint() };
                    result.Figures.Add(figure);
                    continue;
                }
                // A segment verb after Close with no Move starts a new figure at pts[0].
                if (figure == null)
                {
                    figure = new PathSegmentCollection { StartPoint = pts[0].ToDoublePoint() };
                    result.Figures.Add(figure);
                }
                switch (verb)
                {
                    case SKPathVerb.Line:
                        figure.Items.Add(new LineSegment(pts[0].ToDoublePoint(), pts[1].ToDoublePoint()));
                        break;
                    case SKPathVerb.Quad:
                        figure.Items.Add(new QuadraticBezierSegment(pts[0].ToDoublePoint(), pts[1].ToDoublePoint(), pts[2].ToDoublePoint()));
                        break;
                    case SKPathVerb.Conic:
                        // A pow2 of 2 asks for up to four quads. The points come as start,
                        // control, end, with each end shared as the next start, so the loop steps
                        // by 2; for example, nine points give four segments at i = 0, 2, 4 and 6.
                        var quads = SKPath.ConvertConicToQuads(pts[0], pts[1], pts[2], iterator.ConicWeight(), 2);
                        for (int i = 0; i + 2 < quads.Length; i += 2)
                        {
                            figure.Items.Add(new QuadraticBezierSegment(quads[i].ToDoublePoint(), quads[i + 1].ToDoublePoint(), quads[i + 2].ToDoublePoint()));
                        }
                        break;
                    case SKPathVerb.Cubic:
                        figure.Items.Add(new BezierSegment(pts[0].ToDoublePoint(), pts[1].ToDoublePoint(), pts[2].ToDoublePoint(), pts[3].ToDoublePoint()));
                        break;
                    case SKPathVerb.Close:
                        figure.Closed = true;
                        // Clearing the figure makes a later segment without a Move open a new
                        // figure.
                        figure = null;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// A null path contains no point.
        /// </summary>
        public static bool Contains(this SKPath path, DoublePoint p) => path != null && path.Contains((float)p.X, (float)p.Y);

        /// <summary>
        /// SkiaSharp 2.88 takes the matrix by ref.
        /// </summary>
        public static void Concat(this SKCanvas canvas, SKMatrix m) => canvas.Concat(ref m);
    }
}
