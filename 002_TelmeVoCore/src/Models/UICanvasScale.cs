/*
 * Holds the canvas display settings: a scale and a view zoom as separate values, plus an X/Y
 * offset whose defaults are 0.01.
 */
namespace TelmeVo.Core.Models;

public class UICanvasScale
{
    public UICanvasScale()
    {
    }
    /// <summary>
    /// キャンバスのサイズを調整するクラス
    /// 単純にScale入れればやるわけではなく
    /// ScaleとViewZoomは別物だと思ってください
    /// </summary>
    public double Scale { get; set; } = 1;
    public double ViewZoom { get; set; } = 1;
    public double OffsetX { get; set; } = 0.01;
    public double OffsetY { get; set; } = 0.01;
}
