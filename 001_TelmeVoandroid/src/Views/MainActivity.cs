/*
 * Launcher activity with a bottom navigation bar that switches between the My Creations and
 * Settings fragments. Both live in content_frame and are hidden or shown rather than replaced,
 * each found by a tag equal to its class name, while currentFragment tracks the visible one. If
 * the license isn't agreed, EULAActivity is opened and OnActivityResult finishes this activity
 * when it still isn't; log sending runs once the license is agreed. The status bar style follows
 * the selected tab.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using TelmeVo.Core;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.Utils;
using TelmeVo.Core.ViewModels;
using TelmeVo.android.Utils;
using TelmeVo.android.Views.Base;
using TelmeVo.android.Views.Main.Fragment;
using Google.Android.Material.BottomNavigation;
using AndroidX.AppCompat.App;
using Color = Android.Graphics.Color;

namespace TelmeVo.android.Views;

/// <summary>
/// The listed configuration changes don't recreate the activity; it keeps running with its
/// fragments.
/// </summary>
[Activity(ScreenOrientation = ScreenOrientation.Portrait,
    ConfigurationChanges = ConfigChanges.Mcc | ConfigChanges.Mnc | ConfigChanges.Locale | ConfigChanges.Keyboard |
                           ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenLayout |
                           ConfigChanges.UiMode | ConfigChanges.ScreenSize | ConfigChanges.LayoutDirection |
                           ConfigChanges.FontScale | ConfigChanges.FontWeightAdjustment,
    Exported = true, MainLauncher = true)]
public class MainActivity : BaseAppCompatActivity<MainViewModel>
{
    /// <summary>
    /// Request code matched in OnActivityResult to recognize the return from EULAActivity.
    /// </summary>
    private const int CloseUserLicenseActivityCode = 1002;
    private BottomNavigationView mainBottomView;
    private AndroidX.Fragment.App.Fragment currentFragment;
    private const string KEY_CURRENT_FRAGMENT = "currentFragment";
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        SetContentView(Resource.Layout.activity_main);

        // The window is not resized when the keyboard opens, and the keyboard starts hidden.
        Window?.SetSoftInputMode(SoftInput.AdjustNothing | SoftInput.StateHidden);
        SetStatusBarColor(true);
        mainBottomView = FindViewById<BottomNavigationView>(Resource.Id.main_nav);
        UpdateBottomTabTitle();
        mainBottomView.ItemSelected += (_, e) =>
        {
            ShowFragment(e.Item.ItemId);
        };

        var fragmentTransaction = SupportFragmentManager.BeginTransaction();
        // The first fragment is added only on a fresh start, at once, so that selecting its tab
        // finds it. After a restore, the fragment manager brings back the fragments it already
        // holds, and the one shown is found again by its saved tag.
        if (savedInstanceState == null ||
            string.IsNullOrEmpty(savedInstanceState.GetString(KEY_CURRENT_FRAGMENT)))
        {
            currentFragment = new MyCreationsFragment();
            fragmentTransaction.Add(Resource.Id.content_frame, currentFragment, typeof(MyCreationsFragment).Name)
                .Show(currentFragment).CommitNow();
            mainBottomView.SelectedItemId = Resource.Id.nav_my_creations;
            this.ShowEditNotSaveAlert();
        }
        else
        {
            currentFragment = SupportFragmentManager.FindFragmentByTag(savedInstanceState.GetString(KEY_CURRENT_FRAGMENT));
        }

        if (!ViewModel.IsAgreeUserLicense)
        {
            // Opened for a result; OnActivityResult checks the stored agreement when it returns.
            this.PushActivityForResult(typeof(EULAActivity), CloseUserLicenseActivityCode);
        }
        else if (savedInstanceState == null)
        {
            // When already agreed, logs are sent only on a fresh start, not after a restore.
            LoggerManager.Instance.SendLogAsync();
        }
    }

    private void UpdateBottomTabTitle()
    {
        var menu = mainBottomView.Menu;
        menu.FindItem(Resource.Id.nav_my_creations).SetTitle(I18N.MyCreationTitle);
        menu.FindItem(Resource.Id.nav_setting).SetTitle(I18N.SettingTitle);
    }

    private void SetStatusBarColor(bool isSetColor)
    {
#pragma warning disable CA1416
        // Below API 23 the window is left untouched; from 23 up the navigation bar is white and
        // the status bar is drawn by the app.
        if ((int)Build.VERSION.SdkInt >= 23)
        {
            Window?.ClearFlags(WindowManagerFlags.TranslucentStatus);
            Window?.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window?.SetNavigationBarColor(Color.White);
            // True, used for My Creations, gives a transparent status bar over the
            // status_background drawable; false, used for Settings, gives primary_dark.
            if (isSetColor)
            {
                Window?.SetStatusBarColor(Color.Transparent);
                Window?.SetBackgroundDrawableResource(Resource.Drawable.status_background);
                return;
            }

            Window?.SetStatusBarColor(Resources.GetColor(Resource.Color.primary_dark));
        }
#pragma warning restore CA1416
    }

    private void ShowFragment(int id)
    {
        var transaction = SupportFragmentManager.BeginTransaction();
        // The visible fragment is hidden first; the chosen one is then reused if the manager holds
        // it by tag, or newly created.
        transaction.Hide(currentFragment);
        switch (id)
        {
            case Resource.Id.nav_my_creations:
                currentFragment = SupportFragmentManager.FindFragmentByTag(typeof(MyCreationsFragment).Name) is MyCreationsFragment fragment
                    ? fragment
                    : new MyCreationsFragment();
                SetStatusBarColor(true);
                break;
            case Resource.Id.nav_setting:
                currentFragment = SupportFragmentManager.FindFragmentByTag(typeof(SettingsFragment).Name) is SettingsFragment settingFragment
                    ? settingFragment
                    : new SettingsFragment();
                SetStatusBarColor(false);
                break;
        }

        // A newly created fragment is added under its class name rather than shown, since the
        // manager doesn't hold it yet.
        if (SupportFragmentManager.FindFragmentByTag(currentFragment.GetType().Name) == null)
        {
            transaction.Add(Resource.Id.content_frame, currentFragment, currentFragment.GetType().Name);
        }
        else
        {
            transaction.Show(currentFragment);
        }

        // Commit is asynchronous, unlike the CommitNow used in OnCreate.
        transaction.Commit();
    }

    public override void OnBackPressed()
    {
        // A fragment implementing IBackPressedListener takes the back press entirely; otherwise
        // the default behaviour applies.
        if (currentFragment != null && currentFragment is IBackPressedListener listener)
        {
            listener.OnBackPressed();
        }
        else
        {
            base.OnBackPressed();
        }
    }

    protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent? data)
    {
        base.OnActivityResult(requestCode, resultCode, data);
        // The agreement is read from DataContext's user profile; if it is still false when
        // EULAActivity returns, this activity finishes.
        if (requestCode == CloseUserLicenseActivityCode && !DataContext.Instance.UserProfile.AgreeUserLicense)
        {
            Finish();
            return;
        }

        if (requestCode == CloseUserLicenseActivityCode)
        {
            LoggerManager.Instance.SendLogAsync();
        }
    }

    protected override void OnSaveInstanceState(Bundle outState)
    {
        // The saved class name is the shown fragment's tag. OnCreate uses it to skip creating a
        // duplicate and to find that fragment again.
        outState.PutString(KEY_CURRENT_FRAGMENT, currentFragment?.Class?.SimpleName??"");
        base.OnSaveInstanceState(outState);
    }
}
