/*
 * Tells a view to show or hide the bottom sheet for a menu type, with height defaulting to -1.
 */
using TelmeVo.Core.ViewModels;

namespace TelmeVo.android.Views.Base
{
    public interface IBottomSheetDisplayListener
    {
        void BottomSheetShow(SlidMenuType slidMenuType,int height = -1);

        void BottomSheetHide(SlidMenuType slidMenuType);
    }
}
