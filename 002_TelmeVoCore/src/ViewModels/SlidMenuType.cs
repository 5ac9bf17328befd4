namespace TelmeVo.Core.ViewModels;

/// <summary>
/// Members have no explicit values, so inserting one renumbers every member after it wherever the
/// numbers are stored or sent.
/// </summary>
public enum SlidMenuType
{
    EditToolBar,
    EditPattern,
    EditColorShuffle,
    EditDirection,
    EditFilter,
    EditTextStyle,
    EditInputText,
    EditEmbroidery,
    EditEmbroideryInfo,
    EditPatternPiece,
    EditPatternSize,
    EditKaleidoscopeForce,
    EditKaleidoscope,

    EmbDrawPatternSelect,           // 刺繍DrawでLineTypeやShapeType, LineColorやShapeColorなどを選択するためのスライドメニュー。
    ImageTrace,                     // 機能で画像読み込みを行うスライドメニュー。

    Move,       //配置
    Size,       //サイズ
    Color,      //配色
    EmbDesginEditColor,  //刺繍の配色
    Grouping,   //グルーピング

    /// <summary>
    /// Used as spelled; renaming breaks every reference.
    /// </summary>
    Dupliicate,     //複製
    LineProp,       //縁取り線
    Overlap,        //重ね順

    TraceSetting,    //編集線設定
    EmbLayoutMove,   //刺繍レイアウト

    EmbLayoutStartNeedle,   //スタート針
    PrintBackground,     //縁取り線

    PrintImport,  //プリント移動

    PrintStyle, // プリントの背景と縁取り
    EmbImageTraceResize, // 刺繍画像のサイズ変更(画像Trace時の画像サイズ)
}
