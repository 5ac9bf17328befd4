/*
 * Pairs a MIME type string with file extensions and offers checks on MIME strings. ToString
 * returns the MIME string, which IsGif relies on for its comparison.
 */
using System;
using System.Collections.Generic;

namespace TelmeVo.android.Views.ImagePicker
{
    public class MediaType
    {
        private readonly string mimeTypeName;

        private readonly string[] extensions;

        public MediaType(string mimeTypeName, string[] extensions)
        {
           this.mimeTypeName = mimeTypeName;
           this.extensions = extensions;
        }


        /// <summary>
        /// Any value not matched by the switch falls back to JPEG.
        /// </summary>
        public static MediaType GetMimeType(MimeType mimeType)
        {
           switch (mimeType)
           {
               case MimeType.Jpeg:
                   return new MediaType("image/jpeg", new string[] { "jpg", "jpeg" });
               case MimeType.Png:
                   return new MediaType("image/png", new string[] { "png" });
               case MimeType.Gif:
                   return new MediaType("image/gif", new string[] { "gif" });
               case MimeType.Bmp:
                   return new MediaType("image/x-ms-bmp", new string[] { "bmp" });
               case MimeType.Wep:
                   return new MediaType("image/webp", new string[] { "webp" });
              
           }
            return new MediaType("image/jpeg", new string[] { "jpg", "jpeg" });
        }

        /// <summary>
        /// The image types accepted by the picker, in the order JPEG, BMP, GIF, PNG, WebP.
        /// </summary>
        public static List<MediaType> OfImage()
        {
            return new List<MediaType>{GetMimeType(MimeType.Jpeg),GetMimeType(MimeType.Bmp),GetMimeType(MimeType.Gif),GetMimeType(MimeType.Png),GetMimeType(MimeType.Wep)};
        }

        /// <summary>
        /// A prefix test, so "image/png" passes and a null MIME type is treated as not an image.
        /// </summary>
        public static bool IsImage(string mimeType)
        {
            if (mimeType == null) return false;
            return mimeType.StartsWith("image");
        }

        /// <summary>
        /// Exact, case-sensitive comparison with "image/gif", so "image/GIF" returns false.
        /// </summary>
        public static bool IsGif(string mimeType)
        {
            if (mimeType == null) return false;
            return mimeType.Equals(GetMimeType(MimeType.Gif).ToString());
        }

        public override string ToString()
        {
            return this.mimeTypeName;
        }

        public enum MimeType
        {
            Jpeg,Png,Gif,Bmp,Wep
        }
    }
}
