/*
 * Lists the user's saved creations and switches between Normal mode and a selection mode (Apply or
 * Discount). In Normal mode, tapping an item opens it and a floating button starts a new drawing;
 * in selection mode, a select-all box and a bottom delete bar appear. The bottom bar is inflated
 * with this fragment but attached to the activity's root ConstraintLayout, so OnDestroyView has to
 * take it off again. UpdateViewWithModel rebuilds the menu, buttons, bar and select-all state from
 * the view model when EditMode or IsRequesting changes, when the selection changes, and when the
 * fragment is shown again. View-model property changes are moved to the main thread before they
 * touch views.
 */
using AndroidX.Fragment.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ConstraintLayout.Widget;

using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.BottomNavigation;
using SkiaSharp;

using TelmeVo.Core;
using TelmeVo.android.Views.Base;
using TelmeVo.android.Views.Adapter;
using TelmeVo.android.Views.ImagePicker;
using TelmeVo.Core.ViewModels;
using TelmeVo.Core.Models;
using TelmeVo.android.Views.Widget;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Utils;
using TelmeVo.android.Utils;

using AndroidX.Core.Content;
using Android.Graphics;
using System.ComponentModel;
using Microsoft.Maui.ApplicationModel;
using MobileEmb;

using static TelmeVo.Core.ViewModels.MyCreationsViewModel;

namespace TelmeVo.android.Views.Main.Fragment
{
	public class MyCreationsFragment : BaseFragment<MyCreationsViewModel>, IBackPressedListener
	{
		private MyCreationsAdapter? adapter;
		private RecyclerView? recyclerView;
		private AbnormalDataView? abnormalDataView;
		private AppCompatCheckBox? selectAllCheckBox;

		private View? bottomSelectView;
		private ConstraintLayout? mainRootLayout;
		/// <summary>
		/// Id of the layout in the activity window that hosts the bottom bar; it is found through
		/// the window's decor view, not through this fragment's view.
		/// </summary>
		private readonly int mainRootLayoutId = Resource.Id.emballishmain_layout;

		private AppCompatImageButton? deleteBtn;
		private TextView? selectedTextView;

		private RelativeLayout? sortView;
		private TextView? sortTextView;

		private TextView? filterTextView;
		private TextView? fileCountTextView;

		private ExtendedFloatingActionButton? addNewButton;
		private LinearLayout? countExceededLayout;

		private FrameLayout? indicatorMaskLayout;

		bool isToolBarMenuGlobalLayoutBinded = false;
		/// <summary>
		/// Kept so that a repeated tap on the add button cancels the previous limit toast before a
		/// new one is shown.
		/// </summary>
		Toast? currentToast;

		public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
		{
			// base view
			View? mainView = inflater.Inflate(Resource.Layout.layout_fragment_mycreations, container, false);
			// 底部选框
			bottomSelectView = LayoutInflater.Inflate(Resource.Layout.layout_my_creation_apply, container, false);
			// The bar is built here so its delete button and selection label exist before
			// OnViewCreated attaches the bar to the activity root.
			deleteBtn = bottomSelectView!.FindViewById<AppCompatImageButton>(Resource.Id.layout_my_creation_apply_del);
			selectedTextView = bottomSelectView!.FindViewById<TextView>(Resource.Id.layout_my_creation_apply_text);
			deleteBtn.Click += (_, e) => {
				ClickDelete();
			};

			return mainView;
		}

