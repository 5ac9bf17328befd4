/*
 * Size type for pattern selection; the only one is EmbroideryDrawing, value 0.
 */
namespace TelmeVo.Core.Models;

public enum PatternSelectSizeType
{
    EmbroideryDrawing = 0,          // Icon,Character,Backgroundウィンドウの各サイズ
}
