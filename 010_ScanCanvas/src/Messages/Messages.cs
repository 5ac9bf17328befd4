using System;
using System.Linq;

namespace ScanCanvas.Messages
{
    /// <summary>
    /// Base of the message id groups; each group hides All with its own ids.
    /// </summary>
    public class MessageBase
    {
        public static int[] All => new int[0];

        protected static int[] GetAllMessage(int first, int last) => Enumerable.Range(first, last - first + 1).ToArray();
    }

    public class SCMessageNoResult<T>
    {
        public int Id { get; }
        public T Value { get; }

        public SCMessageNoResult(int id, T value)
        {
            Id = id;
            Value = value;
        }
    }

    public class SCObjectMessage_MouseLeftButtonDown { }
    public class SCObjectMessage_MouseLeftButtonUp { }
    public class SCObjectMessage_MouseRightButtonDown { }
    public class SCObjectMessage_MouseRightButtonUp { }

    /// <summary>
    /// Hands each message sent to every listener of Received.
    /// </summary>
    public class MessageCenter
    {
        public event Action<object> Received;

        public void Send(object message) => Received?.Invoke(message);
    }
}
