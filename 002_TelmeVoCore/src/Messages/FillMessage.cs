/*
 * Defines fill-related message ids as consecutive integers starting at 10400, and collects them in
 * All.
 */
using ScanCanvas.Messages;

namespace TelmeVo.Core.Messages;

public class FillMessage : MessageBase
{
    private const int BASE = 10400;
    public const int CHANGE_PATTERN = BASE + 0;
    public const int CHANGE_COLOR = BASE + 1;
    public const int CHANGE_PATTERN_IMAGE = BASE + 2;
    public const int CHANGE_PHOTO_FILTER = BASE + 3;
    public const int CHANGE_GRADIENT = BASE + 4;
    public const int CHANGE_PATTERN_DIRECTION = BASE + 5;
    public const int CHANGE_CANVAS_SIZE = BASE + 6;
    public const int CHANGE_PATTERN_SIZE = BASE + 7;
    public const int CHANGE_KALEIDOSCOPE_PIECE = BASE + 8;
    public const int CHANGE_EMBROIDERY = BASE + 9;
    public const int CHANGE_COLOR_SHUFFLE = BASE + 10;
    public const int CHANGE_MYPATTERN = BASE + 11;
    public const int CHANGE_SELECTEDPATTERN = BASE + 12;

    /// <summary>
    /// All is built from BASE up to CHANGE_SELECTEDPATTERN, so adding an id after it means moving
    /// this upper bound.
    /// </summary>
    public static new int[] All => GetAllMessage(BASE, CHANGE_SELECTEDPATTERN);
}
