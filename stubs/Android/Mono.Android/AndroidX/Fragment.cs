// Stand-in of AndroidX.Fragment: fragments follow their host's lifecycle in Android's order; transactions add, show,
// hide, replace and remove on the main loop (or now), with a back stack; dialog fragments show their dialog.
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Activity = Android.App.Activity;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object, AndroidX.Lifecycle.ILifecycleOwner
    {
        // 0 none, 1 created, 2 view created, 3 started, 4 resumed
        internal int State;
        internal FragmentManager? Manager;
        internal int ContainerId;
        FragmentManager? childManager;

        public Fragment() { }
        protected Fragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public string? Tag { get; internal set; }
        public int Id => ContainerId;
        public Bundle? Arguments { get; set; }
        public View? View { get; internal set; }
        public bool IsAdded => Manager != null && State > 0;
        public bool IsHidden { get; internal set; }
        public bool IsVisible => IsAdded && !IsHidden && View?.IsAttachedToWindow == true && View.Visibility == ViewStates.Visible;
        public bool IsResumed => State == 4;
        public bool IsRemoving { get; internal set; }
        public FragmentActivity? Activity => Manager?.Activity;
        public Context? Context => Activity;
        public Fragment? ParentFragment => Manager?.Parent;
        public FragmentManager? FragmentManager => Manager;
        public FragmentManager ParentFragmentManager => Manager ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not associated with a fragment manager.");
        /// <summary>Made on first use, at the fragment's present state, so children added later still come up.</summary>
        public FragmentManager ChildFragmentManager
        {
            get
            {
                if (childManager == null) (childManager = new FragmentManager(null, this)).MoveToState(State);
                return childManager;
            }
        }
        public Android.Content.Res.Resources Resources => RequireContext().Resources;
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(RequireContext());

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to an activity.");
        public Context RequireContext() => RequireActivity();
        public View RequireView() => View ?? throw new Java.Lang.IllegalStateException($"Fragment {this} did not return a View from OnCreateView.");
        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle? savedInstanceState) { }
        public virtual View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle? savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle? savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Android.App.Result resultCode, Intent? data) { }

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityForResult(intent, requestCode);

        internal virtual View? PerformCreateView(ViewGroup? container) => OnCreateView(LayoutInflater, container, null);

        /// <summary>Moves the fragment up or down its lifecycle, one step at a time, with its child fragments.</summary>
        internal void MoveTo(int target)
        {
            while (State < target)
            {
                switch (State)
                {
                    // The saved state is always null here, so nothing is restored on recreation,
                    // unlike AndroidX.
                    case 0: OnAttach(Manager!.Context); OnCreate(null); break;
                    case 1: CreateView(); break;
                    case 2: OnStart(); break;
                    case 3: OnResume(); break;
                }
                State++;
                childManager?.MoveToState(State);
            }
            while (State > target)
            {
                childManager?.MoveToState(State - 1);
                switch (State)
                {
                    case 4: OnPause(); break;
                    case 3: OnStop(); break;
                    case 2: DestroyView(); break;
                    case 1: OnDestroy(); OnDetach(); break;
                }
                State--;
            }
        }

        void CreateView()
        {
            var container = ContainerId == 0 ? null : Manager!.FindContainer(ContainerId);
            var view = PerformCreateView(container);
            View = view;
            if (view == null) { OnActivityCreated(null); return; }
            if (IsHidden) view.Visibility = ViewStates.Gone;
            container?.AddView(view);
            OnViewCreated(view, null);
            OnActivityCreated(null);
        }

        internal virtual void DestroyView()
        {
            OnDestroyView();
            if (View?.Parent is ViewGroup parent) parent.RemoveView(View);
            View = null;
        }
    }

    public class FragmentActivity : Android.App.Activity, AndroidX.Lifecycle.ILifecycleOwner
    {
        FragmentManager? manager;
        public FragmentActivity() { }
        protected FragmentActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public FragmentManager SupportFragmentManager => manager ??= new FragmentManager(this, null);

        internal override void DispatchFragments(State state) => SupportFragmentManager.MoveToState(state switch
        {
            State.Created => 1, State.Started => 3, State.Resumed => 4, State.Paused => 3, State.Stopped => 2, _ => 0,
        });

        /// <summary>The back stack comes first, as in AndroidX.</summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate()) base.OnBackPressed();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity? activity;
        readonly List<Fragment> added = new();
        readonly List<FragmentTransaction> pending = new();
        readonly List<FragmentTransaction> backStack = new();
        static readonly Handler handler = new(Looper.MainLooper);
        int hostState;

        internal FragmentManager(FragmentActivity? activity, Fragment? parent) { this.activity = activity; Parent = parent; }

        internal Fragment? Parent { get; }
        internal FragmentActivity? Activity => activity ?? Parent?.Activity;
        internal Context Context => Activity!;

        public IList<Fragment> Fragments => added.ToList();
        public int BackStackEntryCount => backStack.Count;
        public FragmentTransaction BeginTransaction() => new(this);
        public Fragment? FindFragmentByTag(string? tag) => added.LastOrDefault(f => f.Tag == tag);
        public Fragment? FindFragmentById(int id) => added.LastOrDefault(f => f.ContainerId == id);

        public void PopBackStack() => handler.Post(() => PopBackStackImmediate());

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (backStack.Count == 0) return false;
            var t = backStack[^1];
            backStack.RemoveAt(backStack.Count - 1);
            t.Undo();
            return true;
        }

        public bool ExecutePendingTransactions()
        {
            bool any = false;
            while (pending.Count > 0)
            {
                var t = pending[0];
                pending.RemoveAt(0);
                Run(t);
                any = true;
            }
            return any;
        }

        internal void Enqueue(FragmentTransaction t)
        {
            pending.Add(t);
            handler.Post(() => ExecutePendingTransactions());
        }

        internal void Run(FragmentTransaction t)
        {
            t.Do();
            if (t.AddedToBackStack) backStack.Add(t);
        }

        internal ViewGroup? FindContainer(int id) =>
            (Parent != null ? Parent.View?.FindViewById(id) : Activity?.FindViewById(id)) as ViewGroup;

        internal void MoveToState(int state)
        {
            bool up = state >= hostState;
            hostState = state;
            if (state > 0) ExecutePendingTransactions();
            foreach (var f in (up ? added : added.AsEnumerable().Reverse()).ToList()) f.MoveTo(state);
        }

        internal void AddFragment(Fragment f, int containerId, string? tag)
        {
            f.Manager = this;
            f.ContainerId = containerId;
            if (tag != null) f.Tag = tag;
            f.IsRemoving = false;
            added.Add(f);
            f.MoveTo(hostState);
        }

        internal void RemoveFragment(Fragment f)
        {
            if (!added.Remove(f)) return;
            f.IsRemoving = true;
            f.MoveTo(0);
            f.Manager = null;
        }

        internal IEnumerable<Fragment> InContainer(int containerId) => added.Where(f => f.ContainerId == containerId).ToList();
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        enum Op { Add, Remove, Show, Hide }
        readonly FragmentManager manager;
        readonly List<(Op Op, Fragment F, int Container, string? Tag)> ops = new();
        readonly List<(Op Op, Fragment F, int Container, string? Tag)> done = new();
        bool committed;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }
        internal bool AddedToBackStack { get; private set; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string? tag) { ops.Add((Op.Add, fragment, containerViewId, tag)); return this; }
        public FragmentTransaction Add(Fragment fragment, string? tag) => Add(0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string? tag)
        {
            ops.Add((Op.Remove, null!, containerViewId, null));
            return Add(containerViewId, fragment, tag);
        }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add((Op.Remove, fragment, 0, null)); return this; }
        public FragmentTransaction Show(Fragment fragment) { ops.Add((Op.Show, fragment, 0, null)); return this; }
        public FragmentTransaction Hide(Fragment fragment) { ops.Add((Op.Hide, fragment, 0, null)); return this; }
        /// <summary>
        /// The name is dropped in this stub, unlike AndroidX, which keeps it for popping the back
        /// stack by name.
        /// </summary>
        public FragmentTransaction AddToBackStack(string? name) { AddedToBackStack = true; return this; }
        /// <summary>
        /// The flag is ignored here, and operations always run in the order they were added.
        /// </summary>
        public FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;

        /// <summary>
        /// This stub always returns 0, unlike AndroidX, which returns the back stack entry's id, or
        /// a negative number when the transaction was not added to the back stack.
        /// </summary>
        public int Commit() { Check(); manager.Enqueue(this); return 0; }
        public int CommitAllowingStateLoss() => Commit();
        /// <summary>
        /// A transaction with AddToBackStack is run and put on the back stack here, unlike
        /// AndroidX, where CommitNow throws IllegalStateException for such a transaction.
        /// </summary>
        public void CommitNow() { Check(); manager.Run(this); }
        public void CommitNowAllowingStateLoss() => CommitNow();

        void Check()
        {
            if (committed) throw new Java.Lang.IllegalStateException("commit already called");
            committed = true;
        }

        internal void Do()
        {
            foreach (var (op, f, container, tag) in ops)
                switch (op)
                {
                    case Op.Add: manager.AddFragment(f, container, tag); done.Add((op, f, container, f.Tag)); break;
                    case Op.Remove:
                        foreach (var r in f == null ? manager.InContainer(container) : [f])
                        {
                            done.Add((op, r, r.ContainerId, r.Tag));
                            manager.RemoveFragment(r);
                        }
                        break;
                    case Op.Show: SetHidden(f, false); done.Add((op, f, 0, null)); break;
                    case Op.Hide: SetHidden(f, true); done.Add((op, f, 0, null)); break;
                }
        }

        /// <summary>Reverses the transaction (the back stack pops it).</summary>
        internal void Undo()
        {
            for (int i = done.Count - 1; i >= 0; i--)
            {
                var (op, f, container, tag) = done[i];
                switch (op)
                {
                    case Op.Add: manager.RemoveFragment(f); break;
                    case Op.Remove: manager.AddFragment(f, container, tag); break;
                    case Op.Show: SetHidden(f, true); break;
                    case Op.Hide: SetHidden(f, false); break;
                }
            }
        }

        static void SetHidden(Fragment f, bool hidden)
        {
            if (f.IsHidden == hidden) return;
            f.IsHidden = hidden;
            if (f.View != null) f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            f.OnHiddenChanged(hidden);
        }
    }

    /// <summary>A fragment shown as a dialog: its view becomes the dialog's content; the dialog shows while it is started.</summary>
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        bool dismissed;

        public DialogFragment() { }
        protected DialogFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Android.App.Dialog? Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;

        public virtual Android.App.Dialog OnCreateDialog(Bundle? savedInstanceState) => new Android.App.Dialog(RequireContext());
        public override LayoutInflater LayoutInflater => LayoutInflater.From(Dialog?.Context ?? RequireContext());

        public void Show(FragmentManager manager, string? tag)
        {
            dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public void Dismiss() => DismissInternal(false);
        public void DismissAllowingStateLoss() => DismissInternal(false);

        void DismissInternal(bool fromDialog)
        {
            if (dismissed) return;
            dismissed = true;
            if (!fromDialog) Dialog?.Dismiss();
            if (Manager != null) Manager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        public virtual void OnCancel(IDialogInterface? dialog) { }
        public virtual void OnDismiss(IDialogInterface? dialog) => DismissInternal(true);

        /// <summary>
        /// ShowsDialog is not read here, so a dialog is always made and the view never goes into a
        /// container, unlike AndroidX, which puts the view in the container when ShowsDialog is
        /// false.
        /// </summary>
        internal override View? PerformCreateView(ViewGroup? container)
        {
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
            var view = OnCreateView(LayoutInflater, null, null);
            if (view != null) Dialog.SetContentView(view);
            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog?.SetCancelable(Cancelable);
            Dialog?.Show();
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }

        internal override void DestroyView()
        {
            if (Dialog != null)
            {
                dismissed = true;
                Dialog.Dismiss();
                Dialog = null;
            }
            OnDestroyView();
            View = null;
        }
    }

    public class FragmentContainerView : Android.Widget.FrameLayout
    {
        public FragmentContainerView(Context context) : base(context) { }
        public FragmentContainerView(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public FragmentContainerView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}

namespace AndroidX.Lifecycle
{
    /// <summary>
    /// This stub has no members, unlike AndroidX's interface, which gives the owner's Lifecycle.
    /// </summary>
    public interface ILifecycleOwner { }
}
