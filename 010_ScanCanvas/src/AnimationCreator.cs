/*
 * Renders the manager's normal free-form objects onto a white SkiaSharp bitmap in ZIndex order and
 * encodes the result as JPEG. It can produce either a sequence of progressive animation frames or
 * one finished preview. DrawAnimationFrames and GetFrameCount walk the same objects with the same
 * remainder arithmetic; one produces images and the other only the per-frame values. GetPart
 * copies a window of drawing verbs out of a path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;
using SkiaSharp;

namespace ScanCanvas
{
    public static class AnimationCreator
    {
        /// <summary>
        /// Lazily yields one JPEG for each value that a figure's DrawFrame yields. The canvas is
        /// never cleared, so each frame shows every earlier object plus the progress of the current
        /// one. The bitmap, canvas and paint are disposed only when enumeration finishes or is
        /// abandoned.
        /// </summary>
        public static IEnumerable<byte[]> DrawAnimationFrames(IManager manager, float scale, int step)
        {
            var sizeInfo = manager.CanvasManager.CanvasArea.Scale(scale).Size;

            // The size is rounded up, so a scaled width of 100.2 gets 101 pixels; the scale matrix
            // then lets figures draw in canvas units.
            using var bitmap = new SKBitmap((int)Math.Ceiling(sizeInfo.W), (int)(Math.Ceiling(sizeInfo.H)), false);
            using var skCanvas = new SKCanvas(bitmap);

            skCanvas.SetMatrix(SKMatrix.CreateScale(scale, scale));
            using var paint = new SKPaint { Color = SKColors.White };
            // The background is filled white because frames are encoded as JPEG, which has no
            // transparency.
            skCanvas.DrawPaint(paint);

            var restStep = 0;

            foreach (var obj in manager.GetAllObjects<IFreeForm>().Where(f => f.IsNormalObject).OrderBy(obj => obj.ZIndex))
            {
                // The value left by the previous object's last frame becomes what is handed on:
                // with step 10 and a last value of 4, the next object starts with 6. The first
                // object gets the full step.
                restStep = step - restStep;
                // Each Figure must be an SCUIElement; otherwise the as-cast gives null and the
                // call throws.
                foreach (var frame in (obj.Figure as SCUIElement).DrawFrame(skCanvas, step, restStep))
                {
                    yield return bitmap.Encode(SKEncodedImageFormat.Jpeg, 100).ToArray();
                    restStep = frame;
                }
            }

            // A trailing frame is emitted when the last value is not a multiple of step, so the
            // final partial progress still appears.
            if (restStep % step != 0)
                yield return bitmap.Encode(SKEncodedImageFormat.Jpeg, 100).ToArray();
        }

        /// <summary>
        /// Replays the ordering and remainder arithmetic of DrawAnimationFrames without drawing.
        /// For each frame it yields the remainder that was current before that frame's value was
        /// taken, and it yields 0 for the trailing frame.
        /// </summary>
        public static IEnumerable<int> GetFrameCount(IManager manager, int step)
        {
            var restStep = 0;

            foreach (var obj in manager.GetAllObjects<IFreeForm>().Where(f => f.IsNormalObject).OrderBy(obj => obj.ZIndex))
            {
                restStep = step - restStep;

                var frames = (obj.Figure as SCUIElement).GetFrameCount(step, restStep);

                foreach (var frame in frames)
                {
                    yield return restStep;
                    restStep = frame;
                }
            }

            if (restStep % step != 0) yield return 0;
        }

        public static byte[] DrawPreviewFrame(IManager manager, float scale)
        {
            var sizeInfo = manager.CanvasManager.CanvasArea.Scale(scale).Size;

            using var bitmap = new SKBitmap((int)Math.Ceiling(sizeInfo.W), (int)(Math.Ceiling(sizeInfo.H)), false);
            using var skCanvas = new SKCanvas(bitmap);

            skCanvas.SetMatrix(SKMatrix.CreateScale(scale, scale));
            using var paint = new SKPaint { Color = SKColors.White };
            skCanvas.DrawPaint(paint);

            // Draws every object whole, in ZIndex order, into a single image.
            foreach (var obj in manager.GetAllObjects<IFreeForm>().Where(f => f.IsNormalObject).OrderBy(obj => obj.ZIndex))
            {
                (obj.Figure as SCUIElement).Draw(skCanvas, false);
            }

            return bitmap.Encode(SKEncodedImageFormat.Jpeg, 100).ToArray();
        }

        /// <summary>
        /// Reads n + 1 verbs from the path and appends only those read after n has dropped to step
        /// or below. With n = 5 and step = 2, the first two verbs are skipped and the next four are
        /// copied. Skipped verbs still advance the iterator, and reading stops early at Done.
        /// </summary>
        public static SKPath GetPart(this SKPath path, int n, int step)
        {

            var result = new SKPath();
            var iterator = path.CreateIterator(false);

            var points = new SKPoint[4];

            while (n-- >= 0)
            {
                var verb = iterator.Next(points);

                if (n > step)
                {
                    continue;
                }

                if (verb == SKPathVerb.Done) break;

                // When the window starts mid-contour, a MoveTo to the segment's start point
                // anchors the copied segment where it was.
                if (result.PointCount == 0 && verb != SKPathVerb.Move)
                {
                    result.MoveTo(points[0]);
                }

                switch (verb)
                {
                    case SKPathVerb.Move:
                        result.MoveTo(points[0]);
                        break;
                    case SKPathVerb.Line:
                        result.LineTo(points[1]);
                        break;
                    case SKPathVerb.Quad:
                        result.QuadTo(points[1], points[2]);
                        break;
                    case SKPathVerb.Conic:
                        result.ConicTo(points[1], points[2], iterator.ConicWeight());
                        break;
                    case SKPathVerb.Cubic:
                        result.CubicTo(points[1], points[2], points[3]);
                        break;
                    case SKPathVerb.Close:
                        result.Close();
                        break;
                    default:
                        throw new Exception();
                }
            }

            return result;
        }
    }
}
