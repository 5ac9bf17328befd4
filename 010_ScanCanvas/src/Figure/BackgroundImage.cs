/*
 * Supplies a background image's pixel size, decoding Source on first request and caching the width
 * and height for later calls.
 */
using ScanCanvas.Geometry;
using ScanCanvas.ImageTrace;
using ScanCanvas.Structures;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using ScanCanvas.Skia;

namespace ScanCanvas.Figure
{
    public class BackgroundImage : BackgroundImageBase
    {
        private DoubleSize? size;

        public BackgroundImage(byte[] imageData) : base(imageData)
        {

        }

        protected override DoubleSize GetSize()
        {
            // Once cached, later calls skip decoding entirely.
            if (size == null)
            {
                // The bitmap is only read for its size.
                using var bmp = SKBitmap.Decode(Source);
                size = new DoubleSize(bmp.Width, bmp.Height);
            }
            return size.Value;
        }

    }
}
