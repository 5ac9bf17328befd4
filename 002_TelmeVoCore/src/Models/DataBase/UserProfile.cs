/*
 * Stored user settings mapped to SQLite columns: drawing pen, background and eraser options, the
 * selected machine kept as JSON, consent flags and a generated user id. The constructor sets
 * drawing defaults and a new id. GetSelectedMachine turns the saved JSON back into a MachineInfo.
 */
using TelmeVo.Core.Models;
using EmbMachineSDK.Core;
using FreeEditView.Core;
using Newtonsoft.Json;
using System;
using SQLite;

namespace TelmeVo.Core.Models.DataBase;

/// <summary>
/// ユーザー情報（個人や機種情報など）
/// </summary>
public class UserProfile : DatabaseModel
{
    [Column("embroidery_draw_pen_line_correction")]
    public int EmbroideryDrawPenLineCorrection { get; set; }

    [Column("embroidery_draw_pen_brush_mode")]
    public BrushMode EmbroideryDrawPenBrushMode { get; set; }

    /// <summary>
    /// 作図背景画像表示の透過度
    /// </summary>
    [Column("embroidery_draw_background_opacity")]
    public int EmbroideryDrawBackgroundOpacity { get; set; }

    /// <summary>
    /// Starts at 4 from its initializer, which the constructor does not override.
    /// </summary>
    [Column("embroidery_draw_eraser_size")]
    public float EmbroideryDrawEraserSize { get; set; } = 4;

    /// <summary>
    /// 選択されていた機種情報
    /// </summary>
    [Column("selected_machine_info")]
    public string? SelectedMachineInfoJson { get; set; }

    [Column("allow_send_user_infomation")]
    public bool AllowSendUsageInformation { get; set; }

    [Column("agree_user_license")]
    public bool AgreeUserLicense { get; set; }
  
    [Column("user_uuid")]
    public string UserUUID { get; set; }
    /// <summary>
    /// Starts true for a new profile.
    /// </summary>
    [Column("preview_data_notfinish_alert")]
    public bool IsShowDataNotFinishPreviewAlert { get; set; } = true;

    /// <summary>
    /// Constructor
    /// </summary>
    public UserProfile() {
        this.EmbroideryDrawPenLineCorrection = 0;
        this.EmbroideryDrawPenBrushMode = BrushMode.Norma;
        this.EmbroideryDrawBackgroundOpacity = 40;
        // Each new instance gets a fresh GUID written as 32 hex digits with no hyphens.
        UserUUID = Guid.NewGuid().ToString("N"); ;
    }

    public MachineInfo? GetSelectedMachine()
    {
        // Null or empty JSON means no machine is selected, so the result is null.
        if (string.IsNullOrEmpty(this.SelectedMachineInfoJson)) return null;
        try
        {
            return JsonConvert.DeserializeObject<MachineInfo>(this.SelectedMachineInfoJson);
        }
        catch
        {
            return null;
        }
    }
}
