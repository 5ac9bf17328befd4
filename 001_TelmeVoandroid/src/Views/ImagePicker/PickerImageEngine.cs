/*
 * Decodes a picture from its content uri in two passes: first only the bounds, to pick a sample
 * size, then the pixels at that reduction. Thumbnails and GIFs alike go through LoadImage, so no
 * animation is played, whatever SupportAnimatedGif holds.
 */
using Android.Graphics;

namespace TelmeVo.android.Views.ImagePicker;

/// <summary>
/// Loads the picker's pictures into image views, decoded at about the asked size (a GIF shows its
/// first frame).
/// </summary>
public class PickerImageEngine : IImageEngineInterface
{
    public bool SupportAnimatedGif { get; set; }

    public void LoadThumbnail(Context context, int resize, ImageView imageView, Android.Net.Uri uri) =>
        LoadImage(context, resize, resize, imageView, uri);

    public void LoadGifThumbnail(Context context, int resize, ImageView imageView, Android.Net.Uri uri) =>
        LoadImage(context, resize, resize, imageView, uri);

    public void LoadGifImage(Context context, int resizeX, int resizeY, ImageView imageView, Android.Net.Uri uri) =>
        LoadImage(context, resizeX, resizeY, imageView, uri);

    public void LoadImage(Context context, int resizeX, int resizeY, ImageView imageView, Android.Net.Uri uri)
    {
        try
        {
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            // The stream is opened twice because the bounds pass consumes the first one.
            using (var stream = context.ContentResolver.OpenInputStream(uri))
                BitmapFactory.DecodeStream(stream, null, options);
            // For example, a 4000 by 3000 picture asked at 300 by 300 gives min(13, 10) = 10.
            // BitmapFactory rounds this down to a power of two, so the picture decodes at 1/8,
            // which is 500 by 375. Max(1, …) keeps a zero size from dividing by zero.
            options.InSampleSize = Math.Max(1, Math.Min(options.OutWidth / Math.Max(1, resizeX), options.OutHeight / Math.Max(1, resizeY)));
            options.InJustDecodeBounds = false;
            using (var stream = context.ContentResolver.OpenInputStream(uri))
                imageView.SetImageBitmap(BitmapFactory.DecodeStream(stream, null, options));
        }
        catch
        {
            // Any failure, such as a missing uri or an unreadable stream, clears the view, so a
            // recycled cell shows no earlier picture.
            imageView.SetImageBitmap(null);
        }
    }
}
