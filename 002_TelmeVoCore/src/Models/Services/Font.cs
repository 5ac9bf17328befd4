/*
 * Declares a sequentially laid-out vector record and a font service that turns a pointer plus a
 * vector count and hoop size into drawing output strings.
 */
using TelmeVo.Core.Models.EmbDraw;
using TelmeVo.Core.Models.Patterns;
using TelmeVo.Core.Models.Utils;
using System;
using System.Runtime.InteropServices;

namespace TelmeVo.Core.Models.Services;

// ** 構造体はメモリ上での並び順で定義する **
[StructLayout(LayoutKind.Sequential)]
public struct DrawVector
{
    /// <summary>
    /// Field order is the memory order; x and y are pointer-sized, and reordering fields changes
    /// the layout any reader sees.
    /// </summary>
    public int points_num;
    public nint x;
    public nint y;
    public int lineBrandCode;
    public int lineColorCode;
    public int shapeBrandCode;
    public int shapeColorCode;

    public LINE_TYPE line_type;
    public SHAPE_TYPE shape_type;
    public bool isClosed;
}

/// <summary>
/// フォントに関するサービスクラス
/// </summary>
public interface IFontService
{
    string GetDrawingPesx(IntPtr ptr, int vectorNum, HOOP_SIZE size, bool isUsedHoopMask);
    string GetDrawingDst(IntPtr ptr, int vectorNum, HOOP_SIZE size, bool isUsedHoopMask);
}
