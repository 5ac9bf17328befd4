/*
 * Keeps a path built from segment geometry for drawing and hit testing, and renders it onto a
 * SkiaSharp canvas as a fill and then a stroke. Moves, rotations and transforms are applied both
 * to the path and to the stored geometry, and every change rebuilds a widened outline that point
 * hit tests use. Draw picks the fill from the paint type (solid colour, SVG gradient, SVG pattern
 * or kaleidoscope, or an image clipped to the path); Satin and Feston sew types instead tile
 * tinted stitch bitmaps. DrawFrame replays the path in parts for animation by briefly swapping the
 * path under a lock that is static and shared by all instances. Tinted stitch bitmaps are kept in
 * a static per-colour cache.
 */
using ScanCanvas.Figure;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;
using ScanCanvas.Geometry;
using ScanCanvas.Misc;
using ScanCanvas.Skia;
using ScanCanvas.Structures;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ScanCanvas.SCUIElements
{
    public class Shape : IShape
    {
        /// <summary>
        /// Static, so one lock serialises drawing across all instances. C# locks are re-entrant, so
        /// Draw called from inside DrawFrame's lock does not block.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// When non-null and SewType is Satin or Feston, fills and strokes are drawn by tiling
        /// bitmaps instead of plain paint. Only the last bitmap in the list is ever tinted and
        /// drawn.
        /// </summary>
        public static IList<SKBitmap> StitchPatterns { get; set; }

        /// <summary>
        /// Keyed only by tint colour. Entries are added on first use and never removed in this
        /// class.
        /// </summary>
        private static readonly Dictionary<SKColor, IList<SKBitmap>> StitchPatternCache =
            new Dictionary<SKColor, IList<SKBitmap>>();

        /// <summary>
        /// The path that is drawn and hit-tested. It is replaced when geometry is set and
        /// transformed in place by moves and rotations.
        /// </summary>
        protected SKPath mShape = new SKPath();

        /// <summary>
        /// Outline of mShape widened by StrokeThickness plus StrokeThicknessExpand. It is rebuilt
        /// by UpdateStrokingPath and read by ContainsPoint.
        /// </summary>
        protected SKPath strokingPath = new SKPath();

        public int AsuraType { get; set; }

        /// <summary>
        /// Read only for the Underline sew type, where it stops the interior from counting as a
        /// hit.
        /// </summary>
        public bool HitStrokeOnly;

        /// <summary>
        /// Source segments for mShape. This is null after the parameterless constructor, and in
        /// that case the StrokeThickness setter keeps the current path instead of rebuilding it.
        /// </summary>
        private PathSegmentCollections geometryData;
        private long strokeThickness = 1;
        private SKPath drawingPath = null;
        /// <summary>
        /// Added to the stroke width only for the hit-test outline. A stroke 1 thick is hit within
        /// a band 21 wide, which is 10.5 on each side.
        /// </summary>
        public long StrokeThicknessExpand { get; set; } = 20;
        public double StrokeMiterLimit { get; set; } = 10;
        /// <summary>
        /// ARGB packed in a long and cast to uint for SKColor, so the default is opaque white. Zero
        /// counts as "no colour" in NeedDrawEmbFill and Draw.
        /// </summary>
        public long StrokeColor { get; set; } = 0xFFFFFFFF;
        public long FillColor { get; set; } = 0xFFFFFFFF;
        public bool Visible { get; set; } = true;
        public SKPath BezierPath { get { return mShape; } }

        /// <summary>
        /// Offset added to user-space gradient and pattern coordinates in ConvertPoint and
        /// ConvertTransform.
        /// </summary>
        public SKPoint CanvasOrigin = new SKPoint(300, 300);
        public object Tag { get; set; }

        public long StrokeThickness
        {
            get
            {
                return strokeThickness;
            }
            set
            {
                strokeThickness = value;
                // The path is rebuilt from the stored geometry, which rotations, moves and
                // transforms keep in step with mShape.
                if (geometryData != null)
                {
                    // Keeps the current fill type by mapping it back to a FillRule before
                    // rebuilding.
                    mShape = Skia.Util.ToSkiaPathGeometry(geometryData, Skia.Util.ToFillRule(mShape.FillType));
                }
                // The hit outline depends on the thickness, so it is refreshed even when there is
                // no geometry to rebuild from.
                UpdateStrokingPath();
            }
        }

        public Figure.Paint.IPaint Fill
        {
            get;
            set;
        }

        public Rect Bounds
        {
            get
            {
                if (mShape.IsEmpty) return new Rect(0, 0, 0, 0);
                // TightBounds fits the curves themselves rather than their control points.
                return mShape.TightBounds.ToRect();
            }
        }

        public bool IsEmpty
        {
            get { return mShape.IsEmpty; }
        }

        /// <summary>
        /// Values are in millimetres and are converted with UnitConverter.MMToSC when the dash
        /// effect is built in Draw.
        /// </summary>
        public double[] LineDash { get; internal set; }
        public int ZIndex { get; set; }

        public Shape()
        {
        }

        public Shape(PathSegmentCollections data)
        {
            SetGeometryData(data);
        }

        ~Shape()
        {
            mShape = null;
        }

        internal void SetGeometryData(PathSegmentCollections data)
        {
            // Passes fill rule 0, the enum's default value.
            SetGeometryData(data, 0);
        }

        internal void SetGeometryData(PathSegmentCollections data, Geometry.FillRule fillRule)
        {
            // The order matters: UpdateStrokingPath reads mShape, so the path must be rebuilt
            // first.
            geometryData = data;
            mShape = Skia.Util.ToSkiaPathGeometry(data, fillRule);
            UpdateStrokingPath();
        }

        internal void SetDrawingGeometry(PathSegmentCollections geo)
        {
            if (geo == null)
            {
                drawingPath = null;
                return;
            }
            drawingPath = Skia.Util.ToSkiaPathGeometry(geo, 0);
        }

        /// <summary>
        /// Widens mShape with butt caps and bevel joins and returns the result as a fillable
        /// outline. For example, thickness 4 with the default expand gives a width of 24.
        /// </summary>
        public SKPath GetStrokePath()
        {
            var path = new SKPath(mShape);
            var stylePaint = new SKPaint()
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = (float)(StrokeThickness + StrokeThicknessExpand),
                StrokeCap = SKStrokeCap.Butt,
                StrokeJoin = SKStrokeJoin.Bevel,
                StrokeMiter = (float)StrokeMiterLimit,
            };
            path.FillType = SKPathFillType.Winding;
            // The outline is taken from mShape itself.
            return stylePaint.GetFillPath(mShape);
        }

        protected void UpdateStrokingPath()
        {
            strokingPath = GetStrokePath();
        }

        /// <summary>
        /// Hit-test rules by case: Underline accepts the interior unless HitStrokeOnly is set, and
        /// accepts the outline in both cases. A shape that gets a stitch fill accepts the interior
        /// or the outline. Every other shape accepts only the widened outline.
        /// </summary>
        public bool ContainsPoint(DoublePoint pt)
        {
            if (SewType == SewType.Underline)
                return
                    ((!HitStrokeOnly) && mShape.Contains(pt)) || strokingPath.Contains(pt);
            else if (NeedDrawEmbFill)
                return mShape.Contains(pt) || strokingPath.Contains(pt);
            else
                return strokingPath.Contains(pt);
        }

        /// <summary>
        /// Rotates about the canvas origin (0,0), not about the shape's centre. The same matrix is
        /// applied to the geometry so that later rebuilds from geometryData match the path.
        /// </summary>
        public void RotateByDegrees(double angle)
        {
            SKMatrix rotation = SKMatrix.CreateRotationDegrees((float)angle);
            mShape.Transform(rotation);
            geometryData = geometryData?.TransformBy(Skia.Util.ToMatrix(rotation));
            UpdateStrokingPath();
        }

        public void Transform(Transform transform)
        {
            mShape.Transform(transform.Matrix.ToSKMatrix());
            geometryData = geometryData?.TransformBy(transform.Matrix);
            UpdateStrokingPath();
        }

        public void MoveBy(double x, double y)
        {
            // Moves smaller than 0.001 on both axes are ignored, which also skips rebuilding the
            // outline.
            if (Utils.IsEqual(x, 0, .001) && Utils.IsEqual(y, 0, .001)) return;
            SKMatrix translation = SKMatrix.CreateTranslation((float)x, (float)y);
            mShape.Transform(translation);
            geometryData = geometryData?.TransformBy(Skia.Util.ToMatrix(translation));
            UpdateStrokingPath();
        }

        public SewType SewType { get; set; }
        public double Angle { get; set; }

        /// <summary>
        /// Tries four rotations of the path, -angle plus 0°, 45°, 90° and 135°, and measures the
        /// bounds height of each. It returns the negated rotation that gave the tallest bounds. For
        /// angle 0 on a wide flat rectangle, the 90° rotation is tallest, so the result is -π/2.
        /// Ties keep the earliest candidate, because OrderByDescending is stable.
        /// </summary>
        private float GetEmbPathFillAngle(double angle)
        {
            return (new double[] { -angle, -angle + Math.PI / 4, -angle + Math.PI / 2, -angle + Math.PI * 3 / 4 })
               .ToDictionary(e => (float)(-e), f =>
               {
                   var path = new SKPath(mShape);
                   path.Transform(SKMatrix.CreateRotation((float)f));
                   return path.Bounds.Height;
               }).OrderByDescending(p => p.Value).First().Key;
        }

        /// <summary>
        /// A lazy iterator: nothing is drawn until it is enumerated. step must be positive, because
        /// i % 0 throws. With 10 verbs, step 3 and phase 1, parts are drawn at verbs 1, 4 and 7
        /// (yielding 9, 6 and 3), and the last verb, 9, is drawn without a yield.
        /// </summary>
        public IEnumerable<int> DrawFrame(SKCanvas canvas, int step, int phase, IPaint fill = null)
        {
            var originShape = mShape;
            for (int i = 0; i < originShape.VerbCount; i++)
            {
                if (i % step == phase || i == originShape.VerbCount - 1)
                {
                    lock (lockObj)
                    {
                        // The partial path is swapped in so that Draw renders it. It is restored
                        // before the lock is released, so other drawers see the full path.
                        mShape = AnimationCreator.GetPart(originShape, i, step);
                        Draw(canvas, false, fill);
                        mShape = originShape;
                    }
                    if (i % step == phase)
                    {
                        yield return (originShape.VerbCount - i);
                    }
                }
            }
        }

        /// <summary>
        /// Yields the same sequence DrawFrame yields, without drawing anything.
        /// </summary>
        public IEnumerable<int> GetFrameCount(int step, int phase)
        {
            var count = 0;
            for (int i = 0; i < mShape.VerbCount; i++)
            {
                if (i % step == phase)
                {
                    count += 1;
                    yield return (mShape.VerbCount - i);
                }
            }
        }

        /// <summary>
        /// True only when some fill is set (Fill, or a non-zero FillColor), Fill is not a zero
        /// ColorPaint, and the geometry is exactly one closed figure. A null geometry compares as
        /// not equal to 1, so it gives false.
        /// </summary>
        private bool NeedDrawEmbFill
        {
            get
            {
                if (Fill != null || (FillColor != 0x00L))
                {
                    if (!(Fill is ColorPaint) || ((ColorPaint)Fill).Color != 0x00L)
                    {
                        return geometryData?.Count == 1 && geometryData.Figures[0].Closed;
                    }
                }
                return false;
            }
        }

        public void Draw(SKCanvas canvas, bool isOriginalImage, IPaint fill = null)
        {
            lock (lockObj)
            {
                // Any bit in the top byte suppresses drawing. int and uint combine as long here,
                // so a negative AsuraType still tests above zero.
                if ((AsuraType & 0xFF000000) > 0) return;
                if (fill == null || fill is ColorPaint)
                {
                    // For Satin and Feston the fill is drawn only as a stitch pattern. Without
                    // patterns, or without an eligible fill, no fill is drawn at all.
                    if ((SewType == SewType.Satin || SewType == SewType.Feston))
                    {
                        if (StitchPatterns != null && NeedDrawEmbFill)
                        {
                            var pattern = DrawSimplePattern();
                            // Angle is in degrees and is converted to radians before the rotation
                            // search.
                            var matrix = SKMatrix.CreateRotation(GetEmbPathFillAngle(Angle * Math.PI / 180));
                            // The fill type is set on mShape itself, so it stays in place for
                            // later hit tests and drawing.
                            mShape.FillType = SKPathFillType.Winding;
                            canvas.DrawPath(mShape, new SKPaint()
                            {
                                Style = SKPaintStyle.Fill,
                                IsAntialias = true,
                                Shader = pattern.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, matrix, pattern.CullRect)
                            });
                        }
                    }
                    else
                    {
                        // A ColorPaint uses its own colour through ToSKPaint. A null fill falls
                        // back to FillColor.
                        if(fill is ColorPaint)
                            canvas.DrawPath(mShape, ToSKPaint(fill, isOriginalImage));
                        else
                            canvas.DrawPath(mShape, new SKPaint()
                            {
                                Style = SKPaintStyle.Fill,
                                IsAntialias = true,
                                Color = new SKColor((uint)FillColor)
                            });
                    }
                }
                else if (fill is ImagePaint)
                {
                    var imagePaint = (ImagePaint)fill;
                    if (imagePaint.Image != null)
                    {
                        var image = imagePaint.Image.GetNativeShape<ImageShape>();
                        var count = canvas.Save();
                        // The clip is not antialiased. Save and RestoreToCount undo the clip after
                        // the image is drawn.
                        canvas.ClipPath(mShape, SKClipOperation.Intersect, false);
                        image.Draw(canvas, isOriginalImage, null);
                        canvas.RestoreToCount(count);
                    }
                }
                else
                {
                    // Gradient, pattern and any other paint types are converted by ToSKPaint.
                    canvas.DrawPath(mShape, ToSKPaint(fill, isOriginalImage));
                }

                if (StrokeThickness != 0)
                {
                    if (StitchPatterns != null && (SewType == SewType.Satin || SewType == SewType.Feston))
                    {
                        // With no stroke colour, a shape that already got a stitch fill gets no
                        // stroke. Otherwise a black dashed outline is drawn, 35 wide with 30-unit
                        // dashes and gaps, and the method returns.
                        if (StrokeColor == 0x00L)
                        {
                            if (NeedDrawEmbFill) return;
                            var paint = new SKPaint()
                            {
                                Style = SKPaintStyle.Stroke,
                                IsAntialias = true,
                                StrokeWidth = 35,
                                Color = SKColors.Black,
                                PathEffect = SKPathEffect.CreateDash(new float[] { 30, 30 }, 0)
                            };
                            canvas.DrawPath(mShape, paint);
                            return;
                        }
                        // DrawPathWithImagePattern uses only each segment's start and end points,
                        // so curves are drawn as straight chords between those points.
                        var geometry = mShape.ToPathGeometry().GetFlattened(5);
                        DrawPathWithImagePattern(canvas, geometry, StitchPatterns, strokeThickness);
                    }
                    else
                    {
                        var strokePaint = new SKPaint()
                        {
                            Style = SKPaintStyle.Stroke,
                            IsAntialias = true,
                            StrokeWidth = (float)StrokeThickness,
                            Color = new SKColor((uint)StrokeColor)
                        };
                        if (LineDash != null)
                        {
                            // Dash intervals are converted from millimetres with the same
                            // converter that is used for LineDash elsewhere.
                            var dash = LineDash.Select(v => (float)UnitConverter.MMToSC(v)).ToArray();
                            strokePaint.PathEffect = SKPathEffect.CreateDash(dash, 0);
                        }
                        canvas.DrawPath(mShape, strokePaint);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a paint origin into canvas units. ObjectBoundingBox treats x and y as fractions of
        /// the tight bounds: x 0.5 with Left 100 and Width 40 gives 120. ApplicationSpace scales
        /// and then offsets by the bounds' top-left corner. Every other unit scales and then
        /// offsets by CanvasOrigin. Only the diagonal of the transform matrix is used, so rotation
        /// and skew are ignored.
        /// </summary>
        private SKPoint ConvertPoint(double x, double y, SvgPaintUnit unit,
           SvgTransformCollection transform)
        {
            if (unit == SvgPaintUnit.ObjectBoundingBox)
            {
                var bounds = mShape.TightBounds;
                x = bounds.Left + x * bounds.Width;
                y = bounds.Top + y * bounds.Height;
            }
            else if (unit == SvgPaintUnit.ApplicationSpace)
            {
                var bounds = mShape.TightBounds;
                x = x * transform.Matrix[0, 0] + bounds.Left;
                y = y * transform.Matrix[1, 1] + bounds.Top;
            }
            else
            {
                x = x * transform.Matrix[0, 0] + CanvasOrigin.X;
                y = y * transform.Matrix[1, 1] + CanvasOrigin.Y;
            }

            return new SKPoint((float)x, (float)y);
        }

        private SKSize ConvertSize(double w, double h, SvgPaintUnit unit,
            SvgTransformCollection transform)
        {
            // For example, w 0.25 against a bounds width of 200 and Matrix[0,0] of 2 gives 100.
            if (unit == SvgPaintUnit.ObjectBoundingBox)
            {
                var bounds = mShape.TightBounds;
                w *= bounds.Width;
                h *= bounds.Height;
            }

            w *= transform.Matrix[0, 0];
            h *= transform.Matrix[1, 1];

            return new SKSize((float)w, (float)h);
        }

        /// <summary>
        /// ObjectBoundingBox maps the unit square onto the tight bounds and ignores the transform
        /// argument. Other units apply the transform and then shift by CanvasOrigin.
        /// </summary>
        private SKMatrix ConvertTransform(SvgPaintUnit unit,
            SvgTransformCollection transform)
        {
            if (unit == SvgPaintUnit.ObjectBoundingBox)
            {
                var bounds = mShape.TightBounds;
                return SKMatrix.CreateScaleTranslation(
                    bounds.Width, bounds.Height, bounds.Left, bounds.Top);
            }

            return transform.Matrix.ToSKMatrix()
                .PostConcat(
                    SKMatrix.CreateTranslation((float)CanvasOrigin.X,(float)CanvasOrigin.Y));
        }

        /// <summary>
        /// Turns an IPaint into an SKPaint. Gradient stops become parallel colour and offset
        /// arrays. A gradient paint that is neither linear nor radial falls through to the
        /// solid-colour paint at the end.
        /// </summary>
        private SKPaint ToSKPaint(IPaint paint, bool isOriginalImage)
        {
            if (paint is SvgGradientPaint)
            {
                var p = (SvgGradientPaint)paint;

                var colors = p.Gradient.Stops.Select(s => new SKColor((uint)s.Color)).ToArray();
                var offsets = p.Gradient.Stops.Select(s => (float)s.Offset).ToArray();

                if (p.Gradient is SvgLinearGradient)
                {
                    var gradient = (SvgLinearGradient)p.Gradient;

                    var start = new SKPoint(
                        (float)gradient.X1, (float)gradient.Y1);
                    var end = new SKPoint(
                        (float)gradient.X2, (float)gradient.Y2);
                    var transform = ConvertTransform(
                        gradient.Unit, gradient.Transform);

                    var skPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Shader = SKShader.CreateLinearGradient(
                            start, end, colors, offsets, SKShaderTileMode.Clamp, transform),
                        IsAntialias = true
                    };

                    return skPaint;
                }

                if (p.Gradient is SvgRadialGradient)
                {
                    var gradient = (SvgRadialGradient)p.Gradient;

                    var center = new SKPoint(
                       (float)gradient.CircleX, (float)gradient.CircleY);
                    var radius = (float)gradient.CircleR;
                    var donut = new SKPoint(
                        (float)gradient.FocusX, (float)gradient.FocusY);
                    var donutRadius = (float)gradient.FocusR;
                    var transform = ConvertTransform(
                        gradient.Unit, gradient.Transform);

                    var skPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Shader = gradient.HasFocus ?
                            SKShader.CreateTwoPointConicalGradient(donut, donutRadius, center, radius,
                                colors, offsets, SKShaderTileMode.Clamp, transform) :
                            SKShader.CreateRadialGradient(
                                center, radius, colors, offsets, SKShaderTileMode.Clamp, transform),
                        IsAntialias = true
                    };

                    return skPaint;
                }
            }
            else if (paint is SvgPatternPaint)
            {
                var p = (SvgPatternPaint)paint;

                var location = ConvertPoint(p.X, p.Y, p.Unit, p.LayoutTransform);
                var size = ConvertSize(p.Width, p.Height, p.Unit, p.LayoutTransform);
                var renderTransform = p.RenderTransform.Matrix.ToSKMatrix();
                // The tile is recorded at the converted size, and the kaleidoscope variant takes
                // it before any of the translation adjustments below are made.
                var skPicture = DrawPattern(p, size, isOriginalImage);
                if (paint is SvgKaleidoscopePaint)
                    return DrawKaleidoscope(skPicture, ((SvgKaleidoscopePaint)paint).Location.ToSKPoint(), renderTransform, location, size);

                if (p.Unit == SvgPaintUnit.UserSpaceOnUse)
                {
                    // The translation is recomputed as the render matrix applied to (X, Y) plus
                    // its own translation, then scaled by the layout diagonal. With an identity
                    // render matrix, X 10, Y 5 and a layout scale of 2, the result is TransX 20
                    // and TransY 10.
                    renderTransform.TransX = (float)((renderTransform.TransX +
                        p.X * renderTransform.ScaleX + p.Y * renderTransform.SkewX) * p.LayoutTransform.Matrix[0, 0]);
                    renderTransform.TransY = (float)((renderTransform.TransY +
                        p.X * renderTransform.SkewY + p.Y * renderTransform.ScaleY) * p.LayoutTransform.Matrix[1, 1]);
                }
                else
                {
                    renderTransform = renderTransform.PostConcat(
                        SKMatrix.CreateTranslation(location.X, location.Y));
                }
                // Only the translation is cleared; scale and skew stay in place.
                if(p.UseIndentityTransform)
                {
                    renderTransform.TransX = 0.0f;
                    renderTransform.TransY = 0.0f;
                }

                return new SKPaint
                {
                    IsAntialias = true,
                    Shader = skPicture.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat,
                        renderTransform, skPicture.CullRect)
                };
            }

            return new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true, Color = new SKColor((uint)paint.Color) };
        }

        /// <summary>
        /// Builds a hexagonal kaleidoscope tile. h is half the input height and x is h/√3, so the
        /// triangle with its apex at the origin and base from (-x,h) to (x,h) has a 60° apex. Six
        /// such wedges, rotated in 60° steps, form a hexagon. The tile is 6x by 2h with hexagon
        /// centres at its four corners and its middle, so the repeating shader places the hexagons
        /// edge to edge. For example, an input height of 100 gives h 50, x ≈ 28.87 and a tile of
        /// about 173.2 by 100.
        /// </summary>
        private SKPaint DrawKaleidoscope(SKPicture pattern, SKPoint location, SKMatrix matrix, SKPoint pos, SKSize size)
        {
            // Location arrives as a fraction of the pattern size and is turned into units before
            // it offsets the source shader.
            location.X *= size.Width;
            location.Y *= size.Height;
            var h = size.Height / 2;
            var x = h / (float)Math.Sqrt(3);
            size= new SKSize(x * 6, h * 2);
            using (var recoder = new SKPictureRecorder())
            using (var canvas = recoder.BeginRecording(SKRect.Create(size)))
            {
                var path = new SKPath();
                var a = new SKPoint(-x, h);
                var b = new SKPoint(x, h);
                path.AddPoly(new SKPoint[] { SKPoint.Empty, a, b }, true);
                var paint = new SKPaint
                {
                    IsAntialias = true,
                    Shader = pattern.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat,
                    SKMatrix.CreateTranslation(-location.X, -location.Y).PostConcat(matrix), pattern.CullRect)
                };
                foreach (var angle in new int[] { 0, 60, 120, 180, 240, 300 })
                {
                    var mat = SKMatrix.CreateRotationDegrees((float)angle);
                    // SetMatrix replaces the canvas matrix rather than adding to it, so each wedge
                    // is positioned from scratch.
                    canvas.SetMatrix(mat);
                    canvas.DrawPath(path, paint);
                    var newMat = mat.PostConcat(SKMatrix.CreateTranslation(size.Width, 0));
                    canvas.SetMatrix(newMat);
                    canvas.DrawPath(path, paint);
                    newMat = mat.PostConcat(SKMatrix.CreateTranslation(size.Width / 2, size.Height / 2));
                    canvas.SetMatrix(newMat);
                    canvas.DrawPath(path, paint);
                    newMat = mat.PostConcat(SKMatrix.CreateTranslation(0, size.Height));
                    canvas.SetMatrix(newMat);
                    canvas.DrawPath(path, paint);
                    newMat = mat.PostConcat(SKMatrix.CreateTranslation(size.Width, size.Height));
                    canvas.SetMatrix(newMat);
                    canvas.DrawPath(path, paint);
                }
                var picture = recoder.EndRecording();
                var skPaint = new SKPaint
                {
                    IsAntialias = true,
                    Shader = picture.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, SKMatrix.CreateTranslation(pos.X, pos.Y), picture.CullRect)
                };
                return skPaint;
            }
        }

        /// <summary>
        /// Tints one pixel channel by channel and keeps the pixel's alpha. t*c is at most 65025,
        /// and the polynomial is scaled down by 2^20 and truncated to a byte. White on white gives
        /// 255, and zero in either input gives 0.
        /// </summary>
        private SKColor ColorPixel(SKColor pixel, SKColor color)
        {
            byte Gamma(byte t, byte c)
            {
                long cv = t * c;
                return (byte)((( 4723 * cv - 613 * (cv * cv >> 16)) >> 20));
            }
            return new SKColor(Gamma(pixel.Red, color.Red), Gamma(pixel.Green, color.Green), Gamma(pixel.Blue, color.Blue), pixel.Alpha);
        }
        private SKBitmap GetColoredStitchPattern(SKColor color, SKBitmap pattern)
        {
            // Copies pixel by pixel with GetPixel and SetPixel into a new bitmap of the same size
            // that is not marked opaque.
            var bitmap = new SKBitmap(pattern.Width, pattern.Height, false);
            for (var i = 0; i < bitmap.Height; i++)
            {
                for (var j = 0; j < bitmap.Width; j++)
                {
                    var pixel = pattern.GetPixel(j, i);
                    pixel = ColorPixel(pixel, color);
                    bitmap.SetPixel(j, i, pixel);
                }
            }
            return bitmap;
        }

        private IList<SKBitmap> GetColoredStitchPatterns(SKColor color, IList<SKBitmap> patterns)
        {
            if (!StitchPatternCache.TryGetValue(color, out var colored))
            {
                // Only the last bitmap is tinted. An empty list yields an empty result, and
                // DrawLineWithImage's Last() then throws.
                var bitmaps = patterns.Skip(patterns.Count - 1)
                    .Select(pattern => GetColoredStitchPattern(color, pattern)).ToList();
                StitchPatternCache[color] = bitmaps;
                return bitmaps;
            }
            return colored;
        }

        /// <summary>
        /// Records a 400 by 250 picture of ten stitch rows spaced 25 apart. Row i starts at (130·i
        /// mod 400) - 400 and draws two 400-long runs, so every row covers x 0 to 400. For example,
        /// row 3 starts at -10 with y 87.5. Odd rows run right to left, which draws the bitmap
        /// turned by 180°.
        /// </summary>
        private SKPicture DrawSimplePattern()
        {
            var colored = GetColoredStitchPatterns((SKColor)(uint)FillColor, StitchPatterns);
            var patternHeight = 25f;
            var size = new SKSize(400f, 250f);
            using (var recorder = new SKPictureRecorder())
            using (var canvas = recorder.BeginRecording(SKRect.Create(size)))
            {
                for (int i = 0; i < 10; i++)
                {
                    var y = patternHeight / 2 + i * patternHeight;
                    var x = (i * (130)) % 400 - 400;

                    if (i % 2 == 0)
                    {
                        DrawLineWithImage(canvas, colored,
                            new SKPoint(x, y), new SKPoint(x + 400, y), patternHeight); // L→R
                        DrawLineWithImage(canvas, colored,
                            new SKPoint(x + 400, y), new SKPoint(x + 800, y), patternHeight); // L→R
                    }
                    else
                    {
                        DrawLineWithImage(canvas, colored,
                            new SKPoint(x + 800, y), new SKPoint(x + 400, y), patternHeight); // R→L
                        DrawLineWithImage(canvas, colored,
                            new SKPoint(x + 400, y), new SKPoint(x, y), patternHeight); // R→L
                    }
                }
                return recorder.EndRecording();
            }
        }

        private SKPicture DrawPattern(SvgPatternPaint pattern, SKSize size, bool isOriginalImage)
        {
            using (var recorder = new SKPictureRecorder())
            using (var canvas = recorder.BeginRecording(SKRect.Create(size)))
            {
                // The layout transform is applied first, so the view-box mapping below works
                // inside it.
                canvas.Concat(pattern.LayoutTransform.Matrix.ToSKMatrix());

                if (pattern.ViewBox != null)
                {
                    if (pattern.Unit == SvgPaintUnit.ObjectBoundingBox)
                    {
                        var topLeft = pattern.ViewBox.TopLeft.ToSKPoint();
                        var scaleX = size.Width / (float)pattern.ViewBox.Width.PixelToSC();
                        var scaleY = size.Height / (float)pattern.ViewBox.Height.PixelToSC();
                        // Scales the view box to fill the tile and moves its top-left corner to
                        // the origin. A tile width of 100 against a converted view-box width of 50
                        // gives scale 2, and a left edge of 10 then shifts by -20.
                        canvas.Concat(SKMatrix.CreateScaleTranslation(scaleX, scaleY, -topLeft.X * scaleX, -topLeft.Y * scaleY));
                    }
                    else if (pattern.Unit == SvgPaintUnit.UserSpaceOnUse ||
                             pattern.Unit == SvgPaintUnit.ApplicationSpace)
                    {
                        var topLeft = pattern.ViewBox.TopLeft.ToSKPoint();
                        canvas.Concat(SKMatrix.CreateTranslation(-topLeft.X, -topLeft.Y));
                    }
                }

                foreach (var child in pattern.Children)
                {
                    if (child is SvgPathData)
                    {
                        var data = (SvgPathData)child;

                        var geometry = Skia.Util.ToSkiaPathGeometry(data.Segments, 0);

                        // The stroke is drawn before the fill, so the fill covers the inner half
                        // of the stroke.
                        if (data.StrokeThickness != 0)
                        {
                            // For Satin and Feston with patterns, this draws this shape's own path
                            // (mShape), not the child's geometry, tiled with stitch bitmaps at the
                            // child's stroke width.
                            if (StitchPatterns != null && (SewType == SewType.Satin ||
                                                           SewType == SewType.Feston))
                            {
                                var geo = mShape.ToPathGeometry().GetFlattened(5);
                                DrawPathWithImagePattern(canvas, geo, StitchPatterns, data.StrokeThickness);
                            }
                            else
                            {
                                using (var stroke = new SKPaint
                                {
                                    Style = SKPaintStyle.Stroke,
                                    IsAntialias = true,
                                    StrokeWidth = (float)data.StrokeThickness,
                                    Color = new SKColor((uint)data.Stroke.Color)
                                })
                                {
                                    canvas.DrawPath(geometry, stroke);
                                }
                            }
                        }

                        if (data.Opacity != 255)
                        {
                            // Changes the alpha on the child's own ColorPaint object before its
                            // Color is read below.
                            var grd = data.Fill as ColorPaint;
                            grd?.ChangeAlpha(Convert.ToByte(data.Opacity));
                        }

                        using (var fill = new SKPaint
                        {
                            Style = SKPaintStyle.Fill,
                            IsAntialias = true,
                            Color = new SKColor((uint)data.Fill.Color)
                        })
                        {
                            canvas.DrawPath(geometry, fill);
                        }
                    }
                    else if (child is SvgImageData)
                    {
                        var data = (SvgImageData)child;

                        var base64 = data.Base64Image;
                        var image = ImageShape.FromBase64(ref base64);
                        // Scales the image from its natural size to the child's width and height,
                        // then appends the child's transform, in that order.
                        image.AffineTransform =
                            image.AffineTransform.PostConcat(
                                SKMatrix.CreateScale((float)(data.Width / image.ImageSize.Width),
                                (float)(data.Height / image.ImageSize.Height)));
                        // The encoded modified image is computed once and stored on the child
                        // data, so later draws skip the encoding.
                        if (string.IsNullOrEmpty(data.Base64ImageModify))
                        {
                            data.Base64ImageModify = Convert.ToBase64String(
                            image.ImageModify.Encode().ToArray());
                        }
                        image.AffineTransform =
                            image.AffineTransform.PostConcat(data.Transform.ToSKMatrix());

                        image.UpdateOriginalSKMatrix(image.AffineTransform);
                        image.Effect = data.Effect;
                        image.Draw(canvas, isOriginalImage, null);
                    }
                }

                return recorder.EndRecording();
            }
        }

        /// <summary>
        /// The tint comes from StrokeColor. Each segment is drawn as a straight run from its start
        /// to its end. Satin wider than 35 becomes a zigzag, and everything else becomes a straight
        /// band.
        /// </summary>
        private void DrawPathWithImagePattern(SKCanvas canvas, PathSegmentCollections geometry,
            IList<SKBitmap> stitchPatterns, float lineWidth)
        {
            var colored = GetColoredStitchPatterns((SKColor)(uint)StrokeColor, stitchPatterns);
            foreach (var figure in geometry.Figures)
            {
                foreach (var x in figure.Items)
                {
                    if (SewType == SewType.Satin && lineWidth > 35)
                        DrawSatinWithImage(canvas, colored, x.StartPoint.ToSKPoint(),
                            ((IPathSegment)x).EndPoint.ToSKPoint(), lineWidth);
                    else
                        DrawLineWithImage(canvas, colored, x.StartPoint.ToSKPoint(),
                            ((IPathSegment)x).EndPoint.ToSKPoint(), lineWidth);
                }
            }
        }

        /// <summary>
        /// Tiles the last bitmap along the line in bands 57 high, centred on the line, and
        /// stretches the bitmap's full height to fit. Each piece is one bitmap width long, and the
        /// final piece is cropped. With length 250 and width 100, pieces start at 0 and 100, and
        /// the piece at 200 is cut to 50. A zero-length line draws nothing.
        /// </summary>
        private void DrawLineWithImage(SKCanvas canvas,
            IList<SKBitmap> stitchPatterns, SKPoint start, SKPoint end, float lineWidth)
        {
            var angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);
            var length = SKPoint.Distance(start, end);

            var bitmap = stitchPatterns.Last();
            var size = new SKSize((float)bitmap.Width, (float)57);
            var step = 0f;
            while (step < length)
            {
                var save = canvas.Save();
                canvas.Translate(start.X, start.Y);
                canvas.RotateRadians(angle);
                canvas.Translate(step, -size.Height / 2);
                var width = size.Width;
                if (step >= length - size.Width)
                {
                    width = length - step;
                    // Setting step to the full length ends the loop after the cropped piece.
                    step = length;
                }

                canvas.DrawBitmap(bitmap, new SKRect(0, 0, width, bitmap.Height), new SKRect(0, 0, width, size.Height));
                canvas.RestoreToCount(save);
                step += size.Width;
            }
        }

        /// <summary>
        /// Draws a zigzag across a band lineWidth wide, in the segment's rotated frame. Every 50
        /// units it draws one diagonal from the top edge to the bottom edge and one back. The last
        /// zigzag can reach up to 49 units past the segment's end: length 120 draws zigzags
        /// starting at 0, 50 and 100, and the last one reaches 150.
        /// </summary>
        private void DrawSatinWithImage(SKCanvas canvas,
            IList<SKBitmap> stitchPatterns, SKPoint start, SKPoint end, float lineWidth)
        {
            var angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);
            var length = SKPoint.Distance(start, end);
            var save = canvas.Save();
            canvas.Translate(start.X, start.Y);
            canvas.RotateRadians(angle);
            for (var step = 0f; step < length; step += 50)
            {
                DrawLineWithImage(canvas, stitchPatterns, new SKPoint(step, -lineWidth / 2),
                    new SKPoint(step + 25, lineWidth / 2), 20);
                DrawLineWithImage(canvas, stitchPatterns, new SKPoint(step + 25, lineWidth / 2),
                    new SKPoint(step + 50, -lineWidth / 2), 20);
            }

            // Each nested DrawLineWithImage restores its own state, so this restore undoes only
            // this method's translate and rotate.
            canvas.RestoreToCount(save);
        }
    }
}
