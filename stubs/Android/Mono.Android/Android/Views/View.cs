// Stand-in of Android.Views.View and ViewGroup: views keep their state and listeners and raise their events when the
// device acts on them; no measuring: a child gets its fixed size or its parent's size.
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public interface IViewParent { }

    public class View : Java.Lang.Object
    {
        static readonly Android.OS.Handler handler = new(Android.OS.Looper.MainLooper);
        List<Action>? pendingPosts;
        ViewGroup.LayoutParams? layoutParams;
        bool layoutPosted;
        IOnClickListener? clickListener;
        IOnTouchListener? touchListener;
        ViewStates visibility;

        public View(Context context) : this(context, null) { }
        public View(Context context, IAttributeSet? attrs) : this(context, attrs, 0) { }
        public View(Context context, IAttributeSet? attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public View(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes)
        {
            Context = context;
            if (attrs == null) return;
            Id = attrs.GetAttributeResourceValue(XmlAttributeSet.AndroidNs, "id", NoId);
            visibility = attrs.GetAttributeValue(XmlAttributeSet.AndroidNs, "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            Enabled = attrs.GetAttributeBooleanValue(XmlAttributeSet.AndroidNs, "enabled", true);
            Clickable = attrs.GetAttributeBooleanValue(XmlAttributeSet.AndroidNs, "clickable", false);
            // Only width and height are read; layout_margin attributes never reach the parameters
            // here, while Android reads them into margin parameters.
            layoutParams = new ViewGroup.LayoutParams(Dimension(attrs, "layout_width"), Dimension(attrs, "layout_height"));
        }
        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { Context = Android.App.Application.Context; }

        public const int NoId = -1;
        public Context Context { get; }
        public virtual int Id { get; set; } = NoId;
        public virtual Java.Lang.Object? Tag { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public bool Selected { get; set; }
        public bool IsFocused { get; private set; }
        public float Elevation { get; set; }
        public float Alpha { get; set; } = 1;
        public bool ClipToOutline { get; set; }
        public ViewOutlineProvider? OutlineProvider { get; set; }
        public int BackgroundResource { get; private set; }
        public Android.Content.Res.ColorStateList? BackgroundTintList { get; set; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        public IViewParent? Parent { get; internal set; }
        public bool IsAttachedToWindow { get; private set; }
        /// <summary>
        /// Always null here; on Android an attached view has a window token.
        /// </summary>
        public Android.OS.IBinder? WindowToken => null;

        public virtual ViewStates Visibility
        {
            get => visibility;
            set { if (visibility != value) { visibility = value; RequestLayout(); } }
        }

        /// <summary>Visible itself and in every parent up to an attached window.</summary>
        public bool IsShown => Visibility == ViewStates.Visible && IsAttachedToWindow && (Parent is not View p || p.IsShown);

        public virtual ViewGroup.LayoutParams? LayoutParameters
        {
            get => layoutParams;
            // Null is accepted here; Android's setter throws on null.
            set { layoutParams = value; RequestLayout(); }
        }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }
        /// <summary>
        /// No scroll-changed callback or redraw follows here, unlike Android.
        /// </summary>
        public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }

        public View RootView => Parent is View p ? p.RootView : this;

        // events and listeners
        public event EventHandler? Click;
        public event EventHandler<TouchEventArgs>? Touch;
        public void SetOnClickListener(IOnClickListener? l) { clickListener = l; Clickable = true; }
        public void SetOnTouchListener(IOnTouchListener? l) => touchListener = l;
        public bool HasOnClickListeners => clickListener != null || Click != null;

        /// <summary>What a tap on the view does: raises Click and the click listener.</summary>
        public virtual bool PerformClick()
        {
            if (!HasOnClickListeners) return false;
            clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && touchListener != null && touchListener.OnTouch(this, e)) return true;
            if (Enabled && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // A disabled view returns false here; on Android a disabled clickable view still
            // consumes the touch without reacting.
            if (!Enabled || !(Clickable || HasOnClickListeners)) return false;
            // Any Up clicks, even after the finger has left the view; Android clicks only if the
            // press is still inside.
            if (e.Action == MotionEventActions.Up) PerformClick();
            return true;
        }

        public class TouchEventArgs(bool handled, MotionEvent e) : EventArgs
        {
            public bool Handled { get; set; } = handled;
            public MotionEvent Event { get; } = e;
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View? v, MotionEvent? e);
        }

        // finding
        public View? FindViewById(int id) => FindViewTraversal(id);
        public T? FindViewById<T>(int id) where T : View => (T?)FindViewTraversal(id);
        internal virtual View? FindViewTraversal(int id) => id == Id && id != NoId ? this : null;

        // the main thread
        public bool Post(Action action) => PostDelayed(action, 0);
        public bool Post(Java.Lang.IRunnable action) => PostDelayed(action.Run, 0);
        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) => PostDelayed(action.Run, delayMillis);

        /// <summary>Runs the action on the main loop; before the view is attached it waits for the attach, as on Android.</summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            if (IsAttachedToWindow) return handler.PostDelayed(action, delayMillis);
            (pendingPosts ??= new()).Add(action);
            return true;
        }

        // drawing and layout
        public virtual void Invalidate() { }
        public void PostInvalidate() => handler.Post(Invalidate);

        public virtual void RequestLayout()
        {
            var root = RootView;
            if (root.layoutPosted || root.Width == 0 && root.Height == 0) return;
            root.layoutPosted = true;
            handler.Post(() => { root.layoutPosted = false; root.Layout(root.Left, root.Top, root.Right, root.Bottom); });
        }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            // The old size is always given as 0 by 0 here; Android passes the previous width and
            // height.
            if (changed) OnSizeChanged(r - l, b - t, 0, 0);
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected internal virtual void OnFinishInflate() { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        public bool GetGlobalVisibleRect(Android.Graphics.Rect r)
        {
            int x = Left, y = Top;
            // Parents' scroll and clipping are not applied, so the rectangle may extend past a
            // parent; Android clips it.
            for (var p = Parent as View; p != null; p = p.Parent as View) { x += p.Left; y += p.Top; }
            r.Set(x, y, x + Width, y + Height);
            return IsShown && Width > 0 && Height > 0;
        }

        public void SetBackgroundResource(int resid) => BackgroundResource = resid;
        /// <summary>
        /// The color is dropped, leaving no background resource.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundResource = 0;

        /// <summary>
        /// Focus is granted whatever Focusable says and no other view loses it; Android refuses
        /// unfocusable views and moves focus.
        /// </summary>
        public bool RequestFocus() { IsFocused = true; return true; }
        public void ClearFocus() => IsFocused = false;

        // window attachment
        internal virtual void DispatchAttachedToWindow()
        {
            IsAttachedToWindow = true;
            OnAttachedToWindow();
            if (pendingPosts != null) { foreach (var a in pendingPosts) handler.Post(a); pendingPosts = null; }
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            IsAttachedToWindow = false;
            OnDetachedFromWindow();
        }

        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }

        /// <summary>
        /// A missing layout_width or layout_height gives match_parent here; Android throws when
        /// either is missing.
        /// </summary>
        static int Dimension(IAttributeSet attrs, string name) => attrs.GetAttributeValue(XmlAttributeSet.AndroidNs, name) switch
        {
            null or "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            var v => (int)Android.Content.Res.Resources.System.ParseDimension(v),
        };
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool ClipChildren { get; set; } = true;
        public int ChildCount => children.Count;
        public View? GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public int IndexOfChild(View child) => children.IndexOf(child);

        public void AddView(View child) => AddView(child, -1, child.LayoutParameters);
        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);
        public void AddView(View child, LayoutParams? p) => AddView(child, -1, p);
        public void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, int index, LayoutParams? p)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
            // A child without parameters keeps none here; Android gives it the group's default
            // parameters.
            if (p != null) p = GenerateLayoutParams(p);
            if (p != null && child.LayoutParameters != p) child.LayoutParameters = p;
            child.Parent = this;
            children.Insert(index < 0 ? children.Count : index, child);
            if (IsAttachedToWindow) child.DispatchAttachedToWindow();
            RequestLayout();
        }

        public virtual void RemoveView(View? child)
        {
            if (child == null || !children.Remove(child)) return;
            child.Parent = null;
            if (child.IsAttachedToWindow) child.DispatchDetachedFromWindow();
            RequestLayout();
        }

        /// <summary>The layout's own kind of layout parameters for a child.</summary>
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;

        public void RemoveAllViews()
        {
            foreach (var c in children.ToList()) RemoveView(c);
        }

        internal override View? FindViewTraversal(int id)
        {
            if (id == Id && id != NoId) return this;
            foreach (var c in children)
                if (c.FindViewTraversal(id) is { } v) return v;
            return null;
        }

        /// <summary>No measuring: each child is put at the top left with its fixed size, or else (match_parent, wrap_content,
        /// 0dp for constraints or weights) its parent's size.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var c in children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                var p = c.LayoutParameters;
                int w = p != null && p.Width > 0 ? p.Width : r - l;
                int h = p != null && p.Height > 0 ? p.Height : b - t;
                int x = p is MarginLayoutParams m ? m.LeftMargin : 0, y = p is MarginLayoutParams m2 ? m2.TopMargin : 0;
                c.Layout(x, y, x + w, y + h);
            }
        }

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (var c in children.ToList()) c.DispatchAttachedToWindow();
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var c in children.ToList()) c.DispatchDetachedFromWindow();
            base.DispatchDetachedFromWindow();
        }

        View? touchTarget;

        /// <summary>The topmost shown child under a finger going down takes that touch until the finger lifts.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // No intercept step and no split: a parent never takes a gesture over from its target,
            // and further fingers go to the first finger's target, unlike Android.
            if (e.ActionMasked == MotionEventActions.Down)
            {
                touchTarget = null;
                for (int i = children.Count - 1; i >= 0 && touchTarget == null; i--)
                {
                    var c = children[i];
                    if (c.Visibility == ViewStates.Visible && e.GetX() >= c.Left && e.GetX() < c.Right && e.GetY() >= c.Top && e.GetY() < c.Bottom
                        && DispatchTo(c, e)) touchTarget = c;
                }
                return touchTarget != null || base.DispatchTouchEvent(e);
            }
            if (touchTarget == null) return base.DispatchTouchEvent(e);
            var target = touchTarget;
            if (e.ActionMasked is MotionEventActions.Up or MotionEventActions.Cancel) touchTarget = null;
            return DispatchTo(target, e);
        }

        static bool DispatchTo(View c, MotionEvent e)
        {
            e.OffsetLocation(-c.Left + c.ScrollX, -c.Top + c.ScrollY);
            bool handled = c.DispatchTouchEvent(e);
            e.OffsetLocation(c.Left - c.ScrollX, c.Top - c.ScrollY);
            return handled;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            /// <summary>
            /// Start maps to left and end to right whatever the layout direction; Android swaps
            /// them right to left.
            /// </summary>
            public int MarginStart { get => LeftMargin; set => LeftMargin = value; }
            public int MarginEnd { get => RightMargin; set => RightMargin = value; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public class ViewOutlineProvider : Java.Lang.Object
    {
        public virtual void GetOutline(View? view, Android.Graphics.Outline? outline) { }
    }
}

namespace Java.Lang
{
    public class IllegalStateException(string message) : Exception(message);
}
