using EmbMachineSDK.Android;
using EmbMachineSDK.Core;
using Machine;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.ViewModels;
using Xunit;

namespace TelmeVo.Tests;

/// <summary>The machine search screen's view model against the stand-in machine (EMB_SEARCH_ADDRESS points the search at it).</summary>
[Collection("Machine")]
public class MachineSearchTests
{
    [Fact]
    public async Task SearchFindsTheMachineAndSelectingItSavesItInTheProfile()
    {
        CoreSetup.Ensure();
        EmbMachineSDKImpl.Init();
        var user = Guid.NewGuid().ToString("N");
        DataContext.Instance.LoadDBWithUser(user);
        var folder = Directory.CreateTempSubdirectory().FullName;
        using var machine = EmbroideryMachine.Start("Studio", "02-00-5E-10-20-40", 1000, 100, folder);
        Environment.SetEnvironmentVariable("EMB_SEARCH_ADDRESS", machine.Address.ToString());

        var viewModel = new MachineSearchViewModel();
        var found = new TaskCompletionSource<MachineInfo>();
        viewModel.SearchedMachineAction = info => found.TrySetResult(info);
        _ = viewModel.Search();
        var info = await found.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(("Studio", machine.Address.ToString()), (info.DeviceName, info.IpAddress));
        Assert.True(viewModel.IsSearching);

        viewModel.Select(info.MacAddress);
        DataContext.Instance.LoadDBWithUser(user);
        var again = new MachineSearchViewModel();
        again.OnCreateView();
        Assert.Equal(("Studio", "02005E102040"), (again.SelectedMachine?.DeviceName, again.SelectedMachine?.MacAddress));
        machine.Stop();
        Directory.Delete(folder, true);
    }
}
