/*
 * Message ids for user-action database results, numbered from 10900.
 */
using ScanCanvas.Messages;

namespace TelmeVo.Core.Messages;
public class UserActionMessage : MessageBase
{
    const int BASE = 10900;
    /// <summary>
    /// ユーザー操作情報のデータベース更新完了
    /// </summary>
    public const int USER_ACTION_DATA_UPDATE_SUCCESS = BASE + 0;
    /// <summary>
    /// ユーザー操作情報のデータベース削除完了
    /// </summary>
    public const int USER_ACTION_DATA_DELETE_SUCCESS = BASE + 1;

    /// <summary>
    /// All runs from BASE to USER_ACTION_DATA_DELETE_SUCCESS, the last id.
    /// </summary>
    public static new int[] All => GetAllMessage(BASE, USER_ACTION_DATA_DELETE_SUCCESS);
}
