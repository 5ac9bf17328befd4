/*
 * Renders two kinds of thumbnail: a Base64 PNG of a canvas region, drawing the canvas background
 * and then the free-form figures of every layer, and a one-bit-per-pixel monochrome image of
 * stroked paths. The second kind draws the paths black on white, thresholds each pixel by HSV
 * brightness and packs the rows bottom-up with 4-byte padding before passing them to
 * CreateBitmapData. Tiling thumbnails throw NotSupportedException.
 */
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.SCUIElements;
using ScanCanvas.Skia;
using ScanCanvas.Structures;
using ScanCanvas.Canvas;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Fcmx
{
    public class ThumbnailCreator : ThumbnailCreatorBase
    {
        protected override string InnerCreateFCMXThumbnail(Rect Rect,
            ThumbnailSetting setting)
        {
            // One factor fits the rect inside both limits without distortion: a 400×200 rect with
            // 200×200 limits gives min(0.5, 1) = 0.5 and a 200×100 bitmap.
            double scale = Math.Min(setting.MaxWidth / Rect.Width, setting.MaxHeight / Rect.Height);
            using var bmp = new SKBitmap((int)(Rect.Width * scale), (int)(Rect.Height * scale), false);
            using var can = new SKCanvas(bmp);
            can.DrawColor(SKColor.Parse("#F6F7F9"), SKBlendMode.Src);
            // Concat pre-multiplies, so points are shifted by -Rect.X and -Rect.Y first and then
            // scaled, putting the rect's top-left corner at pixel 0,0.
            can.Concat(SKMatrix.CreateScale((float)scale, (float)scale));
            can.Concat(SKMatrix.CreateTranslation((float)-Rect.X, (float)-Rect.Y));

            // 背景
            var backImage = (Manager.CanvasManager.CanvasBack as CanvasBack);
            backImage.DrawMat(can);
            // 下から描画
            var figures = Manager.LayerManager.Layers.Items.SelectMany((layer) => layer.Items.Items.Reverse());
            foreach (var g in figures)
            {
                // Groups are flattened through their Items, only BaseFreeForm entries are drawn,
                // and their order is reversed.
                foreach (var item in g.ExpandGroup<IScanCanvasObject, IGroup>(g => g.Items.Items).OfType<BaseFreeForm>().Reverse())
                {
                    (item.Figure as SCUIElement).Draw(can, false);
                }
            }
            return Convert.ToBase64String(bmp.Encode(SKEncodedImageFormat.Png, 80).ToArray());
        }

        protected override byte[] InnerCreateTilingThumbnail(
            IEnumerable<(PathSegmentCollections, bool)> datas,
            Rect imageSize)
        {
            throw new NotSupportedException();
        }

        protected override byte[] InnerCreateFCMThumbnail(
            IEnumerable<(PathSegmentCollections, bool)> datas,
            Rect imageSize)
        {
            // One-pixel strokes without anti-aliasing keep every pixel pure black or white, so the
            // brightness threshold gives clean bits.
            using var image = CreateImage(datas, imageSize.ToSKRect().Size, 1, false);
            return Create1BppImageData(image);
        }

        private SKBitmap CreateImage(
            IEnumerable<(PathSegmentCollections, bool)> datas,
            SKSize imageSize, float thickness, bool antiAlias = false)
        {
            var image = new SKBitmap((int)imageSize.Width, (int)imageSize.Height, false);
            using var can = new SKCanvas(image);
            can.DrawColor(SKColors.White, SKBlendMode.Src);
            using var trace = new SKPaint
            {
                Color = SKColors.Black,
                IsStroke = true,
                IsAntialias = antiAlias,
                StrokeWidth = thickness,
            };
            // The intervals {1, 1} alternate one unit drawn and one unit skipped.
            using var dash = SKPathEffect.CreateDash(new float[] { 1, 1 }, 0);
            using var dashed = new SKPaint
            {
                Color = SKColors.Black,
                IsStroke = true,
                IsAntialias = antiAlias,
                StrokeWidth = thickness,
                PathEffect = dash,
            };

            foreach (var (data, isDashed) in datas)
            {
                using var path = data.ToSkiaPathGeometry(FillRule.NonZero);
                // The tuple's bool picks the dashed paint when true and the solid one otherwise.
                can.DrawPath(path, isDashed ? dashed : trace);
            }
            return image;
        }

        /// <summary>
        /// Returns the V of HSV, which SkiaSharp gives on a 0–100 scale; the threshold of 90 below
        /// depends on that.
        /// </summary>
        private static float GetBrightness(SKColor color)
        {
            color.ToHsv(out _, out _, out var v);
            return v;
        }

        private static byte[] Create1BppImageData(SKBitmap image)
        {
            var height = image.Height;
            var width = image.Width;
            var pixels = image.Pixels;
            // Padding example: width 20 needs ceil(20/8) = 3 bytes per row and (4 - 3) % 4 = 1
            // fill byte; width 32 needs 4 bytes and none.
            List<byte> datas = new();
            //データ形式:横1bit 縦Mod8=0 →　横方向に4byteアライメントするので余りの分をfillの為に0埋め
            byte[] fill = new byte[(4 - (int)Math.Ceiling(image.Width / 8f) % 4) % 4];//末尾の余白分
            //xについてはこちらが行うので無視する
            for (int y = 0; y < height; y++)
            {
                byte bit = 0;
                List<byte> data = new();
                for (int x = 0; x < width; x++)
                {
                    // Bright pixels such as the white background become 1 bits and dark strokes 0;
                    // the leftmost pixel of each byte is its high bit.
                    if (GetBrightness(pixels[y * width + x]) >= 90)
                    {
                        bit |= (byte)(1 << (7 - x % 8));
                    }
                    // A byte is flushed every 8 pixels and at the end of the row, so a partial
                    // last byte keeps its unused low bits at 0.
                    if ((x + 1) % 8 == 0 || (x + 1) == width)
                    {
                        data.Add(bit);
                        bit = 0;
                    }
                }
                if (fill.Length > 0)
                {
                    data.AddRange(fill);
                }
                datas.InsertRange(0, data); //こちらは反転して描画が必要
            }
            return CreateBitmapData(image.Width, image.Height, datas);
        }
    }
}
