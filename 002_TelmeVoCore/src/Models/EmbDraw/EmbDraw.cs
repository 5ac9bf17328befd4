/*
 * Enums for embroidery drawing: hoop sizes, line kinds and fill kinds.
 */
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.Patterns;
using TelmeVo.Core.Models.Services;
using EmbMachineSDK.Core;
using Newtonsoft.Json;

namespace TelmeVo.Core.Models.EmbDraw;

/// <summary>
/// フープサイズ
/// </summary>
public enum HOOP_SIZE
{
    W100_H100, // 100x100mm
    W130_H180, // 130x180mm
    NONE
}

/// <summary>
/// ライン種類
/// </summary>
public enum LINE_TYPE
{
    NONE,
    RUNNING,
    /// <summary>
    /// RUN is a second name for RUNNING and has the same value.
    /// </summary>
    RUN = RUNNING,
    SATIN,
}

public enum SHAPE_TYPE
{
    NONE,
    TATAMI,
}
