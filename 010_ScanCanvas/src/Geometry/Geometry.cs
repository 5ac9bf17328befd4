using System;
using System.Globalization;
using System.Linq;
using ScanCanvas.Structures;
using MathMatrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;

namespace ScanCanvas.Geometry
{
    /// <summary>
    /// The canvas unit (SC) is 1/100 mm. Screen and SVG pixels are CSS pixels, 96 per inch.
    /// </summary>
    public static class UnitConverter
    {
        public enum Unit
        {
            SC,
            /// <summary>
            /// A canvas unit, as the view models pass deltas already converted to SC.
            /// </summary>
            UnitPX = SC,
            MM,
            mm = MM,
            Cm,
            Pixel
        }

        public class UnitVec2
        {
        }

        private const double MMPerPixel = 25.4 / 96;

        public static double MMToSC(double mm) => mm * 100;

        public static double SCToMM(double sc) => sc / 100;

        public static double MMToInch(double mm) => mm / 25.4;

        public static double PixelToMM(double px) => px * MMPerPixel;

        public static double PixelToSC(this double px) => MMToSC(px * MMPerPixel);

        public static double ToSC(double value, Unit unit)
        {
            switch (unit)
            {
                case Unit.MM: return MMToSC(value);
                case Unit.Cm: return MMToSC(value * 10);
                case Unit.Pixel: return value.PixelToSC();
                default: return value;
            }
        }

        public static double FromSC(double value, Unit unit) => value / ToSC(1, unit);
    }

    /// <summary>
    /// Affine matrix in row-vector form: Value is [[a, b, 0], [c, d, 0], [e, f, 1]], so x' = a x + c y + e
    /// and y' = b x + d y + f, as SVG's matrix(a b c d e f). A product applies its left factor first.
    /// </summary>
    public struct Matrix
    {
        public MathMatrix Value { get; }

        public Matrix(MathMatrix value)
        {
            Value = value;
        }

        public static implicit operator Matrix(MathMatrix value) => new Matrix(value);

        public static MathMatrix Create(double a, double b, double c, double d, double e, double f) =>
            MathMatrix.Build.DenseOfArray(new[,] { { a, b, 0 }, { c, d, 0 }, { e, f, 1 } });

        public static Matrix Identity => new Matrix(MathMatrix.Build.DenseIdentity(3));

        /// <summary>
        /// Rotation angle in radians.
        /// </summary>
        public double Rotation => Math.Atan2(Value[0, 1], Value[0, 0]);

        public static Matrix Rotate(Angle angle)
        {
            var r = angle.Degrees * Math.PI / 180;
            return Create(Math.Cos(r), Math.Sin(r), -Math.Sin(r), Math.Cos(r), 0, 0);
        }

        public DoublePoint Transform(DoublePoint p) =>
            new DoublePoint(p.X * Value[0, 0] + p.Y * Value[1, 0] + Value[2, 0], p.X * Value[0, 1] + p.Y * Value[1, 1] + Value[2, 1]);

        /// <summary>
        /// The bounds of the rectangle's transformed corners.
        /// </summary>
        public static Rect TransformBy(Rect rect, Matrix m)
        {
            var pts = new[] { rect.TopLeft, rect.TopRight, rect.BottomLeft, rect.BottomRight }.Select(m.Transform).ToArray();
            return new Rect(new DoublePoint(pts.Min(p => p.X), pts.Min(p => p.Y)), new DoublePoint(pts.Max(p => p.X), pts.Max(p => p.Y)));
        }

        public override string ToString() => string.Join(",",
            new[] { Value[0, 0], Value[0, 1], Value[1, 0], Value[1, 1], Value[2, 0], Value[2, 1] }.Select(v => v.ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Matrices applied one after the other; Value is their product.
    /// </summary>
    public class MatrixGroup
    {
        public MathMatrix Value { get; }

        public MatrixGroup(MathMatrix[] matrices)
        {
            Value = matrices.Aggregate(Matrix.Identity.Value, (acc, m) => acc * m);
        }
    }

    public class Transform
    {
        public MathMatrix Matrix { get; }

        public Transform() : this(Geometry.Matrix.Identity.Value) { }

        public Transform(MathMatrix matrix)
        {
            Matrix = matrix;
        }
    }

    public struct Angle
    {
        public double Degrees { get; }

        private Angle(double degrees)
        {
            Degrees = degrees;
        }

        public static Angle FromRadians(double radians) => new Angle(radians * 180 / Math.PI);

        public static Angle FromDegrees(double degrees) => new Angle(degrees);

        public static Angle operator -(Angle a) => new Angle(-a.Degrees);
    }

    public struct Point2D
    {
        public double X { get; }
        public double Y { get; }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double DistanceTo(Point2D p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));
    }

    public enum FillRule
    {
        NonZero,
        EvenOdd
    }
}
