/*
 * Shows an empty-state panel with a message, an optional icon and an optional button inflated from
 * a layout resource. All three constructors run the same setup, which inflates the layout into
 * this view and looks up its child views. SetOption then fills them from an option and makes the
 * panel visible. Two shared static options hold preset message and icon pairs.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.Button;
using static TelmeVo.Core.I18N;

namespace TelmeVo.android.Views.Widget;

public class AbnormalDataView : ConstraintLayout
{
    public static AbnormalDataOption MyStorageEmptyDataOption = new()
    {
        Message = NoDataMessage,
        Icon = Resource.Drawable.ic_my_storage
    };

    public static AbnormalDataOption SearchMachineEmptyDataOption = new()
    {
        Message = NoSearchMachineMassage,
        Icon = Resource.Drawable.ic_machine_search
    };

    private ConstraintLayout? emptyViewLayout;
    private AppCompatImageView? imageView;
    private TextView? messageText;
    private MaterialButton? button;

    public Action? ButtonAction;

    public AbnormalDataView(Context context) : base(context)
    {
        Initialize(context);
    }

    public AbnormalDataView(Context context, IAttributeSet? attrs) : base(context, attrs)
    {
        Initialize(context);
    }

    public AbnormalDataView(Context context, IAttributeSet? attrs, int defStyle) : base(context, attrs, defStyle)
    {
        Initialize(context);
    }

    private void Initialize(Context context)
    {
        // A clickable view consumes touches, so taps on the panel do not reach views underneath
        // it.
        Clickable = true;
        Focusable = true;
        LayoutInflater.From(context)?.Inflate(Resource.Layout.empty_view_layout, this, true);
        imageView = FindViewById<AppCompatImageView>(Resource.Id.imageView);
        messageText = FindViewById<TextView>(Resource.Id.messageText);
        button = FindViewById<MaterialButton>(Resource.Id.button);
        emptyViewLayout = FindViewById<ConstraintLayout>(Resource.Id.empty_view_layout);

        // ButtonAction is read at click time, so it can be assigned after setup; while null, a
        // click does nothing.
        button.Click += (_, e) =>
        {
            ButtonAction?.Invoke();
        };
    }

    /// <summary>
    /// The id is a resource id for the panel background, with the window background color as the
    /// default.
    /// </summary>
    public void SetOption(AbnormalDataOption emptyViewOption, int id = Resource.Color.window_background)
    {
        if (messageText != null) messageText.Text = emptyViewOption.Message;

        // An icon of 0 means no image, and the previous image resource is left in place.
        var isImageVisible = emptyViewOption.Icon != 0;
        if (imageView != null)
        {
            AppGlobal.IsHide(imageView, !isImageVisible);
            if (isImageVisible)
            {
                imageView.SetImageResource(emptyViewOption.Icon);
            }
        }

        if (button != null)
        {
            // A null or empty ButtonText is passed to IsHide as true.
            AppGlobal.IsHide(button, string.IsNullOrEmpty(emptyViewOption.ButtonText));
            button.Text = emptyViewOption.ButtonText;
        }

        if (emptyViewLayout != null)
        {
            emptyViewLayout.SetBackgroundResource(id);
        }
        Visibility = ViewStates.Visible;
    }
}
