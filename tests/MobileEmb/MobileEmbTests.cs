using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using MobileEmb;
using Xunit;

namespace TelmeVo.Tests;

public class MobileEmbTests
{
    // The record 002 EmbroideryUtil hands the engine (TelmeVo.Core.Models.Services.DrawVector): point arrays by pointer.
    [StructLayout(LayoutKind.Sequential)]
    private struct CoreDrawVector
    {
        public int points_num;
        public nint x, y;
        public int lineBrandCode, lineColorCode, shapeBrandCode, shapeColorCode;
        public LINE_TYPE line_type;
        public SHAPE_TYPE shape_type;
        public bool isClosed;
    }

    private static nint Floats(float[] data)
    {
        var ptr = Marshal.AllocHGlobal(sizeof(float) * data.Length);
        Marshal.Copy(data, 0, ptr, data.Length);
        return ptr;
    }

    // Two vectors in 0.1 mm, packed back to back as 002 does: a 30 mm running line in thread 7, then a 50 mm satin line in thread 85.
    private static T WithTwoVectors<T>(Func<nint, T> convert)
    {
        var vectors = new[]
        {
            new CoreDrawVector { points_num = 2, x = Floats([100, 400]), y = Floats([100, 100]), lineBrandCode = 13, lineColorCode = 7, line_type = LINE_TYPE.RUNNING },
            new CoreDrawVector { points_num = 2, x = Floats([100, 600]), y = Floats([500, 500]), lineBrandCode = 13, lineColorCode = 85, line_type = LINE_TYPE.SATIN },
        };
        int size = Marshal.SizeOf<CoreDrawVector>();
        nint ptr = Marshal.AllocHGlobal(size * vectors.Length);
        for (int i = 0; i < vectors.Length; i++)
            Marshal.StructureToPtr(vectors[i], ptr + i * size, false);
        try { return convert(ptr); }
        finally
        {
            Marshal.FreeHGlobal(ptr);
            foreach (var v in vectors) { Marshal.FreeHGlobal(v.x); Marshal.FreeHGlobal(v.y); }
        }
    }

    [Fact]
    public void PesxHasOneBlockPerThreadWithStitchesAlongTheInput()
    {
        var util = MobileEmbUtil.Instance();
        var pesx = WithTwoVectors(ptr => util.GetDrawingPesx(util.GetDrawingPesxStringCount(ptr, 2, HOOP_SIZE.W100_H100, false), ptr, 2, HOOP_SIZE.W100_H100, false));

        var root = XDocument.Parse(pesx).Root!;
        Assert.Equal(("svg", "100mm"), (root.Name.LocalName, root.Attribute("width")?.Value));
        var blocks = root.Elements().ToList();
        Assert.Equal(["7", "85"], blocks.Select(b => b.Attribute("x-bilemb-threadcode")!.Value));
        Assert.Equal("d", blocks[0].Attributes().First().Name.LocalName);
        // The running line: starts at (10, 10) mm, then twelve 2.5 mm steps cover its 30 mm.
        Assert.Equal("m 0.0 0.0 m 10.0 10.0 l 0 0" + string.Concat(Enumerable.Repeat(" 2.5 0.0", 12)), blocks[0].Attribute("d")!.Value);
        // The satin line: a zigzag 2 mm wide whose steps add up to the line's 50 mm.
        var steps = blocks[1].Attribute("d")!.Value.Split(" l 0 0 ")[1].Split(' ').Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).Chunk(2).ToList();
        Assert.Equal(50, steps.Sum(s => s[0]), 3);
        Assert.All(steps, s => Assert.Equal(2, Math.Abs(s[1]), 3));
    }

    [Fact]
    public void DstHeaderCountsMatchItsRecords()
    {
        var util = MobileEmbUtil.Instance();
        var dst = Convert.FromBase64String(WithTwoVectors(ptr => util.GetDrawingDst(util.GetDrawingDstStringCount(ptr, 2, HOOP_SIZE.W100_H100, false), ptr, 2, HOOP_SIZE.W100_H100, false)));

        var header = Encoding.ASCII.GetString(dst, 0, 512).Split('\r').ToDictionary(f => f[..3], f => f[3..].Trim());
        int records = (dst.Length - 512) / 3;
        Assert.Equal(records - 1, int.Parse(header["ST:"]));
        Assert.Equal(1, Enumerable.Range(0, records).Count(i => dst[512 + 3 * i + 2] == 0xC3));
        Assert.Equal("1", header["CO:"]);
        Assert.Equal(new byte[] { 0, 0, 0xF3 }, dst[^3..]);
        // Extents in 0.1 mm from the hoop's centre (50, 50) mm: x from 10 to 60 mm, y (up) from 40 mm above to the satin's 1 mm below.
        Assert.Equal(["100", "400", "400", "10"], new[] { "+X:", "-X:", "+Y:", "-Y:" }.Select(k => header[k]));
    }
}
