/*
 * Extension methods that measure and transform a RotatedRect against axis-aligned Rects. The
 * overlap test compares the rotated rect's Left, Top, Right and Bottom values, and the scaling and
 * in-canvas checks work on its Rect frame rather than its corners. Rotation sends each corner
 * through the private RotateBy about the shared centre and builds a new RotatedRect from the
 * results.
 */
using ScanCanvas.Structures;
using ScanCanvas.Figure;
using SkiaSharp;
using ScanCanvas;
using System;

namespace FreeEditView.Core
{
    public static class RotatedRectExtension
    {
        /// <summary>
        /// 判断旋转矩形与矩形是否相交
        /// </summary>
        /// <param name="rotatedRect">旋转矩形</param>
        /// <param name="rect">矩形</param>
        /// <returns></returns>
        public static bool IsIntersect(this RotatedRect rotatedRect, Rect rect)
        {
            // Separating-edge test: the two are disjoint only if one lies wholly beyond the other
            // on some side. The comparisons are strict, so shared edges count as intersecting; for
            // example, rotatedRect.Right 10 and rect.Left 10 gives true.
            bool isIntersect = !(rotatedRect.Left > rect.Right || rotatedRect.Top > rect.Bottom || rect.Left > rotatedRect.Right || rect.Top > rotatedRect.Bottom);
            return isIntersect;
        }

        /// <summary>
        /// 获取中心点固定不动，将Rect拉伸scale倍数的最大矩形边界，并不判断Rect是否超出画布
        /// </summary>
        public static Rect MaxRectByStretchCenter(this RotatedRect rotatedRect, double scale)
        {
            Rect frame = rotatedRect.Rect;

            // For example, a 100 x 50 frame centred at (50, 25) with scale 2 gives a 200 x 100
            // Rect at left -50 and top -25, and the centre stays at (50, 25).
            var maxWidth = frame.Width * scale;
            var maxHeight = frame.Height * scale;

            var maxLeft = frame.CenterPoint.X - ((double)maxWidth * 0.5);
            var maxTop = frame.CenterPoint.Y - ((double)maxHeight * 0.5);

            var maxRect = new Rect(maxLeft, maxTop, maxWidth, maxHeight);
            return maxRect;
        }

        /// <summary>
        /// 检测旋转矩形的最大缩放值，在画布内
        /// </summary>
        /// <param name="canvasArea">画布边界</param>
        public static double MaxScaleInCanvasArea(this RotatedRect rotatedRect, Rect canvasArea)
        {
            Rect rect = rotatedRect.Rect;

            // Clips the frame to the canvas area, giving the overlap rectangle whose sides are
            // measured below.
            var left = Math.Max(rect.Left, canvasArea.Left);
            var top = Math.Max(rect.Top, canvasArea.Top);
            var right = Math.Min(rect.Right, canvasArea.Right);
            var bottom = Math.Min(rect.Bottom, canvasArea.Bottom);

            // Along an axis where the rect lies wholly outside the canvas, nothing is inside, so 0.
            double width = Math.Max(0, right - left);
            double height = Math.Max(0, bottom - top);

            // Returns the larger per-axis share of the frame that lies inside the canvas, not an
            // area ratio. For example, a 100 x 50 frame with 60 of its width and all of its height
            // inside gives max(0.6, 1.0) = 1.0, and a frame wholly inside gives 1.
            return Math.Max(width / rect.Width, height / rect.Height);
        }

        /// <summary>
        /// 绕中心点按angle旋转
        /// </summary>
        /// <param name="angle">角度，顺时针为正</param>
        public static RotatedRect RotateByCenter(this RotatedRect rect, double angle)
        {
            // All four corners turn about the same centre, so the shape and size are kept and only
            // the orientation changes.
            DoublePoint topLeft = RotateBy(rect.TopLeft, angle, rect.Center);
            DoublePoint topRight = RotateBy(rect.TopRight, angle, rect.Center);
            DoublePoint bottomLeft = RotateBy(rect.BottomLeft, angle, rect.Center);
            DoublePoint bottomRight = RotateBy(rect.BottomRight, angle, rect.Center);
            return new RotatedRect(topLeft, topRight, bottomLeft, bottomRight);
        }

        /// <summary>
        /// 绕任一中心点旋转
        /// </summary>
        private static DoublePoint RotateBy(this DoublePoint current, double angle, DoublePoint center)
        {
            // Converts degrees to radians. With y pointing down, 90 moves an offset of (1, 0) to
            // (0, 1) from the centre, the way the canvas turns its objects.
            double rotAngle = angle * Math.PI / 180;
            // Applies the 2D rotation to the offset from center and then shifts it back. An angle
            // of 0 gives cos 1 and sin 0, which returns the point unchanged.
            double x = (current.X - center.X) * Math.Cos(rotAngle) - (current.Y - center.Y) * Math.Sin(rotAngle) + center.X;
            double y = (current.X - center.X) * Math.Sin(rotAngle) + (current.Y - center.Y) * Math.Cos(rotAngle) + center.Y;
            return new DoublePoint(x, y);
        }
    }
}
