namespace TelmeVo.Core.Models;

/// <summary>
/// Function Type(SVG画像で使用)
/// </summary>
public enum FunctionType
{
    /// <summary>
    /// Print is 0, so an unset Function in ImageCreatorSetting is Print.
    /// </summary>
    Print,  // Print
    Cut,    // Cut
    Emb     // Emb
}
