/*
 * Builds a lookup from font name to font file path out of the given font entities. The first
 * entity with a given name wins, and later duplicates are skipped.
 */
using ScanCanvas.Misc;
using SkiaSharp;

namespace TelmeVo.Core.Models.Utils;

public class FontManager
{
    public Dictionary<string, string> FontMaps { get; private set; } = new();

    /// <summary>
    /// アプリで利用するフォントの検索クラスを作成.
    /// 文字入力用には使用しない(カーブを返すので).
    /// </summary>
    public FontManager(IList<FontEntity> fontEntities)
    {
        foreach (var font in fontEntities)
        {
            lock (this.FontMaps)
            {
                if (!this.FontMaps.Keys.Any(f => f == font.Name))
                {
                    // A null Name makes Dictionary.Add throw ArgumentNullException.
                    this.FontMaps.Add(font.Name, font.FilePath);
                }
            }
        }
    }
}
