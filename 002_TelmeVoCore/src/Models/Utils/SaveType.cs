namespace TelmeVo.Core.Models.Utils;

public enum SaveType
{
    /// <summary>
    /// Drawing is 0, so it is the default. Embroidery is saved the same way as fcmx.
    /// </summary>
    Drawing = 0,
    fcmx,
    Embroidery = fcmx
}
