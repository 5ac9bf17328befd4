/*
 * Provides input devices that report no live input: the keyboard says no modifier is held and
 * never watches keys, the mouse position is always the default point, and the cursor registry
 * accepts nothing. The one working piece builds left-button mouse event arguments from a point,
 * converting it from the back canvas into the select, root and view canvases.
 */
using System;
using ScanCanvas.Structures;

namespace ScanCanvas.InputDevices
{
    public class InputDevices : IInputDevices
    {
        public IKeyboardDevice Keyboard { get; private set; }

        public IMouseDevice Mouse { get; private set; }
        public InputDevices()
        {
            Keyboard = new KeyboardDevice();
            Mouse = new MouseDevice();
        }

        /// <summary>
        /// Ignores manager and returns arguments with default values.
        /// </summary>
        public static SCMouseEventArgs CreateMouseEventArgs(IManager manager)
        {
            var args = new SCMouseEventArgs();
            return args;
        }
    }


    public class KeyboardDevice : IKeyboardDevice
    {

        public bool Shift => false;

        public bool Control => false;

        public bool RawControl => false;

        public bool Alt => false;

        public bool Command => false;

        public void EndWatchModifierKeys()
        {

        }

        /// <summary>
        /// Returns false without storing callback, so the callback is never invoked.
        /// </summary>
        public bool StartWatchModifierKeys(Action callback)
        {
            return false;
        }
    }

    public class MouseDevice : IMouseDevice
    {

        public CursorTypes Cursor { get; set; }
        public IUserCursor UserCursor { get; set; }

        /// <summary>
        /// Has no setter and is never assigned, so it stays null.
        /// </summary>
        public object ObjectAt { get; }

        public MouseDevice()
        {
            UserCursor = new UserCursor();
        }

        public DoublePoint GetPosition()
        {
            return new DoublePoint();
        }

        /// <summary>
        /// Global and local positions are the given point unchanged; the other three convert that
        /// point from CanvasBack into each target canvas.
        /// </summary>
        public static SCMouseEventArgs CreateMouseArgs(IManager manager, double x, double y)
        {
            var args = new SCMouseEventArgs();
            var point = new DoublePoint(x, y);
            var canvasManager = manager.CanvasManager;
            args.Button = MouseButton.Left;
            args.GlobalPosition = point;
            args.LocalPosition = point;
            args.SelectPosition = canvasManager.CanvasBack.ConvertPointTo(point, canvasManager.CanvasSelect);
            args.RootPosition = canvasManager.CanvasBack.ConvertPointTo(point, canvasManager.CanvasRoot);
            args.CanvasPosition = canvasManager.CanvasBack.ConvertPointTo(point, canvasManager.CanvasView);

            return args;
        }

    }

    public class UserCursor : IUserCursor
    {
        public UserCursor()
        {
        }

        /// <summary>
        /// Every registry call here is a no-op: queries and changes return false, and GetCursor
        /// returns null.
        /// </summary>
        public bool Assign<T>(T name, object target, bool force = false)
        {
            return false;
        }

        public void Unassign(object target)
        {
        }

        public bool Registered<T>(T name)
        {
            return false;
        }

        public bool Register<T>(T name, object cursor)
        {
            return false;
        }

        public bool Unregister<T>(T name)
        {
            return false;
        }

        public void SetGlobal<T>(T name)
        {
        }

        public object GetCursor<T>(T name)
        {
            return null;
        }
    }
}
