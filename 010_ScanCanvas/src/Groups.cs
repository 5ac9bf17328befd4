/*
 * Groups of canvas objects. SCGroup holds items and passes visibility, moves and scaling down to
 * them, taking its bounds from their rotated bounds. Layer adds hit-testing of free forms.
 * SelectionGroup wraps the selected items, turns them about the selection's centre, and records a
 * history step after each rotate, move or stretch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ScanCanvas.Collections;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    public class ObjectFrame
    {
        /// <summary>
        /// Bounds before the object's rotation.
        /// </summary>
        public Rect Bounds { get; }
        public RotatedRect RotatedBounds { get; }

        /// <summary>
        /// RotatedBounds is built from the bounds and the angle; SCGroup passes 0.
        /// </summary>
        public ObjectFrame(Rect bounds, double angle)
        {
            Bounds = bounds;
            RotatedBounds = new RotatedRect(bounds, angle);
        }
    }

    /// <summary>
    /// A group of objects; it has no rotation of its own, and its bounds hold its items' turned bounds.
    /// </summary>
    public class SCGroup : IGroup
    {
        private static int lastId;
        /// <summary>
        /// Interlocked keeps ids distinct when groups are created on several threads; the first
        /// group gets 1000001.
        /// </summary>
        private readonly int id = Interlocked.Increment(ref lastId) + 1000000;
        private bool visible = true;

        public virtual int Id => id;
        public string Name { get; set; }
        public int AsuraType { get; set; }
        public virtual double Angle => 0;
        public virtual ObjectFrame ObjFrame => new ObjectFrame(GetBounds(), 0);
        public Collections<IScanCanvasObject> Items { get; } = new Collections<IScanCanvasObject>(CollectionOrder.Stack);
        public IGroup Parent { get; internal set; }

        public bool Visible
        {
            get => visible;
            set
            {
                // The value is pushed to each direct item, but the getter returns only this flag,
                // which can differ from an item changed later.
                visible = value;
                foreach (var item in Items.Items)
                {
                    item.Visible = value;
                }
            }
        }

        /// <summary>
        /// The union of each item's rotated rectangle, so turned items are fully enclosed.
        /// </summary>
        public Rect GetBounds() => Items.Items.Select(i => i.ObjFrame.RotatedBounds.Rect).Union();

        public virtual void MoveBy(double dx, double dy, UnitConverter.Unit unit = UnitConverter.Unit.SC)
        {
            foreach (var item in Items.Items)
            {
                item.MoveBy(dx, dy, unit);
            }
        }

        /// <summary>
        /// Scales the items about the top-left corner of the bounds, each along its own axes.
        /// </summary>
        public virtual void StretchByRate(double scaleX, double scaleY, PointPosition pos = PointPosition.TopLeft)
        {
            ScaleAbout(Items.Items, scaleX, scaleY, GetBounds().TopLeft);
        }

        /// <summary>
        /// Each item is stretched about its own centre and then moved so that its centre lands
        /// where scaling about fix would put it. With fix (0, 0), centre (10, 20) and scale 2, the
        /// target is (20, 40); a centre now at (12, 24) is moved by (8, 16). The loop runs over a
        /// copy of the items.
        /// </summary>
        internal static void ScaleAbout(IEnumerable<IScanCanvasObject> items, double scaleX, double scaleY, DoublePoint fix)
        {
            foreach (var item in items.ToList())
            {
                var c = item.ObjFrame.Bounds.CenterPoint;
                item.StretchByRate(scaleX, scaleY);
                var now = item.ObjFrame.Bounds.CenterPoint;
                item.MoveBy(fix.X + (c.X - fix.X) * scaleX - now.X, fix.Y + (c.Y - fix.Y) * scaleY - now.Y);
            }
        }

        /// <summary>
        /// Puts the centre of the bounds at (x, y); it goes through the virtual MoveBy, so in a
        /// SelectionGroup it also records history.
        /// </summary>
        public void MoveByCentralCoordinate(double x, double y)
        {
            var b = GetBounds();
            MoveBy(x - b.CenterX, y - b.CenterY);
        }

        /// <summary>
        /// Sums the angles up the parent chain; SCGroup's own angle is 0, so only overrides add to
        /// the total.
        /// </summary>
        public double GetAngleWithGroup() => Angle + (Parent?.GetAngleWithGroup() ?? 0);

        public Rect GetBoundsWithGroup() => GetBounds();
    }

    /// <summary>
    /// Only BaseFreeForm objects are tested, in the order the expanded items come; the first
    /// visible match wins.
    /// </summary>
    public class Layer : SCGroup, ILayer
    {
        /// <summary>
        /// The front-most visible free form whose shape holds the point.
        /// </summary>
        public IFreeForm FindFreeFormByPosition(DoublePoint point) =>
            Items.Items.SelectMany(i => i.ExpandGroup(g => g.Items.Items)).OfType<BaseFreeForm>()
                .FirstOrDefault(f => f.Visible && f.Element.ContainsPoint(point));
    }

    /// <summary>
    /// The selected objects; they keep their places in the document. Its changes are recorded in
    /// the history.
    /// </summary>
    public class SelectionGroup : SCGroup, ISelectionGroup
    {
        private readonly Manager manager;
        /// <summary>
        /// The last angle set by Rotate, which is reported only while more than one item is
        /// selected.
        /// </summary>
        private double angle;

        internal SelectionGroup(Manager manager, IEnumerable<IScanCanvasObject> items)
        {
            this.manager = manager;
            foreach (var item in items)
            {
                Items.Items.Add(item);
            }
        }

        private IScanCanvasObject Single => Items.Count == 1 ? Items[0] : null;

        /// <summary>
        /// With exactly one item, the selection reports that item's id, angle and frame, so the
        /// selection matches the object.
        /// </summary>
        public override int Id => Single?.Id ?? base.Id;
        public override double Angle => Single?.Angle ?? angle;
        public override ObjectFrame ObjFrame => Single?.ObjFrame ?? base.ObjFrame;

        public void Rotate(double degrees)
        {
            // A delta from the current angle: at 30 degrees, Rotate(90) turns by 60.
            var delta = degrees - Angle;
            if (delta == 0)
            {
                return; // no turn, no step in the history
            }
            // The centre is taken before anything moves, so every item turns about the same point.
            var center = ObjFrame.Bounds.CenterPoint;
            foreach (var item in Items.Items)
            {
                RotateItem(item, delta, center);
            }
            angle = degrees;
            manager.HistoryManager.Record();
        }

        /// <summary>
        /// A free form's centre is moved around the pivot and its own angle is increased, while its
        /// geometry is left as it is. Groups recurse down to their free forms, and any other object
        /// is left unchanged.
        /// </summary>
        private static void RotateItem(IScanCanvasObject item, double delta, DoublePoint center)
        {
            if (item is BaseFreeForm form)
            {
                var c = form.Bounds.CenterPoint;
                var turned = c.RotateAround(delta, center);
                form.MoveBy(turned.X - c.X, turned.Y - c.Y);
                form.Angle += delta;
            }
            else if (item is IGroup group)
            {
                foreach (var child in group.Items.Items)
                {
                    RotateItem(child, delta, center);
                }
            }
        }

        public override void MoveBy(double dx, double dy, UnitConverter.Unit unit = UnitConverter.Unit.SC)
        {
            // The move is recorded once, after every item has moved.
            base.MoveBy(dx, dy, unit);
            manager.HistoryManager.Record();
        }

        public override void StretchByRate(double scaleX, double scaleY, PointPosition pos = PointPosition.TopLeft)
        {
            base.StretchByRate(scaleX, scaleY, pos);
            manager.HistoryManager.Record();
        }
    }
}

namespace ScanCanvas.Group
{
    /// <summary>
    /// A group of an image and the shape that crops it.
    /// </summary>
    public class ImageCropGroup : SCGroup
    {
    }
}
