/*
 * Pairs a numeric hoop type with the raw bytes of an image.
 */
namespace TelmeVo.Core.Models.Utils;

public struct DetectInfo
{
    public int HoopType { get; set; }

    public byte[] Image { get; set; }
}
