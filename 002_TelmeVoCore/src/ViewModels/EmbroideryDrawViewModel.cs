using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FreeEditView.Core;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Geometry;
using SkiaSharp;
using TelmeVo.Core.Models;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.EmbDraw;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.Models.Utils;
using static FreeEditView.Core.FreeEditableViewModel;

namespace TelmeVo.Core.ViewModels
{
    /// <summary>
    /// The embroidery editor screen: tool modes, pen, background image, eraser, undo and redo over
    /// the canvas document, and the PESX, DST and animation frames of the drawing. Pen mode,
    /// background opacity and eraser size are kept in the user profile. The auto-save listener is
    /// not added here: the screen's save manager adds it.
    /// </summary>
    public class EmbroideryDrawViewModel : EditToolBaseViewModel
    {
        /// <summary>
        /// Setting it applies the profile's pen mode, eraser size and pen-line correction to the
        /// document, which a new document does not carry.
        /// </summary>
        public WeakReference<ICanvasEditDelegate> EditDelegate
        {
            get => editDelegate;
            set
            {
                editDelegate = value;
                var document = GetCanvasEditDelegate()?.Document;
                if (document == null) return;
                document.SetPenMode(PenMode);
                document.ChangeEraserSize((int)UnitConverter.MMToSC(CurrentEraserSizeMM));
                document.ChangePenLineCorrection(DataContext.Instance.UserProfile.EmbroideryDrawPenLineCorrection);
            }
        }
        private WeakReference<ICanvasEditDelegate> editDelegate;

        public ICanvasEditDelegate GetCanvasEditDelegate()
        {
            if (EditDelegate == null || !EditDelegate.TryGetTarget(out ICanvasEditDelegate eDelegate))
            {
                return null;
            }
            return eDelegate;
        }

        private CanvasDocument Document => GetCanvasEditDelegate()?.Document;

        public EditDataParameter CurrentEditData { get; set; }

        /// <summary>
        /// The editor opens with the pen.
        /// </summary>
        public FreeEditMode CurrentMode
        {
            get => currentMode;
            set
            {
                if (currentMode == value) return;
                currentMode = value;
                NotifyPropertyChanged();
            }
        }
        private FreeEditMode currentMode = FreeEditMode.Draw;

        /// <summary>
        /// The drawing tool to go back to when the background image tools are left.
        /// </summary>
        public FreeEditMode RollBackMode { get; set; } = FreeEditMode.Draw;

