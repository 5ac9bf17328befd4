/*
 * Runs actions on the MAUI main thread. Invoke blocks until the action finishes; BeginInvoke does
 * that waiting on a thread-pool task.
 */
using Microsoft.Maui.ApplicationModel;

using ScanCanvas;

namespace TelmeVo.Core.Models.Services
{
    public class UIContextService : IUIContext
    {
        public void BeginInvoke(Action action)
        {
            Task.Run(() =>
            {
                Invoke(action);
            });
        }

        public void Invoke(Action action)
        {
            MainThread.InvokeOnMainThreadAsync(action).Wait();
        }
    }
}
