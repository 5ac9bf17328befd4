/*
 * URL template; string.Format puts the machine's IP in place of {0}.
 */
namespace EmbMachineSDK.Core;

public class MachineEndpoint
{
    public const string HttpSewingCGIUrl = "https://{0}/sewing/sewing.cgi";
}
