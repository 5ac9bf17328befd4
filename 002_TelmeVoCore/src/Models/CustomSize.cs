using FreeEditView.Core;
using ScanCanvas;
using ScanCanvas.Structures;
using System.Globalization;

namespace TelmeVo.Core.Models;

/// <summary>
/// キャンバスサイズ: the mat type with the canvas and seam rectangles in mm. Sizes with equal values
/// are equal, so a size can key a dictionary; it is stored as JSON inside EditDataParameter.
/// </summary>
public class CustomSize
{
    public CanvasMatType MatType { get; set; }
    public Rect CanvasRect { get; set; }
    public Rect SeamRect { get; set; }
    public string sizeStr { get; set; } = string.Empty;
    public bool Sumblimation { get; set; }

    /// <summary>
    /// The size as the app shows it, for example "100 x 100 mm".
    /// </summary>
    public static string GetStringForSize(double width, double height, CanvasMatType matType)
        => string.Format(CultureInfo.InvariantCulture, "{0:0.#} x {1:0.#} {2}", width, height, I18N.UnitMM);

    public static string GetStringForSize(int width, int height) => GetStringForSize(width, height, CanvasMatType.custom);

    public static CustomSize FromFreeEditCanvasSize(FreeEditCanvasSize size) => new()
    {
        MatType = size.MatType,
        CanvasRect = new Rect(0, 0, size.Width, size.Height),
        SeamRect = new Rect(0, 0, size.Width, size.Height),
        sizeStr = size.SizeStr
    };

    public FreeEditCanvasSize ToFreeEditCanvasSize() => new(CanvasRect.Width, CanvasRect.Height) { MatType = MatType, SizeStr = sizeStr };

    public override bool Equals(object? obj) => obj is CustomSize other && MatType == other.MatType && Sumblimation == other.Sumblimation
        && sizeStr == other.sizeStr && CanvasRect?.ToString() == other.CanvasRect?.ToString() && SeamRect?.ToString() == other.SeamRect?.ToString();

    public override int GetHashCode() => HashCode.Combine(MatType, Sumblimation, sizeStr, CanvasRect?.ToString(), SeamRect?.ToString());
}
