using TelmeVo.Core.Models.DataBase;

namespace TelmeVo.Core.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Read from the loaded user profile, so an acceptance saved by the EULA screen counts at once.
        /// </summary>
        public bool IsAgreeUserLicense => DataContext.Instance.UserProfile.AgreeUserLicense;
    }
}
