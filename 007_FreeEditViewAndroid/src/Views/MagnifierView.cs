/*
 * Paints a white background, then hands drawing to the Paint callback with the canvas and the
 * surface's pixel width and height. The caller supplies all of the actual content.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using SkiaSharp;
using System;

namespace FreeEditView.Android.Views {
	public class MagnifierView : SkiaSharp.Views.Android.SKCanvasView {
        /// <summary>
        /// The callback's bool result is ignored by this view.
        /// </summary>
        public Func<SKCanvas, double, double, bool> Paint;

        public MagnifierView(Context context) : base(context) {
            
        }

        public MagnifierView(Context context, IAttributeSet attrs) : base(context, attrs) {
            
        }
        public MagnifierView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
            
        }
        protected override void OnPaintSurface(SkiaSharp.Views.Android.SKPaintSurfaceEventArgs e) {
            base.OnPaintSurface(e);
            // The Src blend overwrites every pixel, including alpha, so nothing from the previous
            // frame remains before the callback draws.
            e.Surface.Canvas.DrawColor(SKColors.White, SKBlendMode.Src);
            Paint?.Invoke(e.Surface.Canvas, e.Info.Width, (double)e.Info.Height);
        }
    }
}
