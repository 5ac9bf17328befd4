/*
 * Holds a font request (family name, weight, slant and size) and turns it into a SkiaSharp font.
 * The name is resolved through the global font map to an installed family or a font file, with the
 * default family as a fallback. Static helpers build the request from a TextPath, read it back
 * from an SKFont, and test for bold or italic.
 */
using System;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace ScanCanvas.Text
{
    public class SKFontInfo
    {
        public string Name { get; }
        public SKFontStyleWeight Weight { get; }
        public SKFontStyleSlant Style { get; }
        public float Size { get; }

        public SKFontInfo(string name, SKFontStyleWeight weight, SKFontStyleSlant style, float size)
        {
            Name = name;
            Weight = weight;
            Style = style;
            Size = size;
        }
        /// <summary>
        /// When the map yields an existing file, the installed family is used only if Skia resolves
        /// exactly that family name, compared case-sensitively; otherwise the file itself is
        /// loaded. Unmapped names and any load failure both give the default family with the
        /// requested weight and slant.
        /// </summary>
        public SKFont ToSKFont()
        {
            if (GetFontPathFromFontMaps(Name, out var fontPath, out var formatedName))
            {
                try {
                    var typeface = SKTypeface.FromFamilyName(formatedName, Weight, SKFontStyleWidth.Normal, Style);
                    return typeface != null && typeface.FamilyName.Equals(formatedName) ?
                        typeface.ToFont(Size) : SKTypeface.FromFile(fontPath).ToFont(Size);
                }
                catch (Exception)
                {
                    // if exception case -> return: default font
                    return SKTypeface.FromFamilyName(SKTypeface.Default.FamilyName,Weight,SKFontStyleWidth.Normal,Style).ToFont(Size);
                }
            }
            return SKTypeface.FromFamilyName(SKTypeface.Default.FamilyName,Weight,SKFontStyleWidth.Normal,Style).ToFont(Size);
        }

        public static SKFont ToSKFont(TextPath textPath)
        {
            return new SKFontInfo(
                textPath.FontName, (SKFontStyleWeight)textPath.FontWeight.WinFontWeight.ToOpenTypeWeight(),
                textPath.FontStyle.WinFontStyle, // SKFontInfo.Style and textPath.FontStyle.WinFontStyle is same enumerable.
                (float)textPath.FontSize
                ).ToSKFont();
        }

        public static bool IsFontBold(SKFont font)
        {
            // OpenType weight 400 is regular, so anything heavier, such as 500 medium, counts as
            // bold.
            return font.Typeface.FontWeight > 400;
        }

        public static bool IsFontItalic(SKFont font)
        {
            return font.Typeface.FontSlant == SKFontStyleSlant.Italic;
        }

        public static SKFontInfo FromSKFont(SKFont font)
        {
            var fontName = font.Typeface.FamilyName;
            var fontWeight = font.Typeface.FontWeight;
            var fontStyle = font.Typeface.FontSlant;
            var size = font.Size;
            return new SKFontInfo(fontName, (SKFontStyleWeight)fontWeight, fontStyle, size);
        }
        /// <summary>
        /// Matches map keys while ignoring spaces and case, so "My Font" finds "myfont". Returns
        /// true only when a key matched and its file exists on disk; with no map, both outputs are
        /// null.
        /// </summary>
        private bool GetFontPathFromFontMaps(string name, out string fontPath, out string formatedName)
        {
                var font = ScanCanvas.Global.FontMaps?.FirstOrDefault(e => e.Key.Replace(" ", "").Equals(name.Replace(" ", ""), StringComparison.OrdinalIgnoreCase));
                formatedName = font?.Key;
                fontPath = font?.Value;
                // check file existence
                return formatedName != null && fontPath != null && File.Exists(fontPath);
            }
    }
}
