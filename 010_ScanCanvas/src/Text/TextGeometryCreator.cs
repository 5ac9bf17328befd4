/*
 * Turns a TextPath's text into per-glyph SVG path data with advance widths. Ordinary text is split
 * into runs of consecutive code points that share a font family, using system fallback for
 * characters the chosen font lacks, and each run is shaped with HarfBuzz. A font name carrying
 * embroidery parameters is instead sent to the GetEmbFontWithFontHeight generator, and its SVG is
 * parsed into glyphs. CreateGeometryString is the entry point, and it may rewrite the TextPath's
 * font name, font size and thread colour.
 */
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SkiaSharp;
using SkiaSharp.HarfBuzz;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;

namespace ScanCanvas.Text
{
    public class TextGeometryCreator : ScanCanvas.ITextGeometryCreator
    {
        /// <summary>
        /// One stretch of text drawn with a single font.
        /// </summary>
        private class SKRun
        {
            private readonly SKFont Font;
            private readonly string Text;

            public SKRun(SKFont font, string text)
            {
                Font = font;
                Text = text;
            }

            /// <summary>
            /// A space is shaped after the text so the last real glyph also has a following
            /// position. Each advance is the next glyph's X minus its own: positions 0, 12 and 20
            /// for "ab " give widths 12 and 8. The shaped codepoints are glyph IDs, and glyphs
            /// without an outline get an empty path.
            /// </summary>
            public IEnumerable<GlyphInfo> GeteGlyphAndWidths()
            {
                using var shaper = new SKShaper(Font.Typeface);
                const int extraChar = 1;
                using var paint = new SKPaint(Font);
                var result = shaper.Shape(Text + " ", paint);

                var pathes = result.Codepoints
                    .Take(result.Codepoints.Length - extraChar)
                    .Select(g => Font.GetGlyphPath((ushort)g) ?? new SKPath());

                var advances = result.Points.Select(p => p.X).ToList();
                var characterAdvances =
                    advances.Skip(1).Zip(
                    advances.Take(result.Codepoints.Length - extraChar),
                    (l, r) => l - r);

                return pathes.Zip(characterAdvances, (path, advance) =>
                    new GlyphInfo(path.ToSvgPathData(), advance));
            }

            /// <summary>
            /// Starts a new run whenever the family name changes, so "ab漢c" with a fallback font
            /// for the ideograph yields three runs; empty input yields none.
            /// </summary>
            public static IEnumerable<SKRun> CreateSKRuns(IEnumerable<(SKFont font, int c)> fontMap)
            {
                SKFont currentFont = null;
                var chars = new List<int>();

                foreach (var (font, c) in fontMap)
                {
                    if (currentFont?.Typeface?.FamilyName != font.Typeface.FamilyName)
                    {
                        if (chars.Count > 0 && currentFont != null) yield return new SKRun(currentFont, ConvertFromUtf32(chars));
                        currentFont = font;
                        chars.Clear();
                    }
                    chars.Add(c);
                }
                if (chars.Count > 0 && currentFont != null) yield return new SKRun(currentFont, ConvertFromUtf32(chars));
            }
        }

