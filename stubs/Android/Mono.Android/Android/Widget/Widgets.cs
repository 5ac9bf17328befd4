// Stand-in of Android.Widget: layouts, text, images, buttons, check boxes, seek bars, toasts; each keeps its state and
// raises its events when the device (or the app) changes it.
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);
    }

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public Orientation Orientation { get; set; }

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p.Width, p.Height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public float Weight { get; set; }
        }
    }

    public enum LayoutRules { AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15, AlignParentStart = 20, AlignParentEnd = 21 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p.Width, p.Height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public List<LayoutRules> Rules { get; } = new();
            /// <summary>
            /// Rules pile up in a list, so adding one twice keeps both, while Android keeps one
            /// slot per verb and a rule set again just overwrites it.
            /// </summary>
            public void AddRule(LayoutRules verb) => Rules.Add(verb);
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet? attrs) : base(context, attrs) { }
    }

    public class TextView : View
    {
        readonly List<ITextWatcher> watchers = new();
        IInputFilter[] filters = [];
        string text = "";

        public TextView(Context context) : this(context, null) { }
        public TextView(Context context, IAttributeSet? attrs) : this(context, attrs, 0) { }
        public TextView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            text = XmlAttributeSet.Text(attrs, "text") ?? "";
            Hint = XmlAttributeSet.Text(attrs, "hint");
        }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public string Text
        {
            get => text;
            set => SetText(new Java.Lang.String(value ?? ""), BufferType.Normal);
        }

        public ICharSequence TextFormatted
        {
            get => TextValue ?? new Java.Lang.String(text);
            set => SetText(value, BufferType.Normal);
        }

        ICharSequence? TextValue { get; set; }
        public string? Hint { get; set; }
        public InputTypes InputType { get; set; }
        public Android.Graphics.PaintFlags PaintFlags { get; set; }
        public Android.Text.Method.IMovementMethod? MovementMethod { get; set; }
        public Android.Content.Res.ColorStateList? TextColors { get; private set; }
        public int SelectionStart { get; private set; }

        public void SetText(int resid) => Text = Resources.GetString(resid);

        /// <summary>Changes the text as typing or the app does: filters first, then the watchers and the TextChanged event.</summary>
        public void SetText(ICharSequence? value, BufferType type)
        {
            var s = value?.ToString() ?? "";
            foreach (var f in filters)
                if (f.FilterFormatted(new Java.Lang.String(s), 0, s.Length, new SpannableString(""), 0, 0) is { } r) s = r.ToString();
            var old = text;
            foreach (var w in watchers.ToList()) w.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, s.Length);
            text = s;
            TextValue = value is ISpanned && value.ToString() == s ? value : null;
            SelectionStart = Math.Min(SelectionStart, s.Length);
            foreach (var w in watchers.ToList()) w.OnTextChanged(new Java.Lang.String(s), 0, old.Length, s.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(s), 0, old.Length, s.Length));
            foreach (var w in watchers.ToList()) w.AfterTextChanged(new SpannableString(s));
        }

        public event EventHandler<TextChangedEventArgs>? TextChanged;
        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);
        public void SetFilters(IInputFilter[] filters) => this.filters = filters;
        public IInputFilter[] GetFilters() => filters;
        public void SetTextColor(Android.Content.Res.ColorStateList? colors) => TextColors = colors;
        public void SetTextColor(Android.Graphics.Color color) => TextColors = Android.Content.Res.ColorStateList.ValueOf(color);
        public void SetSelection(int index) => SelectionStart = index;
        public override string ToString() => text;

        /// <summary>A tap on linked text (LinkMovementMethod) clicks its ClickableSpan.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Clicks the first ClickableSpan in the whole text wherever the finger lands, while
            // Android's LinkMovementMethod clicks only the span under the touched offset.
            if (MovementMethod is Android.Text.Method.LinkMovementMethod && TextValue is ISpanned spanned)
            {
                if (e.Action == MotionEventActions.Up)
                    spanned.GetSpans(0, text.Length, null).OfType<Android.Text.Style.ClickableSpan>().FirstOrDefault()?.OnClick(this);
                return true;
            }
            return base.OnTouchEvent(e);
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet? attrs) : base(context, attrs) { Clickable = attrs?.GetAttributeBooleanValue(XmlAttributeSet.AndroidNs, "clickable", true) ?? true; }
        public Button(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = attrs?.GetAttributeBooleanValue(XmlAttributeSet.AndroidNs, "clickable", true) ?? true; }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet? attrs) : base(context, attrs) { isChecked = attrs?.GetAttributeBooleanValue(XmlAttributeSet.AndroidNs, "checked", false) ?? false; }
        /// <summary>
        /// Reads no checked attribute, so a view inflated this way starts unchecked, whereas
        /// Android reads android:checked here too.
        /// </summary>
        public CompoundButton(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs>? CheckedChange;
        public void Toggle() => Checked = !Checked;

        /// <summary>
        /// Returns true even when no click listener runs, while Android returns whether the base
        /// click was handled.
        /// </summary>
        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs(bool isChecked) : EventArgs
        {
            public bool IsChecked { get; } = isChecked;
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : this(context, null) { }
        public ImageView(Context context, IAttributeSet? attrs) : this(context, attrs, 0) { }
        public ImageView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            ImageResource = attrs?.GetAttributeResourceValue(XmlAttributeSet.AndroidNs, "src", 0) ?? 0;
        }

        public int ImageResource { get; private set; }
        public Android.Graphics.Bitmap? ImageBitmap { get; private set; }
        public Android.Net.Uri? ImageUri { get; private set; }
        public Android.Content.Res.ColorStateList? ImageTintList { get; set; }
        public void SetImageResource(int resId) { ImageResource = resId; ImageBitmap = null; ImageUri = null; }
        public void SetImageBitmap(Android.Graphics.Bitmap? bm) { ImageBitmap = bm; ImageResource = 0; ImageUri = null; }
        public void SetImageURI(Android.Net.Uri? uri) { ImageUri = uri; ImageResource = 0; ImageBitmap = null; }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet? attrs) : base(context, attrs) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
    }

    public class ProgressBar : View
    {
        int progress;

        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
            Max = attrs?.GetAttributeIntValue(XmlAttributeSet.AndroidNs, "max", 100) ?? 100;
            Min = attrs?.GetAttributeIntValue(XmlAttributeSet.AndroidNs, "min", 0) ?? 0;
            progress = attrs?.GetAttributeIntValue(XmlAttributeSet.AndroidNs, "progress", 0) ?? 0;
        }
        public ProgressBar(Context context, IAttributeSet? attrs, int defStyleAttr) : this(context, attrs) { }

        public int Min { get; set; }
        public int Max { get; set; } = 100;

        public int Progress
        {
            get => progress;
            set => SetProgress(value, false);
        }

        /// <summary>
        /// The animate flag is ignored and the value is set at once, while Android can animate the
        /// change.
        /// </summary>
        public virtual void SetProgress(int value, bool animate)
        {
            value = Math.Clamp(value, Min, Math.Max(Min, Max));
            if (value == progress) return;
            progress = value;
            OnProgressRefresh(value);
        }

        internal virtual void OnProgressRefresh(int value) { }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public SeekBar(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        bool fromUser;

        public event EventHandler<ProgressChangedEventArgs>? ProgressChanged;
        internal override void OnProgressRefresh(int value) => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, fromUser));

        /// <summary>A finger on the bar puts the thumb where it touches: the user's change (FromUser).</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled) return false;
            fromUser = true;
            // Maps X across the whole width and ignores the padding and thumb offset that Android
            // subtracts: with Min 0, Max 100 and Width 200, a touch at X 50 gives 25.
            try { SetProgress(Min + (int)Math.Round(Math.Clamp(e.GetX() / Math.Max(1, Width), 0, 1) * (Max - Min)), false); }
            finally { fromUser = false; }
            return true;
        }

        public class ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) : EventArgs
        {
            public SeekBar SeekBar { get; } = seekBar;
            public int Progress { get; } = progress;
            public bool FromUser { get; } = fromUser;
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    /// <summary>Shown toasts go to <see cref="AndroidStandIn.Device.Toasts"/>, where the device reads them.</summary>
    public class Toast : Java.Lang.Object
    {
        Toast(string text, ToastLength duration) { Text = text; Duration = duration; }
        public string Text { get; }
        public ToastLength Duration { get; set; }
        public GravityFlags Gravity { get; private set; }
        public static Toast MakeText(Context? context, string? text, ToastLength duration) => new(text ?? "", duration);
        public static Toast MakeText(Context? context, ICharSequence? text, ToastLength duration) => new(text?.ToString() ?? "", duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new(context.Resources.GetString(resId), duration);
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) => Gravity = gravity;
        public void Show() { lock (AndroidStandIn.Device.Toasts) AndroidStandIn.Device.Toasts.Add(Text); }
        /// <summary>
        /// Does nothing here, while on Android it hides a toast that is showing or queued.
        /// </summary>
        public void Cancel() { }
    }

    /// <summary>A list adapter over a cursor's rows: NewView makes a row's view, BindView fills it from the row.</summary>
    public abstract class CursorAdapter : Java.Lang.Object
    {
        /// <summary>
        /// Context and autoRequery are ignored and no observer is registered, so unlike Android's
        /// adapter it never refreshes itself when the cursor's data changes.
        /// </summary>
        protected CursorAdapter(Context context, Android.Database.ICursor? c, bool autoRequery) { Cursor = c; }

        public virtual Android.Database.ICursor? Cursor { get; private set; }
        public virtual int Count => Cursor?.Count ?? 0;
        /// <summary>
        /// Sends no data set change notice and returns the old cursor even when the new one is the
        /// same, where Android returns null.
        /// </summary>
        public virtual Android.Database.ICursor? SwapCursor(Android.Database.ICursor? newCursor) { var old = Cursor; Cursor = newCursor; return old; }

        public virtual View GetView(int position, View? convertView, ViewGroup parent)
        {
            // The MoveToPosition result is not checked, while Android throws IllegalStateException
            // when the cursor is not valid or cannot move to the position.
            Cursor!.MoveToPosition(position);
            var view = convertView ?? NewView(parent.Context, Cursor, parent);
            BindView(view, parent.Context, Cursor);
            return view;
        }

        public abstract View NewView(Context context, Android.Database.ICursor cursor, ViewGroup parent);
        public abstract void BindView(View view, Context context, Android.Database.ICursor cursor);
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet? attrs) : base(context, attrs) { }

        public interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView? parent, View? view, int position, long id);
            void OnNothingSelected(AdapterView? parent);
        }
    }
}
