/*
 * Message with no result that carries an ImageMessageModel as CHANGE_PATTERN_IMAGE.
 */
using ScanCanvas.Messages;

namespace TelmeVo.Core.Messages;

public class ChangePatternImage : SCMessageNoResult<ImageMessageModel>
{
    public ChangePatternImage(ImageMessageModel image) : base(FillMessage.CHANGE_PATTERN_IMAGE, image)
    {
    }
}
