using Newtonsoft.Json.Linq;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.Utils;
using UsageLog;
using Xunit;

namespace TelmeVo.Tests;

/// <summary>LoggerManager's counts and upload, against the stand-in receiver (USAGE_LOG_URL points the upload at it).</summary>
[Collection("Machine")]
public class UsageLogTests : IDisposable
{
    private readonly UsageLogReceiver _receiver = UsageLogReceiver.Start();

    public UsageLogTests()
    {
        CoreSetup.Ensure();
        Environment.SetEnvironmentVariable("USAGE_LOG_URL", _receiver.Url);
        DataContext.Instance.LoadDBWithUser(Guid.NewGuid().ToString("N"));
    }

    public void Dispose() => _receiver.Stop();

    [Fact]
    public async Task TheCountIsUploadedWhenTheUserAllowsIt()
    {
        DataContext.Instance.UserProfile.AllowSendUsageInformation = true;
        LoggerManager.Instance.SendLogAsync();
        for (var i = 0; i < 100 && _receiver.Uploads.Count == 0; i++) await Task.Delay(100);

        var upload = Assert.Single(_receiver.Uploads);
        var body = JObject.Parse(upload.Body);
        Assert.Equal((1, DataContext.Instance.UserProfile.UserUUID, "YOUR_APP_KEY"),
            ((int)body["common.count"], (string)body["common.terminal.clientId"], upload.AppKey));
    }

    [Fact]
    public async Task NothingIsKeptOrUploadedWhenTheUserDoesNotAllowIt()
    {
        DataContext.Instance.UserProfile.AllowSendUsageInformation = false;
        LoggerManager.Instance.SendLogAsync();
        await Task.Delay(1000);
        DataContext.Instance.UserProfile.AllowSendUsageInformation = true;
        LoggerManager.Instance.SendLog();
        await Task.Delay(1000);
        Assert.Empty(_receiver.Uploads);
    }
}
