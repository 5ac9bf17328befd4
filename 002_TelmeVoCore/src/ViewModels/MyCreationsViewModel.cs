using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelmeVo.Core.Models;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.Models.Utils;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using ScanCanvas;

namespace TelmeVo.Core.ViewModels
{
    /// <summary>
    /// The designs saved under MyCreations (one folder each, read from its .drawing_json), their
    /// selection and deletion. A save posts SendMessageId.UpdateCreationList, which reloads the list.
    /// </summary>
    public class MyCreationsViewModel : BaseViewModel
    {
        public enum Mode
        {
            Normal,
            Apply,
            Discount
        }

        private readonly MessageEventReceiver eventReceiver;
        private Mode editMode;
        private bool isRequesting;

        public List<SavedThumbnail> SavedList { get; private set; } = new();

        /// <summary>
        /// Every assignment raises EditMode, even of the same value, so the views refresh. Back to
        /// Normal clears the selection.
        /// </summary>
        public Mode EditMode
        {
            get => editMode;
            set
            {
                editMode = value;
                if (value == Mode.Normal)
                {
                    SelectAll(false);
                }
                NotifyPropertyChanged(nameof(EditMode));
            }
        }

        public bool IsRequesting
        {
            get => isRequesting;
            private set
            {
                isRequesting = value;
                NotifyPropertyChanged(nameof(IsRequesting));
            }
        }

        /// <summary>
        /// For example "3/20 files": the saved designs against the limit. Raised as "TotalNum".
        /// </summary>
        public string StorageDataInfo => string.Format(I18N.FileCount, $"{SavedList.Count}/{SaveUtil.MaxFileSize}");

        public bool IsUpToMax => !SaveUtil.Instance.CanSave;

        public bool IsEmpty => SavedList.Count == 0;

        /// <summary>
        /// The canvas a new design starts on: the 100 x 100 mm custom size.
        /// </summary>
        public CustomSize EmbDrawGuidanceSize => SelectSizeTypeExtension.GetPaperSize(PaperType.Custom, 100, 100, CustomSize.GetStringForSize(100, 100, CanvasMatType.custom));

        public MyCreationsViewModel()
        {
            eventReceiver = new MessageEventReceiver()
            {
                Receiver = _ => GetUserStorageData(true),
                ReceiverMessageIds = new[] { (int)SendMessageId.UpdateCreationList },
            };
            EventBus.Default.Register(eventReceiver);
        }

        public string GetSelectedText(int count) => count == 0 ? I18N.SelectFilesMessage : string.Format(I18N.FileCount, count);

        /// <summary>
        /// Reads the saved designs again, newest first; IsRequesting turns false when the list is in
        /// place. The list is read from storage whether or not it is a refresh.
        /// </summary>
        public void GetUserStorageData(bool refresh)
        {
            IsRequesting = true;
            Task.Run(() =>
            {
                SavedList = LoadSavedList();
                IsRequesting = false;
                NotifyPropertyChanged("TotalNum");
            });
        }

        private static List<SavedThumbnail> LoadSavedList()
        {
            var fileService = ICM.Resolve<IFileService>();
            var list = new List<SavedThumbnail>();
            foreach (var folder in fileService.GetDirectorys(ICM.Resolve<IEnvironmentService>().MyCreationSavePath))
            {
                var json = fileService.GetFiles(folder).FirstOrDefault(f => f.EndsWith(SaveUtilExtension.DRAWING_JSON));
                if (json == null)
                {
                    continue;
                }
                try
                {
                    if (JsonConvert.DeserializeObject<SavedThumbnail>(fileService.ReadAllText(json)) is SavedThumbnail saved)
                    {
                        list.Add(saved);
                    }
                }
                catch (JsonException)
                {
                }
            }
            return list.OrderByDescending(s => s.UpdatedAt).ToList();
        }

        public void SelectAll(bool selected)
        {
            foreach (var saved in SavedList)
            {
                saved.Selected = selected;
            }
        }

        /// <summary>
        /// Deletes the folders of the selected designs in the background, then calls back on the main
        /// thread with (all deleted, list needs a reload from storage).
        /// </summary>
        public void DeleteStorageData(Action<bool, bool> callback)
        {
            var selected = SavedList.Where(s => s.Selected).ToList();
            Task.Run(() =>
            {
                var fileService = ICM.Resolve<IFileService>();
                var deleted = new List<SavedThumbnail>();
                foreach (var saved in selected)
                {
                    var folder = Path.GetDirectoryName(saved.LocalFileName.GetMycreaionsSavePath())!;
                    fileService.DeleteDirectory(folder);
                    if (!Directory.Exists(folder))
                    {
                        deleted.Add(saved);
                    }
                }
                SavedList = SavedList.Except(deleted).ToList();
                NotifyPropertyChanged("TotalNum");
                bool ok = deleted.Count == selected.Count;
                MainThread.BeginInvokeOnMainThread(() => callback?.Invoke(ok, !ok));
            });
        }

        public override void Dispose()
        {
            EventBus.Default.UnRegister(eventReceiver);
            base.Dispose();
        }
    }
}
