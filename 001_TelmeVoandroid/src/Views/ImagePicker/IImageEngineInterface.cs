/*
 * Declares what an image picker needs from an image-loading engine: thumbnail and full loads of a
 * URI into an ImageView, each in still and GIF forms, plus a switch for animated GIF support.
 */
using Android.Content;
using Android.Widget;
using System;

namespace TelmeVo.android.Views.ImagePicker
{
    public interface IImageEngineInterface
    {
        void LoadThumbnail(Context context, int resize, ImageView imageView, Android.Net.Uri uri);

        void LoadGifThumbnail(Context context, int resize, ImageView  imageView, Android.Net.Uri uri);

        void LoadImage(Context context, int resizeX, int resizeY, ImageView imageView, Android.Net.Uri uri);



        void LoadGifImage(Context context, int resizeX, int resizeY, ImageView imageView, Android.Net.Uri uri);

        bool SupportAnimatedGif { get; set; }
    }
}
