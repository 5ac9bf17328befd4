/*
 * Contract taking a flag for whether automatic saving is allowed.
 */
namespace TelmeVo.Core.Models.Utils;

public interface ISaveUtil
{
    public void CanAutoSave(bool autoSave);
}
