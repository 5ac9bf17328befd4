namespace TelmeVo.Core.Models.Utils;

/// <summary>
/// 自由形状図形のコンテンツタイプ
/// </summary>
public enum FreeFormContentType {
    /// <summary>
    /// No explicit values; inserting a member renumbers those after it, and stored numbers would
    /// then shift.
    /// </summary>
    Colors,               // 色（プレインパターン)
    Patterns,             // パターン
    Images,               // 画像
    KaleidoscopePatterns, // 万華鏡モード時のパターン エリア
    KaleidoscopeImage,    // 万華鏡モード時の＜万華鏡モード画像＞という白いエリア
    Embroidery,           // 刺繍モード時の刺繍
    Text,                 // 作図文字
    EmbroideryText        // 刺繍文字
}
