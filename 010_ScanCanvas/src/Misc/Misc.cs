using System;
using SkiaSharp;

namespace ScanCanvas.Misc
{
    public static class Utils
    {
        public static bool IsEqual(double a, double b, double epsilon = 1e-9) => Math.Abs(a - b) <= epsilon;
    }

    public struct ArgbColor
    {
        private readonly uint argb;

        public ArgbColor(uint argb)
        {
            this.argb = argb;
        }

        public long ToArgb() => argb;
    }

    public static class ColorTranslator
    {
        /// <summary>
        /// Reads an HTML colour (#rgb, #rrggbb or #aarrggbb); anything else gives defaultArgb.
        /// </summary>
        public static ArgbColor FromHtml(string html, uint defaultArgb, bool throwOnError)
        {
            if (SKColor.TryParse(html?.Trim() ?? "", out var color))
            {
                return new ArgbColor((uint)color);
            }
            if (throwOnError)
            {
                throw new FormatException(html);
            }
            return new ArgbColor(defaultArgb);
        }
    }
}
