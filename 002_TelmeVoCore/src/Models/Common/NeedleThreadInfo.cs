using TelmeVo.Core.Models.EmbDraw;
using TelmeVo.Core.Models.Patterns;

namespace TelmeVo.Core.Models.Common;

/// <summary>
/// Holds a stitch count and a thread colour; TimeMin is recomputed from StitchCount on every read.
/// </summary>
public struct NeedleThreadInfo
{
    public int StitchCount { get; private set; }
    public ThreadColor Color { get; private set; }
    public int TimeMin { get { return EmbroideryUtil.ConvertPP1EmbPointToMin(StitchCount); } }

    public NeedleThreadInfo(int stitch, ThreadColor color)
    {
        this.StitchCount = stitch;
        this.Color = color;
    }
}
