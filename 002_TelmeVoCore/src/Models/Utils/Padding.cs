/*
 * Holds four-sided spacing as doubles and gives the horizontal and vertical totals.
 */
namespace TelmeVo.Core.Models.Utils;

public struct Padding
{
    public double Top { get; set; }
    public double Right { get; set; }
    public double Bottom { get; set; }
    public double Left { get; set; }

    public double HorizontalSpacing => Left + Right;
    public double VerticalSpacing => Top + Bottom;

    /// <summary>
    /// Arguments run clockwise from the top: top, right, bottom, left.
    /// </summary>
    public Padding(double top, double right, double bottom, double left)
    {
        Top = top;
        Right = right;
        Bottom = bottom;
        Left = left;
    }
}
