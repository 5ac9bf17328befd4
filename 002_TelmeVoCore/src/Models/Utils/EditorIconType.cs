/*
 * Editor icon kinds, each naming its SVG file in a Description attribute; None has no file.
 */
using System.ComponentModel;

namespace TelmeVo.Core.Models.Utils;

public enum EditorIconType
{
    None,
    [Description("deleted_embroidery.svg")]
    Embroidery,
    [Description("deleted_embroidery_text.svg")]
    EmbroideryText,
    [Description("deleted_print.svg")]
    Printer,
    [Description("deleted_print_text.svg")]
    PrinterText,
    [Description("uneditable.svg")]
    Uneditable,
}
