/*
 * Holds per-cell values set before a media item is bound: the thumbnail resize size, a
 * countable-check flag and the owning view holder.
 */
using AndroidX.RecyclerView.Widget;

namespace TelmeVo.android.Views.ImagePicker
{

    public class PreBindInfo {
        public int mResize;
        public bool mCheckViewCountable;
        public RecyclerView.ViewHolder mViewHolder;

        public PreBindInfo(int resize, bool checkViewCountable, RecyclerView.ViewHolder viewHolder) {
            this.mResize = resize;
            this.mCheckViewCountable = checkViewCountable;
            this.mViewHolder = viewHolder;
        }
    }

}
