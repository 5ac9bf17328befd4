/*
 * Sends a chosen image to the edit manager's message center and remembers that a selection is
 * pending. The next edit-data change whose Tag is not 10402 clears that pending flag and raises
 * EditDataChanged through the base class.
 */
using TelmeVo.Core.Messages;
using TelmeVo.Core.Models.Utils;

namespace TelmeVo.Core.ViewModels
{
    public class ImagePatternViewModel : EditToolBaseViewModel
    {
        private bool isSelectedImage;
        public bool IsCompressImage = false;
        public double MaxImageSize => ScanCanvasUtil.MaxImageSizeLimit;
        public void ChangePatternImage(ImageMessageModel image)
        {
            isSelectedImage = true;
            // If EditManager is null, nothing is sent, but isSelectedImage is still set.
            ScanCanvasUtil.EditManager?.MessageCenter.Send(new ChangePatternImage(image));
        }
        /// <summary>
        /// Detect and handle change
        /// </summary>
        /// <param name="msg"></param>
        public override void EditDataChange(MessageEvent msg)
        {
            // Messages with tag 10402 leave the flag set and raise nothing, so only a later
            // message with another non-zero tag reports the change.
            if (msg.Tag != 10402 && isSelectedImage)
            {
                isSelectedImage = false;
                base.EditDataChange(msg);
            }
        }
    }
}
