/*
 * Checks the geometry helpers behind the canvas. It covers unit conversion to SC (hundredths of a
 * millimetre), and parsing, printing and flattening of SVG path data. It also checks conversion
 * between SkiaSharp matrices and the library's Matrix.
 */
using ScanCanvas.Figure;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Geometry;
using ScanCanvas.Skia;
using SkiaSharp;
using Xunit;

namespace TelmeVo.Tests.ScanCanvas;

public class GeometryTests
{
    [Fact]
    public void UnitsConvertToHundredthsOfAMillimetre()
    {
        // 25.4 mm times 100 gives 2540 SC; the last argument is the number of decimal places
        // compared.
        Assert.Equal(2540, UnitConverter.MMToSC(25.4), 6);
        Assert.Equal(1500, UnitConverter.ToSC(1.5, UnitConverter.Unit.Cm), 6);
        // 96 pixels give 2540 SC, the same as one inch, so pixels are taken at 96 per inch.
        Assert.Equal(2540, UnitConverter.ToSC(96, UnitConverter.Unit.Pixel), 6);
        Assert.Equal(25.4, UnitConverter.FromSC(2540, UnitConverter.Unit.mm), 6);
        Assert.Equal(25.4, UnitConverter.PixelToMM(96), 6);
        // UnitPX values pass through unchanged.
        Assert.Equal(7, UnitConverter.ToSC(7, UnitConverter.Unit.UnitPX));
    }

    [Fact]
    public void PathDataReadsWritesAndFlattens()
    {
        // Two subpaths: a closed triangle, then a relative move to 10,10 once Z has returned the
        // pen to 0,0. That move starts an open cubic curve ending at 110,10.
        var shape = SvgParser.ParsePathDataDAttr("M0 0 L100 0 L100 50 Z m10 10 C10 110 110 110 110 10");
        Assert.Equal(2, shape.Count);
        Assert.True(shape.Figures[0].Closed);
        Assert.False(shape.Figures[1].Closed);
        var back = SvgParser.ParsePathDataDAttr(shape.ToString());
        Assert.Equal(shape.ToString(), back.ToString());

        // The curve's lowest point is 3/4 of its control height; flattening keeps it within tolerance.
        var curve = shape.Figures[1].GetFlattened(1);
        Assert.True(curve.Count > 5);
        Assert.All(curve.Items, s => Assert.IsType<LineSegment>(s));
        // At t = 0.5 the curve's y is 0.125*10 + 0.375*110 + 0.375*110 + 0.125*10 = 85, so the
        // flattened bottom must land between 84 and just over 85.
        Assert.InRange(curve.GetBounds().Bottom, 84, 85.001);
        Assert.InRange(back.Bounds.Bottom, 84, 85.001);
        Assert.Equal(0, back.Bounds.Left, 3);
    }

    [Fact]
    public void MatricesMapLikeSkia()
    {
        var sk = SKMatrix.CreateRotationDegrees(90).PostConcat(SKMatrix.CreateTranslation(5, 7));
        Matrix m = Util.ToMatrix(sk);
        var svg = m.ToString().Split(',').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        // Adding 0.0 turns any negative zero left by rounding into positive zero. The values come
        // in the order a, b, c, d, e, f: the 90 degree turn gives 0, 1, -1, 0, and the translation
        // gives 5, 7.
        Assert.Equal(new double[] { 0, 1, -1, 0, 5, 7 }, svg.Select(v => Math.Round(v, 6) + 0.0));
        // The matrix maps x, y to 5 - y, 7 + x. The 10 by 20 rectangle therefore spans x from -15
        // to 5 and y from 7 to 17, giving bounds -15, 7, 20, 10.
        var moved = PathSegmentCollections.FromRect(new(0, 0, 10, 20)).TransformBy(m).Bounds;
        Assert.Equal((-15, 7, 20, 10), (Math.Round(moved.X, 3), Math.Round(moved.Y, 3), Math.Round(moved.Width, 3), Math.Round(moved.Height, 3)));
        Assert.Equal(sk.MapPoint(3, 4), m.ToSKMatrix().MapPoint(3, 4));
    }
}
