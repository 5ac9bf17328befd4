// Stand-in of Android.Views.Window: the frame of an activity or dialog, whose decor view holds the content (android:id/content).
using Android.Content;

namespace Android.Views
{
    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateHidden = 2, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }

    [Flags]
    public enum WindowManagerFlags { TranslucentStatus = 0x4000000, DrawsSystemBarBackgrounds = unchecked((int)0x80000000) }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterHorizontal = 1, CenterVertical = 16, Center = 17 }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            Decor = new Android.Widget.FrameLayout(context);
            Content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            Decor.AddView(Content);
        }

        public View DecorView => Decor;
        internal Android.Widget.FrameLayout Decor { get; }
        internal Android.Widget.FrameLayout Content { get; }
        public SoftInput SoftInputMode { get; private set; }
        public WindowManagerFlags Flags { get; private set; }
        public Android.Graphics.Color StatusBarColor { get; private set; }
        public Android.Graphics.Color NavigationBarColor { get; private set; }
        public int BackgroundDrawableResource { get; private set; }

        /// <summary>
        /// The setters here only record their value for later reading, while on Android they change
        /// the live window, such as its soft input handling and bar colors.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
        public void SetNavigationBarColor(Android.Graphics.Color color) => NavigationBarColor = color;
        public void SetBackgroundDrawableResource(int resId) => BackgroundDrawableResource = resId;

        internal void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }

        /// <summary>Puts the window on the screen: attaches its views and lays them out at the screen's size.</summary>
        internal void Attach()
        {
            if (DecorView.IsAttachedToWindow) return;
            DecorView.DispatchAttachedToWindow();
            DecorView.Layout(0, 0, AndroidStandIn.Device.ScreenWidth, AndroidStandIn.Device.ScreenHeight);
        }

        internal void Detach()
        {
            if (DecorView.IsAttachedToWindow) DecorView.DispatchDetachedFromWindow();
        }
    }

    public class Surface : Java.Lang.Object
    {
        /// <summary>
        /// Releases nothing in this stub, while Android's Release frees the native surface behind
        /// it.
        /// </summary>
        public void Release() { }
    }
}
