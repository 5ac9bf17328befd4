/*
 * Result codes for an upload attempt; None marks a successful send.
 */
namespace EmbMachineSDK.Core;

public enum CommunicateError
{
    None = 0,
    EmbFileSizeTooLarge,
    SendFail,
    Canceled,
}
