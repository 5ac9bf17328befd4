/*
 * Builds every canvas panel around the single ViewSize created in the constructor, so all returned
 * panels share one scale, origin and canvas size. Main is a MainViewWrapper that registers itself
 * with that ViewSize. CreateCanvasContainer returns this same instance on every call rather than
 * making a new one.
 */
#pragma warning disable CS0169
namespace ScanCanvas.Canvas {
	public class CanvasCreator : ICanvasCreator {
		private readonly ViewSize viewSize;

		public object Root { get; }

		public object Main { get; private set; }

		public CanvasCreator() : this(null) {
		}

		public CanvasCreator(object root) {
			Root = root;
			viewSize = new ViewSize();
			// Constructing this wrapper sets it as the ViewSize's CanvasContainer.
			Main = new MainViewWrapper(viewSize);
		}

		public ICanvasBack CreateCanvasBack(IGridPanel parent) {
			return new CanvasBack(viewSize);
		}

		public ICanvasContainer CreateCanvasContainer(IGridPanel parent) {
			return Main as MainViewWrapper;
		}

		public IPanelWrapper CreateCanvasWrapper(IGridPanel parent) {
			return new PanelWrapper(viewSize);
		}

		public IGridPanel CreateGrid(IScrollViewerWrapper scrollviewer) {
			return new GridPanel(viewSize);
		}

		public IScrollViewerWrapper CreateScrollViewerForCanvas(object parent) {
			return new ScrollViewerWrapper(viewSize);
		}

		public ISelectionCanvasContainer CreateSelectionCanvasContainer(IGridPanel parent) {
			return new SelectionCanvasContainer(viewSize);
		}

		/// <summary>
		/// The shape operator canvas is a plain PanelWrapper.
		/// </summary>
		public IShapeOperatorCanvas CreateShapeOperatorCanvas(object parent) {
			return new PanelWrapper(viewSize);
		}

		public ITextObjectCanvasContainer CreateTextObjectCanvasContainer(IGridPanel parent) {
			// Each call creates its own TextGeometryCreator.
			return new TextObjectCanvasContainer(viewSize, new Text.TextGeometryCreator());
		}

		public ITopCanvasContainer CreateTopCanvasContainer(IGridPanel parent) {
			return new TopCanvasContainer(viewSize);
		}
	}
}
