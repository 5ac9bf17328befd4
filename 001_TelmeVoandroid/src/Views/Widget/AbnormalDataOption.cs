namespace TelmeVo.android.Views.Widget;

/// <summary>
/// What an AbnormalDataView shows: a message, an icon (0: none) and a button text (empty: no button).
/// </summary>
public class AbnormalDataOption
{
    public string Message { get; set; } = string.Empty;
    public int Icon { get; set; }
    public string? ButtonText { get; set; }
}
