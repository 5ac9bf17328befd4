/*
 * Holds one drawing document and the helpers that act on it. Layers own groups and free forms,
 * each free form's figure sits on the canvas view, and the selection, tools and undo history work
 * over that tree. The constructor builds every helper around this instance, starts an empty
 * document, sets the canvas type, attaches the select tool and then clears history, so setup
 * leaves no undo step. Edits go through AddToGroup and RemoveFromDocument, which keep parent links
 * and canvas figures in step and renumber z-order. CaptureState and RestoreState snapshot the
 * whole tree into an opaque object and rebuild it from one.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Canvas;
using ScanCanvas.Collections;
using ScanCanvas.Core;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Messages;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using ScanCanvas.Tool;

namespace ScanCanvas
{
    /// <summary>
    /// One document on one canvas: its layers and objects, selection, tools and history.
    /// </summary>
    public partial class Manager : IManager
    {
        /// <summary>
        /// Builds the canvas and an empty 12 inch document with the select tool.
        /// </summary>
        /// <param name="asuraType">AsuraType of the free forms made for this document.</param>
        /// <param name="scale">Screen pixels per canvas unit.</param>
        public Manager(CollectionOrder order, ICanvasCreator canvasCreator, IDependencyInjectionService services, UnitConverter.UnitVec2 unit,
            int asuraType, double scale = 1)
        {
            Order = order;
            DefaultAsuraType = asuraType;
            // FigureBuilder and ThumbnailCreator come from the services and are bound to this
            // manager before any other helper is made.
            FigureBuilder = services.FigureBuilder;
            FigureBuilder.SetManager(this);
            ThumbnailCreator = services.ThumbnailCreator;
            ThumbnailCreator.SetManager(this);
            // The canvas manager must exist before CreateNew and SetCanvasType below, which use
            // its view and its back.
            CanvasManager = new CanvasManager(this, canvasCreator) { Scale = scale };
            SelectionManager = new SelectionManager(this);
            SelectionImpl = new SelectionImpl(this);
            SCObjectImpl = new SCObjectImpl(this);
            ObjectZIndexImpl = new ObjectZIndexImpl(this);
            GroupManager = new GroupManager();
            HistoryManager = new HistoryManager(this);
            ToolManager = new ToolManager(this);
            // Device-specific settings are applied once every helper exists and before the first
            // document is made.
            services.DeviceDependentConfig(this);
            CreateNew("");
            // This overload keeps the canvas back's current size. If history includes canvas size,
            // this records a step, which the Clear below then drops.
            SetCanvasType(CanvasMatType.In12P);
            ToolManager.ChangeTool<ToolSelect>();
            // Clearing last makes the fresh document the base state, with no undo step left over
            // from setup.
            HistoryManager.Clear();
        }

        internal int DefaultAsuraType { get; }

        public ICanvasManager CanvasManager { get; }
        /// <summary>
        /// Created by its property initializer, which runs before the constructor body. This way
        /// CreateNew can already use it, and EditModeManager below is ready in the same way.
        /// </summary>
        public LayerManager LayerManager { get; } = new LayerManager();
        public SelectionManager SelectionManager { get; }
        public SelectionImpl SelectionImpl { get; }
        public SCObjectImpl SCObjectImpl { get; }
        public ObjectZIndexImpl ObjectZIndexImpl { get; }
        public EditModeManager EditModeManager { get; } = new EditModeManager();
        public GroupManager GroupManager { get; }
        public HistoryManager HistoryManager { get; }
        public ToolManager ToolManager { get; }
        public MessageCenter MessageCenter { get; } = new MessageCenter();
        public TextObjectCanvasManager TextObjectCanvasManager { get; } = new TextObjectCanvasManager();
        public IFigureBuilder FigureBuilder { get; }
        public IThumbnailCreator ThumbnailCreator { get; }
        public CollectionOrder Order { get; }

        /// <summary>
        /// Flattens a group's direct items, each expanded through its nested groups, keeping the
        /// groups' list order.
        /// </summary>
        private static IEnumerable<IScanCanvasObject> Expand(IGroup group) =>
            group.Items.Items.SelectMany(i => i.ExpandGroup(g => g.Items.Items));

        /// <summary>
        /// Walks every layer in list order and keeps the objects of type T. UpdateZIndex depends on
        /// this order.
        /// </summary>
        public IEnumerable<T> GetAllObjects<T>() => LayerManager.Layers.Items.SelectMany(Expand).OfType<T>();

        /// <summary>
        /// Covers only the selected layer.
        /// </summary>
        public IEnumerable<T> GetAllObjectsOnLayer<T>() => Expand(LayerManager.Selected).OfType<T>();

        /// <summary>
        /// Empties the selection, the canvas view, the edited group and the layer list, then makes
        /// one new layer and selects it. Old objects are dropped wholesale rather than removed one
        /// by one, and no history step is recorded here.
        /// </summary>
        public void CreateNew(string layerName)
        {
            SelectionManager.Clear();
            CanvasManager.CanvasView.Clear();
            EditModeManager.EditMode.Group = null;
            LayerManager.Layers.Clear();
            LayerManager.Selected = new Layer { Name = layerName };
            LayerManager.Layers.Add(LayerManager.Selected);
        }

        public void SetCanvasType(CanvasMatType type) => SetCanvasSize(type, CanvasManager.CanvasBack.CurrentSizeInfo.AllSize);

        /// <summary>
        /// Sets the type with a canvas of width by height, the size free types take.
        /// </summary>
        public void SetCanvasType(CanvasMatType type, double width, double height, UnitConverter.Unit unit) =>
            SetCanvasSize(type, new DoubleSize(UnitConverter.SCToMM(UnitConverter.ToSC(width, unit)), UnitConverter.SCToMM(UnitConverter.ToSC(height, unit))));

        /// <summary>
        /// Rebuilds the canvas back for the type and a size in millimetres. A history step is
        /// recorded only when HistoryManager includes canvas size.
        /// </summary>
        private void SetCanvasSize(CanvasMatType type, DoubleSize sizeMM)
        {
            CanvasManager.CanvasBack.CreateBackFactors(type, sizeMM);
            if (HistoryManager.IncludeCanvasSize)
            {
                HistoryManager.Record();
            }
        }

        public void ClearSelection() => SelectionManager.Clear();

        /// <summary>
        /// Only BaseFreeForm and SCGroup carry a parent link; any other kind of object gives null,
        /// and SetParent below ignores it.
        /// </summary>
        internal static IGroup ParentOf(IScanCanvasObject obj) => (obj as BaseFreeForm)?.Parent ?? (obj as SCGroup)?.Parent;

        private static void SetParent(IScanCanvasObject obj, IGroup parent)
        {
            if (obj is BaseFreeForm form) form.Parent = parent;
            if (obj is SCGroup group) group.Parent = parent;
        }

        /// <summary>
        /// Puts the object in front of the group's items, with its figures on the canvas.
        /// </summary>
        internal void AddToGroup(IScanCanvasObject obj, IGroup group)
        {
            // A null group means the selected layer.
            group ??= LayerManager.Selected;
            // Detaching from the former parent first keeps a moved object in only one group.
            ParentOf(obj)?.Items.Remove(obj);
            group.Items.Add(obj);
            SetParent(obj, group);
            // Every free form inside the object, nested groups included, gets its figure put on
            // the canvas.
            foreach (var form in obj.ExpandGroup(g => g.Items.Items).OfType<IFreeForm>())
            {
                CanvasManager.Add(form.Figure);
            }
            // Renumbers z-order, because the added object shifts the order of all forms.
            UpdateZIndex();
        }

        /// <summary>
        /// Takes the object out of its parent and takes the figures of every free form inside it
        /// off the canvas view.
        /// </summary>
        internal void RemoveFromDocument(IScanCanvasObject obj)
        {
            ParentOf(obj)?.Items.Remove(obj);
            foreach (var form in obj.ExpandGroup(g => g.Items.Items).OfType<IFreeForm>())
            {
                CanvasManager.CanvasView.Remove(form.Figure);
            }
            UpdateZIndex();
        }

        /// <summary>
        /// Numbers the free forms from the back (0) to the front.
        /// </summary>
        internal void UpdateZIndex()
        {
            // Example: forms listed as [a, b, c] get ZIndex 2, 1 and 0, so the last form in layer
            // and group order is at the back.
            var forms = GetAllObjects<BaseFreeForm>().ToList();
            for (int i = 0; i < forms.Count; i++)
            {
                forms[i].ZIndex = forms.Count - 1 - i;
            }
        }

        /// <summary>
        /// A snapshot of the tree: the layer list, the selected layer, each group's item list and
        /// each free form's saved state, plus the canvas type and size.
        /// </summary>
        private class DocumentState
        {
            internal ILayer[] Layers;
            internal ILayer Selected;
            internal (SCGroup group, IScanCanvasObject[] items)[] Groups;
            internal (BaseFreeForm form, object state)[] Forms;
            /// <summary>
            /// Null when canvas size was outside history at capture time; RestoreState then leaves
            /// the canvas as it is.
            /// </summary>
            internal CanvasMatType? Type;
            internal DoubleSize Size;
        }

        internal object CaptureState()
        {
            // Holds the objects of all layers, groups included, so groups and forms are captured
            // at every depth.
            var objects = LayerManager.Layers.Items.SelectMany(l => l.ExpandGroup(g => g.Items.Items)).ToList();
            return new DocumentState
            {
                Layers = LayerManager.Layers.Items.ToArray(),
                Selected = LayerManager.Selected,
                Groups = objects.OfType<SCGroup>().Select(g => (g, g.Items.Items.ToArray())).ToArray(),
                Forms = objects.OfType<BaseFreeForm>().Select(f => (f, f.SaveState())).ToArray(),
                Type = HistoryManager.IncludeCanvasSize ? CanvasManager.Type : null,
                Size = CanvasManager.CanvasBack.CurrentSizeInfo.AllSize,
            };
        }

        /// <summary>
        /// Puts back the captured lists by reference. Groups and forms are the same instances, so
        /// each form restores its own saved state, and the figures go back onto a cleared view.
        /// </summary>
        internal void RestoreState(object state)
        {
            var s = (DocumentState)state;
            SelectionManager.Clear();
            LayerManager.Layers.Clear();
            foreach (var layer in s.Layers)
            {
                // Adding straight to the inner list, in captured order, rebuilds the layer order
                // exactly as ToArray read it.
                LayerManager.Layers.Items.Add(layer);
            }
            LayerManager.Selected = s.Selected;
            CanvasManager.CanvasView.Clear();
            foreach (var (group, items) in s.Groups)
            {
                // Each group is emptied, refilled from its snapshot, and its items' parent links
                // are reset. Objects moved since the capture therefore return to their old groups.
                group.Items.Clear();
                foreach (var item in items)
                {
                    group.Items.Items.Add(item);
                    SetParent(item, group);
                }
            }
            foreach (var (form, formState) in s.Forms)
            {
                form.RestoreState(formState);
                CanvasManager.Add(form.Figure);
            }
            // The canvas back is rebuilt only when a type was captured.
            if (s.Type.HasValue)
            {
                CanvasManager.CanvasBack.CreateBackFactors(s.Type.Value, s.Size);
            }
            // Z-order is recomputed from the restored list order.
            UpdateZIndex();
        }
    }

    /// <summary>
    /// Layers are kept in ascending collection order. Selected can only be set inside this
    /// assembly; here that happens in CreateNew and RestoreState.
    /// </summary>
    public class LayerManager
    {
        public Collections<ILayer> Layers { get; } = new Collections<ILayer>(CollectionOrder.Asc);
        public ILayer Selected { get; internal set; }
    }

    public enum SelectionState
    {
        None,
        Selected
    }

    /// <summary>
    /// Holds the selection as a SelectionGroup that is replaced, not changed, on each new
    /// selection. It starts out empty.
    /// </summary>
    public class SelectionManager
    {
        private readonly Manager manager;
        private SelectionGroup group;

        internal SelectionManager(Manager manager)
        {
            this.manager = manager;
            group = new SelectionGroup(manager, new IScanCanvasObject[0]);
        }

        public ISelectionGroup SelectionGroup => group;
        public IEnumerable<IScanCanvasObject> Items => group.Items.Items;
        public SelectionState SelectionState { get; set; }
        /// <summary>
        /// Whether a selecting frame is being dragged.
        /// </summary>
        public SelectingFrameOn FrameOn { get; set; }

        internal void SelectItems(IEnumerable<IScanCanvasObject> items)
        {
            // Nulls and duplicates are dropped. Example: [a, null, a] becomes one item, and the
            // state is Selected exactly when something remains.
            group = new SelectionGroup(manager, items.Where(i => i != null).Distinct());
            SelectionState = group.Items.Count > 0 ? SelectionState.Selected : SelectionState.None;
        }

        /// <summary>
        /// Makes the object the selection.
        /// </summary>
        public void Select(IScanCanvasObject obj) => SelectItems(new[] { obj });

        /// <summary>
        /// Selects the same way Select does; no edit mode is entered here.
        /// </summary>
        public void SelectAndEdit(IScanCanvasObject obj) => Select(obj);

        public void Clear() => SelectItems(new IScanCanvasObject[0]);

        /// <summary>
        /// Deletes the selected objects.
        /// </summary>
        public void Remove()
        {
            // Each selected object leaves the document before the selection is emptied, and one
            // history step covers the whole deletion.
            foreach (var item in Items.ToList())
            {
                manager.RemoveFromDocument(item);
            }
            Clear();
            manager.HistoryManager.Record();
        }

        public void RemoveObject(IScanCanvasObject obj)
        {
            manager.RemoveFromDocument(obj);
            // The other selected objects stay selected, and one step records the removal.
            SelectItems(Items.Where(i => i != obj).ToList());
            manager.HistoryManager.Record();
        }

        /// <summary>
        /// Whether the object is selected, itself or within a selected group.
        /// </summary>
        public bool IsSelectedGroup(IScanCanvasObject obj) => Items.Any(i => i.ExpandGroup(g => g.Items.Items).Contains(obj));
    }

    /// <summary>
    /// Both methods replace the whole selection through SelectItems, which drops nulls and
    /// duplicates.
    /// </summary>
    public class SelectionImpl
    {
        private readonly Manager manager;

        internal SelectionImpl(Manager manager)
        {
            this.manager = manager;
        }

        public void Select(IFreeForm[] freeForms) => manager.SelectionManager.SelectItems(freeForms);

        public void ClearAndSelect(IScanCanvasObject[] objects) => manager.SelectionManager.SelectItems(objects);
    }

    public class SCObjectImpl
    {
        private readonly Manager manager;

        internal SCObjectImpl(Manager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// A null parent puts the child on the selected layer. The move comes after the join, and
        /// one step records both.
        /// </summary>
        public void AddGroupToCanvas(IGroup parent, IGroup child, double x, double y)
        {
            manager.AddToGroup(child, parent);
            child.MoveBy(x, y);
            manager.HistoryManager.Record();
        }

        public void AddFreeFormToCanvasWorkArea(IFreeForm[] freeForms, IGroup group, bool autoSelect)
        {
            // Forms go to the work area with no offset.
            manager.CanvasManager.AddFreeFormToWorkArea(freeForms, group, 0, 0);
            if (autoSelect)
            {
                manager.SelectionImpl.Select(freeForms);
            }
        }

        /// <summary>
        /// Shrinks the free forms together, about their top-left corner, until they fit width by height.
        /// </summary>
        public void ShrinkToFitWithinRange(IFreeForm[] freeForms, double width, double height)
        {
            // Example: union bounds of 200 by 100 fitting in 100 by 100 give rate min(0.5, 1) =
            // 0.5, which halves both axes. A rate of 1 or more leaves the forms unchanged, so
            // nothing is enlarged.
            var bounds = freeForms.Select(f => f.ObjFrame.RotatedBounds.Rect).Union();
            var rate = System.Math.Min(width / bounds.Width, height / bounds.Height);
            if (rate < 1)
            {
                SCGroup.ScaleAbout(freeForms, rate, rate, bounds.TopLeft);
            }
        }

        /// <summary>
        /// Stretches the selection to width by height.
        /// </summary>
        public void StretchBySizeForGroup(double width, double height)
        {
            var group = manager.SelectionManager.SelectionGroup;
            var bounds = group.GetBounds();
            // Example: bounds of 50 by 20 stretched to 100 by 20 give rates 2 and 1.
            group.StretchByRate(width / bounds.Width, height / bounds.Height);
        }

        /// <summary>
        /// Moves the selection.
        /// </summary>
        public void MoveBy(double dx, double dy) => manager.SelectionManager.SelectionGroup.MoveBy(dx, dy);

        /// <summary>
        /// A press on a free form selects it, or the outermost group holding it within the edited group.
        /// </summary>
        public void OnPathMouseLeftButtonDown(IFreeForm freeForm, double x, double y)
        {
            IScanCanvasObject target = freeForm;
            IGroup parent;
            // Climbs until the parent is a layer, the edited group or absent. Example: a form in
            // group A inside group B on a layer selects B when no group is edited, and A when B is
            // edited.
            while ((parent = Manager.ParentOf(target)) != null && !(parent is ILayer) && parent != manager.EditModeManager.EditMode.Group)
            {
                target = parent;
            }
            manager.SelectionManager.Select(target);
        }
    }

    public class ObjectZIndexImpl
    {
        private readonly Manager manager;

        internal ObjectZIndexImpl(Manager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Puts the selected objects behind the others of their group.
        /// </summary>
        public void SendToBack()
        {
            // Each selected object moves to the end of its parent's inner list, and the
            // renumbering gives later entries lower ZIndex, so it ends behind the rest of its
            // group. Objects with no parent are skipped.
            foreach (var item in manager.SelectionManager.Items)
            {
                var parent = Manager.ParentOf(item);
                if (parent == null) continue;
                parent.Items.Remove(item);
                parent.Items.Items.Add(item);
            }
            manager.UpdateZIndex();
            manager.HistoryManager.Record();
        }
    }

    public class EditMode
    {
        /// <summary>
        /// The group being edited; null is the layer.
        /// </summary>
        public IGroup Group { get; set; }
    }

    public class EditModeManager
    {
        public EditMode EditMode { get; } = new EditMode();
    }

    public class GroupManager
    {
        /// <summary>
        /// The group holding this group, or null when a layer holds it.
        /// </summary>
        public IGroup FindGroup(IGroup group)
        {
            var parent = Manager.ParentOf(group);
            return parent is ILayer ? null : parent;
        }
    }

    public class ToolManager
    {
        private readonly IManager manager;

        internal ToolManager(IManager manager)
        {
            this.manager = manager;
        }

        public ToolBase Tool { get; private set; }
        /// <summary>
        /// True only while the select tool is active.
        /// </summary>
        public bool ToolIsSelect => Tool is ToolSelect;

        /// <summary>
        /// Makes a new tool of type T take the canvas' mouse events.
        /// </summary>
        public void ChangeTool<T>() where T : ToolBase, new()
        {
            // The old tool lets go of the canvas before the new one attaches; on the first call
            // there is no old tool.
            Tool?.Detach();
            Tool = new T();
            Tool.Attach(manager);
        }
    }

    public class TextObjectCanvasManager
    {
        public bool IsWaitingState { get; set; }
    }
}
