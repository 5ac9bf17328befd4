using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ScanCanvas;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Geometry;
using TelmeVo.Core.Models;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.Utils;
using EmbMachineSDK.Core;

namespace TelmeVo.Core.ViewModels
{
    /// <summary>
    /// The transfer preview: lays out the PESX of PreviewSourceData with a LayoutDelegate and sends
    /// its DST to the machine selected in the user profile.
    /// </summary>
    public class EmbDesignEditPreviewViewModel : BaseViewModel
    {
        private bool isLoadingEmbObjects;
        private bool isTransfering;
        private bool isLayoutDelegateCorrectlyInitialized;
        private TransferErrorCode transferStatus;
        private CancellationTokenSource? transferToken;

        public PreviewSourceData PreviewSourceData { get; set; }

        public LayoutDelegate? LayoutDelegate { get; private set; }

        /// <summary>
        /// Read from the profile at each use, so a machine chosen in the search screen counts on return.
        /// </summary>
        public MachineInfo? SelectedMachine => DataContext.Instance.UserProfile.GetSelectedMachine();

        public bool CanUpload => SelectedMachine != null && !string.IsNullOrEmpty(PreviewSourceData?.Dst) && IsLayoutDelegateCorrectlyInitialized;

        public bool NeedNotFinishAlert
        {
            get => DataContext.Instance.UserProfile.IsShowDataNotFinishPreviewAlert;
            set
            {
                DataContext.Instance.UserProfile.IsShowDataNotFinishPreviewAlert = value;
                DataContext.Instance.SaveUserProfile();
            }
        }

        public bool IsLoadingEmbObjects
        {
            get => isLoadingEmbObjects;
            private set
            {
                isLoadingEmbObjects = value;
                NotifyPropertyChanged(nameof(IsLoadingEmbObjects));
            }
        }

        public bool IsTransfering
        {
            get => isTransfering;
            private set
            {
                isTransfering = value;
                NotifyPropertyChanged(nameof(IsTransfering));
            }
        }

        public bool IsLayoutDelegateCorrectlyInitialized
        {
            get => isLayoutDelegateCorrectlyInitialized;
            private set
            {
                isLayoutDelegateCorrectlyInitialized = value;
                NotifyPropertyChanged(nameof(IsLayoutDelegateCorrectlyInitialized));
            }
        }

        /// <summary>
        /// Raised once at the end of each transfer.
        /// </summary>
        public TransferErrorCode TransferStatus
        {
            get => transferStatus;
            private set
            {
                transferStatus = value;
                NotifyPropertyChanged(nameof(TransferStatus));
            }
        }

        /// <summary>
        /// Starts laying out the PESX in the background; IsLoadingEmbObjects turns false when it is done.
        /// </summary>
        public override void OnCreateView()
        {
            base.OnCreateView();
            IsLoadingEmbObjects = true;
            Task.Run(() =>
            {
                var pesx = PreviewSourceData?.Pesx;
                bool ok = false;
                if (!string.IsNullOrEmpty(pesx))
                {
                    try
                    {
                        // the artboard is the PESX's own size: the hoop the stitches were made for
                        var manager = ScanCanvasUtil.CreatePreviewManager(false, false, false);
                        var svg = XDocument.Parse(pesx).Root;
                        manager.SetCanvasType(CanvasMatType.FreeSize, SvgUnitConverter.ConvertFrom(svg.Attribute("width")?.Value).ToSC(),
                            SvgUnitConverter.ConvertFrom(svg.Attribute("height")?.Value).ToSC(), UnitConverter.Unit.SC);
                        var layout = new LayoutDelegate(manager, pesx);
                        layout.SetTransferPesx(pesx);
                        LayoutDelegate = layout;
                        ok = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                IsLayoutDelegateCorrectlyInitialized = ok;
                IsLoadingEmbObjects = false;
            });
        }

        /// <summary>
        /// The size text is drawn from the LayoutDelegate's artboard at each paint, so nothing is kept
        /// here to update.
        /// </summary>
        public void UpdateCanvasSizeText()
        {
        }

        /// <summary>
        /// Asks the selected machine for its upload room (no answer: ErrorConnectMachine), then sends
        /// the DST to it.
        /// </summary>
        public async Task TransferData()
        {
            var machine = SelectedMachine;
            if (machine == null || IsTransfering)
            {
                return;
            }
            transferToken = new CancellationTokenSource();
            IsTransfering = true;
            TransferErrorCode status;
            var info = await EMDeviceManager.Instance.GetUploadFileUrl(machine.IpAddress, transferToken);
            if (transferToken.IsCancellationRequested)
            {
                status = TransferErrorCode.Canceled;
            }
            else if (info == null)
            {
                status = TransferErrorCode.ErrorConnectMachine;
            }
            else
            {
                var data = Convert.FromBase64String(PreviewSourceData.Dst);
                var result = await EMDeviceManager.Instance.Send(machine.IpAddress, $"{DateTime.Now:yyyyMMddHHmmss}.dst", data, info.Value, transferToken);
                status = result switch
                {
                    CommunicateError.None => TransferErrorCode.Success,
                    CommunicateError.EmbFileSizeTooLarge => TransferErrorCode.ErrorFileSizeOver,
                    CommunicateError.Canceled => TransferErrorCode.Canceled,
                    _ => TransferErrorCode.ErrorSocket
                };
            }
            IsTransfering = false;
            TransferStatus = status;
        }

        public void CancelTransfer()
        {
            transferToken?.Cancel();
        }

        public override void Dispose()
        {
            transferToken?.Cancel();
            LayoutDelegate?.Dispose();
            base.Dispose();
        }
    }
}
