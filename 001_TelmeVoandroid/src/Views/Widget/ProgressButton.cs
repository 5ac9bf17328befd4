using Android.Util;
using Google.Android.Material.ProgressIndicator;
using TelmeVo.Core;

namespace TelmeVo.android.Views.Widget;

/// <summary>
/// A button that runs ExecuteAction when tapped. While its work runs (StartAsync until CancelAsync) it
/// shows a progress indicator and a cancel button of its own, which calls CancelAction and stays
/// tappable when the button itself is disabled.
/// </summary>
public class ProgressButton : FrameLayout
{
    private TextView label = null!;
    private CircularProgressIndicator progress = null!;
    private TextView cancelButton = null!;

    public Action? ExecuteAction;
    public Action? CancelAction;

    public bool IsRunning { get; private set; }

    public string ExecuteText
    {
        get => label.Text ?? string.Empty;
        set => label.Text = value;
    }

    public ProgressButton(Context context) : base(context)
    {
        Initialize(context);
    }

    public ProgressButton(Context context, IAttributeSet? attrs) : base(context, attrs)
    {
        Initialize(context);
    }

    private void Initialize(Context context)
    {
        label = new TextView(context);
        progress = new CircularProgressIndicator(context) { Visibility = ViewStates.Gone };
        cancelButton = new TextView(context) { Text = I18N.CancelButton, Visibility = ViewStates.Gone };
        AddView(label);
        AddView(progress);
        AddView(cancelButton);
        cancelButton.Click += (_, _) => CancelAction?.Invoke();
        Click += (_, _) =>
        {
            if (!IsRunning)
                ExecuteAction?.Invoke();
        };
    }

    public Task StartAsync()
    {
        ShowRunning(true);
        return Task.CompletedTask;
    }

    public Task CancelAsync()
    {
        ShowRunning(false);
        return Task.CompletedTask;
    }

    private void ShowRunning(bool running)
    {
        IsRunning = running;
        label.IsHide(running);
        progress.IsHide(!running);
        cancelButton.IsHide(!running);
    }
}