		public override void OnViewCreated(View view, Bundle? savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// A view made again while the fragment stays attached takes the shadow off again.
			SetActivityTitleBarElevation(false);

			view!.FindViewById<TextView>(Resource.Id.main_title)!.Text = TelmeVo.Core.I18N.MainTitle;
			// The edit item in the toolbar menu toggles EditMode through OnClickMenu.
			AppToolbar!.MenuItemClick += OnClickMenu;
			indicatorMaskLayout = View.FindViewById<FrameLayout>(Resource.Id.layout_my_creation_mask)!;

			abnormalDataView = view.FindViewById<AbnormalDataView>(Resource.Id.layout_create_datawindow_processable)!;
			selectAllCheckBox = view.FindViewById<AppCompatCheckBox>(Resource.Id.layout_my_creation_dicison)!;
			selectAllCheckBox.Text = TelmeVo.Core.I18N.SelectAll;
			selectAllCheckBox.CheckedChange += SelectAllCheckBox_CheckedChange;
			// Select-all starts hidden; UpdateViewWithModel shows it whenever the mode is not
			// Normal.
			selectAllCheckBox!.IsHide(true);

			recyclerView = view.FindViewById<RecyclerView>(Resource.Id.layout_my_creation_recycler)!;
			recyclerView.SetLayoutManager(new LinearLayoutManager(this.Context));
			adapter = new MyCreationsAdapter(ViewModel);
			recyclerView.SetAdapter(adapter);
			// Row taps come back here with the adapter position and are handled according to the
			// current mode.
			adapter.ItemClickHandler = AdapterItemClicked;

			addNewButton = view.FindViewById<ExtendedFloatingActionButton>(Resource.Id.layout_my_creation_create)!;
			addNewButton.Text = TelmeVo.Core.I18N.NewButtonText;
			addNewButton.Click += OnClickAdd;

			fileCountTextView = view.FindViewById<TextView>(Resource.Id.layout_my_creation_count)!;
			fileCountTextView.ClipToOutline = true;
			fileCountTextView.OutlineProvider = new TextViewOutlineProvider();
			fileCountTextView.Text = ViewModel.StorageDataInfo;

			if (bottomSelectView is not null)
			{
				bottomSelectView.IsHide(true);
				// The bar is attached only when the host is MainActivity; otherwise it stays
				// detached and mainRootLayout is not set here.
				if (RequireActivity() is MainActivity mainActivity && mainActivity is not null)
				{
					mainRootLayout = ((this.Activity)?.Window?.DecorView.FindViewById<ConstraintLayout>(mainRootLayoutId));
					mainRootLayout?.AddView(bottomSelectView);
					var constraintSet = new ConstraintSet();
					// Anchoring and sizing need the bar's own id; the constraints apply to the
					// activity root, from which the bar is removed with this fragment's view.
					constraintSet.Connect(bottomSelectView.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, (int)AppGlobal.DimensionPixelSize(Context!, 2131099652));
					constraintSet.Connect(bottomSelectView.Id, ConstraintSet.Left, ConstraintSet.ParentId, ConstraintSet.Left);
					constraintSet.Connect(bottomSelectView.Id, ConstraintSet.Right, ConstraintSet.ParentId, ConstraintSet.Right);
					// With left and right tied to the parent, a MatchConstraint width stretches
					// the bar across the whole root.
					constraintSet.ConstrainWidth(bottomSelectView.Id, ConstraintSet.MatchConstraint);
					constraintSet.ConstrainHeight(bottomSelectView.Id, AppGlobal.DimensionPixelSize(Context!, Resource.Dimension.layout_my_creation_bottom_apply_height));
					constraintSet.ApplyTo(mainRootLayout);
				}
			}

			// Loading starts here with false, while the reload after a delete passes true; once
			// IsRequesting turns false, OnPropertyChanged refreshes the views.
			ViewModel.GetUserStorageData(false);
		}

		private void SelectAllCheckBox_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
		{
			// The flags change in the view model, so every row is redrawn before the bar and
			// select-all state are recomputed.
			ViewModel.SelectAll(e.IsChecked);

			adapter?.NotifyDataSetChanged();
			UpdateViewWithModel();
		}

		public override void OnHiddenChanged(bool hidden)
		{
			// While a request is running the views are left alone, because the IsRequesting
			// handler refreshes them when it ends.
			if (!hidden && !ViewModel.IsRequesting)
			{
				UpdateViewWithModel();
				adapter?.NotifyDataSetChanged();
			}
			base.OnHiddenChanged(hidden);
		}

		// 当Fragment被依附到Activity时调用
		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			SetActivityTitleBarElevation(false);
		}

		// 在视图销毁时恢复主体的提升效果
		public override void OnDestroyView()
		{
			base.OnDestroyView();
			// The bar is a child of the activity root, not of this fragment's view, so it would
			// stay on screen unless it is removed here.
			mainRootLayout?.RemoveView(bottomSelectView);
			SetActivityTitleBarElevation(true);
		}

		private void SetActivityTitleBarElevation(bool hasElevation)
		{
			if (this.Context is UICompatActivity activity && activity.AppTitleBar is not null)
			{
				activity.AppTitleBar.Elevation = hasElevation? AppGlobal.DimensionPixelSize(Context!, Resource.Dimension.layout_toolbar_elevation): 0;
			}
		}

