/*
 * Holds no state or behavior; its only constructor does nothing.
 */
namespace TelmeVo.Core.ViewModels
{
    public class EditViewModel
    {
        public EditViewModel() { }
    }
}
