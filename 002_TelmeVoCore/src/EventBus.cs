using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelmeVo.Core
{
    /// <summary>
    /// Message passed through the event bus.
    /// </summary>
    public class MessageEvent
    {
        public int Id;
        public object Message;
        public int Tag;
    }
    /// <summary>
    /// Use MessageEvent
    /// </summary>
    public class MessageEventReceiver
    {
        public int[] ReceiverMessageIds;
        public Action<MessageEvent> Receiver;
    }

    /// <summary>
    /// Two delivery paths. Post dispatches each message on the thread pool. Send queues the message
    /// for a background loop that dispatches one message per pass, every 100 ms.
    /// </summary>
    public class EventBus : IEventBus
    {
        /// <summary>
        /// Cap on pending messages (2^20). Post and the queue loop both block in 10 ms sleeps while
        /// the cap is reached.
        /// </summary>
        private const long DefaultMaxQueueDepth = 1048576;//MessageEvent数上限
        private static EventBus instance;

        protected Queue<MessageEvent> sendMessagesQueue;
        private readonly SemaphoreSlim semaphore = new(1);
        private readonly List<MessageEventReceiver> _messageEventReceivers = new();

        private Task executeTask;
        private bool asyncTaskontinue;

        private long _pendingEventNumber;//未処理のMessageEvent数
        private readonly long _maxPendingEventNumber;//実行キュー上限

        /// <summary>
        /// Shared event bus instance.
        /// </summary>
        public static EventBus Default => instance ?? (instance = new EventBus());

        /// <summary>
        /// Initializes the event bus and starts processing the send queue.
        /// </summary>
        private EventBus()
        {
            // Must be set before Execute starts the loop, because Invoke reads it on another
            // thread.
            _maxPendingEventNumber = DefaultMaxQueueDepth;
            sendMessagesQueue = new Queue<MessageEvent>();
            asyncTaskontinue = true;
            // The loop runs until asyncTaskontinue turns false, which only the finalizer does.
            Execute(() =>
            {
                Invoke(sendMessagesQueue);
                return asyncTaskontinue;
            }, 100);
        }
        /// <summary>
        /// Stops the polling loop on its next pass.
        /// </summary>
        ~EventBus()
        {
            asyncTaskontinue = false;
        }

        /// <summary>
        /// Pending event number
        /// </summary>
        public long PendingEventNumber => Math.Max(Interlocked.Read(ref _pendingEventNumber), 0);

        /// <summary>
        /// Posts the message, optionally after a delay.
        /// </summary>
        /// <param name="messageEvent">The event message.</param>
        /// <param name="delay">Delay time</param>
        public void Post(MessageEvent messageEvent, TimeSpan delay = default)
        {
            // Truncated to whole milliseconds, so 0.9 ms runs at once and 1.9 ms waits 1 ms.
            int delayTime = (int)delay.TotalMilliseconds;
            //未処理数の上限数を超えている
            while (Interlocked.Read(ref _pendingEventNumber) >= _maxPendingEventNumber)
            {
                // Slow down in case the receiving end is taking longer to process with large amounts of data.
                Thread.Sleep(10);
            }
            // Delivery order between posted messages is not kept, since each one runs as its own
            // task.
            if (delayTime >= 1)
            {
                Task.Delay(delayTime).ContinueWith(task => DispatchMessage(messageEvent));
            }
            else
            {
                Task.Run(() => DispatchMessage(messageEvent));
            }
            // DispatchMessage decrements in its finally block, so every increment here is matched
            // even when a receiver throws.
            Interlocked.Increment(ref _pendingEventNumber);
        }
        /// <summary>
        /// Sends the message. message you enter events.
        /// </summary>
        /// <param name="messageEvent">The event message.</param>
        public void Send(MessageEvent messageEvent)
        {
            // The queue is locked, as the background loop dequeues from it on another thread.
            lock (sendMessagesQueue)
            {
                sendMessagesQueue.Enqueue(messageEvent);
            }
        }
        /// <summary>
        /// Dispatches the message. messages.
        /// </summary>
        /// <param name="messageEvent">The event messaging.</param>
        public void DispatchMessage(MessageEvent messageEvent)
        {
            // Receiver exceptions are swallowed, each on its own, so later receivers still see that
            // message.
            try
            {
                // The lock is held while callbacks run. Receivers run one at a time, and Register
                // or UnRegister on another thread waits until dispatch ends.
                lock (_messageEventReceivers)
                {
                    foreach (var receiver in _messageEventReceivers)
                    {
                        // A receiver with null ReceiverMessageIds never gets any message.
                        if (receiver.ReceiverMessageIds?.Contains(messageEvent.Id) == true)
                        {
                            try
                            {
                                receiver.Receiver?.Invoke(messageEvent);
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                Interlocked.Decrement(ref _pendingEventNumber);
            }
        }
        /// <summary>
        /// Register the specified subscriber.
        /// </summary>
        /// <param name="receiverCallback">Subscriber.</param>
        public void Register(MessageEventReceiver receiverCallback)
        {
            // A null subscriber is ignored.
            if (receiverCallback == null)
            {
                return;
            }
            // Adding the same object twice delivers each message to it twice.
            lock (_messageEventReceivers)
            {
                _messageEventReceivers.Add(receiverCallback);
            }
        }
        /// <summary>
        /// Unregister the specified subscriber.
        /// </summary>
        /// <param name="receiverCallback">Subscriber.</param>
        public void UnRegister(MessageEventReceiver receiverCallback)
        {
            if (receiverCallback == null)
            {
                return;
            }
            lock (_messageEventReceivers)
            {
                // The callback is cleared, so the object no longer invokes even if it is still
                // referenced elsewhere.
                receiverCallback.Receiver = null;
                // Removes one entry by reference. Each duplicate registration needs its own call.
                _messageEventReceivers.Remove(receiverCallback);
            }
        }
        /// <summary>
        /// 非同期でメソッドを実行するが、処理完了を待たずに次の処理に遷移する
        /// </summary>
        /// <param name="action"></param>
        /// <param name="sleepTime"></param>
        private void Execute(Func<bool> action, int sleepTime)
        {
            executeTask = Task.Run(async () =>
            {
                // A false result ends the loop. The delay keeps it from spinning when the queue is
                // empty.
                while (action.Invoke())
                {
                    await Task.Delay(sleepTime);
                }
            });
        }

        /// <summary>
        /// 非同期でメソッドを実行するが、処理完了を待って次の処理に遷移する
        /// </summary>
        /// <param name="queue"></param>
        private void Invoke(Queue<MessageEvent> queue)
        {
            // 未処理数の上限数を超えている
            while (Interlocked.Read(ref _pendingEventNumber) >= _maxPendingEventNumber)
            {
                // Slow down in case the receiving end is taking longer to process with large amounts of data.
                Thread.Sleep(10);
            }
            // An empty queue returns without touching the counter.
            if (queue.Count <= 0)
            {
                return;
            }
            semaphore.Wait();
            MessageEvent messageEvent;
            lock (queue)
            {
                messageEvent = queue.Dequeue();
            }
            // DispatchMessage decrements the pending count and the increment below restores it.
            // Send never increments, so queued messages leave the count unchanged overall.
            DispatchMessage(messageEvent);
            semaphore.Release();
            Interlocked.Increment(ref _pendingEventNumber);
        }
    }
}
