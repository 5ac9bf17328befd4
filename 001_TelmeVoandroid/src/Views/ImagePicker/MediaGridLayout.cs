/*
 * A grid cell for one media thumbnail. It inflates its own layout, loads the thumbnail through the
 * selection spec's image engine, and reports taps on the image to a registered listener together
 * with the media item and view holder. PreBindMedia must run before BindMedia, because loading the
 * thumbnail and handling clicks read the resize value and holder it stores.
 */
using Android.Content;
using Android.Media;
using Android.Util;
using Android.Views;
using Android.Widget;
using TelmeVo.android.Views.Base;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using TelmeVo.Core.Models.Common;

namespace TelmeVo.android.Views.ImagePicker
{

    public class MediaGridLayout : FrameLayout, View.IOnClickListener
    {

            private MediaItem media;
            View imageSelectLayout;
            AppCompatImageView imageView;
            private PreBindInfo preBindInfo;
            private IOnMediaGridClickListener listener;
            public MediaGridLayout(Context context) : base(context)
            {
                Init();
            }
            public MediaGridLayout(Context context, IAttributeSet attrs) : base(context,attrs)
            {
                Init();
            }
            public MediaGridLayout(Context context, IAttributeSet attribute, int defStyleAttr) : base(context,attribute,defStyleAttr)
            {
                Init();
            }
            /// <summary>
            /// All three constructors call this, so the cell content and the click handler on the
            /// image exist whatever way the view is created.
            /// </summary>
            void  Init()
            {
                imageSelectLayout =LayoutInflater.From(Context).Inflate(Resource.Layout.image_select_grid_layout,null,false);
                AddView(imageSelectLayout);
                imageView = imageSelectLayout.FindViewById<AppCompatImageView>(Resource.Id.itemView);
                imageView.SetOnClickListener(this);
            }

            /// <summary>
            /// Only taps on the image view are reported, and only while a listener is set;
            /// RemoveOnMediaGridClickListener silences the cell.
            /// </summary>
            public void OnClick(View v)
            {
                if(listener != null)
                {
                    if(v == imageView)
                    {
                        listener.OnThumbnailClicked(imageView, media, preBindInfo.mViewHolder);
                    }
                }
            }

            public void PreBindMedia(PreBindInfo info) {
                this.preBindInfo = info;
            }

            public void BindMedia(MediaItem item)
            {
                this.media = item;
                SetImage();
            }

            public MediaItem GetMedia() {
                return media;
            }

            /// <summary>
            /// GIF entries go through the engine's GIF loader, and every other type through the
            /// plain thumbnail loader. Both use the resize value from PreBindInfo.
            /// </summary>
            private void SetImage() {
                if (media.IsGif) {
                    SelectionSpec.Instance.ImageEngine.LoadGifThumbnail(Context, preBindInfo.mResize, imageView, media.ContentUri);
                } else {
                    SelectionSpec.Instance.ImageEngine.LoadThumbnail(Context, preBindInfo.mResize, imageView, media.ContentUri);
                }
            }

            public void SetOnMediaGridClickListener(IOnMediaGridClickListener listener) {
                this.listener = listener;
            }

            public void RemoveOnMediaGridClickListener() {
                listener = null;
            }

            /// <summary>
            /// Passes the negation of isCheck to AppGlobal.IsHide for the check container.
            /// </summary>
            public void SetCheckEnabled(bool isCheck)
            {
                AppGlobal.IsHide(imageSelectLayout.FindViewById(Resource.Id.check_container), !isCheck);
            }

            public interface IOnMediaGridClickListener {
                    void OnThumbnailClicked(ImageView thumbnail, MediaItem item, RecyclerView.ViewHolder holder);
            }

 

    }
}
