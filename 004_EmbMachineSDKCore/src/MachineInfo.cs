/*
 * One discovered machine; Name and IpAddress must be set on creation, while DeviceName and
 * MacAddress default to empty strings.
 */
using Newtonsoft.Json;

namespace EmbMachineSDK.Core;

[JsonObject]
public class MachineInfo
{
    public required string Name { get; set; }

    public required string IpAddress { get; set; }

    public string DeviceName { get; set; } = "";

    public string MacAddress { get; set; } = "";
}
