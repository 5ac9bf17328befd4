/*
 * Provides the thread color palette as a list of BrotherColor records, read from a locally stored
 * JSON string when one exists and otherwise from the bundled BrotherColor.json resource. Lookups
 * match a CommonColor or packed ARGB value against each entry's RGB, and the default line and fill
 * colors are picked by fixed color codes. Colors parses the JSON again on every access, so each
 * lookup works on a fresh list.
 */
using TelmeVo.Resource;
using Newtonsoft.Json;
using ScanCanvas.Misc;

namespace TelmeVo.Core.Models;

public struct BrotherColor
{
    public int R { get; set; } //[0-255]　パレットの色コードのR値
    public int G { get; set; }　//パレットの色コードのG値
    public int B { get; set; } //パレットの色コードのB値
    public string ColorCode { get; set; } //パレットの色ID
    public string ColorName { get; set; }　//DATAFILEM：入力パレットの色名のこと
    public int BrandCode { get; set; }
    public string BrandName { get; set; }

    /// <summary>
    /// Builds a new opaque color (alpha 255) on each read, so palette matches succeed only against
    /// fully opaque colors.
    /// </summary>
    public CommonColor RGB { get { return new CommonColor(R, G, B); } }

    public int? ColorCodeInt()
    {
        // A null or non-numeric ColorCode yields null rather than throwing.
        if (int.TryParse(ColorCode, out int result))
        {
            return result;
        }
        return null;
    }

    public static List<BrotherColor> Colors
    {
        get
        {
            try
            {
                var str = TelmeVo.Core.Models.Utils.RequiredParametersRequestUtil.GetThreadColorFromLocal();

                // A null or empty local string falls back to the bundled resource.
                return string.IsNullOrEmpty(str)
                    ? JsonConvert.DeserializeObject<List<BrotherColor>>(ResourcesLoader.GetString("BrotherColor.json"))
                    : JsonConvert.DeserializeObject<List<BrotherColor>>(str);
            }
            catch
            {
                // Any failure in reading or parsing gives an empty palette, so every lookup below
                // then finds nothing.
                return new List<BrotherColor>();
            }
        }
    }

    public static BrotherColor FromColor(CommonColor color)
    {
        var result = Colors.Where(c => c.RGB.Equals(color)).ToArray();
        if (result.Length == 0)
        {
            // With no palette match, only R, G and B are filled and ColorCode and names stay null;
            // e.g. ToLong 0xFF112233 gives R=17, G=34, B=51.
            return new BrotherColor
            {
                R = (int)((color.ToLong() >> 16) & 0xFF),
                G = (int)((color.ToLong() >> 8) & 0xFF),
                B = (int)(color.ToLong() & 0xFF),
            };
        }
        return result[0];
    }

    public static BrotherColor? FromColor(long colorLong)
    {
        var rgb = CommonColor.FromARGB(colorLong);
        var result = Colors.Where(c => c.RGB.Equals(rgb)).ToArray();
        // Unlike the CommonColor overload, a miss returns null instead of a bare RGB record.
        return result.Length > 0 ? result[0] : null;
    }

    public static long DefaultLineColor()
    {
        // If no entry has code "900", FirstOrDefault returns a default struct with R=G=B=0, whose
        // RGB is opaque black, so the result is 0xFF000000.
        return Colors.FirstOrDefault(p => p.ColorCode == "900").RGB.ToLong();
    }

    public static long DefaultFillColor(bool isSubscribed)
    {
        // Non-subscribed callers get 0, which is fully transparent black.
        return isSubscribed ? Colors.FirstOrDefault(p => p.ColorCode == "405").RGB.ToLong() : 0;
    }
}
