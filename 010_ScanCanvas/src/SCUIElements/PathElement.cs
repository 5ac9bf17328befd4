/*
 * Wraps a Shape as a canvas path element. Each style or geometry setter writes to the Shape and
 * then calls UpdateFigureView, so the view follows every change. It has no bitmap form, so the
 * image strings are empty.
 */
using ScanCanvas.Figure;
using ScanCanvas.Geometry;

namespace ScanCanvas.SCUIElements
{
    public class PathElement : SCUIElement
    {
        public PathElement(IManager manager)
            : base(manager, new Shape()) { }

        public override string Base64Image => "";
        public override string Base64ThumbnailImage => "";
        public override string Base64ImageTransformed => "";

        /// <summary>
        /// ストロークの太さを取得または設定します。
        /// </summary>
        public override long StrokeThickness
        {
            get => Content.StrokeThickness;
            set
            {
                Content.StrokeThickness = value;
                UpdateFigureView();
            }
        }

        /// <summary>
        /// 塗りつぶし色を取得または設定します。
        /// </summary>
        public override long? FillColor
        {
            get => Content.FillColor;
            set
            {
                // A null value leaves the current fill unchanged, but the view is still refreshed.
                if (value.HasValue) { Content.FillColor = value.Value; }
                UpdateFigureView();
            }
        }

        public override double[] StrokeDashArray
        {
            get => (Content as Shape).LineDash;
            set
            {
                (Content as Shape).LineDash = value;
                // The refresh runs after the dash array is stored, so the view draws the new
                // pattern.
                UpdateFigureView();
            }
        }

        public override bool IsImage => false;

        public override void SetGeometryData(PathSegmentCollections pathGeometry, FillRule fillRule)
        {
            (Content as Shape).SetGeometryData(pathGeometry, fillRule);
            UpdateFigureView();
        }

        public override void UpdatePerforating(PathSegmentCollections geo)
        {
            // The base call runs before perforatingGeometry is read and handed to the Shape as its
            // drawing geometry.
            base.UpdatePerforating(geo);
            (Content as Shape).SetDrawingGeometry(perforatingGeometry);
            UpdateFigureView();
        }

        public override IFigure Clone(IManager manager, bool addToCanvas = true)
        {
            var c = (PathElement) base.Clone(manager, addToCanvas);

            // Going through the property setter also refreshes the clone's view with the copied
            // dash pattern.
            c.StrokeDashArray = StrokeDashArray;
            c.figures = Figures.Clone();

            return c;
        }

        protected override IFigure AddFigure(IManager manager)
        {
            // Asks the manager's FigureBuilder for a Path-type figure, passing an empty string.
            return manager.FigureBuilder.Build(FigureType.Path, "");
        }
    }
}
