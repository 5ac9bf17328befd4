using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.Services;

namespace TelmeVo.Tests;

/// <summary>
/// 002 as the app starts it: the device's data folder (a temp folder here) and the services the app registers in ICM.
/// Classes that use the process-wide DataContext join the "Machine" collection (with the searches, whose EMB_SEARCH_ADDRESS
/// is process-wide too) so they never run at once; those that draw join "ScanCanvas" (its settings are global).
/// </summary>
public static class CoreSetup
{
    private static readonly object Gate = new();
    private static bool done;

    public static void Ensure()
    {
        lock (Gate)
        {
            if (done) return;
            AndroidStandIn.Device.DataRoot = Directory.CreateTempSubdirectory("telmevo-core").FullName;
            ICM.RegisterType<IFileService, FileServiceBase>();
            ICM.RegisterInstance<IEnvironmentService>(new EnvironmentServiceBase());
            ICM.RegisterType<IFontService, TelmeVo.android.ServicesProvider.FontServiceProvider>();
            _ = DataContext.Instance; // clears the (still empty) cache folder, as at the app's start
            done = true;
        }
    }
}
