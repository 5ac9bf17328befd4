/*
 * Ties a touch-driven canvas editor to its document: raw view touches and pinch gestures come in
 * as pixel coordinates (PX), are converted into document canvas units (SC), and are routed either
 * to free-hand drawing and erasing or to object selection, depending on EditMode and the number of
 * pointers. Both unit systems hang on one shared state: EditableViewSize, CurrentCanvasScale and
 * the two view offsets. CanvasAreaScale and CanvasOffsetPX turn that state into a scale and an
 * origin, and every conversion, hit test and paint pass reads them. Painting happens in separate
 * passes: the main canvas, a gesture overlay for selection outlines, and a magnifier drawn from a
 * cached image. Transient touch state (IsFreeDrawing, currentTouchedPosition) must go through
 * Down, Move and Up in order so that each stroke the document receives is closed.
 */
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using ScanCanvas.Geometry;
using ScanCanvas.Tool;
using ScanCanvas.Skia;
using System;
using ScanCanvas.SCUIElements;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using SkiaSharp.Extended.Svg;

using System.Runtime.CompilerServices;
using Microsoft.Maui.Devices;
using SkiaSharp;
using System.IO;

namespace FreeEditView.Core
{
    public class FreeEditableViewModel : INotifyPropertyChanged, IDisposable, ICanvasEditDelegate
    {
        /// <summary>
        /// Radius in PX, at canvas scale 1, of the square region the magnifier crops from Cache;
        /// DrawToCanvas multiplies it by CurrentCanvasScale.
        /// </summary>
        public static readonly float MagnifierRadius = 100;

        // MARK: - Properties -
        public CanvasDocument Document { get; set; } = new CanvasDocument();

        /// <summary>
        /// Used both as the PX font size of the canvas size label and as vertical room kept free
        /// for that label when ScrollCanvas clamps the Y offset.
        /// </summary>
        public float CanvasSizeTextSize { get; set; } = 32;
        public SKColor BackgroundColor { get; set; } = Constants.DefaultBackgroundColor;
        public SKColor SelectedBorderColor { get; set; } = Constants.SelectedBorderColor;

