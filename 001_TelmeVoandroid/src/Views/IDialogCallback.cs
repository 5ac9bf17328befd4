/*
 * Reports a dialog's dismissal with the button type pressed and an attached object.
 */
using Android.Content;
using Android.Widget;

namespace TelmeVo.android.Views
{
    public interface IDialogCallback
    {
        void OnDismiss(DialogButtonType buttonType,object obj);
    }
}
