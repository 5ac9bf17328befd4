/*
 * Binds each row of an album cursor to an item_album layout. NewView only inflates the row, and
 * BindView reads the row at the cursor's current position through Album.ValueOf and writes the
 * display name and picture count, so a recycled view is refilled each time.
 */
using Android.Database;

namespace TelmeVo.android.Views.ImagePicker;

/// <summary>
/// The album rows of the albums list: name and picture count.
/// </summary>
public class AlbumsAdapter : CursorAdapter
{
    public AlbumsAdapter(Context context, ICursor? c, bool autoRequery) : base(context, c, autoRequery)
    {
    }

    public override View NewView(Context context, ICursor cursor, ViewGroup parent) =>
        LayoutInflater.From(context)!.Inflate(Resource.Layout.item_album, parent, false)!;

    public override void BindView(View view, Context context, ICursor cursor)
    {
        var album = Album.ValueOf(cursor);
        view.FindViewById<TextView>(Resource.Id.album_name)!.Text = album.GetDisplayName(context);
        view.FindViewById<TextView>(Resource.Id.album_media_count)!.Text = album.Count.ToString();
    }
}
