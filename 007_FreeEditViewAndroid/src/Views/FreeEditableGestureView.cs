/*
 * Draws an overlay layer by passing each SkiaSharp paint pass to a view model that is assigned
 * from outside, so it renders from whatever state that model holds.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using FreeEditView.Core;

namespace FreeEditView.Android.Views {
    public class FreeEditableGestureView : SkiaSharp.Views.Android.SKCanvasView {
        public FreeEditableViewModel ViewModel { get; set; }

        public FreeEditableGestureView(Context context) : base(context) {
            
        }
        public FreeEditableGestureView(Context context, IAttributeSet attrs) : base(context, attrs) {
            
        }
        public FreeEditableGestureView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
            
        }
        protected FreeEditableGestureView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {
        
        }

        protected override void OnPaintSurface(SkiaSharp.Views.Android.SKPaintSurfaceEventArgs e) {
            base.OnPaintSurface(e);
            // With no view model set, this view draws nothing of its own. The width is passed as
            // an int and the height is widened to double.
            ViewModel?.OnPaintForGestureView(e.Surface.Canvas, e.Info.Width, (double)e.Info.Height);
        }
    }
}
