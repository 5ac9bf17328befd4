/*
 * A bottom sheet that offers Save and Save As and passes the choice to ClickAction, false for Save
 * and true for Save As, then closes itself. With isSaveAsOnly set, the Save row is hidden.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using TelmeVo.android.Utils;
using TelmeVo.android.Views.Base;
using TelmeVo.Core;
using AView = Android.Views.View;
using LinearLayout = Android.Widget.LinearLayout;

namespace TelmeVo.android.Views
{
    public class SaveAsBottomDialog : UICompatBottomSheetDialogFragment
    {
        bool isSaveAsOnly = false;
        /// <summary>
        /// Set by the caller before the sheet is shown. If it is left null, a tap only dismisses
        /// the sheet.
        /// </summary>
        public System.Action<bool> ClickAction;
        public SaveAsBottomDialog(bool isSaveAsOnly = false)
        {
            this.isSaveAsOnly = isSaveAsOnly;
        }

        public override AView OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflating with a null parent means the root element's layout_ attributes are
            // ignored.
            return LayoutInflater.From(this.Context).Inflate(Resource.Layout.dialog_saveas_bottom, null, false);
        }

        public override void OnViewCreated(AView view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            TextView tvSave = view.FindViewById<TextView>(Resource.Id.tvSave);
            tvSave.Text = I18N.SaveButton;
            tvSave.Click += (_, e) =>
            {
                this.ClickAction?.Invoke(false);
                this.Dismiss();
            };
            // Hiding the Save row leaves Save As as the only choice.
            tvSave.Visibility = this.isSaveAsOnly ? ViewStates.Gone : ViewStates.Visible;

            TextView tvSaveAs = view.FindViewById<TextView>(Resource.Id.tvSaveAs);
            tvSaveAs.Text = I18N.SaveAsButton;
            tvSaveAs.Click += (_, e) =>
            {
                this.ClickAction?.Invoke(true);
                this.Dismiss();
            };
        }
    }
}
