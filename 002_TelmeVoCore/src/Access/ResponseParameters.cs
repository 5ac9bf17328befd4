// Own types written from their callers: the pattern server's response types that 002 names (no member of them is read).
namespace TelmeVo.Access.ResponseParameters
{
    public class PatternAccess
    {
    }

    /// <summary>
    /// パターンのライセンス
    /// </summary>
    public class License
    {
    }
}
