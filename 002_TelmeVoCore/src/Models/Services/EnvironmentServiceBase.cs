/*
 * Supplies the app's folder locations, built from MAUI's FileSystem data and cache directories,
 * plus fixed names for auto-save, video and edit-cache files. Constructing it makes sure the
 * saved-creations folder exists, so an IFileService must already be resolvable through ICM at that
 * point. A static helper maps a MIME-style image type string to an Extension value.
 */
using TelmeVo.Core.Models.Common;

using Microsoft.Maui.Storage;

using System.IO;

namespace TelmeVo.Core.Models.Services
{
    /// <summary>
    /// 各種フォルダのベースクラス。
    /// </summary>
    public class EnvironmentServiceBase : IEnvironmentService
    {
        protected const string MyCreationFolderName = "MyCreations";
        public const string AutoSaveFolder = "AutoSave";
        public const string EmbDrawMp4Path = "video/embDraw.mp4";
        public const string MP4Type = "video/mp4";
        public const string CacheEditDefaultFileName = "LastEditNotSave";

        public string AppDataRootPath
        {
            get
            {
                return FileSystem.AppDataDirectory;
            }
        }

        /// <summary>
        /// キャッシュファイルの置き場所
        /// iosだと他のアプリのフォルダを消してしまうので独自のフォルダを作って掃除する
        /// </summary>
        public string CacheRootPath
        {
            get
            {
                // All of the app's cache files live in this subfolder of the OS cache directory,
                // and OSCacheRootPath still exposes the OS cache directory itself.
                return System.IO.Path.Combine(FileSystem.CacheDirectory, "telvarix_tem");
            }
        }

        public string OSCacheRootPath => FileSystem.CacheDirectory;

        public string MyCreationSavePath
        {
            get
            {
                return System.IO.Path.Combine(AppDataRootPath, MyCreationFolderName);
            }
        }

        public EnvironmentServiceBase()
        {
            // The boolean result of CreateDirectory is discarded, so a failure here does not stop
            // construction.
            ICM.Resolve<IFileService>().CreateDirectory(MyCreationSavePath);
        }

        public static Extension GetExtensionByImageFile(string extensionString)
        {
            // Matching works by substring after lowering the case, so "IMAGE/PNG" and
            // "image/svg+xml" both match. A null argument throws here.
            var ext = extensionString.ToLower();
            // Any string without "image/", such as "video/mp4", gives None.
            if (ext.Contains("image/"))
            {
                // The checks run in order and the first hit wins, so "image/jpeg" gives JPEG and
                // "image/jpg" gives JPG. A type matching none of the checks gives None.
                if (ext.Contains("jpeg"))
                {
                    return Extension.JPEG;
                }
                else if (ext.Contains("jpg"))
                {
                    return Extension.JPG;
                }
                else if (ext.Contains("png"))
                {
                    return Extension.PNG;
                }
                else if (ext.Contains("gif"))
                {
                    return Extension.GIF;
                }
                else if (ext.Contains("heic"))
                {
                    return Extension.HEIC;
                }
                else if (ext.Contains("bmp"))
                {
                    return Extension.BMP;
                }
                else if (ext.Contains("svg"))
                {
                    return Extension.SVG;
                }
                else
                {
                    return Extension.None;
                }
            }
            else
            {
                return Extension.None;
            }
        }
    }
}
