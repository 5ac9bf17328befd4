namespace TelmeVo.Core.Models.Utils;

public enum SaveType
{
    /// <summary>
    /// This is the only member, so it is also the default.
    /// </summary>
    Drawing = 0
}
