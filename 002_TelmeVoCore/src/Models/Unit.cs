namespace TelmeVo.Core.Models;

/// <summary>
/// 単位
/// </summary>
public enum Unit
{
    /// <summary>
    /// This is the only member, so it is also the default.
    /// </summary>
    MM
}
