namespace TelmeVo.android.Views.ImagePicker;

/// <summary>
/// The picker's settings: which picture types are listed, how the grid is laid out and the image
/// engine that loads the thumbnails.
/// </summary>
public class SelectionSpec
{
    public static SelectionSpec Instance { get; } = new();

    public List<MediaType> MimeTypes { get; set; } = MediaType.OfImage();
    public bool MediaTypeExclusive { get; set; }
    public IImageEngineInterface ImageEngine { get; set; } = new PickerImageEngine();
    public int GridExpectedSize { get; set; }
    public int SpanCount { get; set; } = 3;
    public bool HasInited { get; set; }
}

public static class SelectionCreater
{
    /// <summary>
    /// Starts a selection of the given types with the default grid and engine.
    /// </summary>
    public static void Create(List<MediaType> mimeTypes, bool mediaTypeExclusive)
    {
        var spec = SelectionSpec.Instance;
        spec.MimeTypes = mimeTypes;
        spec.MediaTypeExclusive = mediaTypeExclusive;
        spec.ImageEngine = new PickerImageEngine();
        spec.GridExpectedSize = 0;
        spec.SpanCount = 3;
        spec.HasInited = true;
    }
}
