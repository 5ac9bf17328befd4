using EmbMachineSDK.Android;
using EmbMachineSDK.Core;
using Machine;
using Xunit;

namespace TelmeVo.Tests;

/// <summary>006 on the Android stand-in: Init gives 004 the device's Wi-Fi address, with which the search runs.</summary>
[Collection("Machine")]
public class EmbMachineSdkAndroidTests
{
    [Fact]
    public async Task InitHandsTheWifiAddressToTheSearchWhichFindsTheMachine()
    {
        EmbMachineSDKImpl.Init();
        var appService = ICM.Resolve<IAppService>();
        Assert.IsType<AppServiceProvider>(appService);
        Assert.Equal("127.0.0.1", appService.GetIpAddress());

        var folder = Directory.CreateTempSubdirectory().FullName;
        var machine = EmbroideryMachine.Start("Android Machine", "02-00-5E-10-20-31", 1000, 100, folder);
        try
        {
            Environment.SetEnvironmentVariable("EMB_SEARCH_ADDRESS", machine.Address.ToString());
            var found = new TaskCompletionSource<MachineInfo>();
            _ = EMDeviceManager.Instance.Search(info => found.TrySetResult(info), 3000);
            var info = await found.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(("Android Machine", machine.Address.ToString()), (info.DeviceName, info.IpAddress));
        }
        finally
        {
            machine.Stop();
            Directory.Delete(folder, true);
        }
    }
}
