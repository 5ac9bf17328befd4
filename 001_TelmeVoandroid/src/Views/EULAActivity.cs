/*
 * Every text comes from I18N, and the data check box starts at the profile's stored choice. The
 * profile is written only when the agree button is pressed. The privacy text is one spannable
 * string whose link ranges are computed from the same texts it joins, and LinkSpan opens a range's
 * address in whichever app handles a view intent.
 */
using Android.App;
using Android.Content.PM;
using Android.Text;
using Android.Text.Style;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Button;
using TelmeVo.android.Views.Base;
using TelmeVo.Core;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.Utils;

namespace TelmeVo.android.Views;

/// <summary>
/// The licence agreement shown until the user accepts it. Accepting saves the acceptance and the
/// data-collection consent in the user profile and returns Ok; leaving without accepting returns
/// Canceled, and MainActivity then closes the app.
/// </summary>
[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
public class EULAActivity : UICompatActivity
{
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        SetContentView(Resource.Layout.activity_eula);
        SetCustomSupportActionBar(I18N.EULATitle);

        FindViewById<TextView>(Resource.Id.eula_import_title)!.Text = I18N.EULAImportTitle;
        FindViewById<TextView>(Resource.Id.eula_import_message)!.Text = I18N.EULAImportMessage;
        FindViewById<TextView>(Resource.Id.eula_content_title)!.Text = I18N.EULAContentTitle;
        FindViewById<TextView>(Resource.Id.eula_content_message)!.Text = I18N.EULAContentMessage;
        FindViewById<TextView>(Resource.Id.collect_data_head)!.Text = I18N.CollectDataHead;
        FindViewById<TextView>(Resource.Id.collect_data_message)!.Text = I18N.CollectDataMessage;
        SetPrivacyPolicyText(FindViewById<TextView>(Resource.Id.privacy_policy_text)!);

        // The profile is read once; the click handler changes this same object before
        // SaveUserProfile stores it.
        var profile = DataContext.Instance.UserProfile;
        var sendDataCheck = FindViewById<AppCompatCheckBox>(Resource.Id.agree_send_data_check)!;
        sendDataCheck.Text = I18N.AgreeSendDataMessage;
        sendDataCheck.Checked = profile.AllowSendUsageInformation;

        var agreeButton = FindViewById<MaterialButton>(Resource.Id.agree_eula_button)!;
        agreeButton.Text = I18N.AgreeEULAButton;
        agreeButton.Click += (_, _) =>
        {
            profile.AgreeUserLicense = true;
            profile.AllowSendUsageInformation = sendDataCheck.Checked;
            DataContext.Instance.SaveUserProfile();
            // The result is set before Finish so that it reaches the activity that started this
            // one.
            SetResult(Result.Ok);
            Finish();
        };
    }

    /// <summary>
    /// The privacy text: the content followed by the six link texts, each on a line of its own and
    /// opening the privacy address of the same number.
    /// </summary>
    internal static void SetPrivacyPolicyText(TextView textView)
    {
        (string Text, string Url)[] links =
        [
            (I18N.PrivacyPolicyLinkText1, AppWebUrl.PrivacyPolicyLink1),
            (I18N.PrivacyPolicyLinkText2, AppWebUrl.PrivacyPolicyLink2),
            (I18N.PrivacyPolicyLinkText3, AppWebUrl.PrivacyPolicyLink3),
            (I18N.PrivacyPolicyLinkText4, AppWebUrl.PrivacyPolicyLink4),
            (I18N.PrivacyPolicyLinkText5, AppWebUrl.PrivacyPolicyLink5),
            (I18N.PrivacyPolicyLinkText6, AppWebUrl.PrivacyPolicyLink6),
        ];
        // The trailing newline ends the content, so the first link starts on its own line at
        // content.Length.
        var content = I18N.PrivacyPolicyContent + "\n";
        var text = new SpannableString(content + string.Join("\n", links.Select(l => l.Text)));
        var start = content.Length;
        foreach (var link in links)
        {
            // ExclusiveExclusive keeps text inserted at either edge out of the link.
            text.SetSpan(new LinkSpan(link.Url), start, start + link.Text.Length, SpanTypes.ExclusiveExclusive);
            // Join puts one newline after every link but the last, hence the +1. Example: content
            // length 100 and link texts of 5 and 7 characters give the ranges 100–105 and 106–113.
            start += link.Text.Length + 1;
        }
        textView.SetText(text, TextView.BufferType.Spannable);
        // Without LinkMovementMethod the TextView ignores taps on the ClickableSpans.
        textView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
    }

    private class LinkSpan(string url) : ClickableSpan
    {
        public override void OnClick(View widget)
        {
            widget.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
        }
    }
}
