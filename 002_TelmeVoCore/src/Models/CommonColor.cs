/*
 * Wraps a SkiaSharp SKColor behind RGB, HSV and packed-ARGB constructors, compares colors by their
 * full ARGB value and converts back to a non-negative 32-bit ARGB number held in a long.
 */
using SkiaSharp;

namespace TelmeVo.Core.Models;

public class CommonColor
{
    private readonly SKColor skcolor;
    public const string ColorAccent = "#4C6AD9";
    public byte R => skcolor.Red;
    public byte G => skcolor.Green;
    public byte B => skcolor.Blue;
    public CommonColor(int r, int g, int b,int a = 255)
    {
        // Convert.ToByte throws OverflowException for any component outside 0–255.
        this.skcolor =new SKColor(Convert.ToByte(r), Convert.ToByte(g), Convert.ToByte(b), Convert.ToByte(a)); 
    }
    public CommonColor(byte r, byte g, byte b, byte a = 255)
    {
        this.skcolor = new SKColor(r, g, b, a);
    }
    /// <summary>
    /// Alpha arrives as a float and is converted to a byte, so it must lie in 0–255.
    /// </summary>
    public CommonColor(float h, float s, float v, float a = 255)
    {
        this.skcolor = SKColor.FromHsv(h, s, v, Convert.ToByte(a));
    }

    public CommonColor(SKColor color)
    {
        this.skcolor = color;
    }

    public static CommonColor FromARGB(long argb)
    {
        // The cast keeps the low 32 bits, laid out as 0xAARRGGBB.
        return new CommonColor(new SKColor((UInt32)argb));
    }

    public bool IsEmpty()
    {
        return skcolor == SKColor.Empty;
    }

    public bool Equals(CommonColor otherColor)
    {
        // A null argument compares against a null nullable value, giving false.
        return this.skcolor == (otherColor?.skcolor);
    }

    public override bool Equals(object other)
    {
        return other is CommonColor && this.Equals((CommonColor)other);
    }

    public long ToLong()
    {
        return (UInt32)skcolor;
    }

    /// <summary>
    /// Transparent black equals SKColor.Empty, so IsEmpty is true for this value.
    /// </summary>
    public static CommonColor EmptyColor = new CommonColor(0, 0, 0, 0);

    public static CommonColor BlackColor = new CommonColor(0, 0, 0, 255);
}
