using TelmeVo.Access.ResponseParameters;
using TelmeVo.Core.Models.Common;

using Newtonsoft.Json;

namespace TelmeVo.Core.Models.Patterns
{
    public struct PatternFile
    {
        /// <summary>
        /// 添付ファイルid。
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// ファイル形式
        /// </summary>
        public FileType FileType { get; set; }

        /// <summary>
        /// 添付ファイル名の配列。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 閲覧URLの配列。
        /// </summary>
        public string StreamUrl { get; set; }

        /// <summary>
        /// アップロード用URLのオリジナル。
        /// </summary>
        public string UploadUrl { get; set; }

        /// <summary>
        /// 添付ファイルのサイズ。
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// 添付ファイルの作成日時。
        /// </summary>
        public int CreatedAt { get; set; }

        /// <summary>
        /// 添付ファイルの更新日時。
        /// </summary>
        public int UpdatedAt { get; set; }

        /// <summary>
        /// データの最終アクセス日時 10桁の数字（秒単位）
        /// </summary>
        public int AccessedAt { get; set; }

        /// <summary>
        /// そのファイルが読める最小のApp Version
        /// </summary>
        public string MinimumAvailableVersion { get; set; }
    }
}
