// Stand-in of Android.Provider.MediaStore: the names and uris of the device's media provider (see ContentResolver).
namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public interface IMediaColumns
        {
            public const string Id = "_id";
            public const string Data = "_data";
            public const string DisplayName = "_display_name";
            public const string MimeType = "mime_type";
            public const string Size = "_size";
            public const string Width = "width";
            public const string Height = "height";
            public const string RelativePath = "relative_path";
            public const string DateModified = "date_modified";
            public const string Duration = "duration";
            public const string BucketId = "bucket_id";
            public const string BucketDisplayName = "bucket_display_name";
        }

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }

        public static class Files
        {
            public static Android.Net.Uri GetContentUri(string volumeName) => Android.Net.Uri.Parse($"content://media/{volumeName}/file");

            public interface IFileColumns
            {
                public const string MediaType = "media_type";
                public const int MediaTypeImage = 1;
            }
        }
    }
}
