/*
 * Creates path or image figures bound to the manager set earlier through SetManager.
 */
using System.Runtime.CompilerServices;
using ScanCanvas.SCUIElements;


namespace ScanCanvas.Figure
{
    public class FigureBuilder : IFigureBuilder
    {
        private IManager manager;

        public FigureBuilder()
        {
        }

        /// <summary>
        /// Must run before Build, since Build hands this field to each new element; otherwise they
        /// receive null.
        /// </summary>
        public void SetManager(IManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// The image argument is used only for FigureType.Image; any type without a case returns
        /// null.
        /// </summary>
        public IFigure Build(FigureType figType, string image = "")
        {

            IFigure instance;
            switch (figType)
            {
                case FigureType.Path:
                    instance = new PathElement(manager);
                    break;
                case FigureType.Image:
                    instance = new ImageElement(manager, image);
                    break;
                default:
                    instance = null;
                    break;
            }
            return instance;
        }
    }
}
