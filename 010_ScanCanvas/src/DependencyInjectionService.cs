/*
 * Builds the set of services the canvas code draws on: each figure, text, event and thumbnail
 * service is created fresh for each instance, while the UI context is the one passed in.
 */
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Messages;
using ScanCanvas.Text;

namespace ScanCanvas
{
    public class DependencyInjectionService : IDependencyInjectionService
    {
        public IFigureBuilder FigureBuilder { get; }
        public IFreeFormFactory FreeFormFactory { get; }
        public IUIContext UIContext { get; }
        public ITextGeometryCreator TextGeometryCreator { get; }
        public IEvents Events { get; }
        public IThumbnailCreator ThumbnailCreator { get; }

        public DependencyInjectionService(IUIContext context)
        {
            FigureBuilder = new FigureBuilder();
            FreeFormFactory = new FreeFormFactory();
            UIContext = context;
            Events = new Events();
            TextGeometryCreator = new TextGeometryCreator();
            ThumbnailCreator = new ThumbnailCreator();
        }

        /// <summary>
        /// Does nothing here; the manager is accepted but left unchanged.
        /// </summary>
        public void DeviceDependentConfig(IManager manager)
        {
        }
    }
}
