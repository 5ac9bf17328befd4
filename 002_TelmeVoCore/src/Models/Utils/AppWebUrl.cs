/*
 * Keeps the fixed web and mail addresses for the privacy-policy pages and the support page as
 * compile-time constants. Because they are const, their values are copied into each calling
 * assembly when it is compiled.
 */
using TelmeVo.Resource;

namespace TelmeVo.Core.Models.Utils;

public class AppWebUrl
{
    /// <summary>
    /// プライバシーポリシーの格納されたリンク1
    /// </summary>
    public const string PrivacyPolicyLink1 = @"https://www.google.com/policies/privacy/partners";

    /// <summary>
    /// プライバシーポリシーの格納されたリンク2
    /// </summary>
    public const string PrivacyPolicyLink2 = "https://www.vendor.example/company/privacy_overseas.html";

    /// <summary>
    /// プライバシーポリシーの格納されたリンク3
    /// </summary>
    public const string PrivacyPolicyLink3 = "https://www.vendor.example/company/privacy_3rdpart.html";

    /// <summary>
    /// プライバシーポリシーの格納されたリンク4
    /// </summary>
    public const string PrivacyPolicyLink4 = "https://www.vendor.example/company/privacy_child.html";

    /// <summary>
    /// プライバシーポリシーの格納されたリンク5
    /// </summary>
    public const string PrivacyPolicyLink5 = "https://www.vendor.example/company/contact.html";

    /// <summary>
    /// プライバシーポリシーの格納されたメール
    /// </summary>
    public const string PrivacyPolicyLink6 = "mailto:privacy@vendor.example";

    /// <summary>
    /// Support page opened from the settings screen; unlike the other links, it has no summary.
    /// </summary>
    public const string SettingSupport = "https://www.vendor.example/project/thankyoupage/ph.html";
}
