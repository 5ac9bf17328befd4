namespace TelmeVo.Core.Models.Common;

/// <summary>
/// 刺繍中央色定義
/// </summary>
public enum EmbMarkColor
{
    /// <summary>
    /// Analogous and Cross are 0, the values of unset EmbColor and EmbShape settings.
    /// </summary>
    Analogous,
    Other
}

/// <summary>
/// 刺繍中央マーク定義
/// </summary>
public enum EmbMarkShape
{
    Cross,
    Round
}

/// <summary>
/// 編集画面の作図ファイルの拡張子定義
/// </summary>
public enum FileType
{
    /// <summary>
    /// This is the only member, so it is the value of every unset FileType.
    /// </summary>
    DRAWING_SVG
}
