// Until 008 (FreeEditView.Core) is in the build: its BrushMode, as 008_FreeEditViewCore/src/StateProp.cs writes it. Delete this file when 002 references 008.
namespace FreeEditView.Core
{
   public enum BrushMode
   {
      Running,
      Satin
   }
}
