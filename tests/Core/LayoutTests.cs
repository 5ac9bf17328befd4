using SkiaSharp;
using TelmeVo.Core.Models.EmbDraw;
using TelmeVo.Core.Models.Utils;
using Xunit;

namespace TelmeVo.Tests;

/// <summary>The transfer preview's LayoutDelegate on the PESX of a drawing made as the editor makes it.</summary>
[Collection("ScanCanvas")]
public class LayoutTests
{
    public LayoutTests() => CoreSetup.Ensure();

    [Fact]
    public void LayoutDelegateLoadsThePesxReportsStitchesAndThreadsAndPaintsIt()
    {
        var (_, pesx) = EmbroideryUtil.CreatePesx(EmbroideryTests.Drawing(), HOOP_SIZE.W100_H100);
        using var layout = new LayoutDelegate(ScanCanvasUtil.CreatePreviewManager(false, false, false), pesx);
        layout.SetTransferPesx(pesx);

        Assert.Equal(PesxToPen.ConvertEmb(pesx).Buffer.Length / 4, layout.TotalStitchCount);
        Assert.Equal([("900", 13, 0), ("405", 13, 163)], layout.ThreadInfos.Select(t => (t.Color.ColorCode, t.Color.BrandCode, t.Color.B)));
        Assert.All(layout.ThreadInfos, t => Assert.True(t.StitchCount > 0));
        Assert.Equal(layout.TotalStitchCount, layout.ThreadInfos.Sum(t => t.StitchCount));

        using var bitmap = new SKBitmap(400, 400);
        using var canvas = new SKCanvas(bitmap);
        layout.PaintForEmbLayout(canvas, 400, 400);
        Assert.True(canvas.TotalMatrix.IsIdentity); // the canvas is handed back as it came
        // the 304 mm artboard spans x and y 93..306; the stitches lie near its top left corner, inside the border,
        // each in its thread's colour (the PESX gives thread codes only): the black running line, the blue satin line
        int black = 0, blue = 0;
        for (int x = 95; x < 200; x++) for (int y = 95; y < 200; y++)
        {
            var pixel = bitmap.GetPixel(x, y);
            if (pixel.Red < 192 && Math.Abs(pixel.Red - pixel.Blue) < 32) black++;
            if (pixel.Blue > pixel.Red + 60) blue++;
        }
        Assert.True(black > 20 && blue > 20, $"{black} black, {blue} blue pixels");
    }

    [Fact]
    public void AThreadAttributeWhoseValueHoldsASpaceLeavesTheThreadsAndStitchesAsTheyAre()
    {
        var (_, pesx) = EmbroideryUtil.CreatePesx(EmbroideryTests.Drawing(), HOOP_SIZE.W100_H100);
        var named = pesx.Replace(" x-bilemb-threadcode=", " x-bilemb-threadname=\"Light blue\" x-bilemb-threadcode=");
        using var layout = new LayoutDelegate(ScanCanvasUtil.CreatePreviewManager(false, false, false), named);
        layout.SetTransferPesx(named);

        Assert.Equal(PesxToPen.ConvertEmb(pesx).Buffer.Length / 4, layout.TotalStitchCount);
        Assert.Equal(["900", "405"], layout.ThreadInfos.Select(t => t.Color.ColorCode));
    }
}
