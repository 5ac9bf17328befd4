/*
 * Maps canvas mat types to paper types and paper types to their sizes, and converts millimetres to
 * 96-dpi pixels. SelectSizeTypeExtension builds CustomSize values whose mat type is custom for
 * every paper type, with canvas and seam rectangles both set to the given width and height.
 */
using ScanCanvas;
using ScanCanvas.Structures;
using ScanCanvas.Canvas;

namespace TelmeVo.Core.Models;

public class Paper
{
    /// <summary>
    /// The Custom entry has width 297 and height 0.
    /// </summary>
    private static readonly Dictionary<PaperType, DoubleSize> PaperSizeList = new()
    {
        { PaperType.A4 , CanvasSizeInfo.A4P.AllSize},
        { PaperType.A4L, CanvasSizeInfo.A4L.AllSize},
        { PaperType.A3 , CanvasSizeInfo.A3P.AllSize},
        { PaperType.Letter , CanvasSizeInfo.LetterP.AllSize}, // 縦用紙サイズが返ってくる
        { PaperType.LetterL, CanvasSizeInfo.LetterL.AllSize},
        { PaperType.Ledger, CanvasSizeInfo.LedgerL.AllSize}, // 横用紙サイズが返ってくる
        { PaperType.LedgerP, CanvasSizeInfo.LedgerP.AllSize},
        { PaperType.Legal , CanvasSizeInfo.LegalL.AllSize},
        { PaperType.LegalP , CanvasSizeInfo.LegalP.AllSize},
        { PaperType.Inch12P , CanvasSizeInfo.Inch12P.AllSize},
        { PaperType.Inch24P , CanvasSizeInfo.Inch24P.AllSize},
        { PaperType.Custom, new DoubleSize(297,0) },
    };

    /// <summary>
    /// Any mat type not listed, custom included, maps to PaperType.Custom.
    /// </summary>
    public static PaperType GetPaperType(CanvasMatType matType)
    {
        switch (matType)
        {
            case CanvasMatType.letter:
                return PaperType.Letter;
            case CanvasMatType.letterl:
                return PaperType.LetterL;
            case CanvasMatType.a4:
                return PaperType.A4;
            case CanvasMatType.a4l:
                return PaperType.A4L;
            case CanvasMatType.legalp:
                return PaperType.LegalP;
            case CanvasMatType.legal:
                return PaperType.Legal;
            case CanvasMatType.a3:
                return PaperType.A3;
            case CanvasMatType.ledgerp:
                return PaperType.LedgerP;
            case CanvasMatType.ledger:
                return PaperType.Ledger;
            default:
                return PaperType.Custom;
        }
    }

    public static DoubleSize GetPaperSize(PaperType type)
    {
        // A type missing from the table falls back to the A4 size instead of throwing
        // KeyNotFoundException.
        var sizeKey = PaperSizeList.ContainsKey(type) ? type : PaperType.A4;
        return PaperSizeList[sizeKey];
    }

    /// <summary>
    /// mm => px
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static double ConvertToSGVPX(double value)
    {
        // 96 pixels per inch over 25.4 mm per inch; e.g. 210 mm gives 210 × 96 / 25.4 ≈ 793.7 px.
        return value * 96 / 25.4;
    }
}
public static class SelectSizeTypeExtension
{
    public static Dictionary<CustomSize, string> PaperDictionary(this PatternSelectSizeType type)
    {
        switch (type)
        {
            // Only the enum value 0 produces an entry, a single 100 × 100 mm custom size; every
            // other value gives an empty dictionary.
            case 0:
                return new Dictionary<CustomSize, string>
                {
                    [GetPaperSize(PaperType.Custom, 100, 100)] = CustomSize.GetStringForSize(100, 100, CanvasMatType.custom)
                };
            default:
                return new Dictionary<CustomSize, string>();
        }
    }
    /// <summary>
    /// Width and height default to 0, and the paper type does not change the result because the mat
    /// type always converts to custom.
    /// </summary>
    public static CustomSize GetPaperSize(PaperType type, double customWidthMM = default, double customHeightMM = default, string sizeStr = "", bool isSumblimation = false)
    {
        var canvasMatType = ConvertToCanvasMatType(type);
        return new CustomSize
        {
            MatType = canvasMatType,
            CanvasRect = new Rect(0,0, customWidthMM, customHeightMM),
            SeamRect = new Rect(0,0, customWidthMM, customHeightMM),
            sizeStr = sizeStr,
            Sumblimation = isSumblimation
        };
    }

    private static CanvasMatType ConvertToCanvasMatType(PaperType paper)
    {
        // 全部カスタムサイズに変更
        return CanvasMatType.custom;
    }
}
