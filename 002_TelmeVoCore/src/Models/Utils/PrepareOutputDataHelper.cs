using ScanCanvas.Geometry;

namespace TelmeVo.Core.Models.Utils;

public partial class ScanCanvasUtil
{
    internal partial class PrepareOutputDataHelper
    {
        /// <summary>
        /// Takes the canvas back to how the constructor found it: the objects as last recorded, the
        /// canvas size and the align marks, and history recording again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
            manager.HistoryManager.Cancel();
            manager.SetCanvasType(manager.CanvasManager.Type, canvasSize.W, canvasSize.H, UnitConverter.Unit.SC);
            manager.CanvasManager.AlignMarkVisible = mark;
            manager.HistoryManager.Unprohibit(false);
        }
    }
}
