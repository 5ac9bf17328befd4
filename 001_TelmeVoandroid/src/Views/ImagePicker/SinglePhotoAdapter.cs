/*
 * Shows an album cursor as a grid of MediaGridLayout cells and tracks one selected position.
 * SwapCursor replaces the cursor and clears the selection. Each bind moves the cursor to the row,
 * builds a MediaItem from it and ticks the cell only if it holds the selected position. A
 * thumbnail tap records the holder's position, redraws every cell so the old tick goes away, and
 * then reports the item to the listener.
 */
using Android.Database;
using AndroidX.RecyclerView.Widget;
using TelmeVo.Core.ViewModels;

namespace TelmeVo.android.Views.ImagePicker;

/// <summary>
/// The picture grid of one album, over the album's cursor: one MediaGridLayout cell per picture; the
/// tapped picture is marked and goes to the registered listener.
/// </summary>
public class SinglePhotoAdapter : RecyclerView.Adapter, MediaGridLayout.IOnMediaGridClickListener
{
    private readonly RecyclerView recyclerView;
    private ICursor? cursor;
    private IOnMediaClickListener? mediaClickListener;
    private int selectedPosition = -1;
    private int imageResize;

    public SinglePhotoAdapter(RecyclerView recyclerView, ImagePatternViewModel viewModel)
    {
        this.recyclerView = recyclerView;
    }

    public void RegisterOnMediaClickListener(IOnMediaClickListener listener) => mediaClickListener = listener;

    public void SwapCursor(ICursor? newCursor)
    {
        // The same cursor delivered again is ignored, so the current selection survives a repeated
        // delivery.
        if (newCursor == cursor)
            return;
        cursor = newCursor;
        selectedPosition = -1;
        NotifyDataSetChanged();
    }

    /// <summary>
    /// This only resets the field; cells already bound keep their tick until they are bound again.
    /// </summary>
    public void ClearSelect() => selectedPosition = -1;

    /// <summary>
    /// A closed cursor counts as empty, so the grid shows nothing rather than reading from it.
    /// </summary>
    public override int ItemCount => cursor == null || cursor.IsClosed ? 0 : cursor.Count;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
        new MediaViewHolder(new MediaGridLayout(parent.Context));

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        if (cursor == null || !cursor.MoveToPosition(position))
            return;
        var grid = (MediaGridLayout)holder.ItemView;
        grid.PreBindMedia(new PreBindInfo(GetImageResize(grid.Context), false, holder));
        grid.BindMedia(MediaItem.ValueOf(cursor));
        grid.SetOnMediaGridClickListener(this);
        grid.SetCheckEnabled(position == selectedPosition);
    }

    public void OnThumbnailClicked(ImageView thumbnail, MediaItem item, RecyclerView.ViewHolder holder)
    {
        selectedPosition = holder.AdapterPosition;
        NotifyDataSetChanged();
        // The album is passed as null, so listeners must not rely on it.
        mediaClickListener?.OnMediaClick(null!, item, holder.AdapterPosition);
    }

    /// <summary>
    /// Thumbnail size: the grid's width shared by its columns.
    /// </summary>
    private int GetImageResize(Context context)
    {
        // The size is computed once and then cached; a later change of width or column count is
        // not picked up.
        if (imageResize > 0)
            return imageResize;
        var spanCount = (recyclerView.GetLayoutManager() as GridLayoutManager)?.SpanCount ?? SelectionSpec.Instance.SpanCount;
        // Before layout the grid's width is 0, so the screen width is used instead.
        var width = recyclerView.Width > 0 ? recyclerView.Width : context.Resources.DisplayMetrics.WidthPixels;
        // For example, 1080 px over 3 columns gives 360; Max(1, …) guards against a zero span
        // count.
        imageResize = width / Math.Max(1, spanCount);
        return imageResize;
    }

    private class MediaViewHolder(View itemView) : RecyclerView.ViewHolder(itemView);

    public interface IOnMediaClickListener
    {
        void OnMediaClick(Album album, MediaItem item, int adapterPosition);
    }
}
