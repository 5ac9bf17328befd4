// Stand-in only (no Android API): the stand-in device's settings and what it shows, for the device program and tests.
using Android.App;
using Android.Content;
using Android.Views;

namespace AndroidStandIn
{
    public static class Device
    {
        static string? dataRoot, galleryFolder;

        /// <summary>The folder holding the installed app's private data (files/, cache/); must be set before use.</summary>
        public static string DataRoot
        {
            get => dataRoot ?? throw new InvalidOperationException("AndroidStandIn.Device.DataRoot is not set");
            set => dataRoot = value;
        }

        /// <summary>The folder of the device's pictures (MediaStore lists its images, one album per sub-folder); must be set before use.</summary>
        public static string GalleryFolder
        {
            get => galleryFolder ?? throw new InvalidOperationException("AndroidStandIn.Device.GalleryFolder is not set");
            set => galleryFolder = value;
        }

        /// <summary>The picture the device's camera app takes (a file path); null: the device has no camera app.</summary>
        public static string? CameraPhoto { get; set; }

        /// <summary>The installed app's AndroidManifest.xml (by default the one beside the program).</summary>
        public static string ManifestPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");

        /// <summary>Android permission names the user refuses; every other one is granted.</summary>
        public static HashSet<string> DeniedPermissions { get; } = new();

        /// <summary>The system's permission prompt, which the user answers: the top activity pauses under it and resumes after (on the main loop).</summary>
        public static void AskPermission() => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
        {
            if (Activities.LastOrDefault() is not { LifeState: Activity.State.Resumed } top) return;
            top.PerformPause();
            top.PerformResume();
        });

        /// <summary>The screen in pixels, and its density (pixels per dp).</summary>
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 2340;
        public static float Density { get; set; } = 2.625f;

        /// <summary>"Phone" or "Tablet".</summary>
        public static string Idiom { get; set; } = "Phone";

        /// <summary>The texts of the toasts shown so far (the device may clear the list).</summary>
        public static List<string> Toasts { get; } = new();

        /// <summary>The intents the app sent to other apps (browser, settings ...), in order.</summary>
        public static List<Intent> StartedIntents { get; } = new();

        internal static readonly List<Dialog> ShownDialogs = new();

        /// <summary>The dialogs on screen, the topmost last.</summary>
        public static IReadOnlyList<Dialog> Dialogs { get { lock (ShownDialogs) return ShownDialogs.ToList(); } }

        /// <summary>The app's activities, the one on screen last.</summary>
        public static IReadOnlyList<Activity> Activities => ActivityStack.Activities.ToList();

        /// <summary>What the user sees on top: the topmost dialog's window, else the top activity's.</summary>
        public static View? Screen => Dialogs.LastOrDefault()?.Window.DecorView ?? Activities.LastOrDefault()?.Window.DecorView;

        /// <summary>Starts the app's launcher activity, as the home screen does (on the main loop).</summary>
        public static void Launch(Type activityType) => ActivityStack.Start(new Intent(Application.Context, activityType), Application.Context, -1);

        /// <summary>The back key: cancels the top dialog if it is cancelable, else goes to the top activity. Call on the main thread.</summary>
        public static void PressBack()
        {
            if (Dialogs.LastOrDefault() is { } dialog) { if (dialog.Cancelable) dialog.Cancel(); return; }
            Activities.LastOrDefault()?.OnBackPressed();
        }

        /// <summary>A finger tap in the middle of the view (down, then up). Call on the main thread.</summary>
        public static void Tap(View view)
        {
            long t = Android.OS.SystemClock.UptimeMillis();
            view.DispatchTouchEvent(MotionEvent.Obtain(t, t, MotionEventActions.Down, view.Width / 2f, view.Height / 2f, 0));
            view.DispatchTouchEvent(MotionEvent.Obtain(t, t + 50, MotionEventActions.Up, view.Width / 2f, view.Height / 2f, 0));
        }

        /// <summary>An intent for another app: the camera takes <see cref="CameraPhoto"/> into the asked uri; others are only recorded.</summary>
        internal static void StartExternal(Intent intent, Activity? from, int requestCode)
        {
            lock (StartedIntents) StartedIntents.Add(intent);
            if (intent.Action != Android.Provider.MediaStore.ActionImageCapture || CameraPhoto == null || from == null || requestCode < 0) return;
            var target = ContentResolver.FilePath(intent.Extras.GetParcelable(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri);
            if (target != null) File.Copy(CameraPhoto, target, true);
            ActivityStack.DeliverResult(from, requestCode, target != null ? Result.Ok : Result.Canceled, null);
        }
    }
}
