/*
 * Holds the text and font settings for one text object and turns them into glyph geometry through
 * a TextGeometryCreator. CreateTextBox(IFreeForm) copies font, colors, stroke, spacing, scale and
 * text from a free-form figure, then drops the cached TextPath so the next read rebuilds it from
 * the new values. The geometry methods pass sysFontName, chosen once in the constructor, to the
 * creator and report the creator's GeometryFontName as the font used. Several UI members are empty
 * or fixed, such as the focus events and TextBoxVisibility.
 */
using ScanCanvas.Figure;
using ScanCanvas.Text;
using System.Linq;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    public class TextObjectCanvasContainer : PanelWrapper, ITextObjectCanvasContainer
    {
        private bool isEditMode;
        private TextPath textPath;
        private readonly TextGeometryCreator textGeometryCreator;
        private readonly string sysFontName;

        /// <summary>
        /// Turning edit mode on always enables the canvas. Turning it off disables the canvas only
        /// while the owner's TextObjectCanvasManager is waiting; otherwise IsCanvasEnable keeps its
        /// previous value. Owner must be an IManagerBase or the cast throws.
        /// </summary>
        public bool IsEditMode
        {
            get { return isEditMode; }
            set
            {
                isEditMode = value;

                if (value == true)
                {
                    IsCanvasEnable = true;
                }
                else if (((IManagerBase)Owner).Owner.TextObjectCanvasManager.IsWaitingState == true)
                {
                    IsCanvasEnable = false;
                }
            }
        }

        public bool IsCanvasEnable { get; set; }
        public bool TextBoxVisibility => false;

        /// <summary>
        /// Built lazily on first read and then cached, so later changes to Text, TextBoxProperty or
        /// scale are not seen until textPath is reset to null.
        /// </summary>
        public TextPath TextPath => textPath ??
                                    (textPath = new TextPath(Text, TextBoxProperty.FontName,
                                        TextBoxProperty.FontStyle.WinFontStyle, TextBoxProperty.FontWeight.WinFontWeight, TextBoxProperty.FontSize,
                                        TextBoxProperty.LetterSpacing, "", 0, -1, ScaleX,
                                        ScaleY, TextBoxProperty.FontFaceName));

        public double ScaleX { get; private set; }
        public double ScaleY { get; private set; }
        public string Text { get; set; }
        public ITextBoxProperty TextBoxProperty { get; } = new TextBoxProperty();

        /// <summary>
        /// The accessors discard handlers, so subscribing never leads to a call.
        /// </summary>
        public event SCRoutedEventHandler GotFocus
        {
            add { }
            remove { }
        }

        public event SCRoutedEventHandler LostFocus
        {
            add { }
            remove { }
        }

        public TextObjectCanvasContainer(ViewSize viewSize, TextGeometryCreator creator) : base(viewSize)
        {
            textGeometryCreator = creator;

            // A non-empty Global.MacDefaultFontName wins; otherwise the name of SkiaSharp's
            // default typeface is used, and size 12 is only needed to build the SKFont.
            if (string.IsNullOrEmpty(Global.MacDefaultFontName) == false)
            {
                sysFontName = Global.MacDefaultFontName;
            }
            else
            {
                sysFontName = SKFontInfo.FromSKFont(new SkiaSharp.SKFont(SkiaSharp.SKTypeface.Default, 12f)).Name;
            }
        }

        public TextObjectCanvasContainer()
        {
        }

        public void Init()
        {
        }

        //텍스트 원점을 구하는 메서드
        public DoublePoint CalcTextOrigin(TextPath textPath, bool isCenter)
        {

            // Reuses glyphs already stored on the path and asks the creator to build them only
            // when Glyphs is null.
            var glyphCollection = textPath.Glyphs ?? textGeometryCreator.CreateGeometryString(textPath, sysFontName);

            // A text with no glyph figures, such as only spaces, has its origin at zero.
            if (glyphCollection == null || glyphCollection.Figures.Count == 0) return new DoublePoint();

            // Unions every figure's bounds and centers the text horizontally: bounds spanning x 10
            // to 50 give center 30 and origin (-30, 0), while y stays 0.
            var totalBounds = glyphCollection.Figures.Select(f => f.Bounds).Aggregate(Rect.Union);

            return new DoublePoint(-totalBounds.CenterX, 0);
        }

        //텍스트 컨테이너를 만들어내는 메서드
        public void CreateTextBox(double x, double y)
        {
        }
        
        public void CreateTextBox(IFreeForm freeForm)
        {
            TextBoxProperty.FontName = freeForm.TextPath.FontName;
            TextBoxProperty.FontStyle = freeForm.TextPath.FontStyle;
            TextBoxProperty.FontWeight = freeForm.TextPath.FontWeight;
            TextBoxProperty.FontSize = freeForm.TextPath.FontSize;
            TextBoxProperty.FillColor = freeForm.FillColor;
            TextBoxProperty.StrokeColor = freeForm.StrokeColor;
            TextBoxProperty.StrokeThickness = freeForm.StrokeThickness;
            TextBoxProperty.LetterSpacing = freeForm.TextPath.LetterSpacing;
            TextBoxProperty.FontFaceName = freeForm.TextPath.FontFaceName;

            ScaleX = freeForm.TextScaleX;
            ScaleY = freeForm.TextScaleY;

            Text = freeForm.TextPath.Text;
            textPath = null;
        }

        /// <summary>
        /// Builds glyphs for the cached TextPath, creating it on first use; unlike CalcTextOrigin,
        /// the Origin here is always zero.
        /// </summary>
        public SVGText GetGeometryString()
        {
            var glyphCollection = textGeometryCreator.CreateGeometryString(TextPath, sysFontName);
            var fontName = textGeometryCreator.GeometryFontName;

            return new SVGText()
            {
                Glyphs = glyphCollection,
                Origin = new DoublePoint(),
                FontName = fontName
            };
        }

        public GlyphCollection GetGeometryString(TextPath textPath, bool excludeOverlap)
        {
            var glyphCollection = textGeometryCreator.CreateGeometryString(textPath, sysFontName);

            return glyphCollection;
        }

        /// <summary>
        /// Same result shape as GetGeometryString(), but for a caller-supplied path, so the cached
        /// TextPath is left untouched.
        /// </summary>
        public SVGText GetGeometryStringAndFontName(TextPath textPath)
        {
            var glyphCollection = GetGeometryString(textPath, true);
            var fontName = textGeometryCreator.GeometryFontName;

            return new SVGText()
            {
                Glyphs = glyphCollection,
                Origin = new DoublePoint(),
                FontName = fontName
            };
        }

        public void HideTextBox()
        {
        }

        public void OnSizeChanged()
        {
        }
    }
}
