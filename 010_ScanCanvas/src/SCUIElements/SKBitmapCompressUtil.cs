/*
 * Decodes a Base64 image and re-encodes it as PNG, shrinking it so its chosen side is about 720
 * pixels when either side reaches 720, and returns the bytes with the divisor used.
 */
using System;
using System.IO;
using SkiaSharp;

namespace ScanCanvas.SCUIElements
{
    public class SKBitmapCompressUtil
    {

        public static (byte[], float) CompressImage(string originalImageBase64)
        {
            var scale = 1f;
            try
            {
                using var memoryStream = new MemoryStream(Convert.FromBase64String(originalImageBase64));
                using var originalBitmap = SKBitmap.Decode(memoryStream);
                if (originalBitmap.Width < 720 && originalBitmap.Height < 720)
                {
                    using var data = originalBitmap.Encode(SKEncodedImageFormat.Png, 100);
                    return (data.ToArray(), scale);
                }
                scale = CalculateImageScale(originalBitmap.Width, originalBitmap.Height);
                // Example: 1440×900 gives a scale of 1440/720 = 2 and a 720×450 result.
                var newSize = new SKSizeI((int)Math.Ceiling(originalBitmap.Width / scale),
                    (int)Math.Ceiling(originalBitmap.Height / scale));
                using var newBitmap = originalBitmap.Resize(newSize, SKFilterQuality.High);
                using var newData = newBitmap.Encode(SKEncodedImageFormat.Png, 100);
                return (newData.ToArray(), scale);

            }
            catch (Exception ex)
            {
                // Any failure returns null bytes with the scale reached so far, which is 1 if the
                // failure came before scaling.
                return (null, scale);
            }
        }

        private static float CalculateImageScale(int width, int height)
        {
            // Width is the divisor only when it is at least 720 and strictly larger than height;
            // square and tall images use height.
            return width >= 720 && width > height ? (float)(width / 720f) : (float)(height / 720f);
        }
    }
}
