/*
 * Round-trips designs through the canvas file formats: SVG export and import, pesx SVG with
 * thread-code attributes, and fcmx XML with its header. It then checks thumbnails and animation
 * frames. Design builds one stroke plus one image. Shapes prints each form's image flag, bounds,
 * sew type and thickness, so a whole canvas compares as a single string. NewManager, Stroke and
 * Round come from ManagerTests, in the same collection.
 */
using System.Xml.Linq;
using ScanCanvas;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Geometry;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;
using ScanCanvas.Tool;
using SkiaSharp;
using Xunit;
using static TelmeVo.Tests.ScanCanvas.ManagerTests;

namespace TelmeVo.Tests.ScanCanvas;

[Collection("ScanCanvas")]
public class SvgFcmxTests
{
    /// <summary>
    /// A stroke, and a 40 x 20 px image scaled by 10 and centred, as 008 adds a background.
    /// </summary>
    private static Manager Design()
    {
        var manager = NewManager();
        manager.ToolManager.ChangeTool<ToolInputFreeHand>();
        Stroke(manager, (1000, 1000), (5000, 1000), (5000, 4000));
        using var bitmap = new SKBitmap(40, 20);
        bitmap.Erase(SKColors.Red);
        // The red bitmap is PNG-encoded to base64, the data the image form is built from.
        var image = new FreeFormBuilder(FigureType.Image, Convert.ToBase64String(bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray())).Build(manager);
        manager.CanvasManager.AddFreeForm(image);
        manager.SelectionManager.Select(image);
        image.StretchByRate(10, 10);
        // Each image pixel comes out as 1 SC here, so 40 by 20 stretched by 10 is 400 by 200;
        // centred at 10000,8000, its box starts at 9800,7900.
        image.MoveByCentralCoordinate(10000, 8000);
        // Puts the selected image beneath the stroke.
        manager.ObjectZIndexImpl.SendToBack();
        return manager;
    }

    private static string Shapes(IManager manager) => string.Join(";", manager.GetAllObjects<IFreeForm>()
        .Select(f => $"{f.IsImage} {Round(f.Figure.ActualFigures.Bounds)} {f.LineProp.LineSewType} {f.StrokeThickness}"));

    [Fact]
    public void SvgRoundTripKeepsShapesAndBounds()
    {
        var manager = Design();
        var shapes = Shapes(manager);
        Assert.Equal("False (1000, 1000, 4000, 3000) Looper 35;True (9800, 7900, 400, 200) Looper 0", shapes);
        var svg = manager.ToSvg();

        // As 008 LoadSVGFile reads it.
        manager.CreateNew("");
        // The parsed forms are added one by one to the work area at offset 0,0, and the summary
        // must then match the one taken before export.
        var result = FreeFormBuilder.BuildFromSvg(manager, svg, addCutDraw: true, useColorConvert: true);
        Assert.Equal(SvgBuildResult.SvgBuildError.NoErr, result.Error);
        foreach (var form in result.ScanCanvasObjects.Cast<IFreeForm>())
        {
            manager.CanvasManager.AddFreeFormToWorkArea(new[] { form }, null, 0, 0);
        }
        Assert.Equal(shapes, Shapes(manager));

        // A root element other than svg and text with no tag at all give two different errors.
        Assert.Equal(SvgBuildResult.SvgBuildError.TagIsNotSvg, FreeFormBuilder.BuildFromSvg(manager, "<html/>").Error);
        Assert.Equal(SvgBuildResult.SvgBuildError.TagNotFound, FreeFormBuilder.BuildFromSvg(manager, "no tag").Error);
    }

