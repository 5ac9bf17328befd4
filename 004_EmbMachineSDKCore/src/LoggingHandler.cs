/*
 * Passes each request to the inner handler unchanged and returns its response; the only added step
 * reads the response's Content property and discards it.
 */
namespace EmbMachineSDK.Core;

public class LoggingHandler(System.Net.Http.HttpMessageHandler innerHandler) : System.Net.Http.DelegatingHandler(innerHandler)
{
    protected override async System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> SendAsync(
        System.Net.Http.HttpRequestMessage request,
        System.Threading.CancellationToken cancellationToken)
    {
        // Call the original method to execute the request
        var response = await base.SendAsync(request, cancellationToken);

        _ = response.Content;

        return response;
    }
}
