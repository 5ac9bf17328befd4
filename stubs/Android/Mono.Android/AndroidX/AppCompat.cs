// Stand-in of AndroidX AppCompat, ConstraintLayout, Core, ExifInterface, Loader and RecyclerView as the app uses them.
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public ActionBar? SupportActionBar { get; private set; }
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar? toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
    }

    public class ActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) : Java.Lang.Object
    {
        public string? Title { get => toolbar.Title; set => toolbar.Title = value; }
        /// <summary>
        /// This stub ignores the flag and shows no up arrow, unlike AndroidX, which shows or hides
        /// the up arrow on the action bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        /// <summary>
        /// This stub ignores the flag, so the title is never hidden, unlike AndroidX, which shows
        /// or hides the title.
        /// </summary>
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
    }

    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public override Android.App.Dialog OnCreateDialog(Android.OS.Bundle? savedInstanceState) => new AppCompatDialog(RequireContext());
    }

    /// <summary>A dialog of title, message or custom view, and up to three buttons (android:id/button1..3); a button click
    /// calls its handler and dismisses the dialog.</summary>
    public class AlertDialog : AppCompatDialog
    {
        readonly Builder.Parts parts;
        readonly Android.Widget.Button?[] buttons = new Android.Widget.Button?[3];

        internal AlertDialog(Context context, Builder.Parts parts) : base(context) { this.parts = parts; SetCancelable(parts.Cancelable); }

        /// <summary>-1 positive, -2 negative, -3 neutral (DialogInterface.BUTTON_*); null before the dialog is shown.</summary>
        public Android.Widget.Button? GetButton(int whichButton) => whichButton is >= -3 and <= -1 ? buttons[-whichButton - 1] : null;

        public void SetMessage(string? message) { parts.Message = message; if (FindViewById<TextView>(Android.Resource.Id.Message) is { } v) v.Text = message ?? ""; }

        protected override void OnCreate(Android.OS.Bundle? savedInstanceState)
        {
            var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (!string.IsNullOrEmpty(parts.Title)) root.AddView(new TextView(Context) { Id = Android.Resource.Id.Title, Text = parts.Title });
            if (!string.IsNullOrEmpty(parts.Message)) root.AddView(new TextView(Context) { Id = Android.Resource.Id.Message, Text = parts.Message });
            if (parts.View != null) root.AddView(parts.View);
            foreach (var (which, text, handler) in parts.Buttons)
            {
                var button = new Android.Widget.Button(Context) { Id = which switch { -1 => Android.Resource.Id.Button1, -2 => Android.Resource.Id.Button2, _ => Android.Resource.Id.Button3 }, Text = text };
                button.Click += (_, _) => { handler?.Invoke(this, new DialogClickEventArgs(which)); Dismiss(); };
                buttons[-which - 1] = button;
                root.AddView(button);
            }
            SetContentView(root);
            foreach (var l in parts.CancelListeners) SetOnCancelListener(l);
        }

        public class Builder : Java.Lang.Object
        {
            internal sealed class Parts
            {
                public string? Title, Message;
                public View? View;
                public bool Cancelable = true;
                public readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs>? Handler)> Buttons = new();
                public readonly List<IDialogInterfaceOnCancelListener> CancelListeners = new();
            }

            readonly Parts parts = new();

            public Builder(Context context) : this(context, 0) { }
            /// <summary>
            /// The theme is ignored in this stub, unlike AndroidX, which builds the dialog with
            /// that theme.
            /// </summary>
            public Builder(Context context, int themeResId) { Context = context; }
            public Context Context { get; }

            public virtual Builder SetTitle(string? title) { parts.Title = title; return this; }
            public virtual Builder SetTitle(int titleId) => SetTitle(Context.GetString(titleId));
            public virtual Builder SetMessage(string? message) { parts.Message = message; return this; }
            public virtual Builder SetMessage(int messageId) => SetMessage(Context.GetString(messageId));
            public virtual Builder SetView(View? view) { parts.View = view; return this; }
            public virtual Builder SetCancelable(bool cancelable) { parts.Cancelable = cancelable; return this; }
            public virtual Builder SetOnCancelListener(IDialogInterfaceOnCancelListener? listener) { if (listener != null) parts.CancelListeners.Add(listener); return this; }
            public virtual Builder SetPositiveButton(string? text, EventHandler<DialogClickEventArgs>? handler) => Button(-1, text, handler);
            public virtual Builder SetNegativeButton(string? text, EventHandler<DialogClickEventArgs>? handler) => Button(-2, text, handler);
            public virtual Builder SetNeutralButton(string? text, EventHandler<DialogClickEventArgs>? handler) => Button(-3, text, handler);

            Builder Button(int which, string? text, EventHandler<DialogClickEventArgs>? handler)
            {
                parts.Buttons.RemoveAll(b => b.Which == which);
                parts.Buttons.Add((which, text ?? "", handler));
                parts.Buttons.Sort((a, b) => b.Which.CompareTo(a.Which));
                return this;
            }

            public virtual AlertDialog Create() => new(Context, parts);

            public virtual AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public AppCompatImageView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context) { }
        public AppCompatImageButton(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public AppCompatImageButton(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatButton : Android.Widget.Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public AppCompatButton(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet? attrs) : base(context, attrs) { }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public AppCompatEditText(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public AppCompatCheckBox(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatSeekBar : SeekBar
    {
        public AppCompatSeekBar(Context context) : base(context) { }
        public AppCompatSeekBar(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public AppCompatSeekBar(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public SwitchCompat(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    /// <summary>A bar with a title, a navigation button (its first child, once a navigation icon or listener is set) and a menu.</summary>
    public class Toolbar : ViewGroup
    {
        readonly Android.Views.StandInMenu menu = new();
        ImageButton? navigationButton;
        View.IOnClickListener? navigationListener;

        public Toolbar(Context context) : this(context, null) { }
        public Toolbar(Context context, IAttributeSet? attrs) : this(context, attrs, 0) { }
        public Toolbar(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            menu.ItemAction = item => { var e = new MenuItemClickEventArgs(true, item); MenuItemClick?.Invoke(this, e); return e.Handled; };
            Title = XmlAttributeSet.Text(attrs, "title");
            if (attrs?.GetAttributeValue(XmlAttributeSet.AppNs, "navigationIcon") != null) EnsureNavigationButton();
        }

        /// <summary>
        /// The title is only kept here, and no child view shows it, unlike AndroidX, whose toolbar
        /// draws its title.
        /// </summary>
        public string? Title { get; set; }
        public IMenu Menu => menu;
        public event EventHandler<MenuItemClickEventArgs>? MenuItemClick;
        public event EventHandler<NavigationClickEventArgs>? NavigationClick
        {
            add { navigationClick += value; navigationListener = null; EnsureNavigationButton(); }
            remove => navigationClick -= value;
        }
        event EventHandler<NavigationClickEventArgs>? navigationClick;

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, menu);
        // one navigation listener at a time, as on the device: the listener and the event replace each other
        public void SetNavigationOnClickListener(View.IOnClickListener? listener) { navigationListener = listener; navigationClick = null; EnsureNavigationButton(); }
        public void SetNavigationIcon(int resId) => EnsureNavigationButton().SetImageResource(resId);

        ImageButton EnsureNavigationButton()
        {
            if (navigationButton != null) return navigationButton;
            navigationButton = new ImageButton(Context);
            navigationButton.Click += (_, _) =>
            {
                navigationListener?.OnClick(navigationButton);
                navigationClick?.Invoke(this, new NavigationClickEventArgs(navigationButton));
            };
            AddView(navigationButton, 0);
            return navigationButton;
        }

        public class MenuItemClickEventArgs(bool handled, IMenuItem item) : EventArgs
        {
            public bool Handled { get; set; } = handled;
            public IMenuItem Item { get; } = item;
        }

        public class NavigationClickEventArgs(View view) : EventArgs
        {
            public View View { get; } = view;
        }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ConstraintLayout(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
    }

    /// <summary>Keeps the constraints; applying them sets the sizes (no solver: a match-constraint side fills the parent).</summary>
    public class ConstraintSet : Java.Lang.Object
    {
        public const int ParentId = 0, MatchConstraint = 0, WrapContent = -2;
        public const int Left = 1, Right = 2, Top = 3, Bottom = 4, Baseline = 5, Start = 6, End = 7;
        readonly Dictionary<int, (int Width, int Height)> sizes = new();
        public readonly List<(int View, int Side, int Target, int TargetSide, int Margin)> Connections = new();

        public void Connect(int startID, int startSide, int endID, int endSide) => Connect(startID, startSide, endID, endSide, 0);
        public void Connect(int startID, int startSide, int endID, int endSide, int margin) => Connections.Add((startID, startSide, endID, endSide, margin));
        public void ConstrainWidth(int viewId, int width) => sizes[viewId] = (width, sizes.GetValueOrDefault(viewId, (WrapContent, WrapContent)).Item2);
        public void ConstrainHeight(int viewId, int height) => sizes[viewId] = (sizes.GetValueOrDefault(viewId, (WrapContent, WrapContent)).Item1, height);
        /// <summary>
        /// Nothing is copied in this stub, unlike AndroidX, which reads the constraints of the
        /// layout's children into the set.
        /// </summary>
        public void Clone(ConstraintLayout constraintLayout) { }

        public void ApplyTo(ConstraintLayout constraintLayout)
        {
            // Only the sizes are applied, and the connections never move a view, unlike AndroidX,
            // which places views by their connections.
            foreach (var (id, (w, h)) in sizes)
                if (constraintLayout.FindViewById(id) is { } v)
                    v.LayoutParameters = new ViewGroup.MarginLayoutParams(w == MatchConstraint ? ViewGroup.LayoutParams.MatchParent : w, h == MatchConstraint ? ViewGroup.LayoutParams.MatchParent : h);
        }
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat
    {
        public static Android.Content.Res.ColorStateList? GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id);
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id).ToArgb();
    }

    /// <summary>Shares an app file under a content:// uri of the given authority.</summary>
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // Any file gets a uri here under a fixed files segment and its bare name, unlike
            // AndroidX, which builds the path from the provider's configured roots and throws
            // IllegalArgumentException for a file outside them.
            var uri = Android.Net.Uri.Parse($"content://{authority}/files/{System.Uri.EscapeDataString(file.Name)}");
            lock (ContentResolver.SharedFiles) ContentResolver.SharedFiles[uri.ToString()] = file.AbsolutePath;
            return uri;
        }
    }
}

namespace AndroidX.ExifInterface.Media
{
    /// <summary>Reads the orientation tag of a JPEG's EXIF block.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        public const int OrientationUndefined = 0, OrientationNormal = 1, OrientationRotate180 = 3, OrientationRotate90 = 6, OrientationRotate270 = 8;
        readonly int orientation;

        public ExifInterface(string filename) : this(File.OpenRead(filename), true) { }
        public ExifInterface(Stream inputStream) : this(inputStream, false) { }

        ExifInterface(Stream stream, bool own)
        {
            try { orientation = ReadOrientation(stream); }
            finally { if (own) stream.Dispose(); }
        }

        /// <summary>
        /// Any tag but the orientation gives the default in this stub, unlike AndroidX, which reads
        /// the other EXIF tags as well.
        /// </summary>
        public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && orientation > 0 ? orientation : defaultValue;

        static int ReadOrientation(Stream s)
        {
            var r = new BinaryReader(s);
            // Only JPEG data is read here, and any other format gives an undefined orientation,
            // unlike AndroidX, which also reads formats such as PNG, WebP and HEIF.
            if (s.ReadByte() != 0xFF || s.ReadByte() != 0xD8) return 0;
            while (true)
            {
                int ff = s.ReadByte(), marker = s.ReadByte();
                if (ff != 0xFF || marker < 0 || marker == 0xDA) return 0;
                int length = s.ReadByte() << 8 | s.ReadByte();
                var block = r.ReadBytes(length - 2);
                if (marker != 0xE1 || block.Length < 14 || block[0] != 'E' || block[1] != 'x') continue;
                bool le = block[6] == 'I';
                int U16(int o) => le ? block[o] | block[o + 1] << 8 : block[o] << 8 | block[o + 1];
                int U32(int o) => le ? U16(o) | U16(o + 2) << 16 : U16(o) << 16 | U16(o + 2);
                int ifd = 6 + U32(10);
                for (int i = 0, n = U16(ifd); i < n; i++)
                    if (U16(ifd + 2 + i * 12) == 0x0112) return U16(ifd + 2 + i * 12 + 8);
                return 0;
            }
        }
    }
}

namespace AndroidX.Loader.Content
{
    public class Loader : Java.Lang.Object
    {
        public Loader(Context context) { Context = context; }
        public Context Context { get; }
        public int Id { get; internal set; }
        internal virtual Java.Lang.Object? Load() => null;
    }

    /// <summary>Queries the content resolver (in the background).</summary>
    public class CursorLoader : Loader
    {
        readonly Android.Net.Uri uri;
        readonly string[]? projection, selectionArgs;
        readonly string? selection, sortOrder;

        public CursorLoader(Context context, Android.Net.Uri uri, string[]? projection, string? selection, string[]? selectionArgs, string? sortOrder) : base(context)
        {
            this.uri = uri; this.projection = projection; this.selection = selection; this.selectionArgs = selectionArgs; this.sortOrder = sortOrder;
        }

        public virtual Java.Lang.Object? LoadInBackground() => Context.ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder) as Java.Lang.Object;
        internal override Java.Lang.Object? Load() => LoadInBackground();
    }
}

namespace AndroidX.Loader.App
{
    using AndroidX.Loader.Content;

    /// <summary>Runs each loader once in the background and hands its data to the callbacks on the main loop.</summary>
    public class LoaderManager : Java.Lang.Object
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, LoaderManager> managers = new();
        static readonly Android.OS.Handler handler = new(Android.OS.Looper.MainLooper);
        readonly Dictionary<int, (Loader Loader, ILoaderCallbacks Callbacks)> loaders = new();

        public static LoaderManager GetInstance(AndroidX.Lifecycle.ILifecycleOwner owner) => managers.GetValue(owner, _ => new LoaderManager());

        public Loader? GetLoader(int id) => loaders.TryGetValue(id, out var l) ? l.Loader : null;

        public Loader InitLoader(int id, Android.OS.Bundle? args, ILoaderCallbacks callback)
        {
            // The existing loader is returned here without calling the new callback, unlike
            // AndroidX, which switches to the new callbacks and calls OnLoadFinished at once if
            // data is already loaded.
            if (loaders.TryGetValue(id, out var existing)) return existing.Loader;
            var loader = callback.OnCreateLoader(id, args);
            loader.Id = id;
            loaders[id] = (loader, callback);
            Task.Run(() =>
            {
                // Each loader runs once here, unlike AndroidX's CursorLoader, which queries again
                // when its content changes.
                var data = loader.Load();
                handler.Post(() => { if (loaders.TryGetValue(id, out var l) && l.Loader == loader) callback.OnLoadFinished(loader, data!); });
            });
            return loader;
        }

        public void DestroyLoader(int id)
        {
            if (loaders.Remove(id, out var l)) l.Callbacks.OnLoaderReset(l.Loader);
        }

        public interface ILoaderCallbacks
        {
            Loader OnCreateLoader(int id, Android.OS.Bundle? args);
            void OnLoadFinished(Loader loader, Java.Lang.Object data);
            void OnLoaderReset(Loader loader);
        }
    }
}
