/*
 * Renders the edit canvas with SkiaSharp and keeps the view model it creates informed. Each layout
 * stores the view size in the model, and each paint draws through the model, stores a snapshot of
 * the finished surface as its cache, then raises DidPaintSurface. Detaching from the window
 * disposes the model.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using FreeEditView.Core;

namespace FreeEditView.Android.Views {
    public class FreeEditableView : SkiaSharp.Views.Android.SKCanvasView {
        /// <summary>
        /// Created with the view and never replaced from outside. The scroll view hands this same
        /// instance to its gesture overlay.
        /// </summary>
        public FreeEditableViewModel ViewModel { get; private set; } = new();

        public FreeEditableView(Context context) : base(context) {
            
        }
        public FreeEditableView(Context context, IAttributeSet attrs) : base(context, attrs) {
            
        }
        public FreeEditableView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
            
        }
        protected FreeEditableView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {
        
        }

        public System.Action DidPaintSurface;

        protected override void OnDetachedFromWindow() {
            base.OnDetachedFromWindow();
            ViewModel.Dispose();
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom) {
            base.OnLayout(changed, left, top, right, bottom);
            // Runs on every layout pass, not only when the bounds change, so the model always
            // holds the current size.
            ViewModel.EditableViewSize = new ScanCanvas.Structures.DoubleSize((double)this.Width, (double)this.Height);
        }

        protected override void OnPaintSurface(SkiaSharp.Views.Android.SKPaintSurfaceEventArgs e) {
            base.OnPaintSurface(e);
            ViewModel.OnPaint(e.Surface.Canvas, e.Info.Width, (double)e.Info.Height);
            // The snapshot is taken after the model has drawn, so the cache holds this frame's
            // finished image before DidPaintSurface fires.
            ViewModel.Cache = e.Surface.Snapshot();
            DidPaintSurface?.Invoke();
        }

    }
}
