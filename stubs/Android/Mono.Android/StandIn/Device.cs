// Stand-in only (no Android API): the settings of the stand-in device, set by the device program or a test.
namespace AndroidStandIn
{
    public static class Device
    {
        static string? dataRoot;

        /// <summary>The folder holding the installed app's private data (files/, cache/); must be set before use.</summary>
        public static string DataRoot
        {
            get => dataRoot ?? throw new InvalidOperationException("AndroidStandIn.Device.DataRoot is not set");
            set => dataRoot = value;
        }

        /// <summary>The installed app's AndroidManifest.xml (by default the one beside the program).</summary>
        public static string ManifestPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");

        /// <summary>Android permission names the user refuses; every other one is granted.</summary>
        public static HashSet<string> DeniedPermissions { get; } = new();

        /// <summary>"Phone" or "Tablet".</summary>
        public static string Idiom { get; set; } = "Phone";
    }
}
