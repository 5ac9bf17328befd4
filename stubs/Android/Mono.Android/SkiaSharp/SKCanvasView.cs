// Stand-in of SkiaSharp.Views.Android: SKCanvasView paints through OnPaintSurface onto a real SKSurface of the view's size
// (after Invalidate, on the main loop, while it is on screen; or when the device saves it as PNG).
using Android.Content;
using Android.Util;

namespace SkiaSharp.Views.Android
{
    public class SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) : EventArgs
    {
        public SKSurface Surface { get; } = surface;
        public SKImageInfo Info { get; } = info;
        public SKImageInfo RawInfo { get; } = info;
    }

    public class SKCanvasView : global::Android.Views.View
    {
        bool drawPosted;

        public SKCanvasView(Context context) : base(context) { }
        public SKCanvasView(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public SKCanvasView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected SKCanvasView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<SKPaintSurfaceEventArgs>? PaintSurface;
        public bool IgnorePixelScaling { get; set; }
        public SKSize CanvasSize => new(Width, Height);

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        public override void Invalidate()
        {
            if (drawPosted || !IsAttachedToWindow) return;
            drawPosted = true;
            Post(() => { drawPosted = false; if (IsShown && Width > 0 && Height > 0) Draw().Dispose(); });
        }

        /// <summary>Paints the view once onto a new surface of its size and returns the picture.</summary>
        public SKImage Draw()
        {
            var info = new SKImageInfo(Math.Max(1, Width), Math.Max(1, Height), SKColorType.Rgba8888, SKAlphaType.Premul);
            using var surface = SKSurface.Create(info);
            surface.Canvas.Clear(SKColors.Transparent);
            OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            surface.Canvas.Flush();
            return surface.Snapshot();
        }

        /// <summary>Stand-in: the device saves what the view shows as a PNG file.</summary>
        public void SavePng(string path)
        {
            using var image = Draw();
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            using var file = File.Create(path);
            data.SaveTo(file);
        }
    }

    public static class AndroidExtensions
    {
        public static SKColor ToSKColor(this global::Android.Graphics.Color color) => new((uint)color.ToArgb());
        public static global::Android.Graphics.Color ToColor(this SKColor color) => new(color.Red, color.Green, color.Blue, color.Alpha);
        public static SKBitmap ToSKBitmap(this global::Android.Graphics.Bitmap bitmap) => bitmap.SKBitmap.Copy();
    }
}
