// Stand-in of Android's touch input: MotionEvent (made by the device), GestureDetector and ScaleGestureDetector.
using Android.Content;

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6,
        Pointer1Down = 5, Pointer2Down = 261, Pointer3Down = 517, Pointer1Up = 6, Pointer2Up = 262, Pointer3Up = 518,
        Mask = 255, PointerIndexMask = 65280, PointerIndexShift = 8,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float[] xs, ys;

        MotionEvent(long downTime, long eventTime, MotionEventActions action, float[] xs, float[] ys)
        {
            DownTime = downTime; EventTime = eventTime; Action = action; this.xs = xs; this.ys = ys;
        }

        /// <summary>One finger at (x, y).</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new(downTime, eventTime, action, [x], [y]);

        /// <summary>Stand-in: several fingers at once (xs[i], ys[i]); for PointerDown/PointerUp the index is put into the action.</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float[] xs, float[] ys)
            => new(downTime, eventTime, action, (float[])xs.Clone(), (float[])ys.Clone());

        public static MotionEvent Obtain(MotionEvent other) => new(other.DownTime, other.EventTime, other.Action, (float[])other.xs.Clone(), (float[])other.ys.Clone());

        public long DownTime { get; }
        public long EventTime { get; }
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public int ActionIndex => ((int)Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
        public int PointerCount => xs.Length;
        /// <summary>
        /// Ids equal indices here; on Android a finger keeps its id while earlier fingers lift, so
        /// ids and indices can differ.
        /// </summary>
        public int GetPointerId(int pointerIndex) => pointerIndex;
        public float GetX() => xs[0];
        public float GetY() => ys[0];
        public float GetX(int pointerIndex) => xs[pointerIndex];
        public float GetY(int pointerIndex) => ys[pointerIndex];
        /// <summary>
        /// These follow OffsetLocation here; Android's raw coordinates stay in screen space.
        /// </summary>
        public float RawX => GetX();
        public float RawY => GetY();

        public void OffsetLocation(float deltaX, float deltaY)
        {
            for (int i = 0; i < xs.Length; i++) { xs[i] += deltaX; ys[i] += deltaY; }
        }

        /// <summary>
        /// Does nothing here; Android returns the event to a pool, after which it must not be used.
        /// </summary>
        public void Recycle() { }
    }

    /// <summary>Finds taps and drags in the stream of touches: OnDown, then OnScroll per move past the touch slop, or OnSingleTapUp.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener listener;
        readonly float touchSlop;
        MotionEvent? down;
        float lastX, lastY;
        bool scrolling, multiTouch;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
            touchSlop = 8 * context.Resources.DisplayMetrics.Density;
        }

        /// <summary>
        /// Has no effect: this detector never reports long presses, flings or show presses.
        /// </summary>
        public bool IsLongpressEnabled { get; set; } = true;

        public bool OnTouchEvent(MotionEvent e)
        {
            float x = 0, y = 0;
            for (int i = 0; i < e.PointerCount; i++) { x += e.GetX(i); y += e.GetY(i); }
            x /= e.PointerCount; y /= e.PointerCount;
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    down = MotionEvent.Obtain(e);
                    lastX = x; lastY = y; scrolling = multiTouch = false;
                    return listener.OnDown(e);
                case MotionEventActions.PointerDown:
                case MotionEventActions.PointerUp:
                    multiTouch = true;
                    lastX = x; lastY = y;
                    return false;
                case MotionEventActions.Move:
                    if (down == null) return false;
                    float dx = lastX - x, dy = lastY - y;
                    if (!scrolling && Math.Abs(down.GetX() - x) < touchSlop && Math.Abs(down.GetY() - y) < touchSlop) return false;
                    scrolling = true;
                    lastX = x; lastY = y;
                    return listener.OnScroll(down, e, dx, dy);
                case MotionEventActions.Up:
                    bool handled = !scrolling && !multiTouch && down != null && listener.OnSingleTapUp(e);
                    down = null;
                    return handled;
                case MotionEventActions.Cancel:
                    down = null;
                    return false;
            }
            return false;
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent? e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent? e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }
    }

    /// <summary>Finds pinches: with two or more fingers down, the change of their spread around the focus point.</summary>
    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener listener;
        float previousSpan, currentSpan;
        bool inProgress;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { this.listener = listener; }

        public float ScaleFactor => previousSpan > 0 ? currentSpan / previousSpan : 1;
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public bool IsInProgress => inProgress;

        public bool OnTouchEvent(MotionEvent e)
        {
            var action = e.ActionMasked;
            bool ending = action is MotionEventActions.Up or MotionEventActions.Cancel or MotionEventActions.PointerUp;
            if ((ending || action == MotionEventActions.PointerDown) && inProgress)
            {
                listener.OnScaleEnd(this);
                inProgress = false;
            }
            int skip = action == MotionEventActions.PointerUp ? e.ActionIndex : -1;
            int count = e.PointerCount - (skip >= 0 ? 1 : 0);
            if (count < 2 || action is MotionEventActions.Up or MotionEventActions.Cancel) return true;
            float fx = 0, fy = 0;
            for (int i = 0; i < e.PointerCount; i++) if (i != skip) { fx += e.GetX(i); fy += e.GetY(i); }
            FocusX = fx / count; FocusY = fy / count;
            float span = 0;
            for (int i = 0; i < e.PointerCount; i++) if (i != skip) span += MathF.Sqrt(MathF.Pow(e.GetX(i) - FocusX, 2) + MathF.Pow(e.GetY(i) - FocusY, 2));
            // Android doubles the mean x and y distances separately and takes their hypotenuse;
            // with two fingers both ways give the same span, with more they differ.
            span = span / count * 2;
            // Begins as soon as two fingers are down; Android waits until the span has moved past
            // a slop and reached a minimum.
            if (!inProgress)
            {
                previousSpan = currentSpan = span;
                inProgress = listener.OnScaleBegin(this);
                return true;
            }
            currentSpan = span;
            if (action == MotionEventActions.Move && listener.OnScale(this)) previousSpan = currentSpan;
            return true;
        }

        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }
    }
}
