/*
 * Fills the screen's labels from I18N and AppInfo.VersionString, then wires each row. The licence
 * row pushes a LicenseFragment into the container, and the agreement and privacy rows open
 * dialogs. The consent switch writes its state into DataContext's user profile and saves it. Back
 * handling depends on the fragment back stack that the licence row fills.
 */
using Android.App;
using Android.Content.PM;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Dialog;
using Microsoft.Maui.ApplicationModel;
using TelmeVo.android.Views.Base;
using TelmeVo.android.Views.SettingInfomation;
using TelmeVo.Core;
using TelmeVo.Core.Models.DataBase;

namespace TelmeVo.android.Views;

/// <summary>
/// Version, licences, licence agreement, privacy policy and the data-collection consent, which is
/// saved in the user profile when switched.
/// </summary>
[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
public class InformationActivity : UICompatActivity
{
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        SetContentView(Resource.Layout.activity_information);
        SetCustomSupportActionBar(I18N.InformationTitle);
        NavigationEnable = true;

        FindViewById<TextView>(Resource.Id.information_version_name)!.Text = I18N.VersionTitle;
        FindViewById<TextView>(Resource.Id.information_version_value)!.Text = AppInfo.VersionString;
        FindViewById<TextView>(Resource.Id.information_license_name)!.Text = I18N.LicenseTitle;
        FindViewById<TextView>(Resource.Id.information_eula_name)!.Text = I18N.EULAButton;
        FindViewById<TextView>(Resource.Id.information_privacy_policy_name)!.Text = I18N.PrivacyPolicy;
        FindViewById<TextView>(Resource.Id.information_collect_data_name)!.Text = I18N.CollectDataTitle;
        FindViewById<TextView>(Resource.Id.information_company)!.Text = I18N.Company;
        FindViewById<TextView>(Resource.Id.information_copyright)!.Text = I18N.Copyright;

        FindViewById<LinearLayout>(Resource.Id.information_license_linear)!.Click += (_, _) =>
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.container, new LicenseFragment()).AddToBackStack(null).Commit();
        FindViewById<LinearLayout>(Resource.Id.information_eula_linear)!.Click += (_, _) =>
            this.ShowConfirmDialog(I18N.EULAContentTitle, I18N.EULAContentMessage, null, I18N.OKButton, "");
        FindViewById<LinearLayout>(Resource.Id.information_privacy_policy_linear)!.Click += (_, _) =>
        {
            var text = new TextView(this);
            // The privacy text is set through EULAActivity's helper, so both screens fill the view
            // the same way.
            EULAActivity.SetPrivacyPolicyText(text);
            // The positive button's handler is empty; pressing the button only closes the dialog.
            new MaterialAlertDialogBuilder(this).SetTitle(I18N.PrivacyPolicyHead)!.SetView(text)!.SetPositiveButton(I18N.OKButton, (_, _) => { })!.Show();
        };

        var collectSwitch = FindViewById<SwitchCompat>(Resource.Id.information_collect_data_switch)!;
        // The switch is set before its handler is attached, so the initial state is not written
        // back to the profile.
        collectSwitch.Checked = DataContext.Instance.UserProfile.AllowSendUsageInformation;
        collectSwitch.CheckedChange += (_, e) =>
        {
            DataContext.Instance.UserProfile.AllowSendUsageInformation = e.IsChecked;
            // The profile is saved on each change, so the choice holds however the screen is left.
            DataContext.Instance.SaveUserProfile();
        };
    }

    /// <summary>
    /// The title bar's back button closes the licence page first, like the device's back button.
    /// </summary>
    public override void ClickTopBack() => OnBackPressed();
}
