/*
 * Image compression and decoding over base64 strings, streams, byte arrays and untyped objects.
 * Several overloads return the resulting bytes together with width and height.
 */
using System.IO;

namespace TelmeVo.Core.Models.Services;

/// <summary>
/// 画像圧縮サービスの定義
/// </summary>
public interface IImageCompressionService
{
    byte[] CompressImage(string imageBase64, double maxSize);
    (byte[] bytes, int width, int height) CompressImage(Stream stream, int maxSize = 960);
    (byte[] bytes, int width, int height, bool isOverSize) DecodeImage(Stream stream, Extension extension, bool checkModifyImageSize = false);
    /// <summary>
    /// Object overloads take and return untyped values, so callers must know the concrete image
    /// type.
    /// </summary>
    object CompressImageObj(object image, int maxImageSize = 960);
    (byte[] bytes, int width, int height) CompressImageOverSize(byte[] bytes, int width, int height, int maxSize = 20);
    object CompressImageOverSize(object obj, int maxSize = 20);
    byte[] CompressImageSizeByQuality(object data, Extension type, double limitSize = 10, int perMb = 1024);
}
