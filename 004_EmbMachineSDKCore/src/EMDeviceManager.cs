/*
 * Public entry point, reached through the shared Instance, that forwards to the search and HTTP
 * services. Search wraps each discovered machine so that its device name is fetched over HTTP
 * before the caller's callback runs. It also races discovery against its own timer. The file-path
 * Send overload is static and reads the whole file into memory before uploading.
 */
using System;
using System.Threading.Tasks;

namespace EmbMachineSDK.Core;

public class EMDeviceManager
{
    private static readonly EMDeviceManager instance = new();

    // ##################################################### Singleton =====================================================

    public static EMDeviceManager Instance
    {
        get { return instance; }
    }

    public Task<bool> Search(Action<MachineInfo> callback, int timeoutMS = 30000)
    {
        return Task.Run(async () =>
        {
            // The timer completes with true, so a search still running at timeoutMS reports true,
            // and a search that finishes first reports its own result.
            var timeoutTask = Task.Delay(timeoutMS).ContinueWith(_ => true);
            
            // The async lambda is passed as an Action, so discovery does not wait for the name
            // lookup. Callbacks can arrive after the returned task has finished, and a failed
            // lookup leaves DeviceName empty.
            var searchTask = DeviceSearchService.Start(async info =>
            {
                info.DeviceName = await DeviceHttpService.GetMachineName(info.IpAddress);
                callback?.Invoke(info);
            }, timeoutMS);

            var completedTask = await Task.WhenAny(searchTask, timeoutTask);
            return completedTask.Result;
        });
    }

    public Task<UploadInfo?> GetUploadFileUrl(string ip, System.Threading.CancellationTokenSource cancellationTokenSource = null)
    {
        return DeviceHttpService.GetUploadFileUrl(ip, cancellationTokenSource);
    }

    public Task<CommunicateError> Send(string ip, string fileName, byte[] data, UploadInfo info, System.Threading.CancellationTokenSource cancellationTokenSource = null)
    {
        return DeviceHttpService.Send(ip, fileName, data, info, cancellationTokenSource);
    }

    public static Task<CommunicateError> Send(string ip, string filePath, UploadInfo info, System.Threading.CancellationTokenSource cancellationTokenSource = null)
    {
        return Task.Run(async () =>
        {
            // Read file from file path use File
            var fileName = System.IO.Path.GetFileName(filePath);
            // Read errors are not caught, so they fault the returned task instead of becoming a
            // CommunicateError.
            var data = System.IO.File.ReadAllBytes(filePath);

            return await DeviceHttpService.Send(ip, fileName, data, info, cancellationTokenSource);
        });
    }
}
