using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Services;
using Xunit;

namespace TelmeVo.Tests;

/// <summary>
/// 002 as the app starts it: the device's data folder (a temp folder here) and the services the app registers in ICM.
/// Classes that use the process-wide DataContext join the "Core" collection so they never run at once.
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
            done = true;
        }
    }
}

[CollectionDefinition("Core")]
public class CoreCollection
{
}
