namespace MobileEmb
{
    /// <summary>
    /// Result codes for file import; only RIF_SUCCESS is zero and later values count up from it.
    /// </summary>
    public enum ResponseImportFile : int
    {
        RIF_SUCCESS = 0, ///< 成功
        RIF_ERROR_MULTIPLE_CARDDATA, ///< Cardデータが複数ある
        RIF_ERROR_CUTWORK_DATA, ///< カットワークデータが含まれる
        RIF_ERROR_BOBBINWORK_DATA, ///< ボビンワークデータが含まれる
        RIF_UNEXPECTED_ERROR ///< 不明なエラー
    }

    /// <summary>
    /// Result codes for embroidery font conversion, with fixed values matching the native side.
    /// </summary>
    public enum ResponseEmbFont : int
    {
        REM_SUCCESS = 0, ///< 成功
        REM_ERROR_NOT_EXIST_CHAR = 1, ///< 文字が存在しない
        REM_ERROR_FAILED_READ_FONTFILE = 2, ///< フォントファイルの読み込み失敗
        REM_ERROR_FAILED_CONV_EMBDATA = 3, ///< 変換失敗
        REM_ERROR_SIZEOVER = 4, ///< 刺繍位置が縫製可能サイズを超えている(x: ±127.5mm ,y: ±93mm)
        REM_ERROR_THREAD_COLOR = 5 ///< 該当する糸色が存在しない
    }
}
