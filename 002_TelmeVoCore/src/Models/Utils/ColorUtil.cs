/*
 * Converts color strings to CommonColor and derives a visibly shifted variant of an SKColor in HSV
 * space.
 */
using ScanCanvas.Misc;
using SkiaSharp;

namespace TelmeVo.Core.Models.Utils;

public static class ColorUtil
{
    public static CommonColor ConvertRGBAFromString(string colorString)
    {
        var color = ColorTranslator.FromHtml(colorString, 0xFFFFFFFF, false);
        // FromARGB keeps the low 32 bits of the ToArgb result.
        return CommonColor.FromARGB(color.ToArgb());
    }

    /// <summary>
    /// Themeの色Seckary
    /// </summary>
    public static SKColor TextColorSecondary => SKColor.Parse("#B2000000");

    /// <summary>
    /// SkiaSharp's HSV uses hue 0–360 and saturation and value 0–100. Value moves by diff, and
    /// moves down when moving up would pass 100; e.g. 90 becomes 70. Alpha 0 becomes diff.
    /// Saturation is left alone when hue and saturation are both 0.
    /// </summary>
    public static SKColor GetNearestColor(SKColor color, int diff = 20)
    {
        color.ToHsv(out var hue, out var saturation, out var light);
        int alpha = color.Alpha;
        //透過率が0に場合、優先的に処理必要！
        alpha = alpha == 0 ? alpha + diff : alpha;
        light = light + diff > 100 ? light - diff : light + diff;
        if (hue != 0 || saturation != 0)
        {
            saturation = saturation + diff > 100 ? saturation - diff : saturation + diff;
        }
        return SKColor.FromHsv(hue, saturation, light, (byte)alpha);
    }
}
