/*
 * Holds the background layer of the canvas. It resolves a CanvasSizeInfo for the chosen mat type
 * and sizes the ViewSize from it, then derives the canvas and work-area rectangles. It also draws
 * the mat picture and the alignment marks onto a SkiaSharp canvas. Init must run before any member
 * that reaches mMat, and CreateBackFactors(type, freeSize) is the call that sizes the layer. Width
 * and Height write into the ViewSize that CanvasCreator hands to every panel, so resizing this
 * back resizes the whole view.
 */
#pragma warning disable CS0169, CS0414
using System;
using System.IO;
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Util = ScanCanvas.Skia.Util;
using UtilWPF = ScanCanvas.Skia.Util;

namespace ScanCanvas.Canvas {
    public class CanvasBack : PanelWrapper, ICanvasBack {
        /// <summary>
        /// Created by Init, so it is null before that. AddMat, CreateBackFactors, GetMatBackSize,
        /// ContainsMatConfig and DrawMat all dereference it.
        /// </summary>
        private CanvasMat mMat;

        #region SVG Path
        /// <summary>
        /// Path data that DrawMark parses on every call and stretches to fill each mark rectangle.
        /// </summary>
        private const string AlignMarkSVG = @"M5,2C2.239,2 0,4.239 0,7C0,9.761 2.239,12 5,12C7.761,12 10,9.761 10,7C10,4.239 7.761,2 5,2ZM5,3C7.209,3 9,4.791 9,7C9,9.209 7.209,11 5,11C2.791,11 1,9.209 1,7C1,4.791 2.791,3 5,3ZM5,4C3.343,4 2,5.343 2,7C2,8.657 3.343,10 5,10C6.657,10 8,8.657 8,7C8,5.343 6.657,4 5,4ZM5,5C6.105,5 7,5.895 7,7C7,8.105 6.105,9 5,9C3.895,9 3,8.105 3,7C3,5.895 3.895,5 5,5ZM5,6C5.552,6 6,6.448 6,7C6,7.552 5.552,8 5,8C4.448,8 4,7.552 4,7C4,6.448 4.448,6 5,6ZM0,0L10,0L10,1L0,1L0,0Z";
        #endregion SVG Path

        /// <summary>
        /// CreateBackFactors resets this to the default point on every rebuild.
        /// </summary>
        protected DoublePoint CanvasMargin { get; private set; }

        /// <summary>
        /// グリッド表示切替プロパティー
        /// </summary>
        public bool GridVisible { get; set; } = true;

        /// <summary>
        /// マット表示切替プロパティー
        /// </summary>
        public bool MatVisible { get; set; } = true;

        /// <summary>
        /// カットエリア表示切替プロパティー
        /// </summary>
        public bool CutAreaVisible { get; set; } = true;

        /// <summary>
        /// グリッド線の色を設定する
        /// </summary>
        public long GridColor { get; set; } = 0xFFBBBBBB;

        /// <summary>
        /// Starts at 1000. The GridSize setter compares new values against it with a 0.001
        /// tolerance.
        /// </summary>
        private double mGridSize = 1000;

        /// <summary>
        /// Everything except the ViewSize stays at its default until Init and
        /// CreateBackFactors(type, freeSize) run.
        /// </summary>
        public CanvasBack(ViewSize viewSize) : base(viewSize) { }

        /// <summary>
        /// FromLeftTop Workarea
        /// </summary>
        public ScanCanvas.Structures.Rect WorkArea { get; private set; }

        /// <summary>
        /// FromCancasOriginTop Workarea
        /// </summary>
        public ScanCanvas.Structures.Rect WorkAreaFromCanvasOrigin { get; private set; }

        public ScanCanvas.Structures.Rect CanvasArea { get; private set; }

        #region ICanvasBack Member
        /// <summary>
        /// Stays null until SetCurrentSizeInfo runs. CreateBackFactors() treats null as "not sized
        /// yet" and returns early.
        /// </summary>
        private CanvasSizeInfo mCurrentSizeInfo;
        /// <summary>
        /// Callers never see null: before any size is chosen they get CanvasSizeInfo.None.
        /// </summary>
        public CanvasSizeInfo CurrentSizeInfo {
            get {
                return mCurrentSizeInfo ?? CanvasSizeInfo.None;
            }
        }

        public DoubleSize Margin { get; set; }

