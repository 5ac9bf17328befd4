/*
 * Small helpers: a tolerance comparison for doubles and an HTML colour reader built on SkiaSharp's
 * parser.
 */
using System;
using SkiaSharp;

namespace ScanCanvas.Misc
{
    public static class Utils
    {
        /// <summary>
        /// Example: 0.1 + 0.2 and 0.3 compare equal within the default tolerance.
        /// </summary>
        public static bool IsEqual(double a, double b, double epsilon = 1e-9) => Math.Abs(a - b) <= epsilon;
    }

    public static class ColorTranslator
    {
        /// <summary>
        /// Reads an HTML colour (#rgb, #rrggbb or #aarrggbb); anything else gives defaultArgb.
        /// </summary>
        public static System.Drawing.Color FromHtml(string html, uint defaultArgb, bool throwOnError)
        {
            if (SKColor.TryParse(html?.Trim() ?? "", out var color))
            {
                // SKColor packs ARGB into a uint, which is reinterpreted as an int for FromArgb.
                return System.Drawing.Color.FromArgb((int)(uint)color);
            }
            if (throwOnError)
            {
                throw new FormatException(html);
            }
            return System.Drawing.Color.FromArgb((int)defaultArgb);
        }
    }
}
