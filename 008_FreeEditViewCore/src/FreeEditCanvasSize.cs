/*
 * Describes a canvas size as a width, a height and a mat type, either given directly or looked up
 * from the preset dimensions in Canvas.CanvasSizeInfo. Equality and hashing use the same three
 * fields, so two instances built from the same preset compare equal and hash alike. SizeStr plays
 * no part in either.
 */
using ScanCanvas;
using Canvas = ScanCanvas.Canvas;
using SkiaSharp;

namespace FreeEditView.Core
{
    public class FreeEditCanvasSize
    {
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>
        /// Label text that stays empty unless a caller sets it, because neither constructor assigns
        /// it.
        /// </summary>
        public string SizeStr { get; set; } = string.Empty;

        /// <summary>
        /// The width-and-height constructor leaves this at CustomSize, so a custom size with the
        /// same dimensions as a preset is still not equal to that preset.
        /// </summary>
        public CanvasMatType MatType { get; set; } = CanvasMatType.CustomSize;

        public FreeEditCanvasSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Sets MatType first and then fills Width and Height from the preset lookup. A type that
        /// has no case there, CustomSize included, leaves both at 0.
        /// </summary>
        public FreeEditCanvasSize(CanvasMatType matType)
        {
            MatType = matType;
            (this.Width, this.Height) = this.GetMatTypeSizeFromCanvasSizeInfo(matType);
        }

        /// <summary>
        /// Doubles are compared exactly, so 210.0 and 210.0000001 differ. Null or an object of
        /// another type returns false.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is FreeEditCanvasSize other && this.Height == other.Height && this.Width == other.Width && this.MatType == other.MatType)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Combines the same fields that Equals checks, so equal instances always give equal
        /// hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(this.Width, this.Height, this.MatType);
        }

        /// <summary>
        /// Each preset maps to the AllWidth and AllHeight of its matching CanvasSizeInfo entry. The
        /// result is returned as a tuple so the constructor can deconstruct it into both properties
        /// in one step.
        /// </summary>
        private (double width, double height) GetMatTypeSizeFromCanvasSizeInfo(CanvasMatType matType)
        {
            switch (matType)
            {
                case CanvasMatType.In12P:
                    {
                        return (Canvas.CanvasSizeInfo.Inch12P.AllWidth, Canvas.CanvasSizeInfo.Inch12P.AllHeight);
                    }
                case CanvasMatType.In12L:
                    {
                        return (Canvas.CanvasSizeInfo.Inch12L.AllWidth, Canvas.CanvasSizeInfo.Inch12L.AllHeight);
                    }
                case CanvasMatType.In24P:
                    {
                        return (Canvas.CanvasSizeInfo.Inch24P.AllWidth, Canvas.CanvasSizeInfo.Inch24P.AllHeight);
                    }
                case CanvasMatType.In24L:
                    {
                        return (Canvas.CanvasSizeInfo.Inch24L.AllWidth, Canvas.CanvasSizeInfo.Inch24L.AllHeight);
                    }
                case CanvasMatType.A4P:
                    {
                        return (Canvas.CanvasSizeInfo.A4P.AllWidth, Canvas.CanvasSizeInfo.A4P.AllHeight);
                    }
                case CanvasMatType.A4L:
                    {
                        return (Canvas.CanvasSizeInfo.A4L.AllWidth, Canvas.CanvasSizeInfo.A4L.AllHeight);
                    }
                case CanvasMatType.LetterP:
                    {
                        return (Canvas.CanvasSizeInfo.LetterP.AllWidth, Canvas.CanvasSizeInfo.LetterP.AllHeight);
                    }
                case CanvasMatType.LetterL:
                    {
                        return (Canvas.CanvasSizeInfo.LetterL.AllWidth, Canvas.CanvasSizeInfo.LetterL.AllHeight);
                    }
                case CanvasMatType.PostCardP:
                    {
                        return (Canvas.CanvasSizeInfo.PostCardP.AllWidth, Canvas.CanvasSizeInfo.PostCardP.AllHeight);
                    }
                case CanvasMatType.PostCardL:
                    {
                        return (Canvas.CanvasSizeInfo.PostCardL.AllWidth, Canvas.CanvasSizeInfo.PostCardL.AllHeight);
                    }
                case CanvasMatType.A3P:
                    {
                        return (Canvas.CanvasSizeInfo.A3P.AllWidth, Canvas.CanvasSizeInfo.A3P.AllHeight);
                    }
                case CanvasMatType.A3L:
                    {
                        return (Canvas.CanvasSizeInfo.A3L.AllWidth, Canvas.CanvasSizeInfo.A3L.AllHeight);
                    }
                case CanvasMatType.LedgerP:
                    {
                        return (Canvas.CanvasSizeInfo.LedgerP.AllWidth, Canvas.CanvasSizeInfo.LedgerP.AllHeight);
                    }
                case CanvasMatType.LedgerL:
                    {
                        return (Canvas.CanvasSizeInfo.LedgerL.AllWidth, Canvas.CanvasSizeInfo.LedgerL.AllHeight);
                    }
                case CanvasMatType.LegalP:
                    {
                        return (Canvas.CanvasSizeInfo.LegalP.AllWidth, Canvas.CanvasSizeInfo.LegalP.AllHeight);
                    }
                case CanvasMatType.LegalL:
                    {
                        return (Canvas.CanvasSizeInfo.LegalL.AllWidth, Canvas.CanvasSizeInfo.LegalL.AllHeight);
                    }
                // The default of a (double, double) tuple is (0, 0), so unmatched types get a zero
                // size.
                default:
                    {
                        return default;
                    }
            }
        }
    }
}