		private void ClickDelete()
		{
			if (Context == null)
			{
				return;
			}

			// Deletion runs only on the positive button; a buttonless progress dialog stays up
			// until the view model reports success (b) and whether the list must be reloaded.
			DialogUtil.ShowNoTitleConfirmDialog(Context, I18N.DeleteMyFilesMessage, (r) =>
			{
				if (r != (int)DialogButtonType.Positive)
					return;

				// Context can become null between opening and confirming the dialog; then no
				// progress dialog is shown and the Dismiss below does nothing.
				var deletingAlert = (Context == null) ? null : DialogUtil.ShowConfirmCallbackDialog(Context, Core.I18N.DeleteingMyFiles, Core.I18N.DeleteingMyFilesMessage, null, string.Empty, string.Empty);

				ViewModel.DeleteStorageData((b, needUpdate) =>
				{
					deletingAlert?.Dismiss();

					if (b)
					{
						// After a successful delete the mode is kept while items remain or in
						// Discount mode; an emptied list in Apply mode falls back to Normal.
						if (ViewModel.SavedList.Any() || ViewModel.EditMode == Mode.Discount)
							ViewModel.EditMode = ViewModel.EditMode;
						else
							ViewModel.EditMode = Mode.Normal;

						adapter?.NotifyDataSetChanged();
						Toast? t = Toast.MakeText(Context, I18N.DeleteMyFilesSuccessMessage, ToastLength.Short);
						t?.SetGravity(GravityFlags.Center, 0, 0);
						t?.Show();
					}
					else
					{
						Toast? t = Toast.MakeText(Context, I18N.DeleteMyFilesFailed, ToastLength.Short);
						t?.SetGravity(GravityFlags.Center, 0, 0);
						t?.Show();
					}

					// The reload depends only on needUpdate, so it can run after a failed delete
					// as well.
					if (needUpdate)
						ViewModel.GetUserStorageData(true);
				});
			}, I18N.OKButton, string.Empty);
		}

