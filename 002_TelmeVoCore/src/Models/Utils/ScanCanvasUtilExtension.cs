/*
 * Forwards each call unchanged to the matching static helper of ScanCanvasUtil or AsuraType, so
 * callers can write obj.GetFreeForms() instead of ScanCanvasUtil.GetFreeForms(obj). None of these
 * methods adds logic of its own.
 */
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Structures;

namespace TelmeVo.Core.Models.Utils;

/// <summary>
/// ScanCanvasUtil's object helpers, and AsuraType's flag tests on a ScanCanvas int layer type, as extensions
/// </summary>
public static class ScanCanvasUtilExtension
{
    public static IEnumerable<BaseFreeForm> GetFreeForms(this IScanCanvasObject obj) => ScanCanvasUtil.GetFreeForms(obj);

    public static EditorIconType GetCutDrawType(this IScanCanvasObject obj) => ScanCanvasUtil.GetCutDrawType(obj);

    public static DoublePoint GetTopRightPointOnPath(this BaseFreeForm freeForm) => ScanCanvasUtil.GetTopRightPointOnPath(freeForm);

    public static IEnumerable<IScanCanvasObject> GetFreeFormsForFunctionType(this IManager manager, FunctionType function) => ScanCanvasUtil.GetFreeFormsForFunctionType(manager, function);

    /// <summary>
    /// These two extend a plain int, so they appear on every int wherever this namespace is
    /// imported; pass only layer types.
    /// </summary>
    public static bool IsCutOnly(this int asuraType) => AsuraType.IsCutOnly(asuraType);

    public static bool IsRemoved(this int asuraType) => AsuraType.IsRemoved(asuraType);
}
