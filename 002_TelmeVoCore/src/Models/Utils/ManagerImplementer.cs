/*
 * Extension methods on IManager that put new content on the canvas (images built from base64 text,
 * rectangles, and canvas objects that already exist) and that measure how deeply the current edit
 * target is nested. Nearly every method takes its parent from EditModeManager.EditMode.Group, so
 * whatever is being edited at call time decides where new items land. The two SVG helpers first
 * add the objects and then shift them by the add origin measured against a canvas corner, and
 * their placement depends on that add-then-move order.
 */
using TelmeVo.Core.Models.Patterns;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace TelmeVo.Core.Models.Utils
{
    /// <summary>
    /// IManagerインターフェースの拡張機能
    /// </summary>
    public static class ManagerImplementer
    {
        /// <summary>
        /// この要素の上にあるグループ数を取得する
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public static int GetSelectedItemHierarchy(this IManager manager)
        {
            // Starts at 1 for the item level and adds one for the current edit group and for each
            // further group FindGroup returns while walking up. With no edit group the result is
            // 1. An edit group whose first lookup yields a group and whose second yields null
            // gives 3.
            int hierarchy = 1;
            var parentGroup = manager.EditModeManager.EditMode.Group;
            while (parentGroup is not null)
            {
                hierarchy++;
                parentGroup = manager.GroupManager.FindGroup(parentGroup);
            }
            return hierarchy;
        }

        /// <summary>
        /// 画像を作業画面に追加する
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="base64Image"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static IFreeForm AddImageElement(this IManager manager, string base64Image, double x, double y, double width, double height, UnitConverter.Unit unit, bool autoSelect = true)
        {
            IFreeForm freeFormImage = new FreeFormBuilder(FigureType.Image, base64Image).Build(manager);
            // The image is stretched to width by height with its top-left point held fixed, and
            // only then does Move run in the same unit. After that it is handed to the canvas
            // manager under the current edit group with the caller's autoSelect choice.
            freeFormImage.StretchBySize(width, height, PointPosition.TopLeft, unit);
            freeFormImage.Move(x, y, unit);
            manager.CanvasManager.AddFreeForm(
                freeFormImage,
                manager.EditModeManager.EditMode.Group,
                autoSelect
                );
            return freeFormImage;
        }

        /// <summary>
        /// 四角形を追加
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static IFreeForm AddRectangle(this IManager manager, Rect rect)
        {
            // Builds a free form from the rectangle's path segments and always adds it
            // auto-selected under the current edit group.
            var freeForm = FreeFormBuilder.Create(manager, true, PathSegmentCollections.FromRect(rect));
            manager.CanvasManager.AddFreeForm(freeForm, manager.EditModeManager.EditMode.Group, autoSelect: true);
            return freeForm;
        }

        /// <summary>
        /// 画像を作業エリアに追加する
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="base64Image"></param>
        /// <param name="addToCanvas"></param>
        /// <returns></returns>
        public static IFreeForm AddImageElement(this IManager manager, string base64Image, bool addToCanvas)
        {
            IFreeForm freeFormImage = new FreeFormBuilder(FigureType.Image, base64Image).Build(manager);
            manager.CanvasManager.AddFreeForm(
                freeFormImage,
                addToCanvas ? manager.EditModeManager.EditMode.Group : null,
                autoSelect: true);
            return freeFormImage;
        }

        /// <summary>
        /// Workareaに要素を設置する
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="scanCanvasObjects"></param>
        public static void AddContentsToCanvasWorkarea(this IManager manager, IScanCanvasObject[] scanCanvasObjects, double x = 0, double y = 0)
        {
            // The edit group is read once, so every object in the array gets the same parent and
            // the same (x, y) offset.
            var group = manager.EditModeManager.EditMode.Group;

            foreach (var sco in scanCanvasObjects)
            {
                if (sco is IFreeForm freeForm)
                {
                    // Each free form is added on its own, wrapped in a one-element array.
                    manager.CanvasManager.AddFreeFormToWorkArea(new IFreeForm[] { freeForm }, group, x, y);
                }
                if (sco is IGroup childGroup)
                {
                    // With no group being edited, groups fall back to the selected layer as their
                    // parent.
                    var parentGroup = group ?? manager.LayerManager.Selected;
                    manager.SCObjectImpl.AddGroupToCanvas(parentGroup, childGroup, x, y);
                }
            }
        }

        /// <summary>
        /// SVGを作業エリアに追加する
        /// 中に含まれるモデル座標
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="scanCanvasObjects"></param>
        /// <param name="needPlacedOnOrigin">原点に設置する必要がある場合、True</param>
        public static void AddContentsSVGToCanvasWorkarea(this IManager manager, IScanCanvasObject[] scanCanvasObjects, bool needPlacedOnOrigin = true)
        {
            // The add origin is adjusted against the canvas area's top-left through SubXY before
            // anything is added. The contents then go in with the default (0, 0) offset.
            var point = manager.CanvasManager.OriginForAdd;
            point.SubXY(manager.CanvasManager.CanvasBack.CanvasArea.TopLeft);

            AddContentsToCanvasWorkarea(manager, scanCanvasObjects);
            if (needPlacedOnOrigin)
            {
                foreach (var sco in scanCanvasObjects)
                {
                    // Each top-level object is moved by the negated point, in millimetres, only
                    // when needPlacedOnOrigin is true.
                    sco.MoveBy(-point.X, -point.Y, UnitConverter.Unit.mm);
                }
            }
        }

        /// <summary>
        /// SVGをワークエリアに移動する
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="freeForms"></param>
        public static void AddSVGToCanvasWorkarea(this IManager manager, IFreeForm[] freeForms)
        {
            // Unlike the method above, the free forms go straight to SCObjectImpl under the
            // current edit group. The reference corner is the work area's top-left relative to the
            // canvas origin, and every free form is always shifted by the negated point in
            // millimetres.
            manager.SCObjectImpl.AddFreeFormToCanvasWorkArea(freeForms, manager.EditModeManager.EditMode.Group, false);

            var point = manager.CanvasManager.OriginForAdd;
            point.SubXY(manager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin.TopLeft);
            foreach (var freeForm in freeForms)
            {
                freeForm.MoveBy(-point.X, -point.Y, UnitConverter.Unit.mm);
            }
        }
    }
}
