/*
 * Declares the contracts of the canvas layer (the canvas manager, its panels and the factory that
 * makes them) and CanvasSizeInfo, which holds a canvas size in millimetres. A size is resolved
 * from a CanvasMatType by CanvasSizeInfo.GetInfo. Fixed paper and mat sizes return a shared
 * preset, and every other type builds a new instance from a free size. GetMatSize then converts
 * that size into SC. The file also declares a drag callback contract and a base class for
 * background images that keeps the image bytes it is given.
 */
using System;
using System.Collections.Generic;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using ScanCanvas.Text;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// Entry point for the canvas: it exposes the panels, the relation between SC and screen
    /// pixels, and the methods that put figures and free forms onto the canvas.
    /// </summary>
    public interface ICanvasManager : IManagerBase
    {
        /// <summary>
        /// The whole canvas, in SC.
        /// </summary>
        Rect CanvasArea { get; }
        /// <summary>
        /// Its CurrentSizeInfo is what GetMatSize reads for free-size types and what FcmxFile.ToXml
        /// writes as the canvas size.
        /// </summary>
        ICanvasBack CanvasBack { get; }
        /// <summary>
        /// Takes the mouse events; the current tool listens to it.
        /// </summary>
        IPanelWrapper CanvasRoot { get; }
        ISelectionCanvasContainer CanvasSelect { get; }
        /// <summary>
        /// Holds the figures of all free forms.
        /// </summary>
        ICanvasContainer CanvasView { get; }
        CanvasMatType Type { get; }
        bool AlignMarkVisible { get; set; }
        /// <summary>
        /// AddFreeFormToWorkArea places objects relative to this point.
        /// </summary>
        DoublePoint OriginForAdd { get; }
        /// <summary>
        /// One screen pixel in SC.
        /// </summary>
        double OnePixel { get; }
        /// <summary>
        /// Screen pixels per SC.
        /// </summary>
        double Scale { get; set; }
        PathSegmentCollection WorkAreaGeometry { get; }
        IEnumerable<Rect> AlignMarkAreas { get; }
        IEnumerable<Rect> AlignMarkAreasForTelvarixPrint { get; }
        IEnumerable<Rect> AlignMarkImageAreas { get; }
        IEnumerable<Rect> AlignMarkImageAreasForTelvarixPrint { get; }
        /// <summary>
        /// Registers the mat picture of a type: an SVG resource of an assembly.
        /// </summary>
        void AddMat(CanvasMatType type, string assembly, string resourceName);
        void Add(IFigure figure);
        void AddFreeForm(IFreeForm freeForm);
        void AddFreeForm(IFreeForm freeForm, IGroup group, bool autoSelect);
        /// <summary>
        /// Adds the free forms to the group (the selected layer when null), moved by OriginForAdd + (x, y).
        /// </summary>
        void AddFreeFormToWorkArea(IFreeForm[] freeForms, IGroup group, double x, double y);
    }

    public interface IShapeOperatorCanvas
    {
    }

    public interface IPanelWrapper : IShapeOperatorCanvas
    {
        ICanvasManager Owner { get; set; }
        DoublePoint Pos { get; }
        DoublePoint ConvertPointTo(DoublePoint point, IPanelWrapper relativeTo);
    }

    /// <summary>
    /// CreateBackFactors takes the same pair, a type and a free size, that CanvasSizeInfo.GetInfo
    /// resolves into a size.
    /// </summary>
    public interface ICanvasBack : IPanelWrapper
    {
        Rect CanvasArea { get; }
        Rect WorkArea { get; }
        Rect WorkAreaFromCanvasOrigin { get; }
        CanvasSizeInfo CurrentSizeInfo { get; }
        CanvasMatType Type { get; }
        bool AlignMarkVisible { get; set; }
        void Init();
        void AddMat(CanvasMatType type, string filename, string resourceName);
        void CreateBackFactors(CanvasMatType type, DoubleSize freeSize);
    }

    public interface IGridPanel
    {
    }

    public interface IScrollViewerWrapper
    {
    }

    public interface ISelectionCanvasContainer : ICanvasContainer
    {
    }

    public interface ISelectingRect
    {
    }

    public interface IResizeToolTip
    {
    }

    public interface ITopCanvasContainer
    {
    }

    public interface ITextObjectCanvasContainer
    {
    }

    public interface ITextBoxProperty
    {
        string FontName { get; set; }
        FontStyle FontStyle { get; set; }
        FontWeight FontWeight { get; set; }
        double FontSize { get; set; }
        double LetterSpacing { get; set; }
        string FontFaceName { get; set; }
        long FillColor { get; set; }
        long StrokeColor { get; set; }
        int StrokeThickness { get; set; }
    }

    public interface IBackgroundImage
    {
    }

    /// <summary>
    /// Makes each kind of canvas panel inside the given grid panel; the results have the interface
    /// types of the canvas manager's CanvasBack, CanvasView, CanvasRoot and CanvasSelect.
    /// </summary>
    public interface ICanvasCreator
    {
        ICanvasBack CreateCanvasBack(IGridPanel parent);
        ICanvasContainer CreateCanvasContainer(IGridPanel parent);
        IPanelWrapper CreateCanvasWrapper(IGridPanel parent);
        ISelectionCanvasContainer CreateSelectionCanvasContainer(IGridPanel parent);
    }

    public enum CanvasBackLineType
    {
        Solid
    }

    public enum RulerIndicaterPosition
    {
        Left
    }

    public enum TopCanvasDragType
    {
        None
    }

    /// <summary>
    /// Sizes of a canvas in mm: the whole canvas and the work area inside it.
    /// </summary>
    public class CanvasSizeInfo
    {
        /// <summary>
        /// Inches to millimetres, rounded to two decimals: 8.5 in gives 215.9, 11 in gives 279.4
        /// and 12 in gives 304.8.
        /// </summary>
        private static double In(double inches) => Math.Round(inches * 25.4, 2);

        /// <summary>
        /// AllWidth and AllHeight describe the whole canvas, and Width and Height the work area.
        /// The only constructor sets no margin, so every instance has equal pairs and both margins
        /// at 0.
        /// </summary>
        public double AllWidth { get; }
        public double AllHeight { get; }
        public double Width { get; }
        public double Height { get; }
        public double MarginLeft { get; }
        public double MarginTop { get; }
        public DoubleSize AllSize => new DoubleSize(AllWidth, AllHeight);
        /// <summary>
        /// Converts each side of AllSize from mm to SC; GetMatSize returns this value.
        /// </summary>
        public DoubleSize AllSizeSC => new DoubleSize(Geometry.UnitConverter.MMToSC(AllWidth), Geometry.UnitConverter.MMToSC(AllHeight));

        /// <summary>
        /// A canvas whose work area is all of it.
        /// </summary>
        public CanvasSizeInfo(double width, double height)
        {
            AllWidth = Width = width;
            AllHeight = Height = height;
        }

        /// <summary>
        /// None is the 0 by 0 size that GetMatSize falls back on when there is no background panel.
        /// Presets are shared instances, but their properties have no setters, so callers cannot
        /// change them.
        /// </summary>
        public static readonly CanvasSizeInfo None = new CanvasSizeInfo(0, 0);
        public static readonly CanvasSizeInfo A4P = new CanvasSizeInfo(210, 297);
        public static readonly CanvasSizeInfo A4L = new CanvasSizeInfo(297, 210);
        public static readonly CanvasSizeInfo A3P = new CanvasSizeInfo(297, 420);
        public static readonly CanvasSizeInfo A3L = new CanvasSizeInfo(420, 297);
        public static readonly CanvasSizeInfo LetterP = new CanvasSizeInfo(In(8.5), In(11));
        public static readonly CanvasSizeInfo LetterL = new CanvasSizeInfo(In(11), In(8.5));
        public static readonly CanvasSizeInfo LedgerP = new CanvasSizeInfo(In(11), In(17));
        public static readonly CanvasSizeInfo LedgerL = new CanvasSizeInfo(In(17), In(11));
        public static readonly CanvasSizeInfo LegalP = new CanvasSizeInfo(In(8.5), In(14));
        public static readonly CanvasSizeInfo LegalL = new CanvasSizeInfo(In(14), In(8.5));
        public static readonly CanvasSizeInfo PostCardP = new CanvasSizeInfo(100, 148);
        public static readonly CanvasSizeInfo PostCardL = new CanvasSizeInfo(148, 100);
        public static readonly CanvasSizeInfo Inch12P = new CanvasSizeInfo(In(12), In(12));
        /// <summary>
        /// The mat is square, so the landscape preset is the same 304.8 by 304.8 mm as the portrait
        /// one.
        /// </summary>
        public static readonly CanvasSizeInfo Inch12L = new CanvasSizeInfo(In(12), In(12));
        /// <summary>
        /// 12 by 24 inches is 304.8 by 609.6 mm; the landscape preset swaps the two sides.
        /// </summary>
        public static readonly CanvasSizeInfo Inch24P = new CanvasSizeInfo(In(12), In(24));
        public static readonly CanvasSizeInfo Inch24L = new CanvasSizeInfo(In(24), In(12));

        /// <summary>
        /// Each free-size helper builds a new instance from the given size; tiling and image-trace
        /// mats use the free size unchanged.
        /// </summary>
        public static CanvasSizeInfo GetFreeInfo(DoubleSize size) => new CanvasSizeInfo(size.W, size.H);

        public static CanvasSizeInfo GetTilingInfo(DoubleSize size) => GetFreeInfo(size);

        public static CanvasSizeInfo GetImageTraceMatInfo(DoubleSize size) => GetFreeInfo(size);

        /// <summary>
        /// A 12 inch wide roll of the given length.
        /// </summary>
        public static CanvasSizeInfo GetRollFeederPInfo(double height) => new CanvasSizeInfo(In(12), height);

        /// <summary>
        /// A roll 12 inches high, of the given width.
        /// </summary>
        public static CanvasSizeInfo GetRollFeederLInfo(double width) => new CanvasSizeInfo(width, In(12));

        /// <summary>
        /// The fixed size of a type; other types take freeSize.
        /// </summary>
        public static CanvasSizeInfo GetInfo(CanvasMatType type, DoubleSize freeSize)
        {
            // Fixed types return their shared preset. Roll feeders keep 12 inches on one side and
            // take the other side from freeSize, so RollFeederP with freeSize 500 by 1000 gives
            // 304.8 by 1000. FreeSize and all its aliases, Tiling, ImageTraceMat and both ForPrint
            // types reach the default case and use freeSize whole.
            switch (type)
            {
                case CanvasMatType.In12P: return Inch12P;
                case CanvasMatType.In12L: return Inch12L;
                case CanvasMatType.In24P: return Inch24P;
                case CanvasMatType.In24L: return Inch24L;
                case CanvasMatType.A4P: return A4P;
                case CanvasMatType.A4L: return A4L;
                case CanvasMatType.A3P: return A3P;
                case CanvasMatType.A3L: return A3L;
                case CanvasMatType.LetterP: return LetterP;
                case CanvasMatType.LetterL: return LetterL;
                case CanvasMatType.LedgerP: return LedgerP;
                case CanvasMatType.LedgerL: return LedgerL;
                case CanvasMatType.LegalP: return LegalP;
                case CanvasMatType.LegalL: return LegalL;
                case CanvasMatType.PostCardP: return PostCardP;
                case CanvasMatType.PostCardL: return PostCardL;
                case CanvasMatType.RollFeederP: return GetRollFeederPInfo(freeSize.H);
                case CanvasMatType.RollFeederL: return GetRollFeederLInfo(freeSize.W);
                default: return GetFreeInfo(freeSize);
            }
        }

        /// <summary>
        /// The mat's size in SC: that of the type's canvas, or the current canvas for free types.
        /// </summary>
        public static DoubleSize GetMatSize(CanvasMatType type, ICanvasBack back) =>
            GetInfo(type, (back?.CurrentSizeInfo ?? None).AllSize).AllSizeSC;

        /// <summary>
        /// The mat picture a canvas type is drawn on: the portrait mat of its size.
        /// </summary>
        public static CanvasMatType GetMatType(CanvasMatType type, ICanvasBack back)
        {
            // Only In12L and In24L are changed, to In12P and In24P; every other type, the
            // landscape paper sizes included, comes back as it is.
            switch (type)
            {
                case CanvasMatType.In12L: return CanvasMatType.In12P;
                case CanvasMatType.In24L: return CanvasMatType.In24P;
                default: return type;
            }
        }
    }
}

namespace ScanCanvas.DragDrop
{
    /// <summary>
    /// OnDragBegin receives the start position, OnMouseMove the position with its dx and dy, and
    /// OnDragEnd no arguments.
    /// </summary>
    public interface IDragDropAction
    {
        void OnDragBegin(double x, double y);
        void OnDragEnd();
        void OnMouseMove(double x, double y, double dx, double dy);
    }
}

namespace ScanCanvas.ImageTrace
{
    /// <summary>
    /// Keeps the array it is given rather than a copy, so later changes the caller makes to that
    /// array are seen here; derived classes report the image size through GetSize.
    /// </summary>
    public abstract class BackgroundImageBase : Canvas.IBackgroundImage
    {
        protected byte[] Source { get; }

        protected BackgroundImageBase(byte[] source)
        {
            Source = source;
        }

        protected abstract DoubleSize GetSize();
    }

    public static class ImageTraceUtils
    {
        public enum InkCanvasMode
        {
            Draw
        }
    }
}
