/*
 * Rows are read straight from the view model's SavedList, so the list must change before the
 * adapter is notified. A click reports the row's current adapter position, and changing Selectable
 * rebinds every row so the check boxes appear or disappear.
 */
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using TelmeVo.Core.Models.Utils;
using TelmeVo.Core.ViewModels;

namespace TelmeVo.android.Views.Adapter;

/// <summary>
/// Rows of the saved drawings: thumbnail, name and date; in select mode each row shows its check box.
/// </summary>
public class MyCreationsAdapter : RecyclerView.Adapter
{
    private readonly MyCreationsViewModel viewModel;
    private bool selectable;

    public EventHandler<int>? ItemClickHandler;

    public MyCreationsAdapter(MyCreationsViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    public bool Selectable
    {
        get => selectable;
        set
        {
            // Setting the same value again skips the full rebind.
            if (selectable == value)
                return;
            selectable = value;
            NotifyDataSetChanged();
        }
    }

    public override int ItemCount => viewModel.SavedList.Count;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var view = LayoutInflater.From(parent.Context)!.Inflate(Resource.Layout.item_my_creation, parent, false)!;
        var holder = new ItemViewHolder(view);
        // The handler is attached once per holder and reads AdapterPosition at click time, so a
        // recycled holder reports the row it shows now.
        view.Click += (_, _) => ItemClickHandler?.Invoke(this, holder.AdapterPosition);
        return holder;
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        var item = viewModel.SavedList[position];
        var view = holder.ItemView;
        var check = view.FindViewById<AppCompatCheckBox>(Resource.Id.my_creation_item_check)!;
        check.IsHide(!Selectable);
        check.Checked = item.Selected;
        view.FindViewById<TextView>(Resource.Id.my_creation_item_name)!.Text = item.Name;
        view.FindViewById<TextView>(Resource.Id.my_creation_item_date)!.Text = item.GetUpdateDateString();
        // The path is null when the item has no thumbnail name; File.Exists returns false for
        // null, so the image is cleared and a recycled row keeps no old picture.
        var thumbnailPath = item.ThumbnailName?.GetMycreaionsSavePath();
        var thumbnail = File.Exists(thumbnailPath) ? BitmapFactory.DecodeFile(thumbnailPath) : null;
        view.FindViewById<AppCompatImageView>(Resource.Id.my_creation_item_thumbnail)!.SetImageBitmap(thumbnail);
    }

    private class ItemViewHolder(View itemView) : RecyclerView.ViewHolder(itemView);
}
