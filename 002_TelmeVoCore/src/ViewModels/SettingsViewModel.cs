/*
 * Exposes the support page address from AppWebUrl to the settings screen.
 */
using TelmeVo.Core.Models.Utils;

namespace TelmeVo.Core.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        public string AppSupport => AppWebUrl.SettingSupport;
    }
}
