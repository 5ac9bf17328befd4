/*
 * Base view model that raises property-change events until disposed, records whether its view was
 * created, and reports clicks that come too soon after the previous one.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TelmeVo.Core.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Milliseconds within which a second click counts as too soon.
        /// </summary>
        public const int IntervalOnClick = 500;
        public bool IsCreatedView { get; private set; }
        private bool isDisposed;
        public bool IsDisposed => isDisposed;

        private DateTime OnClickDateTime = DateTime.Now;
        /// <summary>
        /// Static, so one flag is shared by every view model, and each new instance sets it back to
        /// true.
        /// </summary>
        public static bool isEditComplete = true;
        public string ViewTitle = string.Empty;

        public BaseViewModel()
        {
            isEditComplete = true;
        }

        public virtual void OnCreateView()
        {
            IsCreatedView = true;
        }

        public virtual void OnResume()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Once Dispose has run, no more change events are raised.
            if (isDisposed || this == null)
            {
                return;
            }
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            isDisposed = true;
        }

        /// <summary>
        /// Returns true when under 500 ms have passed since the last call or construction, and
        /// resets the timestamp on every call: calls at 0 and 300 ms return true, then 900 ms
        /// returns false.
        /// </summary>
        public virtual bool CheckIntervalOnClick()
        {
            bool isUnderInterval = (DateTime.Now - OnClickDateTime).TotalMilliseconds < IntervalOnClick;
            OnClickDateTime = DateTime.Now;
            return isUnderInterval;
        }
    }
}
