// Stand-in of Android.Graphics over SkiaSharp: Bitmap, BitmapFactory, Matrix, Color, Rect, Outline and the enums the app names.
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap bitmap) { SKBitmap = bitmap; }

        /// <summary>The pixels (stand-in: the SkiaSharp bitmap behind it).</summary>
        public SKBitmap SKBitmap { get; private set; }
        public int Width => SKBitmap.Width;
        public int Height => SKBitmap.Height;
        public bool IsRecycled { get; private set; }

        public enum CompressFormat { Jpeg = 0, Png = 1, Webp = 2 }
        public enum Config { Argb8888 = 5, Rgb565 = 3, Alpha8 = 1 }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var image = SKImage.FromBitmap(SKBitmap);
            using var data = image.Encode(format switch { CompressFormat.Png => SKEncodedImageFormat.Png, CompressFormat.Webp => SKEncodedImageFormat.Webp, _ => SKEncodedImageFormat.Jpeg }, quality);
            if (data == null) return false;
            data.SaveTo(stream);
            return true;
        }

        public void Recycle()
        {
            if (IsRecycled) return;
            IsRecycled = true;
            SKBitmap.Dispose();
        }

        protected override void Dispose(bool disposing) => Recycle();

        /// <summary>
        /// The config is ignored: the bitmap always has SkiaSharp's default colour type, where
        /// Android allocates the pixel format the config names.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new(new SKBitmap(width, height));

        /// <summary>The (x, y, width, height) part of the source, transformed by the matrix.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix? m, bool filter)
        {
            var matrix = m?.SKMatrix ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
            using var canvas = new SKCanvas(result);
            canvas.Translate(-bounds.Left, -bounds.Top);
            canvas.Concat(ref matrix);
            using var paint = new SKPaint { FilterQuality = filter ? SKFilterQuality.Medium : SKFilterQuality.None };
            canvas.DrawBitmap(source.SKBitmap, SKRect.Create(x, y, width, height), SKRect.Create(0, 0, width, height), paint);
            return new(result);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new(src.SKBitmap.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKFilterQuality.Medium : SKFilterQuality.None));
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; } = 1;
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
            public string? OutMimeType { get; set; }
        }

        public static Bitmap? DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);
        public static Bitmap? DecodeByteArray(byte[] data, int offset, int length, Options? opts) => Decode(new MemoryStream(data, offset, length), opts);
        public static Bitmap? DecodeStream(Stream? stream) => DecodeStream(stream, null, null);
        public static Bitmap? DecodeStream(Stream? stream, Rect? outPadding, Options? opts) => stream == null ? null : Decode(stream, opts);
        public static Bitmap? DecodeFile(string? pathName) => DecodeFile(pathName, null);
        public static Bitmap? DecodeFile(string? pathName, Options? opts)
        {
            if (pathName == null || !File.Exists(pathName)) return null;
            using var s = File.OpenRead(pathName);
            return Decode(s, opts);
        }

        /// <summary>Reads the image from the stream (which it consumes); with InSampleSize n (a power of two) it is n times smaller.</summary>
        static Bitmap? Decode(Stream stream, Options? opts)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            using var codec = SKCodec.Create(new MemoryStream(bytes.ToArray()));
            if (codec == null) { if (opts != null) opts.OutWidth = opts.OutHeight = -1; return null; }
            int sample = opts == null ? 1 : (int)Math.Pow(2, Math.Floor(Math.Log2(Math.Max(1, opts.InSampleSize))));
            if (opts != null)
            {
                opts.OutWidth = codec.Info.Width / sample;
                opts.OutHeight = codec.Info.Height / sample;
                opts.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
                if (opts.InJustDecodeBounds) return null;
            }
            var bitmap = SKBitmap.Decode(codec);
            if (bitmap == null) return null;
            if (sample > 1)
            {
                var small = bitmap.Resize(new SKImageInfo(Math.Max(1, bitmap.Width / sample), Math.Max(1, bitmap.Height / sample)), SKFilterQuality.Medium);
                bitmap.Dispose();
                bitmap = small;
            }
            return new Bitmap(bitmap);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix SKMatrix = SKMatrix.Identity;
        public bool PostRotate(float degrees) { SKMatrix = SKMatrix.PostConcat(SKMatrix.CreateRotationDegrees(degrees)); return true; }
        public bool PostRotate(float degrees, float px, float py) { SKMatrix = SKMatrix.PostConcat(SKMatrix.CreateRotationDegrees(degrees, px, py)); return true; }
        public bool PostScale(float sx, float sy) { SKMatrix = SKMatrix.PostConcat(SKMatrix.CreateScale(sx, sy)); return true; }
        public bool PostTranslate(float dx, float dy) { SKMatrix = SKMatrix.PostConcat(SKMatrix.CreateTranslation(dx, dy)); return true; }
    }

    public readonly struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(byte r, byte g, byte b, byte a) { argb = a << 24 | r << 16 | g << 8 | b; }
        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
        public int ToArgb() => argb;
        public static Color White => new(unchecked((int)0xffffffff));
        public static Color Black => new(unchecked((int)0xff000000));
        public static Color Transparent => new(0);
        public static Color Argb(int alpha, int red, int green, int blue) => new((byte)red, (byte)green, (byte)blue, (byte)alpha);
        /// <summary>
        /// Android accepts #RRGGBB, #AARRGGBB and a set of colour names, and throws
        /// IllegalArgumentException otherwise. This also takes short forms like #fff and resource
        /// references, and gives 0 (transparent) for colour names and other text not starting with
        /// #.
        /// </summary>
        public static Color ParseColor(string colorString) => new(Android.Content.Res.Resources.Shared.ParseColor(colorString));
        public static implicit operator int(Color c) => c.argb;
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);
        public int Left, Top, Right, Bottom;
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public int CenterX() => (Left + Right) / 2;
        public int CenterY() => (Top + Bottom) / 2;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public class Outline : Java.Lang.Object
    {
        public Rect Bounds { get; } = new();
        public float Radius { get; private set; }
        public void SetRoundRect(int left, int top, int right, int bottom, float radius) { Bounds.Set(left, top, right, bottom); Radius = radius; }
        public void SetRoundRect(Rect rect, float radius) => SetRoundRect(rect.Left, rect.Top, rect.Right, rect.Bottom, radius);
        /// <summary>
        /// This records a round rectangle with half the shorter side as radius, so bounds that are
        /// not square give a rounded bar rather than the ellipse Android's setOval describes.
        /// </summary>
        public void SetOval(int left, int top, int right, int bottom) => SetRoundRect(left, top, right, bottom, Math.Min(right - left, bottom - top) / 2f);
    }

    public static class PorterDuff
    {
        public enum Mode { Clear = 0, Src = 1, Dst = 2, SrcOver = 3, SrcIn = 5, Multiply = 13, Add = 16 }
    }

    [Flags]
    public enum PaintFlags { AntiAlias = 1, UnderlineText = 8, StrikeThruText = 16 }
}
