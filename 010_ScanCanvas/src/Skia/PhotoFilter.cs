/*
 * Applies a chosen photo effect to encoded image bytes and returns new PNG bytes at quality
 * ImageFilterQuality. ApplyEffect sorts effects into three renderers: color-matrix effects draw
 * the decoded image through a color filter, tone effects draw it over white and then paint a
 * colored rectangle with a blend mode, and Spotlight fades the edges through a radial alpha mask
 * over a fill color. CreateSKPaint builds each effect's paint, taking matrices from ColorMatrix;
 * None and unlisted values return the input array untouched.
 */
using SkiaSharp;
using System;
using System.Linq;


namespace ScanCanvas.Skia
{
    public class PhotoFilter
    {
        //出力時のイメージのクオリティ
        public static readonly int ImageFilterQuality = 50;
        /// <summary>
        /// Normal shares None's value 0, so both take the pass-through branch.
        /// </summary>
        public enum Effect : sbyte
        {
            //色調変換なし元画像のまま
            None,
            Normal = None,
            //クローム
            Chrome,
            //フェードアウト
            Fade,
            //処理
            Process,
            //インスタント
            Instant,
            //モノクロ
            Monochchrome,
            //ホワイト
            WhiteTone,
            //レッド
            RedTone,
            //ブルー
            BlueTone,
            //多項式
            Polynominal,
            //リニア
            Linear,
            //スポットライト
            Spotlight
        }

        /// <summary>
        /// Every branch except the pass-through decodes, redraws and re-encodes, returning a new
        /// array.
        /// </summary>
        public static byte[] ApplyEffect(byte[] image, Effect effect)
        {
            switch (effect)
            {
                case Effect.Chrome:
                case Effect.Fade:
                case Effect.Instant:
                case Effect.Monochchrome:
                case Effect.WhiteTone:
                case Effect.Polynominal:
                case Effect.Linear:
                    return CreateByMatrix(image, effect);
                case Effect.Spotlight:
                    return CreateByMask(image, effect);
                case Effect.Process:
                case Effect.RedTone:
                case Effect.BlueTone:
                    return CreateByOverlay(image, effect);
                case Effect.None:
                default:
                    return image;
            }
        }

        private static byte[] CreateByMatrix(byte[] image, Effect effect)
        {
            using var bmp = SKBitmap.Decode(image);
            // The output has the decoded image's size, and the paint's color filter recolors each
            // pixel as it is drawn.
            using var renderer = new SKBitmap(bmp.Width, bmp.Height, false);
            using var can = new SKCanvas(renderer);
            using var paint = CreateSKPaint(effect);
            can.DrawBitmap(bmp, SKPoint.Empty, paint);
            return renderer.Encode(SKEncodedImageFormat.Png, ImageFilterQuality).ToArray();
        }

        private static byte[] CreateByOverlay(byte[] image, Effect effect)
        {
            using var bmp = SKBitmap.Decode(image);
            using var renderer = new SKBitmap(bmp.Width, bmp.Height, false);
            using var can = new SKCanvas(renderer);
            can.Clear();//透明化
            can.DrawColor(SKColors.White, SKBlendMode.Src);//黒から開始する事による問題を防ぐ為、sourceを白色にする
            can.DrawBitmap(bmp, SKPoint.Empty);
            using (var paint = CreateSKPaint(effect))
            {
                // The full-image rectangle blends the effect color over every pixel using the
                // paint's blend mode.
                can.DrawRect(0, 0, bmp.Width, bmp.Height, paint);
            }
            return renderer.Encode(SKEncodedImageFormat.Png, ImageFilterQuality).ToArray();
        }

        private static byte[] CreateByMask(byte[] image, Effect effect, uint color = 0xee000000)
        {
            using var bmp = SKBitmap.Decode(image);
            using var renderer = new SKBitmap(bmp.Width, bmp.Height, false);
            using var can = new SKCanvas(renderer);
            can.Clear();//透明化
            can.DrawColor(SKColors.White, SKBlendMode.Src);//黒から開始する事による問題を防ぐ為、sourceを白色にする
            can.DrawBitmap(bmp, SKPoint.Empty);
            var size = new SKSize(bmp.Width, bmp.Height);
            // The size is passed so the spotlight gradient is centered on this image.
            using var paint = CreateSKPaint(effect, size);
            // DstIn multiplies the existing pixels' alpha by the gradient's alpha, leaving the
            // center opaque and the edges transparent.
            can.DrawRect(0, 0, bmp.Width, bmp.Height, paint);
            // DstOver paints the color only behind what remains, so the faded edges show that
            // color instead of transparency.
            can.DrawColor(new SKColor(color), SKBlendMode.DstOver);

            return renderer.Encode(SKEncodedImageFormat.Png, ImageFilterQuality).ToArray();
        }

