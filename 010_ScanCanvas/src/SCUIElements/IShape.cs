/*
 * Contract for a drawable shape: stroke and fill settings, visibility, angle and bounds. It also
 * covers drawing to a SkiaSharp canvas in one pass or frame by frame, and hit-testing a point.
 */
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Figure.Paint;
using System.Collections.Generic;
using SkiaSharp;
using ScanCanvas.Structures;

namespace ScanCanvas.SCUIElements
{
    public interface IShape
    {        
        int AsuraType { get; set; }
        long StrokeThickness { get; set; }
        double StrokeMiterLimit { get; set; }
        long StrokeColor { get; set; }            
        long FillColor { get; set; }
        IPaint Fill { get; set; }
        bool Visible { get; set; }
        double Angle { get; set; }

        /// <summary>
        /// origin 이 피규어의 (0,0) 좌표에 적용된 이후의 영역
        /// </summary>
        Rect Bounds { get; }

        SewType SewType { get; set; }
        
        void Draw(SKCanvas canvas, bool isOriginalImage, IPaint Fill = null);
        IEnumerable<int> DrawFrame(SKCanvas canvas, int step, int phase, IPaint Fill = null);
        IEnumerable<int> GetFrameCount(int step, int phase);
        bool ContainsPoint(DoublePoint point);
    }
}
