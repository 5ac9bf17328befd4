/*
 * Text objects and font data for drawing glyphs. TextPath holds a string with its font settings
 * and, once built, its glyph outlines and owning free form. FontStyle and FontWeight wrap the
 * SkiaSharp slant and an integer weight, and can also be made from Mac style values and weights.
 * GlyphCollection turns the SVG path data and advance of each glyph into positioned outlines for
 * one line of text. TextCommonSetting exposes one shared pen setting through Instance.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using SkiaSharp;

namespace ScanCanvas.Text
{
    /// <summary>
    /// A text with its font settings, and its glyph outlines once made.
    /// </summary>
    public class TextPath
    {
        public string Text { get; }
        public string FontName { get; set; }
        public FontStyle FontStyle { get; }
        public FontWeight FontWeight { get; }
        public double FontSize { get; set; }
        public double LetterSpacing { get; }
        public string FontFaceName { get; }
        public double ScaleX { get; }
        public double ScaleY { get; }
        public GlyphCollection Glyphs { get; set; }
        public BaseFreeForm Owner { get; set; }
        public string EmbTextThreadColor { get; set; }

        /// <summary>
        /// A null fontName is kept as an empty string; Glyphs and Owner stay null until they are
        /// assigned after construction.
        /// </summary>
        public TextPath(string text, string fontName, SKFontStyleSlant winStyle, WinFontWeight winWeight, double fontSize, double letterSpacing,
            string macFontName, int macStyle, int macWeight, double scaleX, double scaleY, string fontFaceName)
        {
            Text = text;
            FontName = fontName ?? "";
            FontStyle = new FontStyle(winStyle);
            FontWeight = new FontWeight(winWeight);
            FontSize = fontSize;
            LetterSpacing = letterSpacing;
            ScaleX = scaleX;
            ScaleY = scaleY;
            FontFaceName = fontFaceName;
        }
    }

    /// <summary>
    /// FromMac tests the value 2 in the Mac style: style 3 gives Italic and style 1 gives Upright.
    /// </summary>
    public class FontStyle
    {
        public SKFontStyleSlant WinFontStyle { get; }

        public FontStyle(SKFontStyleSlant style)
        {
            WinFontStyle = style;
        }

        /// <summary>
        /// Bit 2 of a Mac style is italic.
        /// </summary>
        public static FontStyle FromMac(int style) => new FontStyle((style & 2) != 0 ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
    }

    public enum MacFontWeights
    {
        Normal = 400
    }

    public struct WinFontWeight
    {
        private readonly int weight;

        public WinFontWeight(int weight)
        {
            this.weight = weight;
        }

        public int ToOpenTypeWeight() => weight;
    }

    public class FontWeight
    {
        public WinFontWeight WinFontWeight { get; }

        public FontWeight(WinFontWeight weight)
        {
            WinFontWeight = weight;
        }

        /// <summary>
        /// A Mac weight is used as its numeric value, so Normal becomes weight 400.
        /// </summary>
        public static FontWeight FromMac(MacFontWeights weight) => new FontWeight(new WinFontWeight((int)weight));
    }

    public class GlyphInfo
    {
        public string PathData { get; }
        public float Advance { get; }

        public GlyphInfo(string svgPathData, float advance)
        {
            PathData = svgPathData;
            Advance = advance;
        }

        /// <summary>
        /// A glyph with null or empty path data, such as a space, draws nothing but still has an
        /// advance.
        /// </summary>
        public bool IsEmpty() => string.IsNullOrEmpty(PathData);
    }

    /// <summary>
    /// Glyph outlines set side by side on the baseline, the first ascent below the top.
    /// </summary>
    public class GlyphCollection
    {
        public TextPath TextPath { get; }
        public IList<PathSegmentCollections> Figures { get; } = new List<PathSegmentCollections>();

        /// <summary>
        /// Outlines are laid left to right. With advances 10 and 12 and LetterSpacing 1, the glyphs
        /// start at x 0 and 11 and the pen ends at 24. Every outline is also moved down by ascent.
        /// </summary>
        public GlyphCollection(List<GlyphInfo> glyphs, float ascent, TextPath textPath)
        {
            TextPath = textPath;
            double x = 0;
            foreach (var glyph in glyphs)
            {
                // Empty glyphs add no figure, so Figures can hold fewer entries than there are
                // glyphs and the indexes do not line up.
                if (!glyph.IsEmpty())
                {
                    Figures.Add(SvgParser.ParsePathDataDAttr(glyph.PathData).TransformBy(Matrix.Create(1, 0, 0, 1, x, ascent)));
                }
                // Spacing is added after every glyph, including empty ones and the last; a null
                // textPath means no spacing.
                x += glyph.Advance + (textPath?.LetterSpacing ?? 0);
            }
        }
    }

    public class SVGText
    {
        public GlyphCollection Glyphs { get; set; }
        public DoublePoint Origin { get; set; }
        public string FontName { get; set; }
    }

    /// <summary>
    /// Font name mapping between platforms; names pass unchanged here.
    /// </summary>
    public class FontCompatibilityConverter
    {
    }

    public class TextCommonSetting
    {
        /// <summary>
        /// One shared instance, so its Pen is the same object for every caller.
        /// </summary>
        public static TextCommonSetting Instance { get; } = new TextCommonSetting();
        public PenSetting Pen { get; } = new PenSetting();
    }
}
