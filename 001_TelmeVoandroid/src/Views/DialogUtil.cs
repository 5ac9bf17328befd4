/*
 * Builds Material alert dialogs from plain strings and reports the pressed button to a callback as
 * an int taken from DialogButtonType. A button is added only when its text is non-empty, so an
 * empty text leaves that button out; ShowNeutralDialog always adds a neutral button as well. Every
 * builder here ends with SetCancelable(false), so back press and outside touch don't close these
 * dialogs. ShowErrorTitleOKDialog and ShowNoTitleOKDialog go through ShowConfirmDialog with only
 * an OK button.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using TelmeVo.Core;
using TelmeVo.Core.Models.Utils;
using TelmeVo.android.Utils;
using Google.Android.Material.Dialog;
using AndroidX.AppCompat.App;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;

namespace TelmeVo.android.Views;

public static class DialogUtil
{
    public static AlertDialog? ShowNoTitleConfirmDialog(this Context context, string message, Action<int>? callback = null, string positiveText = "", string negativeText = "")
    {
        // Empty texts fall back to the localized OK and Cancel labels, so this dialog always has
        // both buttons and, with an empty title, no title.
        if (string.IsNullOrEmpty(positiveText))
        {
            positiveText = I18N.OKButton;
        }

        if (string.IsNullOrEmpty(negativeText))
        {
            negativeText = I18N.CancelButton;
        }

        return context.ShowConfirmDialog("", message, callback, positiveText, negativeText);
    }

    /// <summary>
    /// Returns the dialog already shown, with optional title and message set only when non-empty.
    /// </summary>
    public static AlertDialog? ShowConfirmDialog(this Context context, string title, string message, Action<int>? callback, string positiveText, string negativeText)
    {
        var alert = new MaterialAlertDialogBuilder(context, Resource.Style.Widget_MaterialComponents_MaterialAlertDialog);
        if (!string.IsNullOrEmpty(title))
        {
            alert?.SetTitle(title);
        }
            
        if (!string.IsNullOrEmpty(message))
        {
            alert?.SetMessage(message);
        }

        if (!string.IsNullOrEmpty(positiveText))
        {
            alert?.SetPositiveButton(positiveText, (_, _) =>
            {
                // The callback is optional; with null, the button still closes the dialog but
                // nothing is reported.
                callback?.Invoke((int)DialogButtonType.Positive);
            });
        }

        if (!string.IsNullOrEmpty(negativeText))
        {
            alert?.SetNegativeButton(negativeText, (_, _) =>
            {
                callback?.Invoke((int)DialogButtonType.Negative);
            });
        }

        var dialog = alert?.SetCancelable(false)?.Show();
        // The button is looked up only after Show, since the dialog's buttons are created when it
        // is shown; it is then recoloured with the highlight colour list.
        var button = dialog?.GetButton((int)DialogButtonType.Negative);
        ((TextView?)button)?.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.highlight));
        return dialog;
    }

    /// <summary>
    /// Like ShowConfirmDialog, but adds a third button labelled with the localized Cancel text,
    /// reports it as DialogButtonType.Neutral, colours that neutral button instead of the negative
    /// one, and returns nothing.
    /// </summary>
    public static void ShowNeutralDialog(this Context context, string title, string message, Action<int> callback,
        string positiveText = "", string negativeText = "")
    {
#pragma warning disable CA1416
        var alert = new MaterialAlertDialogBuilder(context, Resource.Style.Widget_MaterialComponents_MaterialAlertDialog);
#pragma warning restore CA1416
        if (!string.IsNullOrEmpty(title))
        {
            alert?.SetTitle(title);
        }
            
        if (!string.IsNullOrEmpty(message))
        {
            alert?.SetMessage(message);
        }

        if (!string.IsNullOrEmpty(positiveText))
        {
            alert?.SetPositiveButton(positiveText, (_, _) =>
            {
                callback?.Invoke((int)DialogButtonType.Positive);
            });
        }

        if (!string.IsNullOrEmpty(negativeText))
        {
            alert?.SetNegativeButton(negativeText, (_, _) =>
            {
                callback?.Invoke((int)DialogButtonType.Negative);
            });
        }

        alert?.SetNeutralButton(I18N.CancelButton, (_, _) =>
        {
            callback?.Invoke((int)DialogButtonType.Neutral);
        });

        var alertDialog = alert?.SetCancelable(false)?.Show();
        var button = alertDialog?.GetButton((int)DialogButtonType.Neutral);
        ((TextView?)button)?.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.highlight));
    }

    public static void ShowErrorTitleOKDialog(this Context context, string message, Action<int>? callback = null)
    {
        context.ShowConfirmDialog(I18N.ErrorTitle, message, callback, I18N.OKButton, "");
    }

    public static void ShowNoTitleOKDialog(this Context context, string message, Action<int>? callback = null)
    {
        context.ShowConfirmDialog("", message, callback, I18N.OKButton, "");
    }

    /// <summary>
    /// Same buttons and callback as ShowConfirmDialog but without recolouring; with the default
    /// empty texts no buttons are added.
    /// </summary>
    public static AlertDialog? ShowConfirmCallbackDialog(this Context context, string title, string message,
        Action<int>? callback, string positiveText = "", string negativeText = "")
    {
        var alert = new MaterialAlertDialogBuilder(context, Resource.Style.Widget_MaterialComponents_MaterialAlertDialog);
        if (!string.IsNullOrEmpty(title))
        {
            alert?.SetTitle(title);
        }
            
        if (!string.IsNullOrEmpty(message))
        {
            alert?.SetMessage(message);
        }

        if (!string.IsNullOrEmpty(positiveText))
        {
            alert?.SetPositiveButton(positiveText, (_, _) =>
            {
                callback?.Invoke((int)DialogButtonType.Positive);
            });
        }

        if (!string.IsNullOrEmpty(negativeText))
        {
            alert?.SetNegativeButton(negativeText, (_, _) =>
            {
                callback?.Invoke((int)DialogButtonType.Negative);
            });
        }

        return alert?.SetCancelable(false)?.Show();
    }

    #region Again
    /// <summary>
    /// Shows msgRes with a checkbox from the item_check_box layout, labelled againMessage or the
    /// localized text when null; OK passes the checkbox state to action, and Cancel, added when
    /// needCancelButton is true, reports nothing.
    /// </summary>
    public static void ShowAgainDialog(this Context context, string msgRes, Action<bool>? action = null, bool needCancelButton = true, string againMessage = null)
    {
        var alert = new MaterialAlertDialogBuilder(context);
        var view = LayoutInflater.From(context)?.Inflate(Resource.Layout.item_check_box, null, false);
        var textView = view?.FindViewById<TextView>(Resource.Id.textContent);
        textView.Text = msgRes;
        view.FindViewById<TextView>(Resource.Id.againText).Text = againMessage ?? I18N.NotShowNexTimeMessage;
        var checkBox = view.FindViewById<CheckBox>(Resource.Id.choose);
        // A null checkbox is reported as unchecked.
        var builder = alert?.SetView(view)?.SetPositiveButton(I18N.OKButton, (sender, e) => { action?.Invoke(checkBox?.Checked ?? false); });
        if (needCancelButton)
        {
            builder = builder?.SetNegativeButton(I18N.CancelButton, (sender, e) => { }).SetCancelable(true);
        }

        builder?.SetCancelable(false)?.Create().Show();
    }

    #endregion

}
