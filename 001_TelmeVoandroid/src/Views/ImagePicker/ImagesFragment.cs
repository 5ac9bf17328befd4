/*
 * Shows the photos of one album in a grid and turns a tapped photo into image data for the view
 * model. NewInstance stores the Album in the arguments, and OnViewCreated reads it back, sizes the
 * grid and asks an AlbumMediaCollection to load its media. The media comes back through
 * LoadAlbumMedia into a SinglePhotoAdapter. Taps reach OnMediaClick from the adapter. In Normal
 * pick mode the photo is read and compressed or decoded off the main thread and the result is
 * pushed to the view model. In every mode the click is also passed on to the host activity if it
 * listens for media clicks.
 */
using System;
using System.IO;
using Android.Content;
using Android.Database;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using TelmeVo.android.Utils;
using TelmeVo.android.Views.Base;
using TelmeVo.android.Views.Widget;
using TelmeVo.Core;
using TelmeVo.Core.Messages;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.ViewModels;
using System.ComponentModel;
using Microsoft.Maui.ApplicationModel;
using System.Threading.Tasks;

namespace TelmeVo.android.Views.ImagePicker
{

    /// <summary>
    /// Acts as the media callback for AlbumMediaCollection and as the adapter's click listener.
    /// </summary>
    public class ImagesFragment : BaseFragment<ImagePatternViewModel>,AlbumMediaCollection.IAlbumMediaCallback,
       SinglePhotoAdapter.IOnMediaClickListener
    {

            public const string ExtraAlbum = "extra_album";

             private readonly AlbumMediaCollection albumMediaCollection = new AlbumMediaCollection();
             RecyclerView recyclerView;
             SinglePhotoAdapter singlePhotoAdapter;
            /// <summary>
            /// The host activity, if it implements the click interface; otherwise this stays null
            /// and clicks are not passed on.
            /// </summary>
            private SinglePhotoAdapter.IOnMediaClickListener mediaClickListener;

            public static ImagesFragment NewInstance(Album album)
            {

                ImagesFragment fragment = new ImagesFragment();
                var args = new Bundle();
                args.PutParcelable(ExtraAlbum, album);
                fragment.Arguments = args;
                return fragment;
            }

            public override void OnAttach(Context context)
            {
                base.OnAttach(context);
                if(context is SinglePhotoAdapter.IOnMediaClickListener listener)
                {
                    mediaClickListener = listener;
                }
            }
            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                return inflater.Inflate(Resource.Layout.picker_image_fragment,container,false);
            }

            public override void OnViewCreated(View view, Bundle savedInstanceState)
            {
                //recyclerView
               recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler_view);

                recyclerView.HasFixedSize =true;

                singlePhotoAdapter = new SinglePhotoAdapter(recyclerView,ViewModel);
                singlePhotoAdapter.RegisterOnMediaClickListener(this);
                //配置 recyclerview;
                SelectionSpec spec = SelectionSpec.Instance;
               // A positive GridExpectedSize wins and derives the column count from the screen
               // width; otherwise the fixed SpanCount from the spec is used.
               int spanCount = spec.GridExpectedSize > 0 ? GetSpanCount(Context,spec.GridExpectedSize) : spec.SpanCount;
                recyclerView.SetLayoutManager(new GridLayoutManager(Context, spanCount));
                var spacing = Resources.GetDimensionPixelSize(Resource.Dimension.media_grid_spacing);
               recyclerView.AddItemDecoration( new GridInsetDecoration(spanCount, spacing, false));
                recyclerView.SetAdapter(singlePhotoAdapter);
                // The collection must be created with this callback before Load, which delivers
                // the cursor to LoadAlbumMedia.
                albumMediaCollection.OnCreate(Activity, this);
                Album album;
                // From Android 13 the typed GetParcelable overload is used; older versions use the
                // untyped one and cast.
                if(Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                {
                    album = (Album)Arguments.GetParcelable(ExtraAlbum, Java.Lang.Class.FromType(typeof(Album)));
                }
                else
                {
                     album = (Album)Arguments.GetParcelable(ExtraAlbum);
                }
                albumMediaCollection.Load(album,false);
            }

            /// <summary>
            /// Divides the screen width by the wanted cell width and rounds to even on a tie. For
            /// example, 1080 pixels over 300 gives 3.6, so 4 columns, and 1080 over 240 gives 4.5,
            /// so 4. A result of 0, such as 100 over 300, becomes 1 so the grid always has a
            /// column.
            /// </summary>
            public int GetSpanCount(Context context, int gridExpectedSize) {
                int spanCount = (int) Math.Round((float)context.Resources.DisplayMetrics.WidthPixels / gridExpectedSize);
                return spanCount == 0 ? 1 : spanCount;
            }

            /// <summary>
            /// RefreshMediaGrid and RefreshSelection both redraw every cell.
            /// </summary>
            public void RefreshMediaGrid()
            {
                singlePhotoAdapter.NotifyDataSetChanged();
            }

            public void RefreshSelection()
            {
                    singlePhotoAdapter.NotifyDataSetChanged();
            }


            /// <summary>
            /// The adapter takes the cursor from AlbumMediaCollection; a null cursor in
            /// ResetAlbumMedia empties the grid.
            /// </summary>
            public void LoadAlbumMedia(ICursor cursor)
            {
                //加载图片
                singlePhotoAdapter.SwapCursor(cursor);
            }

