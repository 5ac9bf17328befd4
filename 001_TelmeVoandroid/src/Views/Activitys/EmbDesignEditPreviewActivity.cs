/*
 * Shows a preview of an edited embroidery design and sends it to a selected machine. OnCreate
 * reads the design as JSON from ExtraManagementUtil under "PreviewSourceData" and hands it to the
 * view model before the layout is built. The view model does the loading and transfer work; this
 * activity reacts to its property changes by showing or hiding the spinner, the preview and the
 * transfer button's progress, and by showing toasts and dialogs. While loading or transferring,
 * NotifyPreviewUI clears NavigationEnable, and the back handlers check that flag. Returning from
 * MachineSearchActivity goes through OnResume, which refreshes the machine panel.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using TelmeVo.android.Utils;
using TelmeVo.android.Views.Base;
using TelmeVo.android.Views.Widget;
using TelmeVo.Core;
using TelmeVo.Core.Models;
using TelmeVo.Core.ViewModels;
using Google.Android.Material.ProgressIndicator;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using System.ComponentModel;

namespace TelmeVo.android.Views.Activitys
{
    [Activity(ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.UiMode | ConfigChanges.LayoutDirection, ScreenOrientation = ScreenOrientation.Portrait)]
    public class EmbDesignEditPreviewActivity : BaseAppCompatActivity<EmbDesignEditPreviewViewModel>
    {
        TextView doneButton;

        RelativeLayout machineInfoContaier;
        RelativeLayout machineSelectedLayout;
        RelativeLayout machineUnselectedLayout;
        TextView machineTitleTV;
        TextView machineIpTV;
        ProgressButton transferButton;

        DesignEditPreviewView previewView;
        CircularProgressIndicator progressIndicator;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The JSON must reach the view model before InitView gives the preview view its
            // ViewModel and before base.OnCreate runs, so those steps see the source data. If no
            // string is stored under the key, PreviewSourceData is left unchanged.
            if (ExtraManagementUtil.Instance().GetObject("PreviewSourceData") is string previewSourceDataJson)
            {
                ViewModel.PreviewSourceData = JsonConvert.DeserializeObject<PreviewSourceData>(previewSourceDataJson);
            }
            SetContentView(Resource.Layout.activity_emb_design_edit_preview);
            SetCustomSupportActionBar("");
            StatusBarUtil.SetStatusBarEditColor(this, Resource.Color.background_edit_top);
            InitView();
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Transfer stays disabled while the spinner is visible, so returning mid-load cannot
            // start an upload.
            transferButton.Enabled = ViewModel.CanUpload && !progressIndicator.IsShown;
            // The two panels are toggled as opposites: one shows the chosen machine, the other
            // prompts the user to bind one.
            AppGlobal.IsHide(machineSelectedLayout, ViewModel.SelectedMachine == null);
            AppGlobal.IsHide(machineUnselectedLayout, ViewModel.SelectedMachine != null);
            if (ViewModel.SelectedMachine != null)
            {
                machineTitleTV.Text = ViewModel.SelectedMachine.DeviceName;
                machineIpTV.Text = ViewModel.SelectedMachine.IpAddress;
                AppGlobal.IsHide(machineIpTV, true);
            }
        }

        public override void ClickTopBack()
        {
            // NavigationEnable is false while NotifyPreviewUI reports loading or transferring, so
            // the toolbar back arrow does nothing during that time.
            if (NavigationEnable)
            {
                base.ClickTopBack();
            }
        }

        public override void OnBackPressed()
        {
            // Like ClickTopBack, the hardware back key is swallowed while a load or transfer is
            // running.
            if (NavigationEnable)
            {
                base.OnBackPressed();
            }
        }

        void InitView()
        {
            doneButton = FindViewById<TextView>(Resource.Id.DoneButton);
            doneButton.Text = I18N.FinishButton;
            doneButton.ClipToOutline = true;
            doneButton.OutlineProvider = new BarButtonOutlineProvider();
            doneButton.Click += (_, e) =>
            {
                // When the alert flag is set, the result and Finish are deferred to the dialog
                // callback. Its boolean argument c turns the flag off when true, so the alert is
                // not shown on later finishes.
                if (ViewModel.NeedNotFinishAlert)
                {
                    DialogUtil.ShowAgainDialog(this, I18N.UploadUncompletedMessage, (c) =>
                    {
                        ViewModel.NeedNotFinishAlert = !c;
                        // An Ok result with a non-null intent lets
                        // StitchSimulatorActivity.OnActivityResult pass the result on and close as
                        // well.
                        SetResult(Result.Ok, new Android.Content.Intent());
                        Finish();
                    });
                    return;
                }
                SetResult(Result.Ok, new Android.Content.Intent());
                Finish();
            };

            progressIndicator = FindViewById<CircularProgressIndicator>(Resource.Id.ProgressIndicator);
            // Inward and outward animations let Show and Hide in NotifyPreviewUI fade the spinner
            // in and out.
            progressIndicator.ShowAnimationBehavior = BaseProgressIndicator.ShowInward;
            progressIndicator.HideAnimationBehavior = BaseProgressIndicator.HideOutward;

            previewView = FindViewById<DesignEditPreviewView>(Resource.Id.Preview);
            // The preview view draws from the shared view model, so any redraw after loading only
            // needs Invalidate.
            previewView.ViewModel = ViewModel;
            previewView.Invalidate();

            machineInfoContaier = FindViewById<RelativeLayout>(Resource.Id.machineInfoContaier);
            machineInfoContaier.ClipToOutline = true;
            machineInfoContaier.OutlineProvider = new RoundCornerButtonViewOutlineProvider(this, Resource.Dimension.corner_radiu_base);
            machineInfoContaier.Click += (_, e) =>
            {
                // After the machine search screen closes, OnResume redraws the machine panel from
                // ViewModel.SelectedMachine.
                PushActivity(typeof(MachineSearchActivity));
            };

            AppCompatImageView arrowRightIV = FindViewById<AppCompatImageView>(Resource.Id.arrowRightIV);
            arrowRightIV.ClipToOutline = true;
            arrowRightIV.OutlineProvider = new RoundCornerButtonViewOutlineProvider(this, Resource.Dimension.corner_radiu_base);

            transferButton = FindViewById<ProgressButton>(Resource.Id.sendOut);
            transferButton.ExecuteText = I18N.TransferButton;
            // Tapping the button runs TransferData, which asks for confirmation first.
            // CancelAction goes straight to the view model without a prompt.
            transferButton.ExecuteAction = TransferData;
            transferButton.CancelAction = ViewModel.CancelTransfer;

            InitMachineSelectedLayout();
            InitMachineUnselectedLayout();
        }

        void InitMachineSelectedLayout()
        {
            machineSelectedLayout = FindViewById<RelativeLayout>(Resource.Id.machineSelected);
            machineTitleTV = FindViewById<TextView>(Resource.Id.machineTitle);
            machineIpTV = FindViewById<TextView>(Resource.Id.machineIp);
            FindViewById<TextView>(Resource.Id.connectedText).Text = I18N.SelectText;
        }

        void InitMachineUnselectedLayout()
        {
            machineUnselectedLayout = FindViewById<RelativeLayout>(Resource.Id.machineUnselected);
            FindViewById<TextView>(Resource.Id.unconnectedText).Text = I18N.MachineUnselectedMessage;
            TextView unconnectedButtton = FindViewById<TextView>(Resource.Id.unconnectedButtton);
            unconnectedButtton.Text = I18N.BindingText;
            unconnectedButtton.PaintFlags |= PaintFlags.UnderlineText;
        }

        /// <summary>
        /// Drives the screen from two flags. With (true, false), for an object load, the spinner
        /// shows, controls lock and the preview is hidden. With (true, true), for a transfer, the
        /// spinner hides because the transfer button shows progress itself, controls lock and the
        /// preview stays as it was. When isLoading is false, the spinner hides and controls unlock;
        /// the preview is made visible only when isTransfer is also false.
        /// </summary>
        private void NotifyPreviewUI(bool isLoading, bool isTransfer)
        {
            if (isLoading && !isTransfer)
            {
                progressIndicator.Show();
            }
            else
            {
                progressIndicator.Hide();
            }
            machineInfoContaier.Enabled = !isLoading;
            // Even after loading ends, transfer is enabled only if the view model reports
            // CanUpload.
            transferButton.Enabled = !isLoading && ViewModel.CanUpload;
            doneButton.Enabled = !isLoading;

            NavigationEnable = !isLoading;

            if (!isTransfer)
                previewView.Visibility = isLoading ? Android.Views.ViewStates.Invisible : Android.Views.ViewStates.Visible;
        }

        private void TransferData()
        {
            // The upload starts only when the dialog reports the positive button; any other button
            // value does nothing.
            DialogUtil.ShowNoTitleConfirmDialog(this, I18N.AlertDrawingThreadColor, async (ret) =>
            {
                if ((int)DialogButtonType.Positive == ret)
                {
                    await ViewModel.TransferData();
                }
            }, I18N.OKButton, I18N.CancelButton);
        }

        public override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // All handling is queued onto the main thread, so views are only touched there,
            // whichever thread raised the change.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                switch (e.PropertyName)
                {
                    case nameof(ViewModel.IsLoadingEmbObjects):
                        {
                            NotifyPreviewUI(ViewModel.IsLoadingEmbObjects, false);
                            if (!ViewModel.IsLoadingEmbObjects)
                            {
                                // Redraws once objects finish loading so the preview shows the
                                // loaded design.
                                previewView?.Invalidate();
                            }
                        }
                        break;
                    case nameof(ViewModel.IsTransfering):
                        {
                            if (ViewModel.IsTransfering)
                            {
                                // The button's own progress animation is started or cancelled
                                // before NotifyPreviewUI locks or unlocks the other controls.
                                transferButton.StartAsync();
                            }
                            else
                            {
                                transferButton.CancelAsync();
                            }
                            NotifyPreviewUI(ViewModel.IsTransfering, true);
                        }
                        break;
                    case nameof(ViewModel.TransferStatus):
                        {
                            switch (ViewModel.TransferStatus)
                            {
                                case TransferErrorCode.Success:
                                    Toast.MakeText(this, I18N.MachineTransferSuccessMessage, ToastLength.Long)?.Show();
                                    break;
                                case TransferErrorCode.ErrorFileSizeOver:
                                    DialogUtil.ShowNoTitleOKDialog(this, I18N.ErrorFileSizeOverRemainSpacing);
                                    break;
                                // Out-of-service and socket errors share the same generic transfer
                                // error message; status values not listed here show nothing.
                                case TransferErrorCode.ErrorOutOfService:
                                    DialogUtil.ShowNoTitleOKDialog(this, I18N.ErrorMachineTransfer);
                                    break;
                                case TransferErrorCode.ErrorSocket:
                                    DialogUtil.ShowNoTitleOKDialog(this, I18N.ErrorMachineTransfer);
                                    break;
                                case TransferErrorCode.ErrorConnectMachine:
                                    DialogUtil.ShowNoTitleOKDialog(this, I18N.ErrorConnectMachine);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case nameof(ViewModel.IsLayoutDelegateCorrectlyInitialized):
                        {
                            if (!ViewModel.IsLayoutDelegateCorrectlyInitialized)
                            {
                                // A false value makes the screen unusable, so the activity
                                // finishes once the error dialog is dismissed. The return only
                                // leaves the queued lambda.
                                DialogUtil.ShowErrorTitleOKDialog(this, I18N.ErrorInternal, (r) =>
                                {
                                    Finish();
                                });
                                return;
                            }
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Recomputes the canvas size text, puts the controls back in their idle, enabled state and
        /// redraws the preview.
        /// </summary>
        void UpdatePreviewView()
        {
            ViewModel.UpdateCanvasSizeText();
            NotifyPreviewUI(false, false);
            previewView?.Invalidate();
        }
    }
}
