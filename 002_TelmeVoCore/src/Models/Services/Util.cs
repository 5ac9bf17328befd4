using TelmeVo.Core.Models.Common;
using PointF = ScanCanvas.Geometry.Point2D;
using RectF = ScanCanvas.Structures.Rect;

namespace TelmeVo.Core.Models.Services;

/// <summary>
/// None is last, so an unset Extension is SVG, not None.
/// </summary>
public enum Extension
{
    SVG,
    IMAGE,
    BMP,
    JPG,
    JPEG,
    GIF,
    PNG,
    HEIC,
    None
}

/// <summary>
/// 暗号化サービスの定義
/// </summary>
public interface IAESService
{
    /// <summary>
    /// Aesで文字列を暗号化する
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public byte[] EncryptStringWithAES(string source);

    /// <summary>
    /// AesでByte[]配列を文字列に復号化する
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public string DecryptToStringWithAES(byte[] source);
}
