// Stand-in of Android.App.Application: the app object, whose instance is the static application Context.
namespace Android.App
{
    public class Application : Android.Content.ContextWrapper
    {
        static Android.Content.Context? context;

        public Application() { context = this; }
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { context = this; }

        /// <summary>The running app's Application (a plain one if the device has not created the app's own).</summary>
        public static Android.Content.Context Context => context ?? new Application();

        public virtual void OnCreate() { }
    }
}
