/*
 * Plain settings bag for a text box's font, spacing, colors and stroke. When nothing is assigned,
 * style, weight and colors take the defaults shown, stroke thickness is 10 and font size is 72.
 */
using ScanCanvas.Text;

namespace ScanCanvas.Canvas
{
    public class TextBoxProperty : ITextBoxProperty
    {
        public string FontName { get; set; }
        public string MacFontName { get; set; }
        public double LetterSpacing { get; set; }
        public FontStyle FontStyle { get; set; } = FontStyle.FromMac(0);
        public FontWeight FontWeight { get; set; } = FontWeight.FromMac(MacFontWeights.Normal);
        public long FillColor { get; set; } = 0xFF000000;
        public long StrokeColor { get; set; } = 0xFF000000;
        public int StrokeThickness { get; set; } = 10;
        public double FontSize { get; set; } = 72.0;
        public string FontFaceName { get; set; }
    }
}
