/*
 * Turns the drawing held by an IManager into SVG bytes and stores it in two ways. It keeps an
 * auto-save cache file that is rewritten on history changes, and it makes a manual save of three
 * files (SVG, thumbnail, JSON metadata) into a timestamped folder under the creations path. Reset
 * must run first to supply the manager, save type and any existing thumbnail path, because the
 * save paths return early or fail while the manager is null. AddAutoSaveListener hooks history
 * changes to AutoSaveAsync. SaveLock makes auto-saves and deleting the cache wait for each other,
 * and SaveUtilExtension supplies the name checks, extensions and paths used here.
 */
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Services;
using ScanCanvas;
using ScanCanvas.Core;
using ScanCanvas.Fcmx;
using ScanCanvas.Structures;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace TelmeVo.Core.Models.Utils
{
    public static class SaveUtilExtension
    {
        public const string DRAWING_SVG = ".drawing_svg";
        public const string DRAWING_THUMBNAIL = ".drawing_thumbnail";
        public const string DRAWING_JSON = ".drawing_json";

        /// <summary>
        /// Returns false for a null or empty name, for any character in the
        /// FileNameIllegalCharacter class (so "a:b" fails), or for more than 49 characters; a name
        /// of exactly 49 passes.
        /// </summary>
        public static bool CheckFileName(this string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;

            if (System.Text.RegularExpressions.Regex.IsMatch(fileName, SaveUtil.FileNameIllegalCharacter))
                return false;

            if (fileName.Length > SaveUtil.FileNameMaxLength)
                return false;

            return true;
        }

        public static string GetDefaultFileName() => I18N.EditSaveDialogPlaceholder;

        /// <summary>
        /// Fire-and-forget: the caller returns before the folder is gone, and any error while
        /// deleting is swallowed.
        /// </summary>
        public static void DeleteAppCahceFloder()
        {
            _ = Task.Run(() =>
            {
                var appCachePath = ICM.Resolve<IEnvironmentService>().CacheRootPath;
                if (!Directory.Exists(appCachePath))
                    return;
                try
                {
                    var directoryInfo = new DirectoryInfo(appCachePath) { };
                    directoryInfo.Delete(true);
                }
                catch (Exception)
                {
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Every SaveType, fcmx or not, maps to ".drawing_svg".
        /// </summary>
        public static string GetSaveFileExtension(this SaveType type)
        {
            return type switch
            {
                SaveType.fcmx => DRAWING_SVG,
                _ => DRAWING_SVG
            };
        }

        public static string GetMycreaionsSavePath(this string pathName)
        {
            return Path.Combine(ICM.Resolve<IEnvironmentService>().MyCreationSavePath, pathName);
        }
    }

    public class SaveUtil
    {
        public const string EmbDrawInputTag = "embdrawdata";
        public const string FileNameIllegalCharacter = @"[\\/:*?""<>¥￥|]";
        public const string FileNameHasEscapePattern = "\n";
        private IManager? manager;
        private SaveType currentSaveType;
        public const int FileNameMaxLength = 49;
        /// <summary>
        /// Compared with GetStorageCount, so this caps the number of creation folders, not a size
        /// in bytes.
        /// </summary>
        public const int MaxFileSize = 20;
        public Action? AutoSavedAction;
        public string AutoSaveCacheFilePath => GetAutoSaveCachePath(currentSaveType);
        public bool NeedSave { get; private set; }
        public string? ThumbnailPath { get; private set; }

        /// <summary>
        /// Expects a comma-separated list; on a manual save it is merged into the patternsid
        /// attribute by InsertEmbDrawDataInfo.
        /// </summary>
        public void SetEmbDrawDataTagInfo(string info)
        {
            embDrawDataInfo = info;
        }

        public void SetNeedSave(bool needSave)
        {
            NeedSave = needSave;
        }

        public void DeleteAutoSaveFile()
        {
            // Under SaveLock, so an auto-save still writing the cache file does not bring it back.
            lock (SaveLock)
            {
                try
                {
                    if (Directory.Exists(autoSaveFolder))
                        Directory.Delete(autoSaveFolder, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Does nothing if Reset has not yet supplied a manager with a HistoryManager.
        /// </summary>
        public void AddAutoSaveListener()
        {
            if (manager?.HistoryManager == null)
                return;
            manager.HistoryManager.Changed += HistoryManagerChanged;
        }
        public void RemoveAutoSaveListener()
        {
            if (manager?.HistoryManager == null)
                return;
            manager.HistoryManager.Changed -= HistoryManagerChanged;
            embDrawDataInfo = string.Empty; // 自动保存移除清除embDrawDataInfo数据
        }

        private void HistoryManagerChanged(object sender, HistoryChangedEventArgs e)
        {
            AutoSaveAsync();
        }

        public bool IsCanAutoSave = true;

        /// <summary>
        /// Runs on a pool thread under SaveLock, so overlapping history changes write the cache one
        /// at a time. Without manual it only saves when there is something to undo or redo.
        /// </summary>
        public async void AutoSaveAsync(bool manual = false)
        {
            await Task.Run(() =>
            {
                lock (SaveLock)
                {
                    if (manager?.HistoryManager?.CanUndo == true || manager?.HistoryManager?.CanRedo == true || manual)
                        AutoSave();
                }
            });
        }

        /// <summary>
        /// Passes autoSave true, so the cache copy gets neither the embdrawdata element nor the
        /// embedded thumbnail.
        /// </summary>
        private void AutoSave()
        {
            if (manager == null || !IsCanAutoSave) return;

            NeedSave = true;

            var autoSaveBtyes = CreateSaveData(currentSaveType, true);
            if (autoSaveBtyes != null && autoSaveBtyes.Length > 1)
            {
                ICM.Resolve<IFileService>().WriteAllByte(AutoSaveCacheFilePath, autoSaveBtyes);
                AutoSavedAction?.Invoke();
            }
        }

        /// <summary>
        /// Returns the first file in the auto-save folder, or null if the folder exists but holds
        /// no file.
        /// </summary>
        public string GetLastNotSaveFilePath()
        {
            try
            {
                if (!Directory.Exists(autoSaveFolder))
                    return string.Empty;

                return Directory.GetFiles(autoSaveFolder).FirstOrDefault()!;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// For fcmx this gives "fcmx_LastEditNotSave.drawing_svg" inside the AutoSave folder; the
        /// folder is created as a side effect, so even reading AutoSaveCacheFilePath may create it.
        /// </summary>
        public string GetAutoSaveCachePath(SaveType type)
        {
            var path = Path.Combine(autoSaveFolder, $"{type}_LastEditNotSave{type.GetSaveFileExtension()}");
            var folder = Path.GetDirectoryName(path);
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder!);
            return path;
        }

        public readonly object SaveLock = new();
        private readonly string autoSaveFolder = Path.Combine(ICM.Resolve<IEnvironmentService>().OSCacheRootPath, "AutoSave");
        private string embDrawDataInfo = string.Empty;
        /// <summary>
        /// One shared instance, though the public constructor lets other code make more.
        /// </summary>
        public static readonly SaveUtil Instance = new();
        public SaveUtil() { }

        /// <summary>
        /// A null thumbnailPath marks a creation that has never been saved to the creations folder.
        /// </summary>
        public void Reset(SaveType saveType, IManager manager, string? thumbnailPath)
        {
            this.manager = manager;
            ThumbnailPath = thumbnailPath;
            currentSaveType = saveType;
            NeedSave = false;
        }

        public bool CanSave => GetStorageCount() < MaxFileSize;

        public void ResetThumbnailPath(string thumbnailPath)
        {
            ThumbnailPath = thumbnailPath;
        }

        /// <summary>
        /// At the limit a save is still allowed when ThumbnailPath is set, because it replaces an
        /// existing creation whose old folder is deleted below.
        /// </summary>
        public SaveResultType SaveToLocal(string fileName)
        {
            if (GetStorageCount() >= MaxFileSize && string.IsNullOrEmpty(ThumbnailPath))
                return SaveResultType.MaxSpace;

            var drawSvgBytes = CreateSaveData(currentSaveType, false);
            // As for the auto-save, the one-byte out-of-memory placeholder is not the drawing.
            if (drawSvgBytes == null || drawSvgBytes.Length <= 1)
                return SaveResultType.SaveFail;
            // The folder name starts with Unix seconds, so the same name saved in different
            // seconds gets a new folder. With createdAt 1000 and name "cat" the files are
            // 1000_cat/cat.drawing_svg, cat.drawing_thumbnail and cat.drawing_json.
            var createdAt = (int)DateTimeOffset.Now.ToUnixTimeSeconds();
            var namePath = $"{createdAt}_{fileName}";

            var savePath = Path.Combine(namePath, fileName + currentSaveType.GetSaveFileExtension());
            if (!ICM.Resolve<IFileService>().WriteAllByte(savePath.GetMycreaionsSavePath(), drawSvgBytes))
                return SaveResultType.SaveFail;

            var thumbnailPath = Path.Combine(namePath, fileName + SaveUtilExtension.DRAWING_THUMBNAIL);
            // The thumbnail arrives as a Base64 string and is written as the decoded bytes.
            var thumbnailData = Convert.FromBase64String(GetThumbnail());
            if (!ICM.Resolve<IFileService>().WriteAllByte(thumbnailPath.GetMycreaionsSavePath(), thumbnailData))
                return SaveResultType.SaveFail;

            var jsonPath = Path.Combine(namePath, fileName + SaveUtilExtension.DRAWING_JSON);
            // The paths stored here are relative to MyCreationSavePath, while ThumbnailPath below
            // is kept as the full path.
            var savedThumbnail = new SavedThumbnail()
            {
                Size = drawSvgBytes.Length,
                LocalFileName = savePath,
                Name = fileName,
                CreatedAt = createdAt,
                UpdatedAt = createdAt,
                Type = FileType.DRAWING_SVG,
                ThumbnailName = thumbnailPath,
                TempFileName = jsonPath
            };
            if (!ICM.Resolve<IFileService>().WriteAllText(jsonPath.GetMycreaionsSavePath(), Newtonsoft.Json.JsonConvert.SerializeObject(savedThumbnail)))
                return SaveResultType.SaveFail;

            // The earlier folder of this creation is deleted only after all three new files are
            // written, so a failed write leaves the previous copy in place; a save into that same
            // folder (same name, same second) keeps it.
            if (!string.IsNullOrEmpty(ThumbnailPath) && Path.GetDirectoryName(ThumbnailPath) != Path.GetDirectoryName(thumbnailPath.GetMycreaionsSavePath()))
            {
                ICM.Resolve<IFileService>().DeleteDirectory(Path.GetDirectoryName(ThumbnailPath)!);
            }

            ResetThumbnailPath(thumbnailPath.GetMycreaionsSavePath());
            // Tells listeners to refresh the creation list. The auto-save cache is then deleted
            // because its contents are now saved.
            EventBus.Default.Post(new MessageEvent() { Id = (int)SendMessageId.UpdateCreationList });
            DeleteAutoSaveFile();

            return SaveResultType.Saved;
        }

        /// <summary>
        /// Only fcmx produces data; every other type returns null, which both callers treat as
        /// failure.
        /// </summary>
        private byte[]? CreateSaveData(SaveType type, bool autoSave)
        {
            try
            {
                byte[]? drawSvgBytes = null;
                if (type == SaveType.fcmx)
                {
                    var drawSvg = manager!.ToSvg();
                    if (!autoSave)
                    {
                        drawSvg = InsertEmbDrawDataInfo(drawSvg);
                        // If inserting the thumbnail fails (an empty result), the SVG without it is kept.
                        drawSvg = SvgUtil.InsertTelvarixThumbnail(drawSvg, GetThumbnail()) is { Length: > 0 } withThumbnail ? withThumbnail : drawSvg;
                    }
                    drawSvgBytes = System.Text.Encoding.UTF8.GetBytes(drawSvg);
                }
                else
                    return null;

                return drawSvgBytes;
            }
            catch (Exception e)
            {
                if (!autoSave && e is OutOfMemoryException)
                {
                    // OutOfMemoryException on a manual save yields a one-byte array instead of
                    // null; SaveToLocal and AutoSave both skip it because they require more than
                    // one byte.
                    return new byte[1]; // 使有个值尺寸不为0,
                }

                return null;
            }
        }

        /// <summary>
        /// Collects the non-empty Name of every IScanCanvasObject and IFreeForm, adds the entries
        /// of embDrawDataInfo and drops duplicates. It then appends them, comma-joined in
        /// first-seen order, as the patternsid attribute of a new last child of the SVG root. Names
        /// "a", "b" plus info "b,c" give "a,b,c". Any failure returns the SVG unchanged.
        /// </summary>
        private string InsertEmbDrawDataInfo(string drawSvg)
        {
            try
            {
                List<string> embData = manager!.GetAllObjects<IScanCanvasObject>()
                    .Where(s => !string.IsNullOrEmpty(s.Name))
                    .Select(n => n.Name).ToList()!;

                var fmds = manager!.GetAllObjects<IFreeForm>()
                    .Where(s => !string.IsNullOrEmpty(s.Name))
                    .Select(n => n.Name!);
                embData.AddRange(fmds);

                using StringReader stringReader = new StringReader(drawSvg);
                XDocument xdoc = XDocument.Load(stringReader);
                XElement root = xdoc.Root!;

                if (!string.IsNullOrEmpty(embDrawDataInfo))
                    embData.AddRange(embDrawDataInfo.Split(','));

                embData = embData.Distinct().ToList();//去掉重复的数据

                XElement svgInput = new XElement(EmbDrawInputTag);
                // TrimEnd only removes commas left at the end, such as from an empty entry that
                // ends the list.
                var inputValue = string.Join(",", embData).TrimEnd(',');
                svgInput.SetAttributeValue("patternsid", inputValue);

                root.Add(svgInput);
                // XDocument.ToString leaves out any XML declaration the input SVG had.
                return xdoc.ToString();
            }
            catch { return drawSvg; }
        }

        /// <summary>
        /// Null when there is no manager or no ThumbnailCreator; the thumbnail is limited to 200 in
        /// size with a border color of 0.
        /// </summary>
        private string? GetThumbnail()
        {
            return manager?.ThumbnailCreator?.CreateFCMXThumbnail(new ThumbnailSetting()
            {
                MaxSize = 200,
                BorderColor = 0
            });
        }


        /// <summary>
        /// Each saved creation is one subdirectory, so this counts creations.
        /// </summary>
        private int GetStorageCount() => ICM.Resolve<IFileService>().GetDirectorys(ICM.Resolve<IEnvironmentService>().MyCreationSavePath).Length;
    }
}
