/*
 * Supplies the core app-service contract on Android by reading the current Wi-Fi connection's
 * address from the system Wi-Fi service and returning it as text.
 */
using Android.App;
using Android.Net.Wifi;
using EmbMachineSDK.Core;

namespace EmbMachineSDK.Android;

public class AppServiceProvider : IAppService
{
    public string GetIpAddress()
    {
        var ipAddress = ((WifiManager?)Application.Context.GetSystemService(Application.WifiService))!.ConnectionInfo!.IpAddress;
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Formatter.FormatIpAddress(int)' is unsupported on: 'android' 23.0 and later
        // The connection info holds the address as a packed int, and the formatter renders it as
        // dotted-quad text.
        return global::Android.Text.Format.Formatter.FormatIpAddress(ipAddress);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Formatter.FormatIpAddress(int)' is unsupported on: 'android' 23.0 and later
    }
}
