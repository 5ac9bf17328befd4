/*
 * Builds and tests the commercial-use text that is placed inside pattern description strings: a
 * canusecommercial attribute with a quoted flag.
 */
using TelmeVo.Core.Models.Patterns;
using TelmeVo.Core.Models.Utils;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Structures;

namespace TelmeVo.Core.Models.Utils;

public class PatternUtil
{
    /// <summary>
    /// 商用利用可能を示す記述
    /// </summary>
    public const string EmbDesginEditCUCDescription = " canusecommercial=\"1\"";

    /// <summary>
    /// The {0} takes the flag. GetCanUseCommercialDescription fills in 0, and IsCanUseCommercial
    /// searches for the 1 form, which is the same text as EmbDesginEditCUCDescription.
    /// </summary>
    public const string CanUseCommercialDescription = " canusecommercial=\"{0}\"";

    /// <summary>
    /// 商用利用不可を示す記述を取得する
    /// </summary>
    public static string GetCanUseCommercialDescription(Pattern pattern)
        => string.Format(System.Globalization.CultureInfo.InvariantCulture, CanUseCommercialDescription, 0);

    public static bool IsCanUseCommercial(string? description)
    {
        var key = string.Format(System.Globalization.CultureInfo.InvariantCulture, CanUseCommercialDescription, 1);
        // A plain substring match; a null description gives false.
        return description?.Contains(key) ?? false;
    }
}
