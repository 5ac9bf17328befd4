/*
 * Plays a stitch-by-stitch simulation of an embroidery design on a GLSurfaceView through
 * VideoMaker and can hand the design on to the upload preview screen. Callers store the pattern,
 * PESX and DST data in static properties before starting the activity; OnCreate moves them into
 * the view model and clears them. VideoMaker reports status and frame positions through a
 * callback. These feed the view model, and OnPropertyChanged turns them into seek bar moves and
 * start or stop calls. A background loop asks for a redraw every 50 ms while playing, until the
 * view model's CreateVideoToken is cancelled.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Opengl;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using TelmeVo.android.Utils;
using TelmeVo.android.Views.Base;
using TelmeVo.android.Views.Widget;
using TelmeVo.Core;
using TelmeVo.Core.Models.Patterns;
using TelmeVo.Core.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using static TelmeVo.Core.ViewModels.StitchSimulatorViewModel;

namespace TelmeVo.android.Views.Activitys;

[Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale | Android.Content.PM.ConfigChanges.UiMode | Android.Content.PM.ConfigChanges.LayoutDirection, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
public class StitchSimulatorActivity : BaseAppCompatActivity<StitchSimulatorViewModel>
{
    public const string AspectRatioKey = "AspectRatioKey";
    public const string PesxKey = "PesxKey";
    public const string EmbNameKey = "EmbNameKey";

    /// <summary>
    /// Passed to VideoMaker as its frame rate: 20 frames a second, the 50 ms pace of the playback
    /// loop in OnCreate (not a margin, despite the name).
    /// </summary>
    private const int VideoMargin = 20;

    /// <summary>
    /// These statics hold data until the next OnCreate reads them, so the setters must be called
    /// before the activity starts.
    /// </summary>
    public static string PesxResource { get; private set; } = string.Empty;
    public static string DstResource { get; private set; } = string.Empty;
    public static Pattern? PatternResource { get; private set; } = null;

    VideoMaker? render;
    GLSurfaceView? surfaceView;
    AppCompatSeekBar? seekBar;
    AppCompatImageButton? playButton;
    TextView? transferTev;
    RelativeLayout? videoLoadingRelativeLayout;
    float aspectRatio = 1.0f;

    public static void SetPesxResource(string pesx)
    {
        PesxResource = pesx;
    }

    public static void SetDstResource(string dst)
    {
        DstResource = dst;
    }

    public static void SetPatternResource(Pattern pattern)
    {
        PatternResource = pattern;
    }

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        SetContentView(Resource.Layout.activity_stitch_simu);
        StatusBarUtil.SetStatusBarEditColor(this, Resource.Color.background_app_top);

        // The ratio is used as height divided by width when the surface is sized in InitView. A
        // missing extra, or a missing intent, gives a square surface.
        aspectRatio = Intent?.GetFloatExtra(AspectRatioKey, 1.0f) ?? 1.0f;

        ViewModel.Pesx = PesxResource;
        ViewModel.Dst = DstResource;
        ViewModel.PatternData = PatternResource;

        // Cleared after copying so a later launch without fresh data does not pick up this design.
        PesxResource = string.Empty;
        DstResource = string.Empty;
        PatternResource = null;

        // The renderer must exist before InitView, because InitView attaches it to the surface and
        // takes the seek bar maximum from its FrameCount.
        render = new VideoMaker(ViewModel.VideoMaxHeight, ViewModel.VideoMaxWidth, ViewModel.MaxFrameCount, ViewModel.OutVideoFilePath, VideoMargin,
            ViewModel.CreateVideoToken.Token, GetFrames, updateProgress: (progress, createMp4Complete) =>
            {
                // A non-null status is a video-creation report. Once the status is Failed, later
                // reports do not overwrite it.
                if (createMp4Complete != null)
                {
                    if (ViewModel.CreateMP4Status != CreateMP4Status.Failed)
                    {
                        ViewModel.CreateMP4Status = createMp4Complete;
                    }
                }
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (createMp4Complete == null)
                    {
                        // Only position updates, which have a null status, move the seek bar. A
                        // position of 0 also turns playback off, which resets the play button
                        // through OnPropertyChanged.
                        if (progress == 0)
                        {
                            ViewModel.Playing = false;
                        }
                        ViewModel.CurrentPosition = progress;
                    }
                });
            });
        InitView();
        // The status is set to Processing before CreateMp4 is called, so any report from the
        // renderer's callback comes after it.
        ViewModel.CreateMP4Status = CreateMP4Status.Processing;
        render.CreateMp4();

        Task.Run(() =>
        {
            while (!ViewModel.CreateVideoToken.Token.IsCancellationRequested)
            {
                // The surface uses WhenDirty mode, so frames advance only when RequestRender is
                // called. Sleeping 50 ms between requests gives about 20 requests a second.
                Thread.Sleep(50);
                if (ViewModel.Playing)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        surfaceView?.RequestRender();
                    });
                }
            }
        }, ViewModel.CreateVideoToken.Token);
    }

    protected override void OnResume()
    {
        surfaceView?.OnResume();
        base.OnResume();
    }

    protected override void OnPause()
    {
        // Playback is switched off before the GL surface pauses, so the render loop stops
        // requesting frames.
        ViewModel.Playing = false;
        surfaceView?.OnPause();
        base.OnPause();
    }

    protected override void OnDestroy()
    {
        // Resets the seek bar, then releases the renderer's playback resources.
        seekBar?.SetProgress(0, false);
        render?.ReleasePlay();
        base.OnDestroy();
    }

    void InitView()
    {
        SetCustomSupportActionBar("");
        AppTitleBar.Title = I18N.StitchSimulatorTitle;
        NavigationEnable = true;

        videoLoadingRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.videoLoadingRelativeLayout);

        surfaceView = FindViewById<GLSurfaceView>(Resource.Id.videoViewer);
        surfaceView.SetRenderer(render);
        surfaceView.RenderMode = Rendermode.WhenDirty;

        seekBar = FindViewById<AppCompatSeekBar>(Resource.Id.seekBar);
        seekBar?.SetProgress(0, false);
        seekBar!.Max = render!.FrameCount;

        transferTev = FindViewById<TextView>(Resource.Id.transferTextView);
        transferTev.Text = I18N.FinishButton;
        transferTev.ClipToOutline = true;
        transferTev.OutlineProvider = new BarButtonOutlineProvider();
        transferTev.Click += (_, e) =>
        {

            // A null pattern is replaced with an empty Pattern. The JSON is stored under the key
            // that EmbDesignEditPreviewActivity.OnCreate reads, and request code 2003 is matched
            // again in OnActivityResult.
            var uploadSourceData = new Core.Models.PreviewSourceData(ViewModel.Pesx, ViewModel.Dst, ViewModel.PatternData ?? new Pattern());
            var intent = new Intent(this, typeof(EmbDesignEditPreviewActivity));
            ExtraManagementUtil.Instance().SaveObject("PreviewSourceData", JsonConvert.SerializeObject(uploadSourceData));
            StartActivityForResult(intent, 2003);
        };

        playButton = FindViewById<AppCompatImageButton>(Resource.Id.playButton);
        playButton.Click += (sender, e) =>
        {
            ViewModel.Playing = !ViewModel.Playing;
        };

        // Posted so it runs after layout, when the loading area has a measured size. It leaves a
        // 40 px margin on the constrained side. With a ratio of 1.5 and a height of 1000, the
        // surface is 960 high and (int)(960 / 1.5) = 640 wide. With a ratio of 0.5 and a width of
        // 1080, it is 1040 wide and 520 high.
        videoLoadingRelativeLayout.Post(() =>
        {
            Rect vlrlRect = new Rect();
            videoLoadingRelativeLayout.GetGlobalVisibleRect(vlrlRect);
            int videoWidth;
            int videoHeight;
            int margin = 40;
            if (aspectRatio > 1.0f)
            {
                videoHeight = vlrlRect.Height() - margin;
                videoWidth = (int)(videoHeight / aspectRatio);
            }
            else
            {
                videoWidth = vlrlRect.Width() - margin;
                videoHeight = (int)(videoWidth * aspectRatio);
            }

            var layoutParams = new RelativeLayout.LayoutParams(videoWidth, videoHeight);
            layoutParams.AddRule(LayoutRules.CenterInParent);
            surfaceView.LayoutParameters = layoutParams;
        });
    }

    public override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(ViewModel.CurrentPosition):
                // Position changes can come from the renderer's background work, so the seek bar
                // is updated on the UI thread.
                RunOnUiThread(() =>
                {
                    seekBar?.SetProgress(ViewModel.CurrentPosition, false);
                });
                break;
            case nameof(ViewModel.Playing):
                if (ViewModel.Playing)
                {
                    // The renderer is started or stopped when Playing changes, and the play
                    // button's image changes with it.
                    render?.Start();
                    playButton?.SetBackgroundResource(Resource.Drawable.start_video_img);
                }
                else
                {
                    playButton?.SetBackgroundResource(Resource.Drawable.start_video_2_img);
                    render?.Stop();
                }
                break;
            case nameof(ViewModel.CreateMP4Status):
            default:
                break;
        }
    }

    protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent? data)
    {
        // When the preview screen returns with an intent, its result is passed on and this screen
        // closes too. Results without an intent leave the simulator open.
        if (requestCode == 2003 && data is not null)
        {
            SetResult(resultCode);
            Finish();
        }
    }
}
