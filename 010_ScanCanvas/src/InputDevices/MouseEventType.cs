/*
 * Kinds of mouse event: enter, exit, move, and left or right button down and up.
 */
namespace ScanCanvas.InputDevices
{
    public enum MouseEventType
    {
        Entered, 
        Exited, 
        Moved, 
        LeftButtonDown, 
        LeftButtonUp, 
        RightButtonDown, 
        RightButtonUp
    }
}
