using TelmeVo.Resource;

namespace TelmeVo.Core.ViewModels.SettingInfomation
{
    public class LicenseViewModel : BaseViewModel
    {
        /// <summary>
        /// The open source packages the app uses and their licences, shipped in 003 as license.txt.
        /// </summary>
        public string License => ResourcesLoader.GetString("license.txt");
    }
}
