/*
 * Holds one font's identity, file and stream locations, download state, name thumbnail and type,
 * with Print as the default type and 80 as the thumbnail height.
 */
using ScanCanvas;

namespace TelmeVo.Core.Models;

public class FontEntity
{
    public String Id { get; set; }
    public String Name { get; set; }
    public String PostscriptName { get; set; }
    public String FilePath { get; set; }
    public String StreamUrl { get; set; }
    public int FontNumber { get; set; }
    public bool IsDownloaded;
    public FontDownloadFileStatus Status;

    public string NameThumbPath { get; set; }
    public int NameThumbHeight = 80;
    public float RecommendedMinimumSize { get; set; } = 0;

    public FontType FontType { get; set; } = FontType.Print;
}
