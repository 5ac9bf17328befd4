/*
 * Message with no result that carries a CustomSize as CHANGE_CANVAS_SIZE.
 */
using TelmeVo.Core.Models;
using ScanCanvas.Messages;

namespace TelmeVo.Core.Messages;

public class ChangeCanvasSize : SCMessageNoResult<CustomSize>
{
    public ChangeCanvasSize(CustomSize size) : base(FillMessage.CHANGE_CANVAS_SIZE, size)
    {
    }
}
