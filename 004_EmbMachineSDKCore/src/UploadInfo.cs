namespace EmbMachineSDK.Core;

/// <summary>
/// Info from machine respond
/// </summary>
public struct UploadInfo
{
    public string SubUrl { get; set; }

    public int TotalSize { get; set; }

    /// <summary>
    /// Send rejects data whose length exceeds this value.
    /// </summary>
    public int FreeSize { get; set; }
}
