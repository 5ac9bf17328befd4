using AndroidX.AppCompat.App;
using TelmeVo.android.Utils;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace TelmeVo.android.Views.Base;

/// <summary>
/// Base of the app's activities: the layout's toolbar (id toolbar) is the title bar, its navigation
/// button calls ClickTopBack, and other screens are started with their extras on the Intent.
/// </summary>
public class UICompatActivity : AppCompatActivity
{
    public Toolbar? AppTitleBar { get; private set; }

    private bool navigationEnable;

    /// <summary>
    /// Shows or hides the title bar's back button.
    /// </summary>
    public bool NavigationEnable
    {
        get => navigationEnable;
        set
        {
            navigationEnable = value;
            SupportActionBar?.SetDisplayHomeAsUpEnabled(value);
        }
    }

    public void SetCustomSupportActionBar(string title)
    {
        AppTitleBar = FindViewById<Toolbar>(Resource.Id.toolbar);
        if (AppTitleBar == null)
            return;
        AppTitleBar.Title = title;
        SetSupportActionBar(AppTitleBar);
        AppTitleBar.NavigationClick += (_, _) => ClickTopBack();
    }

    public virtual void ClickTopBack()
    {
        Finish();
    }

    public void PushActivity(Type activityType, Bundle? bundle = null)
    {
        StartActivity(CreateIntent(activityType, bundle));
    }

    public void PushActivityForResult(Type activityType, int requestCode, Bundle? bundle = null)
    {
        StartActivityForResult(CreateIntent(activityType, bundle), requestCode);
    }

    private Intent CreateIntent(Type activityType, Bundle? bundle)
    {
        var intent = new Intent(this, activityType);
        if (bundle != null)
            intent.PutExtras(bundle);
        return intent;
    }

    /// <summary>
    /// Offers to open the drawing that was left unsaved, when the auto-save kept one.
    /// </summary>
    public void ShowEditNotSaveAlert() => SaveAlertManager.ShowEditNotSaveAlert(this);
}
