/*
 * Runs the machine SDK's device search, upload-info query and file send against an embroidery
 * machine started in-process on a temporary folder. xUnit builds a fresh instance for each test.
 * The constructor registers the IAppService address, starts the machine and points
 * EMB_SEARCH_ADDRESS at it, and Dispose stops the machine and deletes the folder. Each test then
 * checks what the SDK reports and, for sends, which bytes reach the folder.
 */
using EmbMachineSDK.Core;
using Machine;
using Xunit;

namespace TelmeVo.Tests;

/// <summary>
/// 004's search and send against the stand-in machine. Search reads the process-wide EMB_SEARCH_ADDRESS:
/// every test class that searches joins the "Machine" collection so they never run at once.
/// </summary>
[Collection("Machine")]
public class MachineSdkTests : IDisposable
{
    /// <summary>
    /// Answers every address request with the loopback address, so the SDK looks for the machine on
    /// this host.
    /// </summary>
    private sealed class WifiAddress : IAppService
    {
        public string GetIpAddress() => "127.0.0.1";
    }

    /// <summary>
    /// Upload room shared by the send tests: FreeSize 100 admits the 100-byte design and rejects
    /// the 101-byte one.
    /// </summary>
    private static readonly UploadInfo Room = new() { SubUrl = "/sewing/upload", TotalSize = 1000, FreeSize = 100 };
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly EmbroideryMachine _machine;
    private readonly string _ip;

    public MachineSdkTests()
    {
        ICM.RegisterInstance<IAppService>(new WifiAddress()); // as 006's EmbMachineSDKImpl.Init does on a device
        // Starts with the name and MAC the search test expects, and with total and free sizes
        // equal to Room's.
        _machine = EmbroideryMachine.Start("My Machine", "02-00-5E-10-20-30", 1000, 100, _folder);
        _ip = _machine.Address.ToString();
        // Uses the address read from the started machine, so it can only be set after Start.
        Environment.SetEnvironmentVariable("EMB_SEARCH_ADDRESS", _ip);
    }

    public void Dispose()
    {
        _machine.Stop();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task SearchReportsTheMachineWithNameAddressAndMac()
    {
        var found = new TaskCompletionSource<MachineInfo>();
        // The search task is left unawaited. The first reported machine completes the source, and
        // TrySetResult ignores any later report instead of throwing.
        _ = EMDeviceManager.Instance.Search(info => found.TrySetResult(info), 3000);
        var machine = await found.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // The MAC passed to Start with dashes comes back as twelve hex digits without separators.
        Assert.Equal(("My Machine", _ip, "02005E102030"), (machine.DeviceName, machine.IpAddress, machine.MacAddress));
    }

    [Fact]
    public async Task SearchWithNoMachineAnsweringEndsAndReportsNone()
    {
        // Stopped before searching, so nothing can answer within the search time given below.
        _machine.Stop();
        var found = 0;
        // Search must finish with true even though no machine answered, and its callback must
        // never run.
        Assert.True(await EMDeviceManager.Instance.Search(_ => found++, 500));
        Assert.Equal(0, found);
    }

    [Fact]
    public async Task GetUploadFileUrlGivesTheMachinesUploadInfo()
    {
        var info = await EMDeviceManager.Instance.GetUploadFileUrl(_ip);
        Assert.NotNull(info);
        Assert.Equal(("/sewing/upload", 1000, 100), (info.Value.SubUrl, info.Value.TotalSize, info.Value.FreeSize));
    }

    [Fact]
    public async Task SendDeliversTheExactBytesUnderTheFileName()
    {
        var data = new byte[100];
        Random.Shared.NextBytes(data);
        "\r\n--"u8.CopyTo(data.AsSpan(40));
        Assert.Equal(CommunicateError.None, await EMDeviceManager.Instance.Send(_ip, "design.dst", data, Room));
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(_folder, "design.dst")));
    }

    [Fact]
    public async Task SendOfMoreBytesThanTheFreeSizeGivesEmbFileSizeTooLarge()
    {
        // One byte over Room's FreeSize of 100; the send is refused and no file appears in the
        // folder.
        Assert.Equal(CommunicateError.EmbFileSizeTooLarge, await EMDeviceManager.Instance.Send(_ip, "big.dst", new byte[101], Room));
        Assert.Empty(Directory.GetFiles(_folder));
    }

    [Fact]
    public async Task SendWithACancelledTokenGivesCanceled()
    {
        using var cancel = new CancellationTokenSource();
        // The token is cancelled before Send starts, so the result is Canceled and nothing is
        // written.
        cancel.Cancel();
        Assert.Equal(CommunicateError.Canceled, await EMDeviceManager.Instance.Send(_ip, "design.dst", [1, 2], Room, cancel));
        Assert.Empty(Directory.GetFiles(_folder));
    }
}