        /// <summary>
        /// When this is null, StrokeThickness falls back to Owner.OnePixel. Setting it rebuilds
        /// through CreateBackFactors, which only does anything once a size info exists.
        /// </summary>
        private double? customStrokeThickness;
        public double? CustomStrokeThickness {
            set {
                customStrokeThickness = value;
                CreateBackFactors();
            }
        }
        /// <summary>
        /// Without a custom value this reads Owner.OnePixel, so Owner must be set first.
        /// </summary>
        public double StrokeThickness {
            get {
                return customStrokeThickness ?? Owner.OnePixel;
            }
        }

        /// <summary>
		/// 位置合わせマークを表示する、表示しないを設定する
		/// </summary>
		public bool AlignMarkVisible { get; set; }
        /// <summary>
        /// Combines AlignMarkVisible with the mat type. Roll feeder types never show marks.
        /// FreeSize hides them when CanvasArea, computed by CalcArea, is wider or taller than the
        /// Inch24P full size: a canvas that fits in height but exceeds it in width still hides
        /// them.
        /// </summary>
        public bool AlignMarkActuallyVisible {
            get {
                switch (Type) {
                    case CanvasMatType.RollFeederL:
                    case CanvasMatType.RollFeederP:
                        return false;

                    // Telvarixの場合、24インチの変形用紙に印刷した場合に作図範囲が用紙サイズからはみ出してしまうため、アライメントマークの表示を行わない
                    case CanvasMatType.FreeSize:
                        // Either dimension alone is enough to hide the marks.
                        if (CanvasArea.Width > CanvasSizeInfo.Inch24P.AllSizeSC.W || CanvasArea.Height > CanvasSizeInfo.Inch24P.AllSizeSC.H) {
                            return false;
                        }
                        break;
                }
                return AlignMarkVisible;
            }
        }
        public bool BorderVisible { get; set; }
        public long BorderColor { get; set; }

		public CanvasBackLineType BorderType { get; set; }
        public long BackColor { get; set; }
        public CanvasBackLineType GridType { get; set; }

        /// <summary>
        /// The accessors store nothing, so handlers added here are never called.
        /// </summary>
        public event SCMouseEventHandler InkCanvasMouseLeftButtonUp {
            add { }
            remove { }
        }

        /// <summary>
        /// Changes within 0.001 are ignored and cause no rebuild. For example, 1000 to 1000.0005 is
        /// skipped, while 1000 to 500 stores the new value and calls CreateBackFactors.
        /// </summary>
        public double GridSize {
            get { return mGridSize; }
            set {
                if (Utils.IsEqual(mGridSize, value, 0.001)) {
                    return;
                }
                mGridSize = value;

                CreateBackFactors();
            }
        }
        #endregion

        #region ICanvasBack Member


        /// <summary>
        /// Setting Type directly does not rebuild anything. CreateBackFactors(type, freeSize) both
        /// sets it and rebuilds.
        /// </summary>
        public CanvasMatType Type { get; set; }


        public bool IsGridSnap { get; set; }

        /// <summary>
        /// The ruler members report fixed values (hidden, millimetres, left side, scale 1), and
        /// their setters change nothing.
        /// </summary>
        public bool RulerVisible {
            get {
                return false;
            }
            set {
            }
        }
        public Geometry.UnitConverter.Unit RulerUnit {
            get {
                return Geometry.UnitConverter.Unit.MM;
            }
            set {
            }
        }
        public RulerIndicaterPosition RulerIndicaterPositionForVertical {
            get {
                return RulerIndicaterPosition.Left;
            }
            set {
            }
        }
        public int RulerScale {
            get {
                return 1;
            }
            set {
            }
        }
        public DoublePoint TopLeft {
            get { return ScanCanvas.Structures.DoublePoint.Empty; }
        }
        public DoublePoint OriginOfPixel {
            get { return ScanCanvas.Structures.DoublePoint.Empty; }
        }
        /// <summary>
        /// Delegates to ViewSize.GetOrigin for the current Owner.
        /// </summary>
        public DoublePoint DistanceFromOrigin {
            get {
                return Canvas.ViewSize.GetOrigin(Owner);
            }
        }
        public ScanCanvas.Figure.PathSegmentCollection WorkAreaGeometry {
            get {
                return Owner.WorkAreaGeometry;
            }
        }
        #endregion

        public void SetCanvasAlignMark(IShapeOperatorCanvas canvas) {
        }

