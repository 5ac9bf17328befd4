using Android.App;
using AndroidX.Fragment.App;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using ScanCanvas;
using TelmeVo.android.Views;
using TelmeVo.android.Views.Main.Fragment;
using TelmeVo.Core;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Patterns;
using TelmeVo.Core.Models.Utils;

namespace TelmeVo.android.Utils;

/// <summary>
/// The editor's save flows over SaveUtil: save (a new drawing asks for its name first), save as,
/// finishing or leaving with unsaved changes, and opening a drawing in the editor. While the editor is
/// open, every change of the drawing's history is auto-saved so it can be offered at the next start.
/// </summary>
public class SaveAlertManager
{
    private const string EditDataParameterKey = "EditDataParameter";
    private readonly Activity activity;
    private bool isNewEmbroidery;

    /// <summary>
    /// Called with the name once a save has succeeded.
    /// </summary>
    public Action<string>? SavedAction;

    public SaveAlertManager(Activity activity, SaveType saveType, IManager drawManager, bool isNewEmbroidery, string? thumbnailPath)
    {
        this.activity = activity;
        this.isNewEmbroidery = isNewEmbroidery || string.IsNullOrEmpty(thumbnailPath);
        SaveUtil.Instance.Reset(saveType, drawManager, thumbnailPath);
        SaveUtil.Instance.AddAutoSaveListener();
    }

    /// <summary>
    /// A drawing not saved yet asks for its name; a saved one offers save (replacing it) or save as.
    /// </summary>
    public void OnClickSaveButton(string? name)
    {
        if (isNewEmbroidery)
        {
            AskNameAndSave(name);
            return;
        }

        var sheet = new SaveAsBottomDialog();
        sheet.ClickAction = saveAs =>
        {
            if (saveAs)
                AskNameAndSave(name);
            else
                Save(string.IsNullOrEmpty(name) ? I18N.DefaultSaveFileName : name);
        };
        sheet.Show(((FragmentActivity)activity).SupportFragmentManager, nameof(SaveAsBottomDialog));
    }

    /// <summary>
    /// With unsaved changes the user chooses to save first (SavedAction then goes on), to go on
    /// without saving (true) or to stay (false); without changes it goes on at once.
    /// </summary>
    public void OnClickEditEndButton(Action<bool> goOnWithoutSave, string? name)
    {
        if (!SaveUtil.Instance.NeedSave)
        {
            goOnWithoutSave(true);
            return;
        }

        activity.ShowNeutralDialog(I18N.EditNotSaveTitle, string.Empty, button =>
        {
            if (button == (int)DialogButtonType.Positive)
                OnClickSaveButton(name);
            else
                goOnWithoutSave(button == (int)DialogButtonType.Negative);
        }, I18N.SaveButton, I18N.FinishButton);
    }

    /// <summary>
    /// Asks before unsaved changes are dropped (true: leave). Leaving ends the auto-save; discarding
    /// also removes the auto-saved copy.
    /// </summary>
    public void ShowDiscardConfirmAlert(Action<bool> callback)
    {
        if (!SaveUtil.Instance.NeedSave)
        {
            SaveUtil.Instance.RemoveAutoSaveListener();
            callback(true);
            return;
        }

        activity.ShowConfirmDialog(string.Empty, I18N.DiscardChangeTitle, button =>
        {
            var discard = button == (int)DialogButtonType.Positive;
            if (discard)
            {
                SaveUtil.Instance.RemoveAutoSaveListener();
                SaveUtil.Instance.DeleteAutoSaveFile();
            }
            callback(discard);
        }, I18N.DiscardButton, I18N.KeepEditingButton);
    }

    /// <summary>
    /// Opens a saved drawing in the editor; its name is the file's name.
    /// </summary>
    public static void SaveToEditView(Activity activity, string svgPath, string thumbPath)
    {
        var pattern = new Pattern { Name = Path.GetFileNameWithoutExtension(svgPath) };
        OpenEditor(activity, new EditDataParameter(svgPath, thumbPath, pattern));
    }

    /// <summary>
    /// Offers the drawing the auto-save kept from an edit that was not saved: open it in the editor,
    /// or drop it.
    /// </summary>
    public static void ShowEditNotSaveAlert(Activity activity)
    {
        var path = SaveUtil.Instance.GetLastNotSaveFilePath();
        if (string.IsNullOrEmpty(path))
            return;

        activity.ShowConfirmDialog(I18N.EditNotSaveTitle, I18N.EditNotSaveMessage, button =>
        {
            if (button != (int)DialogButtonType.Positive)
            {
                SaveUtil.Instance.DeleteAutoSaveFile();
                return;
            }
            var pattern = new Pattern { Name = I18N.LastFileNotSaveText };
            OpenEditor(activity, new EditDataParameter(EditorFrom.AutoSaved, path, pattern));
        }, I18N.EditNotSaveButton, I18N.DiscardButton);
    }

    private static void OpenEditor(Activity activity, EditDataParameter parameter)
    {
        ExtraManagementUtil.Instance().SaveObject(EditDataParameterKey, JsonConvert.SerializeObject(parameter));
        activity.StartActivity(new Intent(activity, typeof(EmbroideryDrawActivity)));
    }

    private void AskNameAndSave(string? name)
    {
        var dialog = new EditSaveDialog(name)
        {
            DialogCallback = new MyCreationsFragment.EditFileNameCallback
            {
                // Save as keeps the saved drawing and adds a new one.
                UpdateName = newName =>
                {
                    SaveUtil.Instance.ResetThumbnailPath(string.Empty);
                    Save(newName);
                }
            }
        };
        dialog.Show(((FragmentActivity)activity).SupportFragmentManager, nameof(EditSaveDialog));
    }

    private void Save(string name)
    {
        var savingAlert = activity.ShowConfirmCallbackDialog(I18N.Saving, I18N.EditSavingMessage, null);
        Task.Run(() =>
        {
            SaveResultType result;
            lock (SaveUtil.Instance.SaveLock)
            {
                result = SaveUtil.Instance.SaveToLocal(name);
            }
            MainThread.BeginInvokeOnMainThread(() =>
            {
                savingAlert?.Dismiss();
                switch (result)
                {
                    case SaveResultType.Saved:
                        isNewEmbroidery = false;
                        SaveUtil.Instance.SetNeedSave(false);
                        Toast.MakeText(activity, I18N.SaveFileSuccess, ToastLength.Short)?.Show();
                        SavedAction?.Invoke(name);
                        break;
                    case SaveResultType.MaxSpace:
                        activity.ShowNoTitleOKDialog(I18N.SaveFileMaxError);
                        break;
                    default:
                        activity.ShowNoTitleOKDialog(I18N.SaveFileFailed);
                        break;
                }
            });
        });
    }
}
