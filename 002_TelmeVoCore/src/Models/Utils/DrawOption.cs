/*
 * Holds the painting settings for the embroidery layout view as a value type, with a Default
 * preset. LayoutDelegate reads them on each paint to size the text, borders, padding and grid, and
 * to choose which layers are drawn.
 */
using SkiaSharp;

namespace TelmeVo.Core.Models.Utils
{
    public struct DrawOption
    {
        public float TextHeight { get; set; }

        public float TextBottom { get; set; }

        public float BorderWidth { get; set; }

        public float SelectedBorderWidth { get; set; }

        public Padding CanvasmMinPadding { get; set; }

        public float GridSpace { get; set; }

        public SKColor GridColor { get; set; }

        public SKColor BackgroundColor { get; set; }

        public double GridThickness { get; set; }

        public bool DrawGrid { get; set; }

        public bool DrawHoop { get; set; }
        /// <summary>
        /// 绘制外边框类型
        /// </summary>
        public FrameType DrawFrameType { get; set; }

        public bool DrawOutOfCanvasRect { get; set; }

        /// <summary>
        /// Clear skips both the white artboard fill and the border. Frame draws the border only,
        /// and FrameAndSize also writes the size text above it.
        /// </summary>
        public enum FrameType
        {
            FrameAndSize,
            Frame,
            Clear
        }

        /// <summary>
        /// Builds a new value on each read, so changing the copy never alters the preset.
        /// </summary>
        public static DrawOption Default => new()
        {
            TextHeight = 32,
            TextBottom = 16,
            BorderWidth = 1,
            SelectedBorderWidth = 2,
            CanvasmMinPadding = new Padding(70, 56, 70, 56),
            GridSpace = 10,
            GridColor = SKColors.Gray,
            BackgroundColor = SKColor.Parse("#F5F7F8"),
            GridThickness = 2,
            DrawGrid = false,
            DrawHoop = true,
            DrawFrameType = FrameType.FrameAndSize,
            DrawOutOfCanvasRect = false,
        };
    }
}
