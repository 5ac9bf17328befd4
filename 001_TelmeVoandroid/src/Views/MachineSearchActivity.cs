/*
 * Portrait-only activity that sets its content layout, colours the status bar, and hosts
 * MachineSearchFragment in the container view.
 */
using Android.App;
using Android.Content.PM;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using TelmeVo.android.Utils;

namespace TelmeVo.android.Views;

[Activity(ScreenOrientation = ScreenOrientation.Portrait,
    ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.UiMode | ConfigChanges.LayoutDirection)]
public class MachineSearchActivity : AppCompatActivity
{
    protected override void OnCreate(Android.OS.Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        SetContentView(Resource.Layout.activity_machine_search);
        //背景色+狀態列深色
        this.SetStatusBarEditColor(Resource.Color.primary_dark);
        // CommitNow attaches the fragment synchronously, so it is in place before OnCreate
        // returns.
        SupportFragmentManager.BeginTransaction().Replace(Resource.Id.container, new MachineSearchFragment()).CommitNow();
    }
}
