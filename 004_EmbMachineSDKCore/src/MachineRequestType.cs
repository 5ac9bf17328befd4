namespace EmbMachineSDK.Core;

/// <summary>
/// Request Type for HTTP
/// </summary>
public enum MachineRequestType
{
    /// <summary>
    /// Every member needs a case in GetAppStateCode, or that call throws.
    /// </summary>
    DeviceName,
    UploadPath,
    SendData,
}
