namespace TelmeVo.android.Views;

/// <summary>
/// A dialog's buttons, with the values AlertDialog gives them (BUTTON_POSITIVE, BUTTON_NEGATIVE,
/// BUTTON_NEUTRAL).
/// </summary>
public enum DialogButtonType
{
    Positive = -1,
    Negative = -2,
    Neutral = -3
}
