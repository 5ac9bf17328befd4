using Android.Views;
using System;

namespace FreeEditView.Android.Views {
    /// <summary>
    /// Reports the change in angle between two fingers from one event to the next; any event
    /// without exactly two pointers resets the baseline.
    /// </summary>
    public class RotateGestureDetector {
        public double Angle {  get; private set; }

        double? lastAngle;
        readonly IRotateGestureListener listener;

        public RotateGestureDetector(IRotateGestureListener listener) {
            this.listener = listener;
        }

        public void OnTouchEvent(MotionEvent ev) {
            if (ev is null || ev.PointerCount != 2) {
                lastAngle = null;
            }
            else {
                // Two fingers start with the pointer-down of the finger that makes two, never with Down.
                if (ev.ActionMasked == MotionEventActions.PointerDown) {
                    listener?.OnRotateStart();
                }
                var angle = ComputeAngle(ev);
                if (lastAngle.HasValue) {
                    // Angle is a per-event change in degrees, not a running total; for example,
                    // 0.1 rad comes out as about 5.73°. The change is taken within ±180° so that
                    // crossing the wrap of atan2 from pi to -pi stays a small change.
                    Angle = ToDegrees(Math.IEEERemainder(angle - lastAngle.Value, 2 * Math.PI));
                    listener?.OnRotate(this);
                }
                lastAngle = angle;
                if (ev.Action == MotionEventActions.Up ||
                    ev.Action == MotionEventActions.PointerUp ||
                    ev.Action == MotionEventActions.Pointer2Up ||
                    ev.Action == MotionEventActions.Pointer3Up ||
                    ev.Action == MotionEventActions.Cancel) {
                    listener?.OnRotateEnd();
                }
            }
        }

        static double ComputeAngle(MotionEvent ev) {
            float x = ev.GetX(0) - ev.GetX(1);
            float y = ev.GetY(0) - ev.GetY(1);
            return Math.Atan2(y, x);
        }

        static double ToDegrees(double angrad) {
            return angrad * 180 / Math.PI;
        }


        public interface IRotateGestureListener {
            void OnRotateStart();
            void OnRotate(RotateGestureDetector detector);
            void OnRotateEnd();
        }
    }
}
