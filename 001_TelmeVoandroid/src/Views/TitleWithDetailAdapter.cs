using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;

namespace TelmeVo.android.Views;

/// <summary>
/// A list of titled rows keyed by a string; the row whose key is the selected one shows a tick.
/// Rows may be added from any thread; the list is redrawn by NotifyDataSetChanged on the main thread.
/// </summary>
public class TitleWithDetailAdapter : RecyclerView.Adapter
{
    public class TitleWithDetail
    {
        public string Title { get; set; } = string.Empty;
        public string Key { get; set; } = string.Empty;
    }

    private readonly List<TitleWithDetail> items;
    private string selectedKey;

    public Action<string>? ItemClicked;

    public TitleWithDetailAdapter(List<TitleWithDetail> items, string selectedKey)
    {
        this.items = items;
        this.selectedKey = selectedKey;
    }

    public void ResetData()
    {
        lock (items)
            items.Clear();
        NotifyDataSetChanged();
    }

    /// <summary>
    /// Adds the row, or replaces the row with the same key.
    /// </summary>
    public void Update(TitleWithDetail item, string selectedKey)
    {
        lock (items)
        {
            this.selectedKey = selectedKey;
            var index = items.FindIndex(i => i.Key == item.Key);
            if (index >= 0)
                items[index] = item;
            else
                items.Add(item);
        }
    }

    public override int ItemCount
    {
        get
        {
            lock (items)
                return items.Count;
        }
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var view = LayoutInflater.From(parent.Context)!.Inflate(Resource.Layout.item_title_with_detail, parent, false)!;
        var holder = new RowViewHolder(view);
        view.Click += (_, _) =>
        {
            lock (items)
            {
                if (holder.AdapterPosition >= 0 && holder.AdapterPosition < items.Count)
                    ItemClicked?.Invoke(items[holder.AdapterPosition].Key);
            }
        };
        return holder;
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        TitleWithDetail item;
        lock (items)
            item = items[position];
        var view = holder.ItemView;
        view.FindViewById<TextView>(Resource.Id.title)!.Text = item.Title;
        view.FindViewById<TextView>(Resource.Id.detail)!.Text = item.Key;
        view.FindViewById<AppCompatImageView>(Resource.Id.selected_icon)!.IsHide(item.Key != selectedKey);
    }

    private class RowViewHolder(View itemView) : RecyclerView.ViewHolder(itemView);
}
