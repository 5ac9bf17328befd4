/*
 * Builds the four canvas panels from the creator, sets each panel's Owner to this manager and
 * initialises only the background panel, from which the canvas area, mat type, work area and align
 * mark visibility are then read. Free forms are added through the owning Manager: each is placed
 * in a group and may be selected, then the history is recorded once per call, so a batch from
 * AddFreeFormToWorkArea is recorded after all its forms are placed. Scale is kept per canvas in
 * ViewSize.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// The panels of a document's canvas, made by its canvas creator, and the adding of free forms.
    /// </summary>
    public class CanvasManager : ICanvasManager
    {
        private readonly Manager manager;

        internal CanvasManager(Manager manager, ICanvasCreator creator)
        {
            this.manager = manager;
            CanvasBack = creator.CreateCanvasBack(null);
            CanvasView = creator.CreateCanvasContainer(null);
            CanvasRoot = creator.CreateCanvasWrapper(null);
            CanvasSelect = creator.CreateSelectionCanvasContainer(null);
            foreach (var panel in new IPanelWrapper[] { CanvasBack, CanvasView, CanvasRoot, CanvasSelect })
            {
                panel.Owner = this;
            }
            CanvasBack.Init();
        }

        public IManager Owner => manager;
        public Rect CanvasArea => CanvasBack.CanvasArea;
        public ICanvasBack CanvasBack { get; }
        public IPanelWrapper CanvasRoot { get; }
        public ISelectionCanvasContainer CanvasSelect { get; }
        public ICanvasContainer CanvasView { get; }
        public CanvasMatType Type => CanvasBack.Type;
        public bool AlignMarkVisible { get => CanvasBack.AlignMarkVisible; set => CanvasBack.AlignMarkVisible = value; }
        /// <summary>
        /// AddFreeFormToWorkArea offsets from this point: with the area's top left at (50, 20), x =
        /// 10 and y = 5 move each form by (60, 25).
        /// </summary>
        public DoublePoint OriginForAdd => CanvasArea.TopLeft;
        public double Scale { get => ViewSize.Get(this).Scale; set => ViewSize.Get(this).Scale = value; }
        /// <summary>
        /// Canvas units per screen pixel: at Scale 2 it is 0.5.
        /// </summary>
        public double OnePixel => 1 / Scale;
        /// <summary>
        /// The work area rectangle turned into path segments, taking the first figure.
        /// </summary>
        public PathSegmentCollection WorkAreaGeometry => PathSegmentCollections.FromRect(CanvasBack.WorkArea).Figures[0];

        /// <summary>
        /// This canvas places no align marks.
        /// </summary>
        public IEnumerable<Rect> AlignMarkAreas => Enumerable.Empty<Rect>();
        public IEnumerable<Rect> AlignMarkAreasForTelvarixPrint => Enumerable.Empty<Rect>();
        public IEnumerable<Rect> AlignMarkImageAreas => Enumerable.Empty<Rect>();
        public IEnumerable<Rect> AlignMarkImageAreasForTelvarixPrint => Enumerable.Empty<Rect>();

        public void AddMat(CanvasMatType type, string assembly, string resourceName) => CanvasBack.AddMat(type, assembly, resourceName);

        public void Add(IFigure figure) => CanvasView.Add(figure);

        public void AddFreeForm(IFreeForm freeForm) => AddFreeForm(freeForm, null, false);

        /// <summary>
        /// The history is recorded after the selection is made, so the recorded step includes both
        /// the added form and its selection.
        /// </summary>
        public void AddFreeForm(IFreeForm freeForm, IGroup group, bool autoSelect)
        {
            manager.AddToGroup(freeForm, group);
            if (autoSelect)
            {
                manager.SelectionManager.Select(freeForm);
            }
            manager.HistoryManager.Record();
        }

        public void AddFreeFormToWorkArea(IFreeForm[] freeForms, IGroup group, double x, double y)
        {
            foreach (var freeForm in freeForms)
            {
                manager.AddToGroup(freeForm, group);
                freeForm.MoveBy(OriginForAdd.X + x, OriginForAdd.Y + y);
            }
            manager.HistoryManager.Record();
        }
    }
}
