/*
 * Base for the canvas panel wrappers. Size and scale are read from and written to the shared
 * ViewSize, and position comes from ViewSize.GetOrigin for the Owner. Mouse input enters through
 * the On* methods, which raise the matching events, and mouse-down may first be routed to a
 * free-form shape. Several events have empty accessors, so subscriptions to them are not kept.
 */
using System.Collections.Generic;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas {
    public class PanelWrapper : IPanelWrapper {
        public virtual ICanvasManager Owner { get; set; }

        public DoublePoint ScreenPos {
            get;
        }

        #region IPanelWrapper Member

        /// <summary>
        /// Set only by the constructor that takes a ViewSize; the parameterless constructor leaves
        /// it null.
        /// </summary>
        public ViewSize ViewSize {
            get;
        }
        public T GetContainer<T>() where T : class {

            return default(T);
        }

        /// <summary>
        /// MainViewWrapper overrides this to return the ViewSize origin directly. Here it needs
        /// Owner.
        /// </summary>
        public virtual DoublePoint Pos {
            get {
                return ViewSize.GetOrigin(Owner);
            }
        }
        public double X {
            get {
                return Pos.X;
            }
        }
        public double Y {
            get {
                return Pos.Y;
            }
        }
        /// <summary>
        /// The setter writes CanvasWidth, so every wrapper that shares this ViewSize sees the
        /// change.
        /// </summary>
        public virtual double Width {
            get {
                return ViewSize.CanvasWidth;
            }
            set {
                ViewSize.CanvasWidth = value;
            }
        }
        public virtual double Height {
            get {
                return ViewSize.CanvasHeight;
            }
            set {
                ViewSize.CanvasHeight = value;
            }
        }

        public double Scale {
            get {
                return ViewSize.Scale;
            }
            set {
                ViewSize.Scale = value;
            }
        }
        public long Color { get; set; }


        public event SCSizeChangedHandler SizeChanged {
            add { }
            remove { }
        }
        public event SCMouseEventHandler MouseMove;

        public event SCMouseEventHandler MouseDoubleClick {
            add { }
            remove { }
        }

        public event SCMouseEventHandler MouseLeftButtonDown;

        public event SCMouseEventHandler MouseLeftButtonUp;

        public event SCMouseEventHandler MouseRightButtonDown {
            add { }
            remove { }
        }

        public event SCMouseEventHandler MouseRightButtonUp {
            add { }
            remove { }
        }

        public event SCMouseEventHandler MouseEnter;

        public event SCMouseEventHandler MouseLeave;
        #endregion

        #region ICollection Member


        /// <summary>
        /// Init sets Scale to 1.0 on the shared ViewSize, so constructing any wrapper resets the
        /// zoom for every panel that uses it.
        /// </summary>
        public PanelWrapper(ViewSize viewSize) {
            ViewSize = viewSize;
            Init(null);
        }


        public PanelWrapper() { }

        public void Init(object obj) {
            Scale = 1.0;
        }

        #endregion

        #region IObject Member


        public bool IsEquals(object obj) {
            return Equals(obj);
        }

        #endregion

        #region IViewport Member


        public virtual void Update() { }

        #endregion


        /// <summary>
        /// Moves only Structures.Rect shapes, keeping their width and height; other shape types are
        /// left untouched.
        /// </summary>
        public void MoveShape(object shape, double x, double y) {
            Structures.Rect r = shape as Structures.Rect;
            if (r != null) {
                r.Set(x, y, r.Width, r.Height);
            }
        }

        /// <summary>
        /// ShapeOperatorCanvasPanel以外対応しない
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void AddShape(object shape, double x, double y) {
        }

        public void RemoveShape(object shape) {
        }

        public IEnumerable<IShapeWrapper> Shapes {
            get {
                return null;
            }
        }

        protected virtual bool NeedEvent() {
            return true;
        }

        #region IPanelWrapper Member


        /// <summary>
        /// Returns the point unchanged whatever relativeTo is.
        /// </summary>
        public DoublePoint ConvertPointTo(DoublePoint point, IPanelWrapper relativeTo) {
            return point;
        }
        #endregion



        public virtual void OnMouseEnter(object sender, SCMouseEventArgs args) {
            MouseEnter?.Invoke(sender, args);
        }

        public virtual void OnMouseLeave(object sender, SCMouseEventArgs args) {
            MouseLeave?.Invoke(sender, args);
        }

        public virtual void OnMouseMove(object sender, SCMouseEventArgs args) {
            MouseMove?.Invoke(sender, args);
        }

        /// <summary>
        /// Requires Owner and Owner.Owner. With the select tool active, an unlocked, visible
        /// free-form shape under the cursor in the selected layer takes the press through
        /// SCObjectImpl. In that case MouseLeftButtonDown is not raised.
        /// </summary>
        public virtual void OnMouseDown(object sender, SCMouseEventArgs args) {
            //途中経過として、 PanelWrapper.MouseDownでカンバスツールの挙動変更
            if (Owner.Owner.ToolManager.ToolIsSelect) {
                var shape = Owner.Owner.LayerManager.Selected.FindFreeFormByPosition(args.CanvasPosition);
                if (shape != null && !shape.Locked && shape.Visible) {
                    Owner.Owner.SCObjectImpl.OnPathMouseLeftButtonDown(shape, args.CanvasPosition.X, args.CanvasPosition.Y);
                    return;
                }
            }
            MouseLeftButtonDown?.Invoke(sender, args);
        }

        public virtual void OnMouseUp(object sender, SCMouseEventArgs args) {
            MouseLeftButtonUp?.Invoke(sender, args);
        }

        /// <summary>
        /// Drags raise MouseMove, so drag and move subscribers are the same handlers.
        /// </summary>
        public virtual void OnMouseDragged(object sender, SCMouseEventArgs args) {
            MouseMove?.Invoke(sender, args);
        }

        public void Hide() {
        }

        public void Show() {
        }
    }
}
