/*
 * Runs a CursorLoader over the external images of one album through the activity's LoaderManager
 * and passes the finished cursor, or a reset, to the registered callback. OnCreate must come
 * first, since it sets the context, the callback and the LoaderManager. Load then starts the
 * loader with the album parcelled in a Bundle, and OnDestroy drops the loader and the callback.
 * The query keeps only the mime types in SelectionSpec.Instance, newest first, and narrows to the
 * album's bucket unless it is the All album.
 */
using Android.Database;
using Android.Runtime;
using Android.Provider;
using AndroidX.Fragment.App;
using AndroidX.Loader.App;
using AndroidX.Loader.Content;
using Loader = AndroidX.Loader.Content.Loader;
using LoaderManager = AndroidX.Loader.App.LoaderManager;

namespace TelmeVo.android.Views.ImagePicker;

/// <summary>
/// Loads the pictures of one album (of the types SelectionSpec allows), newest first, through
/// LoaderManager and hands the cursor to the callback.
/// </summary>
public class AlbumMediaCollection : Java.Lang.Object, LoaderManager.ILoaderCallbacks
{
    private const string ArgsAlbum = "args_album";
    private static readonly string[] Projection =
        [MediaStore.IMediaColumns.Id, MediaStore.IMediaColumns.MimeType, MediaStore.IMediaColumns.Size, MediaStore.IMediaColumns.Duration];

    private Context? context;
    private LoaderManager? loaderManager;
    private IAlbumMediaCallback? callback;
    private int loaderId;

    public void OnCreate(FragmentActivity activity, IAlbumMediaCallback callback)
    {
        context = activity;
        this.callback = callback;
        loaderManager = LoaderManager.GetInstance(activity);
        // One loader per collection, so the grids of two albums do not share one.
        loaderId = GetHashCode();
    }

    public void Load(Album album, bool enableCapture)
    {
        var args = new Bundle();
        args.PutParcelable(ArgsAlbum, album);
        // InitLoader creates a loader only if none exists under loaderId; otherwise the existing
        // one is kept with its first args, and its last result is delivered again.
        loaderManager?.InitLoader(loaderId, args, this);
    }

    public void OnDestroy()
    {
        loaderManager?.DestroyLoader(loaderId);
        callback = null;
    }

    public Loader OnCreateLoader(int id, Bundle? args)
    {
        var album = args?.GetParcelable(ArgsAlbum) as Album;
        var mimeTypes = SelectionSpec.Instance.MimeTypes.Select(m => m.ToString()).ToArray();
        // There is one placeholder per mime type: two types give "mime_type IN (?,?)", with the
        // type strings as the matching args.
        var selection = $"mime_type IN ({string.Join(",", mimeTypes.Select(_ => "?"))})";
        string[] selectionArgs = mimeTypes;
        if (album != null && !album.IsAll)
        {
            selection += " AND bucket_id = ?";
            // The bucket id goes after the mime types so that it lines up with the last
            // placeholder in the selection.
            selectionArgs = [.. mimeTypes, album.Id];
        }
        return new CursorLoader(context!, MediaStore.Images.Media.ExternalContentUri, Projection, selection, selectionArgs, "date_modified DESC");
    }

    public void OnLoadFinished(Loader loader, Java.Lang.Object data)
    {
        // JavaCast gives a managed ICursor view of the Java object the loader returned.
        callback?.LoadAlbumMedia(data.JavaCast<ICursor>());
    }

    public void OnLoaderReset(Loader loader)
    {
        callback?.ResetAlbumMedia();
    }

    public interface IAlbumMediaCallback
    {
        void LoadAlbumMedia(ICursor cursor);

        void ResetAlbumMedia();
    }
}
