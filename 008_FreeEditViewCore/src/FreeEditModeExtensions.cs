/*
 * Maps each FreeEditMode to the canvas behaviours it allows, using stateless extension methods so
 * callers can ask a mode instead of comparing it against lists of values. Enum aliases such as
 * Draw, Sew and Preview share their target's value, so they take the same case as PenDraw,
 * BackgroundEdit and None. Modes with no case fall to default, giving false or a fixed (1, 1)
 * scale.
 */
namespace FreeEditView.Core
{
   // 拡張メソッドはこのようにして作成可能
   public static class FreeEditModeExtensions
   {
      /// <summary>
      /// No mode is true both here and in IsSelectedObjectEditable, because the two case lists do
      /// not overlap.
      /// </summary>
      public static bool IsCanvasEditable(this FreeEditMode mode)
      {
         switch (mode)
         {
            case FreeEditMode.ObjectSelect:
            case FreeEditMode.PenDraw:
            case FreeEditMode.Eraser:
               return true;
            default:
               return false;
         }
      }

      public static bool IsSelectedObjectEditable(this FreeEditMode mode)
      {
         switch (mode)
         {
            case FreeEditMode.ObjectEdit:
            case FreeEditMode.BackgroundEdit:
               return true;
            default:
               return false;
         }
      }

      public static bool IsFreeDrawable(this FreeEditMode mode, int pointerCount)
      {
         // A multi-finger touch never counts as a stroke, so PenDraw with pointerCount 2 returns
         // false; counts of 0 or 1 fall through to the mode check.
         if (pointerCount > 1) { return false; }

         switch (mode)
         {
            case FreeEditMode.PenDraw:
            case FreeEditMode.Eraser:
               return true;
            default:
               return false;
         }
      }

      /// <summary>
      /// Gets whether or not the selection range can be dragged in this free edit mode.
      /// </summary>
      /// <param name="mode">Free edit mode</param>
      /// <param name="pointerCount">Number of touched fingers </param>
      /// <returns>true - draggable, false - not draggable</returns>
      public static bool IsDragSelectable(this FreeEditMode mode, int pointerCount)
      {
         if (pointerCount > 1) { return false; }

         switch (mode)
         {
            case FreeEditMode.ObjectSelect:
               return true;
            default:
               return false;
         }
      }

      /// <summary>
      /// Unlike IsDragSelectable, this takes no pointer count and also holds in ObjectEdit.
      /// </summary>
      public static bool IsTapSelectable(this FreeEditMode mode)
      {
         switch (mode)
         {
            case FreeEditMode.ObjectSelect:
            case FreeEditMode.ObjectEdit:
               return true;                     
            default:
               return false;
         }
      }

      /// <summary>
      /// Same modes as IsFreeDrawable, but without the pointer check.
      /// </summary>
      public static bool IsNeedShowMagnifier(this FreeEditMode mode)
      {
         switch (mode)
         {
            case FreeEditMode.PenDraw:
            case FreeEditMode.Eraser:
               return true;
            default:
               return false;
         }
      }

      /// <summary>
      /// Same modes as IsTapSelectable.
      /// </summary>
      public static bool IsUseGestureView(this FreeEditMode mode)
      {
         switch (mode)
         {
            case FreeEditMode.ObjectSelect:
            case FreeEditMode.ObjectEdit:
               return true;                     
            default:
               return false;
         }
      }

      /// <summary>
      /// PenDraw, for example, gives 0.5 to 2, while uncased modes pin both bounds to 1, leaving no
      /// range.
      /// </summary>
      public static (double min, double max) CanvasScaleRange(this FreeEditMode mode)
      {
         switch (mode)
         {
            case FreeEditMode.ObjectSelect:
            case FreeEditMode.ObjectEdit:
            case FreeEditMode.PenDraw:
            case FreeEditMode.Eraser:
               return (0.5, 2);

            default:
               return (1, 1);
         }
      }
      /// <summary>
      /// BackgroundEdit, and through its aliases Sew and Sewing, is the only mode with a range;
      /// ObjectEdit returns -1 for both bounds.
      /// </summary>
      public static (double min, double max) ObjectScaleRange(this FreeEditMode mode)
      {
         switch (mode)
         {
            case FreeEditMode.ObjectEdit:
               return (-1, -1);
            case FreeEditMode.BackgroundEdit:
               return (0.2, 5);
            default:
               return (1, 1);
         }
      }
   }
}
