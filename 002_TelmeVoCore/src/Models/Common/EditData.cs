/*
 * Holds what the editor screen receives, serialized by Newtonsoft.Json under the listed property
 * names. It records where the drawing came from, its file and format, the template pattern, the
 * canvas size, an upload URL and a thumbnail path. EditorFrom lists the possible origins.
 */
using TelmeVo.Core.Models.Patterns;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.ViewModels;
using Newtonsoft.Json;
using SkiaSharp;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.Utils;
using TelmeVo.Core.Element;
using FreeEditView.Core;
using ScanCanvas;
using ScanCanvas.Skia;

namespace TelmeVo.Core.Models.Common;

/// <summary>
/// 編集画面に渡す情報
/// </summary>
[JsonObject]
public class EditDataParameter
{
    /// <summary>
    /// 編集画の作成元
    /// </summary>
    [JsonProperty("from")]
    public EditorFrom From { get; set; }

    /// <summary>
    /// 編集するファイル
    /// </summary>
    [JsonProperty("filePath")]
    public string EditFile { get; set; }

    /// <summary>
    /// 作図ファイルの拡張子
    /// </summary>
    [JsonProperty("save_type")]
    public FileType FileType { get; set; }

    /// <summary>
    /// 編集画の作成元がテンプレートの場合、テンプレート画像パターン、それ以外は空
    /// </summary>
    [JsonProperty("pattern")]
    public Pattern Pattern { get; set; }

    /// <summary>
    /// キャンパスサイズ
    /// </summary>
    [JsonProperty("customsize")]
    public CustomSize CustomSize { get; set; }

    /// <summary>
    /// 刺繍のサムネイルアップロードURL
    /// </summary>
    [JsonProperty("uploadUrl")]
    public string UploadUrl { get; set; }

    /// <summary>
    /// サムネイル画像パス
    /// 作る前にキャンセルを行った時画像は不要なので
    /// </summary>
    [JsonProperty("thumbnailPath")]
    public string ThumbnailPath { get; set; }

    /// <summary>
    /// Newtonsoft uses this public parameterless constructor when deserializing. It guarantees a
    /// non-null Pattern, and the enums start at their zero values.
    /// </summary>
    public EditDataParameter()
    {
      this.Pattern = new Pattern();
    }

    /// <summary>
    /// FileType defaults to DRAWING_SVG, its only value. ThumbnailPath, CustomSize and UploadUrl
    /// stay unset.
    /// </summary>
    public EditDataParameter(EditorFrom from, string templateFile, Pattern pattern, FileType fileType = FileType.DRAWING_SVG)
    {
        this.From = from;
        this.EditFile = templateFile;
        this.Pattern = pattern;
        this.FileType = fileType;
    }

    /// <summary>
    /// The origin is fixed as Saved, and FileType keeps its default.
    /// </summary>
    public EditDataParameter(string filePath, string thumbnailPath, Pattern pattern)
    {
      this.From = EditorFrom.Saved;
      this.EditFile = filePath;
      this.ThumbnailPath = thumbnailPath;
      this.Pattern = pattern;
    }
}

/// <summary>
/// 編集画面作成元定義
/// </summary>
public enum EditorFrom
{
    New = 0,
    Saved = 1,
    AutoSaved = 2,
    /// <summary>
    /// Null and Convert share value 0 with New, so a stored value cannot tell them apart.
    /// </summary>
    Null = New,
    Convert = New
}
