/*
 * Holds an original image and a modified image, each with its own affine transform, and draws one
 * of them onto a Skia canvas with an optional opacity or photo effect. The original pair is used
 * only when the static UsingOriginal flag is on and the caller passes isOriginal; otherwise the
 * modified pair is drawn. UsingOriginalImage turns that flag on for a using block, and it affects
 * every ImageShape. FromBase64 decodes the image through ImageCacheManager's cache and builds the
 * modified image and Scale from a compression step. ImagePath, which is set from outside, gives
 * Bounds and hit testing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Skia;
using ScanCanvas.Structures;
using SkiaSharp;
using Rect = ScanCanvas.Structures.Rect;

namespace ScanCanvas.SCUIElements
{
    public class ImageShape : IShape
    {
        public int AsuraType { get; set; }
        public IPaint Fill { get; set; }
        /// <summary>
        /// 原始未修改圖片
        /// </summary>
        public SKImage ImageOriginal { get; }
        /// <summary>
        /// 修改後的圖片
        /// </summary>
        public SKImage ImageModify { get; }
        public SKPath ImagePath { get; set; }
        /// <summary>
        /// The size is always taken from the original image, even when the modified image is drawn.
        /// </summary>
        public SKSize ImageSize { get => new SKSize(ImageOriginal.Width, ImageOriginal.Height); }
        /// <summary>
        /// 修改後的圖片大小
        /// </summary>
        public SKSize ImageSizeModify { get => new SKSize(ImageModify.Width, ImageModify.Height); }
        public SKRect ImageRect { get => Util.ToSKRect(ImageSize); }
        /// <summary>
        /// Returns a zero rectangle until ImagePath has been assigned.
        /// </summary>
        public Rect Bounds
        {
            get
            {
                if (ImagePath != null)
                    return Util.ToRect(ImagePath.Bounds);
                return new Rect(0, 0, 0, 0);
            }
        }
        public string Effect { get; set; }
        public AiTransformParameter AiTransformParameter { get; set; }
        public SewType SewType { get; set; }
        public double Angle { get; set; }
        public long StrokeThickness { get; set; } = 1L;
        public double StrokeMiterLimit { get; set; } = 1.0;
        public long StrokeColor { get; set; } = 0xFFFFFFFF;
        public long FillColor { get; set; } = 0xFFFFFFFF;
        public bool Visible { get; set; } = true;
        public SKMatrix AffineTransform { get; set; } = SKMatrix.Identity;
        public SKMatrix AffineTransformModify { get; set; } = SKMatrix.Identity;
        public float Scale { get; set; } = 1f;
        /// <summary>
        /// Static, so it is shared by every ImageShape at once.
        /// </summary>
        public static bool UsingOriginal { get; private set; }
        public class UsingOriginalImage : IDisposable
        {
            public UsingOriginalImage()
            {
                UsingOriginal = true;
            }
            public void Dispose()
            {
                // Clears the flag outright, so when scopes are nested the first Dispose ends the
                // original mode.
                UsingOriginal = false;
            }
        }
        public DoublePoint Origin = new DoublePoint(0, 0);
        /// <summary>
        /// 物件不透明度[0~100]
        /// </summary>
        public int Opacity
        {
            // "opacity40" gives 40; a null Effect, another effect name or a tail that does not
            // parse gives 100.
            get => (Effect?.StartsWith("opacity") ?? false) && int.TryParse(Effect.Substring(7), NumberStyles.Number, CultureInfo.InvariantCulture, out var opacity) ? opacity : 100;
            // Overwrites Effect, so setting an opacity removes any photo effect.
            set => Effect = $"opacity{value}";
        }
        public ImageShape(SKImage originalImage, SKImage modifyImage, float scale)
        {
            ImageOriginal = originalImage;
            ImageModify = modifyImage;
            Scale = scale;
        }
        public void UpdateOriginalSKMatrix(SKMatrix transform)
        {
            // Modified pixels are scaled by Scale before the transform: with Scale 2, modified
            // pixel (10, 10) goes through the transform as (20, 20).
            AffineTransformModify = transform.PreConcat(SKMatrix.CreateScale(Scale, Scale));
        }
        /// <summary>
        /// 取得原始圖片或是修改後的圖片，若是判斷為原始是取得ImageOriginal，否則為ImageModify
        /// </summary>
        private SKImage GetOriginalOrModifyImage(bool isOriginal)
        {
            if (isOriginal == false)
            {
                return ImageModify;
            }
            return ImageOriginal;
        }
        /// <summary>
        /// 取得原始或是修改後的轉換矩陣，若是判斷為原始是取得AffineTransform，否則為AffineTransformModify
        /// </summary>
        private SKMatrix GetOriginalOrModifyMatrix(bool isOriginal)
        {
            if (isOriginal == false)
            {
                return AffineTransformModify;
            }
            return AffineTransform;
        }

        #region IShape Member
        public bool ContainsPoint(DoublePoint point) => Util.Contains(ImagePath, point);
        #endregion

        public IEnumerable<int> DrawFrame(SKCanvas canvas, int step, int phase, IPaint fill = null)
        {
            // Always draws the modified pair and yields a single frame.
            Draw(canvas, false, fill);
            yield return 0;
        }
        public IEnumerable<int> GetFrameCount(int step, int phase)
        {
            yield return 0;
        }
        public void Draw(SKCanvas canvas, bool isOriginal, IPaint c = null)
        {
            // Save and RestoreToCount keep the concatenated matrix from affecting later drawing on
            // the canvas.
            int num = canvas.Save();
            // The same condition picks the matrix and the image, so each image is drawn with its
            // matching transform.
            Util.Concat(canvas, GetOriginalOrModifyMatrix(UsingOriginal && isOriginal));
            if (string.IsNullOrEmpty(Effect))
            {
                canvas.DrawImage(GetOriginalOrModifyImage(UsingOriginal && isOriginal), SKPoint.Empty);
            }
            else
            {
                DrawImageFilterEffect(canvas, isOriginal);
            }
            canvas.RestoreToCount(num);
        }
        private void DrawImageFilterEffect(SKCanvas canvas, bool isOriginal)
        {
            if (Opacity != 100)
            {
                // The alpha is Opacity/100·256 cut to a byte (50 gives 128), and DstIn multiplies
                // each image pixel by it.
                canvas.DrawImage(GetOriginalOrModifyImage(UsingOriginal && isOriginal), SKPoint.Empty, new SKPaint { ColorFilter = SKColorFilter.CreateBlendMode(SKColors.Black.WithAlpha((byte)(Opacity / 100.0 * 256)), SKBlendMode.DstIn) });
            }
            else
            {
                // An Effect string that names no effect falls back to Normal, which draws with a
                // null paint.
                PhotoFilter.Effect effect = EnumExtension.ToEnum(Effect, PhotoFilter.Effect.Normal);
                // The size matches the image being drawn, so effect paints and overlay rectangles
                // cover exactly that image.
                SKSize imageSize = UsingOriginal && isOriginal ? ImageSize : ImageSizeModify;
                using (SKPaint paint = effect == PhotoFilter.Effect.Normal ? null : PhotoFilter.CreateSKPaint(effect, imageSize))
                {
                    if (effect == PhotoFilter.Effect.Spotlight)
                    {
                        canvas.DrawImage(GetOriginalOrModifyImage(UsingOriginal && isOriginal), SKPoint.Empty);
                        canvas.DrawRect(0, 0, imageSize.Width, imageSize.Height, paint);
                        // DstOver draws a fixed color underneath, so only areas left transparent
                        // after the spotlight overlay show it.
                        canvas.DrawRect(0, 0, imageSize.Width, imageSize.Height, new SKPaint { Color = new SKColor(0xEE000000), BlendMode = SKBlendMode.DstOver });

                    }
                    else if (effect == PhotoFilter.Effect.BlueTone || effect == PhotoFilter.Effect.RedTone || effect == PhotoFilter.Effect.Process)
                    {
                        canvas.DrawImage(GetOriginalOrModifyImage(UsingOriginal && isOriginal), SKPoint.Empty);
                        // Tone effects are drawn as a painted rectangle over the image, not as a
                        // filter on the image itself.
                        canvas.DrawRect(0, 0, imageSize.Width, imageSize.Height, paint);
                    }
                    else
                    {
                        canvas.DrawImage(GetOriginalOrModifyImage(UsingOriginal && isOriginal), SKPoint.Empty, paint);
                    }
                }
            }
        }
        public static ImageShape FromBase64(ref string imageStr)
        {
            // CheckUri may rewrite imageStr, and the ref passes the new value back to the caller.
            ImageCacheManager.CheckUri(ref imageStr);
            var imageIdx = ImageCacheManager.GetImage(imageStr);
            string imageResize;
            // The decoded SKImage is kept per cache index, so later loads of the same image skip
            // decoding.
            var skImage = ImageCacheManager.GetImageObject(imageIdx) as SKImage;
            if (skImage is null)
            {
                skImage = SKImage.FromEncodedData(Convert.FromBase64String(imageStr));
                ImageCacheManager.SetImageObject(imageIdx, skImage);
                imageResize = imageStr;
            }
            else
            {
                imageResize = ImageCacheManager.GetBase64Image(imageIdx);
            }
            // When no compressed data comes back, the modified image is the same object as the
            // original, and the returned scale still becomes Scale.
            var imageResample = SKBitmapCompressUtil.CompressImage(imageResize);
            var modifyImage = imageResample.Item1 is null ? skImage : SKImage.FromEncodedData(imageResample.Item1);
            return new ImageShape(skImage, modifyImage, imageResample.Item2);
        }
    }
}
