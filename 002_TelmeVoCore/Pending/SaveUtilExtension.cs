// Until src/Models/Utils/SvgCreator.cs compiles (it waits on ScanCanvas): the one member of its SaveUtilExtension that DataContext calls, as written there. Delete this file when SvgCreator.cs comes in.
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Services;

namespace TelmeVo.Core.Models.Utils
{
    public static class SaveUtilExtension
    {
        public static void DeleteAppCahceFloder()
        {
            _ = Task.Run(() =>
            {
                var appCachePath = ICM.Resolve<IEnvironmentService>().CacheRootPath;
                if (!Directory.Exists(appCachePath))
                    return;
                try
                {
                    var directoryInfo = new DirectoryInfo(appCachePath) { };
                    directoryInfo.Delete(true);
                }
                catch (Exception)
                {
                }
            }).ConfigureAwait(false);
        }
    }
}
