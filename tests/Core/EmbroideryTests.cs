using System.Globalization;
using System.Text;
using System.Xml.Linq;
using ScanCanvas;
using ScanCanvas.FigureCreator;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Tool;
using TelmeVo.Core.Models.EmbDraw;
using TelmeVo.Core.Models.Utils;
using TelmeVo.Tests.ScanCanvas;
using Xunit;

namespace TelmeVo.Tests;

/// <summary>A drawing made as the editor makes it, turned into stitches by 002 through the stitch engine (009 and its native stand-in).</summary>
[Collection("ScanCanvas")]
public class EmbroideryTests
{
    public EmbroideryTests() => CoreSetup.Ensure();

    /// <summary>A running line in black (thread 900), 40 mm right then 30 mm down from (10, 10) mm, then a satin line in blue (405).</summary>
    internal static IManager Drawing()
    {
        var manager = ManagerTests.NewManager();
        manager.ToolManager.ChangeTool<ToolInputFreeHand>();
        ManagerTests.Stroke(manager, (1000, 1000), (5000, 1000), (5000, 4000));
        var runningPen = FigureCreatorBase.FreeFormPrepare;
        FigureCreatorBase.FreeFormPrepare = f => // 008's satin pen
        {
            f.LineProp.CutDraw = CutDrawType.DrillWithup;
            f.LineProp.LineSewType = SewType.Run;
            f.SetStrokeThickness(200);
            f.StrokeColor = 0xff0a55a3;
            f.FillColor = 0;
        };
        ManagerTests.Stroke(manager, (1000, 6000), (6000, 6000));
        FigureCreatorBase.FreeFormPrepare = runningPen;
        return manager;
    }

    private static List<(double X, double Y)> Stitches(XElement path)
    {
        // "m x0 y0 m dx dy l 0 0 dx dy ...": where the last block ended, the move to the start, then each stitch from the one before
        var parts = path.Attribute("d")!.Value.Split(' ');
        var numbers = parts.Where(p => p is not ("m" or "l")).Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToList();
        var points = new List<(double X, double Y)> { (numbers[0] + numbers[2], numbers[1] + numbers[3]) };
        for (int i = 6; i < numbers.Count; i += 2) points.Add((points[^1].X + numbers[i], points[^1].Y + numbers[i + 1]));
        return points;
    }

    [Fact]
    public void TheDrawingBecomesPesxAndDstThroughTheStitchEngine()
    {
        var manager = Drawing();
        var (ok, pesx) = EmbroideryUtil.CreatePesx(manager, HOOP_SIZE.W100_H100);

        Assert.True(ok);
        var blocks = XDocument.Parse(pesx).Root!.Elements().ToList();
        Assert.Equal(["900", "405"], blocks.Select(b => b.Attribute("x-bilemb-threadcode")!.Value));
        var running = Stitches(blocks[0]);
        Assert.Equal(((10, 10), (50, 40)), (running[0], running[^1]));
        Assert.All(running.Zip(running.Skip(1)), s => Assert.True(s.First.X == s.Second.X || s.First.Y == s.Second.Y)); // straight steps
        Assert.Contains(Stitches(blocks[1]).Zip(Stitches(blocks[1]).Skip(1)), s => s.First.Y != s.Second.Y); // a satin zigzag

        var dst = Convert.FromBase64String(EmbroideryUtil.GetDrawingDst(manager, HOOP_SIZE.W100_H100, false));
        var header = Encoding.ASCII.GetString(dst, 0, 512).Split('\r').Where(f => f.Length > 3).ToDictionary(f => f[..3], f => f[3..].Trim());
        Assert.Equal(("1", (dst.Length - 512) / 3 - 1), (header["CO:"], int.Parse(header["ST:"])));
        Assert.Equal(2, manager.GetAllObjects<IFreeForm>().Count()); // the drawing itself is left as it was
    }

    [Fact]
    public void AnEmbroideryTextWithNoHeightIsDrawnAtTheMinimumHeight()
    {
        var text = XElement.Parse("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"50\"><path d=\"M0 0 L50 10\" stroke=\"black\"/></svg>");
        using var image = SkiaSharp.SKBitmap.Decode(SvgUtil.CreateImageByEmbFontString(text));
        Assert.Equal((50, 28), (image.Width, image.Height));
    }

    [Fact]
    public void PesxToPenHoldsEveryStitchOfThePesxInOrder()
    {
        var (_, pesx) = EmbroideryUtil.CreatePesx(Drawing(), HOOP_SIZE.W100_H100);
        var info = PesxToPen.ConvertEmb(pesx);

        // records of 4 bytes: x and y in 0.1 mm from the hoop's centre, shifted left by 3 over flag bits
        var records = Enumerable.Range(0, info.Buffer.Length / 4).Select(i => info.Buffer.AsSpan(4 * i, 4).ToArray()).ToList();
        var positions = records.Select(r => ((short)(r[0] | r[1] << 8) >> 3, (short)(r[2] | r[3] << 8) >> 3)).ToList();
        var expected = XDocument.Parse(pesx).Root!.Elements().SelectMany(Stitches)
            .Select(p => ((int)Math.Round(p.X * 10) - 500, (int)Math.Round(p.Y * 10) - 500)).ToList();
        var next = 0;
        foreach (var position in positions)
        {
            if (next < expected.Count && position == expected[next]) next++;
        }
        Assert.Equal(expected.Count, next);
        Assert.True(positions.Count > expected.Count); // plus the tie-in and tie-off stitches
        Assert.Single(info.ColorNums); // one change of thread
        Assert.Equal(5, records[^1][0] & 7); // the end of the data
    }
}
