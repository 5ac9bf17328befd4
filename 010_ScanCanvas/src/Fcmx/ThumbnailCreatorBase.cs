using System;
using System.Collections.Generic;
using ScanCanvas.Figure;
using ScanCanvas.Structures;

namespace ScanCanvas.Fcmx
{
    public class ThumbnailSetting
    {
        /// <summary>
        /// Sets both MaxWidth and MaxHeight.
        /// </summary>
        public int MaxSize
        {
            set => MaxWidth = MaxHeight = value;
        }
        public long BorderColor { get; set; }
        public double MaxWidth { get; set; } = 200;
        public double MaxHeight { get; set; } = 200;
    }

    /// <summary>
    /// Thumbnails of the manager's document; the derived class draws them.
    /// </summary>
    public abstract class ThumbnailCreatorBase : IThumbnailCreator
    {
        protected IManager Manager { get; private set; }

        public void SetManager(IManager manager) => Manager = manager;

        /// <summary>
        /// The whole canvas as a PNG, base64, within the setting's size.
        /// </summary>
        public string CreateFCMXThumbnail(ThumbnailSetting setting) => InnerCreateFCMXThumbnail(Manager.CanvasManager.CanvasArea, setting);

        protected abstract string InnerCreateFCMXThumbnail(Rect rect, ThumbnailSetting setting);
        protected abstract byte[] InnerCreateTilingThumbnail(IEnumerable<(PathSegmentCollections, bool)> datas, Rect imageSize);
        protected abstract byte[] InnerCreateFCMThumbnail(IEnumerable<(PathSegmentCollections, bool)> datas, Rect imageSize);

        /// <summary>
        /// A 1 bit per pixel BMP file (0 black, 1 white) of rows already bottom-up and padded to 4 bytes.
        /// </summary>
        protected static byte[] CreateBitmapData(int width, int height, List<byte> rows)
        {
            const int headers = 14 + 40 + 8;
            var bmp = new List<byte>();
            void Int(int v) => bmp.AddRange(BitConverter.GetBytes(v));
            void Short(short v) => bmp.AddRange(BitConverter.GetBytes(v));
            bmp.Add((byte)'B');
            bmp.Add((byte)'M');
            Int(headers + rows.Count);
            Int(0);
            Int(headers);
            Int(40);
            Int(width);
            Int(height);
            Short(1);
            Short(1);
            Int(0);
            Int(rows.Count);
            Int(2835);
            Int(2835);
            Int(2);
            Int(0);
            Int(0);
            Int(0xFFFFFF);
            bmp.AddRange(rows);
            return bmp.ToArray();
        }
    }
}
