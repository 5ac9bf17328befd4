/*
 * Answers UI visibility questions for a FreeEditMode. The three predicates currently agree: they
 * return true for Sewing, Pritntting, Cutting and ImageTracing, and false for every other mode,
 * including values outside the enum.
 */
using FreeEditView.Core;

namespace TelmeVo.Core.Models.EmbDraw;

public static class FreeEditModeExtension
{
    public static bool IsShowCanvasSize(this FreeEditMode mode)
    {
        return mode switch
        {
            FreeEditMode.Sewing => true,
            FreeEditMode.Pritntting => true,
            FreeEditMode.Cutting => true,
            FreeEditMode.ImageTracing => true,
            _ => false,
        };
    }

    public static bool IsShowSubToolbar(this FreeEditMode mode)
    {
        return mode switch
        {
            FreeEditMode.Sewing => true,
            FreeEditMode.Pritntting => true,
            FreeEditMode.Cutting => true,
            FreeEditMode.ImageTracing => true,
            _ => false,
        };
    }

    /// <summary>
    /// Changing one mode here leaves the canvas-size and sub-toolbar predicates unchanged, so each
    /// must be edited separately.
    /// </summary>
    public static bool IsShowHoopSizeButton(this FreeEditMode mode)
    {
        return mode switch
        {
            FreeEditMode.Sewing => true,
            FreeEditMode.Pritntting => true,
            FreeEditMode.Cutting => true,
            FreeEditMode.ImageTracing => true,
            _ => false,
        };
    }
}
