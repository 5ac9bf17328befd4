using System.Xml.Linq;
using FreeEditView.Core;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Structures;
using SkiaSharp;
using TelmeVo.Core.Models;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.Models.Utils;
using TelmeVo.Core.ViewModels;
using TelmeVo.Tests.FreeEditView;
using Xunit;

namespace TelmeVo.Tests;

/// <summary>
/// The editor's and the stitch simulator's view models over 008's canvas, as 001's screens drive them. In the "ScanCanvas"
/// collection, which runs alone, so the process-wide DataContext is theirs too.
/// </summary>
[Collection("ScanCanvas")]
public class EditorViewModelTests
{
    public EditorViewModelTests() => CoreSetup.Ensure();

    /// <summary>A new 100 x 100 mm design as 001 opens it (1 px is 10 SC, the canvas 100 px down), for a new user.</summary>
    private static (EmbroideryDrawViewModel, FreeEditableViewModel) NewEditor(string user)
    {
        DataContext.Instance.LoadDBWithUser(user);
        var vm = new EmbroideryDrawViewModel { CurrentEditData = new EditDataParameter { CustomSize = CustomSize.FromFreeEditCanvasSize(new FreeEditCanvasSize(100, 100)) } };
        var canvas = new FreeEditableViewModel { EditableViewSize = new DoubleSize(1000, 1200) };
        canvas.CreateNew(vm.CanvasSize.ToFreeEditCanvasSize());
        vm.EditDelegate = new WeakReference<ICanvasEditDelegate>(canvas);
        canvas.EditMode = vm.CurrentMode;
        return (vm, canvas);
    }

    [Fact]
    public async Task EditorDrawsChangesTheLineModeUndoesAndMakesPesxAndDst()
    {
        var user = Guid.NewGuid().ToString("N");
        var (vm, canvas) = NewEditor(user);
        var raised = new HashSet<string>();
        vm.PropertyChanged += (_, e) => raised.Add(e.PropertyName!);
        vm.AddHistoryChangeListener();

        vm.PenMode = BrushMode.Satin;
        FreeEditViewCoreTests.Touch(canvas, (100, 400), (900, 400));
        Assert.Equal(SewType.Run, Assert.Single(canvas.Document.GetAllObjects()).LineProp.LineSewType); // the satin pen

        vm.CurrentMode = canvas.EditMode = FreeEditMode.Select;
        canvas.OnSingleTap(500, 400, null);
        Assert.Equal(BrushMode.Satin, vm.GetSelectedObjectLineMode());
        vm.ChangeSelectedObjectLineMode(BrushMode.Running);
        Assert.Equal(BrushMode.Running, vm.GetSelectedObjectLineMode());
        vm.Undo();
        Assert.Equal(SewType.Run, canvas.Document.GetAllObjects().Single().LineProp.LineSewType);
        vm.Redo();
        Assert.Equal(SewType.Running, canvas.Document.GetAllObjects().Single().LineProp.LineSewType);

        using var red = new SKBitmap(40, 20);
        red.Erase(SKColors.Red);
        Assert.True(vm.ChangeBackgroundImage(Convert.ToBase64String(red.Encode(SKEncodedImageFormat.Png, 100).ToArray())));
        vm.CurrentBackgroundImageOpacity = 70;
        Assert.Equal(70, canvas.Document.GetBackgroundObject().Figure.Opacity);
        Assert.True(vm.DeleteBackgroundImage());
        Assert.False(vm.ExistBackground);

        vm.CanvasSize = CustomSize.FromFreeEditCanvasSize(new FreeEditCanvasSize(130, 180));
        await vm.ChangeCanvasSize();
        var area = canvas.Document.DrawManager.CanvasManager.CanvasArea;
        Assert.Equal((13000.0, 18000.0), (area.Width, area.Height));

        var (ok, pesx) = await vm.CreatePesx();
        Assert.True(ok);
        Assert.Single(XDocument.Parse(pesx).Root!.Elements()); // one running block
        var dst = Convert.FromBase64String(vm.GetTransferData());
        Assert.True(dst.Length > 512 + 3); // the header and the stitches
        Assert.Subset(raised, new HashSet<string> { "PenMode", "CurrentMode", "RefreshUndoRedoUI", "CurrentBackgroundImageOpacity", "CanvasSizeChanged" });

        DataContext.Instance.LoadDBWithUser(user); // the settings stay in the user's profile
        Assert.Equal((BrushMode.Satin, 70), (vm.PenMode, vm.CurrentBackgroundImageOpacity));
    }

    [Fact]
    public void AnObjectWithNoFreeFormIsPlainColors() =>
        Assert.Equal(FreeFormContentType.Colors, ScanCanvasUtil.GetFreeFormContentType(new global::ScanCanvas.SCGroup(), out _));

    [Fact]
    public async Task SimulatorGetsTheEditorsStitchingAsFramesAndKeepsItsVideoInAFolderOfItsOwn()
    {
        var (editor, canvas) = NewEditor(Guid.NewGuid().ToString("N"));
        FreeEditViewCoreTests.Touch(canvas, (100, 400), (900, 400), (900, 900));
        Assert.True((await editor.CreatePesx()).Item1); // Finish makes the PESX, the frames draw its stitches
        StitchSimulatorViewModel.GetFrames = editor.GetFrames; // as 001's editor hands it on
        var vm = new StitchSimulatorViewModel();

        var (width, height, count, first, frames) = StitchSimulatorViewModel.GetFrames(vm.VideoMaxWidth, vm.VideoMaxHeight, vm.MaxFrameCount);
        Assert.Equal((720, 720), (width, height));
        Assert.InRange(count, 2, vm.MaxFrameCount);
        Assert.Equal(count, frames.Count());
        using var whole = SKBitmap.Decode(first);
        Assert.True(whole.GetPixel(360, 216).Red < 128 && whole.GetPixel(648, 432).Red < 128); // both legs of the stroke
        var few = StitchSimulatorViewModel.GetFrames(100, 100, 3);
        Assert.InRange(few.actualFrameCount, 1, 3);
        Assert.Equal(few.actualFrameCount, few.frames.Count());

        var folder = Path.GetDirectoryName(vm.OutVideoFilePath)!;
        Assert.Equal(ICM.Resolve<IEnvironmentService>().CacheRootPath, Path.GetDirectoryName(folder));
        vm.Dispose();
        Assert.True(vm.CreateVideoToken.IsCancellationRequested);
    }
}