        /// <summary>
        /// Forwards to mMat with the CanvasMat default margins. It needs Init to have run.
        /// </summary>
        public void AddMat(CanvasMatType type, string filename, string resourceName) {
            mMat.AddMat(type, filename, resourceName);
        }

        public void AddMat(CanvasMatType type, string filename, string resourceName, double marginX, double marginY, Geometry.UnitConverter.Unit unit) {
            mMat.AddMat(type, filename, resourceName, marginX, marginY, unit);
        }
        public void ChangedForRuler() {
        }
        public void ClearImage() {
        }

        /// <summary>
        /// The order matters: the size info must be resolved before CreateBackFactors(), because
        /// that method returns early while mCurrentSizeInfo is null.
        /// </summary>
        public void CreateBackFactors(CanvasMatType type, DoubleSize freeSize) {
            Type = type;
            SetCurrentSizeInfo(Type, freeSize);
            CreateBackFactors();
        }

        /// <summary>
        /// Roll feeder portrait reads only freeSize.H and roll feeder landscape reads only
        /// freeSize.W. Free, tiling and image-trace sizes use the whole size, and every other type
        /// goes through GetInfo.
        /// </summary>
        private void SetCurrentSizeInfo(CanvasMatType type, DoubleSize freeSize) {
            CanvasSizeInfo info;
            switch (type) {
                case CanvasMatType.FreeSize:
                    info = CanvasSizeInfo.GetFreeInfo(freeSize);
                    break;
                case CanvasMatType.Tiling:
                    info = CanvasSizeInfo.GetTilingInfo(freeSize);
                    break;
                case CanvasMatType.ImageTraceMat:
                    info = CanvasSizeInfo.GetImageTraceMatInfo(freeSize);
                    break;
                case CanvasMatType.RollFeederP:
                    info = CanvasSizeInfo.GetRollFeederPInfo(freeSize.H);
                    break;
                case CanvasMatType.RollFeederL:
                    info = CanvasSizeInfo.GetRollFeederLInfo(freeSize.W);
                    break;
                default:
                    info = CanvasSizeInfo.GetInfo(type, freeSize);
                    break;
            }
            mCurrentSizeInfo = info;
        }

        /// <summary>
        /// Converts millimetres into SC units.
        /// </summary>
        private static double ToSC(double value) {
            return Geometry.UnitConverter.ToSC(value, Geometry.UnitConverter.Unit.MM);
        }
        /// <summary>
        /// Passing a null canvas to CreateMat only records Type without drawing. The canvas size is
        /// then written into the ViewSize in SC units before CalcArea, because CalcArea reads that
        /// size back.
        /// </summary>
        public void CreateBackFactors() {
            if (mCurrentSizeInfo == null) {
                return;
            }
            mMat.CreateMat(Type, null);
            double sW = ToSC(mCurrentSizeInfo.AllWidth);
            double sH = ToSC(mCurrentSizeInfo.AllHeight);
            CanvasMargin = default(DoublePoint);
            Width = sW;
            Height = sH;
            Update();
            // Telvarixの取り出し位置を示すマットはキャンバスの左端に寄せる
            Margin = default(DoubleSize);

            CalcArea();
        }

        /// <summary>
        /// CanvasArea is the view origin plus the canvas size. The work area is built from the size
        /// info's margins and dimensions, converted from mm to SC, relative to the canvas origin.
        /// mCurrentSizeInfo must already be set.
        /// </summary>
        public void CalcArea() {
            ScanCanvas.Structures.DoublePoint origin = ViewSize.Origin;
            double w = ViewSize.CanvasWidth,
                h = ViewSize.CanvasHeight;
            CanvasArea = new ScanCanvas.Structures.Rect(origin.X, origin.Y, w, h);
            WorkAreaFromCanvasOrigin = new Rect(Geometry.UnitConverter.MMToSC(mCurrentSizeInfo.MarginLeft),
                Geometry.UnitConverter.MMToSC(mCurrentSizeInfo.MarginTop),
                Geometry.UnitConverter.MMToSC(mCurrentSizeInfo.Width),
                Geometry.UnitConverter.MMToSC(mCurrentSizeInfo.Height));
            // Both properties now refer to the same Rect instance, so changing one changes the
            // other.
            WorkArea = WorkAreaFromCanvasOrigin;
        }

        /// <summary>
        /// Returns the mat size plus its configured margins. GetMatSize below returns it without
        /// the margins.
        /// </summary>
        public DoubleSize GetMatBackSize(CanvasMatType type) {
            return mMat.GetMatBackSize(type, this);
        }

