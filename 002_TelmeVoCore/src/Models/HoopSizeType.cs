/*
 * Hoop size categories; the only one is 100x100 mm, with value 0.
 */
namespace TelmeVo.Core.Models;

public enum HoopSizeType
{
    Hoop100_100mm = 0,                  // フープサイズカテゴリー #0: 100x100mm
}
