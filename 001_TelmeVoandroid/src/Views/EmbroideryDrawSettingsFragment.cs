/*
 * Takes the seek bar's range from the view model, then shows the stored value through InitData.
 * Only moves made by the user write back to the view model and the label, so setting Progress in
 * code does not feed back.
 */
using AndroidX.AppCompat.Widget;
using TelmeVo.android.Views.Base;
using TelmeVo.Core.ViewModels;

namespace TelmeVo.android.Views;

/// <summary>
/// The pen settings panel of the editor: the pen-line correction, applied to the canvas as it is
/// moved; the close button calls DidClose.
/// </summary>
public class EmbroideryDrawSettingsFragment : BaseFragment<EmbroideryDrawSettingsViewModel>
{
    private AppCompatSeekBar? correctionSeekBar;
    private TextView? correctionValue;

    public Action? DidClose;

    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        return inflater.Inflate(Resource.Layout.fragment_embroidery_draw_settings, container, false);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        correctionValue = view.FindViewById<TextView>(Resource.Id.pen_line_correction_value);
        correctionSeekBar = view.FindViewById<AppCompatSeekBar>(Resource.Id.pen_line_correction_seekbar)!;
        // A stored value outside this range is clamped by the seek bar, while the label still
        // shows the stored number.
        correctionSeekBar.Min = ViewModel.MinPenLineCorrection;
        correctionSeekBar.Max = ViewModel.MaxPenLineCorrection;
        correctionSeekBar.ProgressChanged += (_, e) =>
        {
            // Progress set by InitData arrives with FromUser false and is ignored, so a value that
            // was just read is not stored again.
            if (!e.FromUser)
                return;
            ViewModel.CurrentPenLineCorrection = e.Progress;
            correctionValue!.Text = e.Progress.ToString();
        };
        view.FindViewById<AppCompatImageButton>(Resource.Id.pen_setting_close_btn)!.Click += (_, _) => DidClose?.Invoke();
        InitData();
    }

    /// <summary>
    /// Shows the stored correction.
    /// </summary>
    public void InitData()
    {
        // Before the view exists the fields are null and nothing happens; the values are shown
        // once OnViewCreated has found the views.
        if (correctionSeekBar == null || correctionValue == null)
            return;
        correctionSeekBar.Progress = ViewModel.CurrentPenLineCorrection;
        correctionValue.Text = ViewModel.CurrentPenLineCorrection.ToString();
    }
}
