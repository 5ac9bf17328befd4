using TelmeVo.Access.ResponseParameters;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace TelmeVo.Core.Models.Patterns
{
    public class Pattern
    {
        /// <summary>
        /// 獲得Pattern的Id
        /// </summary>
        public string Id { get; set; }

        #region "UIに表示する情報"

        /// <summary>
        /// 獲得Pattern的名前
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 獲得Pattern Zip原始檔下載的URL
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 獲得Pattern縮圖的URL
        /// </summary>
        public string ThumbnailUrl { get; set; }

        public string ItemNumber { get; set; }

        /// <summary>
        /// 獲得Pattern預覽用圖片的URL
        /// </summary>
        public IList<string> PreviewUrls { get; set; }

        /// <summary>
        /// 添付ファイル
        /// </summary>
        public IList<PatternFile> Files { get; set; }

        /// <summary>
        /// 商品形態が返却されます。
        /// </summary>
        public PatternType PatternType { get; set; }

        /// <summary>
        /// カテゴリーが返却されます。
        /// </summary>
        public IList<Category> Categories { get; set; }

        /// <summary>
        /// パターンのサイズが返却されます。
        /// </summary>
        public PatternSize PatternSize { get; set; }

        /// <summary>
        /// パターンのバリエーションが返却されます。
        /// </summary>
        public IList<Pattern> SizeVariations { get; set; }

        /// <summary>
        /// パターンのライセンスが返却されます。
        /// </summary>
        public License License { get; set; }

        /// <summary>
        /// 作家が返却されます。
        /// </summary>
        public Provider Author { get; set; }

        /// <summary>
        /// 提供者が返却されます。
        /// </summary>
        public Provider Distributor { get; set; }

        /// <summary>
        /// 対応しているミシンの対応機器がか返却されます。
        /// </summary>
        public RequiredMachine RequiredMachine { get; set; }

        /// <summary>
        /// パターンカラーチャートが返却されます。
        /// </summary>
        public IList<ThreadColor> ThreadColors { get; set; }

        /// <summary>
        /// UserIdがHeaderに付加されていた場合する設定可能。ユーザーがこのパターンを登録済みかどうかをお知らせします。
        /// </summary>
        public bool IsFavorite { get; set; }

        /// <summary>
        /// パターンの刺繍数が返却されます。
        /// </summary>
        public int? Stitches { get; set; }

        /// <summary>
        /// パターンの刺繍時間が返却されます。
        /// </summary>
        public int? Duration { get; set; }

        /// <summary>
        /// パターンの使用制限とルールが返却されます。
        /// </summary>
        public string CopyrightNotes { get; set; }

        /// <summary>
        /// パターンの最終更新日時が返却されます。
        /// </summary>
        public int UpdatedAt { get; set; }

        /// <summary>
        /// パターンの説明が返却されます。
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// パターンの作成日時が返却されます。
        /// 未ログイン時この値は常に「0000000000」となります
        /// </summary>
        public int CreatedAt { get; set; }

        /// <summary>
        /// AR機能を使うかどうか
        /// </summary>
        public bool CanArPreview { get; set; }

        /// <summary>
        /// ドメイン（フロントエンドサーバー）
        /// 対象データのAR機能用コンテンツの置き場URLに接頭詞としてドメインを付与した値
        /// localhost:<ポート番号>/static/<製品ID>/<機能記号>/<ファイル名>
        /// </summary>
        public string ArPreviewUrl { get; set; }

        /// <summary>
        /// 無料ユーザー用のpid
        /// </summary>
        public string FreeUserProductId { get; set; }

        /// <summary>
        /// 有料ユーザー用のpid
        /// </summary>
        public string PaidUserProductId { get; set; }

        #endregion
    }
}
