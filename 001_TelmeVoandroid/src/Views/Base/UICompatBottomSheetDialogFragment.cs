using Google.Android.Material.BottomSheet;

namespace TelmeVo.android.Views.Base;

/// <summary>
/// Base of the app's bottom sheets.
/// </summary>
public class UICompatBottomSheetDialogFragment : BottomSheetDialogFragment
{
}
