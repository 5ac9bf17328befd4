// Stand-in of Google.Android.Material as the app uses it: bottom navigation, buttons, alert dialog builder, progress
// indicator, text field, tabs, bottom sheets.
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Navigation
{
    /// <summary>Shows the menu of app:menu; selecting an item (tap or SelectedItemId) raises ItemSelected.</summary>
    public class NavigationBarView : FrameLayout
    {
        readonly global::Android.Views.StandInMenu menu = new();

        public NavigationBarView(Context context) : this(context, null) { }
        public NavigationBarView(Context context, IAttributeSet? attrs) : this(context, attrs, 0) { }
        public NavigationBarView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            var menuRes = attrs?.GetAttributeResourceValue(XmlAttributeSet.AppNs, "menu", 0) ?? 0;
            if (menuRes != 0) new MenuInflater(context).Inflate(menuRes, menu);
            if (menu.Size() > 0) menu.GetItem(0).SetChecked(true);
            menu.ItemAction = Select;
        }

        public IMenu Menu => menu;
        public event EventHandler<ItemSelectedEventArgs>? ItemSelected;

        public int SelectedItemId
        {
            get => menu.Items.FirstOrDefault(i => i.IsChecked)?.ItemId ?? 0;
            set { if (menu.FindItem(value) is { } item) Select(item); }
        }

        bool Select(IMenuItem item)
        {
            var e = new ItemSelectedEventArgs(true, item);
            ItemSelected?.Invoke(this, e);
            if (!e.Handled) return false;
            foreach (var i in menu.Items) i.SetChecked(i == item);
            return true;
        }

        public class ItemSelectedEventArgs(bool handled, IMenuItem item) : EventArgs
        {
            public bool Handled { get; set; } = handled;
            public IMenuItem Item { get; } = item;
        }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : Google.Android.Material.Navigation.NavigationBarView
    {
        public BottomNavigationView(Context context) : base(context) { }
        public BottomNavigationView(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public BottomNavigationView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}

namespace Google.Android.Material.Button
{
    public class MaterialButton : AndroidX.AppCompat.Widget.AppCompatButton
    {
        public MaterialButton(Context context) : base(context) { }
        public MaterialButton(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public MaterialButton(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    /// <summary>
    /// Adds nothing to MaterialButton: there is no extend or shrink, unlike the library's extended
    /// floating action button.
    /// </summary>
    public class ExtendedFloatingActionButton : Google.Android.Material.Button.MaterialButton
    {
        public ExtendedFloatingActionButton(Context context) : base(context) { }
        public ExtendedFloatingActionButton(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public ExtendedFloatingActionButton(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}

namespace Google.Android.Material.Dialog
{
    using AndroidX.AppCompat.App;

    /// <summary>
    /// The overrides only narrow the return type for chaining; no Material theme overlay is
    /// applied, unlike the library's builder.
    /// </summary>
    public class MaterialAlertDialogBuilder : AlertDialog.Builder
    {
        public MaterialAlertDialogBuilder(Context context) : base(context) { }
        public MaterialAlertDialogBuilder(Context context, int overrideThemeResId) : base(context, overrideThemeResId) { }

        public override MaterialAlertDialogBuilder SetTitle(string? title) => (MaterialAlertDialogBuilder)base.SetTitle(title);
        public override MaterialAlertDialogBuilder SetTitle(int titleId) => (MaterialAlertDialogBuilder)base.SetTitle(titleId);
        public override MaterialAlertDialogBuilder SetMessage(string? message) => (MaterialAlertDialogBuilder)base.SetMessage(message);
        public override MaterialAlertDialogBuilder SetMessage(int messageId) => (MaterialAlertDialogBuilder)base.SetMessage(messageId);
        public override MaterialAlertDialogBuilder SetView(View? view) => (MaterialAlertDialogBuilder)base.SetView(view);
        public override MaterialAlertDialogBuilder SetCancelable(bool cancelable) => (MaterialAlertDialogBuilder)base.SetCancelable(cancelable);
        public override MaterialAlertDialogBuilder SetOnCancelListener(IDialogInterfaceOnCancelListener? listener) => (MaterialAlertDialogBuilder)base.SetOnCancelListener(listener);
        public override MaterialAlertDialogBuilder SetPositiveButton(string? text, EventHandler<DialogClickEventArgs>? handler) => (MaterialAlertDialogBuilder)base.SetPositiveButton(text, handler);
        public override MaterialAlertDialogBuilder SetNegativeButton(string? text, EventHandler<DialogClickEventArgs>? handler) => (MaterialAlertDialogBuilder)base.SetNegativeButton(text, handler);
        public override MaterialAlertDialogBuilder SetNeutralButton(string? text, EventHandler<DialogClickEventArgs>? handler) => (MaterialAlertDialogBuilder)base.SetNeutralButton(text, handler);
    }
}

namespace Google.Android.Material.ProgressIndicator
{
    public class BaseProgressIndicator : ProgressBar
    {
        public const int ShowNone = 0, ShowOutward = 1, ShowInward = 2, HideNone = 0, HideOutward = 1, HideInward = 2;

        public BaseProgressIndicator(Context context) : base(context) { }
        public BaseProgressIndicator(Context context, IAttributeSet? attrs) : base(context, attrs) { }

        public int ShowAnimationBehavior { get; set; }
        public int HideAnimationBehavior { get; set; }
        /// <summary>
        /// The visibility changes at once: ShowAnimationBehavior and HideAnimationBehavior are
        /// stored but never read, while the library animates the indicator in and out.
        /// </summary>
        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Invisible;
    }

    public class CircularProgressIndicator : BaseProgressIndicator
    {
        public CircularProgressIndicator(Context context) : base(context) { }
        public CircularProgressIndicator(Context context, IAttributeSet? attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputEditText : AndroidX.AppCompat.Widget.AppCompatEditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public TextInputEditText(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}

namespace Google.Android.Material.Tabs
{
    /// <summary>Tabs as child views; a tap on one (or SelectTab) selects it and raises TabSelected.</summary>
    public class TabLayout : LinearLayout
    {
        readonly List<Tab> tabs = new();
        Tab? selected;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public TabLayout(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<TabSelectedEventArgs>? TabSelected;
        public event EventHandler<TabUnselectedEventArgs>? TabUnselected;
        public event EventHandler<TabReselectedEventArgs>? TabReselected;

        public int TabCount => tabs.Count;
        public int SelectedTabPosition => selected?.Position ?? -1;
        public Tab? GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        /// <summary>
        /// Empty body: no indicator is drawn under the selected tab, unlike the library.
        /// </summary>
        public void SetSelectedTabIndicator(global::Android.Graphics.Drawables.Drawable? tabSelectedIndicator) { }
        public Tab NewTab() => new(this);

        public void AddTab(Tab tab)
        {
            tabs.Add(tab);
            AddView(tab.View);
            if (tabs.Count == 1) SelectTab(tab);
        }

        public void SelectTab(Tab? tab)
        {
            if (tab == selected)
            {
                if (tab != null) TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
                return;
            }
            if (selected != null) TabUnselected?.Invoke(this, new TabUnselectedEventArgs(selected));
            selected = tab;
            if (tab != null) TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }

        public class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            internal Tab(TabLayout parent)
            {
                this.parent = parent;
                View = new FrameLayout(parent.Context) { Clickable = true };
                View.Click += (_, _) => Select();
            }

            internal FrameLayout View { get; }
            public int Id { get => View.Id; set => View.Id = value; }
            public View? CustomView { get; private set; }
            public int Position => parent.tabs.IndexOf(this);
            public bool IsSelected => parent.selected == this;
            public Tab SetId(int id) { Id = id; return this; }
            public Tab SetCustomView(View? view)
            {
                View.RemoveAllViews();
                CustomView = view;
                if (view != null) View.AddView(view);
                return this;
            }
            public void Select() => parent.SelectTab(this);
        }

        public class TabSelectedEventArgs(Tab tab) : EventArgs { public Tab Tab { get; } = tab; }
        public class TabUnselectedEventArgs(Tab tab) : EventArgs { public Tab Tab { get; } = tab; }
        public class TabReselectedEventArgs(Tab tab) : EventArgs { public Tab Tab { get; } = tab; }
    }
}

namespace Google.Android.Material.BottomSheet
{
    /// <summary>
    /// Adds nothing to AppCompatDialog: there is no bottom sheet placement or drag to dismiss,
    /// unlike the library's dialog.
    /// </summary>
    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context) { }
        public BottomSheetDialog(Context context, int theme) : base(context, theme) { }
    }

    public class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
    {
        /// <summary>
        /// The fragment's theme is not passed on here, while the library builds the dialog with
        /// both the context and the fragment's theme.
        /// </summary>
        public override global::Android.App.Dialog OnCreateDialog(global::Android.OS.Bundle? savedInstanceState) => new BottomSheetDialog(RequireContext());
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}
