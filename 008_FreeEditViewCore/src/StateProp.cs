using ScanCanvas.Core;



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
      BackgroundEdit,
      Pritntting,
      Cutting,
      ImageTracing,
      // The names the app (001) and the core (002) use for the modes above
      Select = ObjectSelect,
      Edit = ObjectEdit,
      Draw = PenDraw,
      BackgroundImage = BackgroundSelect,
      Sew = BackgroundEdit,
      Sewing = BackgroundEdit,
      Preview = None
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
      Satin,
      Pen = Running,
      Norma = Running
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
