// Stand-in of Android.App.Activity and Dialog: activities get their lifecycle calls in Android's order on the main loop
// (the activity stack is below); shown dialogs are listed in AndroidStandIn.Device.Dialogs.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public string? Label { get; set; }
        public string? Theme { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string? Label { get; set; }
        public string? Theme { get; set; }
        public bool AllowBackup { get; set; }
    }

    public class Activity : ContextThemeWrapper
    {
        internal enum State { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal State LifeState;
        internal Activity? ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent? ResultData;
        Window? window;

        public Activity() { }
        protected Activity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Intent? Intent { get; set; }
        public Window Window => window ??= new Window(this);
        public Application Application => (Application)Android.App.Application.Context;
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new(this);
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed => LifeState == State.Destroyed;
        public string? Title { get; set; }

        protected virtual void OnCreate(Bundle? savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent? data) { }
        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID) => Window.SetContentView(LayoutInflater.Inflate(layoutResID, null, false));
        public void SetContentView(View view) => Window.SetContentView(view);
        public View? FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T? FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent? data) { ResultCode = resultCode; ResultData = data; }

        public virtual void Finish() => ActivityStack.Finish(this);

        public override void StartActivity(Intent intent) => ActivityStack.Start(intent, this, -1);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityStack.Start(intent, this, requestCode);
        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else new Handler(Looper.MainLooper).Post(action);
        }

        // the lifecycle, as the activity stack drives it
        internal virtual void DispatchFragments(State state) { }
        internal void PerformCreate(Bundle? saved) { OnCreate(saved); LifeState = State.Created; DispatchFragments(State.Created); }
        internal void PerformStart() { OnStart(); LifeState = State.Started; DispatchFragments(State.Started); }
        internal void PerformRestart() { OnRestart(); PerformStart(); }
        internal void PerformResume() { OnResume(); LifeState = State.Resumed; Window.Attach(); DispatchFragments(State.Resumed); }
        internal void PerformPause() { OnPause(); DispatchFragments(State.Paused); LifeState = State.Paused; }
        internal void PerformStop() { OnStop(); DispatchFragments(State.Stopped); LifeState = State.Stopped; OnSaveInstanceState(new Bundle()); }
        internal void PerformDestroy() { OnDestroy(); DispatchFragments(State.Destroyed); LifeState = State.Destroyed; Window.Detach(); }
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent? data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>The device's task: starts and finishes activities on the main loop, in Android's order.</summary>
    internal static class ActivityStack
    {
        static readonly Handler handler = new(Looper.MainLooper);
        internal static readonly List<Activity> Activities = new();

        public static void Start(Intent intent, Context from, int requestCode)
        {
            if (intent.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                AndroidStandIn.Device.StartExternal(intent, from as Activity, requestCode);
                return;
            }
            handler.Post(() =>
            {
                var previous = Activities.LastOrDefault();
                if (previous?.LifeState == Activity.State.Resumed) previous.PerformPause();
                var activity = (Activity)Activator.CreateInstance(intent.ComponentType)!;
                activity.Intent = intent;
                activity.ResultTo = requestCode >= 0 ? from as Activity : null;
                activity.RequestCode = requestCode;
                Activities.Add(activity);
                activity.PerformCreate(null);
                if (activity.IsFinishing) return;
                activity.PerformStart();
                activity.PerformResume();
                if (previous != null && previous.LifeState == Activity.State.Paused) previous.PerformStop();
            });
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            activity.IsFinishing = true;
            handler.Post(() =>
            {
                bool wasTop = Activities.LastOrDefault() == activity;
                if (activity.LifeState == Activity.State.Resumed) activity.PerformPause();
                Activities.Remove(activity);
                var next = Activities.LastOrDefault();
                if (wasTop && next != null)
                {
                    if (next.LifeState == Activity.State.Stopped) next.PerformRestart();
                    if (activity.ResultTo == next) next.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                    next.PerformResume();
                }
                else if (activity.ResultTo != null && activity.ResultTo == next)
                    next.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                if (activity.LifeState is Activity.State.Paused or Activity.State.Created or Activity.State.Started)
                {
                    if (activity.LifeState == Activity.State.Created) activity.LifeState = Activity.State.Stopped;
                    else activity.PerformStop();
                }
                activity.PerformDestroy();
            });
        }

        /// <summary>Hands a result from outside the app (camera ...) to the activity that asked, on the main loop.</summary>
        public static void DeliverResult(Activity to, int requestCode, Result resultCode, Intent? data) =>
            handler.Post(() => to.PerformActivityResult(requestCode, resultCode, data));
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        readonly List<IDialogInterfaceOnCancelListener> cancelListeners = new();
        IDialogInterfaceOnDismissListener? dismissListener;
        Window? window;
        bool created;

        public Dialog(Context context) : this(context, 0) { }
        /// <summary>
        /// The theme id is ignored here, while Android applies it to the dialog's window.
        /// </summary>
        public Dialog(Context context, int themeResId) { Context = context; }

        public Context Context { get; }
        public Window Window => window ??= new Window(Context);
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public string? Title { get; private set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public event EventHandler? CancelEvent;
        public event EventHandler? DismissEvent;

        protected virtual void OnCreate(Bundle? savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null, false));
        public View? FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T? FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        public virtual void SetTitle(string? title) => Title = title;
        public virtual void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// Does nothing in this stub, while Android keeps the flag and cancels the dialog when a
        /// touch lands outside it.
        /// </summary>
        public virtual void SetCanceledOnTouchOutside(bool cancel) { }
        /// <summary>
        /// Listeners pile up here and null is skipped, whereas Android keeps a single cancel
        /// listener that each call replaces and null clears.
        /// </summary>
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener? listener) { if (listener != null) cancelListeners.Add(listener); }
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener? listener) => dismissListener = listener;

        internal void Create()
        {
            if (created) return;
            created = true;
            OnCreate(null);
        }

        public virtual void Show()
        {
            if (IsShowing) return;
            Create();
            IsShowing = true;
            OnStart();
            Window.Attach();
            lock (AndroidStandIn.Device.ShownDialogs) AndroidStandIn.Device.ShownDialogs.Add(this);
        }

        public void Hide()
        {
            lock (AndroidStandIn.Device.ShownDialogs) AndroidStandIn.Device.ShownDialogs.Remove(this);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Hide();
            OnStop();
            Window.Detach();
            dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>What a back press (or a tap outside) does to a cancelable dialog.</summary>
        public virtual void Cancel()
        {
            foreach (var l in cancelListeners.ToList()) l.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128,
        ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, Density = 4096, LayoutDirection = 8192,
        FontWeightAdjustment = 268435456, FontScale = 1073741824,
    }

    public enum Permission { Granted = 0, Denied = -1 }
}

namespace Android.Content
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        protected ContextThemeWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