        /// <summary>
        /// The size argument matters only for Spotlight; the caller owns and disposes the returned
        /// paint.
        /// </summary>
        public static SKPaint CreateSKPaint(Effect effect, SKSize size = new SKSize())
        {
            switch (effect)
            {
                case Effect.Chrome:
                case Effect.Fade:
                case Effect.Instant:
                case Effect.Monochchrome:
                case Effect.WhiteTone:
                case Effect.Polynominal:
                case Effect.Linear:
                    return new SKPaint
                    {
                        ColorFilter = SKColorFilter.CreateColorMatrix(ColorMatrix(effect))
                    };
                case Effect.Spotlight:
                    // Example for 400×300: the center is (200, 150) and the radius is 0.6 × 300 =
                    // 180; the gradient is white up to 90 px from the center, fades to transparent
                    // at 180, and Clamp keeps it transparent beyond.
                    var center = new SKPoint(size.Width / 2, size.Height / 2);
                    var radius = Math.Min(size.Width, size.Height) * 0.6f;
                    return new SKPaint
                    {
                        BlendMode = SKBlendMode.DstIn,
                        Shader = SKShader.CreateRadialGradient(center, radius, new[] { SKColors.White, SKColors.Transparent }, new[] { 0.5f, 1 }, SKShaderTileMode.Clamp),
                    };
                // Exclusion computes src + dst - 2·src·dst per channel, with this fixed color as
                // src.
                case Effect.Process:
                    return new SKPaint
                    {
                        Color = new SKColor(26, 26, 80),
                        BlendMode = SKBlendMode.Exclusion
                    };
                // Plus adds the color per channel, clamped at the maximum: a pixel (200, 100, 100)
                // becomes (255, 100, 100).
                case Effect.RedTone:
                    return new SKPaint
                    {
                        Color = new SKColor(75, 0, 0),
                        BlendMode = SKBlendMode.Plus,
                    };
                case Effect.BlueTone:
                    return new SKPaint
                    {
                        Color = new SKColor(0, 0, 75),
                        BlendMode = SKBlendMode.Plus,
                    };
                default:
                    return new SKPaint();
            }
        }

        /// <summary>
        /// Returns a 4×5 row-major matrix: each row gives one output channel (R, G, B, A) as
        /// weights of the input R, G, B and A, plus the constant in the fifth column.
        /// </summary>
        private static float[] ColorMatrix(Effect effect)
        {
            switch (effect)
            {
                case Effect.Chrome:
                    {
                        const float s = 1.4f;
                        // t = (1 - s) / 2 keeps 0.5 fixed, since 0.5 × 1.4 - 0.2 = 0.5, so values
                        // spread away from the middle.
                        const float t = (1f - s) / 2f;
                        return new[]{
                            s, 0f,  0f, 0f, t,
                            0f, s,  0f, 0f, t,
                            0f, 0f, s,  0f, t,
                            0f, 0f, 0f, 1f, 0f,
                        };
                    }
                case Effect.Fade:
                    {
                        const float s = 0.7f;
                        // Here 0.5 × 0.7 + 0.15 = 0.5, so values are pulled toward the middle.
                        const float t = (1f - s) / 2f;
                        return new[]{
                            s, 0f,  0f, 0f, t,
                            0f, s,  0f, 0f, t,
                            0f, 0f, s,  0f, t,
                            0f, 0f, 0f, 1f, 0f
                        };
                    }
                case Effect.Instant:
                    // Each output color mixes all three inputs with different weights, while alpha
                    // passes through.
                    return new[]{
                        0.393f, 0.769f, 0.189f, 0f, 0f,
                        0.349f, 0.686f, 0.168f, 0f, 0f,
                        0.272f, 0.534f, 0.131f, 0f, 0f,
                        0f, 0f, 0f, 1f, 0f
                    };
                case Effect.Monochchrome:
                    // The three identical rows give R, G and B the same weighted sum, producing
                    // gray.
                    return new[]{
                        0.299f, 0.587f, 0.114f, 0f, 0f,
                        0.299f, 0.587f, 0.114f, 0f, 0f,
                        0.299f, 0.587f, 0.114f, 0f, 0f,
                        0f, 0f, 0f, 1f, 0f
                    };
                case Effect.WhiteTone:
                    // Color is unchanged and alpha drops to 70%, leaving the image partly
                    // transparent in the PNG.
                    return new[]{
                        1f, 0f, 0f, 0f, 0f,
                        0f, 1f, 0f, 0f, 0f,
                        0f, 0f, 1f, 0f, 0f,
                        0f, 0f, 0f, 0.7f, 0f
                    };
                case Effect.Polynominal:
                    // Each row's weights sum to 1, so gray pixels keep their value while colors
                    // shift.
                    return new[]{
                        0.817f, 0.183f, 0f, 0f, 0f,
                        0.333f, 0.667f, 0f, 0f, 0f,
                        0f, 0.125f, 0.875f, 0f, 0f,
                        0f, 0f, 0f, 1f, 0f
                    };
                case Effect.Linear:
                    {
                        const float s = 0.5f;
                        // The fifth column adds 0.5 to every color channel and leaves alpha alone.
                        return new[]{
                            1, 0, 0, 0, s,
                            0, 1, 0, 0, s,
                            0, 0, 1, 0, s,
                            0, 0, 0, 1, 0
                        };
                    }
                default:
                    return Enumerable.Empty<float>().ToArray();
            }
        }

    }
}
