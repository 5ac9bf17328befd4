/*
 * Source of a preview: unknown or a drawing.
 */
namespace TelmeVo.Core.Models;

public enum PreviewSourceType
{
    Unknown,
    Drawing,
}
