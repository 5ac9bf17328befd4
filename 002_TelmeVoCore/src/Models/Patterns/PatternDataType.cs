namespace TelmeVo.Core.Models.Patterns;

/// <summary>
/// パターンデータタイプ
/// </summary>
public enum PatternDataType
{
    /// <summary>
    /// This is the only member, value 0.
    /// </summary>
    DrawingPatterns
}
