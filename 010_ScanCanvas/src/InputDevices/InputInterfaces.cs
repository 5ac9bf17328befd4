/*
 * Input-device contracts: a provider exposes one keyboard and one mouse, and CursorTypes names two
 * cursor kinds.
 */
namespace ScanCanvas.InputDevices
{
    public interface IInputDevices
    {
        IKeyboardDevice Keyboard { get; }
        IMouseDevice Mouse { get; }
    }

    public interface IKeyboardDevice
    {
    }

    public interface IMouseDevice
    {
    }

    public interface IUserCursor
    {
    }

    public enum CursorTypes
    {
        Default,
        MoveAll
    }
}
