/*
 * Asks for a file name in a non-cancelable Material dialog and passes the result to
 * DialogCallback.OnDismiss: Save gives the typed name, or the localized default name when the
 * field is empty, and Cancel gives the negative button type with an empty string. OnCreateDialog
 * builds the view through InitView, OnStart recolours the Cancel button once the dialog exists,
 * and OnResume opens the keyboard. A text watcher cleans the input as it is typed.
 */
using System.Text.RegularExpressions;
using Android.OS;
using Android.Text;
using AndroidX.Core.Content;
using TelmeVo.Core;
using TelmeVo.Core.Models.Utils;
using Google.Android.Material.Dialog;
using Google.Android.Material.TextField;
using AndroidX.AppCompat.App;
using TelmeVo.android.Utils;
using Java.Lang;
using Object = Java.Lang.Object;
using TextWatcher = Android.Text.ITextWatcher;
using View = Android.Views.View;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace TelmeVo.android.Views;

public class EditSaveDialog : AppCompatDialogFragment
{
    private readonly string DefaultFileName = I18N.DefaultSaveFileName;
    private readonly string? fileName;
    private TextView? titleView;
    private TextInputEditText? editText;
    public IDialogCallback? DialogCallback;
    public EditSaveDialog(string? fileName = null)
    {
        this.fileName = fileName;
    }

    public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        // Keeps back press and outside touch from dismissing, so the dialog closes only through
        // its two buttons.
        Cancelable = false;
        var builder = new MaterialAlertDialogBuilder(Context);
        var view = LayoutInflater.Inflate(Resource.Layout.dialog_edit_save, null, false);
        InitView(view);
        builder.SetView(view);
        builder.SetNegativeButton(I18N.CancelButton, (_, _) =>
        {
            // Both buttons hide the keyboard and clear focus before reporting.
            HideKeyboard();
            DialogCallback?.OnDismiss(DialogButtonType.Negative, string.Empty);
        });
        builder.SetPositiveButton(I18N.SaveButton, (_, _) =>
        {
            HideKeyboard();
            var fileName = string.IsNullOrEmpty(editText.Text) ? DefaultFileName : editText.Text;
            DialogCallback?.OnDismiss(DialogButtonType.Positive, fileName);
        });
        builder.SetOnCancelListener(this);
        return builder.Create();
    }

    private void InitView(View? view)
    {
        titleView = view.FindViewById<TextView>(Resource.Id.titleView);
        titleView.Text = I18N.EditSaveTitle;
        editText = view.FindViewById<TextInputEditText>(Resource.Id.edit_text);
        editText.InputType = InputTypes.TextFlagNoSuggestions;
        editText.Hint = I18N.EditSaveDialogPlaceholder;
        editText.SetFilters(new IInputFilter[]
        {
            new InputFilterLengthFilter(49)
        });
        editText.AddTextChangedListener(new SaveEditTextChangeImp(editText));
        // The field starts with the name being saved, if any, for the user to keep or change.
        editText.Text = fileName;
        // Puts the cursor at the end; with a null fileName the field is empty and the selection is
        // 0.
        editText.SetSelection(editText.Text.Length);
    }

    public override void OnStart()
    {
        base.OnStart();
        var alert = Dialog as AlertDialog;
        var negativeButton = alert?.GetButton((int)DialogButtonType.Negative);
        if (negativeButton != null)
        {
            ((TextView?)negativeButton).SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.highlight));
        }
    }

    public override void OnResume()
    {
        base.OnResume();
        // Focus and the keyboard are requested 100 ms later through a runnable posted on the
        // field, rather than at once inside OnResume.
        editText.PostDelayed(new Java.Lang.Runnable(() =>
        {
            editText.RequestFocus();
            KeyboardUtil.ShowKeyboardSerivce(Context, editText);
        }), 100);
    }

    private void HideKeyboard()
    {
        KeyboardUtil.HideKeyboardService(Context, editText);
        editText.ClearFocus();
    }

    /// <summary>
    /// Rewrites the field in place while typing: characters in the regex set are stripped once
    /// CheckFileName rejects the text, and newlines become spaces. Setting Text from here fires the
    /// watcher again with the new text.
    /// </summary>
    internal class SaveEditTextChangeImp : Object, TextWatcher
    {
        private readonly TextInputEditText editText;
        public SaveEditTextChangeImp(TextInputEditText editText)
        {
            this.editText = editText;
        }

        public void AfterTextChanged(IEditable? s)
        {

        }

        public void BeforeTextChanged(ICharSequence? s, int start, int count, int after)
        {
        }

        public void OnTextChanged(ICharSequence? s, int start, int before, int count)
        {
            var contain = s.ToString();
            if(contain.Length > 0 && !contain.CheckFileName())
            {
                var str = s.ToString();
                // For example, typing "a/b" removes the slash and leaves "ab", with the cursor
                // moved to the end.
                var regax = new Regex("[\\\\/:*?\"<>¥￥|]");
                var realText = regax.Replace(str, "");
                editText.Text = realText;
                editText.SetSelection(realText.Length);
                return;
            }

            if (contain.Contains("\n"))
            {
                // Return 會被砍掉
                var text = contain.Replace("\n", " ");
                editText.Text = text;
                editText.SetSelection(text.Length);
            }
        }
    }
}
