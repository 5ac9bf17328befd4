using Google.Android.Material.Dialog;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace TelmeVo.android.Views.ImagePicker;

/// <summary>
/// The album chooser: a text view showing the selected album; tapping it lists the albums, and the
/// one chosen becomes the selection and goes to the listener.
/// </summary>
public class AlbumsSpinner
{
    private readonly Context context;
    private CursorAdapter? adapter;
    private TextView? selectedView;
    private View? anchorView;
    private AdapterView.IOnItemSelectedListener? listener;
    private AlertDialog? popup;

    public AlbumsSpinner(Context context)
    {
        this.context = context;
    }

    public void SetOnItemSelectedListener(AdapterView.IOnItemSelectedListener listener) => this.listener = listener;

    public void SetAdapter(CursorAdapter adapter) => this.adapter = adapter;

    public void SetPopupAnchorView(View view) => anchorView = view;

    public void SetSelectedTextView(TextView textView)
    {
        selectedView = textView;
        textView.Click += (_, _) => ShowPopup();
    }

    /// <summary>
    /// Shows the album at the position as selected (the listener is not called).
    /// </summary>
    public void SetSelection(Context context, int position)
    {
        popup?.Dismiss();
        var cursor = adapter?.Cursor;
        if (selectedView == null || cursor == null || !cursor.MoveToPosition(position))
            return;
        selectedView.Text = Album.ValueOf(cursor).GetDisplayName(context);
    }

    private void ShowPopup()
    {
        if (adapter == null || adapter.Count == 0)
            return;
        var list = new LinearLayout(context) { Orientation = Orientation.Vertical };
        for (var i = 0; i < adapter.Count; i++)
        {
            var position = i;
            var row = adapter.GetView(position, null, list);
            row.Click += (_, _) =>
            {
                SetSelection(context, position);
                listener?.OnItemSelected(null, row, position, position);
            };
            list.AddView(row);
        }
        var scroll = new ScrollView(context);
        scroll.AddView(list);
        popup = new MaterialAlertDialogBuilder(context).SetView(scroll)!.Show();
    }
}
