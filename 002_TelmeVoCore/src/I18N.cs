/*
 * Exposes the app's localized user-interface strings as public static fields of I18N, so views and
 * view models can read them without touching the resource class. Almost every field is filled from
 * the matching StringRes property by a static initializer, which runs once when I18N is first
 * used; the value StringRes returns at that moment stays in the field. Nothing refreshes the
 * fields afterwards, so a resource value that changes later only shows up if a caller assigns the
 * field again. The last two fields are fixed literals rather than resource lookups.
 */
using TelmeVo.Resource;

namespace TelmeVo.Core
{
    /// <summary>
    /// 多言語対応文字列クラス
    /// </summary>
    public class I18N
    {
        /// <summary>
        /// These are plain, non-readonly static fields, so any caller can overwrite one, and every
        /// later reader in the process sees the new text.
        /// </summary>
        public static string SaveButton = StringRes.save_button;
        public static string FinishButton = StringRes.finish_button;
        public static string SelectTool = StringRes.select_tool;
        public static string DrawTool = StringRes.draw_tool;
        public static string EraserTool = StringRes.eraser_tool;
        public static string BackgroundTool = StringRes.background_tool;
        public static string DeleteButton = StringRes.delete_button;
        public static string ChangeBGImageAlphaMessage = StringRes.change_bg_image_alpha_message;
        public static string StitchSimulatorTitle = StringRes.stitch_simulator_title;
        /// <summary>
        /// MachineSearchViewModel reads one field of this group (SearchMachineTitle) as its view
        /// title in its constructor.
        /// </summary>
        public static string MainTitle = StringRes.main_title;
        public static string NewButtonText = StringRes.add_new_button;
        public static string MyCreationTitle = StringRes.my_creation_title;
        public static string SettingTitle = StringRes.setting_title;
        public static string NoDataMessage = StringRes.no_data_message;
        public static string SelectFilesMessage = StringRes.select_files_message;
        /// <summary>
        /// Only the text is stored; any count placed into it is added by whoever shows the string.
        /// </summary>
        public static string FileCount = StringRes.file_count;
        public static string SaveFileMaxSizeMassage = StringRes.save_file_max_size_massage;
        public static string SaveFileFailed = StringRes.save_file_failed;
        public static string SaveFileSuccess = StringRes.save_file_success;
        public static string NotDataCanPreview = StringRes.not_data_can_preview;
        public static string EditNotSaveTitle = StringRes.edit_not_save_title;
        public static string EditNotSaveMessage = StringRes.edit_not_save_message;
        public static string EditNotSaveButton = StringRes.edit_not_save_button;
        public static string CancelButton = StringRes.cancel_button;
        public static string EditSaveTitle = StringRes.edit_save_title;
        public static string SaveAsButton = StringRes.save_as_button;
        public static string DefaultSaveFileName = StringRes.default_save_file_name;
        public static string EditSaveDialogPlaceholder = StringRes.edit_save_dialog_placeholder;
        public static string Saving = StringRes.saving;
        public static string EditSavingMessage = StringRes.edit_saving_message;
        public static string DiscardButton = StringRes.discard_button;
        public static string KeepEditingButton = StringRes.keep_editing_button;
        public static string DiscardChangeTitle = StringRes.discard_change_title;
        public static string OKButton = StringRes.ok_button;
        public static string TransferPreviewTitle = StringRes.transfer_preview_title;
        public static string TransferButton = StringRes.transfer_button;
        public static string SelectText = StringRes.select_text;
        public static string BGImageChangeButton = StringRes.background_image_setting;
        public static string BindingText = StringRes.binding_text;
        public static string MachineUnselectedMessage = StringRes.machine_unselected_message;
        /// <summary>
        /// The field name and the resource key differ slightly; the field is bound to whatever
        /// resource key is written on its right, not to its own name.
        /// </summary>
        public static string NotShowNexTimeMessage = StringRes.not_show_next_time_message;
        public static string UploadUncompletedMessage = StringRes.upload_uncompleted_message;
        public static string MachineTransferSuccessMessage = StringRes.machine_transfer_success_message;
        public static string ErrorConnectMachine = StringRes.error_connect_machine;
        public static string ErrorMachineTransfer = StringRes.error_machine_transfer;
        public static string ErrorFileSizeOverRemainSpacing = StringRes.error_fileSize_over_remain_spacing;
        public static string ErrorInternal = StringRes.error_internal;
        public static string AlertDrawingThreadColor = StringRes.alert_drawing_thread__color;

