using Android.Graphics;

namespace TelmeVo.android.Utils;

public static class ImageUtil
{
    /// <summary>
    /// Longest side a picked picture is decoded to, as the picker's compression uses.
    /// </summary>
    public const int DefaultMaxSize = 960;

    /// <summary>
    /// Decodes the picture at the uri, subsampled so its longest side comes near DefaultMaxSize and
    /// turned upright by its EXIF orientation; null when it cannot be read.
    /// </summary>
    public static Bitmap? GetDefaultScaledImage(Context context, Android.Net.Uri uri)
    {
        using var stream = new MemoryStream();
        using (var input = context.ContentResolver.OpenInputStream(uri))
        {
            if (input == null)
                return null;
            input.CopyTo(stream);
        }

        var orientation = ExifInterfaceUtil.GetExifOrientation(stream);
        var options = new BitmapFactory.Options { InJustDecodeBounds = true };
        BitmapFactory.DecodeStream(stream, null, options);
        stream.Seek(0, SeekOrigin.Begin);
        options.InSampleSize = Math.Max(1, Math.Max(options.OutWidth, options.OutHeight) / DefaultMaxSize);
        options.InJustDecodeBounds = false;
        var bitmap = BitmapFactory.DecodeStream(stream, null, options);

        var rotate = ExifInterfaceUtil.GetRotate((Android.Media.Orientation)orientation);
        if (bitmap == null || rotate == 0)
            return bitmap;
        var matrix = new Matrix();
        matrix.PostRotate(rotate);
        return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
    }
}
