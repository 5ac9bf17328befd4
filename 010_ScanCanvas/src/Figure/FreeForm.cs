/*
 * Holds the drawn objects of the canvas. A BaseFreeForm owns one BaseFreeFormElement and keeps the
 * rotation angle. The element keeps its geometry without that rotation and changes it only by
 * matrix transforms. ActualFigures applies the owner's rotation about the centre of the bounds,
 * which gives what is drawn. Each move, stretch, angle change or restore through BaseFreeForm ends
 * with UpdateToActualFigure, which hands the rotated geometry to the shape. SaveState and
 * RestoreState snapshot an object for undo, and FreeFormBuilder makes new objects through the
 * manager's figure builder.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Skia;
using ScanCanvas.Structures;
using ScanCanvas.Text;
using SkiaSharp;

namespace ScanCanvas.Figure
{
    public enum UpdateElement
    {
        WIDTH,
        HEIGHT
    }

    /// <summary>
    /// Base of the figures. The geometry in figures is that before the owner's rotation; as a path
    /// figure it is moved, stretched and transformed here, and ActualFigures is what is drawn.
    /// </summary>
    public abstract class BaseFreeFormElement : IFigure
    {
        /// <summary>
        /// Shared by all elements and incremented with Interlocked, so ids stay distinct across
        /// threads. BaseFreeForm has its own counter, so an element and a free form can carry the
        /// same number.
        /// </summary>
        private static int lastId;

        protected IManager Manager { get; }
        /// <summary>
        /// The geometry before the owner's rotation; moves and stretches replace it with the result
        /// of TransformBy.
        /// </summary>
        protected PathSegmentCollections figures = new PathSegmentCollections();
        protected PathSegmentCollections perforatingGeometry;
        protected IFreeForm mFreeForm;
        /// <summary>
        /// Null before SetOwner runs or when the owner is another IFreeForm; ActualFigures then
        /// uses the identity matrix.
        /// </summary>
        protected BaseFreeForm OwnerForm => mFreeForm as BaseFreeForm;

        public int Id { get; } = Interlocked.Increment(ref lastId);
        public bool Transparency { get; set; }
        public bool Locked { get; set; }
        public bool IgnoreEvent { get; protected set; }

        protected BaseFreeFormElement(IManager manager)
        {
            Manager = manager;
        }

        /// <summary>
        /// Called by the BaseFreeForm constructor before its first UpdateToActualFigure, so the
        /// first drawing already uses the owner's rotation.
        /// </summary>
        internal void SetOwner(BaseFreeForm owner) => mFreeForm = owner;

        /// <summary>
        /// Marks a part of the element as changed; nothing reads the marks here.
        /// </summary>
        protected void AddElement(UpdateElement element) { }

        public abstract int AsuraType { get; set; }
        public abstract FigureType Type { get; }
        public abstract double Width { get; set; }
        public abstract double Height { get; set; }
        public abstract double Angle { get; set; }
        public abstract int ZIndex { get; set; }
        public abstract double StrokeMiterLimit { get; set; }
        public abstract long StrokeColor { get; set; }
        public abstract bool Visible { get; set; }
        public abstract IPaint Fill { get; set; }
        public abstract CursorTypes Cursor { get; }

        public abstract event SCMouseEventHandler MouseLeftButtonDown;
        public abstract event SCMouseEventHandler MouseLeftButtonUp;
        public abstract event SCMouseEventHandler MouseRightButtonDown;
        public abstract event SCMouseEventHandler MouseRightButtonUp;
        public abstract event SCMouseEventHandler MouseMove;
        public abstract event SCMouseEventHandler MouseEnter;
        public abstract event SCMouseEventHandler MouseLeave;
        public abstract event SCMouseEventHandler MouseDoubleClick;
        public abstract event SCQueryCursorEventHandler SCQueryCursor;
        public abstract event SCKeyEventHandler KeyDown;
        public abstract event SCKeyEventHandler KeyUp;

        public abstract void OnMouseLeftButtonUp(object sender, SCMouseEventArgs e);
        public abstract T GetNativeShape<T>() where T : class;
        public abstract IFigure Clone(IManager manager, bool addToCanvas = true);
        public abstract void Destroy();
        public abstract void SetSelectable(bool canSelect);
        public abstract bool ContainsPoint(DoublePoint pos);
        protected abstract IFigure AddFigure(IManager manager);

        public abstract string Base64Image { get; }
        public abstract string Base64ThumbnailImage { get; }
        public abstract string Base64ImageTransformed { get; }
        public virtual string ImageUri => null;
        public abstract bool IsImage { get; }
        public virtual long StrokeThickness { get; set; }
        public virtual long? FillColor { get; set; }
        public virtual double[] StrokeDashArray { get; set; }
        public virtual string Effect { get; set; }
        public virtual int Opacity { get; set; } = 100;
        public virtual AiTransformParameter AiTransformParameter { get; set; }

        /// <summary>
        /// Hands the geometry to be drawn to the shape.
        /// </summary>
        public virtual void SetGeometryData(PathSegmentCollections pathGeometry, FillRule fillRule) { }

        public virtual void UpdatePerforating(PathSegmentCollections geo)
        {
            perforatingGeometry = geo;
        }

        public virtual PathSegmentCollections Figures => figures;

        /// <summary>
        /// With angle 0 the rotation matrix is the identity, so the figures are drawn as they are.
        /// </summary>
        public virtual PathSegmentCollections ActualFigures => figures.TransformBy(OwnerForm?.GetRotationTransform() ?? Matrix.Identity);

        /// <summary>
        /// BaseFreeForm.Bounds, and every move and stretch that reads it, uses these unrotated
        /// bounds; GetActualBounds gives the bounds of the rotated outline.
        /// </summary>
        public virtual Rect GetBounds() => Figures.Bounds;

        public virtual Rect GetActualBounds() => ActualFigures.Bounds;

        public virtual void RotateBy(bool isRotating, double rotatedAngle, DoublePoint centerPoint) { }
        public virtual void BeginRotate(bool isRotating, bool isStretching, bool isMoving) { }
        public virtual void EndRotate() { }
        public virtual void BeginMoving(bool isRotating, bool isStretching, bool isMoving) { }
        public virtual void EndMoving() { }
        public virtual void BeginStretch(bool isRotating, bool isStretching, bool isMoving) { }
        public virtual void EndStretch(double rotationAngle, DoublePoint center) { }
        public virtual void EndStretch() { }
        public virtual void StretchByRate(double scaleX, double scaleY, DoublePoint fixPoint, double rotationAngle) { }
        public virtual void ChangeAngleAndFigures(double angle, IRestoreData restoreData) { }

        public virtual PathSegmentCollections GetActualPathGeometry(bool isRotating, bool isStretching, bool isMoving) => ActualFigures;

        public virtual Matrix GetMatrixValue() => Matrix.Identity;

        public virtual void SetMatrixTransform(Matrix matrix, bool dpiAware = true) { }

        /// <summary>
        /// Translates by (dx, dy) without redrawing; the caller must call UpdateToActualFigure, as
        /// BaseFreeForm.MoveBy and StretchByRate do.
        /// </summary>
        public virtual void InnerMoveBy(double dx, double dy, bool isStretching, bool isMoving)
        {
            figures = figures.TransformBy(Matrix.Create(1, 0, 0, 1, dx, dy));
        }

        public virtual void ApplyMatrixTransform(Matrix matrix)
        {
            // Like InnerMoveBy, this leaves the redraw to the caller.
            figures = figures.TransformBy(matrix);
        }

        /// <summary>
        /// Scales the geometry about oldPoint.
        /// </summary>
        public virtual void StretchByRate(double scaleX, double scaleY, bool isStretching, PointPosition pos, DoublePoint oldPoint)
        {
            // x' = scaleX * x + oldPoint.X * (1 - scaleX) keeps oldPoint fixed. With oldPoint.X 10
            // and scaleX 2, x 10 stays 10 and x 20 moves to 30.
            figures = figures.TransformBy(Matrix.Create(scaleX, 0, 0, scaleY, oldPoint.X * (1 - scaleX), oldPoint.Y * (1 - scaleY)));
        }

        /// <summary>
        /// Makes the shape draw the current geometry.
        /// </summary>
        public virtual void UpdateToActualFigure()
        {
            // The base SetGeometryData does nothing, so a derived element has to override it for
            // anything to be drawn; the fill rule is NonZero.
            SetGeometryData(ActualFigures, FillRule.NonZero);
        }

        internal void SetFigures(PathSegmentCollections geometry)
        {
            figures = geometry;
            UpdateToActualFigure();
        }

        /// <summary>
        /// An image element is saved as its matrix and a path element as a clone of figures.
        /// RestoreGeometry clones again, so one snapshot can be restored many times, as undo and
        /// redo do, without becoming the object that later edits change.
        /// </summary>
        internal object SaveGeometry() => IsImage ? GetMatrixValue() : figures.Clone();

        internal void RestoreGeometry(object geometry)
        {
            // A Matrix marks an image snapshot; anything else must be a PathSegmentCollections, or
            // the cast throws.
            if (geometry is Matrix m)
            {
                SetMatrixTransform(m);
            }
            else
            {
                figures = ((PathSegmentCollections)geometry).Clone();
            }
            UpdateToActualFigure();
        }

        /// <summary>
        /// The figure as an SVG path element, in canvas units, transformed by transform.
        /// </summary>
        public virtual string ToSvg(Transform transform)
        {
            var owner = OwnerForm;
            // ActualFigures already includes the rotation, and transform then maps it into the
            // output space. The d value is the collection's ToString text. A null FillColor is
            // written as 0, whose alpha is 0, so it becomes fill="none".
            var attrs = string.Format(CultureInfo.InvariantCulture, "<path d=\"{0}\" fill=\"{1}\" stroke=\"{2}\" stroke-width=\"{3}\"",
                ActualFigures.TransformBy(transform.Matrix), SvgColor(FillColor ?? 0, "fill"), SvgColor(StrokeColor, "stroke"), StrokeThickness);
            // Only a free-form owner adds the cut-draw and sew-type attributes.
            // AdditionalInformation is appended as it is, so it must already be valid attribute
            // text.
            if (owner != null)
            {
                attrs += $" x-sc-cutdraw=\"{owner.LineProp.CutDraw}\" x-sc-sewtype=\"{owner.LineProp.LineSewType}\"";
                if (!string.IsNullOrEmpty(owner.AdditionalInformation)) attrs += " " + owner.AdditionalInformation;
            }
            return attrs + (Visible ? "" : " display=\"none\"") + "/>";
        }

        private static string SvgColor(long argb, string name)
        {
            // Colours are ARGB with alpha in the top byte: alpha 0 gives none, and alpha 255 gives
            // #rrggbb. Any other alpha closes the current attribute's quote and adds an opacity
            // attribute, relying on the caller's quotes. For example, 0x80FF0000 as fill yields
            // fill="#ff0000" fill-opacity="0.502", because 128 / 255 is 0.50196.
            var alpha = (argb >> 24) & 0xFF;
            if (alpha == 0) return "none";
            var rgb = "#" + (argb & 0xFFFFFF).ToString("x6");
            return alpha == 255 ? rgb : rgb + string.Format(CultureInfo.InvariantCulture, "\" {0}-opacity=\"{1:0.###}", name, alpha / 255.0);
        }
    }

    /// <summary>
    /// A drawn object: a path or an image figure with its place in the document, its rotation and
    /// its line properties.
    /// </summary>
    public class BaseFreeForm : IFreeForm
    {
        private static int lastId;
        /// <summary>
        /// In degrees; GetRotationTransform converts it to radians. It never changes the stored
        /// geometry, only what ActualFigures draws.
        /// </summary>
        private double angle;

        internal BaseFreeFormElement Element { get; }

        public BaseFreeForm(IManager manager, IFigure figure)
        {
            // Throws InvalidCastException unless the figure is a BaseFreeFormElement. The owner is
            // set before the first redraw, while the angle is still 0.
            Element = (BaseFreeFormElement)figure;
            Element.SetOwner(this);
            Element.UpdateToActualFigure();
            // Only the concrete Manager supplies a default AsuraType; with any other IManager the
            // element keeps its own value.
            if (manager is Manager m)
            {
                AsuraType = m.DefaultAsuraType;
            }
        }

        public int Id { get; } = Interlocked.Increment(ref lastId);
        public string Name { get; set; }
        public int AsuraType { get => Element.AsuraType; set => Element.AsuraType = value; }
        public bool Visible { get => Element.Visible; set => Element.Visible = value; }

        public double Angle
        {
            get => angle;
            set
            {
                angle = value;
                Element.UpdateToActualFigure();
            }
        }

        public ObjectFrame ObjFrame => new ObjectFrame(Bounds, Angle);
        public IFigure Figure => Element;
        public bool IsImage => Element.IsImage;
        public bool IsTextObject => TextPath != null;
        public bool IsNormalObject => !IsImage && !IsTextObject;
        public int ZIndex { get => Element.ZIndex; internal set => Element.ZIndex = value; }
        public bool Locked { get => Element.Locked; set => Element.Locked = value; }
        public long StrokeColor { get => Element.StrokeColor; set => Element.StrokeColor = value; }
        public long FillColor { get => Element.FillColor ?? 0; set => Element.FillColor = value; }
        public int StrokeThickness => (int)Element.StrokeThickness;
        public LineProp LineProp { get; } = new LineProp();
        public IPaint Fill { get => Element.Fill; set => Element.Fill = value; }
        /// <summary>
        /// The bounds are unrotated, so Width and Height are the object's own size, not the size of
        /// its rotated outline.
        /// </summary>
        public Rect Bounds => Element.GetBounds();
        public double Width => Bounds.Width;
        public double Height => Bounds.Height;
        public TextPath TextPath { get; set; }
        public double TextScaleX => TextPath?.ScaleX ?? 1;
        public double TextScaleY => TextPath?.ScaleY ?? 1;
        public string AdditionalInformation { get; set; }
        public IGroup Parent { get; internal set; }

        public void SetStrokeThickness(int thickness) => Element.StrokeThickness = thickness;

        public void MoveBy(double dx, double dy, UnitConverter.Unit unit = UnitConverter.Unit.SC)
        {
            // Converts both deltas to SC first, then moves and redraws.
            Element.InnerMoveBy(UnitConverter.ToSC(dx, unit), UnitConverter.ToSC(dy, unit), false, true);
            Element.UpdateToActualFigure();
        }

        public void Move(double x, double y, UnitConverter.Unit unit)
        {
            // Puts the unrotated top-left at (x, y): with Left 100 and x 150 SC, dx is 50. The
            // deltas are already in SC, so MoveBy uses its SC default.
            var b = Bounds;
            MoveBy(UnitConverter.ToSC(x, unit) - b.Left, UnitConverter.ToSC(y, unit) - b.Top);
        }

        public void MoveByCentralCoordinate(double x, double y)
        {
            // The centre of the bounds is also the rotation centre, so the drawn object ends up
            // centred on (x, y), given in SC, at any angle.
            var b = Bounds;
            MoveBy(x - b.CenterX, y - b.CenterY);
        }

        /// <summary>
        /// Scales along the object's own axes; the corner at pos keeps its place on the canvas.
        /// </summary>
        public void StretchByRate(double scaleX, double scaleY, PointPosition pos = PointPosition.TopLeft)
        {
            var before = Bounds;
            var fix = before.TopLeft;
            // The fixed point is the top-left of the unrotated bounds, and pos is passed on to the
            // element; turned is where that corner is drawn before the stretch.
            var turned = fix.RotateAround(angle, before.CenterPoint);
            Element.StretchByRate(scaleX, scaleY, false, pos, fix);
            // Scaling moves the centre, so the same corner would now be drawn at moved.
            // Translating by turned minus moved also shifts the centre by that amount, which puts
            // the drawn corner back at turned. With angle 0 both points equal the corner and
            // nothing moves.
            var moved = fix.RotateAround(angle, Bounds.CenterPoint);
            Element.InnerMoveBy(turned.X - moved.X, turned.Y - moved.Y, false, true);
            Element.UpdateToActualFigure();
        }

        public void StretchBySize(double width, double height, PointPosition pos, UnitConverter.Unit unit)
        {
            var b = Bounds;
            // Each rate is the wanted size over the current one, so a 200 SC width stretched to
            // 300 SC gives 1.5. A bounds side of 0 gives an infinite or NaN rate.
            StretchByRate(UnitConverter.ToSC(width, unit) / b.Width, UnitConverter.ToSC(height, unit) / b.Height, pos);
        }

        /// <summary>
        /// Adds the angle of each enclosing group by walking Parent recursively.
        /// </summary>
        public double GetAngleWithGroup() => angle + (Parent?.GetAngleWithGroup() ?? 0);

        public Rect GetBoundsWithGroup() => Bounds;

        public void UpdateFigurePoint() => Element.UpdateToActualFigure();

        /// <summary>
        /// The object's rotation about the centre of its bounds.
        /// </summary>
        public Matrix? GetRotationTransform()
        {
            // A rotation by angle about c; the offsets are c minus the rotated c, so c stays put.
            // With angle 90 and c at (10, 0), the offsets are (10, -10) and the point (20, 0)
            // moves to (10, 10). The result is never null here.
            var c = Bounds.CenterPoint;
            double r = angle * Math.PI / 180, cos = Math.Cos(r), sin = Math.Sin(r);
            return Matrix.Create(cos, sin, -sin, cos, c.X - c.X * cos + c.Y * sin, c.Y - c.X * sin - c.Y * cos);
        }

        /// <summary>
        /// The drawn geometry with its curves flattened.
        /// </summary>
        public PathSegmentCollections GetFlatten(bool excludeHidden) => Element.ActualFigures.GetFlattened(5);

        /// <summary>
        /// The array positions are a contract with RestoreState, so a new field must be added at
        /// the same index in both.
        /// </summary>
        internal object SaveState() => new object[] { Element.SaveGeometry(), angle, StrokeColor, Element.FillColor, Element.StrokeThickness,
            LineProp.CutDraw, LineProp.LineSewType, Visible, Locked, AsuraType, Name, AdditionalInformation, Fill, Element.Effect };

        internal void RestoreState(object state)
        {
            var s = (object[])state;
            // The angle is set before the geometry, so the redraw inside RestoreGeometry already
            // uses the saved rotation.
            angle = (double)s[1];
            Element.RestoreGeometry(s[0]);
            StrokeColor = (long)s[2];
            // Each cast must match the type boxed by SaveState: a nullable long for the fill and a
            // long for the thickness.
            Element.FillColor = (long?)s[3];
            Element.StrokeThickness = (long)s[4];
            LineProp.CutDraw = (CutDrawType)s[5];
            LineProp.LineSewType = (SewType)s[6];
            Visible = (bool)s[7];
            Locked = (bool)s[8];
            AsuraType = (int)s[9];
            Name = (string)s[10];
            AdditionalInformation = (string)s[11];
            Fill = (IPaint)s[12];
            Element.Effect = (string)s[13];
        }
    }

    public class PenSetting
    {
        public int StrokeThickness { get; set; } = 35;
    }

    /// <summary>
    /// Settings new free forms start with.
    /// </summary>
    public class FreeFormCommonSetting
    {
        /// <summary>
        /// One shared instance, so changing its pen changes what later Create calls use.
        /// </summary>
        public static FreeFormCommonSetting Instance { get; } = new FreeFormCommonSetting();
        public PenSetting Pen { get; } = new PenSetting();
    }

    /// <summary>
    /// Makes free forms: an image from base64 data, or a path from a geometry.
    /// </summary>
    public partial class FreeFormBuilder
    {
        private readonly FigureType type;
        private readonly string base64;

        public FreeFormBuilder(FigureType type, string base64)
        {
            this.type = type;
            this.base64 = base64;
        }

        /// <summary>
        /// Wraps the figure that the manager's figure builder makes from the type and the base64
        /// data; BaseFreeForm accepts it only if it is a BaseFreeFormElement.
        /// </summary>
        public IFreeForm Build(IManager manager) => new BaseFreeForm(manager, manager.FigureBuilder.Build(type, base64));

        /// <summary>
        /// A path free form; with useCommonSetting it gets the common pen's thickness and a black line.
        /// </summary>
        public static IFreeForm Create(IManager manager, bool useCommonSetting, PathSegmentCollections geometry)
        {
            var freeForm = new BaseFreeForm(manager, manager.FigureBuilder.Build(FigureType.Path));
            freeForm.Element.SetFigures(geometry);
            // 0xFF000000 is opaque black (alpha 255, RGB 0), and fill 0 has alpha 0, which ToSvg
            // writes as none.
            if (useCommonSetting)
            {
                freeForm.SetStrokeThickness(FreeFormCommonSetting.Instance.Pen.StrokeThickness);
                freeForm.StrokeColor = 0xFF000000;
                freeForm.FillColor = 0;
            }
            return freeForm;
        }
    }
}
