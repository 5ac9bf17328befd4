namespace TelmeVo.Core.ViewModels;

/// <summary>
/// Declaration order sets the values; Normal is 0 and so the default.
/// </summary>
public enum EditMode
{
    Normal,                 // ScanCanvasの画像のみ編集可能  
    Geometric,              // 幾何学的 ScanCanvasの画像のみ編集可能
    PrintPattern,           // 作図、画像、キャラクター、背景選択中
    ImageTraceEditing,      // 画像トレース編集中
    CutImageTraceEditing,   // カット画像トレース編集中
    DesignEditPattern,      // ワンポイントスペース、画像、キャラクター編集
    DesignEditText,         // ワンポイントスペース、文字編集
    DesignCutPattern,       // カットマーク、画像、キャラクター編集
    DesignCutText,          // カットマーク、文字編集
    DesignCutMultipleSelection, // カットマーク,多重選択編集
    EmbLayout,               // Emb刺繍レイアウト
    PrintIcon,              // プリント編集：イラスト
    PrintText,              // プリント編集：字入力
    PrintBackground,        // プリント編集：背景
}