        public DoubleSize GetMatSize(CanvasMatType type) {
            return CanvasSizeInfo.GetMatSize(type, this);
        }

        public bool ContainsMatConfig(CanvasMatType type) {
            return mMat.ContainsMatConfig(type);
        }

        /// <summary>
        /// True only when the type resolved through GetMatType is ForPrint24P or ForPrint34P.
        /// </summary>
        public bool MatEnabled {
            get {
                CanvasMatType mt = CanvasSizeInfo.GetMatType(Type, this);
                return (mt == CanvasMatType.ForPrint24P || mt == CanvasMatType.ForPrint34P);
            }
        }

        public double GetRulerSize(bool needSC) {
            return 16;
        }

        /// <summary>
        /// Builds a fresh CanvasMat, so calling it again drops every mat registered through AddMat.
        /// </summary>
        public void Init() {
            mMat = new CanvasMat(this);
        }
        public void SetRulerUnit(Geometry.UnitConverter.Unit unit) {
        }

        public DoubleSize GetRulerSize(bool needSC, bool force) {
            return new DoubleSize(0, 0);
        }

        public int DrawImage(IBackgroundImage backgroundImage, double left, double top, double width, double height) {
            return 0;
        }

        public void UpdateInkCanvas() { }

        public void ClearImage(int id) {
        }

        /// <summary>
        /// Overrides the base answer of true.
        /// </summary>
        protected override bool NeedEvent() {
            return false;
        }

        public void DrawInkCanvas(DoublePoint vo) {
        }

        public void ClearInkCanvas() {
        }

        public byte[] GetDrawData(int Width, int Height, float Xdpi, float Ydpi) {
            return null;
        }

        public void CreateInkCanvas() {
        }

        public void CreateInkCanvas(double left, double top, double width, double height) {
        }

        public void ChangeInkCanvasMode(ImageTrace.ImageTraceUtils.InkCanvasMode DrawMode, int drawWidth, int drawHeight, string drawColor) {
        }

        public void InvokeInkCanvasMouseUp() {
        }

        /// <summary>
        /// Scales the path so that its tight bounds match the rectangle, separately on each axis,
        /// then moves it to the rectangle's top-left. For example, a rectangle 40 wide over bounds
        /// 8 wide gives an x scale of 5, and the aspect ratio is not preserved.
        /// </summary>
        private void DrawMark(SKCanvas canvas, Rect rect) {
            using var paint = new SKPaint() {
                Style = SKPaintStyle.Fill,
                Color = SKColor.Parse("FF030000"),
                IsAntialias = true,
            };
            var skrect = UtilWPF.ToSKRect(rect);
            using var brushPath = SKPath.ParseSvgPathData(AlignMarkSVG);
            var wMatrix = skrect.Width / brushPath.TightBounds.Width;
            var hMatrix = skrect.Height / brushPath.TightBounds.Height;
            brushPath.Transform(SKMatrix.CreateScaleTranslation(wMatrix, hMatrix, skrect.Left, skrect.Top));
            canvas.DrawPath(brushPath, paint);
        }

        /// <summary>
        /// isIndefiniteLength selects the alternate area lists from Owner. Every white background
        /// rectangle is drawn before any mark, so a mark whose area overlaps a white area stays on
        /// top.
        /// </summary>
        public void DrawAlignMark(SKCanvas canvas, bool isIndefiniteLength = false) {
            if (!AlignMarkActuallyVisible) {
                return;
            }
            var areas = isIndefiniteLength ? Owner.AlignMarkAreasForTelvarixPrint : Owner.AlignMarkAreas;
            foreach (var area in areas) {
                using var white = new SKPaint() {
                    Color = SKColors.White,
                    Style = SKPaintStyle.Fill
                };
                canvas.DrawRect(UtilWPF.ToSKRect(area), white);
            }
            var imgAreas = isIndefiniteLength ? Owner.AlignMarkImageAreasForTelvarixPrint : Owner.AlignMarkImageAreas;
            foreach (var area in imgAreas) {
                DrawMark(canvas, area);
            }
        }

        /// <summary>
        /// Unlike the call in CreateBackFactors, this passes a real canvas, so CreateMat actually
        /// draws.
        /// </summary>
        public void DrawMat(SKCanvas canvas) {
            if (!MatVisible) {
                return;
            }
            mMat.CreateMat(Type, canvas);
        }
    }
}
