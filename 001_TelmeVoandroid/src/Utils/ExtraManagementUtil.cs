namespace TelmeVo.android.Utils;

/// <summary>
/// Hands data too large for an Intent from one screen to the next, by key.
/// </summary>
public class ExtraManagementUtil
{
    private static readonly ExtraManagementUtil instance = new();
    private readonly Dictionary<string, object> objects = new();

    public static ExtraManagementUtil Instance() => instance;

    public void SaveObject(string key, object value)
    {
        lock (objects)
            objects[key] = value;
    }

    public object? GetObject(string key)
    {
        lock (objects)
            return objects.GetValueOrDefault(key);
    }
}
