// Stand-in for SkiaSharp.Extended.Svg's SKSvg (the package is not served): hands the work to Svg.Skia.
using System.IO;
using System.Xml;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        private readonly SKSize canvasSize;

        public SKSvg() { }

        /// <summary>The picture is scaled to fit this size.</summary>
        public SKSvg(SKSize canvasSize) { this.canvasSize = canvasSize; }

        /// <summary>
        /// SkiaSharp.Extended.Svg's SKSvg also has Load(string), CanvasSize and ViewBox; this one
        /// has only Picture and the two Load overloads.
        /// </summary>
        public SKPicture Picture { get; private set; }

        public SKPicture Load(Stream stream) => Fit(new global::Svg.Skia.SKSvg().Load(stream));

        public SKPicture Load(XmlReader reader) => Fit(new global::Svg.Skia.SKSvg().Load(reader));

        private SKPicture Fit(SKPicture picture)
        {
            if (picture != null && !canvasSize.IsEmpty && !picture.CullRect.IsEmpty)
            {
                var scale = System.Math.Min(canvasSize.Width / picture.CullRect.Width, canvasSize.Height / picture.CullRect.Height);
                using var recorder = new SKPictureRecorder();
                var canvas = recorder.BeginRecording(SKRect.Create(canvasSize));
                canvas.Scale(scale);
                canvas.Translate(-picture.CullRect.Left, -picture.CullRect.Top);
                canvas.DrawPicture(picture);
                picture = recorder.EndRecording();
            }
            return Picture = picture;
        }
    }
}
