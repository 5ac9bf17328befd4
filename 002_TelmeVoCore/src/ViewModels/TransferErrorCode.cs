/*
 * Transfer result codes; the last four names alias earlier values, so they cannot be told apart.
 */
namespace TelmeVo.Core.ViewModels;

public enum TransferErrorCode
{
    None,
    Canceled,
    EmbFileSizeTooLarge,
    SendFail,
    ErrorMachineTransfer,
    ConnectFail,
    Success,
    ErrorFileSizeOver = EmbFileSizeTooLarge,
    ErrorOutOfService = ErrorMachineTransfer,
    ErrorSocket = SendFail,
    ErrorConnectMachine = ConnectFail
}
