/*
 * Turns SVG text into a tree of group, path and image data in canvas units (SC). ParseXml checks
 * the root element and derives a base scale and offset from width, height and viewBox. Walk then
 * recurses through the elements, carrying a composed matrix and an inherited Style. Each element's
 * own attributes are layered on with Style.With and its transform list is folded in with
 * Transform. Basic shapes become SKPaths through Shape and are turned into transformed geometry,
 * and colours pass through Rgb.Parse and Paint, which fold opacity into alpha.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg.Color;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Geometry;
using ScanCanvas.Skia;
using ScanCanvas.Structures;
using SkiaSharp;
using MathMatrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;

namespace ScanCanvas.Figure.Svg
{
    public class SvgImportConfig
    {
    }

    /// <summary>
    /// A g element: its paths, images and groups, back to front.
    /// </summary>
    public class SvgGroupData
    {
        public List<object> Children { get; } = new List<object>();

        /// <summary>
        /// Recurses depth-first and puts each nested group's own flattened children where the group
        /// stood, while groups themselves are dropped. For example, [A, group [B, C], D] yields A,
        /// B, C, D.
        /// </summary>
        internal IEnumerable<object> Flatten() => Children.SelectMany(c => c is SvgGroupData g ? g.Flatten() : new[] { c });
    }

    public class SvgParseResult
    {
        /// <summary>
        /// Left at its default, None, on success; ParseXml sets it only for unreadable text or a
        /// non-svg root, and Root then stays empty.
        /// </summary>
        public SvgBuildResult.SvgBuildError Error { get; internal set; }
        public SvgGroupData Root { get; } = new SvgGroupData();
        /// <summary>
        /// Every SvgPathData and SvgImageData, back to front.
        /// </summary>
        public IEnumerable<object> PathDataList => Root.Flatten();
    }

    /// <summary>
    /// Reads SVG text into path and image data in canvas units.
    /// </summary>
    public static class SvgParser
    {
        /// <summary>
        /// Presentation values passed down the element tree; the defaults are SVG's initial values
        /// (black fill, no stroke, width 1).
        /// </summary>
        private class Style
        {
            internal string Fill = "black", Stroke = "none", Display = "inline";
            internal double StrokeWidth = 1, Opacity = 1, FillOpacity = 1, StrokeOpacity = 1;

            internal Style With(XElement e)
            {
                // Works on a copy, so the parent's Style is untouched and siblings never see each
                // other's values.
                var s = (Style)MemberwiseClone();
                // Opacity is reset so that a group's opacity is not carried into its children;
                // only the element's own opacity attribute or style counts.
                s.Opacity = 1;
                // Keys are local names, so namespaced attributes are looked up by their plain
                // name.
                var props = e.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value.Trim());
                // Declarations from the style attribute are written after the attributes, so they
                // override a plain attribute of the same name. A declaration that does not split
                // into exactly two parts around a colon is skipped.
                foreach (var decl in (props.GetValueOrDefault("style") ?? "").Split(';'))
                {
                    var kv = decl.Split(':');
                    if (kv.Length == 2) props[kv[0].Trim()] = kv[1].Trim();
                }
                if (props.TryGetValue("fill", out var v)) s.Fill = v;
                if (props.TryGetValue("stroke", out v)) s.Stroke = v;
                if (props.TryGetValue("display", out v)) s.Display = v;
                // Number drops any unit, so "2px" and "2mm" both read as 2, and text with no
                // number reads as 0.
                if (props.TryGetValue("stroke-width", out v)) s.StrokeWidth = Number(v);
                if (props.TryGetValue("opacity", out v)) s.Opacity = Number(v);
                if (props.TryGetValue("fill-opacity", out v)) s.FillOpacity = Number(v);
                if (props.TryGetValue("stroke-opacity", out v)) s.StrokeOpacity = Number(v);
                return s;
            }
        }

        /// <summary>
        /// The geometry of an SVG path's d attribute.
        /// </summary>
        public static PathSegmentCollections ParsePathDataDAttr(string d)
        {
            // If parsing yields null, an empty path stands in, so bad path data gives empty
            // geometry. The native path is disposed once its geometry has been copied out.
            using var path = SKPath.ParseSvgPathData(d) ?? new SKPath();
            return path.ToPathGeometry();
        }

        /// <summary>
        /// Reads the document; its width and height, in their units, and its viewBox give the scale
        /// to canvas units (user units without them are pixels). With useViewBox the viewBox's
        /// origin goes to (0, 0).
        /// </summary>
        public static SvgParseResult ParseXml(string content, SvgImportConfig config, bool useViewBox = true)
        {
            var result = new SvgParseResult();
            XElement root;
            try
            {
                // Any XML parse exception is mapped to a null root, so malformed text reports
                // TagNotFound, the same as a document without a root.
                root = XDocument.Parse(content).Root;
            }
            catch (Exception)
            {
                root = null;
            }
            if (root == null)
            {
                result.Error = SvgBuildResult.SvgBuildError.TagNotFound;
                return result;
            }
            // Only the local name is compared, so an svg root with or without the SVG namespace
            // passes.
            if (root.Name.LocalName != "svg")
            {
                result.Error = SvgBuildResult.SvgBuildError.TagIsNotSvg;
                return result;
            }
            // The default scale is one CSS pixel per user unit: 25.4 / 96 mm, or about 26.46 SC.
            double px = 1.0.PixelToSC(), sx = px, sy = px, tx = 0, ty = 0;
            var viewBox = Numbers(Attr(root, "viewBox"));
            // The viewBox counts only with four numbers and a positive width and height; otherwise
            // user units stay pixels with no offset.
            if (viewBox.Length == 4 && viewBox[2] > 0 && viewBox[3] > 0)
            {
                var w = Attr(root, "width");
                var h = Attr(root, "height");
                // Both width and height must be given and neither may be a percentage; otherwise
                // the pixel scale stays even with a viewBox. For example, width="100mm" with
                // viewBox="0 0 200 100" gives 10000 SC / 200 = 50 SC per user unit.
                if (w != null && h != null && !w.EndsWith("%") && !h.EndsWith("%"))
                {
                    sx = SvgUnitConverter.ConvertFrom(w).ToSC() / viewBox[2];
                    sy = SvgUnitConverter.ConvertFrom(h).ToSC() / viewBox[3];
                }
                // The offset puts the viewBox's min-x and min-y at the origin; a min-x of 10 at 50
                // SC per unit gives tx = -500. Without useViewBox the scale still applies.
                if (useViewBox)
                {
                    tx = -viewBox[0] * sx;
                    ty = -viewBox[1] * sy;
                }
            }
            Walk(root, Matrix.Create(sx, 0, 0, sy, tx, ty), new Style(), result.Root);
            return result;
        }

        /// <summary>
        /// Depth-first over the children of parent; ctm maps this level's user coordinates to SC.
        /// </summary>
        private static void Walk(XElement parent, MathMatrix ctm, Style style, SvgGroupData group)
        {
            foreach (var e in parent.Elements())
            {
                var s = style.With(e);
                // In row-vector form the left factor applies first, so the element's own transform
                // acts before its ancestors', as SVG requires.
                var m = Transform(Attr(e, "transform")) * ctm;
                var name = e.Name.LocalName;
                // g and a become nested groups carrying the composed matrix and style. The
                // children of any other element are never visited.
                if (name == "g" || name == "a")
                {
                    var child = new SvgGroupData();
                    group.Children.Add(child);
                    Walk(e, m, s, child);
                }
                else if (name == "image")
                {
                    // Matching on the local name lets both href and xlink:href supply the image,
                    // and the first one found wins. For a data URI, only the part after the first
                    // comma is kept.
                    var href = e.Attributes().FirstOrDefault(a => a.Name.LocalName == "href")?.Value ?? "";
                    group.Children.Add(new SvgImageData
                    {
                        Base64Image = href.StartsWith("data:", StringComparison.Ordinal) ? href.Substring(href.IndexOf(',') + 1) : href,
                        Width = Number(Attr(e, "width")),
                        Height = Number(Attr(e, "height")),
                        Transform = Matrix.Create(1, 0, 0, 1, Number(Attr(e, "x")), Number(Attr(e, "y"))) * m,
                        Visible = s.Display != "none",
                    });
                }
                else
                {
                    // Unsupported elements give null and add nothing.
                    using var path = Shape(e);
                    if (path == null) continue;
                    // The square root of the determinant is the geometric mean of the axis scales,
                    // and it scales the stroke width. At the pixel scale, a width of 1 becomes
                    // about 26.46, stored as 26 SC; axis scales of 2 and 8 give 4.
                    var scale = Math.Sqrt(Math.Abs(m.Determinant()));
                    group.Children.Add(new SvgPathData
                    {
                        Segments = path.ToPathGeometry().TransformBy(m),
                        StrokeThickness = (long)Math.Round(s.StrokeWidth * scale),
                        Stroke = Paint(s.Stroke, s.StrokeOpacity * s.Opacity),
                        Fill = Paint(s.Fill, s.FillOpacity * s.Opacity),
                        Opacity = (int)Math.Round(s.Opacity * 255),
                        AdditionalInformation = string.Join(" ", e.Attributes().Where(a => a.Name.LocalName.StartsWith("x-bilemb-")).Select(a => $"{a.Name.LocalName}=\"{a.Value}\"")),
                        CutDraw = Enum.TryParse<CutDrawType>(Attr(e, "x-sc-cutdraw"), out var cut) ? cut : (CutDrawType?)null,
                        SewType = Enum.TryParse<SewType>(Attr(e, "x-sc-sewtype"), out var sew) ? sew : (SewType?)null,
                        Visible = s.Display != "none",
                    });
                }
            }
        }

        /// <summary>
        /// Builds the basic shapes in the element's user coordinates; a missing numeric attribute
        /// reads as 0.
        /// </summary>
        private static SKPath Shape(XElement e)
        {
            double A(string n) => Number(Attr(e, n));
            switch (e.Name.LocalName)
            {
                case "path":
                    return SKPath.ParseSvgPathData(Attr(e, "d") ?? "");
                case "rect":
                    var rect = SKRect.Create((float)A("x"), (float)A("y"), (float)A("width"), (float)A("height"));
                    var p = new SKPath();
                    // ry falls back to rx only when ry is absent, so rx="5" alone rounds both
                    // radii by 5; without rx the corners stay sharp.
                    p.AddRoundRect(rect, (float)A("rx"), (float)(Attr(e, "ry") != null ? A("ry") : A("rx")));
                    return p;
                case "circle":
                    p = new SKPath();
                    p.AddCircle((float)A("cx"), (float)A("cy"), (float)A("r"));
                    return p;
                case "ellipse":
                    p = new SKPath();
                    // The bounding box starts at the centre minus the radii; cx=10 with rx=4 gives
                    // left 6 and width 8.
                    p.AddOval(SKRect.Create((float)(A("cx") - A("rx")), (float)(A("cy") - A("ry")), (float)(2 * A("rx")), (float)(2 * A("ry"))));
                    return p;
                case "line":
                    p = new SKPath();
                    p.MoveTo((float)A("x1"), (float)A("y1"));
                    p.LineTo((float)A("x2"), (float)A("y2"));
                    return p;
                case "polyline":
                case "polygon":
                    var n = Numbers(Attr(e, "points"));
                    p = new SKPath();
                    // Points are taken in pairs, so an odd trailing number is dropped. A polygon
                    // is closed and a polyline is left open.
                    p.AddPoly(Enumerable.Range(0, n.Length / 2).Select(i => new SKPoint((float)n[2 * i], (float)n[2 * i + 1])).ToArray(), e.Name.LocalName == "polygon");
                    return p;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null when the colour cannot be read, for example "none" or a url reference. The
        /// colour's alpha is multiplied by the opacity while RGB is kept, so opaque red at 0.5 gets
        /// alpha round(127.5) = 128.
        /// </summary>
        private static IPaint Paint(string value, double opacity)
        {
            long argb = 0;
            if (!Rgb.Parse(value, ref argb)) return null;
            return new ColorPaint((argb & 0xFFFFFF) | ((long)Math.Round(((argb >> 24) & 0xFF) * opacity) << 24));
        }

        /// <summary>
        /// The product of an SVG transform list; its first item applies last.
        /// </summary>
        private static MathMatrix Transform(string value)
        {
            var result = Matrix.Identity.Value;
            // Each name(args) item is matched, and items with unknown names are skipped.
            foreach (Match t in Regex.Matches(value ?? "", @"(\w+)\s*\(([^)]*)\)"))
            {
                var a = Numbers(t.Groups[2].Value);
                // A missing argument takes its default: translate(5) has ty 0, and scale(2) sets
                // both axes to 2.
                double Arg(int i, double d) => a.Length > i ? a[i] : d;
                MathMatrix m;
                switch (t.Groups[1].Value)
                {
                    case "matrix": m = Matrix.Create(Arg(0, 1), Arg(1, 0), Arg(2, 0), Arg(3, 1), Arg(4, 0), Arg(5, 0)); break;
                    case "translate": m = Matrix.Create(1, 0, 0, 1, Arg(0, 0), Arg(1, 0)); break;
                    case "scale": m = Matrix.Create(Arg(0, 1), 0, 0, Arg(1, Arg(0, 1)), 0, 0); break;
                    case "rotate":
                        var r = Matrix.Rotate(Angle.FromDegrees(Arg(0, 0))).Value;
                        // Moves the pivot (cx, cy) to the origin, rotates, then moves back; the
                        // left factor applies first.
                        m = Matrix.Create(1, 0, 0, 1, -Arg(1, 0), -Arg(2, 0)) * r * Matrix.Create(1, 0, 0, 1, Arg(1, 0), Arg(2, 0));
                        break;
                    case "skewX": m = Matrix.Create(1, 0, Math.Tan(Arg(0, 0) * Math.PI / 180), 1, 0, 0); break;
                    case "skewY": m = Matrix.Create(1, Math.Tan(Arg(0, 0) * Math.PI / 180), 0, 1, 0, 0); break;
                    default: continue;
                }
                // Each new item goes to the left of the product so far, so it applies before the
                // earlier items. For "translate(10) scale(2)", the point (1, 0) becomes (2, 0) and
                // then (12, 0).
                result = m * result;
            }
            return result;
        }

        /// <summary>
        /// Looks up the name with no namespace, so prefixed attributes are not found here.
        /// </summary>
        private static string Attr(XElement e, string name) => e.Attribute(name)?.Value;

        internal static double Number(string value) => SvgUnitConverter.ConvertFrom(value).Value;

        /// <summary>
        /// Picks out every number-like substring whatever the separators: "10,20 30" gives [10, 20,
        /// 30] and "-5-3" gives [-5, -3]; null gives an empty array.
        /// </summary>
        private static double[] Numbers(string value) =>
            Regex.Matches(value ?? "", @"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?").Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
    }

    /// <summary>
    /// What BuildFromSvg made: every free form, and the objects to add (groups and free forms).
    /// </summary>
    public class SvgBuildResult
    {
        /// <summary>
        /// None and NoErr mean success; ErrSVG is a root that is not svg, ErrUnKnownObj text that
        /// holds no element.
        /// </summary>
        public enum SvgBuildError
        {
            None,
            NoErr = None,
            TagNotFound,
            ErrUnKnownObj = TagNotFound,
            TagIsNotSvg,
            ErrSVG = TagIsNotSvg,
            ErrSVGPixel,
            ImageDataNotFindInSVG,
            ExsitUnuseFonts,
            EmptyUsedFonts
        }

        /// <summary>
        /// Starts as null, while ScanCanvasObjects starts as an empty array.
        /// </summary>
        public IFreeForm[] FreeForms { get; internal set; }
        public IScanCanvasObject[] ScanCanvasObjects { get; internal set; } = new IScanCanvasObject[0];
        public SvgBuildError Error { get; internal set; }
    }
}

namespace ScanCanvas.Figure.Svg.DataTypes
{
    public struct SvgUnit
    {
        public double Value { get; }
        public string Unit { get; }

        public SvgUnit(double value, string unit)
        {
            Value = value;
            Unit = unit;
        }

        /// <summary>
        /// The length in SC; user units and px are CSS pixels.
        /// </summary>
        public double ToSC()
        {
            // Unit names are matched case-sensitively; an empty unit, "px" and any other suffix
            // such as "%" or "em" read as pixels. "1in" becomes 25.4 mm, which is 2540 SC.
            switch (Unit)
            {
                case "mm": return UnitConverter.MMToSC(Value);
                case "cm": return UnitConverter.MMToSC(Value * 10);
                case "in": return UnitConverter.MMToSC(Value * 25.4);
                case "pt": return UnitConverter.MMToSC(Value * 25.4 / 72);
                default: return Value.PixelToSC();
            }
        }
    }

    public static class SvgUnitConverter
    {
        /// <summary>
        /// A length such as "12.5mm"; text without a number reads as 0.
        /// </summary>
        public static SvgUnit ConvertFrom(string text)
        {
            // Anchored at the start with leading spaces allowed; the unit takes only lowercase
            // letters or %, so " 12.5mm" gives (12.5, "mm") while "12.5MM" gives unit "".
            var m = Regex.Match(text ?? "", @"^\s*([-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?)\s*([a-z%]*)");
            return m.Success ? new SvgUnit(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), m.Groups[4].Value) : new SvgUnit(0, "");
        }
    }
}

namespace ScanCanvas.Figure.Svg.Color
{
    public static class Rgb
    {
        /// <summary>
        /// Reads #rgb, #rrggbb, rgb(r, g, b) or a colour name into an opaque ARGB value.
        /// </summary>
        public static bool Parse(string text, ref long argb)
        {
            // The forms are tried in order: rgb(), then colour names, then hex.
            text = text?.Trim() ?? "";
            var rgb = Regex.Match(text, @"^rgb\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*\)$");
            if (rgb.Success)
            {
                // For example, rgb(255, 0, 0) gives 0xFFFF0000.
                argb = 0xFF000000 | (long.Parse(rgb.Groups[1].Value) << 16) | (long.Parse(rgb.Groups[2].Value) << 8) | long.Parse(rgb.Groups[3].Value);
                return true;
            }
            // The name is looked up as a public static field of SKColors, ignoring case, so "red"
            // and "RED" both match; a name with no such field falls through to the hex check.
            var named = typeof(SKColors).GetField(text, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
            if (named != null)
            {
                // A named colour keeps the alpha of its SKColors field.
                argb = (uint)(SKColor)named.GetValue(null);
                return true;
            }
            // The length check admits only #rgb and #rrggbb, so hex forms that carry an alpha
            // digit are not parsed here.
            if (text.StartsWith("#") && (text.Length == 4 || text.Length == 7) && SKColor.TryParse(text, out var color))
            {
                argb = (uint)color;
                return true;
            }
            return false;
        }
    }
}
