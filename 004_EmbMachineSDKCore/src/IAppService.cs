/*
 * Supplies the local IP address string that device search parses and matches to a network adapter.
 */
namespace EmbMachineSDK.Core;

public interface IAppService
{
    string GetIpAddress();
}
