/*
 * A parcelable record of one media-store entry, built from a cursor row, with its content URI
 * derived from the id and MIME type. It can travel through bundles and parcels, and it compares
 * and hashes by all five fields.
 */
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Java.Lang;
using Android;

namespace TelmeVo.android.Views.ImagePicker
{

    public class MediaItem : Java.Lang.Object, IParcelable
    {
        /// <summary>
        /// Exposes the static creator under the Java field name CREATOR, which Android reads when
        /// rebuilding the object from a parcel.
        /// </summary>
        [Java.Interop.ExportField("CREATOR")]
        public static ParcelableCreator<MediaItem> Create()
        {
            return parcelableCreator;
        }
        private static readonly ParcelableCreator<MediaItem> parcelableCreator = new ParcelableCreator<MediaItem>(parcel => new MediaItem(parcel));

        /// <summary>
        /// An id equal to this value marks the entry as a capture placeholder rather than a stored
        /// media row.
        /// </summary>
        private readonly long CaptureId = -1;

        public long Id { get; set; }
        public long Size { get; set; }
        public long Duration { get; set; }
        public string MimeType { get; set; }
        public Android.Net.Uri ContentUri { get; set; }

        public MediaItem()
        {
        }

        private MediaItem(long id, string mimeType, long size, long duration)
        {
            Id = id;
            Size = size;
            MimeType = mimeType;
            Duration = duration;
            // Images use the images collection and other types use the general files collection.
            // The id is appended as the last path segment, so id 42 gives a URI ending in /42.
            var contentUri = IsImage ? MediaStore.Images.Media.ExternalContentUri : MediaStore.Files.GetContentUri("external");
            ContentUri = ContentUris.WithAppendedId(contentUri, id);
        }

        /// <summary>
        /// Reads fields in exactly the order WriteToParcel writes them: id, MIME type, URI, size,
        /// duration. Changing one side without the other corrupts the rebuilt item.
        /// </summary>
        private MediaItem(Parcel source)
        {
            Id = source.ReadLong();
            MimeType = source.ReadString();
            if(Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                 ContentUri = (Android.Net.Uri)source.ReadParcelable(Java.Lang.Class.FromType(typeof(Android.Net.Uri)).ClassLoader,Java.Lang.Class.FromType(typeof(Android.Net.Uri)));
            }
            else
            {
                 ContentUri = (Android.Net.Uri)source.ReadParcelable(Java.Lang.Class.FromType(typeof(Android.Net.Uri)).ClassLoader);
            }
            Size = source.ReadLong();
            Duration = source.ReadLong();
        }

        /// <summary>
        /// Expects the cursor already positioned on a row that has the _id, mime_type, _size and
        /// duration columns.
        /// </summary>
        public static MediaItem ValueOf(ICursor cursor)
        {
            return new MediaItem(
                    cursor.GetLong(cursor.GetColumnIndex("_id")),
                    cursor.GetString(cursor.GetColumnIndex("mime_type")),
                    cursor.GetLong(cursor.GetColumnIndex("_size")),
                    cursor.GetLong(cursor.GetColumnIndex("duration"))
            );
        }

        public int DescribeContents()
        {
            return 0;
        }

        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
            dest.WriteLong(Id);
            dest.WriteString(MimeType);
            dest.WriteParcelable(ContentUri, 0);
            dest.WriteLong(Size);
            dest.WriteLong(Duration);
        }

        public bool IsCapture => Id == CaptureId;

        public bool IsImage => MediaType.IsImage(MimeType);

        public bool IsGif => MediaType.IsGif(MimeType);

        /// <summary>
        /// Two items are equal only when id, size, duration, MIME type and URI all match, with two
        /// null MIME types or two null URIs counted as equal.
        /// </summary>
        public override bool Equals(Java.Lang.Object obj)
        {
            if (!(obj is MediaItem))
                return false;
            var other = (MediaItem)obj;
            return Id == other.Id && Size == other.Size && Duration == other.Duration &&
                    (MimeType != null ? MimeType.Equals(other.MimeType) : other.MimeType == null) &&
                    (ContentUri != null ? ContentUri.Equals(other.ContentUri) : other.ContentUri == null);
        }

        /// <summary>
        /// Folds each field into the result with a factor of 31. A null MIME type or URI is skipped
        /// rather than hashed, which keeps the hash consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var result = 1;
            result = 31 * result + Long.ValueOf(Id).GetHashCode();
            result = MimeType != null ? 31 * result + MimeType.GetHashCode() : result;
            result = ContentUri != null ? 31 * result + ContentUri.GetHashCode() : result;
            result = 31 * result + Long.ValueOf(Size).GetHashCode();
            result = 31 * result + Long.ValueOf(Duration).GetHashCode();
            return result;
        }
    }

}
