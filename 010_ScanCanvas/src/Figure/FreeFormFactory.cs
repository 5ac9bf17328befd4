/*
 * Maps each factory request straight to a new concrete object: a background image from raw bytes,
 * or an element frame or selection frame tied to a canvas container, with no caching or shared
 * state.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Selection;

namespace ScanCanvas.Figure
{
    public class FreeFormFactory : IFreeFormFactory
    {
        public IBackgroundImage CreateBackgroundImage(byte[] imageData)
        {
            return new BackgroundImage(imageData);
        }

        public IUIFreeFormElementFrame CreateElementFrame(IFreeForm freeForm, ISelectionCanvasContainer canvasContainer)
        {
            return new UIFreeFormElementFrame(freeForm, canvasContainer);
        }

        public IUISelectionFrame CreateSelectionFrame(IScanCanvasObject scobject, ISelectionCanvasContainer canvasContainer)
        {
            return new UISelectionFrame(scobject, canvasContainer);
        }
    }
}