            public void ResetAlbumMedia()
            {
                //重置加载
                singlePhotoAdapter.SwapCursor(null);
            }

            public override void OnDestroyView()
            {
                base.OnDestroyView();
                // Releases the media loader when the view goes away. A new view builds a fresh
                // adapter and loads again in OnViewCreated.
                albumMediaCollection.OnDestroy();
            }

            /// <summary>
            /// Reading and decoding run on a worker thread. When that work returns false or fails,
            /// EmptyImage(false) is posted.
            /// </summary>
            public void OnMediaClick(Album album, MediaItem item, int adapterPosition)
            {
            if(ImagePickerFragment.PickModel == ImagePickerFragment.ImagePickMode.Normal)
            {
                    // EmptyImage(true) is posted before the background work starts, so the view
                    // model sees a placeholder while decoding runs.
                    ViewModel.ChangePatternImage(ImageMessageModel.EmptyImage(true));
                 #pragma warning disable CS4014
                _=Task.Run(()=>{
                       return  GetCompressImage(item, result=>{
                            if(ViewModel == null)
                            {
                                ViewModel.ChangePatternImage(ImageMessageModel.EmptyImage(false));
                                return;
                            }
                           ViewModel.ChangePatternImage(result);
                        });
                    }).ContinueWith(obj=>{
                        // Result is false for a null item, a null buffer, or a mode other than
                        // Normal; a failed read or decode faults the task.
                        if(obj.IsFaulted || !obj.Result || ViewModel == null)
                        {
                            ViewModel.ChangePatternImage(ImageMessageModel.EmptyImage(false));
                            return;
                        }
                    });
                    #pragma warning restore CS4014
            }
                // The activity listener is called for every tap, whatever the pick mode, with the
                // album read again from the arguments.
                if(Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                {
                    mediaClickListener?.OnMediaClick((Album)Arguments.GetParcelable(ExtraAlbum, Java.Lang.Class.FromType(typeof(Album))), item, adapterPosition);
                }
                else
                {
                    mediaClickListener?.OnMediaClick((Album)Arguments.GetParcelable(ExtraAlbum), item, adapterPosition);
                }
            }

             /// <summary>
             /// Returns true whenever a result was handed to the callback, including the
             /// out-of-limit result. Returns false when there is no item or no buffer, or when the
             /// mode is not Normal.
             /// </summary>
             bool GetCompressImage(MediaItem item ,Action<ImageMessageModel> resultCallback)
            {
                if(item == null)
                {
                    return false;
                }
                if(ImagePickerFragment.PickModel == ImagePickerFragment.ImagePickMode.Normal)
                {

                  // The whole file is copied into memory so its length can be checked and the same
                  // bytes decoded after the input stream is closed.
                  var stream  =   new MemoryStream();
                   using (var input = Context.ContentResolver.OpenInputStream(item.ContentUri))
                   {
                   input.CopyTo(stream);
                   stream.Seek(0, SeekOrigin.Begin);
                    // The limit is compared against the raw byte count of the file, before any
                    // decoding; the copy, rewound, is what gets decoded.
                    if(stream.Length > ViewModel.MaxImageSize)
                    {
                        if(resultCallback != null)
                        {
                            resultCallback.Invoke(ImageMessageModel.OutOfLimitImage);
                        }
                        return true;
                    }
                   }
                    (byte[] ImgBuffer, int Width, int Height) argFilterBuffer=(null,0,0);
                    // With compression on, the image goes through CompressImage with 960 as its
                    // size argument. Otherwise it is decoded with an extension taken from the
                    // content resolver's MIME type. In that case a true fourth value from
                    // DecodeImage means the image is over the limit.
                    if(ViewModel.IsCompressImage)
                    {
                        argFilterBuffer = ICM.Resolve<IImageCompressionService>().CompressImage(stream, 960);
                    }
                    else
                    {
                        var extension = EnvironmentServiceBase.GetExtensionByImageFile(((Android.Content.Context)Activity).ContentResolver.GetType(item.ContentUri));
                        var decodeImageResult = ICM.Resolve<IImageCompressionService>().DecodeImage(stream,extension, true);
                        if(decodeImageResult.Item4)
                        {
                            if(resultCallback != null)
                            {
                                resultCallback.Invoke(ImageMessageModel.OutOfLimitImage);
                            }
                            return true;
                        }
                        argFilterBuffer = (decodeImageResult.Item1,decodeImageResult.Item2,decodeImageResult.Item3);
                    }
                  
                   // A null buffer from either path returns false, which the continuation in
                   // OnMediaClick turns into EmptyImage(false).
                   if(argFilterBuffer.ImgBuffer == null)
                   {
                          return false;
                   }
                   if(resultCallback != null)
                   {
                    resultCallback.Invoke(new ImageMessageModel{
                        Image = argFilterBuffer.ImgBuffer,
                        Width=argFilterBuffer.Width,
                        Height=argFilterBuffer.Height,
                        IsDecoding =false,
                        IsOutofLimit =false
                    });
                   }
                    return true;
                }
               return false;
            }

        public override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
           // Property change events are handled on the main thread because the handler touches the
           // adapter. Only EditDataChanged clears the grid selection and redraws it.
           MainThread.BeginInvokeOnMainThread(()=>{
               if(e.PropertyName.Equals(nameof(ImagePatternViewModel.EditDataChanged)))
                {
                    singlePhotoAdapter.ClearSelect();
                    singlePhotoAdapter?.NotifyDataSetChanged();
                }
           });
        }
    }
}
