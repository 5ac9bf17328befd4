namespace TelmeVo.Core;

/// <summary>
/// EventBus message ids (MessageEvent.Id) outside the canvas message ranges
/// </summary>
public enum SendMessageId
{
    UpdateCreationList = 12000
}
