/*
 * Hosts an editable canvas and a gesture overlay canvas in one inflated layout, and turns raw
 * touch input into calls on the view model the two share. Each touch event is first checked for
 * lift and extra-finger actions, which end the current touch in the view model. It is then fed to
 * three detectors: pan and tap, pinch, and two-finger rotate, whose callbacks are implemented
 * here. Each callback first asks the view model to act on the selected object, and moves or zooms
 * the canvas only when that fails and the edit mode allows it. While the edit mode uses the
 * overlay, moves redraw only the overlay, and gesture ends redraw both layers.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using FreeEditView.Core;
using System;
using System.ComponentModel;

namespace FreeEditView.Android.Views {
    [Register("freeeditview.android.views.FreeEditableScrollView")]
    [DesignTimeVisible(true)]
    public class FreeEditableScrollView : FrameLayout, ScaleGestureDetector.IOnScaleGestureListener, GestureDetector.IOnGestureListener, RotateGestureDetector.IRotateGestureListener {
        /// <summary>
        /// Raised with ActionDown when the view model accepts a new touch. It is raised with
        /// ActionUp on lift or extra-finger events, and also while a move is reported as in
        /// progress.
        /// </summary>
        public Action<FreeEditableViewModel.TouchState> TouchChanged;
        public FreeEditableView EditableView { get; private set; }

        private ScaleGestureDetector scaleGestureDetector;
        private GestureDetector gestureDetector;

        private RotateGestureDetector rotateGestureDetector;

        public FreeEditableGestureView GestureView { get; private set; }

        /// <summary>
        /// Set when a pinch begins in a canvas-editable mode, so OnScaleEnd skips the end-of-change
        /// notification that object pinches get. OnScaleEnd clears it again.
        /// </summary>
        private bool isScalingCanvas;
        /// <summary>
        /// Set by OnDown and cleared at the first scroll of that touch. This sends OnTouchDown to
        /// the view model once per touch, and only when the finger starts moving.
        /// </summary>
        private bool isTouchDown;

        public FreeEditableScrollView(Context context) : base(context) {
            InitData(context);
        }

        public FreeEditableScrollView(Context context, IAttributeSet attrs) : base(context, attrs) {
            InitData(context);
        }

        public FreeEditableScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
            InitData(context);
        }

        public FreeEditableScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) {
            InitData(context);
        }

        /// <summary>
        /// Every public constructor runs this. The inflated layout must contain views with the
        /// editable_view and gesture_view ids, because both lookups are dereferenced at once.
        /// </summary>
        void InitData(Context context) {
            // Lets the child views draw past their own bounds.
            ClipChildren = false;
            LayoutInflater.From(context).Inflate(Resource.Layout.view_free_editable_scroll_layout, this, true);
            EditableView = FindViewById<FreeEditableView>(Resource.Id.editable_view);
            EditableView.ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            GestureView = FindViewById<FreeEditableGestureView>(Resource.Id.gesture_view);
            // The overlay reads the same model instance as the editable view, so both render one
            // document state.
            GestureView.ViewModel = EditableView.ViewModel;
            // Starts hidden, and ViewModel_PropertyChanged shows or hides it as the edit mode
            // changes.
            GestureView.Visibility = ViewStates.Gone;

            scaleGestureDetector = new ScaleGestureDetector(context, this);
            // With long press off, a touch held still before moving still goes on to reach
            // OnScroll.
            gestureDetector = new GestureDetector(context, this) {
                IsLongpressEnabled = false,
            };
            rotateGestureDetector = new RotateGestureDetector(this);
        }

        /// <summary>
        /// Only EditMode changes matter here. A mode that uses the overlay shows and redraws it,
        /// and any other mode hides it.
        /// </summary>
        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(EditableView.ViewModel.EditMode)) {
                if (EditableView.ViewModel.EditMode.IsUseGestureView()) {
                    GestureView.Visibility = ViewStates.Visible;
                    GestureView.Invalidate();
                }
                else {
                    GestureView.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Receives the target scale already computed and clamped in OnScale, not the per-event
        /// factor. The center is the pinch focus in view coordinates.
        /// </summary>
        void PostScale(double scale, float centerX, float centerY) {
            EditableView.ViewModel.ScaleCanvas(scale, centerX, centerY);
            InvalidateAllSubView();
        }

        /// <summary>
        /// The selected object gets the first chance to move, using negated deltas because the
        /// detector's distances run from the new position back to the old one. If no object moves,
        /// the canvas scrolls with the raw deltas when the mode allows it. Setting
        /// forceScrollContentView skips the object and always tries the canvas.
        /// </summary>
        void ProcessScroll(float deltaX, float deltaY, bool forceScrollContentView = false) {
            if (!forceScrollContentView && EditableView.ViewModel.ScrollSelectedObject(-deltaX, -deltaY)) {
                InvalidateView();
            }
            else if (forceScrollContentView || EditableView.ViewModel.EditMode.IsCanvasEditable()) {

                // Redraws only when the view model reports that the canvas actually moved.
                if (EditableView.ViewModel.ScrollCanvas(deltaX, deltaY)) {
                    InvalidateAllSubView();
                }
            }
        }
        /// <summary>
        /// Resizes both child views to this view's current size and scrolls back to the origin. The
        /// casts require both children to carry FrameLayout layout params.
        /// </summary>
        public void ResetLayout() {
            var layoutParams = (LayoutParams)EditableView.LayoutParameters;
            layoutParams.Width = Width;
            layoutParams.Height = Height;
            EditableView.LayoutParameters = layoutParams;
            var gestureLayoutParams = (LayoutParams)GestureView.LayoutParameters;
            // The gesture view is sized like this view, so it covers the canvas it mirrors.
            gestureLayoutParams.Width = Width;
            gestureLayoutParams.Height = Height;
            GestureView.LayoutParameters = gestureLayoutParams;
            this.ScrollTo(0, 0);
        }
        /// <summary>
        /// Assigning child layout params requests another layout. The changed check keeps that from
        /// repeating once the bounds stay the same.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom) {
            base.OnLayout(changed, left, top, right, bottom);
            if (changed) {
                ResetLayout();
            }
        }
        /// <summary>
        /// Every event is consumed here and true is returned. The action is compared whole, pointer
        /// index included, and the listed cases end the current touch in the view model before the
        /// detectors see the event. This means a second finger landing closes the one-finger touch
        /// before a pinch or rotate begins.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e) {
            switch (e.Action) {
                case MotionEventActions.Up:
                case MotionEventActions.PointerDown:
                case MotionEventActions.Pointer2Down:
                case MotionEventActions.Pointer3Down:
                    EditableView.ViewModel.OnTouchUp((double)e.GetX(), (double)e.GetY());
                    EditableView.ViewModel.GestureDidChange();
                    InvalidateAllSubView();
                    TouchChanged?.Invoke(FreeEditableViewModel.TouchState.ActionUp);
                    break;
            }
            // Each detector keeps its own state and sees every event in this order: pan and tap,
            // then pinch, then rotate.
            gestureDetector.OnTouchEvent(e);
            scaleGestureDetector.OnTouchEvent(e);
            rotateGestureDetector.OnTouchEvent(e);
            return true;
        }
        /// <summary>
        /// While the overlay is in use, only it is redrawn and the editable canvas keeps its last
        /// frame. forceUpdateEditView redraws the editable view instead.
        /// </summary>
        void InvalidateView(bool forceUpdateEditView = false) {
            if (!forceUpdateEditView && EditableView.ViewModel.EditMode.IsUseGestureView()) {
                GestureView.Invalidate();
            }
            else {
                EditableView.Invalidate();
            }
        }
        /// <summary>
        /// Always redraws the canvas, and redraws the overlay only when it is visible. It is used
        /// after canvas transforms and at gesture ends, when both layers may have changed.
        /// </summary>
        public void InvalidateAllSubView() {
            EditableView.Invalidate();
            if (GestureView.Visibility == ViewStates.Visible) {
                GestureView.Invalidate();
            }
        }
#region Scale Delegate
        /// <summary>
        /// Returning true makes the detector measure ScaleFactor from the previous event, not from
        /// the pinch start. For example, a current scale of 2 with a factor of 1.1 gives 2.2, which
        /// is clamped to 2 when MaxCanvasZoomScale is 2. A limit of -1 means that side has no
        /// limit.
        /// </summary>
        public bool OnScale(ScaleGestureDetector detector) {
            if (!Enabled) {
                return true;
            }
            if (EditableView.ViewModel.ScaleSelectedObject(detector.ScaleFactor)) {
                InvalidateView();
                return true;
            }
            if (EditableView.ViewModel.EditMode.IsCanvasEditable()) {
                // The canvas is not zoomed while the document reports a selection in progress.
                if (EditableView.ViewModel.Document.IsSelecting) {
                    return true;
                }
                var scale = EditableView.ViewModel.CurrentCanvasScale * detector.ScaleFactor;
                if (EditableView.ViewModel.MaxCanvasZoomScale != -1 && scale > EditableView.ViewModel.MaxCanvasZoomScale) {
                    scale = EditableView.ViewModel.MaxCanvasZoomScale;
                }
                else if (EditableView.ViewModel.MinCanvasZoomScale != -1 && scale < EditableView.ViewModel.MinCanvasZoomScale) {
                    scale = EditableView.ViewModel.MinCanvasZoomScale;
                }
                PostScale(scale, detector.FocusX, detector.FocusY);
            }
            return true;
        }

        /// <summary>
        /// Canvas pinches set isScalingCanvas and skip GestureWillChange. Any other pinch announces
        /// a coming change, which OnScaleEnd closes with GestureDidChange.
        /// </summary>
        public bool OnScaleBegin(ScaleGestureDetector detector) {
            if (Enabled && EditableView.ViewModel.EditMode.IsCanvasEditable()) {
                isScalingCanvas = true;
                return true;
            }
            EditableView.ViewModel.GestureWillChange();
            return true;
        }

        public void OnScaleEnd(ScaleGestureDetector detector) {
            if (isScalingCanvas) {
                isScalingCanvas = false;
                return;
            }
            EditableView.ViewModel.GestureDidChange();
            InvalidateAllSubView();
        }
#endregion
#region Gesture Delegate
        /// <summary>
        /// Only records the press. The view model hears of it at the first scroll, or through
        /// OnSingleTapUp if the finger lifts without moving.
        /// </summary>
        public bool OnDown(MotionEvent e) {
            isTouchDown = true;
            return true;
        }

        /// <summary>
        /// Flings are consumed and ignored.
        /// </summary>
        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) {
            return true;
        }

        /// <summary>
        /// On the first scroll of a touch, e1 is the original Down event, so the view model
        /// receives the touch-down at the starting point with the current pointer count. If the
        /// model accepts the touch, the result is drawn and ActionDown is raised; otherwise
        /// GestureWillChange is called. Every scroll then goes to OnTouchMove. A valid move is
        /// drawn and the canvas is left alone; otherwise the distances go to ProcessScroll.
        /// </summary>
        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) {
            if (!Enabled) {
                return true;
            }
            if (e1.Action == MotionEventActions.Down && isTouchDown) {
                isTouchDown = false;
                if (EditableView.ViewModel.OnTouchDown(e1.GetX(), e1.GetY(), e2.PointerCount)) {
                    InvalidateView();
                    TouchChanged?.Invoke(FreeEditableViewModel.TouchState.ActionDown);
                }
                else {
                    EditableView.ViewModel.GestureWillChange();
                }
            }
            (bool valid, bool isMoving) = EditableView.ViewModel.OnTouchMove(e2.GetX(), e2.GetY(), e2.PointerCount);
            if (valid) {
                if (isMoving) {
                    TouchChanged?.Invoke(FreeEditableViewModel.TouchState.ActionUp);
                }
                InvalidateView();
                return true;
            }
            ProcessScroll(distanceX, distanceY);
            return true;
        }
        public void OnShowPress(MotionEvent e) {

        }

        /// <summary>
        /// The view model calls back once it has handled the tap. Post queues the redraw on the UI
        /// thread's message queue instead of drawing inside that callback.
        /// </summary>
        public bool OnSingleTapUp(MotionEvent e) {
            EditableView.ViewModel.OnSingleTap(e.GetX(), e.GetY(), () => {
                Post(() => InvalidateView());
            });
            return true;
        }

        public void OnLongPress(MotionEvent e) {
            
        }
#endregion

        #region Rotate Delegate

        /// <summary>
        /// Angle is the per-event change in degrees. A redraw is queued only when the view model
        /// applied it to a selected object.
        /// </summary>
        public void OnRotate(RotateGestureDetector detector) {
            if (EditableView.ViewModel.RotateSelectedObject(detector.Angle)) {
                Post(() => InvalidateView());
            }
        }

        /// <summary>
        /// Like the other rotate callbacks, this is deferred with Post, so it runs after the
        /// current touch event finishes dispatching.
        /// </summary>
        public void OnRotateStart() {
            Post(EditableView.ViewModel.GestureWillChange);
        }

        public void OnRotateEnd() {
            Post(() => {
                EditableView.ViewModel.GestureDidChange();
                InvalidateAllSubView();
            });
        }
        #endregion
    }
}
