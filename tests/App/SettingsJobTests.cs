using TelmeVo.Core;
using TelmeVo.Core.Models.Utils;
using TelmeVo.Resource;
using Xunit;

namespace TelmeVo.Tests.App;

/// <summary>Settings as a user reaches them on the device: bottom navigation, then machine search, support and Information.</summary>
public class SettingsJobTests
{
    private const string ToMachineSearch = "menu nav_setting\ntap settings_machine_linear\nwait \"Sewing Room\"\nscreen\n";

    [Fact]
    public async Task Job11_MachineSearchListsTheMachinesFoundAndTheOneSelectedStaysSelectedAtTheNextStart()
    {
        using var nothing = new DeviceRun();
        var empty = Task.Run(() => nothing.Run("tap agree_eula_button\nmenu nav_setting\ntap settings_machine_linear\nwait 30000\nscreen\n", "--no-machine"));

        using var device = new DeviceRun();
        var found = device.Run("tap agree_eula_button\n" + ToMachineSearch + "choose searchMachineList \"Sewing Room\"\n", "--machine", "Sewing Room");
        Assert.Contains("toolbar Toolbar \"Machine search\"", found);
        Assert.Contains("title TextView \"Sewing Room\"\n            detail TextView \"02005E000001\"\n> choose", found);
        Assert.EndsWith("= activity MainActivity\n", found);
        Assert.Contains("detail TextView \"02005E000001\"\n          selected_icon AppCompatImageView\n", device.Run(ToMachineSearch, "--machine", "Sewing Room"));

        var none = await empty;
        Assert.Contains($"messageText TextView \"{I18N.NoSearchMachineMassage}\"", none);
        Assert.DoesNotContain("searchMachineList", none);
    }

    [Fact]
    public void Job12_SettingsOpenTheSupportPageAndInformationWhereTurningTheConsentOffStopsTheUsageLogs()
    {
        using var device = new DeviceRun();
        var output = device.Run($"""
            tap agree_send_data_check
            tap agree_eula_button
            uploads 1
            menu nav_setting
            tap settings_support_linear
            intents
            tap settings_information_linear
            tap information_license_linear
            screen
            nav
            tap information_eula_linear
            screen
            answer positive
            tap information_privacy_policy_linear
            screen
            tap "{I18N.PrivacyPolicyLinkText5}"
            intents
            answer positive
            tap information_collect_data_switch
            nav

            """);
        Assert.Contains("upload: ", output);
        Assert.Contains($"> intents\nintent: android.intent.action.VIEW {AppWebUrl.SettingSupport}\n", output);
        Assert.Contains("information_version_value TextView \"1.0\"", output);
        Assert.Contains("multi_license_content TextView \"" + ResourcesLoader.GetString("license.txt")[..30], output);
        Assert.Contains("android:message TextView \"" + I18N.EULAContentMessage[..30], output);
        Assert.Contains($"android:title TextView \"{I18N.PrivacyPolicyHead}\"", output);
        Assert.Contains($"    link \"{I18N.PrivacyPolicyLinkText6}\"\n  android:button1", output);
        Assert.Contains($"> intents\nintent: android.intent.action.VIEW {AppWebUrl.PrivacyPolicyLink5}\n", output);
        Assert.EndsWith("> nav\n= activity MainActivity\n", output);

        var next = device.Run("wait 1000\nuploads\nmenu nav_setting\ntap settings_information_linear\nscreen\n");
        Assert.DoesNotContain("upload:", next);
        Assert.Contains("information_collect_data_switch SwitchCompat \"\" unchecked", next);
    }
}
