using System.Diagnostics;
using Xunit;

namespace TelmeVo.Tests.App;

/// <summary>The device program (stubs/Android/Device) run as a child process on a data root of its own, with the user's script on its input.</summary>
public sealed class DeviceRun : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("telmevo-device").FullName;

    public string Data => Path.Combine(_root, "data");

    public string File(string name) => Path.Combine(_root, name);

    /// <summary>Starts the app as the device does (with the device's options), plays the script and returns what the device printed; it must end well.</summary>
    public string Run(string script, params string[] options)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Device.dll"), "--data", Data, "--gallery", File("gallery"), "--machine-folder", File("machine") }.Concat(options))
            start.ArgumentList.Add(arg);
        using var device = Process.Start(start)!;
        var (output, error) = (device.StandardOutput.ReadToEndAsync(), device.StandardError.ReadToEndAsync());
        device.StandardInput.Write(script);
        device.StandardInput.Close();
        Assert.True(device.WaitForExit(120_000), "the device did not end");
        Assert.True(device.ExitCode == 0, $"the device ended with {device.ExitCode}:\n{output.Result}\n{error.Result}");
        return output.Result;
    }

    public void Dispose() => Directory.Delete(_root, true);
}
