using ScanCanvas.Messages;

namespace TelmeVo.Core.Messages;

/// <summary>
///  UIとCanvasの画像のやり取りの定義
/// </summary>
public class UiCanvasViewChangeMessage : MessageBase
{
    /// <summary>
    /// Ids run from 11400 to 11402, apart from the other message classes.
    /// </summary>
    const int BASE = 11400;

    /// <summary>
    /// UIからUpdate通知
    /// </summary>
    public const int UPDATE_UI = BASE + 0;

    /// <summary>
    /// CanvasViewModel破棄通知
    /// </summary>
    public const int VIEWMODEL_DISPOSED = BASE + 1;

    /// <summary>
    /// キャンバスに図形が追加されたか
    /// </summary>
    public const int IS_OBJECT_ADDED_IN_CANVAS = BASE + 2;

    /// <summary>
    /// The upper bound is the last id; a new id must become the bound here.
    /// </summary>
    public static new int[] All => GetAllMessage(BASE, IS_OBJECT_ADDED_IN_CANVAS);
}
