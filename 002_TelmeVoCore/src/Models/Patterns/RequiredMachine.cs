using Newtonsoft.Json;

namespace TelmeVo.Core.Models.Patterns
{
    /// <summary>
    /// 対応機器のクラス
    /// </summary>
    [JsonObject]
    public struct RequiredMachine
    {
        /// <summary>
        /// プリンタかどうか
        /// </summary>
        public bool Printer { get; set; }

        /// <summary>
        /// 刺繍機かどうか
        /// </summary>
        public bool SewMachine { get; set; }

        /// <summary>
        /// カッティング機かどうか
        /// </summary>
        public bool CutMachine { get; set; }
    }
}
