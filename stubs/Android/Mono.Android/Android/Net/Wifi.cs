// Stand-in of Android.Net.Wifi: the device is on Wi-Fi with the address 127.0.0.1.
namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        internal static WifiManager Shared { get; } = new();
        public WifiInfo ConnectionInfo { get; } = new();
    }

    public class WifiInfo : Java.Lang.Object
    {
        /// <summary>The IPv4 address as Android holds it: first octet in the lowest byte (127.0.0.1).</summary>
        public int IpAddress => 127 | 0 << 8 | 0 << 16 | 1 << 24;
        public string SSID => "\"stand-in\"";
    }
}
