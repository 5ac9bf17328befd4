using Orientation = Android.Media.Orientation;
using AndroidX.ExifInterface.Media;

namespace TelmeVo.android.Utils;

public static class ExifInterfaceUtil
{
    /// <summary>
    /// The EXIF orientation of the image in the stream (Normal when it has none). The stream is read
    /// from its start and left at its start.
    /// </summary>
    public static int GetExifOrientation(Stream stream)
    {
        stream.Seek(0, SeekOrigin.Begin);
        try
        {
            return new ExifInterface(stream).GetAttributeInt(ExifInterface.TagOrientation, ExifInterface.OrientationNormal);
        }
        catch
        {
            return ExifInterface.OrientationNormal;
        }
        finally
        {
            stream.Seek(0, SeekOrigin.Begin);
        }
    }

    /// <summary>
    /// Degrees to turn the picture so that it stands upright.
    /// </summary>
    public static int GetRotate(Orientation orientation) => orientation switch
    {
        Orientation.Rotate90 => 90,
        Orientation.Rotate180 => 180,
        Orientation.Rotate270 => 270,
        _ => 0
    };
}