    [Fact]
    public void AnImageIsShownWhereItsTransformPutsIt()
    {
        var image = (BaseFreeForm)Design().GetAllObjects<IFreeForm>().Single(f => f.IsImage);
        var element = (ImageElement)image.Figure;
        // Shifting by 1000 in x moves the centre from 10000,8000 to 11000,8000, and the hit test
        // must follow.
        element.ApplyMatrixTransform(Matrix.Create(1, 0, 0, 1, 1000, 0));
        Assert.True(element.ContainsPoint(new DoublePoint(11000, 8000))); // the view went with it

        // A stretch of a turned image that changes nothing leaves it turned once.
        image.Angle = 30;
        var turned = Round(element.ActualFigures.Bounds);
        element.BeginStretch(false, true, false);
        // Ending the stretch with the same angle and centre must not apply the 30 degrees a second
        // time.
        element.EndStretch(30, element.GetBounds().CenterPoint);
        Assert.Equal((10777, 7813, 446, 373), turned);
        Assert.Equal(turned, Round(element.ActualFigures.Bounds));
    }

    [Fact]
    public void PesxOfTheStitchEngineLoadsAndWritesBack()
    {
        var manager = NewManager();
        // viewBox 0 0 20 10 over a 20 mm width makes one unit 1 mm, or 100 SC. The first path runs
        // from 1,1 to 6,1 to 6,6.
        const string pesx = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"20mm\" height=\"10mm\" viewBox=\"0 0 20 10\">" +
            "<path d=\"m 1 1 l 5 0 0 5 0 0\" stroke=\"#ff0000\" fill=\"none\" x-bilemb-threadcode=\"5\" x-bilemb-chartcode=\"0\"/>" +
            "<path d=\"m 10 2 l 2 2 2 -2\" stroke=\"#0000ff\" fill=\"none\" x-bilemb-threadcode=\"7\" x-bilemb-chartcode=\"0\"/></svg>";

        // As 002 LayoutDelegate.LoadPesx reads it.
        var result = FreeFormBuilder.BuildFromSvg(manager, pesx, true, true, true, false, true);
        // Both paths come back inside one group object, and the two forms are also listed in
        // FreeForms.
        var group = Assert.Single(result.ScanCanvasObjects);
        Assert.Equal(2, result.FreeForms.Length);
        // 1,1 to 6,6 in mm becomes a box at 100,100 that is 500 by 500.
        Assert.Equal((100, 100, 500, 500), Round(result.FreeForms[0].Figure.ActualFigures.Bounds));
        // #ff0000 gains full alpha as ARGB 0xFFFF0000.
        Assert.Equal(0xFFFF0000, result.FreeForms[0].StrokeColor);
        // The x-bilemb attributes are kept verbatim in AdditionalInformation so they can be
        // written out again.
        Assert.Equal("x-bilemb-threadcode=\"5\" x-bilemb-chartcode=\"0\"", result.FreeForms[0].AdditionalInformation);
        // The group goes onto the selected layer at offset 0,0.
        manager.SCObjectImpl.AddGroupToCanvas(manager.LayerManager.Selected, (IGroup)group, 0, 0);

        // As 002 EmbroideryUtil reads the thread codes back.
        var paths = XDocument.Parse(manager.ToPesx(true)).Root!.Elements().ToList();
        // The thread codes come back in path order, and the first path's d text is written
        // unchanged.
        Assert.Equal(new[] { "5", "7" }, paths.Select(p => p.Attribute("x-bilemb-threadcode")!.Value));
        Assert.Equal("m 1 1 l 5 0 0 5 0 0", paths[0].Attribute("d")!.Value);
    }

    [Fact]
    public void FcmxKeepsHeaderAndObjects()
    {
        var manager = Design();
        // 200 by 150 mm makes the canvas 20000 by 15000 SC, which is checked after reading.
        manager.SetCanvasType(CanvasMatType.FreeSize, 200, 150, UnitConverter.Unit.MM);
        var file = new FcmxFile(manager);
        file.FileHeaderSection.DesignName = "rose";
        file.FileHeaderSection.ThumbnailImage = "AAAA";
        file.FileHeaderSection.SaveMachineVer = 102;
        file.FileHeaderSection.SaveOsVer = "Android 14";
        // The XML text is read back into a second, separate manager.
        var xml = file.ToXml(false).ToString();

        var other = NewManager();
        var read = new FcmxFile(other);
        read.FromXml(xml, true);
        var h = read.FileHeaderSection;
        // SaveMachineVer is unsigned, hence 102u.
        Assert.Equal(("rose", "AAAA", 102u, "Android 14"), (h.DesignName, h.ThumbnailImage, h.SaveMachineVer, h.SaveOsVer));
        Assert.Equal((0, 0, 20000, 15000), Round(other.CanvasManager.CanvasArea));
        Assert.Equal(CanvasMatType.FreeSize, other.CanvasManager.Type);
        Assert.Equal(Shapes(manager), Shapes(other));
    }

