/*
 * Base view model for edit tools that follows UI-update messages from the shared event bus. The
 * constructor registers a receiver for message id 11400 with EventBus.Default, and the bus may
 * call that receiver on thread-pool threads. A bool payload sets IsUiUpdating. A non-zero Tag
 * calls the virtual EditDataChange, which marshals a property-changed notification onto the main
 * thread. Dispose cancels ForceCancellationTokenSource and unregisters the receiver.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Maui.ApplicationModel;

namespace TelmeVo.Core.ViewModels
{
    public class EditToolBaseViewModel : BaseViewModel
    {
        public const int PatternColumn = 4;
        public const int PatternMargin = 5;
        public const int BorderWidth = 2;
        /// <summary>
        /// Subscribe to UI changes.
        /// </summary>
        private readonly MessageEventReceiver eventReceiver;
        public virtual bool EditDataChanged
        {
            set
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    NotifyPropertyChanged(nameof(EditDataChanged));
                });
            }
        }
        public bool IsUiUpdating { get; private set; }
        public readonly CancellationTokenSource ForceCancellationTokenSource = new();

        public EditToolBaseViewModel()
        {
            eventReceiver = new MessageEventReceiver()
            {
                Receiver = UiUpdateReceiver,
                ReceiverMessageIds = new[] { 11400 },
            };
            EventBus.Default.Register(eventReceiver);
        }

        private void UiUpdateReceiver(MessageEvent msg)
        {
            // The bus already filters by these ids; this repeats the check, and it also returns if
            // eventReceiver has not been assigned yet.
            if (eventReceiver?.ReceiverMessageIds.Contains(msg.Id) != true)
            {
                return;
            }
            // Payloads that are not bool leave IsUiUpdating as it was.
            if (msg.Message is bool flag)
            {
                IsUiUpdating = flag;
            }
            //No changes where the Tag is 0.
            if (msg.Tag != 0)
            {
                EditDataChange(msg);
            }
        }

        public virtual void EditDataChange(MessageEvent msg)
        {
            // Subclasses override EditDataChange to filter which messages count as edits before
            // calling this.
            EditDataChanged = true;
        }
        public override void Dispose()
        {
            ForceCancellationTokenSource.Cancel();
            // UnRegister takes the same lock that DispatchMessage holds while looping, so once it
            // returns, UiUpdateReceiver is not called again.
            EventBus.Default.UnRegister(eventReceiver);
            base.Dispose();
        }

    }
}
