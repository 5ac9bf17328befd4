/*
 * Holds shared defaults for the canvas view: border width, pen spacing, text padding, zoom scale
 * and the SkiaSharp colours used in drawing.
 */
using SkiaSharp;

namespace FreeEditView.Core
{
    public class Constants
    {
        public const float DefaultCanvasBorderWidth = 1;
        public static readonly int DefaultPenMinDistanceSC = 200;
        public const float DefaultTextDrawPaddingPX = 15;
        /// <summary>
        /// Alpha 153 of 255, about 60% opaque, which is the same for the iOS colour below.
        /// </summary>
        public static readonly SKColor CanvasSizeTextColorForAndroid = new SKColor(0, 0, 0, 153);
        public static readonly SKColor CanvasSizeTextColorForIOS = new SKColor(60, 60, 67, 153);
        /// <summary>
        /// The three-argument SKColor constructor makes a fully opaque colour.
        /// </summary>
        public static readonly SKColor DefaultBackgroundColor = new SKColor(244, 244, 244);
        public static readonly SKColor DefaultEraserDotColor = new SKColor(0, 0, 0);
        /// <summary>
        /// Translucent white at alpha 200 of 255.
        /// </summary>
        public static readonly SKColor PatternMaskBackgroundColor = new SKColor(255, 255, 255, 200);
        public const double CanvasDefaultZoomScale = 1.0;
        public static readonly SKColor SelectedBorderColor = new SKColor(75, 106, 217);
        /// <summary>
        /// Parsed as #AARRGGBB: black at alpha 0x66, which is 102 of 255 or 40% opaque.
        /// </summary>
        public static readonly SKColor SelectedBorderColorGary40 = SKColor.Parse("#66000000");
    }
}
