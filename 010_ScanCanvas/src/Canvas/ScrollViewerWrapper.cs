/*
 * Exposes the shared ViewSize through the scroll viewer interface. The physical sizes come from
 * the viewport and the virtual sizes from the canvas. Position is always the default point, and
 * the scroll methods and events have empty bodies, so scrolling through this wrapper moves
 * nothing.
 */
using Point = ScanCanvas.Structures.DoublePoint;
using InputDevices = ScanCanvas.InputDevices;

namespace ScanCanvas.Canvas {
    public class ScrollViewerWrapper : IScrollViewerWrapper {
        /// <summary>
        /// The same ViewSize instance that CanvasCreator gives to every panel.
        /// </summary>
        readonly ViewSize viewSize;

        public T GetContainer<T>() where T : class {
            return default(T);
        }

        public ScrollViewerWrapper(ViewSize viewSize) {
            this.viewSize = viewSize;
        }

        public ICanvasManager Owner { get; set; }

        #region IScrollViewerWrapper Member

        public event Structures.ScrollChangedEventHandler ScrollChanged {
            add { }
            remove { }
        }

        public event Structures.MouseWheelEventHandler PreviewMouseWheel {
            add { }
            remove { }
        }

        public Point Position {
            get {
                return default(Point);
            }
        }

        /// <summary>
        /// Physical sizes track the viewport, while VirtualWidth and VirtualHeight track the canvas
        /// size.
        /// </summary>
        public double PhysicalWidth {
            get {
                return viewSize.ViewPortWidth;
            }
        }

        public double PhysicalHeight {
            get {
                return viewSize.ViewPortHeight;
            }
        }

        public double VirtualWidth {
            get {
                return viewSize.CanvasWidth;
            }
        }

        public double VirtualHeight {
            get {
                return viewSize.CanvasHeight;
            }
        }

        /// <summary>
        /// Matches the full viewport width, with no ruler strip subtracted.
        /// </summary>
        public double PhysicalWorkAreaWidth {
            get {
                return viewSize.ViewPortWidth;
            }
        }

        public double PhysicalWorkAreaHeight {
            get {
                return viewSize.ViewPortHeight;
            }
        }

        /// <summary>
        /// ルーラーがスクロールエリアに含まれるか否かを設定
        /// </summary>
        public bool IsRulerInScrollArea {
            get {
                return false;
            }
        }

        public void ScrollDelta(double dx, double dy) {
        }

        public void ScrollToCenter(double dx, double dy) {
        }

        public void ScrollX(double x) {
        }

        public void ScrollXY(double x, double y) {
        }

        public void ScrollY(double x) {
        }
        #endregion

        #region イベントなど
        private void ScrollViewerScrollChanged(object sender, Structures.ScrollChangedEventArgs e) {
        }

        private void OnPreviewMouseWheel(object sender, Structures.SCMouseWheelEventArgs e) {
        }

        public void ToolModeChanged() {
        }

        #endregion

        /// <summary>
        /// Always reports false, and assigning it changes nothing.
        /// </summary>
        public bool Enabled {
            get {
                return false;
            }
            set {
            }
        }
    }
}
