/*
 * Runs canvas actions on the MAUI main thread: Invoke blocks until the action finishes, while
 * BeginInvoke runs that blocking call in a thread-pool task and returns at once.
 */
using System;
using System.Threading.Tasks;

namespace FreeEditView.Core
{
    public class CanvasUIContext : ScanCanvas.IUIContext
    {
        public void BeginInvoke(Action action)
        {
            Task.Run(
                () =>
                {
                    this.Invoke(action);
                }
            );
        }

        public void Invoke(Action action)
        {
            Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(action).Wait();
        }
    }
}
