/*
 * Talks to the machine's sewing CGI endpoint over HTTPS, building a fresh HttpClient through
 * LoggingHandler for every call. The two queries share PostDataToSewingCGI. It posts form fields
 * and turns any failure or cancellation into an empty string, which the decoders then map to "" or
 * null. Send builds a multipart body by hand around the file bytes, checks the reported free space
 * first, and maps the outcome to a CommunicateError. Send needs the UploadInfo that
 * GetUploadFileUrl decodes, because its size check reads it.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EmbMachineSDK.Core;

internal static class DeviceHttpService
{
    /// <summary>
    /// 1. Acquire machine Name
    /// </summary>
    /// <param name="ip"></param>
    /// <returns></returns>
    public static async Task<string> GetMachineName(string ip)
    {
        // A failed post gives an empty name, because DecodeMachineName maps an empty body to "".
        var xmlBody = await PostDataToSewingCGI(ip, MachineRequestType.DeviceName);

        var machineName = MachineResponseDecoder.DecodeMachineName(xmlBody);
        return machineName;
    }

    /// <summary>
    /// 2. Acquire upload file URL and info
    /// </summary>
    /// <param name="ip"></param>
    /// <returns></returns>
    public static async Task<UploadInfo?> GetUploadFileUrl(string ip, System.Threading.CancellationTokenSource cancellationTokenSource)
    {
        // A failure or cancellation gives null rather than an exception, but a non-numeric size in
        // a received body still throws from the decoder.
        var xmlBody = await PostDataToSewingCGI(ip, MachineRequestType.UploadPath, cancellationTokenSource);

        return MachineResponseDecoder.DecodeSendFileInfo(xmlBody);
    }

    /// <summary>
    /// Send data to machine use FormData
    /// </summary>
    /// <param name="ip"></param>
    /// <param name="fileName"></param>
    /// <param name="data"></param>
    /// <param name="info"></param>
    /// <param name="cancellationTokenSource"></param>
    /// <returns></returns>
    public static async Task<CommunicateError> Send(string ip, string fileName, byte[] data, UploadInfo info, System.Threading.CancellationTokenSource cancellationTokenSource = null)
    {
        var url = string.Format(MachineEndpoint.HttpSewingCGIUrl, ip);

        // This check runs before any network work, and a file exactly equal to FreeSize is
        // allowed; for example, FreeSize 1000 with 1200 bytes returns EmbFileSizeTooLarge at once.
        if (info.FreeSize < data.Length)
        {
            return CommunicateError.EmbFileSizeTooLarge;
        }

        // Use HttpClient
        var client = CreateHttpClient();
        // true selects the Keep-Alive connection header for the upload.
        TryAddHeaders(client, true);

        // Construct HTTP Request
        var request = new HttpRequestMessage(HttpMethod.Post, url);

        request.Headers.Add("Cache-Control", "no-cache");
        request.Headers.Add("Accept-Language", "1033");
        request.Headers.Add("Accept-Encoding", "gzip,deflate");
        request.Headers.Add("Connection", "Keep-Alive");

        // FormData
        var boundary = "---------------------------7e11408607e8";
        // Each delimiter line is the header boundary preceded by two hyphens, and the closing one
        // also ends with two hyphens, so these strings must stay in step with boundary.
        var boundaryStart = "-----------------------------7e11408607e8\r\n";
        var boundaryEnd = "-----------------------------7e11408607e8--\r\n";

        var postData = new StringBuilder();
        {   // 1. Set post data1 to string builder, define request params
            postData.Append(boundaryStart);
            // The first part carries the same fields that PostDataToSewingCGI sends, with app
            // state 3, the code GetAppStateCode gives SendData.
            postData.Append("Content-Disposition:form-data;name=\"req_parameter\";filename=\"req_parameter\"\r\n");
            postData.Append("Content-Type:application/x-www-form-urlencoded\r\n\r\n");
            postData.Append("req_sessionid=0&req_appid=23&req_appver=100&req_appstate=3\r\n");

            // 2. Set post data2 to string builder, define request file
            postData.Append(boundaryStart);
            // fileName is inserted as-is into the part header; the raw file bytes follow the blank
            // line ended by the next Content-Type line.
            postData.Append("Content-Disposition:form-data;name=\"myfile\";filename=\"" + fileName + "\"\r\n");
            postData.Append("Content-Type:application/octet-stream\r\n\r\n");
        }

        var postData2 = new StringBuilder();
        // This CRLF ends the file bytes before the closing delimiter.
        postData2.Append("\r\n");
        postData2.Append(boundaryEnd);

        // 3. Concat 2 post date
        var postDateBytes = new List<byte>();
        // The text parts are UTF-8 encoded, so a non-ASCII fileName takes several bytes in the
        // header.
        postDateBytes.AddRange(System.Text.Encoding.UTF8.GetBytes(postData.ToString()));
        postDateBytes.AddRange(data);
        postDateBytes.AddRange(System.Text.Encoding.UTF8.GetBytes(postData2.ToString()));

        // 4. Include post date to the request
        var byteArrayContent = new ByteArrayContent(postDateBytes.ToArray());
        // TryAddWithoutValidation sets the header value as written, so the boundary parameter
        // reaches the machine unchanged.
        byteArrayContent.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data;boundary=" + boundary);

        request.Content = byteArrayContent;

        // Send request
        try
        {
            // An already-canceled source returns Canceled without contacting the machine.
            if (cancellationTokenSource?.IsCancellationRequested ?? false)
            {
                return CommunicateError.Canceled;
            }
            
            // Any success status counts as sent; every other status gives SendFail.
            var response = await client.SendAsync(request, cancellationTokenSource?.Token ?? CancellationToken.None);

            return response.IsSuccessStatusCode ? CommunicateError.None : CommunicateError.SendFail;
        }
        catch (System.Exception)
        {
            // After an exception, checking the source tells a user cancellation apart from a
            // timeout or network error, which both give SendFail.
            if (cancellationTokenSource?.IsCancellationRequested ?? false)
            {
                return CommunicateError.Canceled;
            }

            return CommunicateError.SendFail;
        }
    }

    /// <summary>
    /// Create HttpClient
    /// </summary>
    /// <returns></returns>
    private static HttpClient CreateHttpClient()
    {
        var httpClientHandler = new HttpClientHandler()
        {
            AllowAutoRedirect = false,
            AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
            UseProxy = false,
        };

        httpClientHandler.ServerCertificateCustomValidationCallback += (sender, certificate, chain, errors) =>
        {
            return true;
        };

        // Requests pass through LoggingHandler first, then the configured HttpClientHandler.
        var logger = new LoggingHandler(httpClientHandler);

        var client = new HttpClient(logger);
        // The three-minute limit applies to each request from this client; exceeding it throws,
        // and both callers report that as a failure.
        client.Timeout = System.TimeSpan.FromMinutes(3);

        return client;
    }

    /// <summary>
    /// Replace the client's default headers with the values the machine expects.
    /// </summary>
    /// <param name="client"></param>
    /// <param name="isSend"></param>
    private static void TryAddHeaders(HttpClient client, bool isSend)
    {
        // Each header is removed before it is added, so calling this twice on one client never
        // leaves duplicate values.
        client.DefaultRequestHeaders.Remove("Accept-Language");
        client.DefaultRequestHeaders.TryAddWithoutValidation("Accept-Language", "1033");

        client.DefaultRequestHeaders.Remove("Accept-Encoding");
        client.DefaultRequestHeaders.TryAddWithoutValidation("Accept-Encoding", "gzip,deflate");

        client.DefaultRequestHeaders.Remove("Cache-Control");
        client.DefaultRequestHeaders.TryAddWithoutValidation("Cache-Control", "no-cache");

        client.DefaultRequestHeaders.Remove("Connection");
        // Queries ask the machine to close the connection; uploads keep it alive.
        client.DefaultRequestHeaders.TryAddWithoutValidation("Connection", isSend ? "Keep-Alive" : "close");
    }

    private static async Task<string> PostDataToSewingCGI(string ip, MachineRequestType type, System.Threading.CancellationTokenSource cancellationTokenSource = null)
    {
        var url = string.Format(MachineEndpoint.HttpSewingCGIUrl, ip);

        // req_appstate comes from the request type; for example, DeviceName sends "1" and
        // UploadPath sends "2".
        var universalRequest = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            { "req_sessionid", "0" },
            { "req_appid", "23" },
            { "req_appver", "100" },
            { "req_appstate", type.GetAppStateCode() },
        });

        // Cancellation before sending returns an empty body, the same as a failure, so callers
        // cannot tell the two apart.
        if (cancellationTokenSource?.IsCancellationRequested ?? false)
        {
            return "";
        }
        
        var client = CreateHttpClient();
        TryAddHeaders(client, false);

        try
        {
            var response = await client.PostAsync(url, universalRequest, cancellationTokenSource?.Token ?? CancellationToken.None);

            // Only an exact 200 OK is read; any other status, even another 2xx, gives an empty
            // string.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return "";
            }

            return await response.Content.ReadAsStringAsync();
        }
        catch (System.Exception)
        {
            // Network errors, timeouts and cancellation during the post all end as an empty
            // string.
            return "";
        }
    }
}