    [Fact]
    public void ThumbnailShowsTheStroke()
    {
        var manager = NewManager();
        // A 50 mm square canvas is 5000 SC, so the 200-pixel thumbnail uses 0.04 pixels per SC;
        // the line at y = 2500 lands on row 100, from column 20 to 180.
        manager.SetCanvasType(CanvasMatType.FreeSize, 50, 50, UnitConverter.Unit.MM);
        manager.ToolManager.ChangeTool<ToolInputFreeHand>();
        Stroke(manager, (500, 2500), (4500, 2500));

        var png = manager.ThumbnailCreator.CreateFCMXThumbnail(new ThumbnailSetting { MaxSize = 200, BorderColor = 0 });
        using var bitmap = SKBitmap.Decode(Convert.FromBase64String(png));
        Assert.Equal((200, 200), (bitmap.Width, bitmap.Height));
        // Row 50 is 1250 SC above the line and must stay light.
        Assert.True(bitmap.GetPixel(100, 100).Red < 100);
        Assert.True(bitmap.GetPixel(100, 50).Red > 200);

        // On a 12 inch canvas the mat picture (an SVG resource, drawn through SKSvg) is white, the background #F6F7F9.
        manager.CanvasManager.AddMat(CanvasMatType.Size_12, typeof(TelmeVo.Resource.ResourcesLoader).Assembly.FullName!, "mat_12.svg");
        manager.SetCanvasType(CanvasMatType.In12P);
        using var mat = SKBitmap.Decode(Convert.FromBase64String(manager.ThumbnailCreator.CreateFCMXThumbnail(new ThumbnailSetting { MaxSize = 200 })));
        Assert.Equal(SKColors.White, mat.GetPixel(150, 150));
    }

    [Fact]
    public void AnimationDrawsTheStrokesStepByStep()
    {
        var manager = NewManager();
        manager.ToolManager.ChangeTool<ToolInputFreeHand>();
        // Reduction is off for this test only; the next NewManager sets it back to true.
        FreeHandFigureCreatorOff();
        Stroke(manager, (1000, 1000), (9000, 1000));
        Stroke(manager, (1000, 5000), (9000, 9000));
        foreach (var form in manager.GetAllObjects<IFreeForm>())
        {
            // At the 0.01 scale used below, a width of 200 SC is 2 pixels.
            form.SetStrokeThickness(200);
        }

        // Both calls take the same 10, and the frame list must be as long as the count list.
        var counts = AnimationCreator.GetFrameCount(manager, 10).ToList();
        var frames = AnimationCreator.DrawAnimationFrames(manager, 0.01f, 10).ToList();
        Assert.Equal(counts.Count, frames.Count);
        // The counts go into the failure message to show how the frames were split.
        Assert.True(frames.Count >= 8, string.Join(",", counts));
        Assert.NotEqual(frames[0], frames[^1]);
        using var last = SKBitmap.Decode(frames[^1]);
        using var preview = SKBitmap.Decode(AnimationCreator.DrawPreviewFrame(manager, 0.01f));
        // At 0.01 scale, pixel 50,10 is SC 5000,1000 on the first line, so both the last frame and
        // the preview must show ink there.
        Assert.True(last.GetPixel(50, 10).Red < 128 && preview.GetPixel(50, 10).Red < 128);
    }

    /// <summary>
    /// The global:: prefix is needed because inside the namespace TelmeVo.Tests.ScanCanvas a bare
    /// ScanCanvas resolves to that namespace.
    /// </summary>
    private static void FreeHandFigureCreatorOff() => global::ScanCanvas.FigureCreator.FreeHandFigureCreator.UseDouglasPeuckerReduction = false;
}
