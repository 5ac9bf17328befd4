using ScanCanvas.Skia;
using SkiaSharp;

namespace ScanCanvas.Figure.Svg
{
    /// <summary>
    /// Reads SVG text into path and image data in canvas units.
    /// </summary>
    public static class SvgParser
    {
        /// <summary>
        /// The geometry of an SVG path's d attribute.
        /// </summary>
        public static PathSegmentCollections ParsePathDataDAttr(string d)
        {
            using var path = SKPath.ParseSvgPathData(d) ?? new SKPath();
            return path.ToPathGeometry();
        }
    }
}