		// 点击菜单
		private void OnClickMenu(object? sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
		{
			if (e.Item?.ItemId == Resource.Id.my_creation_title_edit)
			{
				// The toggle maps Normal to Apply and any other mode to Normal, so Discount goes
				// straight to Normal.
				ViewModel.EditMode = ViewModel.EditMode == Mode.Normal ? Mode.Apply : Mode.Normal;
			}
		}

		// 新建编织
		private void OnClickAdd(object? sender, EventArgs e)
		{
			if (Context == null)
				return;

			// At the file limit, no drawing is started and only the toast appears.
			if (ViewModel.IsUpToMax)
			{
				currentToast?.Cancel();
				currentToast = Toast.MakeText(Context, I18N.SaveFileMaxError, ToastLength.Long);
				currentToast?.Show();
				return;
			}

			// 试编织
			EditDataParameter embPara = new EditDataParameter
			{
				From = EditorFrom.Null,
				CustomSize = ViewModel.EmbDrawGuidanceSize
			};
			var drawIntent = new Intent(Context, typeof(EmbroideryDrawActivity));
			// The parameters travel as JSON under the key "EditDataParameter" through
			// ExtraManagementUtil, not in the intent, and they are stored before the activity
			// starts.
			ExtraManagementUtil.Instance().SaveObject("EditDataParameter", Newtonsoft.Json.JsonConvert.SerializeObject(embPara));
			StartActivity(drawIntent);
		}

		private void AdapterItemClicked(object? sender, int position)
		{
			if (ViewModel.EditMode == Mode.Normal)
			{
				// 跳转查看详情或者编辑
				if (position >= ViewModel.SavedList.Count) return;
				SavedThumbnail save = ViewModel.SavedList[position];
				var filePath = save.LocalFileName.GetMycreaionsSavePath();
				// If the saved file is missing, the tap is ignored with no message.
				if (!System.IO.File.Exists(filePath))
					return;

				SaveAlertManager.SaveToEditView(RequireActivity(), filePath, save.ThumbnailName.GetMycreaionsSavePath());
			}
			else
			{
				// 选中
				if (position >= ViewModel.SavedList.Count) return;
				// Only the tapped row is redrawn; UpdateViewWithModel then refreshes the selected
				// count, the delete button and select-all.
				ViewModel.SavedList[position].Selected = !ViewModel.SavedList[position].Selected;
				adapter?.NotifyItemChanged(position);
				UpdateViewWithModel();
			}
		}

		private void UpdateViewWithModel()
		{
			if (adapter == null || addNewButton == null)
				return;
			// Discount counts as a selection mode just as Apply does.
			bool isApply = ViewModel.EditMode == Mode.Apply || ViewModel.EditMode == Mode.Discount;
			adapter.Selectable = isApply;
			addNewButton.IsHide(ViewModel.EditMode != Mode.Normal);
			// At the limit the button takes the background tint instead of colorPrimary.
			addNewButton.BackgroundTintList = ContextCompat.GetColorStateList(Context!, ViewModel.IsUpToMax ? Resource.Color.design_default_color_background : Resource.Color.colorPrimary);

			UpdateTitleMenu();
			UpdateBottomSelectView();
			selectAllCheckBox?.IsHide(ViewModel.EditMode == Mode.Normal);
			if (selectAllCheckBox is not null)
			{
				// The handler is detached while Checked is set from the data; otherwise, with 2 of
				// 3 items selected, setting false would call SelectAll(false) and clear both. An
				// empty list counts as all selected.
				selectAllCheckBox.CheckedChange -= SelectAllCheckBox_CheckedChange;
				selectAllCheckBox.Checked = ViewModel.SavedList.All(p => p.Selected);
				selectAllCheckBox.CheckedChange += SelectAllCheckBox_CheckedChange;
			}
		}

		private void UpdateTitleMenu()
		{
			if (AppToolbar?.Menu is null || abnormalDataView is null)
				return;


			// 更新菜单
			AppToolbar.Menu.Clear();
			// Clearing and inflating the menu again on each update resets the edit item, so its
			// icon and enabled state follow the current mode.
			AppToolbar.InflateMenu(Resource.Menu.my_creation);
			var item = AppToolbar.Menu.FindItem(Resource.Id.my_creation_title_edit);
			if (ViewModel.EditMode == Mode.Normal)
				item!.SetIcon(Resource.Drawable.baseline_mode_edit_24);
			else
				item!.SetIcon(Resource.Drawable.baseline_done_24);

			if (ViewModel.IsEmpty)
			{
				// 为空Pattern的提示界面
				abnormalDataView.SetOption(AbnormalDataView.MyStorageEmptyDataOption, 2131034229);
				// In Normal mode an empty list disables the edit item; it comes back enabled on
				// the next menu rebuild once items exist.
				if (ViewModel.EditMode == Mode.Normal)
					item!.SetEnabled(!ViewModel.IsEmpty);
			}
			else
			{
				abnormalDataView.IsHide(true);
			}
		}

		private void UpdateBottomSelectView()
		{
			if (mainRootLayout is not null)
			{
				// The main navigation bar gets the low elevation dimension in Normal mode and the
				// high one in the selection modes.
				int mainNavheight = ViewModel.EditMode == Mode.Normal? Resource.Dimension.layout_my_creation_bottom_nav_elevation_low:
					Resource.Dimension.layout_my_creation_bottom_nav_elevation_high;
				mainRootLayout.FindViewById<BottomNavigationView>(Resource.Id.main_nav)!.Elevation= (int)AppGlobal.DimensionPixelSize(Context!, mainNavheight);
			}
			// The bar is hidden in Normal mode or when there is nothing to select.
			bottomSelectView?.IsHide(ViewModel.EditMode == Mode.Normal || ViewModel.IsEmpty);

			int selectedCount = ViewModel.SavedList.Where(e=>e.Selected==true).Count();
			if(deleteBtn is null || selectedTextView is null) return;
			// With zero items selected the delete button is disabled; the label text comes from
			// the view model for the count.
			deleteBtn.Enabled = selectedCount > 0;
			selectedTextView.Text = ViewModel.GetSelectedText(selectedCount);
		}

		public override void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(sender, e);
			if (e.PropertyName == null)
				return;
			// Property changes may be raised off the UI thread, so all view work is moved onto the
			// main thread.
			MainThread.InvokeOnMainThreadAsync(() =>
			{
				if (e.PropertyName.Equals("IsRequesting"))
				{
					if (ViewModel.IsRequesting == false)
					{
						UpdateViewWithModel();
						adapter?.NotifyDataSetChanged();
					}
				}
				else if(e.PropertyName.Equals("EditMode"))
				{
					UpdateViewWithModel();
				}
				// TotalNum is checked in its own if, so it still runs after the IsRequesting and
				// EditMode branches.
				if (e.PropertyName.Equals("TotalNum") && fileCountTextView != null)
				{
					fileCountTextView.Text = ViewModel.StorageDataInfo;
				}
				
			});
			
		}

		public void OnBackPressed()
		{
			// Back in Apply mode only leaves selection; in Normal or Discount mode it finishes the
			// activity.
			if (ViewModel.EditMode == Mode.Apply)
			{
				ViewModel.EditMode =  Mode.Normal;
			}
			else
				RequireActivity().Finish();
		}

		private class TextViewOutlineProvider : ViewOutlineProvider
		{
			public override void GetOutline(View? view, Outline? outline)
			{
				if (outline != null && view != null)
					outline.SetRoundRect(0, 0, view.Width, view.Height, view.Height/ 2);
			}
		}

		/// <summary>
		/// Forwards the entered name only for the positive button, and only when the result is a
		/// string.
		/// </summary>
		internal class EditFileNameCallback : IDialogCallback
		{
			public Action<string>? UpdateName { get; set; }
			public void OnDismiss(DialogButtonType buttonType, object? obj)
			{
				if (buttonType == DialogButtonType.Positive)
				{
					var newFileName = obj as string;
					if (newFileName != null)
						UpdateName?.Invoke(newFileName);
				}
			}
		}
	}
}
