using ScanCanvas.Core;
using ScanCanvas.Core.Shapes;
using ScanCanvas.Core.Shapes.Helpers;



namespace FreeEditView.Core
{
   /// <summary>
   /// Free Edit Mode
   /// </summary>
	public enum FreeEditMode
	{
      None,
      ObjectSelect,
      ObjectEdit,
      PenDraw,
      Eraser,
      PatternSelect,
      BackgroundSelect,
      BackgroundEdit
   }


   /// <summary>
   /// Gives edit code access to the canvas document, and lets it replace that document through the
   /// setter.
   /// </summary>
   public interface ICanvasEditDelegate
   {
      CanvasDocument Document { get; set; }
   }

   public enum BrushMode
   {
      Running,
      Satin
   }

   /// <summary>
   /// Phases of one touch, in the order they arrive: Down, then Move, then Up.
   /// </summary>
   public enum TouchStatus 
   {      
      Down,
      Move,      
      Up,
   }


}
