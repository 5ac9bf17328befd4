/*
 * Hosts a portrait editor for freehand embroidery drawings on a FreeEditableScrollView canvas,
 * backed by EmbroideryDrawViewModel. OnCreate reads a serialized EditDataParameter, builds the
 * title bar, mode tabs and the pen, eraser, edit and background-image panels, then loads an SVG or
 * creates a blank canvas. CurrentMode is the central shared state: tabs, the canvas core and image
 * import all set it, and OnPropertyChanged refreshes toolbars and the canvas whenever a view-model
 * property changes. The canvas view model is handed to the activity and the settings fragment as a
 * weak EditDelegate. Finishing saves through SaveAlertManager, builds stitch data and opens
 * StitchSimulatorActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Google.Android.Material.Tabs;
using TelmeVo.android.Utils;
using TelmeVo.android.Views.ImagePicker;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using TelmeVo.android.Views.Activitys;
using static TelmeVo.android.Views.ImagePicker.SinglePhotoAdapter;
using System.Threading.Tasks;
using TelmeVo.Core;
using TelmeVo.Core.Models;
using TelmeVo.Core.Models.Common;
using Newtonsoft.Json;
using TelmeVo.Core.ViewModels;
using TelmeVo.Core.Models.Utils;
using ScanCanvas.Structures;
using static TelmeVo.android.Views.EmbroideryDrawSettingsFragment;
using static FreeEditView.Android.Views.FreeEditableView;
using static FreeEditView.Core.FreeEditableViewModel;
using SkiaSharp;
using SkiaSharp.Views.Android;
using FreeEditView.Android.Views;
using FreeEditView.Core;
using TelmeVo.android.Views.Base;
using TelmeVo.Core.Models.EmbDraw;

namespace TelmeVo.android.Views
{
	/// <summary>
	/// The listed configuration changes are handled by the activity itself, so a locale, UI-mode or
	/// layout-direction change does not recreate it and discard the in-memory drawing.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.UiMode | ConfigChanges.LayoutDirection, ScreenOrientation = ScreenOrientation.Portrait)]
	public class EmbroideryDrawActivity : BaseAppCompatActivity<EmbroideryDrawViewModel>, View.IOnTouchListener, View.IOnClickListener, IOnMediaClickListener
	{
		// MARK: Button
		private AppCompatImageButton? runningEditButton;
		/// <summary>
		/// With runningEditButton, this is the Edit-mode toggle pair that changes the line mode of
		/// the selected object; it is separate from runningButton and satinButton, which set
		/// PenMode for new strokes.
		/// </summary>
		private AppCompatImageButton? satinEditButton;

		// MARK: Tool
		private FrameLayout? bottomToolBar;
		/// <summary>
		/// Holds one tab per toolbarItems entry, and each tab's id stores the FreeEditMode integer
		/// that MainEditToolbar_TabSelected parses back.
		/// </summary>
		private TabLayout? mainEditToolbar;
		/// <summary>
		/// The pen, object-edit, eraser and image panels are each shown only in their own mode by
		/// UpdateEditSubToolBar and UpdateBackgroundImageToolBar.
		/// </summary>
		private LinearLayout? penDetailLinearLayout;
		private LinearLayout? objectEditDetailLinearLayout;
		private RelativeLayout? eraserDetailRelativeLayout;
		private LinearLayout? imageDetailLinearLayout;

		private RelativeLayout? bgImageDeleteBtn;
		private RelativeLayout? bgImageChangeBtn;
		private TextView? bgImageSeekBarMessageTV;
		/// <summary>
		/// Created on the first UpdateBackgroundImageToolBar(true) call; it stays null before that.
		/// </summary>
		private AppCompatSeekBar? bgImageSeekBar;

		private RelativeLayout? imageDeleteRelativeLayout;

		/// <summary>
		/// Undo and redo are hidden while CurrentMode is Sew, where the image detail panel takes
		/// their place.
		/// </summary>
		private LinearLayout? undoRedoLinearLayout;

		private LinearLayout? arrowToolBarLayout;
		private TextView? arrowToastText;

		/// <summary>
		/// Each toggle first calls WillTapButton to end any stroke in progress, returns early when
		/// the mode is already set so no redundant change is made, then changes the selected
		/// objects' line mode, repaints and refreshes both toggles. It relies on scrollView, which
		/// InitView assigns before calling this.
		/// </summary>
		private void InitEditTools()
		{
			runningEditButton = FindViewById<AppCompatImageButton>(Resource.Id.running_edit_btn);
			satinEditButton = FindViewById<AppCompatImageButton>(Resource.Id.satin_edit_btn);

			runningEditButton!.Click += (_, e) =>
			{
				WillTapButton();
				if (ViewModel.GetSelectedObjectLineMode() == BrushMode.Running) { return; }
				ViewModel.ChangeSelectedObjectLineMode(BrushMode.Running);
				scrollView!.EditableView!.Invalidate();
				UpdateEditEmbTypeButtons();
			};
			satinEditButton!.Click += (_, e) =>
			{
				WillTapButton();
				if (ViewModel.GetSelectedObjectLineMode() == BrushMode.Satin) { return; }
				ViewModel.ChangeSelectedObjectLineMode(BrushMode.Satin);
				scrollView!.EditableView!.Invalidate();
				UpdateEditEmbTypeButtons();
			};
		}

		/// <summary>
		/// Reads the mode back from the view model rather than trusting the click, so the selected
		/// button gets the "sel" background and icon and the other gets the "norm" pair.
		/// RefreshToolBar also calls this whenever CurrentMode is Edit.
		/// </summary>
		private void UpdateEditEmbTypeButtons()
		{
			var type = ViewModel.GetSelectedObjectLineMode();
			runningEditButton?.SetBackgroundResource(type == BrushMode.Running ? Resource.Drawable.bg_toggle_button_left_sel : Resource.Drawable.bg_toggle_button_left_norm);
			runningEditButton?.SetImageResource(type == BrushMode.Running ? Resource.Drawable.icon_running_sel : Resource.Drawable.icon_running_norm);

			satinEditButton?.SetBackgroundResource(type == BrushMode.Satin ? Resource.Drawable.bg_toggle_button_left_sel : Resource.Drawable.bg_toggle_button_left_norm);
			satinEditButton?.SetImageResource(type == BrushMode.Satin ? Resource.Drawable.icon_satin_sel : Resource.Drawable.icon_satin_norm);
		}

		/// <summary>
		/// Only Select, Draw, Eraser and BackgroundImage get tabs; Edit, Sew and Preview are
		/// reached in other ways and never have a tab of their own.
		/// </summary>
		private readonly Dictionary<FreeEditMode, (string, int)> toolbarItems = new()
		{
			{ FreeEditMode.Select, (I18N.SelectTool, Resource.Drawable.icon_select) },
			{ FreeEditMode.Draw, (I18N.DrawTool, Resource.Drawable.icon_drawing) },
			{ FreeEditMode.Eraser, (I18N.EraserTool, Resource.Drawable.icon_eraser) },
			{ FreeEditMode.BackgroundImage, (I18N.BackgroundTool, Resource.Drawable.icon_image) }
		};

		/// <summary>
		/// Runs when the view model raises CanvasSizeChanged. The indicator also sets isProcessing,
		/// so back presses are ignored while ChangeCanvasSize runs; every subview is repainted
		/// afterwards.
		/// </summary>
		private async void CanvasSizeDidChange()
		{
			UpdateIndicatorView(true);
			await ViewModel.ChangeCanvasSize();
			UpdateIndicatorView(false);

			scrollView?.InvalidateAllSubView(); ;
		}

		private void InitEditToolBar()
		{
			bottomToolBar = FindViewById<FrameLayout>(Resource.Id.bottom_tool_bar);

			mainEditToolbar = FindViewById<TabLayout>(Resource.Id.main_edit_toolbar);
			if (mainEditToolbar != null)
			{
				// The underline indicator is removed because UpdateEditTabItem shows the selection
				// by recoloring each tab's icon and title.
				mainEditToolbar.SetSelectedTabIndicator(null);
				mainEditToolbar.LongClickable = false;
				foreach (var item in toolbarItems)
				{
					// The row is inflated with no parent and then becomes the tab's custom view;
					// UpdateEditTabItem later finds item_icon and item_title inside it.
					var v = LayoutInflater.From(this)?.Inflate(Resource.Layout.row_edit_main_item, null);
					v?.FindViewById<ImageView>(Resource.Id.item_icon)?.SetImageResource(item.Value.Item2);
					var tv = v?.FindViewById<TextView>(Resource.Id.item_title);
					if (tv != null)
					{
						tv.Text = item.Value.Item1;
					}

					var tab = mainEditToolbar.NewTab();
					tab.SetCustomView(v);
					// The enum's integer value becomes the tab id, and the handler turns it back
					// into a mode with Enum.Parse on its string form.
					tab.SetId((int)item.Key);
					mainEditToolbar.AddTab(tab);
				}
				// The handler is attached only after all tabs are added, so the selection
				// TabLayout makes while adding the first tab does not change the mode.
				mainEditToolbar.TabSelected += MainEditToolbar_TabSelected;
			}

			penDetailLinearLayout = FindViewById<LinearLayout>(Resource.Id.pen_detail_linear_layout);

			arrowToolBarLayout = FindViewById<LinearLayout>(Resource.Id.arrow_tool_bar_layout);

			objectEditDetailLinearLayout = FindViewById<LinearLayout>(Resource.Id.object_edit_detail_linear_layout);
			eraserDetailRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.eraser_detail_relative_layout);

			imageDetailLinearLayout = FindViewById<LinearLayout>(Resource.Id.image_detail_linear_layout);

			imageDeleteRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.delete_image_relative_layout);

			// 変更
			bgImageChangeBtn = FindViewById<RelativeLayout>(Resource.Id.change_image_btn);
			{
				var tv = FindViewById<TextView>(Resource.Id.change_image_tv);
				if (tv != null)
				{
					tv.Text = I18N.BGImageChangeButton;
				}
			}
			// Passing true makes ClickImageItem open the picker even when a background already
			// exists, instead of switching to Sew.
			bgImageChangeBtn!.Click += (sender, e) => ClickImageItem(true);

			// 削除
			bgImageDeleteBtn = FindViewById<RelativeLayout>(Resource.Id.bg_image_delete_relativeLayout);
			{
				var tv = FindViewById<TextView>(Resource.Id.bg_image_delete_tv);
				if (tv != null)
				{
					tv.Text = I18N.DeleteButton;
				}
			}
			// A click is ignored when CheckIntervalOnClick returns true. The canvas repaints only
			// when the deletion reports success, but the delete row is hidden in either case.
			bgImageDeleteBtn!.Click += (sender, e) =>
			{
				if (ViewModel.CheckIntervalOnClick()) { return; }
				if (ViewModel.DeleteBackgroundImage())
				{
					scrollView?.EditableView?.Invalidate();
				}
				UpdateBgImageToolBar(false);
			};

			bgImageSeekBarMessageTV = FindViewById<TextView>(Resource.Id.seek_bar_message);
			bgImageSeekBarMessageTV!.Text = I18N.ChangeBGImageAlphaMessage;

			arrowToastText = FindViewById<TextView>(Resource.Id.status_message_tv);
			arrowToastText!.Text = I18N.TapDragToSelectObject;

			undoRedoLinearLayout = FindViewById<LinearLayout>(Resource.Id.undo_redo_linear_layout);
		}

		// Event
		private void MainEditToolbar_TabSelected(object? sender, TabLayout.TabSelectedEventArgs e)
		{
			// Converts the tapped tab back to a mode. Draw, Select and Eraser are also stored as
			// RollBackMode, while BackgroundImage is not. If parsing or anything after it throws,
			// the exception is swallowed and the mode stays unchanged.
			var tab = e.Tab;
			if (tab == null) { return; }

			try
			{
				var tabMode = Enum.Parse<FreeEditMode>((tab.Id).ToString());
				WillTapButton();

				if (tabMode == FreeEditMode.Draw
					|| tabMode == FreeEditMode.Select
					|| tabMode == FreeEditMode.Eraser)
				{
					ViewModel.RollBackMode = tabMode;
				}

				if (tabMode == FreeEditMode.Select)
				{
					// Edit counts as part of the Select tab, so tapping Select while an object is
					// being edited keeps Edit instead of dropping the selection.
					if (ViewModel.CurrentMode != FreeEditMode.Select && ViewModel.CurrentMode != FreeEditMode.Edit)
					{
						ViewModel.CurrentMode = FreeEditMode.Select;
					}
					return;
				}

				// Setting CurrentMode raises PropertyChanged; OnPropertyChanged then refreshes the
				// toolbars and, for BackgroundImage, ClickItemSelected opens the picker or
				// switches to Sew.
				ViewModel.CurrentMode = tabMode;
			}
			catch
			{ }
		}

		/// <summary>
		/// For each tab, works out from IsSelectedToolbar whether it matches CurrentMode and
		/// selects it in code if TabLayout's selection differs. That selection fires TabSelected
		/// again, and the handler leaves Edit untouched or re-sets the same mode. The icon and
		/// title colors are then set, and a tab whose id fails to parse is skipped.
		/// </summary>
		private void UpdateEditTabItem()
		{
			if (mainEditToolbar == null) { return; }
			for (int i = 0; i < mainEditToolbar.TabCount; i++)
			{
				var Tab = mainEditToolbar.GetTabAt(i);

				if (Tab == null) { continue; }
				try
				{
					var mode = Enum.Parse<FreeEditMode>(Tab.Id.ToString());
					var selected = IsSelectedToolbar(mode);

					var selectedIndex = mainEditToolbar.SelectedTabPosition;
					if (selected && selectedIndex != i)
					{
						mainEditToolbar.SelectTab(Tab);
					}

					var icon = Tab.CustomView?.FindViewById<ImageView>(Resource.Id.item_icon);
					if (icon != null)
					{
						icon.SetBackgroundResource(selected ? Resource.Drawable.bg_toggle_button_left_sel : Resource.Drawable.bg_toggle_button_left_norm);
						icon.ImageTintList = ContextCompat.GetColorStateList(this, selected ? Resource.Color.color_accent : Resource.Color.color_text_secondary);
					}

					var textView = Tab.CustomView?.FindViewById<TextView>(Resource.Id.item_title);
					if (textView != null)
					{
						textView!.SetTextColor(ContextCompat.GetColorStateList(this, selected ? Resource.Color.color_accent : Resource.Color.color_text_secondary));
					}
				}
				catch
				{ 
				}
			}
		}

		/// <summary>
		/// The tab bar is hidden in Sew. Each detail panel is visible only in its own mode, and the
		/// pen settings container is closed whenever the mode is not Draw, so it cannot stay open
		/// over another tool.
		/// </summary>
		private void UpdateEditSubToolBar()
		{
			if (mainEditToolbar == null) { return; }
			mainEditToolbar.Visibility = ViewModel.CurrentMode == FreeEditMode.Sew ? ViewStates.Gone : ViewStates.Visible;

			penDetailLinearLayout?.IsHide(ViewModel.CurrentMode != FreeEditMode.Draw);
			arrowToolBarLayout?.IsHide(ViewModel.CurrentMode != FreeEditMode.Select);

			if (ViewModel.CurrentMode != FreeEditMode.Draw)
			{
				penSettingContainer?.IsHide(true);
			}

			objectEditDetailLinearLayout?.IsHide(ViewModel.CurrentMode != FreeEditMode.Edit);
			eraserDetailRelativeLayout?.IsHide(ViewModel.CurrentMode != FreeEditMode.Eraser);
		}

		/// <summary>
		/// With isInit true it finds the seek bar, sets its range from the view model and binds
		/// progress to CurrentBackgroundImageOpacity. It must run once with true before any call
		/// with false, or the null check returns early. RefreshToolBar passes true only from
		/// OnCreate.
		/// </summary>
		private void UpdateBackgroundImageToolBar(bool isInit)
		{
			if (isInit)
			{
				bgImageSeekBar = FindViewById<AppCompatSeekBar>(Resource.Id.change_canvas_brightness_seekBar);
				bgImageSeekBar!.Min = ViewModel.MinBackgroundImageOpacity;
				bgImageSeekBar.Max = ViewModel.MaxBackgroundImageOpacity;
				bgImageSeekBar.ProgressChanged += (sender, e) => ViewModel.CurrentBackgroundImageOpacity = e.Progress;
			}

			if (bgImageSeekBar == null) { return; }
			// Setting Progress in code also raises ProgressChanged, which writes the same value
			// back to CurrentBackgroundImageOpacity.
			bgImageSeekBar!.Progress = ViewModel.CurrentBackgroundImageOpacity;

			var editFooter = ViewModel.CurrentMode == FreeEditMode.Sew;
			if (undoRedoLinearLayout != null) undoRedoLinearLayout.Visibility = editFooter ? ViewStates.Gone : ViewStates.Visible;
			if (imageDetailLinearLayout != null) imageDetailLinearLayout.Visibility = editFooter ? ViewStates.Visible : ViewStates.Gone;
			UpdateBgImageToolBar(true);
		}

		/// <summary>
		/// Used with true each time the image toolbar refreshes, and with false right after the
		/// background is deleted.
		/// </summary>
		private void UpdateBgImageToolBar(bool enable)
		{
			if (imageDeleteRelativeLayout == null) return;
			imageDeleteRelativeLayout.Visibility = enable ? ViewStates.Visible : ViewStates.Gone;
		}

		// eraser
		private void InitEraserUI()
		{
			var progerssBar = FindViewById<AppCompatSeekBar>(Resource.Id.eraser_size);
			progerssBar!.Min = (int)ViewModel.MinEraserSizeMM;
			progerssBar.Max = (int)ViewModel.MaxEraserSizeMM;
			progerssBar.Progress = (int)ViewModel.CurrentEraserSizeMM;
			progerssBar.ProgressChanged += (sender, e) => ViewModel.CurrentEraserSizeMM = e.Progress;
			progerssBar.SetOnTouchListener(this);

			eraserSizeView = FindViewById<EraserSizeView>(Resource.Id.embroidery_eraser_size_view);
			// The outline provider rounds the preview's corners, and ClipToOutline keeps the
			// drawing inside them.
			eraserSizeView!.ClipToOutline = true;
			eraserSizeView.OutlineProvider = new MagnifierOutlineProvider(this, Resource.Dimension.grand24);
			eraserSizeView.Paint = EraserSizePaint;
		}

		private EraserSizeView? eraserSizeView;

		/// <summary>
		/// The drawing itself is done by PaintErase in the view model; true is returned after it
		/// runs.
		/// </summary>
		private bool EraserSizePaint(SKCanvas canvas, double width, double height)
		{
			ViewModel.PaintErase(canvas, width, height);
			return true;
		}

		// Touch for Change
		// 指が触れた時：EraserSizeView Show
		// 指が触れた以外の時：EraserSizeView GONE
		public bool OnTouch(View? v, MotionEvent? e)
		{
			// Only the eraser seek bar registers this listener. Returning false lets the seek bar
			// go on handling the touch and move its thumb.
			switch (e?.Action)
			{
				case MotionEventActions.Down:
					eraserSizeView!.IsHide(false);
					break;
				case MotionEventActions.Up:
				case MotionEventActions.Cancel:
				case MotionEventActions.Outside:
					eraserSizeView!.IsHide(true);
					break;
			}
			return false;
		}

		private AppCompatImageButton? runningButton;
		private AppCompatImageButton? satinButton;
		private AppCompatImageButton? settingButton;
		private FragmentContainerView? penSettingContainer;
		private EmbroideryDrawSettingsFragment? settingFragment;

		/// <summary>
		/// The settings fragment is added once and only shown or hidden afterwards. Its
		/// EditDelegate is copied here and again in InitEditView, because the canvas delegate is
		/// assigned only after InitData loads the canvas.
		/// </summary>
		private void InitPenTools()
		{
			// Setting
			penSettingContainer = FindViewById<FragmentContainerView>(Resource.Id.pen_setting_container)!;
			settingFragment = new EmbroideryDrawSettingsFragment();
			settingFragment.ViewModel.EditDelegate = ViewModel.EditDelegate;
			settingFragment.DidClose = () => { penSettingContainer?.IsHide(true); };
			SupportFragmentManager?.BeginTransaction()?.Add(Resource.Id.pen_setting_container, settingFragment)?.Commit();

			// Mode
			settingButton = FindViewById<AppCompatImageButton>(Resource.Id.pen_setting_btn);
			runningButton = FindViewById<AppCompatImageButton>(Resource.Id.running_btn);
			satinButton = FindViewById<AppCompatImageButton>(Resource.Id.satin_btn);

			settingButton!.Click += (_, e) =>
			{
				// InitData is called on every open, so the fragment shows current values rather
				// than those from its last opening.
				penSettingContainer?.IsHide(false);
				settingFragment?.InitData();
			};
			// Setting PenMode raises a notification that OnPropertyChanged answers with
			// UpdatePenModeButton.
			runningButton!.Click += (sender, e) => ViewModel.PenMode = BrushMode.Running;
			satinButton!.Click += (sender, e) => ViewModel.PenMode = BrushMode.Satin;

			UpdatePenModeButton();
		}

		/// <summary>
		/// Builds a list with one state, enabled, whose color is the long value cast to int.
		/// </summary>
		private ColorStateList GetColorStateList(long color)
		{
			int[] colors = [(int)color];
			int[][] states = [[Android.Resource.Attribute.StateEnabled]];
			return new ColorStateList(states, colors);
		}

		private PorterDuff.Mode GetTintMode(long color)
		{
			// A positive color gives Src, and zero or a negative value gives Add; for example, 0
			// maps to Add.
			return color > 0 ? PorterDuff.Mode.Src : PorterDuff.Mode.Add;
		}

		private void UpdatePenModeButton()
		{
			// 曲線モード
			runningButton!.SetBackgroundResource(ViewModel.PenMode == BrushMode.Running ? Resource.Drawable.bg_toggle_button_left_sel : Resource.Drawable.bg_toggle_button_left_norm);
			runningButton!.SetImageResource(ViewModel.PenMode == BrushMode.Running ? Resource.Drawable.icon_running_sel : Resource.Drawable.icon_running_norm);
			// 塗りつぶしモード
			satinButton!.SetBackgroundResource(ViewModel.PenMode == BrushMode.Satin ? Resource.Drawable.bg_toggle_button_left_sel : Resource.Drawable.bg_toggle_button_left_norm);
			satinButton!.SetImageResource(ViewModel.PenMode == BrushMode.Satin ? Resource.Drawable.icon_satin_sel : Resource.Drawable.icon_satin_norm);
		}

		/// <summary>
		/// Builds the square magnifier that OnPropertyChanged adds to rootLayout on a held touch.
		/// It is sized from the grand_60 dimension, pinned to the top end corner with margins,
		/// raised by elevation and rounded by MagnifierOutlineProvider.
		/// </summary>
		private MagnifierView CreateMagnifierView()
		{
			var layoutParams = new RelativeLayout.LayoutParams(
				AppGlobal.DimensionPixelSize(this, Resource.Dimension.grand_60),
				AppGlobal.DimensionPixelSize(this, Resource.Dimension.grand_60))
			{
				TopMargin = AppGlobal.DimensionPixelSize(this, Resource.Dimension.grand24),
				MarginEnd = AppGlobal.DimensionPixelSize(this, Resource.Dimension.grand8),
			};
			layoutParams.AddRule(LayoutRules.AlignParentEnd);
			layoutParams.AddRule(LayoutRules.AlignParentTop);
			return new MagnifierView(this)
			{
				Elevation = AppGlobal.DimensionPixelSize(this, Resource.Dimension.grand8),
				LayoutParameters = layoutParams,
				ClipToOutline = true,
				OutlineProvider = new MagnifierOutlineProvider(this, Resource.Dimension.grand20),
				Paint = MagnifierPaint
			};
		}

		/// <summary>
		/// Draws the editable canvas into the magnifier; InitEditView makes it repaint after every
		/// canvas paint through DidPaintSurface.
		/// </summary>
		private bool MagnifierPaint(SKCanvas canvas, double width, double height)
		{
			scrollView!.EditableView!.ViewModel.DrawToCanvas(canvas, width, height);
			return true;
		}

		/// <summary>
		/// Gives a view a rounded-rectangle outline whose corner radius is read from a dimension
		/// resource on each query. The eraser preview and the magnifier pass different radii.
		/// </summary>
		private class MagnifierOutlineProvider : ViewOutlineProvider
		{
			private readonly Context context;
			private readonly int dimensId;

			public MagnifierOutlineProvider(Context context, int dimensId)
			{
				this.context = context;
				this.dimensId = dimensId;
			}

			public override void GetOutline(View? view, Outline? outline)
			{
				// A null view gives a 0 by 0 outline.
				outline?.SetRoundRect(0, 0, view?.Width ?? 0, view?.Height ?? 0, AppGlobal.DimensionPixelSize(context, dimensId));
			}
		}

		#region TitleBar
		/// <summary>
		/// The title row is shown outside Sew, while doneTev is shown only in Sew, so each state
		/// has one way to finish.
		/// </summary>
		private LinearLayout? mainEditTitleToolbar;

		private TextView? endEditTev;
		private TextView? saveTev;
		private TextView? doneTev;

		private AppCompatImageButton? undoBtn;
		private AppCompatImageButton? redoBtn;

		/// <summary>
		/// Navigation is routed to this activity's OnClick, and a NavigationClick handler is also
		/// attached. Both run the same cancel check, which may show the discard alert.
		/// </summary>
		private void InitTitleBar()
		{
			NavigationEnable = true;
			AppTitleBar?.SetNavigationOnClickListener(null);
			AppTitleBar?.SetNavigationOnClickListener(this);
			AppTitleBar!.NavigationClick +=
				(_, e) =>
				{
					WillTapButton();
					if (ViewModel.OnClickCancelButton())
					{
						ShowCloseActivityAlert();
					}
				};

			mainEditTitleToolbar = FindViewById<LinearLayout>(Resource.Id.main_edit_title_toolbar);

			saveTev = FindViewById<TextView>(Resource.Id.main_edit_save_tev);
			InitBarButton(saveTev, I18N.SaveButton, () =>
			{
				if (ViewModel.CheckIntervalOnClick()) { return; }

				WillTapButton();

				// Saving needs drawable content; when CanPreview is false only a dialog is shown.
				if (!ViewModel.CanPreview)
				{
					DialogUtil.ShowNoTitleOKDialog(this, I18N.NotDataCanPreview);
					return;
				}

				ViewModel.ClearSelection();
				scrollView?.EditableView?.Invalidate();

				// One-shot callback: a successful save stores the chosen file name in the pattern
				// and then unhooks itself, so later saves do not reuse it.
				saveManager!.SavedAction = (fileName) =>
				{
					ViewModel.CurrentEditData!.Pattern.Name = fileName;
					saveManager.SavedAction = null;
				};
				saveManager!.OnClickSaveButton(ViewModel.CurrentEditData!.Pattern.Name);
			});
		
			endEditTev = FindViewById<TextView>(Resource.Id.main_edit_end_tev);
			InitBarButton(endEditTev, I18N.FinishButton, () =>
			{
				if (ViewModel.CheckIntervalOnClick()) { return; }
				WillTapButton();
				ClickEditEndButton();
			});

			doneTev = FindViewById<TextView>(Resource.Id.main_edit_done_tev);
			{
				InitBarButton(doneTev, I18N.FinishButton, () =>
				{
					if (ViewModel.CheckIntervalOnClick()) { return; }
					// In Sew mode, Done is handed entirely to the view model.
					ViewModel.OnClickDoneButton();
				});
			}

			undoBtn = FindViewById<AppCompatImageButton>(Resource.Id.main_edit_undo_btn);
			redoBtn = FindViewById<AppCompatImageButton>(Resource.Id.main_edit_redo_btn);
			// Both start in the disabled color until a RefreshUndoRedoUI notification recolors
			// them. Only the tint changes, so clicks still reach Undo and Redo.
			undoBtn!.ImageTintList = GetUndoButtonColor(false);
			redoBtn!.ImageTintList = GetUndoButtonColor(false);

			undoBtn.Click += (sender, e) => { WillTapButton(); ViewModel.Undo(); };
			redoBtn.Click += (sender, e) => { WillTapButton(); ViewModel.Redo(); };
		}

		/// <summary>
		/// Needs a non-null view. It sets the label, the enabled color, a rounded outline and a
		/// click that runs the given action.
		/// </summary>
		private void InitBarButton(TextView? btn, string text, System.Action clickAction)
		{
			btn!.Text = text;
			btn.SetTextColor(GetBarButtonColor(true));
			btn.ClipToOutline = true;
			btn.OutlineProvider = new BarButtonOutlineProvider();
			btn.Click += (sender, e) => clickAction();
		}

		private void UpdateTitleBar()
		{
			if (mainEditTitleToolbar == null || doneTev == null) { return; }
			mainEditTitleToolbar.Visibility = ViewModel.CurrentMode == FreeEditMode.Sew ? ViewStates.Gone : ViewStates.Visible;
			doneTev.Visibility = ViewModel.CurrentMode == FreeEditMode.Sew ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Disabled while ImportImage loads a picture, so Done cannot run on a half-loaded
		/// background.
		/// </summary>
		private void UpdateDoneButton(bool isEnable)
		{
			if (doneTev == null) { return; }
			doneTev.Enabled = isEnable;
			doneTev.SetTextColor(GetBarButtonColor(isEnable));
		}

		private ColorStateList GetBarButtonColor(bool enable)
		{
			return ContextCompat.GetColorStateList(this, enable ? Resource.Color.coloPrimaryControl : Resource.Color.coloPrimaryDisabled)!;
		}

		private ColorStateList GetUndoButtonColor(bool enable)
		{
			return ContextCompat.GetColorStateList(this, enable ? Resource.Color.color_accent : Resource.Color.coloPrimaryDisabled)!;
		}
		#endregion

		// Main
		protected override async void OnCreate(Bundle? savedInstanceState)
		{
			if (ExtraManagementUtil.Instance().GetObject("EditDataParameter") is string data)
			{
				ViewModel.CurrentEditData = JsonConvert.DeserializeObject<EditDataParameter>(data);
			}
			else
			{
				base.OnCreate(savedInstanceState);
				Finish();
				return;
			}

			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.activity_embroidery_draw);
			StatusBarUtil.SetStatusBarEditColor(this, Resource.Color.colorPrimary);

			InitView();
			// The toolbar refresh waits for loading so it reflects the mode and canvas that
			// InitData set up.
			await InitData();

			RefreshToolBar();
		}

		/// <summary>
		/// For any source other than New, the SVG is loaded behind the indicator; the result pairs
		/// a success flag with the loaded canvas size, which replaces CustomSize. A failure shows
		/// an error whose dismissal finishes the activity. New drawings start blank at the view
		/// model's canvas size.
		/// </summary>
		private async Task InitData()
		{
			if (ViewModel.CurrentEditData!.From != EditorFrom.New)
			{
				UpdateIndicatorView(true);
				var ret = await scrollView!.EditableView!.ViewModel.LoadSVG(ViewModel.GetSVGFileContent());
				UpdateIndicatorView(false);

				if (!ret.Item1)
				{
					DialogUtil.ShowErrorTitleOKDialog(this, I18N.ErrorInternal, (_) => { Finish(); });
					return;
				}

				ViewModel.CurrentEditData.CustomSize = CustomSize.FromFreeEditCanvasSize(ret.Item2);
			}
			else
			{
				scrollView!.EditableView!.ViewModel.CreateNew(ViewModel.CanvasSize.ToFreeEditCanvasSize());
			}

			InitEditView();
			// isNewEmbroidery is true only for the Convert source.
			saveManager = new SaveAlertManager(this, SaveType.Embroidery,
				ViewModel.GetCanvasEditDelegate()!.Document!.DrawManager,
				isNewEmbroidery: ViewModel.CurrentEditData.From == EditorFrom.Convert,
				thumbnailPath: ViewModel.CurrentEditData.ThumbnailPath);

			// Registered last, once the canvas and save manager exist; OnDestroy removes it again.
			ViewModel.AddHistoryChangeListener();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Restores the picker mode that InitView switched to EmbroideryDraw.
			ImagePickerFragment.PickModel = ImagePickerFragment.ImagePickMode.Normal;
			ViewModel.RemoveHistoryChangeListener();
		}

		private void InitView()
		{
			// MARK: InitView
			ImagePickerFragment.PickModel = ImagePickerFragment.ImagePickMode.EmbroideryDraw;

			// The Init calls below depend on scrollView and rootLayout being found first.
			SetCustomSupportActionBar("");

			scrollView = FindViewById<FreeEditableScrollView>(Resource.Id.embroidery_draw_scroll_view);
			rootLayout = FindViewById<RelativeLayout>(Resource.Id.embroidery_draw_rootLayout);

			InitTitleBar();
			InitEditToolBar();
			InitPenTools();
			InitEraserUI();
			InitEditTools();
		}

		/// <summary>
		/// The Select tab is highlighted for both Select and Edit, and every other tab only for its
		/// own mode. In Sew or Preview, no tab matches.
		/// </summary>
		private bool IsSelectedToolbar(FreeEditMode toolMode)
		{
			if (toolMode == FreeEditMode.Select)
			{
				return ViewModel.CurrentMode == FreeEditMode.Select || ViewModel.CurrentMode == FreeEditMode.Edit;
			}
			return toolMode == ViewModel.CurrentMode;
		}

		/// <summary>
		/// isInit is true only for the first call from OnCreate, where UpdateBackgroundImageToolBar
		/// sets up the seek bar.
		/// </summary>
		private void RefreshToolBar(bool isInit = true)
		{
			// MARK: Title
			UpdateTitleBar();
			UpdateEditTabItem();
			UpdateEditSubToolBar();
			UpdateBackgroundImageToolBar(isInit);

			// Canvas Size
			ViewModel.ShowSize = ViewModel.CurrentMode.IsShowCanvasSize();

			if (ViewModel.CurrentMode == FreeEditMode.Edit)
			{
				UpdateEditEmbTypeButtons();
			}
		}

		/// <summary>
		/// Pushes mode, colors and canvas-size display settings into the canvas view model. The
		/// text size is converted from dip to pixels; for example, 12 at a density of 2 gives 24.
		/// EditModeDidChangeByCore sends mode changes made by the canvas back into CurrentMode.
		/// </summary>
		private void InitEditView()
		{
			scrollView!.EditableView!.ViewModel.EditMode = ViewModel.CurrentMode;
			scrollView.EditableView.ViewModel.IsShowCanvasSizeText = ViewModel.ShowSize;
			scrollView.EditableView.ViewModel.GetCanvasSizeString = ViewModel.GetCanvasSizeString;
			scrollView.EditableView.ViewModel.CanvasSizeTextSize =
				TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.CanvasSizeTextSizePT, Resources!.DisplayMetrics);

			scrollView.EditableView.ViewModel.BackgroundColor = Resources!.GetColor(Resource.Color.colorPrimary).ToSKColor();
			scrollView.EditableView.ViewModel.SelectedBorderColor = Resources!.GetColor(Resource.Color.color_accent).ToSKColor();
			scrollView.EditableView.ViewModel.EditModeDidChangeByCore = () => { ViewModel.CurrentMode = scrollView!.EditableView!.ViewModel.EditMode; };
			scrollView.EditableView.DidPaintSurface = () => magnifierView?.Invalidate();
			scrollView.EditableView.Invalidate();

			// Held as a weak reference and shared with the settings fragment, so setting changes
			// reach the canvas without either holder keeping it alive.
			ViewModel.EditDelegate = new WeakReference<ICanvasEditDelegate>(scrollView.EditableView.ViewModel);
			settingFragment!.ViewModel.EditDelegate = ViewModel.EditDelegate;
			// Canvas touch state goes to the view model, whose TouchChanged notification shows or
			// removes the magnifier.
			scrollView.TouchChanged = (ret) => { ViewModel.TouchChanged = ret; };
		}

		private void WillTapButton()
		{
			// When the view model's WillTapButton returns true, InterruptPenEraser is not called
			// because of the short-circuit. If either returns true, every subview repaints and the
			// touch state is reset to NotTouch, which removes any magnifier.
			if (ViewModel.WillTapButton() || scrollView!.EditableView!.ViewModel.InterruptPenEraser())
			{
				scrollView?.InvalidateAllSubView();
				scrollView?.TouchChanged?.Invoke(TouchState.NotTouch);
			}
		}

		// ViewModleのイベントハンドリング
		#region event
		public override async void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(EmbroideryDrawViewModel.PenMode):
					UpdatePenModeButton();
					break;

				case nameof(EmbroideryDrawViewModel.CurrentMode):
					// The refresh is posted to the main thread. The toolbars update first, then
					// the mode goes to the canvas, and Preview and Sew also reset the zoom to 1
					// before repainting.
					MainThread.BeginInvokeOnMainThread(() =>
					{
						RefreshToolBar(false);
						ClickItemSelected();
						scrollView!.EditableView!.ViewModel.EditMode = ViewModel.CurrentMode;
						if (ViewModel.CurrentMode == FreeEditMode.Preview || ViewModel.CurrentMode == FreeEditMode.Sew)
						{
							scrollView!.EditableView!.ViewModel.CurrentCanvasScale = 1;
						}
						scrollView!.EditableView!.Invalidate();
					});
					break;

				case nameof(EmbroideryDrawViewModel.CurrentBackgroundImageOpacity):
					scrollView!.EditableView!.Invalidate();
					break;

				case nameof(EmbroideryDrawViewModel.ShowSize):
					scrollView!.EditableView!.ViewModel.IsShowCanvasSizeText = ViewModel.ShowSize;
					break;

				case nameof(EmbroideryDrawViewModel.RefreshUndoRedoUI):
					undoBtn!.ImageTintList = GetUndoButtonColor(ViewModel.CanUndo);
					redoBtn!.ImageTintList = GetUndoButtonColor(ViewModel.CanRedo);
					scrollView!.EditableView!.Invalidate();
					break;

				case nameof(EmbroideryDrawViewModel.ResetEditViewScale):
					scrollView!.EditableView!.ViewModel.CurrentCanvasScale = 1;
					break;

				// A touch must last MagnifierDelayMS before the magnifier appears. The check after
				// the delay skips it if the touch ended in the meantime or a magnifier already
				// exists, so overlapping notifications do not add two. NotTouch removes it and
				// clears the field.
				case nameof(EmbroideryDrawViewModel.TouchChanged):
					switch (ViewModel.TouchChanged)
					{
						case TouchState.Touched:
							await Task.Delay(ViewModel.MagnifierDelayMS);
							if (ViewModel.TouchChanged == TouchState.NotTouch || magnifierView != null) { break; }
							magnifierView = CreateMagnifierView();
							rootLayout!.AddView(magnifierView);
							break;

						case TouchState.NotTouch:
							if (magnifierView == null) { break; }
							rootLayout!.RemoveView(magnifierView);
							magnifierView = null;
							break;
					}
					break;


				case nameof(EmbroideryDrawViewModel.CurrentEraserSizeMM):
					eraserSizeView!.Invalidate();
					break;

				// Runs as an async void call, so this handler returns before the resize finishes.
				case nameof(EmbroideryDrawViewModel.CanvasSizeChanged):
					CanvasSizeDidChange();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Only BackgroundImage has an action on entry: ClickImageItem either switches to Sew to
		/// adjust an existing background or opens the picker.
		/// </summary>
		private void ClickItemSelected()
		{
			switch (ViewModel.CurrentMode)
			{
				case FreeEditMode.BackgroundImage:
					ClickImageItem();
					break;
			}
		}

		[Obsolete]
		public override void OnBackPressed()
		{
			// Ignored while the indicator is showing. Otherwise a pending cancel shows the discard
			// alert, an open picker is popped by the base handler, and in every other case back
			// does nothing.
			if (isProcessing) { return; }

			WillTapButton();
			if (ViewModel.OnClickCancelButton()) { ShowCloseActivityAlert(); }
			else if (SupportFragmentManager.Fragments.Any(f => f is ImagePickerFragment))
			{
				base.OnBackPressed();
				return;
			}
			else { return; }
		}

		/// <summary>
		/// Receives the title bar's navigation clicks and applies the same cancel check as back.
		/// </summary>
		public void OnClick(View? v)
		{
			WillTapButton();
			if (ViewModel.OnClickCancelButton()) { ShowCloseActivityAlert(); }
		}

		// ImagePicker
		private void ClickImageItem(bool isChangeImage = false)
		{
			if (ViewModel.CheckIntervalOnClick()) { return; }

			if (ViewModel.ExistBackground && !isChangeImage)
			{
				ViewModel.CurrentMode = FreeEditMode.Sew;
				return;
			}

			var fragment = new ImagePickerFragment()
			{
				CameraShow = true,
				NavigationIconShow = true,
				ClickCloseBtn = () =>
				{
					SupportFragmentManager.PopBackStack();
					ViewModel.OnClickCancelButton();
				}
			};

			fragment.ViewModel.IsCompressImage = true;
			CommitFragment(fragment);
		}

		/// <summary>
		/// The fragment is added over rootLayout rather than replacing it, and goes on the back
		/// stack so PopBackStack or back removes it.
		/// </summary>
		private void CommitFragment(AndroidX.Fragment.App.Fragment fragment)
		{
			var transaction = SupportFragmentManager.BeginTransaction();
			transaction.Add(Resource.Id.embroidery_draw_rootLayout, fragment);
			transaction.AddToBackStack(null);
			transaction.Commit();
		}
		#endregion

		// MARK: Method
		public void ShowCloseActivityAlert()
		{
			// Leaves through ClickTopBack only when the discard is confirmed.
			saveManager!.ShowDiscardConfirmAlert((ret) =>
			{
				if (ret) { ClickTopBack(); }
			});
		}

		#region Activity Result
		/// <summary>
		/// A result with request code 2213 and Ok imports the photo at PhotoUri. Any non-canceled
		/// result from the stitch simulator also finishes this activity.
		/// </summary>
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent? data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// Image Pick
			if (2213 == requestCode && (int)resultCode == (int)Result.Ok)
			{
				ImportImage(ImagePickerFragment.PhotoUri);
			}
			else if (RequestStitchSimulatorCode == requestCode && resultCode != Result.Canceled)
			{
				Finish();
			}
		}
		#endregion

		public void OnMediaClick(Album album, MediaItem item, int adapterPosition)
		{
			ImportImage(item.ContentUri);
		}

		/// <summary>
		/// A fresh token is created for each import. The picker is popped and the mode set to Sew,
		/// and the canvas is hidden with Done disabled until loading ends. A null uri counts as a
		/// failed load, which cancels and shows an error. The token is cancelled at the end if it
		/// is not already.
		/// </summary>
		private async void ImportImage(Android.Net.Uri? uri)
		{
			ViewModel.CancelLoadingImageToken = new CancellationTokenSource();

			SupportFragmentManager.PopBackStack();

			ViewModel.CurrentMode = FreeEditMode.Sew;
			UpdateDoneButton(false);
			scrollView!.Visibility = ViewStates.Invisible;

			var isOutofSizeLimit = false;
			var isLoaded = uri != null && await OnImageSelected(uri,
				ViewModel.CancelLoadingImageToken.Token, (res) => isOutofSizeLimit = res);

			UpdateDoneButton(true);
			scrollView!.Visibility = ViewStates.Visible;
			if (isLoaded)
			{
				scrollView?.EditableView!.Invalidate();
			}
			else
			{
				ViewModel.OnClickCancelButton();
				DialogUtil.ShowNoTitleOKDialog(this, I18N.ErrorInternal);
			}

			if (!ViewModel.CancelLoadingImageToken.IsCancellationRequested)
			{
				ViewModel.CancelLoadingImageToken.Cancel();
			}
		}

		/// <summary>
		/// Runs on a worker thread: the image is scaled, compressed to PNG and rejected when the
		/// bytes exceed MaxImportImageSize. Otherwise it is passed to ChangeBackgroundImage as
		/// base64. Cancellation is checked between steps, and any exception, cancellation included,
		/// yields false.
		/// </summary>
		private Task<bool> OnImageSelected(Android.Net.Uri uri, CancellationToken token, System.Action<bool>? sizeCheckResult = null)
		{
			return Task.Run(() =>
			{
				try
				{
					ViewModel.CancelLoadingImageToken.Token.ThrowIfCancellationRequested();

					var bitmap = ImageUtil.GetDefaultScaledImage(this, uri);
					if (bitmap != null)
					{
						ViewModel.CancelLoadingImageToken.Token.ThrowIfCancellationRequested();

						using var bitmapStream = new MemoryStream();
						// PNG is lossless, so the quality argument of 100 has no effect; after
						// compressing, the stream holds the data and the bitmap can be recycled.
						bitmap.Compress(Bitmap.CompressFormat.Png, 100, bitmapStream);
						bitmap.Recycle();
						if (bitmapStream.ToArray().Length > ViewModel.MaxImportImageSize)
						{
							sizeCheckResult?.Invoke(true);
							return false;
						}
						ViewModel.CancelLoadingImageToken.Token.ThrowIfCancellationRequested();

						var base64img = System.Convert.ToBase64String(bitmapStream.ToArray());
						ViewModel.CancelLoadingImageToken.Token.ThrowIfCancellationRequested();

						return ViewModel.ChangeBackgroundImage(base64img);
					}
					return false;
				}
				catch
				{
					return false;
				}
			}, token);
		}

		/// <summary>
		/// The canvas is saved before previewing. A save from the dialog stores the file name and
		/// opens the simulator through SavedAction, and a true result from OnClickEditEndButton
		/// also opens it. Both paths clear SavedAction afterwards.
		/// </summary>
		private void ClickEditEndButton()
		{
			if (!ViewModel.CanPreview)
			{
				DialogUtil.ShowNoTitleOKDialog(this, I18N.NotDataCanPreview);
				return;
			}

			ViewModel.ClearSelection();
			scrollView?.EditableView!.Invalidate();

			saveManager!.SavedAction = (fileName) =>
			{
				ViewModel.CurrentEditData!.Pattern.Name = fileName;
				MainThread.BeginInvokeOnMainThread(() => ToStitchSimulatorActivity());
				saveManager.SavedAction = null;
			};
			saveManager.OnClickEditEndButton((ret) =>
			{
				if (ret)
				{
					MainThread.BeginInvokeOnMainThread(() => ToStitchSimulatorActivity());
				}
				saveManager.SavedAction = null;
			}, ViewModel.CurrentEditData!.Pattern.Name);
		}
		/// <summary>
		/// Matched in OnActivityResult to finish this activity when the simulator returns with
		/// anything other than Canceled.
		/// </summary>
		public const int RequestStitchSimulatorCode = 2002;
		private SaveAlertManager? saveManager;

		private RelativeLayout? rootLayout;
		private FreeEditableScrollView? scrollView;
		private MagnifierView? magnifierView;

		/// <summary>
		/// The indicator and isProcessing always change together, so back presses stay blocked only
		/// while it is visible.
		/// </summary>
		private void UpdateIndicatorView(bool isShow)
		{
			isProcessing = isShow;
			FindViewById<FrameLayout>(Resource.Id.embroidery_draw_indicatorView)?.IsHide(!isShow);
		}

		private bool isProcessing = false;

		private async void ToStitchSimulatorActivity()
		{
			try
			{
				UpdateIndicatorView(true);
				// CreatePesx returns a success flag and the generated data; on failure only a
				// dialog is shown.
				var (retVal, retResult) = await ViewModel.CreatePesx();
				UpdateIndicatorView(false);

				if (!retVal)
				{
					DialogUtil.ShowNoTitleOKDialog(this, I18N.NotDataCanPreview);
					return;
				}

				// Raises ResetEditViewScale, which OnPropertyChanged answers by resetting the
				// canvas zoom to 1.
				ViewModel.ResetEditViewScale = true;
				StitchSimulatorViewModel.GetFrames = ViewModel.GetFrames;

				StitchSimulatorActivity.SetPesxResource(retResult);
				StitchSimulatorActivity.SetDstResource(ViewModel.GetTransferData());
				StitchSimulatorActivity.SetPatternResource(ViewModel.CurrentEditData!.Pattern);

				var bundle = new Bundle();
				// The aspect ratio is canvas height divided by width; for example, 130 by 100
				// gives 1.3.
				bundle.PutFloat("AspectRatioKey",
					(float)(ViewModel.CanvasSize.CanvasRect!.Height / ViewModel.CanvasSize.CanvasRect!.Width));
				PushActivityForResult(typeof(StitchSimulatorActivity), RequestStitchSimulatorCode, bundle);
			}
			catch
			{
				// On any exception the indicator is hidden, so back works again, and the error is
				// shown.
				UpdateIndicatorView(false);
				DialogUtil.ShowNoTitleOKDialog(this, I18N.ErrorInternal);
				ViewModel.ResetEditViewScale = true;
			}
		}
	}
}