        /// <summary>
        /// From here on, the left-hand field names do not always match the resource keys, such as
        /// SelectAll, which reads file_selectAll.
        /// </summary>
        public static string TapDragToSelectObject = StringRes.tap_or_drag_select_message;
        public static string DeleteMyFilesMessage = StringRes.delete_my_files_message;
        public static string DeleteingMyFiles = StringRes.deleteing_my_files;
        public static string DeleteingMyFilesMessage = StringRes.deleteing_my_files_message;
        public static string DeleteMyFilesSuccessMessage = StringRes.delete_my_files_success_message;
        public static string DeleteMyFilesFailed = StringRes.delete_my_files_failed;
        public static string SearchMachineTitle = StringRes.search_machine_title;
        public static string SupportTitle = StringRes.support_title;
        public static string InformationTitle = StringRes.information_title;
        public static string BindMachineMessage = StringRes.bind_machine_message;
        public static string NoSearchMachineMassage = StringRes.no_search_machine_massage;
        public static string NoSearchPermissionMachineMassage = StringRes.no_search_permission_machine_massage;
        public static string RefreshButton = StringRes.refresh_button;
        public static string CollectDataTitle = StringRes.collect_data_title;
        public static string VersionTitle = StringRes.version_title;
        public static string LicenseTitle = StringRes.license_title;
        public static string EULAButton = StringRes.eula_button;
        public static string EULATitle = StringRes.eula_title;
        public static string CollectDataMessage = StringRes.collect_data_message;
        public static string PrivacyPolicy = StringRes.privacy_policy;
        public static string CollectDataHead = StringRes.collect_data_head;
        public static string PrivacyPolicyHead = StringRes.privacy_policy_head;
        public static string PrivacyPolicyContent = StringRes.privacy_policy_content;
        /// <summary>
        /// Six separate link-text fields are read one by one; each pulls its own resource entry,
        /// and none is built from another.
        /// </summary>
        public static string PrivacyPolicyLinkText1 = StringRes.privacy_policy_link_text1;
        public static string PrivacyPolicyLinkText2 = StringRes.privacy_policy_link_text2;
        public static string PrivacyPolicyLinkText3 = StringRes.privacy_policy_link_text3;
        public static string PrivacyPolicyLinkText4 = StringRes.privacy_policy_link_text4;
        public static string PrivacyPolicyLinkText5 = StringRes.privacy_policy_link_text5;
        public static string PrivacyPolicyLinkText6 = StringRes.privacy_policy_link_text6;
        public static string EULAImportTitle = StringRes.eula_import_title;
        public static string EULAImportMessage = StringRes.eula_import_message;
        public static string EULAContentTitle = StringRes.eula_content_title;
        public static string EULAContentMessage = StringRes.eula_content_message;
        public static string AgreeEULAButton = StringRes.agree_eula_button;
        public static string AgreeSendDataMessage = StringRes.agree_send_data_message;
        public static string LicenseHeader = StringRes.license_header;
        public static string VersionName = StringRes.version_name;
        public static string Company = StringRes.company;
        public static string Copyright = StringRes.copyright;
        public static string CameraPermissionDeniedMessage = StringRes.camera_permission_denied_message;
        public static string ErrorPhotoPermissionText = StringRes.error_photo_permission_text;
        public static string OpenSettings = StringRes.open_settings;
        public static string AllPhotos = StringRes.all_photos;
        public static string LastFileNotSaveText = StringRes.last_file_not_save_text;
        public static string ErrorTitle = StringRes.error_title;
        public static string SelectAll = StringRes.file_selectAll;
        /// <summary>
        /// This is the last field that reads from StringRes; the two below are fixed literals.
        /// </summary>
        public static string SaveFileMaxError = StringRes.save_file_max_error_message;

        /// <summary>
        /// Size MM
        /// </summary>
        public static string UnitMM = "mm";
        /// <summary>
        /// Unlike the fields above, this and UnitMM are literal strings, not StringRes lookups, so
        /// they read the same in every language.
        /// </summary>
        public static string Size100_100mm = "100 x 100 mm";
    }
}
