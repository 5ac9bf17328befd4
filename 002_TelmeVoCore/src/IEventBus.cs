using System;

namespace TelmeVo.Core;

public interface IEventBus
{
    /// <summary>
    /// The delay parameter sets the wait before delivery; receivers are added and removed by object
    /// reference.
    /// </summary>
    void Post(MessageEvent messageEvent, TimeSpan delay);
    /// <summary>
    /// Register Event receiver 
    /// </summary>
    /// <param name="receiverCallback">receiver object class</param>
    void Register(MessageEventReceiver receiverCallback);
    /// <summary>
    /// UnRegister Receiver for subscribed event 
    /// </summary>
    /// <param name="receiverCallback">receiver object class</param>
    void UnRegister(MessageEventReceiver receiverCallback);
}
