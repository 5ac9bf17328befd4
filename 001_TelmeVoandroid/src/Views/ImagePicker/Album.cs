/*
 * Album holds a media bucket's id, cover URI, display name and item count. It is built from a
 * cursor row or passed between Android components as a Parcel. WriteToParcel and the private
 * Parcel constructor must keep the same field order: id string, URI parcelable, name string, count
 * int. The exported CREATOR field returns a creator that calls that Parcel constructor.
 */
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Runtime;
using TelmeVo.Core;
using Java.Interop;
using Java.Lang;

namespace TelmeVo.android.Views.ImagePicker;

using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;


public class Album : Object, IParcelable
{
    public static readonly string AllAlbumId = "-1";
    public static readonly string AllAlbumName = "All";


    [ExportField("CREATOR")]
    public static ParcelableCreator<Album> Create()
    {
        return creator;
    }

    public Album()
    {
    }

    private static readonly ParcelableCreator<Album> creator = new(parcel => new Album(parcel));

    public string Id { get; private set; }
    public string AlbumName { get; private set; }
    public int Count { get; private set; }
    public Uri CoverUri { get; private set; }

    public Album(string id, Uri coverUri, string albumName, int count) : base()
    {
        this.Id = id;
        this.CoverUri = coverUri;
        this.AlbumName = albumName;
        this.Count = count;
    }

    private Album(Parcel source) : base()
    {
        this.Id = source.ReadString();
        // API 33 and later use the ReadParcelable overload that also takes the expected class;
        // older versions use the overload with only the loader.
        if ((int)Build.VERSION.SdkInt >= 33)

                this.CoverUri = (Uri)source.ReadParcelable(Java.Lang.Class.FromType(typeof(Android.Net.Uri)).ClassLoader,Class.FromType(typeof(Uri)));
            else
                this.CoverUri = (Uri)source.ReadParcelable(Java.Lang.Class.FromType(typeof(Android.Net.Uri)).ClassLoader);
        this.AlbumName = source.ReadString();
        this.Count = source.ReadInt();
    }

    public static Album ValueOf(ICursor cursor)
    {
        // A cursor without a "uri" column yields a blank Album with null strings and zero Count,
        // so IsEmpty is true.
        if (cursor.GetColumnIndex("uri") == -1)
        {
            return new Album();
        }

        // A null uri string is parsed as an empty string instead of being passed to Uri.Parse as
        // null.
        var uriString = cursor.GetString(cursor.GetColumnIndex("uri"));

        return new Album(cursor.GetString(cursor.GetColumnIndex("bucket_id"))!,
            Uri.Parse(uriString ?? "")!, cursor.GetString(cursor.GetColumnIndex("bucket_display_name"))!, cursor.GetInt(cursor.GetColumnIndex("count")));
    }

    public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
    {
        dest.WriteString(this.Id);
        dest.WriteParcelable(this.CoverUri, ParcelableWriteFlags.None);
        dest.WriteString(this.AlbumName);
        dest.WriteInt(this.Count);
    }

    public string GetDisplayName(Context b)
    {
        if (this.IsAll)
        {
            return I18N.AllPhotos;
        }
        else
            return AlbumName;
    }

    public int DescribeContents()
    {
        return 0;
    }

    /// <summary>
    /// Calling Equals on the constant means a null Id gives false instead of throwing.
    /// </summary>
    public bool IsAll => AllAlbumId.Equals(this.Id);

    public bool IsEmpty => Count == 0;
}
