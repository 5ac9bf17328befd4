/*
 * Container for the selection layer built on CanvasContainer. It reports itself as not visible,
 * and its frame and line Add/Remove, Draw and selector methods have empty bodies. GetOrigin is its
 * only computed member: it returns the view origin scaled by the owner's zoom.
 */
using ScanCanvas.Geometry;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using ScanCanvas.Misc;

namespace ScanCanvas.Canvas {
	public class SelectionCanvasContainer : CanvasContainer, ISelectionCanvasContainer {
		public bool IsVisible {
			get { return false; }
		}

		public bool EnableSelection { get; set; } = true;
		public SelectionCanvasContainer(ViewSize viewSize) : base(viewSize) {
			Init();
		}

		public SelectionCanvasContainer() { }

		public long SelectingBorderColor { get; set; }
		public long SelectingAreaColor { get; set; }

		/// <summary>
		/// Each read returns a new instance, so a size set on one result is gone on the next read.
		/// </summary>
		public ISelectingRect SelectingRect => new SelectingRect();
		public IResizeToolTip ResizeToolTip { get; private set; }

		public void Init() {
		}

		public void Add(IUISelectionFrame frame) {
		}

		public void Remove(IUISelectionFrame frame) {
		}

		public void Add(IUIFreeFormElementFrame frame) {
		}

		public void Remove(IUIFreeFormElementFrame frame) {
		}

		public void Add(IUIFreeFormSelectedLine line) {
		}

		public void Remove(IUIFreeFormSelectedLine line) {
		}

		public void Draw() {
		}

		public void VisibleSelector() {
		}

		public void HiddenSelector() {
		}

		/// <summary>
		/// Requires Owner. The origin (10, 20) at scale 2 becomes (20, 40).
		/// </summary>
		internal DoublePoint GetOrigin() {
			var p = ViewSize.GetOrigin(Owner);
			double scale = Owner.Scale;
			return new DoublePoint(p.X * scale, p.Y * scale);
		}
	}

	/// <summary>
	/// Bounds and NativeShape return the same Rect instance. SetSize changes only its size and
	/// keeps its position.
	/// </summary>
	class SelectingRect : ISelectingRect {
		private readonly Rect rect = new Rect();

		public Rect Bounds => rect;

		public object NativeShape => rect;

		public void SetSize(double width, double height) {
			rect.Width = width;
			rect.Height = height;
		}
	}
}
