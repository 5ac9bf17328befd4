/*
 * Maps each request type to the req_appstate value posted to the machine; any value outside the
 * three defined members throws SwitchExpressionException.
 */
namespace EmbMachineSDK.Core;

public static class MachineRequestTypeExtension
{
    public static string GetAppStateCode(this MachineRequestType type)
    {
        return type switch
        {
            MachineRequestType.DeviceName => "1",
            MachineRequestType.UploadPath => "2",
            MachineRequestType.SendData => "3",
            _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(type)
        };
    }
}