        /// <summary>
        /// The inset in PX on every side of the view: 54 when the canvas is taller than wide,
        /// otherwise 0. It shrinks the area that CanvasAreaScale fits the canvas into, and it
        /// narrows the scroll range.
        /// </summary>
        public float CanvasPaddingPX
        {
            get
            {
                if (Document.DrawManager.CanvasManager.CanvasArea.Height > Document.DrawManager.CanvasManager.CanvasArea.Width)
                {
                    return 54;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// The PX size of the editing view. Every SC/PX conversion scales by it, so it has to be
        /// set before touch or paint calls.
        /// </summary>
        public DoubleSize EditableViewSize { get; set; }

        public double MinCanvasZoomScale => MinCanvasScale();
        public double MaxCanvasZoomScale => MaxCanvasScale();
        /// <summary>
        /// Outside modes where the selected object is editable, both object zoom limits are 1.
        /// Inside them, the range comes from the mode, and -1 in either slot means that side has no
        /// limit in ScaleSelectedObject.
        /// </summary>
        public double MinObjectZoomScale => FreeEditModeExtensions.IsSelectedObjectEditable(EditMode) ? FreeEditModeExtensions.ObjectScaleRange(EditMode).Item1 : 1;
        public double MaxObjectZoomScale => FreeEditModeExtensions.IsSelectedObjectEditable(EditMode) ? FreeEditModeExtensions.ObjectScaleRange(EditMode).Item2 : 1;
        /// <summary>
        /// Pan offsets in PX, added to the centering offset in CanvasOffsetPX. ScrollCanvas keeps
        /// them within the overflow of the zoomed canvas.
        /// </summary>
        public double CurrentEditViewOffsetX { get; set; }
        public double CurrentEditViewOffsetY { get; set; }
        public bool IsShowCanvasSizeText { get; set; }

        /// <summary>
        /// True between a stroke's Down and its Up. It guards against a second Down being sent, and
        /// it makes moves before any Down get skipped.
        /// </summary>
        public bool IsFreeDrawing = false;

        /// <summary>
        /// Last touch point in SC, set only by the pen/eraser handlers. It positions the eraser dot
        /// and the magnifier, and it is cleared whenever a stroke ends or the mode changes.
        /// </summary>
        private DoublePoint? currentTouchedPosition;
        /// <summary>
        /// Raised when this class switches EditMode by itself (a selection change, or a tap outside
        /// the edited object), so the screen can follow.
        /// </summary>
        public Action EditModeDidChangeByCore;
        /// <summary>
        /// Formats the canvas rectangle into the label text. OnPaint calls it without a null check
        /// whenever IsShowCanvasSizeText is true.
        /// </summary>
        public Func<Rect, string> GetCanvasSizeString;
        private double currentCanvasScale = 1;
        /// <summary>
        /// The user zoom on top of the fit-to-view scale. At or below 1 the canvas fits inside the
        /// view and is centered, so both pan offsets are reset to 0.
        /// </summary>
        public double CurrentCanvasScale
        {
            get => currentCanvasScale;
            set
            {
                currentCanvasScale = value;
                if (currentCanvasScale <= 1)
                {
                    CurrentEditViewOffsetX = 0;
                    CurrentEditViewOffsetY = 0;
                }
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// When non-null, this SVG text is parsed and drawn centered over the canvas at the end of
        /// every OnPaint pass.
        /// </summary>
        public string SVGForGuidance3;

        /// <summary>
        /// Source image for DrawToCanvas, cropped in PX view coordinates around the current touch.
        /// This class only reads it, and while it is null the magnifier draws nothing.
        /// </summary>
        public SKImage Cache;
        /// <summary>
        /// The alias members share the two underlying values, so ActionDown, Touched and Began are
        /// equal, and ActionUp, NotTouch and End are equal.
        /// </summary>
        public enum TouchState
        {
            Began, End,
            ActionDown = Began, Touched = Began,
            ActionUp = End, NotTouch = End
        }

        /// <summary>
        /// Setting the same mode again does nothing. A real change swaps the document tool for
        /// PenDraw, Eraser and ObjectSelect only (other modes keep the current tool), drops the
        /// touch position and raises PropertyChanged.
        /// </summary>
        public FreeEditMode EditMode
        {
            get
            {
                return mode;
            }
            set
            {
                if (value != mode)
                {
                    mode = value;
                    switch (value)
                    {
                        case FreeEditMode.PenDraw: Document.DrawManager.ToolManager.ChangeTool<ToolInputFreeHand>(); break;
                        case FreeEditMode.Eraser: Document.DrawManager.ToolManager.ChangeTool<ToolEraser>(); break;
                        case FreeEditMode.ObjectSelect: Document.DrawManager.ToolManager.ChangeTool<ToolSelect>(); break;
                        default:
                            break;
                    }
                    currentTouchedPosition = null;
                    NotifyPropertyChanged();
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private FreeEditMode mode;

        // MARK: - Public Methods -
        public (bool, FreeEditCanvasSize) LoadFromCWPRJXML(string xml)
        {
            // Forwards to the document. The flag and canvas size come straight from
            // Document.LoadCWPRJXml.
            return Document.LoadCWPRJXml(xml);
        }
        /// <summary>
        /// Parsing runs on the thread pool, so the caller awaits the result instead of blocking the
        /// UI thread.
        /// </summary>
        public Task<(bool, FreeEditCanvasSize)> LoadSVG(string svg)
        {
            return Task.Run<(bool, FreeEditCanvasSize)>(() => Document.LoadSVGFile(svg));
        }
        public void CreateNew(FreeEditCanvasSize sizeModel)
        {
            Document.CreateNew(sizeModel);
        }
        /// <summary>
        /// The pen/eraser handler gets the first chance; selection runs only if it declined. A
        /// handler that accepts the mode returns true even when the point falls outside the canvas
        /// and is ignored.
        /// </summary>
        public bool OnTouchDown(double x, double y, int pointerCount)
        {
            if (OnTouchDownPenEraser(x, y, pointerCount))
            {
                return true;
            }
            if (OnTouchDownSelect(x, y, pointerCount))
            {
                return true;
            }
            return false;
        }
        public bool OnTouchUp(double x, double y)
        {
            if (OnTouchUpPenEraser(x, y))
            {
                return true;
            }
            if (OnTouchUpSelect(x, y))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// First item: whether a handler accepted the event. The pen/eraser handler sets the second
        /// item to true only when no stroke is active or when it has just ended the stroke at the
        /// canvas edge; selection always returns false there.
        /// </summary>
        public (bool, bool) OnTouchMove(double x, double y, int pointerCount)
        {
            var tmp = OnTouchMovePenEraser(x, y, pointerCount);
            if (tmp.Item1)
            {
                return tmp;
            }
            return OnTouchMoveSelect(x, y, pointerCount);

        }
        /// <summary>
        /// Both handlers run in turn, and each checks EditMode itself, so at most the one matching
        /// the mode does any work.
        /// </summary>
        public void OnSingleTap(double x, double y, Action UpdateUI)
        {
            OnSingleTapSelect(x, y);
            OnSingleTapPenEraser(x, y, UpdateUI);
        }

        /// <summary>
        /// Keeps the SC point under the pinch center fixed on screen. The point is converted at the
        /// old scale, the new scale is set, and the offset that puts that point back under
        /// (centerX, centerY) is handed to ScrollCanvas as a delta. ScrollCanvas subtracts the
        /// delta from the current offset, which yields exactly that target offset before clamping.
        /// </summary>
        public void ScaleCanvas(double scale, float centerX, float centerY)
        {
            Rect canvasAreaInSC = Document.DrawManager.CanvasManager.CanvasArea;
            DoublePoint touchCenterInSC = ConvertPositionToSC(centerX, centerY);
            CurrentCanvasScale = scale;
            double centerXAfterScaleResizedPX = ConvertSCToPX(touchCenterInSC.X);
            double centerYAfterScaleResizedPX = ConvertSCToPX(touchCenterInSC.Y);
            double offsetX = CurrentEditViewOffsetX - (centerX - centerXAfterScaleResizedPX - ((EditableViewSize.W - ConvertSCToPX(canvasAreaInSC.Width)) * 0.5));
            double offsetY = CurrentEditViewOffsetY - (centerY - centerYAfterScaleResizedPX - ((EditableViewSize.H - ConvertSCToPX(canvasAreaInSC.Height)) * 0.5));
            ScrollCanvas((float)offsetX, (float)offsetY);
        }

        /// <summary>
        /// Pans by a PX delta and always returns true. At zoom 1 or less, panning is disabled and
        /// the offsets stay 0.
        /// </summary>
        public bool ScrollCanvas(float deltaX, float deltaY)
        {
            if (CurrentCanvasScale <= 1)
            {
                CurrentEditViewOffsetX = 0;
                CurrentEditViewOffsetY = 0;
                return true;
            }
            double OffsetX = CurrentEditViewOffsetX - deltaX;
            double OffsetY = CurrentEditViewOffsetY - deltaY;

            Rect canvasAreaInSC = Document.DrawManager.CanvasManager.CanvasArea;
            double canvasWidthPX = ConvertSCToPX(canvasAreaInSC.Width);
            double canvasHeightPX = ConvertSCToPX(canvasAreaInSC.Height);

            // Half of how far the zoomed canvas exceeds the padded view, used as a symmetric limit
            // through Math.Abs. Example: a view 1000 wide, a canvas 2000 PX wide and no padding
            // give -500, so OffsetX is clamped to [-500, 500].
            double xRightRect = (EditableViewSize.W - canvasWidthPX - 2 * CanvasPaddingPX) * 0.5;
            // The label size plus 15 PX is taken off the vertical limit, matching the gap OnPaint
            // leaves between the canvas bottom and the label.
            double yRightRect = ((EditableViewSize.H - canvasHeightPX - 2 * CanvasPaddingPX) * 0.5) - CanvasSizeTextSize - 15;

            if (OffsetX < -Math.Abs(xRightRect))
            {
                OffsetX = -Math.Abs(xRightRect);
            }
            else if (OffsetX > Math.Abs(xRightRect))
            {
                OffsetX = Math.Abs(xRightRect);
            }

            if (OffsetY > Math.Abs(yRightRect))
            {
                OffsetY = Math.Abs(yRightRect);
            }
            else if (OffsetY < -Math.Abs(yRightRect))
            {
                OffsetY = -Math.Abs(yRightRect);
            }

            // If the zoomed canvas is still shorter than the view, vertical panning is cancelled
            // so the canvas stays vertically centered.
            if (canvasHeightPX < EditableViewSize.H)
            {
                OffsetY = 0;
            }

            CurrentEditViewOffsetX = OffsetX;
            CurrentEditViewOffsetY = OffsetY;
            return true;
        }
        public void OnPaint(SKCanvas canvas, double width, double height)
        {
            canvas.Clear();
            // Runs before any drawing, at most once per second and only on Android.
            GCIfNeed();
            // The Src blend replaces the cleared pixels outright with the background color, with
            // no blending.
            canvas.DrawColor(BackgroundColor, SKBlendMode.Src);

            Rect canvasRectInSC = Document.DrawManager.CanvasManager.CanvasArea;
            if (canvasRectInSC == null)
            {
                return;
            }

            double canvasScaleInSC = CanvasAreaScale();
            DoublePoint canvasOffsetInPX = CanvasOffsetPX();

            SKRect canvasRectInPX = Util.ToSKRect(new Rect(canvasOffsetInPX.X, canvasOffsetInPX.Y, ConvertSCToPX(canvasRectInSC.Width), ConvertSCToPX(canvasRectInSC.Height)));

            // Maps SC to PX with one uniform scale plus the centering and pan offset, so document
            // figures can be drawn in their own units.
            SKMatrix editMatrix = SKMatrix.CreateScaleTranslation((float)canvasScaleInSC, (float)canvasScaleInSC, (float)canvasOffsetInPX.X, (float)canvasOffsetInPX.Y);

            canvas.SetMatrix(editMatrix);
            canvas.DrawRect(Util.ToSKRect(canvasRectInSC), new SKPaint()
            {
                Color = SKColors.White
            });
            // Background figures are drawn before the clip is set, and without ZIndex ordering.
            foreach (var freeForm in Document.GetAllObjects().Where(obj => (obj.Figure.Type == FigureType.Background)))
            {
                (freeForm.Figure as SCUIElement).Draw(canvas, false);
                if (EditMode == FreeEditMode.BackgroundEdit)
                {
                    Angle objMatrixRotatedAngle = Angle.FromRadians(freeForm.Figure.GetMatrixValue().Rotation);
                    double objAngle = freeForm.Angle;
                    // When the figure's matrix carries a rotation that differs from the object's
                    // Angle, the border is rebuilt. The figure is cloned and rotated back, its
                    // unrotated bounds are taken and re-centered on the live bounds, and the box
                    // is drawn at the summed angle. Otherwise the frame's own rotated bounds are
                    // used.
                    if (objMatrixRotatedAngle.Degrees != 0 && objMatrixRotatedAngle.Degrees != objAngle)
                    {
                        IFigure clone = freeForm.Figure.Clone(Document.DrawManager, false);
                        clone.ApplyMatrixTransform(Matrix.Rotate(-objMatrixRotatedAngle));
                        Rect rect = clone.GetBounds();
                        rect = rect.Move(freeForm.Figure.GetBounds().CenterPoint.X - rect.CenterPoint.X,freeForm.Figure.GetBounds().CenterPoint.Y - rect.CenterPoint.Y);
                        DrawSelectedBorder(canvas, new RotatedRect(rect,objMatrixRotatedAngle.Degrees + freeForm.Angle));
                    }
                    else DrawSelectedBorder(canvas, freeForm.ObjFrame.RotatedBounds);
                }
            }

            // The size label is positioned in PX view coordinates, so the edit matrix is dropped
            // first.
            canvas.ResetMatrix();
            if (IsShowCanvasSizeText)
            {
                SKColor textColor = DeviceInfo.Platform == DevicePlatform.Android ? Constants.CanvasSizeTextColorForAndroid : Constants.CanvasSizeTextColorForIOS;
                float textSizePX = CanvasSizeTextSize;
                string text = GetCanvasSizeString(canvasRectInSC);
                // The font is matched to the last character that is neither a digit nor
                // punctuation, so unit text in any script renders. A whitespace character, or one
                // that no typeface matches, falls back to the default typeface.
                char lastText = text.Where(c => !Char.IsPunctuation(c) && !Char.IsNumber(c)).LastOrDefault();
                var font = Char.IsWhiteSpace(lastText) ? SKTypeface.Default.ToFont(textSizePX) : SKFontManager.Default.MatchCharacter(lastText)?.ToFont(textSizePX) ?? SKTypeface.Default.ToFont(textSizePX);
                using (SKPaint paint = new SKPaint() { Typeface = font.Typeface, TextSize = font.Size })
                {
                    float textWidth = paint.MeasureText(text);
                    float textHeight = paint.FontMetrics.Descent - paint.FontMetrics.Ascent;
                    float textLeft = (float)(width - textWidth) / 2;
                    // Centered on the full view width, with the baseline one text height plus 15
                    // PX below the canvas bottom in PX.
                    canvas.DrawText(text, textLeft, canvasRectInPX.Bottom + textHeight + 15, font, new SKPaint()
                    {
                        Color = textColor
                    });
                }
            }

            // The clip lives only inside this Save/RestoreToCount pair, so later overlays can
            // still draw outside the canvas.
            int objCount = canvas.Save();
            canvas.SetMatrix(editMatrix);
            canvas.ClipRect(Util.ToSKRect(canvasRectInSC), SKClipOperation.Intersect, false);
            // Non-background objects are drawn in ascending ZIndex, so higher ZIndex lands on top.
            // Objects counted as pattern-select objects for the current mode are held back for the
            // pattern overlay below.
            foreach (var freeForm in Document.GetAllObjects().Where(obj => (obj.Figure.Type != FigureType.Background) && !Document.IsSelectPatternObject(EditMode, obj)).OrderBy(obj => obj.ZIndex))
            {
                freeForm.AsuraType = 15;
                (freeForm.Figure as SCUIElement).Draw(canvas, false);
            }
            canvas.RestoreToCount(objCount);
            // RestoreToCount also restored the matrix that was in force at Save, so the edit
            // matrix is applied again for the SC-space overlays.
            canvas.SetMatrix(editMatrix);
            if (EditMode == FreeEditMode.Eraser)
            {
                // The eraser ring is drawn only while a touch is inside the canvas; forceCheck
                // makes the bounds test apply even outside PenDraw.
                if (currentTouchedPosition != null && IsInCanvasArea(currentTouchedPosition ?? DoublePoint.Empty, true))
                {
                    // Converting to PX and dividing by the same area scale leaves half the eraser
                    // size in SC, so under the edit matrix the ring's diameter matches the eraser
                    // size.
                    double sizePX = ConvertSCToPX(Document.GetEraserSize() * 0.5);
                    SKPaint paint = new SKPaint()
                    {
                        IsStroke = true,
                        Color = Constants.DefaultEraserDotColor,
                        StrokeWidth = GetEraserStrokeWidthSC(),
                        IsAntialias = true
                    };
                    canvas.DrawCircle(
                        Util.ToSKPoint(currentTouchedPosition ?? DoublePoint.Empty),
                        (float)(sizePX / canvasScaleInSC),
                        paint);
                }
            }

            // A translucent mask covers the canvas, and the pattern objects are drawn over it
            // unclipped, so they stand out from everything else.
            if (EditMode == FreeEditMode.PatternSelect)
            {
                canvas.DrawRect(Util.ToSKRect(canvasRectInSC), new SKPaint() { Color = Constants.PatternMaskBackgroundColor });

                foreach (var freeForm in Document.GetAllObjects().Where(obj => Document.IsSelectPatternObject(EditMode, obj)).OrderBy(obj => obj.ZIndex))
                {
                    (freeForm.Figure as SCUIElement).Draw(canvas, false);
                }

                var selectedObj = GetSelectedObject();
                if (selectedObj != null)
                {
                    // A group with exactly one item uses that item's frame, so the border follows
                    // the item's own rotation instead of the group's box.
                    IScanCanvasObject tmpObj = selectedObj.Items.Count == 1 ? selectedObj.Items[0] : (selectedObj as IScanCanvasObject);
                    var rotatedRect = tmpObj.ObjFrame.RotatedBounds;
                    DrawSelectedBorder(canvas, rotatedRect);
                }
            }

            if (EditMode == FreeEditMode.ObjectEdit)
            {
                var selectedObj = GetSelectedObject();
                if (selectedObj != null)
                {
                    IScanCanvasObject tmpObj = selectedObj.Items.Count == 1 ? selectedObj.Items[0] : (selectedObj as IScanCanvasObject);
                    var rotatedRect = tmpObj.ObjFrame.RotatedBounds;
                    DrawSelectedBorder(canvas, rotatedRect);
                }
            }
            canvas.ResetMatrix();
            DrawForGuidance(canvas, canvasRectInPX);
        }

        /// <summary>
        /// Draws only selection feedback onto a separate cleared layer: the drag rectangle, plus
        /// the selection outline, which is dashed in ObjectEdit and solid in ObjectSelect. No
        /// background or objects are drawn here.
        /// </summary>
        public void OnPaintForGestureView(SKCanvas canvas, double width, double height)
        {
            canvas.Clear();
            GCIfNeed();

            Rect canvasRectInSC = Document.DrawManager.CanvasManager.CanvasArea;
            if (canvasRectInSC == null)
            {
                return;
            }

            double canvasScaleInSC = CanvasAreaScale();
            DoublePoint canvasOffsetInPX = CanvasOffsetPX();

            SKRect canvasRectInPX = Util.ToSKRect(new Rect(canvasOffsetInPX.X, canvasOffsetInPX.Y, ConvertSCToPX(canvasRectInSC.Width), ConvertSCToPX(canvasRectInSC.Height)));

            SKMatrix editMatrix = SKMatrix.CreateScaleTranslation((float)canvasScaleInSC, (float)canvasScaleInSC, (float)canvasOffsetInPX.X, (float)canvasOffsetInPX.Y);
            canvas.SetMatrix(editMatrix);

            if (EditMode == FreeEditMode.ObjectSelect || EditMode == FreeEditMode.ObjectEdit)
            {
                DrawDragRect(canvas, Document.DragRectSC);

                var selectedObj = GetSelectedObject();
                if (selectedObj != null)
                {
                    IScanCanvasObject tmpObj = selectedObj.Items.Count == 1 ? selectedObj.Items[0] : (selectedObj as IScanCanvasObject);
                    var rotatedRect = tmpObj.ObjFrame.RotatedBounds;
                    var points = new DoublePoint[] { rotatedRect.TopLeft, rotatedRect.TopRight, rotatedRect.BottomRight, rotatedRect.BottomLeft, rotatedRect.TopLeft }.Select(p => Util.ToSKPoint(p)).ToArray();
                    var paint = new SKPaint()
                    {
                        StrokeCap = SKStrokeCap.Square,
                        IsStroke = true,
                        StrokeWidth = GetSelectBorderWidthSC(),
                        Color = SelectedBorderColor,
                        IsAntialias = true
                    };
                    if (EditMode == FreeEditMode.ObjectEdit)
                    {
                        // Dash and gap lengths are set in PX and converted to SC, so they look 10
                        // PX long at any zoom.
                        paint.PathEffect = SKPathEffect.CreateDash(new float[] { (float)ConvertPXToSC(10), (float)ConvertPXToSC(10) }, 0);
                    }

                    canvas.DrawPoints(SKPointMode.Polygon,points , paint);
                }
            }
            canvas.ResetMatrix();
        }

        /// <summary>
        /// UTC tick count of the last forced collection. It starts at 0, so the first Android paint
        /// always collects.
        /// </summary>
        long lastGCTimeTicks;
        const long GCIntervalMS = 1000;

        private void GCIfNeed()
        {
            if (DeviceInfo.Platform != DevicePlatform.Android)
            {
                return;
            }

            if ((new TimeSpan(DateTime.UtcNow.Ticks - lastGCTimeTicks)).TotalMilliseconds >= GCIntervalMS)
            {
                GC.Collect();
                lastGCTimeTicks = DateTime.UtcNow.Ticks;
            }
        }

        /// <summary>
        /// Magnifier pass. It crops a square of Cache centered on the current touch and stretches
        /// it over the whole destination. Nothing is drawn past the clear and background unless a
        /// pen/eraser touch is active, and nothing at all while Cache is null.
        /// </summary>
        public void DrawToCanvas(SKCanvas canvas, double width, double height)
        {
            if (Cache == null) return;
            canvas.Clear();
            canvas.DrawColor(Constants.DefaultBackgroundColor, SKBlendMode.Src);
            // Example: at zoom 2 the radius is 200 PX, so a 400×400 PX patch is shown. In Eraser
            // mode, half the eraser size in PX is added so the whole ring stays visible.
            float canvasRadius = MagnifierRadius * (float)CurrentCanvasScale;
            if (EditMode == FreeEditMode.Eraser)
            {
                canvasRadius += (float)ConvertSCToPX(Document.GetEraserSize() * 0.5);
            }

            // MEMO:タッチ位置が書くイメージImageをはみ出す場合、Crashする可能性があるため、SelectModeではタッチ位置を描かないようにする
            if (currentTouchedPosition != null)
            {
                // The touch is stored in SC, but Cache is addressed in view PX, so it goes through
                // the same scale and offset that painting uses.
                var position = ConvertSCToPXPosition(currentTouchedPosition ?? DoublePoint.Empty);
                var canvasPoint = Util.ToSKPoint(position);

                var srcRect = new SKRect
                {
                    Left = canvasPoint.X - canvasRadius,
                    Top = canvasPoint.Y - canvasRadius,
                    Right = canvasPoint.X + canvasRadius,
                    Bottom = canvasPoint.Y + canvasRadius,
                };
                var dstRect = new SKRect
                {
                    Left = 0,
                    Top = 0,
                    Right = (float)width,
                    Bottom = (float)height
                };

                canvas.DrawImage(Cache, srcRect, dstRect, null);
            }
        }

        /// <summary>
        /// Zero size when the document has no canvas area, otherwise the canvas size at the current
        /// scale.
        /// </summary>
        public DoubleSize GetCanvasSizePX()
        {
            Rect canvasRectInSC = Document.DrawManager.CanvasManager.CanvasArea;
            if (canvasRectInSC == null)
            {
                return default(DoubleSize);
            }
            return new DoubleSize(ConvertSCToPX(canvasRectInSC.Width), ConvertSCToPX(canvasRectInSC.Height));
        }

        /// <summary>
        /// The hit test uses the whole selection group's rotated bounds, unlike painting, which
        /// uses a lone item's frame.
        /// </summary>
        public bool IsInSelectedObjectRect(double x, double y)
        {
            var selectedObj = GetSelectedObject();
            if (selectedObj == null)
            {
                return false;
            }
            DoublePoint posInSC = ConvertPositionToSC(x, y);
            return selectedObj.ObjFrame.RotatedBounds.Contains(posInSC.X, posInSC.Y);
        }
        /// <summary>
        /// Returns false, with nothing changed, when the mode does not allow editing the selected
        /// object or nothing is selected.
        /// </summary>
        public bool RotateSelectedObject(double angle)
        {
            if (!FreeEditModeExtensions.IsSelectedObjectEditable(EditMode))
            {
                return false;
            }
            var selectedObj = GetSelectedObject();
            if (selectedObj == null)
            {
                return false;
            }

            // The angle argument is added to the current angle, so Rotate receives a total rather
            // than a delta. The current angle is read from the lone item when the group has one.
            double initDeg = selectedObj.Items.Count == 1 ? selectedObj.Items[0].Angle: selectedObj.Angle;
            if (EditMode == FreeEditMode.ObjectEdit)
            {
                // In ObjectEdit the document picks the final angle that keeps the object within
                // the canvas, and the change is flagged for saving. Other editable modes rotate
                // freely.
                double tmpDeg = Document.LimitRotateInCanvasArea(selectedObj, initDeg, angle);
                selectedObj.Rotate(tmpDeg);
                Document.IsObjectChanged = true;
            }
            else
            {
                selectedObj.Rotate((initDeg + angle));
            }

            return true;
        }
        /// <summary>
        /// The PX finger delta is divided by the area scale into SC before moving. In ObjectEdit
        /// the document first limits the move to the canvas.
        /// </summary>
        public bool ScrollSelectedObject(double dx, double dy)
        {
            if (!FreeEditModeExtensions.IsSelectedObjectEditable(EditMode))
            {
                return false;
            }
            var selectedObj = GetSelectedObject();
            if (selectedObj == null)
            {
                return false;
            }

            double deltaX = ConvertPXToSC(dx);
            double deltaY = ConvertPXToSC(dy);
            if (EditMode == FreeEditMode.ObjectEdit)
            {
                DoublePoint point = Document.LimitMoveInCanvasArea(selectedObj, deltaX, deltaY);
                selectedObj.MoveBy(point.X, point.Y, UnitConverter.Unit.UnitPX);
                Document.IsObjectChanged = true;
            }
            else
            {
                selectedObj.MoveBy(deltaX, deltaY, UnitConverter.Unit.UnitPX);
            }

            return true;
        }
        /// <summary>
        /// Scaling is done around the object's center: StretchByRate grows it from the top-left
        /// corner, and MoveByCentralCoordinate then puts the center back where it was.
        /// </summary>
        public bool ScaleSelectedObject(double scaleFactor)
        {
            if (!FreeEditModeExtensions.IsSelectedObjectEditable(EditMode))
            {
                return false;
            }
            var selectedObj = GetSelectedObject();
            if (selectedObj == null)
            {
                return false;
            }

            if (EditMode == FreeEditMode.ObjectEdit)
            {
                DoublePoint initCenter = selectedObj.ObjFrame.Bounds.CenterPoint;
                double resultScale = Document.LimitScaleInCanvasArea(selectedObj, scaleFactor);
                selectedObj.StretchByRate(resultScale, resultScale, PointPosition.LeftTop);
                selectedObj.MoveByCentralCoordinate(initCenter.X, initCenter.Y);
                Document.IsObjectChanged = true;
            }
            else
            {
                // Outside ObjectEdit the accumulated scale is tracked per object in
                // FreeFormsScaleMap. BackgroundEdit keys it by the background object's id, other
                // modes by the selection's id.
                int puroID;
                if (EditMode == FreeEditMode.BackgroundEdit)
                {
                    puroID = Document.GetBackgroundObjectId();
                }
                else
                {
                    puroID = selectedObj.Id;
                }

                // Without a stored scale, nothing is stretched and false is returned.
                if (!Document.FreeFormsScaleMap.TryGetValue(puroID, out double scaleValue))
                {
                    return false;
                }

                // Example: stored 1.5, factor 2 and max 2.5 give a result clamped to 2.5. The
                // object is stretched by 2.5/1.5 ≈ 1.667 and 2.5 is stored, so later pinches
                // compound from it.
                double resultScale = scaleValue * scaleFactor;
                if (MinObjectZoomScale != -1 && resultScale < MinObjectZoomScale)
                {
                    resultScale = MinObjectZoomScale;
                }
                if (MaxObjectZoomScale != -1 && resultScale > MaxObjectZoomScale)
                {
                    resultScale = MaxObjectZoomScale;
                }
                double scale = resultScale / scaleValue;
                DoublePoint centerPoint = selectedObj.ObjFrame.Bounds.CenterPoint;
                selectedObj.StretchByRate(scale, scale, PointPosition.LeftTop);
                selectedObj.MoveByCentralCoordinate(centerPoint.X, centerPoint.Y);
                Document.FreeFormsScaleMap[puroID] = resultScale;
            }
            return true;
        }

        /// <summary>
        /// Sends a one-point stroke as Down, Move and then Up. When a stroke is already active,
        /// only the Up is sent, at the tap point. Being async void, OnSingleTap returns before the
        /// Up goes out.
        /// </summary>
        private async void OnSingleTapPenEraser(double x, double y, Action UpdateUI)
        {
            if (!FreeEditModeExtensions.IsFreeDrawable(EditMode, 1))
            {
                IsFreeDrawing = false;
                currentTouchedPosition = null;
                return;
            }

            DoublePoint pos = ConvertPositionToSC(x, y);
            // タッチ開始してない場合、Downイベント、Move、Upを実行する（これは線を描けませんが円などは描ける単点タッチ）
            if (!IsFreeDrawing)
            {
                Document.DidTouch(pos, TouchStatus.Down, true);
                Document.DidTouch(pos, TouchStatus.Move, true);
                currentTouchedPosition = pos;
                UpdateUI?.Invoke();
                // The 100 ms pause lets the UI show the touch position (eraser ring, magnifier)
                // before the Up clears it.
                await Task.Delay(100);
            }

            IsFreeDrawing = false;
            currentTouchedPosition = null;
            Document.DidTouch(pos, TouchStatus.Up, true);
            UpdateUI?.Invoke();
        }

        /// <summary>
        /// Public entry for a single pointer given as a point. It clears the touch position first,
        /// so a press outside the canvas leaves no stale ring or magnifier behind.
        /// </summary>
        public bool OnTouchDownPenEraser(DoublePoint point)
        {
            if (!FreeEditModeExtensions.IsFreeDrawable(EditMode, 1))
            {
                return false;
            }
            currentTouchedPosition = null;

            DoublePoint pos = ConvertPositionToSC(point.X, point.Y);
            if (!IsInCanvasArea(pos))
            {
                return true;
            }
            currentTouchedPosition = pos;

            // Only touched down once
            if (!IsFreeDrawing)
            {
                Document.DidTouch(pos, TouchStatus.Down, true);
                IsFreeDrawing = true;
            }
            return true;
        }

        /// <summary>
        /// Moves between Down and Up do not resend Down. The touch position is refreshed on every
        /// accepted press inside the canvas.
        /// </summary>
        private bool OnTouchDownPenEraser(double x, double y, int pointerCount)
        {
            if (!FreeEditModeExtensions.IsFreeDrawable(EditMode, pointerCount))
            {
                return false;
            }

            DoublePoint pos = ConvertPositionToSC(x, y);
            if (!IsInCanvasArea(pos))
            {
                return true;
            }

            // Only touched down once
            if (!IsFreeDrawing)
            {
                Document.DidTouch(pos, TouchStatus.Down, true);
                IsFreeDrawing = true;
            }
            currentTouchedPosition = pos;
            return true;
        }

        /// <summary>
        /// Always ends the stroke with Up at the lift point, even outside the canvas or when no
        /// Down was sent.
        /// </summary>
        private bool OnTouchUpPenEraser(double x, double y)
        {
            if (!FreeEditModeExtensions.IsFreeDrawable(EditMode, 1))
            {
                return false;
            }

            DoublePoint pos = ConvertPositionToSC(x, y);
            Document.DidTouch(pos, TouchStatus.Up, true);
            IsFreeDrawing = false;
            currentTouchedPosition = null;
            return true;
        }


        /// <summary>
        /// Lets the host cancel an active stroke, for example when a second finger turns the
        /// gesture into a pinch. Up is sent at the last known touch position. It returns false when
        /// no stroke was active.
        /// </summary>
        public bool InterruptPenEraser()
        {
            if (!IsFreeDrawing)
            {
                return false;
            }

            if (currentTouchedPosition is DoublePoint touchPosition)
            {
                Document.DidTouch(touchPosition, TouchStatus.Up, true);
                currentTouchedPosition = null;
            }
            IsFreeDrawing = false;

            return true;
        }

        /// <summary>
        /// Only after a Down do moves reach the document. Leaving the canvas ends the stroke at the
        /// edge, and a new stroke needs a fresh touch down.
        /// </summary>
        private (bool, bool) OnTouchMovePenEraser(double x, double y, int pointerCount)
        {
            if (!FreeEditModeExtensions.IsFreeDrawable(EditMode, pointerCount))
            {
                return (false, false);
            }

            //MEMO:まだタッチダウンしていないため、飛ばす
            if (!IsFreeDrawing)
            {
                return (true, true);
            }

            DoublePoint pos = ConvertPositionToSC(x, y);
            //キャンバス外だったらUpイベントを入れる
            if (IsFreeDrawing && !IsInCanvasArea(pos))
            {
                // The out-of-canvas point is first mapped through a DoubleRange built from the
                // canvas area, and the stroke is closed there with a final Move and Up.
                pos = ControlPositionInCanvasRange(pos);
                Document.DidTouch(pos, TouchStatus.Move, true);
                Document.DidTouch(pos, TouchStatus.Up, true);
                IsFreeDrawing = false;
                currentTouchedPosition = null;
                return (true, true);
            }

            //前回の位置と同じだったら、スキップ
            if (pos == currentTouchedPosition)
            {
                return (true, false);
            }

            Document.DidTouch(pos, TouchStatus.Move, true);
            currentTouchedPosition = pos;
            return (true, false);
        }

        /// <summary>
        /// Builds the range from the current canvas area on every call, so it follows canvas size
        /// changes.
        /// </summary>
        private DoublePoint ControlPositionInCanvasRange(DoublePoint pos)
        {
            DoubleRange xRange = new DoubleRange(Document.DrawManager.CanvasManager.CanvasArea);
            DoublePoint limittedPos = xRange.GetPointWithinRange(pos);
            return limittedPos;
        }

        /// <summary>
        /// Starts a drag selection. In a mode that does not allow drag selection it declines, with
        /// one exception: a single finger outside the selected object while in ObjectEdit.
        /// </summary>
        private bool OnTouchDownSelect(double x, double y, int pointerCount)
        {
            if (!FreeEditModeExtensions.IsDragSelectable(EditMode,pointerCount))
            {
                if (pointerCount == 1 && EditMode == FreeEditMode.ObjectEdit && !IsInSelectedObjectRect(x, y))
                {
                    //単指でObjectEdit操作中にObject外の操作はObjectSelectに戻るので、Resizeを完了にする
                    GestureDidChange();
                    // GestureDidChange has to run while the mode is still ObjectEdit, since it
                    // does nothing in any other mode. Execution then falls through to start a drag
                    // selection at the same point.
                    EditMode = FreeEditMode.ObjectSelect;
                    EditModeDidChangeByCore?.Invoke();
                }
                else
                {
                    return false;
                }
            }

            DoublePoint pos = ConvertPositionToSC(x, y);
            if (!IsInCanvasArea(pos))
            {
                return true;
            }

            Document.DraggingToSelect(pos, TouchStatus.Down);
            return true;
        }

        /// <summary>
        /// Move points outside the canvas are passed to the document unfiltered, so the drag
        /// rectangle can reach the edge.
        /// </summary>
        private (bool, bool) OnTouchMoveSelect(double x, double y, int pointerCount)
        {
            if (!FreeEditModeExtensions.IsDragSelectable(EditMode,pointerCount))
            {
                return (false, false);
            }

            DoublePoint pos = ConvertPositionToSC(x, y);

            Document.DraggingToSelect(pos, TouchStatus.Move);
            return (true, false);
        }

        /// <summary>
        /// Finishes the drag, then re-reads the selection state so that SelectionDidChange can
        /// switch between ObjectSelect and ObjectEdit.
        /// </summary>
        private bool OnTouchUpSelect(double x, double y)
        {
            if (!FreeEditModeExtensions.IsDragSelectable(EditMode, 1))
            {
                return false;
            }

            DoublePoint pos = ConvertPositionToSC(x, y);
            Document.DraggingToSelect(pos, TouchStatus.Up);
            Document.DrawManager.SelectionManager.SelectionState = Document.DrawManager.SelectionManager.SelectionState;
            SelectionDidChange();
            return true;
        }

        /// <summary>
        /// A tap is a zero-length drag: Down and Up at one point select whatever the document finds
        /// there.
        /// </summary>
        private void OnSingleTapSelect(double x, double y)
        {

            if (FreeEditModeExtensions.IsTapSelectable(EditMode))
            {
                DoublePoint pos = ConvertPositionToSC(x, y);
                Document.DraggingToSelect(pos, TouchStatus.Down);
                Document.DraggingToSelect(pos, TouchStatus.Up);
                Document.DrawManager.SelectionManager.SelectionState = Document.DrawManager.SelectionManager.SelectionState;
                SelectionDidChange();
            }
        }

        /// <summary>
        /// A selection made by a tap or drag puts the canvas in ObjectEdit, and an emptied one back in
        /// ObjectSelect; the screen follows through EditModeDidChangeByCore.
        /// </summary>
        private void SelectionDidChange()
        {
            var selected = Document.DrawManager.SelectionManager.SelectionState == SelectionState.Selected;
            // Only two transitions pass this guard: ObjectSelect with a selection, and ObjectEdit
            // with none. In any other mode, such as PatternSelect, EditMode stays unchanged.
            if (EditMode != (selected ? FreeEditMode.ObjectSelect : FreeEditMode.ObjectEdit))
            {
                return;
            }
            EditMode = selected ? FreeEditMode.ObjectEdit : FreeEditMode.ObjectSelect;
            EditModeDidChangeByCore?.Invoke();
        }

        /// <summary>
        /// Brackets an object edit gesture: WillEditObject before it and DidEditObject after it,
        /// both only in ObjectEdit, so the document can record the change as one unit.
        /// </summary>
        public void GestureWillChange()
        {
            if (EditMode != FreeEditMode.ObjectEdit)
            {
                return;
            }
            Document.WillEditObject();
        }
        public void GestureDidChange()
        {
            if (EditMode != FreeEditMode.ObjectEdit)
            {
                return;
            }
            Document.DidEditObject();
        }

        /// <summary>
        /// Draws the four rotated corners as a closed polygon by repeating the first point. The
        /// caller must already have the edit matrix set.
        /// </summary>
        private void DrawSelectedBorder(SKCanvas canvas, RotatedRect rect)
        {
            var points = new DoublePoint[] { rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft, rect.TopLeft }.Select(p => Util.ToSKPoint(p)).ToArray();
            canvas.DrawPoints(
                SKPointMode.Polygon,
                points,
                new SKPaint()
                {
                    StrokeCap = SKStrokeCap.Square,
                    IsStroke = true,
                    StrokeWidth = GetSelectBorderWidthSC(),
                    Color = SelectedBorderColor,
                });
        }

        private void DrawDragRect(SKCanvas canvas, Rect rect)
        {
            canvas.DrawRect(Util.ToSKRect(rect), new SKPaint()
            {
                Style = SKPaintStyle.Stroke,
                IsAntialias = true,
                StrokeWidth = GetSelectBorderWidthSC(),
                Color = SelectedBorderColor,
                PathEffect = SKPathEffect.CreateDash(new float[] { (float)ConvertPXToSC(10), (float)ConvertPXToSC(10) }, 0)
            });
        }

        /// <summary>
        /// A 4 PX stroke divided by the area scale, so borders keep a constant on-screen width at
        /// any zoom.
        /// </summary>
        private float GetSelectBorderWidthSC()
        {
            return (float)ConvertPXToSC(4);
        }

        /// <summary>
        /// Scaled by CurrentCanvasScale before conversion, so the ring's on-screen stroke grows
        /// with zoom (8 PX at zoom 2).
        /// </summary>
        private float GetEraserStrokeWidthSC()
        {
            return (float)ConvertPXToSC(4 * CurrentCanvasScale);
        }

        /// <summary>
        /// PX-to-SC and SC-to-PX are exact inverses through the same area scale, so a value
        /// converted one way and back comes out unchanged.
        /// </summary>
        private double ConvertPXToSC(double value)
        {
            return value / CanvasAreaScale();
        }

        private double ConvertSCToPX(double value)
        {
            return value * CanvasAreaScale();
        }

        /// <summary>
        /// Fits the canvas inside the padded view, then multiplies by the user zoom. Example: a
        /// 1000×800 view, no padding, a 2000×1000 canvas and zoom 1 give min(0.5, 0.8) = 0.5.
        /// Returns 1 when there is no canvas area.
        /// </summary>
        private double CanvasAreaScale()
        {
            Rect canvasRectInSC = Document.DrawManager.CanvasManager.CanvasArea;
            if (canvasRectInSC == null)
            {
                return 1;
            }
            double scale = CurrentCanvasScale;
            double editableViewWidthForScale = (EditableViewSize.W - 2 * CanvasPaddingPX) * scale;
            double editableViewHeightForScale = (EditableViewSize.H - 2 * CanvasPaddingPX) * scale;
            double viewRateW = editableViewWidthForScale / canvasRectInSC.Width;
            double viewRateH = editableViewHeightForScale / canvasRectInSC.Height;
            double topViewRate = Math.Min(viewRateW, viewRateH);
            return topViewRate;
        }
        /// <summary>
        /// When the mode's range has equal ends, that value is used as is. Otherwise, in
        /// canvas-editable modes, the maximum is scaled by canvas width / 10000 (a 5000-wide canvas
        /// with max 4 gives 2); in all other modes the maximum is 1.
        /// </summary>
        private double MaxCanvasScale()
        {
            double canvasScaleBasedOn = CanvasScaleBasedOn();
            var (minScale, maxScale) = FreeEditModeExtensions.CanvasScaleRange(EditMode);
            if (minScale == maxScale)
            {
                return maxScale;
            }
            if (FreeEditModeExtensions.IsCanvasEditable(EditMode))
            {
                return maxScale * canvasScaleBasedOn;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// In modes where the canvas is not editable, the minimum is pinned to 1.
        /// </summary>
        private double MinCanvasScale()
        {
            if (!FreeEditModeExtensions.IsCanvasEditable(EditMode))
            {
                return 1;
            }
            return FreeEditModeExtensions.CanvasScaleRange(EditMode).Item1;
        }

        /// <summary>
        /// Falls back to 1 when the document has no canvas area.
        /// </summary>
        private double CanvasScaleBasedOn()
        {
            double canvasScaleBasedOn = 1;
            var area = Document.DrawManager.CanvasManager.CanvasArea;
            if (area != null)
            {
                canvasScaleBasedOn = area.Width / 10000;
            }
            return canvasScaleBasedOn;
        }

        /// <summary>
        /// The canvas origin in view PX: centered in the view, then shifted by the pan offsets. In
        /// the 1000×800 example above, the 1000×500 PX canvas sits at (0, 150).
        /// </summary>
        private DoublePoint CanvasOffsetPX()
        {
            Rect canvasArea = Document.DrawManager.CanvasManager.CanvasArea;
            if (canvasArea == null)
            {
                return DoublePoint.Empty;
            }

            double offsetX = CurrentEditViewOffsetX + ((EditableViewSize.W - ConvertSCToPX(canvasArea.Width)) * 0.5);
            double offsetY = CurrentEditViewOffsetY + ((EditableViewSize.H - ConvertSCToPX(canvasArea.Height)) * 0.5);

            return new DoublePoint(offsetX, offsetY);
        }

        /// <summary>
        /// Subtracts the canvas origin and divides by the area scale. In that example, the view
        /// point (500, 400) maps to (1000, 500) in SC, the canvas center.
        /// </summary>
        private DoublePoint ConvertPositionToSC(double x, double y)
        {
            DoublePoint tmpFrom = CanvasOffsetPX();

            double offsetX = x - tmpFrom.X;
            double offsetY = y - tmpFrom.Y;
            return new DoublePoint(ConvertPXToSC(offsetX), ConvertPXToSC(offsetY));
        }

        /// <summary>
        /// Inverse of ConvertPositionToSC: it scales to PX and adds the canvas origin.
        /// </summary>
        private DoublePoint ConvertSCToPXPosition(DoublePoint position)
        {
            DoublePoint tmpTo = CanvasOffsetPX();
            var tmpFrom = new DoublePoint(ConvertSCToPX(position.X), ConvertSCToPX(position.Y));

            return new DoublePoint(tmpFrom.X + tmpTo.X, tmpFrom.Y + tmpTo.Y);
        }

        /// <summary>
        /// Outside PenDraw every point counts as inside unless forceCheck is set, so only pen
        /// strokes are confined to the canvas on touch down.
        /// </summary>
        private bool IsInCanvasArea(DoublePoint pointSC, bool forceCheck = false)
        {
            if (!forceCheck && EditMode != FreeEditMode.PenDraw)
            {
                return true;
            }
            return Document.DrawManager.CanvasManager.CanvasArea.PtInRect(pointSC);
        }

        /// <summary>
        /// Only the selection modes query the document. Every other mode yields null, which makes
        /// the object transforms return false.
        /// </summary>
        private ISelectionGroup GetSelectedObject()
        {
            ISelectionGroup obj = null;
            switch (EditMode)
            {
                case FreeEditMode.ObjectSelect:
                case FreeEditMode.ObjectEdit:
                case FreeEditMode.PatternSelect:
                case FreeEditMode.BackgroundEdit:
                    obj = Document.GetCurrentSelectionGroup();
                    break;
            }
            return obj;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters pass no argument.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The guidance is drawn as a square whose side is the shorter side of the canvas in PX,
        /// centered on it.
        /// </summary>
        private void DrawForGuidance(SKCanvas canvas, SKRect canvasRect)
        {
            if (SVGForGuidance3 != null)
            {
                float size = Math.Min(canvasRect.Width, canvasRect.Height);
                DrawGuidanceSVG(SVGForGuidance3, canvas, size, canvasRect, false);
            }
        }

        private void DrawGuidanceSVG(string svg, SKCanvas canvas, float size, SKRect canvasRect, bool isSelected)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The SVG text is written to the stream as UTF-8, and the position is reset to 0
                // so that Load reads it from the start.
                byte[] data = System.Text.Encoding.UTF8.GetBytes(svg);
                stream.Write(data, 0, data.Count());
                stream.Flush();
                stream.Position = 0;
                SKSvg mySVG = new SKSvg(new SKSize(size, size));
                mySVG.Load(stream);
                // Centers the size×size picture inside the canvas rectangle along both axes.
                var x = canvasRect.Left + (canvasRect.Width - size) * 0.5f;
                var y = canvasRect.Top + (canvasRect.Height - size) * 0.5f;
                canvas.DrawPicture(mySVG.Picture, x, y);
                if (isSelected)
                {
                    float padding = canvasRect.Height * 0.02f;
                    SKRect borderRect = new SKRect()
                    {
                        Left = x,
                        Top = y - padding,
                        Right = x + size,
                        Bottom = y + padding + size,
                    };

                    canvas.DrawRect(borderRect, new SKPaint()
                    {
                        IsStroke = true,
                        StrokeWidth = 2,
                        Color = SelectedBorderColor
                    });
                }
                canvas.Flush();
            }
        }


        /// <summary>
        /// Disposes the document; every other member reads through Document, so none of them should
        /// be used after this.
        /// </summary>
        public void Dispose()
        {
            Document?.Dispose();
        }
    }
}
