using System;
using System.Collections.Generic;

namespace ScanCanvas.Core
{
    public class HistoryChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Undo and redo over recorded states of the document (and of the canvas size with
    /// IncludeCanvasSize). The state at the last Clear is the first one.
    /// </summary>
    public class HistoryManager
    {
        private readonly Manager manager;
        private readonly List<object> states = new List<object>();
        private int index = -1;
        private bool prohibited;

        internal HistoryManager(Manager manager)
        {
            this.manager = manager;
        }

        public bool IncludeCanvasSize { get; set; }
        public bool CanUndo => index > 0;
        public bool CanRedo => index < states.Count - 1;
        public event EventHandler<HistoryChangedEventArgs> Changed;

        /// <summary>
        /// While prohibited, changes are not recorded.
        /// </summary>
        public void Prohibit(bool prohibit = true) => prohibited = prohibit;

        /// <summary>
        /// Ends Prohibit; a change made meanwhile is recorded as one step (an Unprohibit with no Prohibit
        /// before it records nothing).
        /// </summary>
        public void Unprohibit(bool changed)
        {
            var ending = prohibited;
            prohibited = false;
            if (changed && ending)
            {
                Record();
            }
        }

        /// <summary>
        /// Takes the document back to the last recorded state.
        /// </summary>
        public void Cancel() => manager.RestoreState(states[index]);

        public void Clear()
        {
            states.Clear();
            states.Add(manager.CaptureState());
            index = 0;
        }

        public void Undo()
        {
            if (CanUndo)
            {
                manager.RestoreState(states[--index]);
                Changed?.Invoke(this, new HistoryChangedEventArgs());
            }
        }

        public void Redo()
        {
            if (CanRedo)
            {
                manager.RestoreState(states[++index]);
                Changed?.Invoke(this, new HistoryChangedEventArgs());
            }
        }

        internal void Record()
        {
            if (prohibited || index < 0)
            {
                return;
            }
            states.RemoveRange(index + 1, states.Count - index - 1);
            states.Add(manager.CaptureState());
            index++;
            Changed?.Invoke(this, new HistoryChangedEventArgs());
        }
    }
}
