using System.Runtime.InteropServices;

namespace MobileEmb;

/// <summary>
/// Sequential layout so the native side reads fields in declared order; x and y point to the
/// unmanaged arrays of the points.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct DrawVector
{
    /// <summary>
    /// Count of points, in the field's own words; x and y each point to that many floats.
    /// </summary>
    public int points_num; // 点の点数
    public nint x; // 座標X [mm]
    public nint y; // 座標Y [mm]
    public int lineBrandCode; // 線枠のブランドコード
    public int lineColorCode; // 線枠の色コード
    public int shapeBrandCode; // 図形のブランドコード
    public int shapeColorCode; // 図形の色コード
    public LINE_TYPE line_type; // 線の種類
    public SHAPE_TYPE shape_type; // 図形の種類
    /// <summary>
    /// A bool marshals as a four-byte value by default.
    /// </summary>
    public bool isClosed; // 図形が閉じているか
}

public enum LINE_TYPE : int
{
    NONE = 0,
    RUNNING,
    SATIN,
}

public enum SHAPE_TYPE : int
{
    NONE = 0,
    TATAMI,
}

public enum FILE_FORMAT : int
{
    PES = 0,
    PHC,
    PHX,
    DST
}

/// <summary>
/// Hoop sizes are passed by their int value, counting up from 0 for W70_H70.
/// </summary>
public enum HOOP_SIZE : int
{
    W70_H70 = 0,
    W100_H100,
    W130_H180,
    W160_H260,
    W240_H360,
    W272_H408,
    W300_H200,
    W360_H200
}
