/*
 * Lets a view handle the back button when notified through OnBackPressed.
 */
namespace TelmeVo.android.Views.Base
{
    public interface IBackPressedListener
    {
        void OnBackPressed();
    }
}