        public BrushMode PenMode
        {
            get => DataContext.Instance.UserProfile.EmbroideryDrawPenBrushMode;
            set
            {
                DataContext.Instance.UserProfile.EmbroideryDrawPenBrushMode = value;
                DataContext.Instance.SaveUserProfile();
                Document?.SetPenMode(value);
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Null when the selection mixes running and satin lines (or nothing is selected).
        /// </summary>
        public BrushMode? GetSelectedObjectLineMode()
        {
            return Document?.GetSelectedLineType() switch
            {
                null => null,
                SewType.Running => BrushMode.Running,
                _ => BrushMode.Satin,
            };
        }

        /// <summary>
        /// Gives every selected line the pen's settings of the mode, as one step of the history.
        /// </summary>
        public void ChangeSelectedObjectLineMode(BrushMode mode)
        {
            var document = Document;
            if (document == null) return;
            document.WillEditObject();
            foreach (var form in document.GetCurrentSelectionGroup().ExpandGroup(g => g.Items.Items).OfType<BaseFreeForm>())
            {
                form.LineProp.LineSewType = mode == BrushMode.Running ? SewType.Looper : SewType.Run;
                form.SetStrokeThickness(mode == BrushMode.Running ? 35 : 200);
                document.IsObjectChanged = true;
            }
            document.DidEditObject();
        }

        // Background image
        public readonly int MinBackgroundImageOpacity = 0;
        public readonly int MaxBackgroundImageOpacity = 100;
        public CancellationTokenSource CancelLoadingImageToken { get; set; } = new();
        public double MaxImportImageSize => ScanCanvasUtil.MaxImageSizeLimit;

        public bool ExistBackground => Document?.GetBackgroundObject() != null;

        public int CurrentBackgroundImageOpacity
        {
            get => DataContext.Instance.UserProfile.EmbroideryDrawBackgroundOpacity;
            set
            {
                DataContext.Instance.UserProfile.EmbroideryDrawBackgroundOpacity = value;
                DataContext.Instance.SaveUserProfile();
                if (Document?.GetBackgroundObject() is IFreeForm background)
                {
                    background.Figure.Opacity = value;
                }
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Replaces the background with the image (base64 PNG), fitted to the canvas at the
        /// profile's opacity.
        /// </summary>
        public bool ChangeBackgroundImage(string base64)
        {
            return Document?.ChangeImage(base64, CurrentBackgroundImageOpacity) != null;
        }

        public bool DeleteBackgroundImage()
        {
            var document = Document;
            if (document?.GetBackgroundObject() is not IFreeForm background) return false;
            document.DrawManager.SelectionManager.RemoveObject(background);
            return true;
        }

        // Eraser
        public readonly float MinEraserSizeMM = 1;
        public readonly float MaxEraserSizeMM = 10;

        public float CurrentEraserSizeMM
        {
            get => DataContext.Instance.UserProfile.EmbroideryDrawEraserSize;
            set
            {
                DataContext.Instance.UserProfile.EmbroideryDrawEraserSize = value;
                DataContext.Instance.SaveUserProfile();
                Document?.ChangeEraserSize((int)UnitConverter.MMToSC(value));
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The eraser's circle in the size preview, its width against the largest size.
        /// </summary>
        public void PaintErase(SKCanvas canvas, double width, double height)
        {
            canvas.Clear(SKColors.White);
            using var paint = new SKPaint { IsStroke = true, IsAntialias = true, StrokeWidth = 2, Color = Constants.DefaultEraserDotColor };
            var radius = (float)(Math.Min(width, height) / 2 * CurrentEraserSizeMM / MaxEraserSizeMM) - 1;
            canvas.DrawCircle((float)width / 2, (float)height / 2, Math.Max(radius, 1), paint);
        }

        // Buttons
        /// <summary>
        /// True when the screen may close (after asking); in the background image tools it only
        /// leaves them.
        /// </summary>
        public bool OnClickCancelButton()
        {
            if (CurrentMode != FreeEditMode.Sew && CurrentMode != FreeEditMode.BackgroundImage) return true;
            OnClickDoneButton();
            return false;
        }

        public void OnClickDoneButton()
        {
            ClearSelection();
            CurrentMode = RollBackMode;
        }

        /// <summary>
        /// Ends an object edit (a gesture) still open when a button is tapped; true if one was.
        /// </summary>
        public bool WillTapButton()
        {
            var document = Document;
            if (document?.IsObjectEditing != true) return false;
            document.DidEditObject();
            return true;
        }

        public void ClearSelection()
        {
            Document?.SelectObject(-1);
            if (CurrentMode == FreeEditMode.Edit) CurrentMode = FreeEditMode.Select;
        }

        /// <summary>
        /// Something besides the background image is drawn.
        /// </summary>
        public bool CanPreview => Document?.GetAllObjects().Any(f => !f.IsImage) == true;

        public string GetSVGFileContent()
        {
            return ICM.Resolve<IFileService>().ReadAllText(CurrentEditData.EditFile);
        }

        // Canvas size
        /// <summary>
        /// The size of the edit data; a new one is applied to the document by ChangeCanvasSize,
        /// which the screen calls when CanvasSizeChanged is raised.
        /// </summary>
        public CustomSize CanvasSize
        {
            get => CurrentEditData?.CustomSize;
            set
            {
                CurrentEditData.CustomSize = value;
                CanvasSizeChanged = true;
            }
        }

        /// <summary>
        /// Setter only: any assignment raises the change.
        /// </summary>
        public bool CanvasSizeChanged { set => NotifyPropertyChanged(); }

        public Task ChangeCanvasSize()
        {
            var document = Document;
            var size = CanvasSize.ToFreeEditCanvasSize();
            return Task.Run(() => document?.ChangeCanvasSize(size));
        }

        public string GetCanvasSizeString(ScanCanvas.Structures.Rect rect)
        {
            return CustomSize.GetStringForSize(UnitConverter.SCToMM(rect.Width), UnitConverter.SCToMM(rect.Height), CanvasSize?.MatType ?? CanvasMatType.custom);
        }

        public readonly float CanvasSizeTextSizePT = 12;

        public bool ShowSize
        {
            get => showSize;
            set
            {
                showSize = value;
                NotifyPropertyChanged();
            }
        }
        private bool showSize;

        // History
        public bool CanUndo => Document?.DrawManager.HistoryManager.CanUndo == true;
        public bool CanRedo => Document?.DrawManager.HistoryManager.CanRedo == true;

        public void Undo()
        {
            ClearSelection();
            Document?.DrawManager.HistoryManager.Undo();
        }

        public void Redo()
        {
            ClearSelection();
            Document?.DrawManager.HistoryManager.Redo();
        }

        /// <summary>
        /// Setter only: any assignment raises the change, on which the screen reads CanUndo and
        /// CanRedo.
        /// </summary>
        public bool RefreshUndoRedoUI { set => NotifyPropertyChanged(); }

        public void AddHistoryChangeListener()
        {
            var history = Document?.DrawManager.HistoryManager;
            if (history == null) return;
            history.Changed -= HistoryChanged;
            history.Changed += HistoryChanged;
        }

        public void RemoveHistoryChangeListener()
        {
            var history = Document?.DrawManager.HistoryManager;
            if (history != null) history.Changed -= HistoryChanged;
        }

        private void HistoryChanged(object sender, EventArgs e) => RefreshUndoRedoUI = true;

        // View
        public TouchState TouchChanged
        {
            get => touchChanged;
            set
            {
                touchChanged = value;
                NotifyPropertyChanged();
            }
        }
        private TouchState touchChanged = TouchState.NotTouch;

        /// <summary>
        /// How long a finger stays down before the magnifier shows.
        /// </summary>
        public readonly int MagnifierDelayMS = 300;

        public bool ResetEditViewScale
        {
            get => resetEditViewScale;
            set
            {
                resetEditViewScale = value;
                NotifyPropertyChanged();
            }
        }
        private bool resetEditViewScale;

        // Output
        private HOOP_SIZE HoopSize => EmbroideryUtil.GetEmbDrawingHoopSizeType((int)CanvasSize.CanvasRect.Width, (int)CanvasSize.CanvasRect.Height);

        /// <summary>
        /// The stitches of the drawing as PESX, the shapes fitted into the canvas first.
        /// </summary>
        public Task<(bool, string)> CreatePesx()
        {
            var manager = Document?.DrawManager;
            var hoop = HoopSize;
            return Task.Run<(bool, string)>(() =>
            {
                var result = manager == null ? (false, null) : EmbroideryUtil.CreatePesx(manager, hoop);
                stitches = result.pesx;
                return result;
            });
        }

        /// <summary>
        /// The PESX CreatePesx made last: the stitching GetFrames draws.
        /// </summary>
        private string stitches;

        /// <summary>
        /// The stitches as DST (base64), fitted as CreatePesx fits them and left as they were.
        /// </summary>
        public string GetTransferData()
        {
            var manager = Document?.DrawManager;
            if (manager == null) return null;
            manager.HistoryManager.Prohibit();
            try
            {
                EmbroideryUtil.SetFreeFormInWorkArea(manager);
                return EmbroideryUtil.GetDrawingDst(manager, HoopSize, false);
            }
            finally
            {
                manager.HistoryManager.Cancel();
                manager.HistoryManager.Unprohibit(false);
            }
        }

        /// <summary>
        /// The drawing's stitching (the PESX, in its thread colours, on the canvas) as frames (JPEG)
        /// at most maxW x maxH px and maxFrames in number, with the whole stitching as the first frame.
        /// </summary>
        public (int width, int height, int actualFrameCount, byte[] firstFrame, IEnumerable<byte[]> frames) GetFrames(int maxW, int maxH, int maxFrames)
        {
            var manager = ScanCanvasUtil.CreateManager(false, false, false);
            manager.SetCanvasType(CanvasMatType.FreeSize, CanvasSize.CanvasRect.Width, CanvasSize.CanvasRect.Height, UnitConverter.Unit.MM);
            new LayoutDelegate(manager, stitches).Dispose(); // loads the stitches into the manager
            var area = manager.CanvasManager.CanvasArea;
            var scale = (float)Math.Min(maxW / area.Width, maxH / area.Height);
            var step = Math.Max(1, (int)Math.Ceiling(AnimationCreator.GetFrameCount(manager, 1).Count() / (double)Math.Max(maxFrames, 1)));
            var count = AnimationCreator.GetFrameCount(manager, step).Count();
            while (count > maxFrames && count > 1)
            {
                count = AnimationCreator.GetFrameCount(manager, ++step).Count();
            }
            return ((int)Math.Ceiling(area.Width * scale), (int)Math.Ceiling(area.Height * scale), count,
                AnimationCreator.DrawPreviewFrame(manager, scale), AnimationCreator.DrawAnimationFrames(manager, scale, step));
        }
    }
}
