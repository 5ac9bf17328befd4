/*
 * Kinds of font: print, embroidery or cut.
 */
namespace TelmeVo.Core.Models;

public enum FontType
{
    Print,
    Embroidery,
    Cut
}
