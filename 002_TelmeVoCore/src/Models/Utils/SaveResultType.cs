/*
 * Save outcomes with fixed values from 0 to 3.
 */
namespace TelmeVo.Core.Models.Utils;
public enum SaveResultType
{
    Saved = 0,
    SaveFail = 1,
    MaxSpace = 2,
    Cancel = 3
}
