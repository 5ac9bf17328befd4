/*
 * Renders canvas objects into a PNG in the cache folder and returns the file's path.
 * CreateDrawImage fixes DPI at 300 and sizes a bitmap from the canvas area. It builds one
 * scale-and-translate matrix that fits the area to the bitmap. Each object is wrapped as a
 * UIElement, given that matrix and drawn, then the bitmap is encoded to the file.
 * ImageCreatorSetting groups output options, of which this path sets only DPI.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SkiaSharp;
using ScanCanvas;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using ScanCanvas.Skia;
using TelmeVo.Core.Element;
using System.Linq;
using TelmeVo.Core.Models.Services;

namespace TelmeVo.Core.Models.Common
{
    public struct ImageCreatorSetting
    {
        public bool IsSP { get; set; }
        public FunctionType Function { get; set; }
        public PaperType PaperType { get; set; }
        public int DPI { get; set; }
        public float PaperPadding { get; set; }
        public bool CutMarkVisible { get; set; }
        public bool PrintCutLine { get; set; }
        public bool EmbMarkVisible { get; set; }
        public EmbMarkShape EmbShape { get; set; }
        public EmbMarkColor EmbColor { get; set; }
        public int RotateAngle { get; set; }
        public bool Preshrinking { get; set; }
        public bool Flip { get; set; }
        public string PrinterName { get; set; }
        public PreviewSourceType SourceType { get; set; }
    }

    public class ImageCreator
    {
        private ImageCreatorSetting creatorSetting;
        private readonly IManager manager;
        public DoubleSize printObjectSize = new();

        /// <summary>
        /// Reads creatorSetting.DPI, so the settings must be assigned before any conversion.
        /// </summary>
        private double ConvertMM2PX(double mm)
        {
            return UnitConverter.MMToInch(mm) * this.creatorSetting.DPI;
        }

        public ImageCreator(IManager manager)
        {
            this.manager = manager;
        }

        public string CreateDrawImage(IList<IScanCanvasObject> canvasObjects)
        {
            var canvasArea = this.manager.CanvasManager.CanvasArea;
            this.creatorSetting = new ImageCreatorSetting { DPI = 300 };

            // Canvas units are treated as hundredths of a millimetre: a width of 21000 is 210 mm,
            // about 8.27 in, or 2480 px at 300 DPI.
            double cx = ConvertMM2PX(canvasArea.Width / 100);
            double cy = ConvertMM2PX(canvasArea.Height / 100);

            // cx and cy come from the same factor, so both ratios are equal, about 0.118 in the
            // example (2480/21000).
            var scale = (float)Math.Min(cx / canvasArea.Width, cy / canvasArea.Height);
            // With equal ratios the centring term is zero, so tx reduces to -Left*scale, which
            // moves the area's left edge to pixel 0.
            double tx = (cx - canvasArea.Width * scale) * 0.5 - canvasArea.Left * scale;
            double ty = (cy - canvasArea.Height * scale) * 0.5 - canvasArea.Top * scale;
            var matrix = SKMatrix.CreateScaleTranslation(scale, scale, (float)tx, (float)ty);
            // The bitmap size truncates cx and cy to whole pixels.
            using var bitmap = new SKBitmap((int)cx, (int)cy, false);
            using var canvas = new SKCanvas(bitmap);
            canvas.SetMatrix(matrix);
            canvasObjects.Select(IUIElementUtil.Create).ToList().ForEach(e =>
            {
                // Each element gets the canvas matrix, so size-dependent drawing such as icons
                // matches the transform.
                e.UIMatrix = matrix;
                e.DrawElement(canvas, false);
            });

            var cacheDir = ICM.Resolve<IEnvironmentService>().CacheRootPath;
            // The file name varies with the UTC time of each call.
            var fileName = $"{DateTime.UtcNow.ToBinary()}_preview_emb.png";
            var savePath = Path.Combine(cacheDir, fileName);
            using var saveFileStream = new FileStream(savePath, FileMode.Create);
            using var png = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            png.SaveTo(saveFileStream);
            return savePath;
        }
    }
}
