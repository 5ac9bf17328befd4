/*
 * Value sent with image messages: the encoded bytes and their size, plus flags for a decode in
 * progress and for an image over the limit.
 */
namespace TelmeVo.Core.Messages;

public struct ImageMessageModel
{
    public byte[] Image { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public bool IsDecoding { get; set; }
    public bool IsOutofLimit { get; set; }

    /// <summary>
    /// Has no bytes and zero size; status sets only IsDecoding.
    /// </summary>
    public static ImageMessageModel EmptyImage(bool status)
    {
        return new ImageMessageModel { Image = null, Width = 0, Height = 0, IsDecoding = status, IsOutofLimit = false };
    }

    /// <summary>
    /// Also empty, but marked out of limit and not decoding.
    /// </summary>
    public static ImageMessageModel OutOfLimitImage
    {
        get
        {
            return new ImageMessageModel { Image = null, Width = 0, Height = 0, IsDecoding = false, IsOutofLimit = true };
        }
    }
}
