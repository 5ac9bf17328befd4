/*
 * Panel wrapper for the grid layer over the shared ViewSize. SetCursor has an empty body, so
 * cursor changes made through it do nothing.
 */
using ScanCanvas.InputDevices;

namespace ScanCanvas.Canvas {
    public class GridPanel : PanelWrapper, IGridPanel {
        public GridPanel(ViewSize viewSize) : base(viewSize) { }

        #region IGridPanel Member


        public void SetCursor(CursorTypes cursorType) {
        }

        #endregion
    }
}
