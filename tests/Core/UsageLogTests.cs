/*
 * Checks LoggerManager's upload against a receiver started for each test. The receiver's URL is
 * passed through the USAGE_LOG_URL environment variable before a new user's profile is loaded, and
 * the receiver is stopped in Dispose.
 */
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
    public async Task NothingIsKeptOrUploadedWhenTheUserDoesNotAllowIt()
    {
        DataContext.Instance.UserProfile.AllowSendUsageInformation = false;
        LoggerManager.Instance.SendLogAsync();
        // Neither send is awaited, so a fixed one-second pause gives each one time to post before
        // the receiver's uploads are checked.
        await Task.Delay(1000);
        DataContext.Instance.UserProfile.AllowSendUsageInformation = true;
        LoggerManager.Instance.SendLog();
        await Task.Delay(1000);
        Assert.Empty(_receiver.Uploads);
    }
}
