namespace TelmeVo.Resource {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class StringRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringRes() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelmeVo.Resource.StringRes", typeof(StringRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string add_new_button {
            get {
                return ResourceManager.GetString("add_new_button", resourceCulture);
            }
        }
        
        public static string agree_eula_button {
            get {
                return ResourceManager.GetString("agree_eula_button", resourceCulture);
            }
        }
        
        public static string agree_send_data_message {
            get {
                return ResourceManager.GetString("agree_send_data_message", resourceCulture);
            }
        }
        
        public static string alert_drawing_thread__color {
            get {
                return ResourceManager.GetString("alert_drawing_thread__color", resourceCulture);
            }
        }
        
        public static string all_photos {
            get {
                return ResourceManager.GetString("all_photos", resourceCulture);
            }
        }
        
        public static string background_image_setting {
            get {
                return ResourceManager.GetString("background_image_setting", resourceCulture);
            }
        }
        
        public static string background_tool {
            get {
                return ResourceManager.GetString("background_tool", resourceCulture);
            }
        }
        
        public static string bind_machine_message {
            get {
                return ResourceManager.GetString("bind_machine_message", resourceCulture);
            }
        }
        
        public static string binding_text {
            get {
                return ResourceManager.GetString("binding_text", resourceCulture);
            }
        }
        
        public static string camera_permission_denied_message {
            get {
                return ResourceManager.GetString("camera_permission_denied_message", resourceCulture);
            }
        }
        
        public static string cancel_button {
            get {
                return ResourceManager.GetString("cancel_button", resourceCulture);
            }
        }
        
        public static string change_bg_image_alpha_message {
            get {
                return ResourceManager.GetString("change_bg_image_alpha_message", resourceCulture);
            }
        }
        
        public static string collect_data_head {
            get {
                return ResourceManager.GetString("collect_data_head", resourceCulture);
            }
        }
        
        public static string collect_data_message {
            get {
                return ResourceManager.GetString("collect_data_message", resourceCulture);
            }
        }
        
        public static string collect_data_title {
            get {
                return ResourceManager.GetString("collect_data_title", resourceCulture);
            }
        }
        
        public static string company {
            get {
                return ResourceManager.GetString("company", resourceCulture);
            }
        }
        
        public static string copyright {
            get {
                return ResourceManager.GetString("copyright", resourceCulture);
            }
        }
        
        public static string default_save_file_name {
            get {
                return ResourceManager.GetString("default_save_file_name", resourceCulture);
            }
        }
        
        public static string delete_button {
            get {
                return ResourceManager.GetString("delete_button", resourceCulture);
            }
        }
        
        public static string delete_my_files_failed {
            get {
                return ResourceManager.GetString("delete_my_files_failed", resourceCulture);
            }
        }
        
        public static string delete_my_files_message {
            get {
                return ResourceManager.GetString("delete_my_files_message", resourceCulture);
            }
        }
        
        public static string delete_my_files_success_message {
            get {
                return ResourceManager.GetString("delete_my_files_success_message", resourceCulture);
            }
        }
        
        public static string deleteing_my_files {
            get {
                return ResourceManager.GetString("deleteing_my_files", resourceCulture);
            }
        }
        
        public static string deleteing_my_files_message {
            get {
                return ResourceManager.GetString("deleteing_my_files_message", resourceCulture);
            }
        }
        
        public static string discard_button {
            get {
                return ResourceManager.GetString("discard_button", resourceCulture);
            }
        }
        
        public static string discard_change_title {
            get {
                return ResourceManager.GetString("discard_change_title", resourceCulture);
            }
        }
        
        public static string draw_tool {
            get {
                return ResourceManager.GetString("draw_tool", resourceCulture);
            }
        }
        
        public static string edit_not_save_button {
            get {
                return ResourceManager.GetString("edit_not_save_button", resourceCulture);
            }
        }
        
        public static string edit_not_save_message {
            get {
                return ResourceManager.GetString("edit_not_save_message", resourceCulture);
            }
        }
        
        public static string edit_not_save_title {
            get {
                return ResourceManager.GetString("edit_not_save_title", resourceCulture);
            }
        }
        
        public static string edit_save_dialog_placeholder {
            get {
                return ResourceManager.GetString("edit_save_dialog_placeholder", resourceCulture);
            }
        }
        
        public static string edit_save_title {
            get {
                return ResourceManager.GetString("edit_save_title", resourceCulture);
            }
        }
        
        public static string edit_saving_message {
            get {
                return ResourceManager.GetString("edit_saving_message", resourceCulture);
            }
        }
        
        public static string eraser_tool {
            get {
                return ResourceManager.GetString("eraser_tool", resourceCulture);
            }
        }
        
        public static string error_connect_machine {
            get {
                return ResourceManager.GetString("error_connect_machine", resourceCulture);
            }
        }
        
        public static string error_fileSize_over_remain_spacing {
            get {
                return ResourceManager.GetString("error_fileSize_over_remain_spacing", resourceCulture);
            }
        }
        
        public static string error_internal {
            get {
                return ResourceManager.GetString("error_internal", resourceCulture);
            }
        }
        
        public static string error_machine_transfer {
            get {
                return ResourceManager.GetString("error_machine_transfer", resourceCulture);
            }
        }
        
        public static string error_photo_permission_text {
            get {
                return ResourceManager.GetString("error_photo_permission_text", resourceCulture);
            }
        }
        
        public static string error_title {
            get {
                return ResourceManager.GetString("error_title", resourceCulture);
            }
        }
        
        public static string eula_button {
            get {
                return ResourceManager.GetString("eula_button", resourceCulture);
            }
        }
        
        public static string eula_content_message {
            get {
                return ResourceManager.GetString("eula_content_message", resourceCulture);
            }
        }
        
        public static string eula_content_title {
            get {
                return ResourceManager.GetString("eula_content_title", resourceCulture);
            }
        }
        
        public static string eula_import_message {
            get {
                return ResourceManager.GetString("eula_import_message", resourceCulture);
            }
        }
        
        public static string eula_import_title {
            get {
                return ResourceManager.GetString("eula_import_title", resourceCulture);
            }
        }
        
        public static string eula_title {
            get {
                return ResourceManager.GetString("eula_title", resourceCulture);
            }
        }
        
        public static string file_count {
            get {
                return ResourceManager.GetString("file_count", resourceCulture);
            }
        }
        
        public static string file_selectAll {
            get {
                return ResourceManager.GetString("file_selectAll", resourceCulture);
            }
        }
        
        public static string finish_button {
            get {
                return ResourceManager.GetString("finish_button", resourceCulture);
            }
        }
        
        public static string information_title {
            get {
                return ResourceManager.GetString("information_title", resourceCulture);
            }
        }
        
        public static string keep_editing_button {
            get {
                return ResourceManager.GetString("keep_editing_button", resourceCulture);
            }
        }
        
        public static string last_file_not_save_text {
            get {
                return ResourceManager.GetString("last_file_not_save_text", resourceCulture);
            }
        }
        
        public static string license_header {
            get {
                return ResourceManager.GetString("license_header", resourceCulture);
            }
        }
        
        public static string license_title {
            get {
                return ResourceManager.GetString("license_title", resourceCulture);
            }
        }
        
        public static string machine_transfer_success_message {
            get {
                return ResourceManager.GetString("machine_transfer_success_message", resourceCulture);
            }
        }
        
        public static string machine_unselected_message {
            get {
                return ResourceManager.GetString("machine_unselected_message", resourceCulture);
            }
        }
        
        public static string main_title {
            get {
                return ResourceManager.GetString("main_title", resourceCulture);
            }
        }
        
        public static string my_creation_title {
            get {
                return ResourceManager.GetString("my_creation_title", resourceCulture);
            }
        }
        
        public static string no_data_message {
            get {
                return ResourceManager.GetString("no_data_message", resourceCulture);
            }
        }
        
        public static string no_search_machine_massage {
            get {
                return ResourceManager.GetString("no_search_machine_massage", resourceCulture);
            }
        }
        
        public static string no_search_permission_machine_massage {
            get {
                return ResourceManager.GetString("no_search_permission_machine_massage", resourceCulture);
            }
        }
        
        public static string not_data_can_preview {
            get {
                return ResourceManager.GetString("not_data_can_preview", resourceCulture);
            }
        }
        
        public static string not_show_next_time_message {
            get {
                return ResourceManager.GetString("not_show_next_time_message", resourceCulture);
            }
        }
        
        public static string ok_button {
            get {
                return ResourceManager.GetString("ok_button", resourceCulture);
            }
        }
        
        public static string open_settings {
            get {
                return ResourceManager.GetString("open_settings", resourceCulture);
            }
        }
        
        public static string privacy_policy {
            get {
                return ResourceManager.GetString("privacy_policy", resourceCulture);
            }
        }
        
        public static string privacy_policy_content {
            get {
                return ResourceManager.GetString("privacy_policy_content", resourceCulture);
            }
        }
        
        public static string privacy_policy_head {
            get {
                return ResourceManager.GetString("privacy_policy_head", resourceCulture);
            }
        }
        
        public static string privacy_policy_link_text1 {
            get {
                return ResourceManager.GetString("privacy_policy_link_text1", resourceCulture);
            }
        }
        
        public static string privacy_policy_link_text2 {
            get {
                return ResourceManager.GetString("privacy_policy_link_text2", resourceCulture);
            }
        }
        
        public static string privacy_policy_link_text3 {
            get {
                return ResourceManager.GetString("privacy_policy_link_text3", resourceCulture);
            }
        }
        
        public static string privacy_policy_link_text4 {
            get {
                return ResourceManager.GetString("privacy_policy_link_text4", resourceCulture);
            }
        }
        
        public static string privacy_policy_link_text5 {
            get {
                return ResourceManager.GetString("privacy_policy_link_text5", resourceCulture);
            }
        }
        
        public static string privacy_policy_link_text6 {
            get {
                return ResourceManager.GetString("privacy_policy_link_text6", resourceCulture);
            }
        }
        
        public static string refresh_button {
            get {
                return ResourceManager.GetString("refresh_button", resourceCulture);
            }
        }
        
        public static string save_as_button {
            get {
                return ResourceManager.GetString("save_as_button", resourceCulture);
            }
        }
        
        public static string save_button {
            get {
                return ResourceManager.GetString("save_button", resourceCulture);
            }
        }
        
        public static string save_file_failed {
            get {
                return ResourceManager.GetString("save_file_failed", resourceCulture);
            }
        }
        
        public static string save_file_max_error_message {
            get {
                return ResourceManager.GetString("save_file_max_error_message", resourceCulture);
            }
        }
        
        public static string save_file_max_size_massage {
            get {
                return ResourceManager.GetString("save_file_max_size_massage", resourceCulture);
            }
        }
        
        public static string save_file_success {
            get {
                return ResourceManager.GetString("save_file_success", resourceCulture);
            }
        }
        
        public static string saving {
            get {
                return ResourceManager.GetString("saving", resourceCulture);
            }
        }
        
        public static string search_machine_title {
            get {
                return ResourceManager.GetString("search_machine_title", resourceCulture);
            }
        }
        
        public static string select_files_message {
            get {
                return ResourceManager.GetString("select_files_message", resourceCulture);
            }
        }
        
        public static string select_text {
            get {
                return ResourceManager.GetString("select_text", resourceCulture);
            }
        }
        
        public static string select_tool {
            get {
                return ResourceManager.GetString("select_tool", resourceCulture);
            }
        }
        
        public static string setting_title {
            get {
                return ResourceManager.GetString("setting_title", resourceCulture);
            }
        }
        
        public static string stitch_simulator_title {
            get {
                return ResourceManager.GetString("stitch_simulator_title", resourceCulture);
            }
        }
        
        public static string support_title {
            get {
                return ResourceManager.GetString("support_title", resourceCulture);
            }
        }
        
        public static string tap_or_drag_select_message {
            get {
                return ResourceManager.GetString("tap_or_drag_select_message", resourceCulture);
            }
        }
        
        public static string transfer_button {
            get {
                return ResourceManager.GetString("transfer_button", resourceCulture);
            }
        }
        
        public static string transfer_preview_title {
            get {
                return ResourceManager.GetString("transfer_preview_title", resourceCulture);
            }
        }
        
        public static string upload_uncompleted_message {
            get {
                return ResourceManager.GetString("upload_uncompleted_message", resourceCulture);
            }
        }
        
        public static string version_name {
            get {
                return ResourceManager.GetString("version_name", resourceCulture);
            }
        }
        
        public static string version_title {
            get {
                return ResourceManager.GetString("version_title", resourceCulture);
            }
        }
    }
}
