// Stand-in of AndroidX.RecyclerView: no scrolling or recycling; after a change the list binds a view for every item
// (on the main loop) and holds them as its children, so the device can see and tap each one.
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        Adapter? adapter;
        bool rebuildPosted;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet? attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public bool HasFixedSize { get; set; }
        public LayoutManager? GetLayoutManager() => Layout;
        internal LayoutManager? Layout { get; private set; }
        /// <summary>
        /// Decorations are only collected here: nothing asks them for offsets or lets them draw,
        /// while the library applies GetItemOffsets and draws each decoration around its child.
        /// </summary>
        public readonly List<ItemDecoration> ItemDecorations = new();

        /// <summary>
        /// The layout manager is only stored; nothing here asks it to measure or place children,
        /// while in the library it positions every visible item.
        /// </summary>
        public void SetLayoutManager(LayoutManager? layout) => Layout = layout;
        public void AddItemDecoration(ItemDecoration decor) => ItemDecorations.Add(decor);
        public Adapter? GetAdapter() => adapter;

        public void SetAdapter(Adapter? adapter)
        {
            this.adapter?.Observers.Remove(this);
            this.adapter = adapter;
            adapter?.Observers.Add(this);
            Changed();
        }

        internal void Changed()
        {
            if (rebuildPosted) return;
            rebuildPosted = true;
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => { rebuildPosted = false; Rebuild(); });
        }

        void Rebuild()
        {
            RemoveAllViews();
            if (adapter == null) return;
            for (int i = 0; i < adapter.ItemCount; i++)
            {
                var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                holder.Position = i;
                adapter.OnBindViewHolder(holder, i);
                AddView(holder.ItemView);
            }
        }

        internal void ItemChanged(int position)
        {
            if (adapter == null || position < 0 || position >= ChildCount || rebuildPosted) { Changed(); return; }
            var view = GetChildAt(position)!;
            var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(position));
            holder.Position = position;
            adapter.OnBindViewHolder(holder, position);
            RemoveView(view);
            AddView(holder.ItemView, position);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Observers = new();
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            public bool HasStableIds { get; set; }
            public void NotifyDataSetChanged() => Observers.ForEach(o => o.Changed());
            public void NotifyItemChanged(int position) => Observers.ForEach(o => o.ItemChanged(position));
            /// <summary>
            /// Insertions and removals rebuild the whole list here, while the library moves the
            /// existing children and animates only the changed item.
            /// </summary>
            public void NotifyItemInserted(int position) => NotifyDataSetChanged();
            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => NotifyDataSetChanged();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            internal int Position = -1;
            public int AdapterPosition => Position;
            public int BindingAdapterPosition => Position;
            public int AbsoluteAdapterPosition => Position;
            public int LayoutPosition => Position;
        }

        public abstract class LayoutManager : Java.Lang.Object { }

        public class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, State state) { }
        }

        public class State : Java.Lang.Object { }

        public int GetChildAdapterPosition(View child) => IndexOfChild(child);
    }

    public class LinearLayoutManager(Context? context) : RecyclerView.LayoutManager
    {
        public int Orientation { get; set; } = 1;
    }

    public class GridLayoutManager(Context? context, int spanCount) : LinearLayoutManager(context)
    {
        public int SpanCount { get; set; } = spanCount;
    }
}
