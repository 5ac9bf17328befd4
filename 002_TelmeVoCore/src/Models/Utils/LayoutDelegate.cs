/*
 * Loads an embroidery layout from FCMX or Pesx text into a ScanCanvas IManager, paints it onto a
 * SkiaSharp canvas, and splits a stitch file's count among its thread-change figures. The source
 * is loaded in the constructor or later by LoadAsync. LoadPesx also recolours and moves figures,
 * then refreshes OriginFCMX through Update. Each PaintForEmbLayout call sets drawRect, UICS and
 * artboardRectPx, which the grid, outline and pixel helpers read afterwards. SetTransferPesx sets
 * TotalStitchCount, then GetAllThread rebuilds ThreadInfos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelmeVo.Core.Models.EmbDraw;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Patterns;
using FreeEditView.Core;
using Microsoft.Maui.Devices;
using ScanCanvas;
using ScanCanvas.Figure;
using LineProperty = ScanCanvas.Figure.LineProperty;
using ScanCanvas.Geometry;
using ScanCanvas.SCUIElements;
using ScanCanvas.Skia;
using ScanCanvas.Structures;
using SkiaSharp;

namespace TelmeVo.Core.Models.Utils
{
    public class LayoutDelegate : IDisposable
    {
        /// <summary>
        /// Stitch data from the last SetTransferPesx, and empty after a failed conversion.
        /// GetAllThread reads its ColorNums.
        /// </summary>
        private StitchInfomation transferPesxInfo;
        public readonly IManager Manager;
        public DetectInfo InitialDetecteInfo;
        public DrawOption InitialDrawOption;
        public string OriginPesx { get; private set; }
        public string OriginFCMX { get; private set; }

        public double StartXForDrawing { get; private set; }
        public double StartYForDrawing { get; private set; }
        #region 选中绘制参数
        /// <summary>
        /// This is a field, not a property, so callers can change one member in place, such as
        /// DrawOption.DrawGrid = true. A struct property would hand back a copy.
        /// </summary>
        public DrawOption DrawOption = DrawOption.Default;

        /// <summary>
        /// 边框虚线间隔
        /// </summary>
        readonly float dashIntervalPx = 10;

        /// <summary>
        /// <para>缩放值</para>
        /// 由界面去更新
        /// </summary>
        public double ZoomScale = 1;
        #endregion


        public readonly List<NeedleThreadInfo> ThreadInfos = new List<NeedleThreadInfo>();

        /// <summary>
        /// Only one source is kept: data becomes OriginFCMX when isfcmx is set, and OriginPesx
        /// otherwise. With syncLoad false, nothing loads until LoadAsync. sx and sy are centimetre
        /// offsets that only LoadPesx applies.
        /// </summary>
        public LayoutDelegate(IManager manager,string data,bool isfcmx = false, double sx = 0, double sy = 0, bool syncLoad = true)
        {
            StartXForDrawing = sx;
            StartYForDrawing = sy;
            if (isfcmx)
            {
                this.Manager = manager;
                OriginFCMX = data;
                if (syncLoad)
                {
                    LoadFCMX(data);
                }
            }
            else
            {
                this.Manager = manager;
                OriginPesx = data;
                if (syncLoad)
                {
                    LoadPesx(data);
                }
            }
        }

        /// <summary>
        /// Loads on the thread pool and prefers FCMX when both sources are set. LoadPesx ends by
        /// filling OriginFCMX through Update, so a second call reloads that FCMX, not the Pesx.
        /// </summary>
        public Task LoadAsync()
        {
            return Task.Run(() =>
            {
                if (!string.IsNullOrEmpty(OriginFCMX))
                {
                    LoadFCMX(OriginFCMX);
                    return;
                }
                else if (!string.IsNullOrEmpty(OriginPesx))
                {
                    LoadPesx(OriginPesx);
                }
            });
        }

        public void LoadPesx(string pesx)
        {
            // When either start coordinate is positive, the flag passed as !loadWithCenter is
            // false and each figure is moved by (sx, sy) cm instead. For example, sx 2 and sy 0
            // shift all figures 2 cm right.
            var loadWithCenter = StartXForDrawing > 0 || StartYForDrawing > 0;
            ScanCanvasUtil.LoadFromSVGFileData(Manager, pesx, true, true, !loadWithCenter, true, true);

            foreach (var item in Manager.GetAllObjectsOnLayer<IFreeForm>())
            {
                item.LineProp.CutDraw = LineProperty.CutDrawType.ChangeColor;
                item.LineProp.LineSewType = LineProperty.SewType.Run;
                // A path with no stroke (the stitch engine gave its thread code only) is drawn as
                // that thread: the palette colour of its x-bilemb-threadcode, with no fill.
                var code = System.Text.RegularExpressions.Regex.Match(item.AdditionalInformation ?? "", "x-bilemb-threadcode=\"(\\d+)\"");
                // The && keeps int.Parse from running on a failed match. The number is
                // zero-padded, so threadcode "7" looks up ColorCode "007".
                var thread = BrotherColor.Colors.FirstOrDefault(c => code.Success && c.ColorCode == $"{int.Parse(code.Groups[1].Value):000}");
                if (item.StrokeColor == 0 && thread.ColorCode != null)
                {
                    item.StrokeColor = thread.RGB.ToLong();
                    item.FillColor = 0;
                }
                if (loadWithCenter)
                {
                    item.MoveBy(StartXForDrawing, StartYForDrawing, UnitConverter.Unit.Cm);
                    item.UpdateFigurePoint();
                }
            }
            if (loadWithCenter)
            {
                // Runs once after every figure has been moved, so it sees the final positions.
                EmbroideryUtil.SetFreeFormInWorkArea(Manager);
            }
            
            // Cleared after the recolouring and moves, so none of the loading changes can be
            // undone.
            Manager.HistoryManager.Clear();
            Update();
        }

        /// <summary>
        /// Unlike LoadPesx, this applies no thread-code recolouring, no start offset and no Update,
        /// so OriginFCMX keeps its earlier value.
        /// </summary>
        public void LoadFCMX(string fcmx)
        {
            ScanCanvasUtil.LoadFCMX(Manager, fcmx);
            foreach (var item in Manager.GetAllObjectsOnLayer<IFreeForm>())
            {
                item.LineProp.CutDraw = LineProperty.CutDrawType.ChangeColor;
                item.LineProp.LineSewType = LineProperty.SewType.Run;
            }
            
            Manager.HistoryManager.Clear();
        }
        
        public void Update()
        {
            // Serialises the manager's current objects into OriginFCMX, which LoadAsync then
            // prefers over OriginPesx.
            OriginFCMX = ScanCanvasUtil.ToUnSecrueyFCMX(Manager, string.Empty);
        }
        
        public void SetTransferPesx(string transferpesx)
        {
            try
            {
                transferPesxInfo = PesxToPen.ConvertEmb(transferpesx);
                // Counts four buffer bytes per stitch, so a 4,000-byte buffer gives 1,000
                // stitches. It must be set before GetAllThread, which uses it.
                TotalStitchCount = transferPesxInfo.Buffer.Length / 4;
                GetAllThread();
            }
            catch (IndexOutOfRangeException)
            {
                // An index error from the conversion or from GetAllThread leaves empty stitch data
                // and a count of int.MaxValue. ThreadInfos is then either unchanged or part built.
                transferPesxInfo = new StitchInfomation(Array.Empty<byte>(), Array.Empty<uint>());
                TotalStitchCount = int.MaxValue;
            }
            catch
            {
                // Any other failure also empties the data, but sets the count to zero.
                transferPesxInfo = new StitchInfomation(Array.Empty<byte>(), Array.Empty<uint>());
                TotalStitchCount = 0;
            }
        }
        
        public void Dispose()
        {
            DetectedBitmap?.Dispose();
            DetectedBitmap = null;
        }
        #region 3.0绘制
        /// <summary>
        /// Caps the zoom at 1. ZoomScale 0.5 shrinks the drawing area to half its width and height,
        /// while any zoom above 1 leaves it full size.
        /// </summary>
        public double SCScale => Math.Min(ZoomScale,1);
        /// <summary>
        /// Recomputed on each read from the canvas area, truncating to whole millimetres, so 99.8
        /// mm reads as 99.
        /// </summary>
        public FreeEditView.Core.FreeEditCanvasSize ArtboardSize
        {
            get
            {
                var size = Manager.CanvasManager.CanvasArea.Size;
                var width = (int)UnitConverter.SCToMM(size.W);
                var heigth = (int)UnitConverter.SCToMM(size.H);
                return new FreeEditView.Core.FreeEditCanvasSize(width, heigth)
                {
                    SizeStr = CustomSize.GetStringForSize(width, heigth)
                };
            }
        }

        /// <summary>
        /// 是否是选中状态
        /// </summary>
        public bool IsSelectedState
        {
            get;
            set;
        }

        /// <summary>
        /// Paints in layers, each over the last: background, hoop image or white artboard, grid,
        /// border and size text, figures by ZIndex, then outlines. The grid, border and text use
        /// pixel coordinates.
        /// </summary>
        public void PaintForEmbLayout(SKCanvas canvas, int canvasWidth, int canvasHeight)
        {
            if (Manager == null) return;
            // 清空画布
            canvas.Clear();
            canvas.DrawColor(DrawOption.BackgroundColor);
            // Centres an area sized by SCScale in the canvas: an 800×600 canvas at ZoomScale 0.5
            // gives a 400×300 rectangle at (200, 150).
            drawRect = new Rect((canvasWidth - canvasWidth * SCScale) * .5F, (canvasHeight - canvasHeight * SCScale) * .5F, canvasWidth * SCScale, canvasHeight * SCScale);

            UICS = CalculateUICanvasScale();
            double artboardWidthPx = UnitConverter.MMToSC(ArtboardSize.Width) * UICS.Scale;
            double artboardHeightPx = UnitConverter.MMToSC(ArtboardSize.Height) * UICS.Scale;
            
            // Centres the artboard in drawRect, so a 300×200 artboard in the rectangle above
            // starts at (250, 200).
            artboardRectPx = new Rect
                    ((drawRect.Width - artboardWidthPx) / 2 + drawRect.Left,
                        (drawRect.Height - artboardHeightPx) / 2 + drawRect.Top,
                        artboardWidthPx,
                        artboardHeightPx
                    )
                .ToSKRect();
            
            if(DetectedBitmap != null && DrawOption.DrawHoop)
            {
                canvas.Save();
                double detectedWidth = artboardWidthPx;
                double detectedHeight = artboardHeightPx;

                // Fits the bitmap inside the artboard size with one factor: 1000×800 in 500×500
                // gives min(0.5, 0.625) = 0.5. Scaling about the canvas centre keeps the centred
                // bitmap centred.
                float scale = (float)Math.Min(detectedWidth / DetectedBitmap.Width, detectedHeight / DetectedBitmap.Height);
                canvas.Scale(scale, scale, canvasWidth / 2f, canvasHeight / 2f);
                canvas.DrawBitmap(DetectedBitmap, new SKPoint((canvasWidth - DetectedBitmap.Width) / 2f, (canvasHeight - DetectedBitmap.Height) / 2f));
                canvas.Restore();
            }
            else if(DrawOption.DrawFrameType != DrawOption.FrameType.Clear)
            {
                using var whitePaint = new SKPaint() { Color = SKColors.White};
                canvas.DrawRect(artboardRectPx,whitePaint);
            }

            if(DrawOption.DrawGrid)
            {
                DrawGrid(canvas);
            }
            var borderRect = artboardRectPx;
            // Grows the rectangle by half the stroke on each side, so the border's inner edge
            // meets the artboard edge. The figure clip below uses the same rectangle.
            borderRect.Inflate(DrawOption.BorderWidth / 2,DrawOption.BorderWidth / 2);
            //外框
            if (DrawOption.DrawFrameType != DrawOption.FrameType.Clear)
            {
                using(var paint = new SKPaint())
                {
                    paint.IsStroke = true;
                    paint.StrokeWidth = DrawOption.BorderWidth;
                    paint.Color = SKColors.Black;
                    canvas.DrawRect(borderRect,paint);

                    if(DrawOption.DrawFrameType == DrawOption.FrameType.FrameAndSize)
                    {
                        //大小字符
                        var textColor = DeviceInfo.Platform == DevicePlatform.Android ? Constants.CanvasSizeTextColorForAndroid : Constants.CanvasSizeTextColorForIOS;
                        // ConvertPxToFix divides by ZoomScale on iOS, and elsewhere only when
                        // ZoomScale is at least 1. TextHeight 32 gives 16 at zoom 2, and at zoom
                        // 0.5 gives 64 on iOS but 32 elsewhere.
                        var textSize = ConvertPxToFix(DrawOption.TextHeight);
                        // The font is chosen by the last character that is neither digit nor
                        // punctuation, so a typeface covering it draws the text. A space there
                        // uses the default typeface.
                        char lastChar = ArtboardSize.SizeStr.Where(c => !char.IsPunctuation(c) && !char.IsNumber(c)).LastOrDefault();
                        using SKFont textfont = char.IsWhiteSpace(lastChar) ? SKTypeface.Default.ToFont(textSize) : SKFontManager.Default.MatchCharacter(lastChar)?.ToFont(textSize);
                        using var textPaint = new SKPaint() { Color = textColor };
                        // The baseline sits TextBottom fixed pixels above the artboard top,
                        // left-aligned with it.
                        canvas.DrawText(ArtboardSize.SizeStr, (float)artboardRectPx.Left, (float)artboardRectPx.Top - ConvertPxToFix(DrawOption.TextBottom), textfont, textPaint);
                    }
                }
            }

            canvas.Save();
            // The clip is set before SetMatrix, so borderRect is read in pixels and figures are
            // cut at the border.
            canvas.ClipRect(borderRect, SKClipOperation.Intersect, false);
            // SetMatrix replaces the current transform rather than adding to it, mapping a canvas
            // x to x·Scale + OffsetX + drawRect.Left, and likewise for y.
            canvas.SetMatrix(SKMatrix.CreateScaleTranslation((float)UICS.Scale, (float)UICS.Scale, (float)(UICS.OffsetX + drawRect.Left), (float)(UICS.OffsetY + drawRect.Top)));
            // 层级对象
            foreach(var freeform in Manager.GetAllObjects<IFreeForm>()
                                          .OrderBy(obj => obj.ZIndex))
            {
                (freeform.Figure as SCUIElement).Draw(canvas, false);
            }
            canvas.Restore();

            // UI对象画到界面上
            canvas.Save();
            canvas.SetMatrix(SKMatrix.CreateScaleTranslation((float)UICS.Scale, (float)UICS.Scale, (float)(UICS.OffsetX + drawRect.Left), (float)(UICS.OffsetY + drawRect.Top))); // 先恢复到初始状态
            // 选中组画边框
            if(Manager.SelectionManager.SelectionGroup.Items.Items.Count > 0 && IsSelectedState)
            {
                foreach(var obj in Manager.SelectionManager.SelectionGroup.Items.Items)
                {
                    var rect = obj.GetBoundsWithGroup();
                    var angle = obj.GetAngleWithGroup();
                    var halfWidth = DrawOption.BorderWidth;
                    // The bounds are grown by BorderWidth/2 canvas units and turned by the angle
                    // from GetAngleWithGroup.
                    DrawSelectedBorder(canvas, new RotatedRect(rect.Inflate(halfWidth / 2, halfWidth / 2), angle), Constants.SelectedBorderColor);
                }
            }
            else if(DrawOption.DrawOutOfCanvasRect)
            {
                // Checks figures of the first layer only. A figure whose rotated bounds are not
                // contained in the canvas area, with 1 passed to Contains, gets a dashed outline.
                foreach(var obj in Manager.LayerManager.Layers.Items.FirstOrDefault().Items.Items)
                {
                    var rect = obj.ObjFrame.Bounds;
                    var rotatedRect = new ScanCanvas.Figure.RotatedRect(rect, obj.Angle).Rect;
                    if(!Manager.CanvasManager.CanvasArea.Contains(rotatedRect, 1))
                    {
                        var halfWidth = DrawOption.BorderWidth;
                        var angle = obj.GetAngleWithGroup();
                        DrawSelectedBorder(canvas, new RotatedRect(rect.Inflate(halfWidth / 2, halfWidth / 2), angle), Constants.SelectedBorderColor, true);
                    }
                }
            }
            canvas.Restore();

        }

        public SKBitmap DetectedBitmap { get; private set; }

        public DetectInfo DetectInfo { get; private set; }

        private void DrawSelectedBorder(SKCanvas canvas, RotatedRect rect, SKColor color, bool isDotted = false)
        {
            var points = new DoublePoint[] { rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft, rect.TopLeft }.Select(ScanCanvas.Skia.Util.ToSKPoint).ToArray();
            // Stroke width is divided by UICS.Scale, so under the scale matrix it shows
            // SelectedBorderWidth pixels: 2 px at Scale 0.5 is 4 canvas units.
            using var paint = new SKPaint()
            {
                StrokeCap = SKStrokeCap.Square,
                IsStroke = true,
                IsAntialias = true,
                StrokeWidth = ConvertPxToSC(DrawOption.SelectedBorderWidth),
                Color = color,
            };
            if(isDotted)
            {
                // Dividing by SCScale first makes dashes longer on screen as zoom drops below 1.
                // At zoom 0.5, each 10 px step becomes 20 px.
                var interval = (float)ConvertPxToSC(dashIntervalPx / SCScale);
                paint.PathEffect = SKPathEffect.CreateDash(new float[] { interval, interval }, 0);
            }
            canvas.DrawPoints(SKPointMode.Polygon, points, paint);
        }

        private void DrawGrid(SKCanvas canvas)
        {
            // Spacing goes from millimetres to canvas units to pixels, since the grid is drawn
            // before the canvas matrix is set.
            float space = (float)(UnitConverter.MMToSC(DrawOption.GridSpace) * UICS.Scale);
            using var paint = new SKPaint()
            {
                Color = DrawOption.GridColor,
                StrokeWidth = ConvertPxToFix(DrawOption.GridThickness),
                IsAntialias = true,
                PathEffect = SKPathEffect.CreateDash(new float[] { ConvertPxToFix(5), ConvertPxToFix(5) }, 0),
            };

            // Lines start one step inside the artboard and stop more than 1 px short of the far
            // edge, so none lands on the border.
            for(float y = artboardRectPx.Top + space; y < artboardRectPx.Bottom - 1; y += space)
            {
                canvas.DrawLine(new SKPoint(artboardRectPx.Left, y), new SKPoint(artboardRectPx.Right, y), paint);
            }
            for(float x = artboardRectPx.Left + space; x < artboardRectPx.Right - 1; x += space)
            {
                canvas.DrawLine(new SKPoint(x, artboardRectPx.Top), new SKPoint(x, artboardRectPx.Bottom), paint);
            }
        }

        /// <summary>
        /// 转换像素到画布单位
        /// </summary>
        /// <param name="px">像素值</param>
        /// <returns>画布单位值</returns>
        public float ConvertPxToSC(double px) => (float)(px / UICS.Scale);

        /// <summary>
        /// 转换像素到 null或1倍比下的的定值,用以文字,边框等不需要随缩放变化的值
        /// </summary>
        /// <param name="px">像素值</param>
        /// <returns>所需缩放倍数下的像素值</returns>
        public float ConvertPxToFix(double px) => (float)(px / (DevicePlatform.iOS == DeviceInfo.Platform
                ? ZoomScale
                : (ZoomScale >= 1 ? ZoomScale : 1)));

        /// <summary>
        /// Scale and offsets from the latest paint. ConvertPxToSC divides by this Scale, so it
        /// holds only after PaintForEmbLayout has run.
        /// </summary>
        public UICanvasScale UICS;
        /// <summary>
        /// Written by PaintForEmbLayout. DrawGrid reads artboardRectPx and CalculateUICanvasScale
        /// reads drawRect, so each must be assigned first.
        /// </summary>
        SKRect artboardRectPx;
        Rect drawRect;
        /// <summary>
        /// Fits the canvas area into drawRect less padding and text room, then centres it. With
        /// 660×440 left for a 1000×500 area at Left 0 in an 800-wide drawRect, scale is min(0.66,
        /// 0.88) = 0.66 and OffsetX = (800 − 660)/2 = 70.
        /// </summary>
        private UICanvasScale CalculateUICanvasScale()
        {
            Rect canvasArea = Manager.CanvasManager.CanvasArea;

            double maxWidth = drawRect.Width - DrawOption.CanvasmMinPadding.HorizontalSpacing;
            // The height also reserves room for the size text and its gap, even when the frame
            // type draws no text.
            double maxHeight1 = drawRect.Height - DrawOption.CanvasmMinPadding.VerticalSpacing - DrawOption.TextHeight - DrawOption.TextBottom;

            double scale = Math.Min(maxWidth / canvasArea.Width, maxHeight1 / canvasArea.Height);

            return new UICanvasScale
            {
                Scale = scale,
                OffsetX = (drawRect.Width - canvasArea.Width * scale) / 2 - canvasArea.Left * scale,
                OffsetY = (drawRect.Height - canvasArea.Height * scale) / 2 - canvasArea.Top * scale,
            };
        }
        #endregion
        public int TotalStitchCount { get; private set; }

        /// <summary>
        /// Takes each thread's stitch count from halved ColorNums entries. With ColorNums [200,
        /// 500], a total of 400 and four figures, the counts are 100, then (500 − 200)/2 = 150,
        /// then the remainder 400 − 250 = 150, then 0. With no ColorNums, the first figure gets the
        /// total and the rest get 0.
        /// </summary>
        void GetAllThread()
        {
            ThreadInfos.Clear();
            var freeforms = Manager.GetAllObjects<IFreeForm>()
                .Where(obj => obj.LineProp.CutDraw == LineProperty.CutDrawType.ChangeColor &&
                              !AsuraType.IsRemoved((AsuraType)obj.AsuraType) && obj.Visible);
            // Reversed, so entries follow the opposite of GetAllObjects order.
            freeforms = freeforms.Reverse();

            int count = freeforms.Count();

            for(int i = 0; i < count; i++)
            {
                var item = freeforms.ElementAt(i);
                int stitchCount = 0;
                if(i == 0) // 第一个对象
                {
                    if(transferPesxInfo.ColorNums.Length == 0) stitchCount = (TotalStitchCount);
                    else if(transferPesxInfo.ColorNums.Length != 0)
                    {
                        stitchCount = (int)transferPesxInfo.ColorNums[0] / 2;
                    }
                }
                else if(ThreadInfos.Count == transferPesxInfo.ColorNums.Length)
                {
                    stitchCount = TotalStitchCount - ThreadInfos.Sum(e => e.StitchCount);
                }
                else if(transferPesxInfo.ColorNums.Length > ThreadInfos.Count)
                {
                    // ThreadInfos.Count equals i here, so this is half the gap between
                    // neighbouring ColorNums entries.
                    stitchCount = (int)(transferPesxInfo.ColorNums[ThreadInfos.Count] - transferPesxInfo.ColorNums[i - 1]) / 2;
                }

                // 获取线程颜色转换器
                var threadColor = ThreadColor.FromBrotherColor(BrotherColor.FromColor(CommonColor.FromARGB(item.StrokeColor)));
                // 品牌类型解析
                if(!string.IsNullOrEmpty(item.AdditionalInformation)
                    && item.AdditionalInformation.Contains("x-bilemb-chartcode")
                    && item.AdditionalInformation.Contains("x-bilemb-threadcode"))
                {
                    // The extra info is read as space-separated key="value" pairs. A part with no
                    // '=' (the words of a value after a space) is skipped, and a repeated key keeps
                    // its first value.
                    var match = item.AdditionalInformation?.Split(' ').Select(part => part.Split('=')).Where(split => split.Length > 1).GroupBy(split => split[0].Trim('"')).ToDictionary(group => group.Key, group => group.First()[1].Trim('"'));
                    if(match != null && match.Any())
                    {
                        // A value that does not parse leaves BrandCode at 0.
                        int.TryParse(match["x-bilemb-chartcode"], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out int temp);
                        threadColor.BrandCode = temp;
                        // Pads to three digits, so "12" becomes "012".
                        threadColor.ColorCode = match["x-bilemb-threadcode"]?.PadLeft(3, '0') ?? "0";
                    }
                }
                ThreadInfos.Add(new NeedleThreadInfo(stitch: stitchCount, color: threadColor));
            }
        }
    }
}
