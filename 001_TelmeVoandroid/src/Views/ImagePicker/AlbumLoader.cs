/*
 * Queries every external picture newest first, then folds the rows into a list with one entry per
 * bucket_id, counting its pictures and keeping the uri of the first picture met, which is its
 * newest. The result is a MatrixCursor whose first row is the All album, carrying the newest
 * picture overall and the sum of all counts. The folder rows follow in the order their newest
 * picture was met.
 */
using Android.Database;
using Android.Provider;
using AndroidX.Loader.Content;

namespace TelmeVo.android.Views.ImagePicker;

/// <summary>
/// Loads the albums: an "All" row (id -1) first, then one row per folder of pictures, each with
/// bucket_id, bucket_display_name, the uri of its newest picture and its picture count.
/// </summary>
public class AlbumLoader : CursorLoader
{
    private static readonly string[] Columns = ["bucket_id", "bucket_display_name", "uri", "count"];
    private static readonly string[] Projection = [MediaStore.IMediaColumns.Id, "bucket_id", "bucket_display_name"];

    private AlbumLoader(Context context)
        : base(context, MediaStore.Images.Media.ExternalContentUri, Projection, null, null, "date_modified DESC")
    {
    }

    public static Loader CreateCusorLoader(Context context) => new AlbumLoader(context);

    public override Java.Lang.Object? LoadInBackground()
    {
        var albums = new List<(string Id, string Name, string Uri, int Count)>();
        using (var images = base.LoadInBackground() as ICursor)
        {
            while (images != null && images.MoveToNext())
            {
                var id = images.GetString(images.GetColumnIndex("bucket_id")) ?? string.Empty;
                // A bucket already in the list only gains one in count; its uri stays that of its
                // first, newest row.
                var index = albums.FindIndex(a => a.Id == id);
                if (index >= 0)
                {
                    albums[index] = albums[index] with { Count = albums[index].Count + 1 };
                    continue;
                }
                var uri = ContentUris.WithAppendedId(MediaStore.Images.Media.ExternalContentUri, images.GetLong(images.GetColumnIndex(MediaStore.IMediaColumns.Id)));
                albums.Add((id, images.GetString(images.GetColumnIndex("bucket_display_name")) ?? string.Empty, uri.ToString(), 1));
            }
        }

        var cursor = new MatrixCursor(Columns);
        // With no pictures, FirstOrDefault yields a default tuple, so the All row gets a null uri
        // and a count of 0.
        cursor.AddRow(new object?[] { Album.AllAlbumId, Album.AllAlbumName, albums.FirstOrDefault().Uri, albums.Sum(a => a.Count) });
        foreach (var album in albums)
            cursor.AddRow(new object?[] { album.Id, album.Name, album.Uri, album.Count });
        return cursor;
    }
}
