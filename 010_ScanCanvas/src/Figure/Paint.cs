using System.Collections.Generic;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure.Paint
{
    public interface IPaint
    {
        /// <summary>
        /// ARGB colour.
        /// </summary>
        long Color { get; }
    }

    public class ColorPaint : IPaint
    {
        public long Color { get; set; }

        public ColorPaint(long color)
        {
            Color = color;
        }

        public void ChangeAlpha(byte alpha)
        {
            Color = (Color & 0xFFFFFF) | ((long)alpha << 24);
        }
    }

    /// <summary>
    /// Fills a shape with an image figure, clipped to the shape.
    /// </summary>
    public class ImagePaint : IPaint
    {
        public IFigure Image { get; set; }
        public long Color => 0;
    }

    public class SvgGradientPaint : IPaint
    {
        public SvgGradient Gradient { get; set; }
        public long Color => Gradient?.Stops.Count > 0 ? Gradient.Stops[0].Color : 0;
    }

    public enum SvgPaintUnit
    {
        ObjectBoundingBox,
        ApplicationSpace,
        UserSpaceOnUse
    }

    /// <summary>
    /// A tile of paths and images repeated over the shape.
    /// </summary>
    public class SvgPatternPaint : IPaint
    {
        public long Color => 0;
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public SvgPaintUnit Unit { get; set; }
        public SvgTransformCollection LayoutTransform { get; set; } = new SvgTransformCollection();
        public SvgTransformCollection RenderTransform { get; set; } = new SvgTransformCollection();
        public Rect ViewBox { get; set; }
        /// <summary>
        /// SvgPathData and SvgImageData items.
        /// </summary>
        public IEnumerable<object> Children { get; set; } = new List<object>();
        public bool UseIndentityTransform { get; set; }
        public SvgImageData ImageData { get; set; }
    }

    public class SvgKaleidoscopePaint : SvgPatternPaint
    {
        /// <summary>
        /// Fraction of the tile size.
        /// </summary>
        public DoublePoint Location { get; set; }

        public IPaint ChangeSize(DoubleSize size)
        {
            var paint = (SvgKaleidoscopePaint)MemberwiseClone();
            paint.Width = size.W;
            paint.Height = size.H;
            return paint;
        }
    }
}

namespace ScanCanvas.Figure.Svg.DocumentStructure
{
    public class SvgGradientStop
    {
        public long Color { get; set; }
        public double Offset { get; set; }
    }

    public abstract class SvgGradient
    {
        public IList<SvgGradientStop> Stops { get; } = new List<SvgGradientStop>();
        public Paint.SvgPaintUnit Unit { get; set; }
        public SvgTransformCollection Transform { get; set; } = new SvgTransformCollection();
    }

    public class SvgLinearGradient : SvgGradient
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }

    public class SvgRadialGradient : SvgGradient
    {
        public double CircleX { get; set; }
        public double CircleY { get; set; }
        public double CircleR { get; set; }
        public double FocusX { get; set; }
        public double FocusY { get; set; }
        public double FocusR { get; set; }
        public bool HasFocus { get; set; }
    }
}

namespace ScanCanvas.Figure.Svg.Transforms
{
    public class SvgTransformCollection
    {
        public MathNet.Numerics.LinearAlgebra.Matrix<double> Matrix { get; set; } = Geometry.Matrix.Identity.Value;
    }
}

namespace ScanCanvas.Figure.Svg.PathData
{
    /// <summary>
    /// A path read from SVG, in canvas units.
    /// </summary>
    public class SvgPathData
    {
        public PathSegmentCollections Segments { get; set; }
        /// <summary>
        /// The element's x-bilemb-* attributes as space-separated key="value" pairs.
        /// </summary>
        public string AdditionalInformation { get; set; }
        public long StrokeThickness { get; set; }
        public Paint.IPaint Stroke { get; set; }
        public Paint.IPaint Fill { get; set; }
        /// <summary>
        /// 0 to 255; 255 is opaque.
        /// </summary>
        public int Opacity { get; set; } = 255;
        public LineProperty.CutDrawType? CutDraw { get; set; }
        public LineProperty.SewType? SewType { get; set; }
        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// An image read from SVG: its data, size and placement in canvas units.
    /// </summary>
    public class SvgImageData
    {
        public string Base64Image { get; set; }
        public string Base64ImageModify { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public MathNet.Numerics.LinearAlgebra.Matrix<double> Transform { get; set; } = Geometry.Matrix.Identity.Value;
        public string Effect { get; set; }
        public bool Visible { get; set; } = true;
    }
}