        public string GeometryFontName { get; private set; }
        /// <summary>
        /// Embroidery generator taking least height, text, max height, least width, max width, a
        /// width in millimetres and spacing; it returns SVG plus the font size it chose. It is
        /// called without a null check, so it must be assigned before any embroidery-font text is
        /// built.
        /// </summary>
        public static Func<int, string, int , int, int , double, double, (string embSVG, int maxFontSize)> GetEmbFontWithFontHeight = null;
        public GlyphCollection CreateGeometryString(TextPath textPath, string sysFontName)
        {
            // Surrounding single quotes are stripped and written back into textPath, so later
            // reads see the trimmed name.
            textPath.FontName = textPath.FontName.Trim(new char[] { '\'' });
            if (string.IsNullOrEmpty(textPath.Text))
            {
                return null;
            }

            var sFont = SKFontInfo.ToSKFont(textPath);
            GeometryFontName = textPath.FontName;
            var geometries = GetGeometry(sFont, textPath);
            //거리측정 텍스트에 빈 공간 입력시 폰트 경로가 없어서 PathFigureMark가 없는 경우가 발생, 거리 측정 실패, PathFigureMark가 없어서 거리 계산에 실패 -> GetlyphCollection가 비어있는 경우, null 반환
            if (geometries.All(g => g.IsEmpty()))
            {
                return null;
            }

            // Skia reports ascent as a negative offset above the baseline, so negating it gives a
            // positive ascent height.
            return new GlyphCollection(geometries, -sFont.Metrics.Ascent ,textPath);
        }
        List<GlyphInfo> GetGeometry(SKFont font, TextPath textPath)
        {
            var fontItems = textPath.FontName.Split(',');
            // A font name with four or more comma-separated fields is read as embroidery-font
            // parameters; when there are none or the generator returns no paths, ordinary font
            // outlines are used.
            if(textPath?.Owner?.LineProp?.CutDraw == ScanCanvas.Figure.LineProperty.CutDrawType.EMBFONT || fontItems.Length >= 4)
            {
                var embGeo = fontItems.Length >= 4 ? GetEmbFontGeometry(textPath) : new List<GlyphInfo>();
                if(embGeo.Count == 0)
                {
                    return GetSKFontRun(font, textPath.Text).SelectMany(run => run.GeteGlyphAndWidths()).ToList();
                }
                return embGeo;
            }
            return GetSKFontRun(font, textPath.Text).SelectMany(run => run.GeteGlyphAndWidths()).ToList();
        }
        List<GlyphInfo> GetEmbFontGeometry(TextPath textPath)
        {
            // Unparseable fields become 0. For example, "10,30,5,50,1.5" gives least height 10,
            // max height 30, least width 5, max width 50 and spacing 1.5; with only four fields,
            // spacing stays 0.
            var numbers = textPath.FontName.Split(',').Select(e => double.TryParse(e, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : 0).ToList();
            var leastHeight = (int)numbers[0]; var maxHeight = (int)numbers[1]; var leastWidth = (int)numbers[2]; var maxWidth = (int)numbers[3];
            double spacing = 0;
            if(numbers.Count > 4)
            {
                spacing = numbers[4];
            }


            // The width argument is the sibling non-text free form chosen by SingleValue,
            // converted to millimetres, or 0 when there is none or no owner.
            var (embSVG, maxFontSize) = GetEmbFontWithFontHeight(leastHeight, textPath.Text, maxHeight, leastWidth, maxWidth, ScanCanvas.Geometry.UnitConverter.SCToMM(textPath.Owner?.Parent?.Items.Items.OfType<Figure.BaseFreeForm>().SingleValue(f => f.IsTextObject == false)?.Width ?? 0), spacing);
            // The generator's chosen size replaces the TextPath's font size.
            textPath.FontSize = maxFontSize;
            var svgParseResult = SvgParser.ParseXml(embSVG, null);
            var embPathDatas = new List<SKPath>();
            foreach (var pathData in svgParseResult.PathDataList)
            {
                var abstractData = pathData as SvgPathData;
                if (abstractData != null)
                {
                    // Every path element overwrites the colour, so the last element's information
                    // is what remains.
                    textPath.EmbTextThreadColor = (abstractData).AdditionalInformation;
                    if(textPath.Owner != null)
                    {
                        textPath.Owner.AdditionalInformation = (abstractData).AdditionalInformation;
                    }
                    
                    var embPath = SKPath.ParseSvgPathData(abstractData.Segments.ToString());
                    embPathDatas.Add(embPath);
                }
            }

            // Advances are 0 because the generated SVG already positions each path.
            return embPathDatas.Select(path => new GlyphInfo(path.ToSvgPathData(), 0)).ToList();
        }
        IEnumerable<SKRun> GetSKFontRun(SKFont font, string text)
        {
            // Each code point keeps the requested font when that font has the glyph; otherwise it
            // takes the system's matching fallback at the same size, or the requested font if
            // nothing matches.
            var fontMap = ConvertToUtf32(text).Select(c => (GetMatchFont(font, c), c));
            return SKRun.CreateSKRuns(fontMap);
        }

        static IEnumerable<int> ConvertToUtf32(string s)
        {
            // Walks text elements, so a surrogate pair becomes one code point. Only the first code
            // point of each element is kept, so "e" followed by a combining accent yields just
            // "e".
            var textElements = StringInfo.GetTextElementEnumerator(s);
            
            while (textElements.MoveNext())
            {
                yield return Char.ConvertToUtf32(textElements.GetTextElement(), 0);
            }
        }
        static string ConvertFromUtf32(IEnumerable<int> chars)
        {
            return string.Concat(chars.Select(Char.ConvertFromUtf32));
        }
        static SKFont GetMatchFont(SKFont font, int c)
        {
            if (font.ContainsGlyph(c)) return font;

            return SKFontManager.Default.MatchCharacter(c)?.ToFont(font.Size) ?? font;
        }
    }
}
