/*
 * Main figure container whose position is the ViewSize origin itself. Constructing it registers it
 * as the ViewSize's CanvasContainer, replacing any earlier one.
 */
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas {
	public class MainViewWrapper : CanvasContainer {
		public override DoublePoint Pos {
			get {
				return Origin;
			}
		}

		public DoublePoint Origin {
			get { return ViewSize.Origin; }
		}

		public MainViewWrapper(ViewSize viewSize) : base(viewSize) {
			ViewSize.CanvasContainer = this;
		}
	}
}
