namespace ScanCanvas.Figure.LineProperty
{
    /// <summary>
    /// How a line is sewn. The pen draws Looper lines, which the stitch export reads as Running.
    /// </summary>
    public enum SewType
    {
        Looper,
        Running = Looper,
        Run,
        Satin,
        Feston,
        Underline
    }

    /// <summary>
    /// What the machine does with a line. Drawn lines (DrillWithup) are embroidery lines, which the
    /// export reads as Emb or EmbroideryPath.
    /// </summary>
    public enum CutDrawType
    {
        Emb,
        EmbroideryPath = Emb,
        DrillWithup = Emb,
        ChangeColor,
        EMBFONT
    }

    public class LineProp
    {
        public CutDrawType CutDraw { get; set; }
        public SewType LineSewType { get; set; }
    }
}
